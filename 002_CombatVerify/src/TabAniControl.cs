/*
 * Plays a tab's background and panel position tweens forward when the tab is enabled and backward
 * when it is disabled, with different easing and timing in each direction.
 */
using UnityEngine;


public class TabAniControl : MonoBehaviour
{
    public TweenPosition bgTweener;
    public TweenPosition panelTweener;

    private Vector3 panelFrom;
    private Vector3 panelTo;
    private float panelDuration;
    private float panelDelay;


    void Awake()
    {
        // The panel tweener's original settings are cached because OnEnable rewrites them.
        panelTo = panelTweener.to;
        panelFrom = panelTweener.from;
        panelDuration = panelTweener.duration;
        panelDelay = panelTweener.delay;
    }

    void OnEnable()
    {
        // Begin restarts the panel tween toward its cached end; from and position are then reset
        // to the cached start so the panel slides in from there.
        TweenPosition.Begin(panelTweener.gameObject, panelDuration, panelTo);
        panelTweener.from = panelFrom;
        panelTweener.position = panelTweener.from;
        // On entry the background eases in over 0.2 s and the panel bounces in after a 0.1 s
        // delay. On exit, OnDisable eases both out in reverse over 0.3 s.
        bgTweener.duration = 0.2f;

        bgTweener.method = UITweener.Method.EaseIn;
        panelTweener.method = UITweener.Method.BounceIn;
        panelTweener.delay = 0.1f;
        bgTweener.Play(true);
        panelTweener.Play(true);
    }

    void OnDisable()
    {
        bgTweener.method = UITweener.Method.EaseOut;
        panelTweener.method = UITweener.Method.EaseOut;
        bgTweener.duration = panelTweener.duration = 0.3f;
        bgTweener.Play(false);
        panelTweener.Play(false);
    }
}
