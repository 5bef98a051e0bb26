/*
 * Fades an NGUI widget's alpha between `from` and `to` using a GoKitLite custom action. The curve,
 * duration, delay, easing and loop settings come from the base class. Start looks up a widget on
 * this transform when none is assigned.
 */
using UnityEngine;
using Prime31.GoKitLite;

/**
 * 应该是一种平行的用来描述gokit的概念
 */
public class AlphaControl : GokitCtrlBase
{
    public UIWidget widget;
    public float from = 0;
    public float to = 0;

    void Start()
    {
        if (widget == null)
            widget = transform.GetComponent<UIWidget>();

        if (widget == null)
            Debug.LogError("error");
    }

    protected override void Begin()
    {
        var action = new System.Action<Transform, float>((trans, dt) =>
            {
                // When played backwards the normalized time is mirrored, so 0.25 samples the curve
                // at 0.75.
                if (!forward)
                    dt = 1 - dt;
                if (widget != null)
                    widget.alpha = (to - from) * animationCurve.Evaluate(dt) + from;
            });
        mTween = GoKitLite.instance.customAction(transform, duration, action, delay, mEasingFunc)
            .setLoopType(loopType, loopNum);
    }
}
