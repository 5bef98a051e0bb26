/*
 * Runs a shop pane for paid card draws. It shows a carousel of the cards that can be drawn with
 * crystal or reputation, prices a single draw and a multi draw, asks the player to confirm, then
 * sends the draw request. The constructor builds the carousel, wires both buttons and registers
 * Ret_UserPayDrawCard as the reply handler. Show works from whatever payType and prayOncePrice are
 * already set. On a successful reply the pane hides and plays the reward drop, then opens
 * DisplayPane for several cards or reopens itself for one.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

internal class PrayPane : UIPane
{
	private const string path = "GUI2.0/Prefabs/ShoppingSystem/PrayPane";
	
	/// <summary>
	/// The card prayed up to.
	/// </summary>
	private int mMultiPrayNum = 10;
	private UILinearLayout linearLayout;
	private GameObject mLinearLayoutGo;
	/// <summary>
	/// Filled once by InitDrawCardList from rows with pay_type 0 (crystal) and 2 (reputation), and
	/// used as the carousel's data source.
	/// </summary>
	private List<DropItem> crystalCards = new List<DropItem>();
	private List<DropItem> reputationCards = new List<DropItem>();
	private	DisplayPane mDisplayPane;
	private UILabel mMultiPrayNumLabel;
	private UILabel multiPriceLabel;
	private UILabel oncePriceLabel;
	private int mPrayOncePrice;
	private UISprite payTypeSprite1;
	private UISprite payTypeSprite2;
	private PlayerController.PayType mPayType;
	private bool initialized;

    public PrayPane() : base(path)
	{
		InitEvent();
		
		// The carousel sits under tempNode and stays inactive until InitEllipseLayout fills it and
		// turns it on.
		mLinearLayoutGo = UnityEngine.Object.Instantiate(Resources.Load("GUI2.0/Prefabs/ShoppingSystem/LinearLayout")) as GameObject;
		mLinearLayoutGo.transform.parent = UIInfo.Instance().tempNode.transform;
		mLinearLayoutGo.transform.localPosition = Vector3.zero;
		mLinearLayoutGo.transform.localScale = Vector3.one;
		NGUITools.SetActive(mLinearLayoutGo, false);
		
		linearLayout = mLinearLayoutGo.transform.FindChild("Contents").GetComponent<UILinearLayout>();
		// The layout calls this to refill a recycled item at a data index. The list is chosen by
		// the current payType, and an index past its end logs an error and leaves the item
		// unchanged.
		linearLayout.updateContentAction = delegate(GameObject go, int index) {
			if (payType == PlayerController.PayType.Crystal)
			{
				if (crystalCards.Count < index + 1)
				{
					Debug.LogError("error");
					return;
				}
				go.GetComponent<BigCardControl>().Init(crystalCards[index]);
			}
			else
			{
				if (reputationCards.Count < index + 1)
				{
					Debug.LogError("error");
					return;
				}
				go.GetComponent<BigCardControl>().Init(reputationCards[index]);
			}
		};
		
		// Button2 always draws once, while Button1 draws the current mMultiPrayNum.
		UIEventListener.Get(bottomTweenTf.FindChild("Button2").gameObject).onClick 
			= delegate(GameObject go) {
            UserPayDrawCard(1);
		};
		
		UIEventListener.Get(bottomTweenTf.FindChild("Button1").gameObject).onClick 
			= delegate(GameObject go) {
			UserPayDrawCard(mMultiPrayNum);
		};
		
		payTypeSprite1 = bottomTweenTf.FindChild("Button2/Sprite").GetComponent<UISprite>();
		payTypeSprite2 = bottomTweenTf.FindChild("Button1/Sprite").GetComponent<UISprite>();
		oncePriceLabel = bottomTweenTf.FindChild("Button2/Price").GetComponent<UILabel>();
		multiPriceLabel = bottomTweenTf.FindChild("Button1/Price").GetComponent<UILabel>();
		mMultiPrayNumLabel = bottomTweenTf.FindChild("Button1/Label").GetComponent<UILabel>();

		mDisplayPane = new DisplayPane();
		// Returning from the multi-card display shows the user info pane and this pane again.
		mDisplayPane.SetReturnCallback(delegate(GameObject go) {
			UserInfoPane.Instance().Show();
			Show();
		});
	}
	
	void InitEvent()
	{
		UIEventManager.Instance().Ret_UserPayDrawCard = Ret_UserPayDrawCard; 
	}
	
	private void UserPayDrawCard(int drawTime)
	{
		// The check uses strict greater-than, so a player at exactly MaxCardNum can still draw.
		// Above it, the exceed box hides this pane and no request is sent.
		if (PlayerController.Instance.CardNum > PlayerController.Instance.MaxCardNum)
		{
			var exceedMessageBox = ExceedMessageBox.CreateInstance();
			exceedMessageBox.backAction = null;
			exceedMessageBox.hidePrePaneAction = () => {
				Hide();
			};
			exceedMessageBox.Show();
			return;	
		}

		int needMoney = 0;
		// A ten draw is charged for nine. At a price of 300 it costs 2700, while three draws cost
		// 3 * 300 = 900.
		if (drawTime == 10)
		{
			needMoney = 9 * prayOncePrice;
		}
		else
		{
			needMoney = drawTime * prayOncePrice;
		}
		switch(payType)
		{
		case PlayerController.PayType.Crystal:
			// The confirm callback shows Loading before sending, and Ret_UserPayDrawCard hides
			// Loading when the reply arrives.
			if (needMoney <= PlayerController.Instance.Crystal)
			{
				MessageBox.ShowMessage(string.Empty, string.Format(Localization.instance.Get("_DrawCard_Crystal"), needMoney), delegate(GameObject go1) {
					Loading.Instance().Show();
					PlayerController.Instance.ReqMallPayDrawCard(payType, drawTime, prayOncePrice);
				});
			}
			else
			{
				MessageBox.ShowWarningMessage(Localization.instance.Get("m_CrystalNotEnough"));
                // Only the crystal shortfall makes an active guide leave.
                if (GuideRouter.isActive)
                {
                    GuideRouter.Instance().Leave();
                }
			}
			break;
		case PlayerController.PayType.Reputation:
			if (needMoney <= PlayerController.Instance.Reputation)
			{
				MessageBox.ShowMessage(string.Empty, string.Format(Localization.instance.Get("_DrawCard_Requtation"), needMoney), delegate(GameObject go2) {
					Loading.Instance().Show();
					PlayerController.Instance.ReqMallPayDrawCard(payType, drawTime, prayOncePrice);
				});
			}
			else
			{
				MessageBox.ShowWarningMessage(Localization.instance.Get("m_ReputationNotEnough"));
			}
			break;
		default:
			Debug.LogError("pay Type wrong");
			break;
		}
	}
	
    private void Ret_UserPayDrawCard(CSEvent evt)
	{
		Loading.Instance().Hide();
		// Slot 0 of the reply holds the result code, where 0 means success. Slot 1 holds the drawn
		// cards.
		var code = evt.GetUserData<int>(0);
		if (code == 0)
		{
			Hide();
			var cards = evt.GetUserData<Mall_DrawCard.nest_data[]>(1);
			// The last callback decides what follows the drop: more than one card opens
			// DisplayPane with them, and a single card reopens this pane.
			DropPlayManager.Instance().ReceiveReward(cards,
				delegate(GameObject go1) {
				// DO NOTHING
			}, 
			1.5f, 
			delegate(GameObject go2) {
				if (cards.Length > 1)
				{
					UserInfoPane.Instance().Hide();
					mDisplayPane.SetSource(cards);
					mDisplayPane.Show();
				}
				else
				{
					Show();
				}
			});
		}
		else
		{
			ErrorCode.Instance().ShowErrorDialog(code);
		}
	}
	
	private void UpdateMultiPrayNum()
	{
		switch (payType)
		{
		case PlayerController.PayType.Crystal:
			// Integer division gives the number of affordable draws. With 2500 crystal at 300 each
			// that is 8. With 2700 it is 9, which is raised to 10, and that still fits because a
			// ten draw costs nine.
			mMultiPrayNum = PlayerController.Instance.Crystal / prayOncePrice;
			break;
		case PlayerController.PayType.Reputation:
			mMultiPrayNum = PlayerController.Instance.Reputation / prayOncePrice;
			break;
		}
		if (mMultiPrayNum > 9) mMultiPrayNum = 10;
		// Zero or one affordable draw still shows 1, so the button always offers at least one
		// draw.
		if (mMultiPrayNum <= 1) mMultiPrayNum = 1;
		mMultiPrayNumLabel.text = string.Format(Localization.instance.Get("_prayTen"), mMultiPrayNum);
		multiPriceLabel.text = (mPrayOncePrice * mMultiPrayNum).ToString();
	}
	
	public int prayOncePrice
	{
        // Both price labels are refreshed from the current mMultiPrayNum. With a price of 300 and
        // a count of 10 the multi label reads 3000.
        set 
		{ 
			mPrayOncePrice = value;
			oncePriceLabel.text = mPrayOncePrice.ToString();
			multiPriceLabel.text = (mPrayOncePrice * mMultiPrayNum).ToString();
		}
        get { return mPrayOncePrice; }
	}
	
	public PlayerController.PayType payType
	{
		// Only Crystal and Reputation change the icons and button backgrounds. Any other value
		// leaves them as they were.
		set 
		{ 
			mPayType = value;
			switch (mPayType)
			{
			case PlayerController.PayType.Crystal:
				payTypeSprite1.spriteName = payTypeSprite2.spriteName = "icon_crystal";
				bottomTweenTf.FindChild("Button1/Background").GetComponent<UISprite>().spriteName = "bt_blue2";
				bottomTweenTf.FindChild("Button2/Background").GetComponent<UISprite>().spriteName = "bt_blue2";
				break;
			case PlayerController.PayType.Reputation:
				payTypeSprite1.spriteName = payTypeSprite2.spriteName = "icon_reputation";
				bottomTweenTf.FindChild("Button1/Background").GetComponent<UISprite>().spriteName = "bt_standard3";
				bottomTweenTf.FindChild("Button2/Background").GetComponent<UISprite>().spriteName = "bt_standard3";
				break;
			}
		}
        get { return mPayType; }
	}

	private void InitDrawCardList()
	{
		crystalCards.Clear();
		reputationCards.Clear();
		var mc_pay_draw_cards_enumerator = DBManager.Instance().PayDrawCardEnumerator;
		while (mc_pay_draw_cards_enumerator.MoveNext())
		{
			// Each row's content is a list of entries separated by ';', and the second '_' part of
			// each entry is parsed as the card id. For "a_5;b_7;" that gives ids 5 and 7. Empty
			// entries and ids that fail to parse are skipped. Rows of other pay types add nothing.
			string[] cards_id_list = mc_pay_draw_cards_enumerator.Current.content.Split(';');
			if (mc_pay_draw_cards_enumerator.Current.pay_type == 0)
			{
				foreach (var item in cards_id_list)
				{
					if (item.Length == 0)
					{
						continue;
					}
					string[] info = item.Split('_');
					int step;
					if (int.TryParse(info[1], out step))
					{
						crystalCards.Add(new DropItem(DropItem.GetCardDropType(step), step, 1));
					}
				}
			}
			else if (mc_pay_draw_cards_enumerator.Current.pay_type == 2)
			{
				foreach (var item in cards_id_list)
				{
					if (item.Length == 0)
					{
						continue;
					}
					string[] info = item.Split('_');
					int step;
					if (int.TryParse(info[1], out step))
					{
						reputationCards.Add(new DropItem(DropItem.GetCardDropType(step), step, 1));
					}
				}
			}
		}
	}
	
	private void InitEllipseLayout(List<DropItem> drawCardList)
	{
		// Both shown and cached items go back to the prototype pool before the carousel is
		// rebuilt, so repeated Show calls don't pile up items.
		foreach (var item in linearLayout.tfShow)
		{
			UIPrototypeManager.Instance().ReturnGameObject(E_PrototypeType.Item_LinearLayout, item.gameObject);
		}
		foreach (var item in linearLayout.tfCache)
		{
			UIPrototypeManager.Instance().ReturnGameObject(E_PrototypeType.Item_LinearLayout, item.gameObject);
		}
		
		linearLayout.transform.localPosition = Vector3.zero;
		linearLayout.childNum = drawCardList.Count;
		int dataCardNum = 7;
		// The start point is random and clamped at 0. With 30 cards and a random value of 0.5 it
		// gives 15 - 10 = 5. With 10 cards or fewer it is always 0. At most seven items are built
		// from start on, each tagged with its data index. InitPositions receives start + 2.
		int start = (int)(UnityEngine.Random.value * drawCardList.Count - 10);
		start = Math.Max(0, start);
		for (int i = start, j = 0; i < drawCardList.Count && j < dataCardNum; i++, j++)
		{
			var go = UIPrototypeManager.Instance().GetGameObject(E_PrototypeType.Item_LinearLayout);
			go.GetComponent<BigCardControl>().Init(drawCardList[i]);
			go.transform.parent = linearLayout.transform;
			go.transform.localScale = Vector3.one;
			go.transform.localPosition = Vector3.zero;
			go.GetComponent<UILinearLayoutDragContents>().relativePositionIndex = i;
		}
		linearLayout.InitPositions(start + 2);
		NGUITools.SetActive(mLinearLayoutGo, true);
		linearLayout.Play();
	}
	
	public override void Show()
	{
		// Card lists are read from DBManager only on the first Show. Later shows reuse them.
		if (!initialized)
		{
			InitDrawCardList();
			initialized = true;
		}
		
		if (payType == PlayerController.PayType.Crystal)
		{
			InitEllipseLayout(crystalCards);
		}
		else if (payType == PlayerController.PayType.Reputation)
		{
			InitEllipseLayout(reputationCards);
		}
		// Runs after the layout and before base.Show, so the multi-draw count and price reflect
		// the current balance each time the pane opens.
		UpdateMultiPrayNum();
		base.Show();
	}
	
	public override void Hide()
	{
		// Only the carousel is deactivated. Its pooled items stay attached until the next Show
		// returns them.
		NGUITools.SetActive(mLinearLayoutGo, false);
		base.Hide();
	}
	
	public override void HideAndClean()
	{
		// Returns every carousel item to the pool, destroys the carousel object and cleans the
		// display pane. Nothing here rebuilds the carousel afterwards.
		foreach (var item in linearLayout.tfShow)
		{
			UIPrototypeManager.Instance().ReturnGameObject(E_PrototypeType.Item_LinearLayout, item.gameObject);
		}
		foreach (var item in linearLayout.tfCache)
		{
			UIPrototypeManager.Instance().ReturnGameObject(E_PrototypeType.Item_LinearLayout, item.gameObject);
		}
		GameObject.Destroy(mLinearLayoutGo);
		
		mDisplayPane.HideAndClean();
		
		base.HideAndClean();
    }
}
