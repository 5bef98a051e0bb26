/*
 * Runs the card draw after a battle. Show asks the server to start a draw, and OnDrawCardStart
 * builds five cards from the returned items and lets the player mark up to four for removal, for a
 * crystal cost. The button on the bottom bar confirms the draw through OnBtnDrawCard and
 * BeginDrawCard. This sends the kept-card mask, disables the button, and flips the kept cards face
 * down. OnDrawCardEnd stores the server's reward. Clicking a face-down card then turns it to show
 * that reward, and a final click leaves through BackToMenu. If four cards are removed, the single
 * remaining card is revealed directly in OnDrawCardEnd.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
///卡牌可视界面
public class LottoPane : UIPane
{
    const string path = "GUI2.0/Prefabs/CombatUI/LottoPane";
    ///控制间隔时间
    const float RotateTime = 0.2f;
    const float MoveTime = 0.4f;
    const int LeftXAnchor = -500;
    ///位置数据（5张卡牌）
    int[] rewardPos = new int[5] {-170,-85,0,85,170};
    DropItem mDrawCardReward = null;
    int cancledNum = 0;
    int crystalCost = 0;
    GameObject mCards;
    bool isNewCard = false;
    GameObject mRetBtnGo;
    GameObject mDrawAgainBtnGo;

    int mDrawTime = 0;
    ScaleControl mCenterScaleControl;
    
    ///最后一个卡牌的ID
    int lastCardId = 0;
    ///卡牌状态
    int cardState = 31; //1左一卡牌接受状态 2左二卡牌接受状态 4左三卡牌接受状态
    /// <summary>
    /// Built from cardState in BeginDrawCard, where true means the card at that index is kept. It
    /// is also read in OnDrawCardEnd.
    /// </summary>
    bool[] CardStateArray;
    ///拿走了的卡牌数
    int takeAwayCardNum = 0;

    ///构造函数
    public LottoPane()
        : base(path)
    {
        // InitEvent assigns the handlers rather than adding them, so it replaces any draw handlers
        // registered earlier.
        InitEvent();
        mCenterScaleControl = centerTweenTf.GetComponent<ScaleControl>();
        UIEventListener.Get(bottomTweenTf.FindChild("Button1").gameObject).onClick = OnBtnDrawCard;
    }

    ///注册事件用于按确认再抽卡
    void InitEvent()
    {
        //卡牌抽取开始
        UIEventManager.Instance().OnDrawCardStart = OnDrawCardStart;
        //卡牌抽取结束
        UIEventManager.Instance().OnDrawCardEnd = OnDrawCardEnd;
    }
    ///卡牌抽取开始系统回调
    void OnDrawCardStart(CSEvent evt)
    {
        Loading.Instance().Hide();
        // User data 0 is the result code, where 0 means success. On success, user data 1 holds the
        // drawn items.
        if (evt.GetUserData<int>(0) == 0)
        {
            DropItem[] item = evt.GetUserData<DropItem[]>(1);//拿到回调参数
            mCards = Object.Instantiate(Resources.Load("GUI2.0/Prefabs/CombatUI/DrawCard/Cards")) as GameObject;
            mCards.transform.parent = UIInfo.Instance().dynamicTf;
            mCards.transform.localPosition = Vector3.zero;
            mCards.transform.localScale = Vector3.one;

            // Item i fills the child named "Item" + (i + 1), so the array order maps onto Item1,
            // Item2 and so on.
            for (int i = 0; i < item.Length; i++)
            {
                Transform tf = mCards.transform.FindChild("Item" + (i + 1));
                RewardControl com = tf.GetComponent<RewardControl>();
                com.Init(item[i]);
            }
            for (int i = 0; i < mCards.transform.childCount; i++)
            {
                // Each card's Button toggles that card between kept and removed.
                UIEventListener.Get(mCards.transform.GetChild(i).FindChild("Button").gameObject).onClick = TakeAwayCard;
            }
        }
        else
        {
            UIEventListener.Get(bottomTweenTf.FindChild("Button1").gameObject).onClick = OnBtnDrawCard;
            ErrorCode.Instance().ShowErrorDialog(evt.GetUserData<int>(0));
        }
        // Both the success and the error branch go on to show the pane and play the centre scale.
        PreShow();
        mCenterScaleControl.Play();
    }
    ///卡牌抽取结束系统回调
    void OnDrawCardEnd(CSEvent evt)
    {
        if (evt.GetUserData<int>(0) == 0)
        {
            mDrawCardReward = evt.GetUserData<DropItem>(1);//拿到回调参数
            //如果接到的卡牌数等于4
            if (takeAwayCardNum == 4)
            {
                mCenterScaleControl.Play(false);
                Loading.Instance().Hide();
                int n = 0;
                //得到留下的那张牌的ID
                for (int i = 0; i < 5; i++)
                {
                    if (CardStateArray[i])
                    {
                        n = i;
                        break;
                    }
                }

                paneAnimationCom.DisableAnimation(UIAnchor.Side.Bottom);

                for (int i = 0; i < mCards.transform.childCount; i++)
                {
                    //将牌以缩放方式退场
                    Prime31.GoKitLite.GoKitLite.instance.scaleTo(mCards.transform.GetChild(i).FindChild("Button"), 0.3f, UIInfo.closeToZero, 0, GoKitLiteEasing.Exponential.EaseOut);
                }
                //得到留下的那张牌的物体
                GameObject cardGo = mCards.transform.FindChild("Item"+(n+1)).gameObject;
                //将这张牌向z轴负方向移动
                TweenPosition.Begin(cardGo, MoveTime, new Vector3(0, 0, -100));
                Item_DropCard itemCom = cardGo.transform.FindChild("Go1").GetComponent<Item_DropCard>();
                //初始化卡牌物体
                itemCom.Init(mDrawCardReward);
                //放大body size
                Vector3 bakSize = itemCom.gameObject.GetComponent<BoxCollider>().size;
                // A 2000 x 2000 collider makes a click almost anywhere hit this card. The original
                // size is restored in the click callback.
                itemCom.gameObject.GetComponent<BoxCollider>().size = new Vector3(2000, 2000, 0);
                itemCom.ClickCallback = delegate(GameObject xx) {
                    //返回菜单，等待0.5秒
                    UICoroutineManager.Instance().StartCoroutine(BackToMenu(0.5f));
                    //恢复body size
                    itemCom.gameObject.GetComponent<BoxCollider>().size = bakSize;
                };
            }
        }
        else
        {
            Loading.Instance().Hide();
            // The button is re-armed only in the four-removed path, where the cards are still
            // untouched and the draw can be retried.
            if (takeAwayCardNum == 4)
            {
                UIEventListener.Get(bottomTweenTf.FindChild("Button1").gameObject).onClick = OnBtnDrawCard;
            }
            ErrorCode.Instance().ShowErrorDialog(evt.GetUserData<int>(0));
        }
    }
    ///销毁界面
    void Destroy()
    {
        NGUITools.SetActive(go_pane,false);
        Object.Destroy(mCards);
        Object.Destroy(go_pane);
    }

    void OnBtnDrawCard(GameObject go)
    {
        // Without cards from a successful draw start, the re-armed button requests the start again.
        if (mCards == null)
        {
            Show();
            return;
        }
        // The confirmation shows the removed count and its cost, and calls BeginDrawCard on
        // confirm.
        if (takeAwayCardNum > 0)
        {
            MessageBox.ShowMessage(string.Empty, string.Format(Localization.instance.Get("m_WithdrawCardConfirm"), takeAwayCardNum,CalCost(takeAwayCardNum)), BeginDrawCard);
        }
        else
        {
            BeginDrawCard(null);
        }
    }

    ///回到选卡界面
    IEnumerator BackToMenu(float delay)
    {
        BackgroundControl.Instance().Show();
        yield return new WaitForSeconds(delay);
        Destroy();
        // For any other combat type, the pane is destroyed and no menu pane is requested.
        if (CombatState.CombatType == BatType.PVE_ACTVITY)
        ///活动界面
        {
            CombatState.Instance.BackToMenuPane(BackToUIPanel.ActivityPane);
        }
        else if(CombatState.CombatType == BatType.PVE_ADVENTURE)
        ///章节界面
        {
            CombatState.Instance.BackToMenuPane(BackToUIPanel.ChapterPane);
        }

    }

    /// <summary>
    /// Disables the card's click, slides it down to y = -700 over 0.5 s, destroys it after the same
    /// time, resets the cost label to zero and returns to the menu.
    /// </summary>
    void AcceptCard(GameObject go)
    {
        if (go != null)
        {
            UIEventListener.Get(go).onClick = UIEventListenerExtension.NullVoidDelegate;
            Vector3 vec = go.transform.localPosition;
            vec.y = -700;
            TweenPosition com = TweenPosition.Begin(go, 0.5f, vec);
            com.method = UITweener.Method.EaseOut;
            com.steeperCurves = true;
            Object.Destroy(go,0.5f);
        }

        UpdateCost(0);
        UICoroutineManager.Instance().StartCoroutine(BackToMenu(0.5f));

    }

    ///开始抽卡
    void BeginDrawCard(GameObject go)
    {
        // The cost is checked against the current crystals again at confirm time.
        if (CalCost(takeAwayCardNum) > PlayerController.Instance.Crystal)
        {
            MessageBox.ShowWarningMessage(Localization.instance.Get("m_CantDrawCardForCrystal"));
            return;
        }
        // Example: with card 1 removed, cardState is 29 (binary 11101), which gives [true, false,
        // true, true, true].
        CardStateArray = new bool[5];
        int a = 1;
        for (int i = 0; i < 5; i++)
        {
            a = 1 << i;
            if ((cardState & a) > 0 )
            {
                CardStateArray[i] = true;
            }
        }

        

        // The request is sent before any animation runs. Its reply arrives in OnDrawCardEnd and
        // fills mDrawCardReward.
        PlayerController.Instance.ReqDrawCardEnd(CardStateArray,CalCost(takeAwayCardNum));
        
        // The button is disabled so a second request cannot be sent while this one is pending.
        UIEventListener.Get(bottomTweenTf.FindChild("Button1").gameObject).onClick = UIEventListenerExtension.NullVoidDelegate;
        
        if (takeAwayCardNum == 4)
        {
            Loading.Instance().Show();
            return;
        }
        else
        {
            mCenterScaleControl.Play(false);
            paneAnimationCom.DisableAnimation(UIAnchor.Side.Bottom);
            
            for (int i = 0; i < mCards.transform.childCount; i++)
            {
                Prime31.GoKitLite.GoKitLite.instance.scaleTo(mCards.transform.GetChild(i).FindChild("Button"), 0.3f, UIInfo.closeToZero, 0, GoKitLiteEasing.Exponential.EaseOut);
            }
            a = 1;
            // Kept cards are flipped and removed cards are hidden. lastCardId ends as the highest
            // kept index.
            for (int i = 0; i < 5; i++)
            {
                a = 1 << i;
                GameObject cardGo = mCards.transform.FindChild("Item" + (i + 1).ToString()).gameObject;
                if ((cardState & a) > 0)
                {
                    lastCardId = i;
                    UICoroutineManager.Instance().StartCoroutine(RotateCard(cardGo));
                }
                else
                {
                    NGUITools.SetActive(cardGo, false);
                }
            }
        }


    }

    /// 翻转卡牌
    /// <param name="go">卡牌物体</param>
    /// <returns></returns>
    IEnumerator RotateCard(GameObject go)
    {
        Transform tf = go.transform.FindChild("Go1");
        // The card turns in two 90° steps, and the sprite is swapped while the card is edge-on so
        // the change is not seen.
        TweenRotation.Begin(go, RotateTime, Quaternion.Euler(new Vector3(0, 90, 0)));
        yield return new WaitForSeconds(RotateTime);

        UISlicedSprite sliceSprite = tf.FindChild("Sprite1").GetComponent<UISlicedSprite>();
        sliceSprite.spriteName = "bg_card_back";

        tf.GetComponent<MultiAlphaControl>().alpha = 0f;
        yield return new WaitForEndOfFrame();
        TweenRotation.Begin(go, RotateTime, Quaternion.Euler(new Vector3(0, 180, 0)));
        yield return new WaitForSeconds(RotateTime);

        // The card moves to x = 0, plays its Animation, waits 1.2 s, and then returns to its slot.
        Vector3 preVec = go.transform.localPosition;
        Vector3 vec = preVec;
        vec.x = 0;
        TweenPosition.Begin(go, MoveTime, vec);
        yield return new WaitForSeconds(MoveTime);
        Animation ani = go.GetComponent<Animation>();
        ani.enabled = true;
		ani.Play ();
        yield return new WaitForSeconds(1.2f);

        TweenPosition.Begin(go, MoveTime, preVec);
        yield return new WaitForSeconds(MoveTime);
        // 卡牌接受
        UIEventListener.Get(go.transform.FindChild("Go1").gameObject).onClick = delegate(GameObject xx)
        {
            // The click may come before the server's reply, so the player is asked to wait.
            if(mDrawCardReward == null)
            {   
                // 客户端收到服务器回包前信息等待
                BubbleTextManager.Instance().Show(Localization.instance.Get("m_NetReqFailReReq"));
                return;
            }
            else
            {
                // The grandparent is the Cards root. Every other card loses its click and has its
                // sprite faded out.
                Transform tf2 = xx.transform.parent.parent;
                foreach (Transform item in tf2)
                {
                    if (item != xx.transform.parent)
                    {
                        UIEventListener.Get(item.FindChild("Go1").gameObject).onClick = UIEventListenerExtension.NullVoidDelegate;
                        TweenAlpha.Begin(item.FindChild("Go1/Sprite1").gameObject, 0.5f, 0f);
                    }
                }
                UIEventListener.Get(xx).onClick = UIEventListenerExtension.NullVoidDelegate;
                UICoroutineManager.Instance().StartCoroutine(ReceiveCard(go));
            }
        };
    }

    /// 拿到卡牌
    /// <param name="go">卡牌物体</param>
    /// <returns></returns>
    IEnumerator ReceiveCard(GameObject go)
    {
        Transform parent = go.transform.parent;
        for (int i = 0; i < parent.childCount;i++ )
        {
            GameObject go1 = parent.GetChild(i).gameObject;

            if (go1 != go)
            {
                TweenAlpha.Begin(go1.transform.FindChild("Go1/Sprite1").gameObject, 0.5f, 0);
            }
        }
        // The rotation continues to 270° and 360°. The front sprite and the reward are applied at
        // the edge-on point.
        TweenRotation.Begin(go, RotateTime, Quaternion.Euler(new Vector3(0, 270, 0)));
        yield return new WaitForSeconds(RotateTime);

        Transform tf = go.transform.FindChild("Go1");
        UISlicedSprite sliceSprite = tf.FindChild("Sprite1").GetComponent<UISlicedSprite>();
        sliceSprite.spriteName = "bg_card";
        go.GetComponent<RewardControl>().Init(mDrawCardReward);

        tf.GetComponent<MultiAlphaControl>().alpha = 1f;
        TweenRotation.Begin(go, RotateTime, Quaternion.Euler(new Vector3(0, 360, 0)));
        yield return new WaitForSeconds(RotateTime);

        // The chosen card moves forward to z = -100, ahead of the others.
        TweenPosition.Begin(go, MoveTime, new Vector3(0, 0, -100));
        yield return new WaitForSeconds(MoveTime);
        Item_DropCard itemCom = go.transform.FindChild("Go1").GetComponent<Item_DropCard>();
        itemCom.Init(mDrawCardReward);
        //放大body size
        Vector3 bakSize = itemCom.gameObject.GetComponent<BoxCollider>().size;
        // The collider is enlarged so any screen click continues to the menu. The callback
        // restores the original size.
        itemCom.gameObject.GetComponent<BoxCollider>().size = new Vector3(2000,2000,0);
        itemCom.ClickCallback = delegate(GameObject xx)
        {
            //返回菜单，等待0.5秒
            UICoroutineManager.Instance().StartCoroutine(BackToMenu(0.5f));
            //恢复body size
            itemCom.gameObject.GetComponent<BoxCollider>().size = bakSize;
        };
    }

    ///撤下卡牌
    void TakeAwayCard(GameObject go)
    {
        ButtonControl com = go.GetComponent<ButtonControl>();
        // The button label decides whether the click removes a card or cancels a removal.
        if (com.LabelText == Localization.instance.Get("RevokeCard"))
        {
            takeAwayCardNum++;
            // A fifth removal is undone and rejected, so one card is always kept.
            if (takeAwayCardNum == 5)
            {
                takeAwayCardNum--;
                MessageBox.ShowWarningMessage(Localization.instance.Get("m_CantRevokeCard"));
            }
            else if (CalCost(takeAwayCardNum) > PlayerController.Instance.Crystal)
            {
                takeAwayCardNum--;
                MessageBox.ShowWarningMessage(Localization.instance.Get("m_CantRevokeCardForCrystal"));
            }
            else
            {
                com.LabelText = Localization.instance.Get("CancleRevokeCard");
                Transform tf = go.transform.parent.FindChild("Go1");
                Vector3 vec = tf.localPosition;
                vec.y = 400;
                Prime31.GoKitLite.GoKitLite.instance.localPositionTo(tf, RotateTime, vec, 0, GoKitLiteEasing.Exponential.EaseOut);
                // Clears this card's bit from cardState. Cancelling a removal sets the bit again.
                cardState &= ~go.transform.parent.GetComponent<IntData>().data;
            }
        }
        else if (com.LabelText == Localization.instance.Get("CancleRevokeCard"))
        {
            takeAwayCardNum--;
            com.LabelText = Localization.instance.Get("RevokeCard");
            Transform tf = go.transform.parent.FindChild("Go1");
            Vector3 vec = tf.localPosition;
            vec.y = 0;
            Prime31.GoKitLite.GoKitLite.instance.localPositionTo(tf, RotateTime, vec, 0, GoKitLiteEasing.Exponential.EaseOut);
            cardState |= go.transform.parent.GetComponent<IntData>().data;
        }

        // The cost label is refreshed after every click, including rejected ones.
        UpdateCost(takeAwayCardNum);

        Debug.Log("takeAwayCardNum:"+takeAwayCardNum);
    }


    ///二次抽卡
    public void Show()
    {
        // Only sends the start request. The pane is shown later, in OnDrawCardStart.
        Loading.Instance().Show();
        PlayerController.Instance.ReqDrawCardStart(CombatState.Instance.CurSecID);
    }

    ///更新抽卡消费
    void UpdateCost(int removedCardNum)
    {
        UILabel costLabel = centerTweenTf.FindChild("Go1/Label3").GetComponent<UILabel>();
        costLabel.text = CalCost(removedCardNum).ToString();
    }
    ///计算单张卡牌撤销的价格
    int CalCost(int removedCardNum)
    {
        // Sums the price of every CANCLE_CARD entry whose number is at most the removed count. For
        // example, with entries (1, 10) and (2, 20), removing 2 cards costs 30 and removing 0
        // costs 0.
        List<mc_pay_function> list;
        DBManager.Instance().FindPayFuncByType(PayFuncType.CANCLE_CARD, out list);
        int ret = 0;

        foreach (mc_pay_function d in list)
        {
            if (d.number <= removedCardNum)
            {
                ret += d.price;
            }
        }

        return ret;
    }



}
