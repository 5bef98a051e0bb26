using System.Collections.Generic;
using UnityEngine;

// 商城: the props on sale as Item_Shop rows; a row's buy button buys one.
public class ShopPane : UIPane
{
	private const string path = "GUI2.0/Prefabs/ShoppingSystem/ShopPane";
	private Transform mCenterPanelTf;

	public ShopPane() : base(path)
	{
		mCenterPanelTf = centerTweenTf.FindChild("Panel1");
		UIEventManager.Instance().Ret_PropertyItemList = Ret_PropertyItemList;
		UIEventManager.Instance().Ret_BuyPropertyItem = Ret_BuyPropertyItem;
	}

	public override void Show()
	{
		Loading.Instance().Show();
		PlayerController.Instance.ReqPropertyItemList();
	}

	void Ret_PropertyItemList(CSEvent evt)
	{
		Loading.Instance().Hide();
		int errId = evt.GetUserData<int>(0);
		if (errId == 0)
		{
			ClearItems();
			foreach (Mall_PropItemInfo info in DBManager.Instance().GetMallPropList())
			{
				if (info.ShowInMall)
				{
					GameObject go = UIPrototypeManager.Instance().GetGameObject(E_PrototypeType.Item_Shop);
					go.transform.parent = mCenterPanelTf;
					go.transform.localScale = Vector3.one;
					Item_Shop item = go.GetComponent<Item_Shop>();
					item.Init(info);
					item.callback = Buy;
				}
			}
		}
		else
		{
			ErrorCode.Instance().ShowErrorDialog(errId);
		}
		base.Show();
		mCenterPanelTf.GetComponent<UIGrid>().ForceReposition();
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
			DropPlayManager.Instance().ReceiveReward(evt.GetUserData<List<DropItem>>(1), (go) => Hide(), 1.5f, (go) => base.Show());
		}
		else
		{
			ErrorCode.Instance().ShowErrorDialog(errId);
		}
	}

	void ClearItems()
	{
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
