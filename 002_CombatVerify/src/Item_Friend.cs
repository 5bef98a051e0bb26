/*
 * Drives one row of a friend list. Init fills the labels and icon from server data and records
 * whether the friend is a system user. The style setter then switches the row between a normal
 * look with a send button and a delete look with a checkbox, and keeps the send button hidden for
 * system users. Parts are hidden throughout by scaling their transform to UIInfo.closeToZero.
 * Clicks leave the row through sendEmailAction and checkDeleteAction.
 */
using UnityEngine;

class Item_Friend : MonoBehaviour
{
	public Transform checkBoxTf;
	public UICheckbox checkbox;
	
	public enum Style
	{
		Normal,
		Delete
	}
	
	/// <summary>
	/// Setting style reads isSystemUser, so Init has to run first; until then the flag is false and
	/// Normal would show the send button.
	/// </summary>
	private Style mStyle;
	public Style style
	{
		get
		{
			return mStyle;
		}
		set
		{
			mStyle = value;
			switch (mStyle)
			{
			case Style.Normal:
				checkBoxTf.localScale = UIInfo.closeToZero;
				if (!isSystemUser) //系统好友隐藏发送邮件
				{
					btnTf.localScale = Vector3.one;
				}
				break;
			case Style.Delete:
				checkBoxTf.localScale = Vector3.one;
				btnTf.localScale = UIInfo.closeToZero;
				break;
			}
		}
	}
	
	public int friendID { get; private set; }
	
	public bool isChecked
	{
		get
		{
			return checkbox.isChecked;
		}
		set
		{
			checkbox.isChecked = value;
		}
	}
	
	/// <summary>
	/// Clears the checkbox whenever the row is disabled, so a row that is hidden and shown again
	/// starts unticked.
	/// </summary>
	private void OnDisable()
	{
		isChecked = false;
	}
	
	//系统好友没有userIcon
	private bool isSystemUser;
	public Transform userIconTf, sysIconTf;
	public SysFontControl sysFontControl;
	public UISprite iconSprite;
	public UILabel timeLabel;
	public Transform btnTf;
	public UILabel levelLabel;
	
	public void Init(Friend_Get.nest_data data)
	{
		friendID = data.friendId;
		sysFontControl.text = string.Format("{0}  Lv.{1}", data.fname, data.level);
		
		UIAtlasManager.Instance().SetIconSprite(iconSprite, data.iconId);
		timeLabel.text = Localization.instance.Get("LastLoginTime") + UIUtil.CalTimePast(data.lastLoginTime); 
		levelLabel.text = string.Format("Lv.{0}", data.level);
		// The flag is kept for the style setter, which consults it when returning to Normal.
		isSystemUser = IDUtil.IsSystemUserId(data.friendId);
		if (isSystemUser)
		{
			userIconTf.localScale = UIInfo.closeToZero;
			sysIconTf.localScale = new Vector3(117f, 130f, 1f);
			btnTf.localScale = UIInfo.closeToZero;
		}
		else
		{
			userIconTf.localScale = Vector3.one;
			sysIconTf.localScale = UIInfo.closeToZero;
			btnTf.localScale = Vector3.one;
		}										
	}
	
	public UIEventListener.VoidDelegate sendEmailAction
	{
		set
		{
			UIEventListener.Get(btnTf.gameObject).onClick = value;	
		}
	}
	
	public UIEventListener.VoidDelegate checkDeleteAction;
	public void OnCheck()
	{
		if (checkDeleteAction != null)
		{
			checkDeleteAction(gameObject);
		}
	}
}
