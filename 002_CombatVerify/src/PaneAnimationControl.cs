/*
 * Slides a set of NGUI position tweeners in and out of a pane, always using endpoints cached in
 * Awake so every run starts from the same positions. When automatic is set, enabling the component
 * plays all tweeners forward; disabling plays them back. EnableAnimation and DisableAnimation do
 * the same for one side's child only. Each automatic show and every disable also block UI input
 * and the Esc key for 0.4 seconds through DeactiveEvent.
 */
using System.Collections;
using UnityEngine;

public class PaneAnimationControl : MonoBehaviour
{
    public TweenPosition[] tweeners;
    private Vector3[] froms;
    private Vector3[] tos;
  
    public bool automatic = true;


    private void Awake()
    {
        // The copies are kept because TweenPosition.Begin retargets the tweener, so its own from
        // and to fields can't be relied on after the first run. froms and tos are index-aligned
        // with tweeners.
        froms = new Vector3[tweeners.Length];
        tos = new Vector3[tweeners.Length];
        for (int i = 0; i < tweeners.Length; i++)
        {
            froms[i] = tweeners[i].from;
            tos[i] = tweeners[i].to;
        }
    }

    private void OnEnable()
    {
        if (automatic)
        {
            Play();
            // The coroutine runs on UICoroutineManager rather than on this object, so the 0.4 s
            // unlock still completes when this object is disabled, which would stop its own
            // coroutines.
            UICoroutineManager.Instance().StartCoroutine(DeactiveEvent());
        }
    }

    IEnumerator DeactiveEvent()
    {
        // The mask and the Esc key are switched off and back on within a fixed 0.4 s window.
        // Overlapping calls each restore them after their own delay.
        UIMaskManager.Instance().active = true;
        CardGame.activeEscKey = false;
        yield return new WaitForSeconds(0.4f);
        CardGame.activeEscKey = true;
        UIMaskManager.Instance().active = false;
    }

    public void Play()
    {
        for (int i = 0; i < tweeners.Length; i++)
        {
            // Snapping to the cached start first makes a replay begin from the same place even if
            // an earlier tween stopped midway.
            tweeners[i].cachedTransform.localPosition = froms[i];
            TweenPosition.Begin(tweeners[i].gameObject, tweeners[i].duration, tos[i]);
        }
    }

    private void OnDisable()
    {
        UICoroutineManager.Instance().StartCoroutine(DeactiveEvent()); ;
        for (int i = 0; i < tweeners.Length; i++)
        {
            // Entries whose tweener or transform is null are skipped rather than reversed.
            if (tweeners[i] != null)
            {
                if (tweeners[i].cachedTransform != null)
                {
                    tweeners[i].cachedTransform.localPosition = tos[i];
                    TweenPosition.Begin(tweeners[i].gameObject, tweeners[i].duration, froms[i]);
                }
            }
        }
    }

    public void EnableAnimation(UIAnchor.Side type)
    {
        // The child is looked up by the enum value's name, e.g. Side.Left finds a child named
        // "Left", which must hold a "TweenTransform" child with a TweenPosition. A side whose
        // tweener is not in tweeners is activated but not animated.
        Transform trans = gameObject.transform.FindChild(type.ToString());
        if (trans == null) return;

        NGUITools.SetActive(trans.gameObject, true);
 
        if (trans != null)
        {
            TweenPosition curTweener = trans.FindChild("TweenTransform").GetComponent<TweenPosition>();
            int index = System.Array.IndexOf(tweeners, curTweener);
            if (index != -1)
            {
                tweeners[index].cachedTransform.localPosition = froms[index];
                TweenPosition.Begin(tweeners[index].gameObject, tweeners[index].duration, tos[index]);
            }
        }
    }

    public void DisableAnimation(UIAnchor.Side type)
    {
        // Unlike EnableAnimation, this leaves the side's child active and only tweens it from its
        // cached end back to its cached start.
        Transform trans = gameObject.transform.FindChild(type.ToString());
        if (trans != null)
        {
     
            TweenPosition curTweener = trans.FindChild("TweenTransform").GetComponent<TweenPosition>();
            int index = System.Array.IndexOf(tweeners, curTweener);
            if (index != -1)
            {
               
                tweeners[index].cachedTransform.localPosition = tos[index];
                TweenPosition.Begin(tweeners[index].gameObject, tweeners[index].duration, froms[index]);
            }
        }
    }
}
