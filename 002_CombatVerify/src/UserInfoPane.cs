/*
 * A single shared header pane, created on the first Instance call. The constructor finds the
 * labels, shows only the EXP slider and registers a handler that copies level, gold, crystal and
 * reputation from PlayerController when the user info is initialised. Callers set the other values
 * through write-only properties that only change the displayed text.
 */
using UnityEngine;

// The player header: level, EXP slider, reputation or prestige (TopLeftStyle), gold, crystal, config button.
public class UserInfoPane : UIPane
{
	private const string path = "GUI2.0/Prefabs/UserInfoPane";
	private static UserInfoPane instance;

	public enum Style
	{
		expSlider,
		reputation,
		prestige,
	}

	private Transform mTopLeftTf;
	private Transform mTopRightTf;
	private UILabel mLevelLabel;
	private UISlider mExpSlider;
	private UILabel mReputationLabel;
	private UILabel mPrestigeLabel;
	private UILabel mGoldLabel;
	private UILabel mCrystalLabel;

	private UserInfoPane() : base(path)
	{
		// The header uses TopLeft and TopRight anchors, which the base class does not look up.
		mTopLeftTf = go_pane.transform.FindChild("TopLeft/TweenTransform");
		mTopRightTf = go_pane.transform.FindChild("TopRight/TweenTransform");
		mLevelLabel = mTopLeftTf.FindChild("Level").GetComponent<UILabel>();
		mExpSlider = mTopLeftTf.FindChild("expSlider").GetComponent<UISlider>();
		mReputationLabel = mTopLeftTf.FindChild("reputation/Label").GetComponent<UILabel>();
		mPrestigeLabel = mTopLeftTf.FindChild("prestige/Label").GetComponent<UILabel>();
		mGoldLabel = mTopRightTf.FindChild("Gold/Label").GetComponent<UILabel>();
		mCrystalLabel = mTopRightTf.FindChild("Crystal/Label").GetComponent<UILabel>();
		TopLeftStyle = Style.expSlider;
		UIEventManager.Instance().OnInitUserInfo = delegate(CSEvent evt) {
			PlayerController pc = PlayerController.Instance;
			Level = pc.UserLevel;
			Gold = pc.Gold;
			Crystal = pc.Crystal;
			Reputation = pc.Reputation;
		};
	}

	public static UserInfoPane Instance()
	{
		if (instance == null)
		{
			instance = new UserInfoPane();
		}
		return instance;
	}

	public Style TopLeftStyle
	{
		set
		{
			// Activates the TopLeft child whose name equals the style's name and deactivates the
			// other two, so those children must be named expSlider, reputation and prestige.
			for (Style s = Style.expSlider; s <= Style.prestige; s++)
			{
				NGUITools.SetActive(mTopLeftTf.FindChild(s.ToString()).gameObject, s == value);
			}
		}
	}

	public void SetConfigCallback(UIEventListener.VoidDelegate function)
	{
		// Replaces any earlier handler rather than adding to it.
		UIEventListener.Get(mTopRightTf.FindChild("Button1").gameObject).onClick = function;
	}

	public int Level
	{
		set { mLevelLabel.text = value.ToString(); }
	}

	public float ExpRatio
	{
		set { mExpSlider.sliderValue = value; }
	}

	public int Reputation
	{
		set { mReputationLabel.text = value.ToString(); }
	}

	public int Prestige
	{
		set { mPrestigeLabel.text = value.ToString(); }
	}

	public int Gold
	{
		set { mGoldLabel.text = value.ToString(); }
	}

	public int Crystal
	{
		set { mCrystalLabel.text = value.ToString(); }
	}
}
