/*
 * Shows a skill hint banner (icon plus text) that slides in from off screen to the screen edge,
 * pauses, and slides back out. The right-hand variant sits at y 50 and the left at y -70. Both
 * start 700 units beyond half of UIInfo's relative width, so OnEnable must place the object before
 * Show reads its position for the tween targets.
 */
using Prime31.GoKitLite;
using UnityEngine;
class SkillHintControl : MonoBehaviour
{
    private const float TweenTime = 0.6f;
    private const float TweenInterv = 0.3f;

    public UISprite iconSprite;
    public UILabel label;
    public bool right;

    private GoKitLite.Tween mTween1, mTween2;

    public void Init(int baseId, string str)
    {
        UIAtlasManager.Instance().SetIconSprite(iconSprite, baseId);
        label.text = str;
    }

	public void OnEnable()
	{
		if(right)
		{
			// For example, with a relative width of 1280 the right hint starts at x = 640 + 700 =
			// 1340; Show then moves it to 640 and back to 1340.
			transform.localPosition = new Vector3(UIInfo.Instance().RelativeWidth / 2 + 700, 50);
		}
		else
		{
			transform.localPosition = new Vector3(-700 - UIInfo.Instance().RelativeWidth / 2, -70);
		}
	}

    public void Show()
    {
        NGUITools.SetActive(gameObject, true);
        Vector3 mid = transform.localPosition;
        Vector3 end = transform.localPosition;
        if (right)
        {
            mid.x = UIInfo.Instance().RelativeWidth / 2;
            end.x = UIInfo.Instance().RelativeWidth / 2 + 700;
        }
        else
        {
            mid.x = - UIInfo.Instance().RelativeWidth / 2;
            end.x = - 700 - UIInfo.Instance().RelativeWidth / 2;
        }

        // Tweens still running from an earlier Show are stopped first, so a repeated call restarts
        // the slide instead of competing with it.
        if (mTween1 != null)
        {
            GoKitLite.instance.stopTween(mTween1.getId(), false);
            mTween1 = null;
        }
        if (mTween2 != null)
        {
            GoKitLite.instance.stopTween(mTween2.getId(), false);
            mTween2 = null;
        }
        mTween1 = GoKitLite.instance.localPositionTo(transform, TweenTime, mid, 0f, GoKitLiteEasing.Exponential.EaseOut, false);
        mTween1.setCompletionHandler(delegate(Transform tf)
        {
            mTween1 = null;
        });

        // The return leg is chained after the first tween with TweenInterv passed along, so the
        // hint rests at the edge before leaving. The completion handlers clear the fields, so the
        // stop checks above only act on live tweens.
        mTween2 = mTween1.next(TweenTime, end, TweenInterv);
        mTween2.setCompletionHandler(delegate(Transform tf)
        {
            mTween2 = null;
        });
    }
}
