/*
 * Gives a press feedback by scaling tweenTarget. On press, the target snaps to `from` and eases
 * out exponentially to `from` multiplied component-wise by `pressed` over `duration`; from (1,1,1)
 * with 1.05 reaches 1.05. On release, any running press tween is stopped and the target eases back
 * to `from`.
 */
using UnityEngine;
using Prime31.GoKitLite;

public class ButtonScaleControl: MonoBehaviour
{
    /// <summary>
    /// When pressed, the target widget will have this scale applied to it.
    /// </summary>

	public Vector3 pressed = new Vector3(1.05f, 1.05f, 1.05f);

    /// <summary>
    /// Duration of the tween animation.
    /// </summary>

	public float duration = 0.2f;

    public Transform tweenTarget;

    public Vector3 from = Vector3.one;

	bool mStarted = false;

    Prime31.GoKitLite.GoKitLite.Tween mTween; 

    void Start ()
    {
        if (!mStarted)
        {
            mStarted = true;
            if (tweenTarget == null)
            {
                tweenTarget = transform;
            }
        }
	}

    /// <summary>
    /// Resets only a TweenScale component on the target back to `from` and disables it; GoKitLite
    /// tweens are not touched here.
    /// </summary>
    void OnDisable()
    {
        if (mStarted && tweenTarget != null)
        {
            var tweenScale = tweenTarget.GetComponent<TweenScale>();
            if (tweenScale != null)
            {
                tweenScale.scale = from;
                tweenScale.enabled = false;
            }
        }
    }

    void OnPress(bool isPressed)
    {
        if (enabled)
        {
            // Start runs lazily so tweenTarget falls back to this transform even if a press
            // arrives before Unity calls Start.
            if (!mStarted) Start();

            if (isPressed)
            {    //开始
                tweenTarget.localScale = from;
                mTween = GoKitLite.instance.scaleTo(
                    tweenTarget, duration, 
                    Vector3.Scale(from,pressed), 0, GoKitLiteEasing.Exponential.EaseOut);
                // Clearing mTween on completion means a release after the press tween has finished
                // has nothing to stop.
                mTween.setCompletionHandler(tf => { mTween = null; });
            }
            else
            {
                if (mTween != null)
                    GoKitLite.instance.stopTween(mTween.getId());

                mTween = GoKitLite.instance.scaleTo(
                    tweenTarget, duration, 
                    from, 0, GoKitLiteEasing.Exponential.EaseOut);
            }    
        }
    }
}
