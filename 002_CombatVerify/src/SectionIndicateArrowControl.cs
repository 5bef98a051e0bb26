/*
 * Places a single flag-and-arrow marker beside one section item and points it at that item.
 * Instance lazily loads the prefab under the temp node and leaves it inactive. Init finds the
 * Item_Section with the requested id, measures the label to size the flag background, and puts the
 * flag left or right of the item depending on the name of the item's parent. Show and Hide toggle
 * the marker, and Destroy clears the static so that the next Instance call builds a fresh one.
 */
using UnityEngine;
 
public class SectionIndicateArrowControl : MonoBehaviour {
	/// <summary>
	/// Extra width added to the measured label width to size the flag background.
	/// </summary>
	public const int WidthAdjust = 90;
	private static SectionIndicateArrowControl instance;
	
	public UILabel flagLabel;
	public Transform flagArrowTf;
	public Transform arrowSpriteTf;
	public Transform flagBgTf;
	public Transform flagTf;

	public static SectionIndicateArrowControl Instance()
	{
		if (instance == null) {
			GameObject go = Instantiate(Resources.Load("GUI2.0/Prefabs/Controls/SectionIndicateArrow"))as GameObject;
			go.transform.parent = UIInfo.Instance().tempNode.transform;
			go.transform.localPosition = new Vector3(0, 0, -50);
			NGUITools.SetActive(go, false);

			instance = go.GetComponent<SectionIndicateArrowControl>();
		}
		
		return instance;
	}

	public void Init(int sectionId ,Transform tf) {
		Item_Section itemSection = null;
				
		Item_Section[] sectionItems = tf.GetComponentsInChildren<Item_Section>();
		foreach (Item_Section sectionItem in sectionItems) {
			if (sectionItem.sectionId == sectionId) {
				itemSection = sectionItem;
				break;
			}
		}

		// When no child item has the id, nothing moves and the marker keeps its previous layout.
		if (itemSection == null) 
		{
			return;
		}
		
		Vector2 size = NGUIToolsExt.GetRelativeSize(itemSection.transform, transform);
		Vector3 anchorPos = NGUIToolsExt.GetRelativeTargetPosition(UIInfo.Instance().D2UICamera, itemSection.transform, transform);

		Debug.Log(anchorPos.ToString());

		// 计算
		flagLabel.text = "材料掉落关卡";
		int flagLabelWidth = Mathf.RoundToInt(flagLabel.relativeSize.x * flagLabel.gameObject.transform.localScale.x);
		int flagLabelHeight = Mathf.RoundToInt(flagLabel.relativeSize.y * flagLabel.gameObject.transform.localScale.y);

		// flagBg
		flagBgTf.localScale = new Vector3(flagLabelWidth + WidthAdjust, 98);

		// flagLabel
		flagLabel.transform.localPosition = Vector3.zero;
		flagLabel.transform.Translate(-flagLabelWidth /2, flagLabelHeight/2, -50);

		// flag的Y轴计算一样，不再计算
		switch (itemSection.transform.parent.name) {
		case "Right":
			flagArrowTf.localPosition = new Vector3(flagBgTf.localScale.x/2 - 5, 0);
			flagArrowTf.eulerAngles = new Vector3(0, 0, 180);
			
			int tempValue = (int)anchorPos.x - ((int)(size.x/2) + Mathf.RoundToInt(flagBgTf.localScale.x/2 + arrowSpriteTf.localScale.x));
			flagTf.transform.localPosition = new Vector3(tempValue + 5, anchorPos.y, -160);
			break;
		case "Left":
			flagArrowTf.localPosition = new Vector3(-flagBgTf.localScale.x/2 + 5, 0);
			flagArrowTf.eulerAngles = Vector3.zero;
			tempValue = (int)anchorPos.x + (int)(size.x/2) + Mathf.RoundToInt(flagBgTf.localScale.x/2 + arrowSpriteTf.localScale.x);
			flagTf.transform.localPosition = new Vector3(tempValue - 5, anchorPos.y, -160);
			break;
		default:
			break;
		}
	}

	public void Show()
	{
		NGUITools.SetActive(gameObject, true);
	}

	public void Hide()
	{
		NGUITools.SetActive(gameObject, false);
	}


	public void Destroy()
	{
		instance = null;
		Destroy(gameObject);
	}
}
