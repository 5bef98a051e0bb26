/*
 * Tints an NGUI widget between `from` and `to` with a GoKitLite custom action. The colour
 * difference is scaled per channel by the curve sample.
 */
using UnityEngine;
using Prime31.GoKitLite;

/**
 * 应该是一种平行的用来描述gokit的概念
 */
public class ColorControl : GokitCtrlBase
{
    public UIWidget widget;
    public Color from = Color.white;
    public Color to = Color.white;

    void Start()
    {
        if (widget == null)
            widget = GetComponent<UIWidget>();
    }

    protected override void Begin()
    {
        var action = new System.Action<Transform, float>((trans, dt) =>
        {
            // Played backwards, the time is mirrored, so 0.8 samples the curve at 0.2.
            if (!forward)
                dt = 1 - dt;
            widget.color = (to - from) * animationCurve.Evaluate(dt) + from;
        });
        mTween = GoKitLite.instance.customAction(transform, duration, action, delay, mEasingFunc)
            .setLoopType(loopType, loopNum);
    }
}
