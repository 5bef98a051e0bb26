/*
 * Manages a row of page-indicator dots in a UIGrid. Init makes the grid hold exactly num dot
 * children, resets them all to the inactive sprite and centers the grid. lightIndex then switches
 * which single dot shows the active sprite. With one page the existing dots are hidden and
 * lightIndex does nothing.
 */
using UnityEngine;
using System.Collections.Generic;

public class NavigateDotControl : MonoBehaviour {
	
	List<UISprite> dotList = new List<UISprite>();

	public UIGrid dotGrid;
	public GameObject prototype;

	public string activeName;
	public string deactiveName;

	int mNum;

	public void Init(int num)
	{
		mNum = num;
		int childNum = dotGrid.transform.childCount;

		if (num == 1)
		{
			for (int i = childNum; i > 0; i--)
			{
				GameObject go = dotGrid.transform.GetChild(i - 1).gameObject;
				go.transform.localScale = UIInfo.closeToZero;
			}
			return;
		}

		for (int i = childNum; i > 0; i--)
		{
			GameObject go = dotGrid.transform.GetChild(i - 1).gameObject;
			go.transform.localScale = new Vector3(10f, 10f, 1);
		}

		if (childNum > num)
		{
			for (int i = childNum; i > num; i--)
			{
				GameObject go = dotGrid.transform.GetChild(i - 1).gameObject;
				// Detaching before Destroy drops the child count at once, since Destroy takes
				// effect later, so the loop below sees only the kept dots.
				go.transform.parent = null;
				Destroy(go);
			}
		}
		else if (childNum < num)
		{
			for (int i = 0; i < num - childNum; i++)
			{
				GameObject item=Instantiate(prototype)as GameObject;
				item.transform.parent = dotGrid.transform;
			}
		}

		dotList.Clear();
		for (int i = 0; i < dotGrid.transform.childCount; i++)
		{
			var item = dotGrid.transform.GetChild(i).GetComponent<UISprite>();
			item.spriteName = deactiveName;
			item.MakePixelPerfect();
			dotList.Add(dotGrid.transform.GetChild(i).GetComponent<UISprite>());
		}
		dotGrid.ForceReposition();
		lightIndex = 0;

		// Centers the row, e.g. cellWidth 20 and 5 dots shift the grid to x -40.
		float x = dotGrid.cellWidth * (num - 1) / 2f;
		Vector3 pos = Vector3.zero;
		pos.x -= x;
		dotGrid.transform.localPosition = pos;
	}

	public int lightIndex
	{
		set
		{
			if (mNum == 1)
			{
				return;
			}
			// Out-of-range indices, including any index when dotList is empty, are ignored.
			if (value >= 0 && value < dotList.Count)
			{
				foreach (var item in dotList)
				{
					item.spriteName = deactiveName;
					item.MakePixelPerfect();
				}
				dotList [value].spriteName = activeName;
				dotList [value].MakePixelPerfect();
			}
		}
	}

	public bool debugMode;

	void OnGUI()
	{
		if (debugMode)
		{
			
		}
	}
}
