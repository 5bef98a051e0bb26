/*
 * Builds the compose list for one card type, with one card group per star rank from 3 to 7, under
 * a table found in the pane prefab. The constructor clears the table and fills it. Show activates
 * the table, repositions each group and then the table, and rebuilds the collider for the new
 * layout. A click on a card in any group is forwarded to the public clickCallback.
 */
using UnityEngine;

public class ComposeContentPane : UIPane
{
	private const string path = "GUI2.0/Prefabs/CardSystem/ComposeContentPane";
	public UIEventListener.VoidDelegate clickCallback;
	
	private CardType mCardType;
	private Object groupPrefab;
	private Transform mComposeTableTf;

	public ComposeContentPane(CardType cardType) : base(path)
	{
		mCardType = cardType;
		groupPrefab = Resources.Load("GUI2.0/Prefabs/CardSystem/ComposeCardGroup");
		mComposeTableTf = centerTweenTf.FindChild("Panel1/Table");
		InitComposeCardList(mCardType);
	}

	void ClearCardGroup()
	{
		// Walks backward because each child is reparented away during the loop. Moving it under
		// tempNode takes it out of the table at once, while Destroy only takes effect at the end
		// of the frame.
		for (int i = mComposeTableTf.childCount; i > 0; i--) {
			Transform t = mComposeTableTf.GetChild(i - 1);
			t.GetComponent<ComposeCardGroup>().Clear();
			t.parent = UIInfo.Instance().tempNode.transform;
			Object.Destroy(t.gameObject);
		}
	}

	void InitComposeCardList(CardType cardType)
	{
		ClearCardGroup();
		//初始化3星卡
		GameObject obj = Object.Instantiate(groupPrefab) as GameObject;
		ComposeCardGroup ccg = obj.GetComponent<ComposeCardGroup>();
		// The lambda reads clickCallback when the click happens, not now, so the owner can assign
		// it after the constructor returns.
		ccg.clickCallback = (go) => {
			clickCallback(go);
		};
		ccg.InitCards(3, cardType);
		//初始化4星卡
		if (ccg.cardCount > 0) {
			obj.transform.parent = mComposeTableTf;
			obj = Object.Instantiate(groupPrefab) as GameObject;
		}
		ccg = obj.GetComponent<ComposeCardGroup>();
		ccg.clickCallback = (go) => {
			clickCallback(go);
		};
		ccg.InitCards(4, cardType);
		//初始化5星卡
		if (ccg.cardCount > 0) {
			obj.transform.parent = mComposeTableTf;
			obj = Object.Instantiate(groupPrefab) as GameObject;
		}
		ccg = obj.GetComponent<ComposeCardGroup>();
		ccg.clickCallback = (go) => {
			clickCallback(go);
		};
		ccg.InitCards(5, cardType);
		//初始化6星卡
		if (ccg.cardCount > 0) {
			obj.transform.parent = mComposeTableTf;
			obj = Object.Instantiate(groupPrefab) as GameObject;
		}
		ccg = obj.GetComponent<ComposeCardGroup>();
		ccg.clickCallback = (go) => {
			clickCallback(go);
		};
		ccg.InitCards(6, cardType);
		//初始化7星卡
		if (ccg.cardCount > 0) {
			obj.transform.parent = mComposeTableTf;
			obj = Object.Instantiate(groupPrefab) as GameObject;
		}
		ccg = obj.GetComponent<ComposeCardGroup>();
		ccg.clickCallback = (go) => {
			clickCallback(go);
		};
		ccg.InitCards(7, cardType);
		// After rank 7 no further rank exists, so an object still left empty is destroyed instead
		// of reused.
		if(ccg.cardCount > 0) {
			obj.transform.parent = mComposeTableTf;
		} else {
			Object.Destroy(obj);
		}
	}

	void ReCalColliderRange()
	{
		// Each group is laid out before the table, so the table can position the groups by their
		// final sizes.
		for (int i = 0; i < mComposeTableTf.childCount; i++) {
			mComposeTableTf.GetChild(i).GetComponent<ComposeCardGroup>().ForceReposition();
		}
		mComposeTableTf.GetComponent<UITable>().ForceReposition();
		// The collider is added after both repositions, so it is built from the finished layout.
		NGUIToolsExt.AddWidgetCollider(mComposeTableTf.gameObject, 20);
	}

	public override void Show()
	{
		// The table is activated before the reposition and collider pass below.
		NGUITools.SetActive(mComposeTableTf.gameObject, true);
		ReCalColliderRange();
		base.Show();
	}
}
