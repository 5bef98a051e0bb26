/*
 * Prestige shop pane that fills six pooled item slots from a server list. Buying spends PvP
 * reputation, and a manual refresh costs crystals for each started hour left on the countdown.
 * Each request shows Loading, and the reply handlers registered in InitEvent hide it again. List
 * and refresh replies are applied only while the pane is active. A countdown label asks for the
 * list again when it runs out.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// 声望商店
/// </summary>
internal class PrestigeShopPane : UIPane
{
    const int ShopItemSlotNum = 6;
    public const int RefreshCrystalCost = 1;
    private const string path = "GUI2.0/Prefabs/ShoppingSystem/PrestigeShopPane";

    
    public PrestigeShopPane()
        : base(path)
    {
        // Handlers are assigned rather than added, so the most recently built pane receives these
        // replies.
        InitEvent();
        mCenterPanelTf = centerTweenTf.FindChild("Panel1");
        mShopGridCom = mCenterPanelTf.GetComponent<UIGrid>();
        mRefreshTimeLabel = bottomLeftTweenTf.FindChild("Label1").GetComponent<UILabel>();
        remainTimeCom = mRefreshTimeLabel.GetComponent<CountDownControl>();
        // When the countdown ends, the list is requested again.
        remainTimeCom.Callback = (go) => ReqPrestigeShopList();

        UIEventListener.Get(bottomRightTweenTf.FindChild("Button1").gameObject).onClick = (go) => reqPrestigeShopRefresh();
        InitShopItemGoes();
    }

    void InitEvent()
    {
        UIEventManager.Instance().Ret_ReqPrestigeShopList = Ret_reqPrestigeShopList;
        UIEventManager.Instance().Ret_ReqPrestigeShopBuy = Ret_reqPrestigeShopBuy;
        UIEventManager.Instance().Ret_ReqPrestigeShopRefresh = Ret_reqPrestigeShopRefresh;
    }

    void ReqPrestigeShopList()
    {
        Loading.Instance().Show();
        PlayerController.Instance.ReqPrestigeShopList();
    }

    void Ret_reqPrestigeShopList(CSEvent evt)
    {
        Loading.Instance().Hide();

        // A reply that arrives after the pane was closed is not applied.
        if (go_pane.active)
        {
            // Reply layout: slot 0 is the error id, slot 1 the mall entries, slot 2 the next
            // refresh time in server time.
            int errId = evt.GetUserData<int>(0);
            if (errId == (int)ErrorType.Normal)
            {
                InitShopItems(evt.GetUserData<Pvp_MallInfoGet.nest_data.nest_mallInfo[]>(1));
                // Remaining seconds are the refresh stamp minus the current server stamp; for
                // example 10000 minus 6400 gives 3600.
                FreshRemainTime = evt.GetUserData<int>(2) - CardGame.ToSrvTimeStamp(DateTime.Now);
            }
            else
            {
                ErrorCode.Instance().ShowErrorDialog(errId);
            }
        }
    }

    Item_PrestigeShop mCurSelectItemCom;

    /// <summary>
    /// Sold-out is checked before reputation. The clicked item is remembered only once the dialog
    /// is confirmed, so the buy reply knows which item to decrement.
    /// </summary>
    void BuyShopItem(GameObject go)
    {
        Item_PrestigeShop com = go.transform.GetComponent<Item_PrestigeShop>();
        if (com.state == Item_PrestigeShop.State.sellOut)
        {
            MessageBox.ShowWarningMessage(Localization.instance.Get("m_BuyTimeOut"));
        }
        else if (PlayerController.Instance.PvpReputation < com.Price)
        {
            MessageBox.ShowWarningMessage(Localization.instance.Get("m_PVPScoreNotEnough"));
        }
        else
        {
            var mb = new MessageBox(MessageBox.DialogResult.OKCancel);
            mb.SetTitle(string.Empty);
            mb.SetMessage(string.Format(Localization.instance.Get("_UsePvpScore"), com.Price));
            mb.SetRightButton(Localization.instance.Get("Confirm"), MessageBox.Btn_bg.normal, (go2) => 
            {
                mCurSelectItemCom = com;
                PlayerController.Instance.ReqPrestigeShopBuy(com.pos, com.Price);
            });
            mb.Show();
        }
    }

    void Ret_reqPrestigeShopBuy(CSEvent evt)
    {
        Loading.Instance().Hide();
        int errId = evt.GetUserData<int>(0);
        if (errId == (int)ErrorType.Normal)
        {
            // A buy reply with no remembered item skips the decrement.
            if(mCurSelectItemCom != null)
            {
                mCurSelectItemCom.CanBuyNum--;
                mCurSelectItemCom = null;
            }
            DropItem dItem = evt.GetUserData<DropItem>(1);
            var manager = DropPlayManager.Instance();

            var items = new List<DropItem>();
            items.Add(dItem);
            // After the reward display the pane hides and the top bar switches to prestige style.
            // The other callback reopens the pane through base.Show, which does not request the
            // list again.
            manager.ReceiveReward(items, (go) =>
            {
                Hide();
                UserInfoPane.Instance().TopLeftStyle = UserInfoPane.Style.prestige;
            }, 1.5f, (go) => base.Show());            
        }
        else
        {
            ErrorCode.Instance().ShowErrorDialog(errId);
        }
    }

    void reqPrestigeShopRefresh()
    {
        // Seconds left are divided by 3600 and rounded up, then multiplied by RefreshCrystalCost;
        // 5400 s gives 1.5, rounded to 2 crystals, and 0 s costs nothing.
        int cost = (int)Math.Ceiling(FreshRemainTime / 3600.0f) * RefreshCrystalCost;
        if (PlayerController.Instance.Crystal < cost)
        {
            MessageBox.ShowWarningMessage(Localization.instance.Get("m_CrystalNotEnough"));
        }
        else
        {
            var mb = new MessageBox(MessageBox.DialogResult.OKCancel);
            mb.SetTitle(string.Empty);
            mb.SetMessage(string.Format(Localization.instance.Get("_RefreshShop"), cost));
            mb.SetRightButton(Localization.instance.Get("Confirm"), MessageBox.Btn_bg.normal, (go2) =>
            {
                Loading.Instance().Show();
                PlayerController.Instance.ReqPrestigeShopRefresh(cost);
            });
            mb.Show();
        }
    }

    void Ret_reqPrestigeShopRefresh(CSEvent evt)
    {
        Loading.Instance().Hide();
        if (go_pane.active)
        {
            int errId = evt.GetUserData<int>(0);
            if (errId == (int)ErrorType.Normal)
            {
                MessageBox.ShowMessage(Localization.instance.Get("m_RefreshSuccess"));
                InitShopItems(evt.GetUserData<Pvp_MallInfoGet.nest_data.nest_mallInfo[]>(1));
                FreshRemainTime = evt.GetUserData<int>(2) - CardGame.ToSrvTimeStamp(DateTime.Now);
            }
            else
            {
                ErrorCode.Instance().ShowErrorDialog(errId);
            }
        }
    }
    void InitShopItemGoes()
    {
        // Creates exactly ShopItemSlotNum slots at the panel origin; the grid positions them in
        // ReCalColliderRange.
        for (int idx = 1; idx <= ShopItemSlotNum; idx++)
        {
            var go_item = UIPrototypeManager.Instance().GetGameObject(E_PrototypeType.Item_PrestigeShop);
            go_item.transform.parent = mCenterPanelTf;
            go_item.transform.localPosition = Vector3.zero;            
        }
    }

    /// <summary>
    /// Slots beyond the server entries get their 1-based slot number and a do-nothing click. With 4
    /// entries, children 4 and 5 receive Init(5) and Init(6).
    /// </summary>
    void InitShopItems(Pvp_MallInfoGet.nest_data.nest_mallInfo[] shopData)
    {
        for (int i = 0; i < mCenterPanelTf.childCount; i++)
        {
            var child = mCenterPanelTf.GetChild(i);
            if (i < shopData.Length)
            {
                var com = child.GetComponent<Item_PrestigeShop>();
                com.Init(shopData[i]);
                com.callback = BuyShopItem;
            }
            else
            {
                var com = child.GetComponent<Item_PrestigeShop>();
                com.Init(i + 1);
                com.callback = UIEventListenerExtension.NullVoidDelegate;
            }
        }
        NGUITools.SetActive(mCenterPanelTf.gameObject, true);
        ReCalColliderRange();
    }

    /// <summary>
    /// The grid is repositioned first so the drag restriction range is computed from the new item
    /// positions.
    /// </summary>
    private void ReCalColliderRange()
    {
        mShopGridCom.ForceReposition();
        mCenterPanelTf.GetComponent<RestrictControl>().ReCalRestrictRange();      
    }

    /// <summary>
    /// Closing the pane returns the top bar to the experience slider.
    /// </summary>
    public override void Hide()
    {
        UserInfoPane.Instance().TopLeftStyle = UserInfoPane.Style.expSlider;
        base.Hide();
    }

    public override void HideAndClean()
    {
        base.HideAndClean();
    }

    private int mFreshRemainTime;
    /// <summary>
    /// The moment the remaining time was last set; Show uses it to tell whether the refresh time
    /// passed while the pane was closed.
    /// </summary>
    private DateTime mFreshRemainSetTime = DateTime.Now;
    /// <summary>
    /// The setter clamps negative values to 0, drops the seconds past a whole minute only when they
    /// are under 15, records the set time, and starts the countdown only when the result is
    /// positive. For example, 3610 becomes 3600 and 3620 stays 3620.
    /// </summary>
    private int FreshRemainTime
    {
        get { return mFreshRemainTime; }
        set 
        {
            if (value < 0)
                value = 0;
            int delta = value % 60;
            if (delta < 15)
                value -= delta;
            mFreshRemainTime = value;
            mFreshRemainSetTime = DateTime.Now;
            if (mFreshRemainTime > 0)
            {
                remainTimeCom.from = mFreshRemainTime;
                remainTimeCom.format = Localization.instance.Get("_AutoRefreshTime");
                remainTimeCom.StartCounting();
            }
               
        }
    }

    Transform mCenterPanelTf;
    UIGrid mShopGridCom;
    UILabel mRefreshTimeLabel;
    bool initialized = false;
    /// <summary>
    /// The arena level at the last list request, compared in Show.
    /// </summary>
    int mPvpLev;
    CountDownControl remainTimeCom;

    public override void Show()
    {
        // The list is fetched again on first open, after the arena level changes, or when the
        // refresh time passed while the pane was closed; otherwise the cached stock is shown.
        if (!initialized || mPvpLev != PlayerController.Instance.PvpLevel
            || (FreshRemainTime > 0 && (DateTime.Now - mFreshRemainSetTime).TotalSeconds >= FreshRemainTime))
        {
            base.Show();
            ReqPrestigeShopList();

            // The level and flag are recorded after the request so the next Show can tell whether
            // a new fetch is needed.
            mPvpLev = PlayerController.Instance.PvpLevel;
            initialized = true;
        }
        else
        {
            base.Show();
        }
        UserInfoPane.Instance().TopLeftStyle = UserInfoPane.Style.prestige;

    }
}
