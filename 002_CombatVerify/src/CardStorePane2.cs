/*
 * The card storage screen, with unit, equip and material tabs, each backed by its own loop-page
 * pane. `state` records the active tab and decides which sub-pane Hide, Sell and ReturnShow act
 * on. Clicking a card hides this screen and opens a detail pane, and the Sell button opens
 * SellCardPane for the active tab's card type. Each child pane returns through a callback: unit
 * detail returns to Show, while general detail and selling return to ReturnShow, which re-selects
 * the remembered tab. Expand asks the player to confirm, then sends a purchase request; the reply
 * arrives in Ret_UserPayFunction, which refreshes the card-count label.
 */
using UnityEngine;

public class CardStorePane2 : UIPane
{
    private const string path = "GUI2.0/Prefabs/CardSystem/CardStorePane2";
    private UnitDetailPane unitDetailPane;
    private GeneralDetailPane generalDetailPane;
    private UnitCardLoopPagePane unitPane;
    private EquipCardLoopPagePane equipPane;
    private MatCardLoopPagePane materialPane;
    private SellCardPane sellCardPane;

    private UILabel mPriceLabel;

    private Transform mLeftPanelTf;

    private GameObject mRetBtn;

    private enum STATE
    {
        UNIT,
        EQUIP,
        MATERIAL
    }

    private STATE state;

    public CardStorePane2()
        : base(path)
    {
        // mPriceLabel actually shows the owned and maximum card counts (see UpdateUIText).
        InitEvent();
        mPriceLabel = bottomLeftTweenTf.FindChild("Label1").GetComponent<UILabel>();
        unitPane = new UnitCardLoopPagePane();
        unitPane.cardClickCallback = ShowUnitDetailPane;
        equipPane = new EquipCardLoopPagePane();
        equipPane.cardClickCallback = ShowGeneralDetailPane;
        materialPane = new MatCardLoopPagePane();
        materialPane.cardClickCallback = ShowGeneralDetailPane;
        unitDetailPane = new UnitDetailPane(DetailShowMode.CARDSTORE);
        // Returning from unit detail goes through Show, which activates tab 1 instead of restoring
        // the remembered tab.
        unitDetailPane.SetReturnCallback(Show);
        generalDetailPane = new GeneralDetailPane(DetailShowMode.CARDSTORE);
        generalDetailPane.SetReturnCallback(ReturnShow);
        sellCardPane = new SellCardPane();
        sellCardPane.SetReturnCallback(ReturnShow);

        mLeftPanelTf = leftTweenTf.FindChild("Panel1");
        // Children 0, 1 and 2 of Panel1 are the unit, equip and material tabs. ReturnShow relies
        // on the same indices.
        mLeftPanelTf.GetChild(0).GetComponent<TabControl>().onClick = ShowUnits;
        mLeftPanelTf.GetChild(1).GetComponent<TabControl>().onClick = ShowEquips;
        mLeftPanelTf.GetChild(2).GetComponent<TabControl>().onClick = ShowMaterials;

        UIEventListener.Get(bottomRightTweenTf.FindChild("Button1").gameObject).onClick = Sell;
        UIEventListener.Get(bottomRightTweenTf.FindChild("Button2").gameObject).onClick = Expand;
    }

    private void InitEvent()
    {
        // Assigning with = replaces any handler stored there before.
        UIEventManager.Instance().Ret_UserPayFunction = new ObserverBase.EventHandleFunction(Ret_UserPayFunction);
    }

    private void Ret_UserPayFunction(CSEvent evt)
    {
        // The handler is registered globally, so replies are ignored while this pane is hidden.
        // User data 0 is the result code, where 0 means success, and user data 1 is the amount
        // shown in the success message.
        if (go_pane.active)
        {
            Loading.Instance().Hide();

            if (evt.GetUserData<int>(0) == 0)
            {
                MessageBox.ShowMessage(string.Format(Localization.instance.Get("_ExtendSuccess"), evt.GetUserData<int>(1)));
                UpdateUIText();
            }
            else
            {
                ErrorCode.Instance().ShowErrorDialog(evt.GetUserData<int>(0));
            }
        }
    }

    private void ReturnShow(GameObject go)
    {
        // Re-selects the tab widget and the pane for the remembered state, then refreshes the
        // count, because selling may have changed it.
        switch (state)
        {
            case STATE.UNIT:
                mLeftPanelTf.GetChild(0).GetComponent<TabControl>().Set();
                unitPane.Show();
                break;
            case STATE.EQUIP:
                mLeftPanelTf.GetChild(1).GetComponent<TabControl>().Set();
                equipPane.Show();
                break;
            case STATE.MATERIAL:
                mLeftPanelTf.GetChild(2).GetComponent<TabControl>().Set();
                materialPane.Show();
                break;
        }
        UpdateUIText();
        PreShow();
    }

    private void ShowUnitDetailPane(GameObject go)
    {
        // Hides the current sub-pane first, then passes the clicked card's ids from its
        // BigCardControl to the detail pane.
        Hide();
        BigCardControl bigCardControl = go.GetComponent<BigCardControl>();
        unitDetailPane.timeId = bigCardControl.timeId;
        unitDetailPane.baseId = bigCardControl.baseId;
        unitDetailPane.Show();
    }

    private void ShowGeneralDetailPane(GameObject go)
    {
        Hide();
        BigCardControl bigCardControl = go.GetComponent<BigCardControl>();
        generalDetailPane.TimeId = bigCardControl.timeId;
        generalDetailPane.BaseId = bigCardControl.baseId;
        generalDetailPane.Show();
    }

    /// <summary>
    /// The card type for selling comes from the active tab.
    /// </summary>
    private void Sell(GameObject go)
    {
        if (state == STATE.UNIT)
        {
            sellCardPane.cardType = CardType.UNIT;
        }
        else if (state == STATE.EQUIP)
        {
            sellCardPane.cardType = CardType.EQUIP;
        }
        else if (state == STATE.MATERIAL)
        {
            sellCardPane.cardType = CardType.MATERIAL;
        }
        else
        {
            Debug.LogError("error");
        }
        Hide();
        sellCardPane.Show();
    }

    private void Expand(GameObject go)
    {
        // The prompt shows the expansion price and slot count from DBManager.extendPayFunction. On
        // confirmation it shows the loading overlay, which Ret_UserPayFunction hides when the
        // reply arrives.
        MessageBox.ShowMessage(string.Empty, string.Format(Localization.instance.Get("_BuyStoreSlot_Crystal"), DBManager.Instance().extendPayFunction.price, DBManager.Instance().extendPayFunction.number), (xx) =>
         {
             Loading.Instance().Show();
             PlayerController.Instance.ReqMallPayFunction(DBManager.Instance().extendPayFunction.id, 1, PayFuncType.EXTEND_CARD_STORE);
         });
    }

    private void ShowUnits(GameObject go)
    {

        ShowUnits();

    }

    /// <summary>
    /// Hides the previous tab's pane with Hide(true) before showing units. If units are already
    /// active, it only calls Show again. ShowEquips and ShowMaterials follow the same pattern.
    /// </summary>
    private void ShowUnits()
    {
        if (state == STATE.EQUIP)
        {
            equipPane.Hide(true);
        }
        else if (state == STATE.MATERIAL)
        {
            materialPane.Hide(true);
        }
        unitPane.Show();
        state = STATE.UNIT;
    }

    private void ShowEquips(GameObject go)
    {
        if (state == STATE.UNIT)
        {
            unitPane.Hide(true);
        }
        else if (state == STATE.MATERIAL)
        {
            materialPane.Hide(true);
        }
        equipPane.Show();
        state = STATE.EQUIP;
    }

    private void ShowMaterials(GameObject go)
    {

        if (state == STATE.UNIT)
        {
            unitPane.Hide(true);
        }
        else if (state == STATE.EQUIP)
        {
            equipPane.Hide(true);
        }
        materialPane.Show();
        state = STATE.MATERIAL;
    }

    private void UpdateUIText()
    {
        mPriceLabel.text = string.Format(Localization.instance.Get("_CardNum"), PlayerController.Instance.CardNum, PlayerController.Instance.MaxCardNum);
    }

    private void CancleSell(GameObject go)
    {
        Show();
    }

    public override void Show()
    {
        UserInfoPane.Instance().TopLeftStyle = UserInfoPane.Style.expSlider;
        UpdateUIText();
        PreShow();
        ActivateTab(1);
    }

    /// <summary>
    /// Hides only the active tab's sub-pane, then the frame itself.
    /// </summary>
    public override void Hide()
    {
        if (state == STATE.UNIT)
        {
            unitPane.Hide();
        }
        else if (state == STATE.EQUIP)
        {
            equipPane.Hide();
        }
        else if (state == STATE.MATERIAL)
        {
            materialPane.Hide();
        }
        PreHide();
    }

    /// <summary>
    /// Cleans up every child pane, not just the visible one, before the base cleanup.
    /// </summary>
    public override void HideAndClean()
    {
        sellCardPane.HideAndClean();
        unitPane.HideAndClean();
        equipPane.HideAndClean();
        materialPane.HideAndClean();
        unitDetailPane.HideAndClean();
        generalDetailPane.HideAndClean();
        base.HideAndClean();
    }
}
