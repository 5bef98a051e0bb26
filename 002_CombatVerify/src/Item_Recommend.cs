/*
 * Shows one recommended player with an apply button that has two actions chosen by index. Activate
 * selects the caller's action and shows the button; Deactivate selects a no-op and shows the
 * applied mark.
 */
using UnityEngine;

class Item_Recommend : MonoBehaviour
{
	public SysFontControl sysFontControl;
	public UISprite iconSprite, appliedSprite;
	public UILabel timeLabel;
	public UILabel levelLabel;
	public Transform btnTf;
	public ButtonTextSwitcher buttonTextSwitcher;
	public int FriendID { get; private set; }
	
	public void Init(Friend_Recommend.nest_data friendInfo)
	{
		UIAtlasManager.Instance().SetIconSprite(iconSprite, friendInfo.icon);
		sysFontControl.text = friendInfo.name;
		timeLabel.text = UIUtil.CalTimePast(friendInfo.lastLoginTime);
		FriendID = friendInfo.id;
		levelLabel.text = string.Format("Lv.{0}", friendInfo.level);
		
		HaveApplied = false;
	}
	
	public UIEventListener.VoidDelegate callback
	{
		set
		{
			// Index 0 runs the given handler and index 1 does nothing, matching the indexes that
			// Activate and Deactivate select.
			buttonTextSwitcher.actions = new UIEventListener.VoidDelegate[2] {
				value,
				UIEventListenerExtension.NullVoidDelegate
			};
		}
	}
	
	public ButtonActiveControl buttonActiveControl;
	
	public void Deactivate()
	{
		HaveApplied = true;
		buttonTextSwitcher.index = 1;
		buttonActiveControl.Deactivate();
	}
	
	public void Activate()
	{
		HaveApplied = false;
		buttonTextSwitcher.index = 0;
		buttonActiveControl.Activate();
	}
	
	/// <summary>
	/// Write-only: true shows the applied sprite and hides the button and its text, while false
	/// shows the button again.
	/// </summary>
	public bool HaveApplied
	{
		set
		{
			if (value)
			{
				appliedSprite.transform.localScale = new Vector3(105f, 34f, 1f);
				btnTf.localScale = UIInfo.closeToZero;
				buttonTextSwitcher.transform.localScale = UIInfo.closeToZero;
			}
			else
			{
				appliedSprite.transform.localScale = UIInfo.closeToZero;
				btnTf.localScale = Vector3.one;
			}
		}
	}
}
