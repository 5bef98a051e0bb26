/*
 * Tweens a UIEllipseLayout's rotateAngle from a start value to a target; the layout uses it to
 * spring to a slot.
 */
using UnityEngine;
using AnimationOrTween;

//沿着椭圆轨道
class EllipseLayoutTweener : UITweener
{
    public UIEllipseLayout ellipseLayout;
    public float from;
    public float to;

    void Awake()
    {
        if (ellipseLayout == null)
        {
            ellipseLayout = GetComponent<UIEllipseLayout>();
        }
    }

    protected override void OnUpdate(float factor, bool isFinished)
    {
        // This is a linear blend truncated toward zero: from 0 to 36 at factor 0.3 gives 10.8,
        // which is applied as 10, and the setter then lays out the children again.
        int diff = (int)(from * (1f - factor) + to * factor);
        ellipseLayout.rotateAngle = diff;
    }

    static public EllipseLayoutTweener Begin(GameObject go, float duration, float to)
    {
        EllipseLayoutTweener comp = UITweener.Begin<EllipseLayoutTweener>(go, duration);
        // The tween starts from the layout's current angle. A duration of zero or less jumps to
        // the end at once and disables the tweener.
        comp.from = comp.ellipseLayout.rotateAngle;
        comp.to = to;

        if (duration <= 0f)
        {
            comp.Sample(1f, true);
            comp.enabled = false;
        }
        return comp;
    }
}
