/*
 * Lets the player type a bug description and send it with the user id, device model, operating
 * system and version code. Show fills the info line and resets the input to the prompt text. The
 * send button checks the input and calls PlayerController.RequestBugReport. The server reply
 * arrives through the Ret_BugReport handler registered in the constructor.
 */
using UnityEngine;

class BugReportPane : UIPane
{
    private const string path = "GUI2.0/Prefabs/Config/BugReportPane";

    private UILabel inputLabelCom;
    private string content = string.Empty;
    private string gameId = string.Empty;
    private string deviceType = string.Empty;
    private string systemVersion = string.Empty;
    private string gameVersion = string.Empty;
    private string netType = string.Empty;

    public BugReportPane()
        : base(path)
    {
        InitEvent();
        inputLabelCom = centerTweenTf.FindChild("Input/Label").GetComponent<UILabel>();
        // The send button is the first child of the bottom-right area.
        UIEventListener.Get(bottomRightTweenTf.GetChild(0).gameObject).onClick = ReportBug;
    }

    private void InitEvent()
    {
        UIEventManager.Instance().Ret_BugReport = Ret_BugReport;
    }

    private void Ret_BugReport(CSEvent evt)
    {
        // A code of 0 means success: the input goes back to the prompt and a message box confirms.
        // Any other code is shown as an error dialog.
        int code = evt.GetUserData<int>(0);
        if (code == 0)
        {
            inputLabelCom.text = Localization.instance.Get("m_InputNewBug");
            inputLabelCom.color = Color.white;
            MessageBox.ShowMessage(Localization.instance.Get("m_BugReportSuc"));
        }
        else
        {
            ErrorCode.Instance().ShowErrorDialog(code);
        }
    }

    void ReportBug(GameObject go)
    {
        // The prompt text counts as empty input, so sending without typing only shows a warning.
        if (string.IsNullOrEmpty(inputLabelCom.text) || inputLabelCom.text == Localization.instance.Get("m_InputNewBug"))
        {
            MessageBox.ShowWarningMessage(Localization.instance.Get("m_InputNewBug"));
        }
        else
        {
            PlayerController.Instance.RequestBugReport(inputLabelCom.text, gameId, deviceType, systemVersion, CardGame.VerCode, netType);
        }
    }

    public override void Show()
    {
        inputLabelCom.color = Color.white;
        inputLabelCom.text = Localization.instance.Get("m_InputNewBug");
        UILabel infoLabelCom = centerTweenTf.FindChild("Label1").GetComponent<UILabel>();
        gameId = PlayerController.Instance.UserId.ToString();
        deviceType = SystemInfo.deviceModel;
        systemVersion = SystemInfo.operatingSystem;
        // The localized "_SystemInfo" pattern takes four arguments in this order: user id, device
        // model, operating system, version code.
        infoLabelCom.text = string.Format(Localization.instance.Get("_SystemInfo"), PlayerController.Instance.UserId, SystemInfo.deviceModel, SystemInfo.operatingSystem, CardGame.VerCode);
        PreShow();
    }
}
