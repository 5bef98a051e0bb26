/*
 * Defeat screen shown after a lost battle, offering Leave, Revive and, for adventure battles,
 * Help. Leave marks the battle as failed and runs showSummaryPaneAction. Revive and Help send
 * requests, and their replies come back through the handlers that InitEvent installs on
 * UIEventManager. A successful revive purchase hides the pane, and a non-empty friend list swaps
 * it for HelpPane, whose return callback shows this pane again. Setting batType after construction
 * picks the button layout through the style setter.
 */
using System;
using Prime31.GoKitLite;
using UnityEngine;

class DefeatPane : UIPane
{
    const string path = "GUI2.0/Prefabs/CombatUI/DefeatPane";
    public enum Style
    {
        Leave_Revive_Help,
        Leave_Revive,
    }

    /// <summary>
    /// Leave_Revive places two buttons and shrinks Help to near zero instead of deactivating it.
    /// Leave_Revive_Help spaces three buttons 300 units apart and restores Help's scale. Both need
    /// the button transforms found in the constructor.
    /// </summary>
    public Style style
    {
        set
        {
            switch (value)
            {
                case Style.Leave_Revive:
                    mLeaveBtnTf.localPosition = twoPosition[0];
                    mReviveBtnTf.localPosition = twoPosition[1];
                    mHelpBtnTf.localScale = UIInfo.closeToZero;
                    break;
                case Style.Leave_Revive_Help:
                    mLeaveBtnTf.localPosition = threePosition[0];
                    mReviveBtnTf.localPosition = threePosition[1];
                    mHelpBtnTf.localPosition = threePosition[2];
                    mHelpBtnTf.localScale = Vector3.one;
                    break;
            }
        }
    }

    private HelpPane helpPane;
    private Transform mLeaveBtnTf;
    private Transform mReviveBtnTf;
    private Transform mHelpBtnTf;
    private ScaleControl mScaleControl;
    private GameObject defeatedTextGo;

    private Vector3[] threePosition, twoPosition;
    /// <summary>
    /// Only the two PVE types change the layout; every other value only logs and keeps whatever
    /// style was set before.
    /// </summary>
    public BatType batType
    {
        set
        {
            switch (value)
            {
                case BatType.PVE_ADVENTURE:
                    style = Style.Leave_Revive_Help;
                    break;
                case BatType.PVE_ACTVITY:
                    style = Style.Leave_Revive;
                    break;
                case BatType.PVP_GOLD:
                case BatType.PVP_LEVEL:
                    Debug.Log("不应该进入该界面");
                    break;
                case BatType.PVP_ELIMINATION:
                case BatType.SIMULATOR:
                case BatType.GUIDE:
                    Debug.Log("没有处理 ");
                    break;
            }
        }
    }
    public System.Action showSummaryPaneAction;
    public DefeatPane() : base(path)
    {
        threePosition = new Vector3[] { new Vector3(-300, -20), new Vector3(0, -20), new Vector3(300, -20) };
        twoPosition = new Vector3[] { new Vector3(-180, -20), new Vector3(180, -20) };

        InitEvent();
        mScaleControl = centerTweenTf.GetComponent<ScaleControl>();
        mLeaveBtnTf = centerTweenTf.FindChild("LeaveButton");
        mReviveBtnTf = centerTweenTf.FindChild("ReviveButton");
        mHelpBtnTf = centerTweenTf.FindChild("HelpButton");

        UIEventListener.Get(mLeaveBtnTf.gameObject).onClick = GameOver;

        UIEventListener.Get(mReviveBtnTf.gameObject).onClick = Revive;
        // Help only sends the friend-list request; the pane changes when Ret_ReqFriendHelpList
        // receives the reply.
        UIEventListener.Get(mHelpBtnTf.gameObject).onClick = delegate(GameObject go)
        {
            Loading.Instance().Show();
            NetworkManager.Instance().SendRequest(NetRequestID.Friend_GetListForHelp, null);
        };

        // 初始化
        helpPane = new HelpPane();
        // Returning from the help pane calls Show, which brings the defeat screen back.
        helpPane.SetReturnCallback(Show);
        // 提示文本
        defeatedTextGo = UnityEngine.Object.Instantiate(Resources.Load("GUI2.0/Prefabs/CombatUI/DefeatedText")) as GameObject;
        defeatedTextGo.transform.parent = UIInfo.Instance().tempNode.transform;
        defeatedTextGo.transform.localScale = Vector3.one;
        defeatedTextGo.transform.localPosition = new Vector3(-30, -30, 0);
        NGUITools.SetActive(defeatedTextGo, false);
    }

    /// <summary>
    /// Plain assignment replaces whatever handler the slot held, so Show calls this again to
    /// reinstall this pane's handlers.
    /// </summary>
    void InitEvent()
    {
        UIEventManager.Instance().Ret_ReqFriendHelpList = new ObserverBase.EventHandleFunction(Ret_ReqFriendHelpList);
        UIEventManager.Instance().Ret_UserPayFunction = new ObserverBase.EventHandleFunction(Ret_UserPayFunction);
    }

    void Ret_UserPayFunction(CSEvent evt)
    {
        Loading.Instance().Hide();
        // A reply that arrives while the pane is inactive only hides the loading indicator. Result
        // 0 means the revive payment went through, and the pane closes.
        if (this.go_pane.active)
        {
            int result = evt.GetUserData<int>(0);
            if (result == 0)
            {
                Hide();
            }
            else
            {
                ErrorCode.Instance().ShowErrorDialog(result);
            }
        }
    }

    public void Ret_ReqFriendHelpList(CSEvent evt)
    {
        Loading.Instance().Hide();
        // There are three outcomes: a nonzero result shows the cannot-request message, a missing
        // or empty list shows the no-friend message, and otherwise the help pane replaces this
        // one.
        int result = evt.GetUserData<int>(0);
        if (result == 0)
        {
            Friend_GetListForHelp.nest_data[] arr = evt.GetUserData<Friend_GetListForHelp.nest_data[]>(1);
            if (arr != null && arr.Length != 0)
            {
                Hide();
                helpPane.Show(arr);
            }
            else
            {
                MessageBox.ShowMessage(Localization.instance.Get("m_NoFriendCanHelp"));
            }
        }
        else
        {
            MessageBox.ShowMessage(Localization.instance.Get("m_CannotReqFriendHelp"));
        }
    }

    /// <summary>
    /// Fail is recorded before the summary action runs, so the summary sees a result that is not a
    /// win.
    /// </summary>
    private void GameOver(GameObject go)
    {
        Hide();
        CombatVerify.LogManager.Instance.LogPhase(CombatVerify.PhaseName.SectionEnd);
        CombatStatistics.BatResult = CombatStatistics.ResultType.Fail;
        if (showSummaryPaneAction != null)
        {
            showSummaryPaneAction();
        }
        else
        {
            Debug.Log("error");
        }
    }
    private void Revive(GameObject go)
    {
        // Asks for confirmation only when the player's crystals cover the revive price. Confirming
        // requests one revive purchase, which Ret_UserPayFunction answers.
        if (PlayerController.Instance.Crystal >= (DBManager.Instance().revivePayFunction.price))
        {
            MessageBox messageBox = new MessageBox(MessageBox.DialogResult.OKCancel);
            messageBox.SetTitle(Localization.instance.Get("Revive"));
            messageBox.SetMessage(string.Format(Localization.instance.Get("_BuyRivive_Crystal"), DBManager.Instance().revivePayFunction.price));
            messageBox.SetRightButton(Localization.instance.Get("Confirm"), MessageBox.Btn_bg.normal, delegate(GameObject go1)
            {
                Loading.Instance().Show();
                PlayerController.Instance.ReqMallPayFunction(DBManager.Instance().revivePayFunction.id, 1, PayFuncType.REVIVE);
            });
            messageBox.Show();
        }
        else
        {
            MessageBox.ShowMessage(Localization.instance.Get("m_CrystalNotEnough"));
        }
    }

    public override void Show()
    {
        InitEvent();
        NGUITools.SetActive(defeatedTextGo, true);
        mScaleControl.Play(false);
        base.Show();
    }

    public override void Hide()
    {
        NGUITools.SetActive(defeatedTextGo, false);
        mScaleControl.Play(true);
        base.Hide();
    }
}
