using UnityEngine;

// One tab button. Its siblings that carry a TabControl form the group; a click or Set selects this tab, lights its highlight, turns the others' off and calls onClick.
public class TabControl : MonoBehaviour
{
	public UIEventListener.VoidDelegate onClick;
	public GameObject highlight;

	void OnClick()
	{
		Set();
	}

	public void Set()
	{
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
	}
}
