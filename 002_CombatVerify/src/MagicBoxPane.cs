/*
 * Runs the card-training screen, a grid of up to six slots whose behaviour depends on each slot's
 * state. The first Show only asks the server for the cards in training; the reply handler shows
 * the pane and fills the slots. Clicking a slot records it as curSelectItem and, by its state,
 * opens the card picker, offers to buy the slot, or claims the finished card. Each server reply
 * arrives through a handler registered with UIEventManager; it hides the loading screen and acts
 * only while the pane is active. The handlers keep three things in step: the slot widgets,
 * CardsInfo.trainingCardsTimeIds, and UIEventManager's finishCulNum counter.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

// 魔法屋pane
class MagicBoxPane : UIPane
{
    /// <summary>
    /// Number of slot children the centre panel is expected to hold; InitTrainingPane walks exactly
    /// this many.
    /// </summary>
    public const int MaxTrainingSlotNum = 6;
    private const string path = "GUI2.0/Prefabs/CardSystem/MagicBoxPane";
    private Transform mCenterPanelTf;
    private UIGrid mPaneGridCom;
    private MagicBoxSelectPane mCardSelectPane;
    /// <summary>
    /// Container for the cancel and speed-up buttons; it is slid in only while a training slot is
    /// highlighted.
    /// </summary>
    private Transform mBottomRightTweenTf2;//右下角的button容器
    private DescPane descPane;

    /// <summary>
    /// The slot most recently clicked; the start, buy-slot and claim reply handlers update this
    /// slot.
    /// </summary>
    private Item_MagicBox mCurSelectItem;
    /// <summary>
    /// The highlighted slot in training, which the cancel and speed-up buttons act on.
    /// </summary>
    private Item_MagicBox mCurSelectTrainingCard;
    private bool initialized;

    public MagicBoxPane() : base(path)
    {
        InitEvent();

        // The picker's return callback shows this pane again, and its selection goes through
        // SelectCardCallBack to start training in curSelectItem.
        mCardSelectPane = new MagicBoxSelectPane();
        mCardSelectPane.SetReturnCallback(new UIEventListener.VoidDelegate(this.Show));
        mCardSelectPane.SelectCallBack = SelectCardCallBack;

        mCenterPanelTf = centerTweenTf.FindChild("Panel1");
        mPaneGridCom = mCenterPanelTf.GetComponent<UIGrid>();

        mBottomRightTweenTf2 = go_pane.transform.FindChild("BottomRight2/TweenTransform");
        UIEventListener.Get(mBottomRightTweenTf2.FindChild("Button1").gameObject).onClick = delegate(GameObject go)
        {
            if(curSelectTrainingCard != null)
            {
                // Cancel button: asks for confirmation before sending the request, and does
                // nothing while no training slot is highlighted.
                ReqCardsCancelCulCard(curSelectTrainingCard.cardId);    
            }
        };
        UIEventListener.Get(mBottomRightTweenTf2.FindChild("Button2").gameObject).onClick = delegate(GameObject go)
        {
            if(curSelectTrainingCard != null)
            {
                // Speed-up button: the price comes from the slot's remainTime.
                ReqCardspayforCulCD(curSelectTrainingCard.cardId, curSelectTrainingCard.remainTime);      
            }
        };

        //模式介绍
        descPane = new DescPane(DescPane.Type.magicbox);
        descPane.SetReturnCallback(this.Show);

        UIEventListener.Get(bottomRightTweenTf.FindChild("Button1").gameObject).onClick = delegate(GameObject go)
        {
            // The description pane's return callback is Show, so closing it brings this pane back.
            Hide();
            descPane.Show();
        };
    }

    /// <summary>
    /// Setting this to a slot in the training state also makes it the highlighted slot, which slides
    /// the bottom-right buttons in.
    /// </summary>
    private Item_MagicBox curSelectItem
    {
        get
        {
            return mCurSelectItem;
        }
        // value must not be null, because its state is read straight away; a slot that is not
        // training leaves the current highlight unchanged.
        set
        {
            mCurSelectItem = value;
            if(mCurSelectItem.state == Item_MagicBox.State.training)
            {
                curSelectTrainingCard = mCurSelectItem;   
            }
        }
    }

    private Item_MagicBox curSelectTrainingCard
    {
        get
        {
            return mCurSelectTrainingCard;
        }
        set
        {
            // The previous slot is deselected first, so at most one slot shows as selected;
            // assigning null also slides the button container out.
            if(mCurSelectTrainingCard != null)
            {
                mCurSelectTrainingCard.selected = false;   
            }
            mCurSelectTrainingCard = value;
            if(value == null)
            {
                mBottomRightTweenTf2.GetComponent<TweenPosition>().Play(false);
            }
            else
            {
                mCurSelectTrainingCard.selected = true;
                mBottomRightTweenTf2.GetComponent<TweenPosition>().Play(true);
            }
        }
    }

    public override void Hide()
    {
        // The button container is slid out before hiding; Show slides it back in if a training
        // slot is still highlighted.
        mBottomRightTweenTf2.GetComponent<TweenPosition>().Play(false);
        PreHide();
    }

    public override void HideAndClean()
    {
        // The card picker is cleaned along with this pane because this pane created it.
        mCardSelectPane.HideAndClean();

        mBottomRightTweenTf2.GetComponent<TweenPosition>().Play(false);
        base.HideAndClean();
    }

    public override void Show()
    {
        // On the first call the pane is not shown yet; the Get reply handler calls Show again,
        // which then reaches base.Show because initialized is already true.
        if(!initialized)
        {
            ReqCardsGetCulCards();    
        }
        else
        {
            base.Show();
        }
        initialized = true;
        
        if(curSelectTrainingCard != null)
        {
            mBottomRightTweenTf2.GetComponent<TweenPosition>().Play(true);               
        }
    }

    #region Event
    // 初始化注册事件
    private void InitEvent()
    {
        // Each reply handler is assigned rather than added, so these calls are tied to this
        // instance.
        UIEventManager.Instance().Ret_ReqCardsGetCulCards = Ret_ReqCardsGetCulCards;
        UIEventManager.Instance().Ret_ReqCardsStartCulCard = Ret_ReqCardsStartCulCard;
        UIEventManager.Instance().Ret_ReqCardsaddCulSlot = Ret_ReqCardsaddCulSlot;
        UIEventManager.Instance().Ret_ReqCardspayforCulCD = Ret_ReqCardspayforCulCD;
        UIEventManager.Instance().Ret_ReqCardsfinishCulCard = Ret_ReqCardsfinishCulCard;
        UIEventManager.Instance().Ret_ReqCardsCancelCulCard = Ret_ReqCardsCancelCulCard;
    }

    /// <summary>
    /// 请求正在培训的卡牌信息
    /// </summary>
    private void ReqCardsGetCulCards()
    {
        Loading.Instance().Show();
        PlayerController.Instance.ReqCardsGetCulCards();
    }

    /// <summary>
    /// 获取正在培训的卡牌信息
    /// </summary>
    /// <param name="evt"></param>
    private void Ret_ReqCardsGetCulCards(CSEvent evt)
    {
        Loading.Instance().Hide();
        // Shows the pane before reading the reply; on the first load this is what makes go_pane
        // active for the check below.
        Show();
        if(go_pane.active)
        {
            int result = evt.GetUserData<int>(0);
            if(result == 0)
            {
                Ret_CardsGetCulCards.nest_data.nest_cardInfo[] cardInfos = 
                    evt.GetUserData<Ret_CardsGetCulCards.nest_data.nest_cardInfo[]>(1);
                // Slots are filled in the order the server lists the cards.
                InitTrainingPane(cardInfos);

                // The time-id list is rebuilt from scratch on each reply; entries whose id fails
                // to parse are skipped.
                CardsInfo.trainingCardsTimeIds.Clear();
                foreach(Ret_CardsGetCulCards.nest_data.nest_cardInfo card in cardInfos)
                {
                    int baseId;
                    int timeId;
                    if(PlayerController.ParseIDStr(card.id, out baseId, out timeId))
                    {
                        CardsInfo.trainingCardsTimeIds.Add(timeId);    
                    }
                }
            }
            else
            {
                ErrorCode.Instance().ShowErrorDialog(result);       
            }
        }
    }

    private void ReqCardsStartCulCard(int baseId, int timeId)
    {
        Loading.Instance().Show();
        // The server takes a single id string, e.g. baseId 12 and timeId 345 become "12_345".
        PlayerController.Instance.ReqCardsStartCulCard(baseId + "_" + timeId);   
    }

    private void Ret_ReqCardsStartCulCard(CSEvent evt)
    {
        Loading.Instance().Hide();

        // The picker is closed and this pane shown whatever the result, so an error dialog appears
        // over this pane.
        mCardSelectPane.Hide();
        Show();
        if(go_pane.active)
        {
            int result = evt.GetUserData<int>(0);
            if(result == 0)
            {
                if(curSelectItem != null)
                {
                    // curSelectItem is still the empty slot that opened the picker; it takes the
                    // server's data and becomes the highlighted training slot.
                    curSelectItem.Init(evt.GetUserData<Ret_CardsStartCulCard.nest_data>(1));
                    curSelectTrainingCard = curSelectItem;
                    CardsInfo.trainingCardsTimeIds.Add(curSelectTrainingCard.timeId);
                }
            }
            else
            {
                ErrorCode.Instance().ShowErrorDialog(result);       
            }
        }
    }

    // 请求新开卡牌培训位
    private void ReqCardsaddCulSlot()
    {
        // The new slot's position is one past the open count, e.g. with 3 open the price entry
        // numbered 4 is used.
        int cost = GetOpenSlotPrice(PlayerController.Instance.CulCardSlotNum + 1);
        if(PlayerController.Instance.Crystal < cost)
        {
            // Too few crystals shows a warning; otherwise the request is sent only after
            // confirmation in the dialog.
            MessageBox.ShowWarningMessage(String.Format(Localization.instance.Get("_NeedCrystal"), cost));   
        }
        else
        {
            MessageBox mb = new MessageBox(MessageBox.DialogResult.OKCancel);
            mb.SetTitle(string.Empty);
            mb.SetMessage(String.Format(Localization.instance.Get("_BuyNewCulSlot_Crystal"), cost));
            mb.SetRightButton(Localization.instance.Get("Confirm"), MessageBox.Btn_bg.normal, delegate(GameObject go2){
                Loading.Instance().Show();
                PlayerController.Instance.ReqCardsAddCulSlot();
            });
            mb.Show();                
        }
    }

    private void Ret_ReqCardsaddCulSlot(CSEvent evt)
    {
        Loading.Instance().Hide();

        if(go_pane.active)
        {
            int result = evt.GetUserData<int>(0);
            if(result == 0)
            {
                if(curSelectItem != null)
                {
                    // The bought slot, which was notOpen, becomes an empty slot ready to take a
                    // card.
                    curSelectItem.Init(Item_MagicBox.State.empty);
                }
            }
            else
            {
                ErrorCode.Instance().ShowErrorDialog(result);       
            }
        }
    }

    private void ReqCardspayforCulCD(string cardId, int remainTime)
    {
        // The crystal check happens before confirmation, using the price for the remaining time.
        int cost = GetSpeedUpTrainPrice(remainTime);
        if(PlayerController.Instance.Crystal < cost)
        {
            MessageBox.ShowWarningMessage(String.Format(Localization.instance.Get("_NeedCrystal"), cost));   
        }
        else
        {
            MessageBox mb = new MessageBox(MessageBox.DialogResult.OKCancel);
            mb.SetTitle(string.Empty);
            mb.SetMessage(String.Format(Localization.instance.Get("_BuySpeedCulCard_Crystal"), cost));
            mb.SetRightButton(Localization.instance.Get("Confirm"), MessageBox.Btn_bg.normal, delegate(GameObject go2){
                Loading.Instance().Show();
                PlayerController.Instance.ReqCardsPayforCulCD(cardId);
            });
            mb.Show();                
        }
    }

    private void Ret_ReqCardspayforCulCD(CSEvent evt)
    {
        Loading.Instance().Hide();

        if(go_pane.active)
        {
            int result = evt.GetUserData<int>(0);
            if(result == 0)
            {
                if(curSelectTrainingCard != null)
                {
                    // A paid speed-up marks the slot finished straight away and clears the
                    // highlight; finishCulNum counts it the same way the slot's own finish
                    // callback does.
                    curSelectTrainingCard.state = Item_MagicBox.State.trainingFinish;
                    curSelectTrainingCard = null;
                }
                // finishCulNum goes up when a slot finishes and down when a card is claimed, so it
                // tracks finished cards not yet claimed.
                UIEventManager.Instance().finishCulNum++;
            }
            else
            {
                ErrorCode.Instance().ShowErrorDialog(result);       
            }
        }

    }

    // 请求领取卡牌
    private void ReqCardsfinishCulCard(int baseCardId, int timeId)
    {
        Loading.Instance().Show();
        PlayerController.Instance.ReqCardsFinishCulCard(baseCardId, timeId);
        
    }

    private void Ret_ReqCardsfinishCulCard(CSEvent evt)
    {
        Loading.Instance().Hide();
        if(go_pane.active)
        {
            int result = evt.GetUserData<int>(0);
            if(result == 0)
            {
                // On success the reply carries the experience gained at index 1 and the card's new
                // level at index 2.
                int addedExp = evt.GetUserData<int>(1);
                int newLev = evt.GetUserData<int>(2);
                if(curSelectItem != null)
                {
                    MessageBox.ShowMessage(String.Format(Localization.instance.Get("_CardGetExp_CurLev"), addedExp, newLev));
                    curSelectItem.Init(Item_MagicBox.State.empty);
                    // The counter is decremented even if no slot is recorded.
                    CardsInfo.trainingCardsTimeIds.Remove(curSelectItem.timeId);
                }
                UIEventManager.Instance().finishCulNum--;
            }
            else
            {
                ErrorCode.Instance().ShowErrorDialog(result);       
            }
        }
    }

    // 终止卡牌培训
    private void ReqCardsCancelCulCard(string cardId)
    {
        MessageBox mb = new MessageBox(MessageBox.DialogResult.OKCancel);
        mb.SetTitle(string.Empty);
        mb.SetMessage(Localization.instance.Get("_CancelCardCul"));
        mb.SetRightButton(Localization.instance.Get("Confirm"), MessageBox.Btn_bg.normal, delegate(GameObject go2){
            Loading.Instance().Show();
            PlayerController.Instance.ReqCardsCancelCulCard(cardId);
        });
        mb.Show();
    }

    private void Ret_ReqCardsCancelCulCard(CSEvent evt)
    {
        Loading.Instance().Hide();

        if(go_pane.active)
        {
            int result = evt.GetUserData<int>(0);
            if(result == 0)
            {
                if(curSelectTrainingCard != null)
                {
                    // The cancelled slot goes back to empty, its time id leaves the training list,
                    // and the button container slides out through the setter.
                    curSelectTrainingCard.Init(Item_MagicBox.State.empty);
                    CardsInfo.trainingCardsTimeIds.Remove(curSelectTrainingCard.timeId);
                    curSelectTrainingCard = null;
                }
            }
            else
            {
                ErrorCode.Instance().ShowErrorDialog(result);  
            }
        }
    }

    private void SelectCardCallBack(int cardBaseId, int cardTimeId)
    {
        ReqCardsStartCulCard(cardBaseId, cardTimeId);
    }

    #endregion

    #region internal

    // 选择一个槽去操作，其中有已开启的空白培训位和未开启的
    // 卡牌信息
    private void SelectSlotCallBack(GameObject go)
    {
        // Assigning curSelectItem first also highlights the slot if it is in training, which is
        // the only effect of clicking a training slot.
        curSelectItem = go.transform.GetComponent<Item_MagicBox>();
        switch (curSelectItem.state)
        {
            case Item_MagicBox.State.empty:
                Hide();
                // This pane is hidden while the picker is open; the picker's return callback or
                // the start reply shows it again.
                mCardSelectPane.Show();
                break;
            case Item_MagicBox.State.notOpen:
                ReqCardsaddCulSlot();
                break;
            case Item_MagicBox.State.training:
                break;
            case Item_MagicBox.State.trainingFinish:
                // Claiming needs the slot's card base id and time id.
                ReqCardsfinishCulCard(curSelectItem.baseCardId, curSelectItem.timeId);
                break;
        }
    }

    // 卡牌到期回调
    private void trainingFinish(GameObject go)
    {
        Item_MagicBox item = go.transform.GetComponent<Item_MagicBox>();
        if(curSelectTrainingCard == item)
        {
            curSelectTrainingCard = null;
        }
        UIEventManager.Instance().finishCulNum++;
    }

    /// <summary>
    /// 加速训练的价格
    /// </summary>
    /// <returns>The speed up train price.</returns>
    /// <param name="remainTime">Remain time.</param>
    public int GetSpeedUpTrainPrice(int remainTime)
    {
        // The first pay-function entry gives the price per unit; the remaining time is rounded up
        // to whole units of 3600, e.g. 5400 gives 2 units, so 2 × price. When there is no entry
        // the result is -1.
        List<mc_pay_function> payFuncs = new List<mc_pay_function>();
        bool bFind = DBManager.Instance().FindPayFuncByType(PayFuncType.PAY_FOR_CUL_CD, out payFuncs);
        if(bFind)
        {
            return payFuncs[0].price * (int)Math.Ceiling(remainTime / 3600f); 
        }

        return -1;
    }

    /// <summary>
    /// Returns the price of the entry whose number equals pos, or -1 if there is no such entry.
    /// </summary>
    public int GetOpenSlotPrice(int pos)
    {
        List<mc_pay_function> payFuncs = new List<mc_pay_function>();
        bool bFind = DBManager.Instance().FindPayFuncByType(PayFuncType.ADD_CARD_CUL_SLOT, out payFuncs);
        if(bFind)
        {
            foreach(mc_pay_function payFunc in payFuncs)
            {
                if(payFunc.number == pos)
                    return payFunc.price;
            }
        }

        return -1;
    }

    /// <summary>
    /// 初始化培训面板
    /// </summary>
    private void InitTrainingPane(Ret_CardsGetCulCards.nest_data.nest_cardInfo[] data)
    {
        // 先设置正在培训的卡牌的信息
        for (int i = 0; i < data.Length; i++)
        {
            // The panel needs at least data.Length children, and a cardInfo's position here
            // decides its slot.
            Transform trans = mCenterPanelTf.GetChild(i);
            Ret_CardsGetCulCards.nest_data.nest_cardInfo cardInfo = data[i];
            Item_MagicBox item = trans.GetComponent<Item_MagicBox>();
            item.Init(cardInfo);
            item.callback = SelectSlotCallBack;
            item.finishCallBack = trainingFinish;
        }

        // 初始化剩余的培训位
        for (int i = data.Length + 1; i <= MaxTrainingSlotNum; i++)
        {
            Transform trans = mCenterPanelTf.GetChild(i - 1);
            Item_MagicBox item = trans.GetComponent<Item_MagicBox>();
            if (i <= PlayerController.Instance.CulCardSlotNum)
            {
                item.Init(Item_MagicBox.State.empty);
            }
            else
            {
                item.Init(Item_MagicBox.State.notOpen);
            }
            item.callback = SelectSlotCallBack;
            item.finishCallBack = trainingFinish;
        }
    }

    /// <summary>
    /// 重新计算面板碰撞宽度
    /// 便拖拽能适用
    /// </summary>
    private void ReCalColliderRange()
    {
        // The grid is repositioned first so the drag limits are computed from the new layout.
        mPaneGridCom.Reposition();
        mCenterPanelTf.GetComponent<RestrictControl>().ReCalRestrictRange();
    }

    #endregion
}
