/*
 * Screen for selling the player's cards of one CardType. The constructor binds the pane's labels
 * and animation controls, wires the cancel and sell buttons, and registers Ret_UserSellCard as the
 * handler for the server's sell reply. Show rebuilds a table of SellCardGroup objects and
 * refreshes the card count and gold total. Each group reports selection changes back through
 * UpdateUIValues and SelectAct. Sell confirms with the user, disables its own button, and sends
 * the selected time ids and base ids to PlayerController. The reply either destroys the sold icons
 * and relays out the table, or shows the error code.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SellCardPane : UIPane
{
    /// <summary>
    /// Prefab path passed to the UIPane base constructor, which builds the pane object the lookups
    /// below search.
    /// </summary>
    private const string path = "GUI2.0/Prefabs/CardSystem/SellCardPane";

    private Transform mTableTf;

    private UILabel mGoldLabel;
    private UILabel mCardNum;
    private Transform mGoldBagTf;

    /// <summary>
    /// SellCardGroup prefab loaded once here and instantiated for each group in InitTable.
    /// </summary>
    private Object groupPrefab;

    private Transform mBottomRightTweenTf2;

    /// <summary>
    /// Card kind passed to every group. It must be set before Show, which reads it to build the
    /// table.
    /// </summary>
    public CardType cardType;

    public SellCardPane()
        : base(path)
    {
        // The handler is assigned, not added, so the most recently constructed pane receives the
        // sell reply.
        InitEvent();

        mGoldLabel = leftTweenTf.FindChild("SellMoney").GetComponent<UILabel>();
        goldCom = mGoldLabel.GetComponent<NumberControl>();
        mCardNum = bottomLeftTweenTf.FindChild("CardNum").GetComponent<UILabel>();
        goldBagLightCom = leftTweenTf.FindChild("Light").GetComponent<AlphaControl>();
        goldBagScaleCom = leftTweenTf.FindChild("GoldBag").GetComponent<ScaleControl>();
        mGoldBagTf = leftTweenTf.FindChild("GoldBag");

        mTableTf = centerTweenTf.FindChild("Panel1/Table");

        groupPrefab = Resources.Load("GUI2.0/Prefabs/CardSystem/SellCardGroup");

        mBottomRightTweenTf2 = go_pane.transform.FindChild("BottomRight2/TweenTransform");

        // sell button evt
        UIEventListener.Get(mBottomRightTweenTf2.FindChild("Button2").gameObject).onClick = CancelSell;
        UIEventListener.Get(mBottomRightTweenTf2.FindChild("Button1").gameObject).onClick = Sell;
    }

    private void InitEvent()
    {
        UIEventManager.Instance().Ret_UserSellCard =
            new ObserverBase.EventHandleFunction(Ret_UserSellCard);
    }

    /// <summary>
    /// User data 0 is the result code, where 0 means success; on success, user data 1 is placed
    /// into the success message. The loading overlay shown by Sell is hidden first on both paths.
    /// </summary>
    private void Ret_UserSellCard(CSEvent evt)
    {
        Loading.Instance().Hide();
        if (evt.GetUserData<int>(0) == 0)
        {
            MessageBox.ShowMessage(
                string.Format(
                    Localization.instance.Get("_SellSuccess"),
                    evt.GetUserData<int>(1))
                );

            for (int i = 0; i < mTableTf.childCount; i++)
            {
                SellCardGroup group = mTableTf.GetChild(i).GetComponent<SellCardGroup>();
                // Walks the selection from the end so each selected icon is destroyed before the
                // group's selection is cleared.
                for (int j = group.selectedCards.Count; j > 0; j--)
                {
                    GameObject obj = group.selectedCards[j - 1];
                    Destroy(obj);
                }
                group.ClearSelection();
            }

            // Refreshes the count label and gold total, which also hides the sell buttons now that
            // nothing is selected.
            UpdateUIValues();

            // must invoke later, for card collider not be removed at this time
            UICoroutineManager.Instance().
                StartCoroutine(UpdateCardTable());
        }
        else
        {
            // On failure the selected icons and selection are left in place.
            ErrorCode.Instance().ShowErrorDialog(evt.GetUserData<int>(0));
        }
    }

    private void ClearSelection()
    {
        for (int i = 0; i < mTableTf.childCount; i++)
        {
            SellCardGroup group = mTableTf.GetChild(i).GetComponent<SellCardGroup>();
            group.ClearSelection();
        }

        UpdateUIValues();
    }

    private void CancelSell(GameObject go)
    {
        ClearSelection();
    }

    /// <summary>
    /// Only builds the confirmation dialog; nothing is sent until its confirm button is pressed.
    /// </summary>
    private void Sell(GameObject go)
    {
        MessageBox msgbox = new MessageBox(MessageBox.DialogResult.OKCancel);
        msgbox.SetTitle(string.Empty);
        msgbox.SetMessage(Localization.instance.Get("m_ConfirmSellCard"));
        msgbox.SetRightButton(
            Localization.instance.Get("Confirm"),
            MessageBox.Btn_bg.normal,
             delegate(GameObject btn)
                {
                    // disable button1
                    UIEventListener.Get(
                        mBottomRightTweenTf2.FindChild("Button1").gameObject
                        ).onClick = UIEventListenerExtension.NullVoidDelegate;

                    // Shown until Ret_UserSellCard hides it.
                    Loading.Instance().Show();

                    // Two parallel lists: index k of ids and of bids describe the same card, in
                    // group and selection order.
                    List<int> ids = new List<int>();
                    List<int> bids = new List<int>();
                    for (int i = 0; i < mTableTf.childCount; i++)
                    {
                        SellCardGroup group = mTableTf.GetChild(i).GetComponent<SellCardGroup>();
                        foreach (GameObject obj in group.selectedCards)
                        {
                            // 仅对可见范围的卡牌实行动画效果
                            Vector3 objView = UIInfo.Instance().D2UICamera.WorldToViewportPoint(obj.transform.position);
                            if (objView.x > 0 &&
                                objView.x < 1 &&
                                objView.y > 0 &&
                                objView.y < 1)
                            {
                                UICoroutineManager.Instance().
                                    StartCoroutine(
                                        UIEffectManager.Instance.CardDispear(obj.transform, Vector3.zero)
                                        );
                            }

                            // Every selected card is sent, including ones whose disappear
                            // animation was skipped because they were off screen.
                            CardIcon cardIcon = obj.GetComponent<CardIcon>();
                            ids.Add(cardIcon.timeId);
                            bids.Add(cardIcon.BaseId);
                        }
                    }

                    PlayerController.Instance.RequestSellCards(ids, bids);
                }
            );

        msgbox.Show();
    }

    /// <summary>
    /// Builds the groups in fixed order: a first instance left uninitialised, then group indices 1
    /// to 7 of the given card kind. An instance with cards is parented to the table, and a fresh
    /// one is created for the next index. An empty instance is reused and initialised again with
    /// the next index. Example: if only indices 1 and 3 have cards, instance A takes 1 and is kept.
    /// Instance B is empty for 2, then takes 3 and is kept. Instance C ends empty after 4 to 7 and
    /// is destroyed.
    /// </summary>
    private void InitTable(CardType cardType)
    {
        ClearCardGroup();
        GameObject obj_group;
        SellCardGroup cardGroup;


        {
            // did not use Do While
            obj_group = Instantiate(groupPrefab) as GameObject;
            cardGroup = obj_group.GetComponent<SellCardGroup>();
            cardGroup.action = UpdateUIValues;
            cardGroup.selectAct = SelectAct;
            if (cardGroup.cardCount > 0)
            {
                obj_group.transform.parent = mTableTf;
                obj_group = Instantiate(groupPrefab) as GameObject;
            }
            cardGroup = obj_group.GetComponent<SellCardGroup>();
            cardGroup.action = UpdateUIValues;
            cardGroup.selectAct = SelectAct;
            cardGroup.InitCards(1, cardType);
            if (cardGroup.cardCount > 0)
            {
                obj_group.transform.parent = mTableTf;
                obj_group = Instantiate(groupPrefab) as GameObject;
            }
            cardGroup = obj_group.GetComponent<SellCardGroup>();
            cardGroup.action = UpdateUIValues;
            cardGroup.selectAct = SelectAct;
            cardGroup.InitCards(2, cardType);
            if (cardGroup.cardCount > 0)
            {
                obj_group.transform.parent = mTableTf;
                obj_group = Instantiate(groupPrefab) as GameObject;
            }
            cardGroup = obj_group.GetComponent<SellCardGroup>();
            cardGroup.action = UpdateUIValues;
            cardGroup.selectAct = SelectAct;
            cardGroup.InitCards(3, cardType);
            if (cardGroup.cardCount > 0)
            {
                obj_group.transform.parent = mTableTf;
                obj_group = Instantiate(groupPrefab) as GameObject;
            }
            cardGroup = obj_group.GetComponent<SellCardGroup>();
            cardGroup.action = UpdateUIValues;
            cardGroup.selectAct = SelectAct;
            cardGroup.InitCards(4, cardType);
            if (cardGroup.cardCount > 0)
            {
                obj_group.transform.parent = mTableTf;
                obj_group = Instantiate(groupPrefab) as GameObject;
            }
            cardGroup = obj_group.GetComponent<SellCardGroup>();
            cardGroup.action = UpdateUIValues;
            cardGroup.selectAct = SelectAct;
            cardGroup.InitCards(5, cardType);
            if (cardGroup.cardCount > 0)
            {
                obj_group.transform.parent = mTableTf;
                obj_group = Instantiate(groupPrefab) as GameObject;
            }
            cardGroup = obj_group.GetComponent<SellCardGroup>();
            cardGroup.action = UpdateUIValues;
            cardGroup.selectAct = SelectAct;
            cardGroup.InitCards(6, cardType);
            if (cardGroup.cardCount > 0)
            {
                obj_group.transform.parent = mTableTf;
                obj_group = Instantiate(groupPrefab) as GameObject;
            }
            cardGroup = obj_group.GetComponent<SellCardGroup>();
            cardGroup.action = UpdateUIValues;
            cardGroup.selectAct = SelectAct;
            cardGroup.InitCards(7, cardType);
            if (cardGroup.cardCount > 0)
            {
                obj_group.transform.parent = mTableTf;
            }
            else
            {
                Destroy(obj_group);
            }
        }
    }

    /// <summary>
    /// The table is built and values are updated before PreShow. Collider and restrict ranges are
    /// recalculated last, after the groups exist.
    /// </summary>
    public override void Show()
    {
        UserInfoPane.Instance().TopLeftStyle = UserInfoPane.Style.expSlider;

        InitTable(cardType);
        UpdateUIValues();

        PreShow();

        ReCalColliderRange();
        centerTweenTf.FindChild("Panel1").GetComponent<RestrictControl>().ReCalRestrictRange();
    }

    /// <summary>
    /// Removes groups that have become empty, repositions the remaining groups and then the table,
    /// and rebuilds the table's widget collider to match the new layout.
    /// </summary>
    private void ReCalColliderRange()
    {
        for (int i = 0; i < mTableTf.childCount; i++)
        {
            SellCardGroup group = mTableTf.GetChild(i).GetComponent<SellCardGroup>();
            if (group.cardCount == 0)
            {
                // Detaching before Destroy removes the empty group from the layout at once; the
                // index is stepped back so the next child is not skipped.
                Transform emptyTf = mTableTf.GetChild(i);
                emptyTf.parent = null;
                Destroy(emptyTf.gameObject);
                i--;
                continue;
            }
            group.ForceReposition();
        }
        mTableTf.GetComponent<UITable>().ForceReposition();
        NGUIToolsExt.AddWidgetCollider(mTableTf.gameObject, 0);
    }

    // update after cards mouted
    private IEnumerator UpdateCardTable()
    {
        // Waits one second before relayout; the existing note explains why the layout is not done
        // at once.
        yield return new WaitForSeconds(1.0f);
        ReCalColliderRange();
    }

    private void ClearCardGroup()
    {
        // Goes from the last child down so GetChild(i - 1) stays valid while children are
        // detached. Each group is cleared before its object is destroyed.
        for (int i = mTableTf.childCount; i > 0; i--)
        {
            Transform tf = mTableTf.GetChild(i - 1);
            tf.GetComponent<SellCardGroup>().Clear();
            tf.parent = null;
            Destroy(tf.gameObject);
        }
    }

    /// <summary>
    /// Showing rebinds the sell click, which restores it after Sell unbinds it, and plays the tween
    /// forward. Hiding only plays the tween backward.
    /// </summary>
    private void ShowSellBtns(bool visible)
    {
        if (visible)
        {
            UIEventListener.Get(
                mBottomRightTweenTf2.FindChild("Button1").gameObject
                ).onClick = Sell;
            mBottomRightTweenTf2.GetComponent<TweenPosition>().Play(true);
        }
        else
        {
            mBottomRightTweenTf2.GetComponent<TweenPosition>().Play(false);
        }
    }

    // update CardNum and GoldToGet
    public void UpdateUIValues()
    {
        // Counts units, equipment and materials together and shows the total against MaxCardNum.
        int num = PlayerController.Instance.UnitCardNum
            + PlayerController.Instance.EquipCardNum
            + PlayerController.Instance.MaterialCount;

        mCardNum.text = string.Format(
            Localization.instance.Get("_CardNum"),
            num, PlayerController.Instance.MaxCardNum);

        // Totals gold and selected cards over every group still in the table.
        int selectCount = 0, goldToAdd = 0;

        for (int i = 0; i < mTableTf.childCount; i++)
        {
            SellCardGroup group = mTableTf.GetChild(i).GetComponent<SellCardGroup>();
            goldToAdd += group.addedGold;
            selectCount += group.selectedCards.Count;
        }

        // update sell button
        if (selectCount > 0)
        {
            ShowSellBtns(true);
        }
        else
        {
            ShowSellBtns(false);
        }

        Gold = goldToAdd;
    }

    private int mGold;
    private NumberControl goldCom;
    private AlphaControl goldBagLightCom;
    private ScaleControl goldBagScaleCom;
    /// <summary>
    /// Setting the value animates the label from the previous total to the new one. mGold is
    /// assigned last so that from still holds the old value. Example: going from 0 to 300 plays 0
    /// to 300, and a later 300 to 120 plays down from 300.
    /// </summary>
    private int Gold
    {
        get
        {
            return mGold;
        }
        set
        {
            goldCom.from = mGold;
            goldCom.to = value;
            goldCom.Play();
            mGold = value;
        }
    }

    /// <summary>
    /// Plays the gold bag scale and light effects half a second after a selection.
    /// </summary>
    private IEnumerator GoldBagLight()
    {
        yield return new WaitForSeconds(0.5f);

        goldBagScaleCom.Play();
        goldBagLightCom.Play();
    }

    /// <summary>
    /// Passed to each group as selectAct. A card flies to the gold bag only if its viewport
    /// position lies strictly inside 0 to 1 on both axes, but the bag effect starts on every call.
    /// </summary>
    private void SelectAct(UnityEngine.Transform cardtf)
    {
        // 仅对可见范围的卡牌实行动画效果
        Vector3 objView = UIInfo.Instance().D2UICamera.WorldToViewportPoint(cardtf.position);
        if (objView.x > 0 &&
            objView.x < 1 &&
            objView.y > 0 &&
            objView.y < 1)
        {
            UICoroutineManager.Instance().
                StartCoroutine(
                    UIEffectManager.Instance.CardFly(cardtf, mGoldBagTf, new Vector3(0.0f, 0.0f, 0.0f))
                );
        }

        UICoroutineManager.Instance().StartCoroutine(GoldBagLight());
    }

    /// <summary>
    /// Retracts the sell buttons before the base hide begins.
    /// </summary>
    protected override void PreHide()
    {
        mBottomRightTweenTf2.GetComponent<TweenPosition>().Play(false);
        base.PreHide();
    }

    /// <summary>
    /// Destroys all groups so the next Show rebuilds them from current inventory.
    /// </summary>
    public override void Hide()
    {
        ClearCardGroup();
        base.Hide();
    }

    /// <summary>
    /// Retracts the buttons and destroys the groups before the base hide and clean.
    /// </summary>
    public override void HideAndClean()
    {
        mBottomRightTweenTf2.GetComponent<TweenPosition>().Play(false);
        ClearCardGroup();
        base.HideAndClean();
    }
}
