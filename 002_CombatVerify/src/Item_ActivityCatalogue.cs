/*
 * Shows one chapter entry in the activity catalogue and records its id, name and whether its start
 * time has passed.
 */
using UnityEngine;

class Item_ActivityCatalogue : MonoBehaviour {
	public PageCurlContents pageCurlContents;
	public UILabel nameLabel;
	public UILabel descLabel;
	public UISprite bgSprite;

	public int chapterId;
	public bool open;

	public UIEventListener.VoidDelegate callback
	{
		set {
			pageCurlContents.callback = value;
		}
	}
	
	public bool enableClickAction
	{
		set {
			pageCurlContents.enableClickAction = value;
		}
	}
	
	private string mName;
	/// <summary>
	/// Hides UnityEngine.Object.name. Only reads through an Item_ActivityCatalogue reference get
	/// the chapter name; a reference typed as a Unity object gets the GameObject name.
	/// </summary>
	public string name
	{
		get {
			return mName;
		}
		set {
			mName = value;
			nameLabel.text = value;
		}
	}
	
	public void Init(DBManager.ActivityChapterData data)
	{
		chapterId = data.chapterId;
		name = data.name;

		System.DateTime startTime = CardGame.ToLocalDateTime (data.startTime);
		System.DateTime endTime = CardGame.ToLocalDateTime (data.endTime);
		// A chapter past its start time is open and shows a countdown to its end. Otherwise it
		// shows red text counting down to its start.
		if (System.DateTime.Now > startTime) {
			open = true;
			bgSprite.spriteName = "bg_catalogue4";
			// Alpha is 255 in both colors.
			descLabel.color = new Color32(37, 72, 124, 255);
			descLabel.text = string.Format (Localization.instance.Get ("_EndTime"), UIUtil.CalTimeDiff (endTime));
		} else {
			open = false;
			bgSprite.spriteName = "bg_catalogue3";
			descLabel.color = new Color32(209, 53, 52, 255);
			descLabel.text = string.Format (Localization.instance.Get ("_StartTime"), UIUtil.CalTimeDiff (startTime));
		}
	}
}
