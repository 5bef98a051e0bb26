/*
 * Lists shop goods in a grid of pooled Item_Shop rows and handles buying. Show clears the rows and
 * asks for the prop list. Its reply adds the props marked ShowInMall, shows the pane and then asks
 * for the card packages, whose reply appends them after the props. Prop rows buy one item by base
 * id and package rows pay by their payFunctionId; both purchases answer in Ret_BuyPropertyItem,
 * which plays the reward drop.
 */
using System.Collections.Generic;
using UnityEngine;

// 商城: the card packages and the props on sale as Item_Shop rows; a row's buy button buys one.
public class ShopPane : UIPane
{
	private const string path = "GUI2.0/Prefabs/ShoppingSystem/ShopPane";
	private Transform mCenterPanelTf;

	public ShopPane() : base(path)
	{
		mCenterPanelTf = centerTweenTf.FindChild("Panel1");
		UIEventManager.Instance().Ret_UserMallInfoGet = Ret_UserMallInfoGet;
		// Package payments and prop purchases share one reply handler.
		UIEventManager.Instance().Ret_UserPayPackage = Ret_BuyPropertyItem;
		UIEventManager.Instance().Ret_PropertyItemList = Ret_PropertyItemList;
		UIEventManager.Instance().Ret_BuyPropertyItem = Ret_BuyPropertyItem;
	}

	public override void Show()
	{
		// The loading cover stays up until the prop list answers, and the pane itself only appears
		// then.
		Loading.Instance().Show();
		ClearItems();
		PlayerController.Instance.ReqPropertyItemList();
	}

	void Ret_UserMallInfoGet(CSEvent evt)
	{
		if (evt.GetUserData<int>(0) == 0)
		{
			foreach (Mall_InfoGet.nest_data.nest_cardPackage package in evt.GetUserData<Mall_InfoGet.nest_data.nest_cardPackage[]>(1))
			{
				Item_Shop item = AddItem();
				item.Init(package);
				item.callback = (go) => {
					Loading.Instance().Show();
					PlayerController.Instance.ReqMallPayPackage(NGUITools.FindInParents<Item_Shop>(go).payFunctionId);
				};
			}
			// Rows come from a pool, so the grid is repositioned after each batch is added.
			mCenterPanelTf.GetComponent<UIGrid>().ForceReposition();
		}
	}

	Item_Shop AddItem()
	{
		GameObject go = UIPrototypeManager.Instance().GetGameObject(E_PrototypeType.Item_Shop);
		go.transform.parent = mCenterPanelTf;
		go.transform.localScale = Vector3.one;
		return go.GetComponent<Item_Shop>();
	}

	void Ret_PropertyItemList(CSEvent evt)
	{
		Loading.Instance().Hide();
		int errId = evt.GetUserData<int>(0);
		if (errId == 0)
		{
			foreach (Mall_PropItemInfo info in DBManager.Instance().GetMallPropList())
			{
				if (info.ShowInMall)
				{
					Item_Shop item = AddItem();
					item.Init(info);
					item.callback = Buy;
				}
			}
		}
		else
		{
			ErrorCode.Instance().ShowErrorDialog(errId);
		}
		// The pane is shown even when the list failed, with no rows, and the package request still
		// follows.
		base.Show();
		mCenterPanelTf.GetComponent<UIGrid>().ForceReposition();
		PlayerController.Instance.ReqMallInfoList();
	}

	void Buy(GameObject go)
	{
		Item_Shop item = NGUITools.FindInParents<Item_Shop>(go);
		Loading.Instance().Show();
		PlayerController.Instance.ReqBuyPropertyItem(item.propBaseId, 1);
	}

	void Ret_BuyPropertyItem(CSEvent evt)
	{
		Loading.Instance().Hide();
		int errId = evt.GetUserData<int>(0);
		if (errId == 0)
		{
			// The pane hides while the reward plays and comes back through base.Show, which skips
			// this class's Show, so the rows are not rebuilt.
			DropPlayManager.Instance().ReceiveReward(evt.GetUserData<List<DropItem>>(1), (go) => Hide(), 1.5f, (go) => base.Show());
		}
		else
		{
			ErrorCode.Instance().ShowErrorDialog(errId);
		}
	}

	void ClearItems()
	{
		// Counts down because returning a row reparents it to the pool cache, which removes it
		// from this panel's children.
		for (int i = mCenterPanelTf.childCount; i > 0; i--)
		{
			UIPrototypeManager.Instance().ReturnGameObject(E_PrototypeType.Item_Shop, mCenterPanelTf.GetChild(i - 1).gameObject);
		}
	}

	public override void Destroy()
	{
		ClearItems();
		base.Destroy();
	}
}
