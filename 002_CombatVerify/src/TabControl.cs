using UnityEngine;

// One tab button. Its siblings that carry a TabControl form the group; a click or Set selects this tab, lights its highlight, turns the others' off and calls onClick.
public class TabControl : MonoBehaviour
{
	public UIEventListener.VoidDelegate onClick;
	public GameObject highlight;
	bool mSetting;

	void OnClick()
	{
		Set();
	}

	// A handler that sets its own tab again (ComposePane2's state setter) does not re-enter.
	public void Set()
	{
		if (mSetting)
			return;
		mSetting = true;
		Transform parentTf = transform.parent;
		for (int i = 0; i < parentTf.childCount; i++)
		{
			TabControl tab = parentTf.GetChild(i).GetComponent<TabControl>();
			if (tab != null && tab.highlight != null)
			{
				NGUITools.SetActive(tab.highlight, tab == this);
			}
		}
		if (onClick != null)
		{
			onClick(gameObject);
		}
		mSetting = false;
	}
}
