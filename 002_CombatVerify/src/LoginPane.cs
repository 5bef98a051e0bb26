/*
 * Title pane with a start button and an account button. The start button logs in with the stored
 * custom account or, without one, starts a trial login. UpdateBtnFunction sets the account
 * button's caption and the welcome and account texts from PlayerController's account flags. Both
 * account-button branches open a new LoginDialog; only the captions and texts differ.
 */
using UnityEngine;

class LoginPane : UIPane {
    private const string path = "GUI2.0/Prefabs/Gadgets/LoginPane";

    private UIEventListener mGoEvtBtn1;
    private UIEventListener mGoEvtBtn2;
    private UIEventListener mGoEvtBtn3;

    private SysFontControl mIDText;
    private SysFontControl mNameText;

    public LoginPane() : base(path) {
        mGoEvtBtn1 = UIEventListener.Get(centerTweenTf.FindChild("Button1").gameObject);
        mGoEvtBtn2 = UIEventListener.Get(centerTweenTf.FindChild("Button2").gameObject);
        // Button2's handler is assigned in UpdateBtnFunction, which Show calls each time the pane
        // is shown.
        mGoEvtBtn1.onClick = StartGame;

        mNameText = bottomRightTweenTf.FindChild("UserName").GetComponent<SysFontControl>();
        mIDText = bottomLeftTweenTf.FindChild("AccountName").GetComponent<SysFontControl>();
    }
    protected void ShowCenter() {
        centerTweenTf.localPosition = Vector3.zero;
    }

    public override void Show() {
        PreShow();
        UpdateBtnFunction(null);
    }
    public void UpdateBtnFunction(GameObject go) {
        // A bound account counts as well as a custom one, so either one shows the account name and
        // ID with the change-account caption.
        if (PlayerController.HasCustomAccount || PlayerController.HasBindAccount) {
            mGoEvtBtn2.transform.FindChild("Label").GetComponent<UILabel>().text = Localization.instance.Get("ChangeAccount");
            mGoEvtBtn2.onClick = delegate(GameObject btn) {
                LoginDialog dialog = LoginDialog.CreateInstance();
                dialog.Show();
            };

            mNameText.text = string.Format("{0}, {1}!", Localization.instance.Get("Welcome"), PlayerController.UserAccountName);
            mIDText.text = string.Format("{0}: {1}", Localization.instance.Get("Account"), PlayerController.UserAccountID);
        }
        else {
            mGoEvtBtn2.transform.FindChild("Label").GetComponent<UILabel>().text = Localization.instance.Get("RegistAndLogin");
            mGoEvtBtn2.onClick = delegate(GameObject btn) {
                LoginDialog dialog = LoginDialog.CreateInstance();
                dialog.Show();
            };

            mNameText.text = Localization.instance.Get("Welcome");
            mIDText.text = Localization.instance.Get("NotBind");
        }
    }

    void StartGame(GameObject go) {
        Loading.Instance().Show();
        // Only the custom-account flag decides this; an account that is bound but not custom takes
        // the trial login path.
        if (PlayerController.HasCustomAccount) {
            LoginState.Instance.ReqLogin(PlayerController.UserAccountID, PlayerController.UserAccountPwd);
        }
        else {
            LoginState.Instance.ReqTryGameLogin();
        }
    }
    void Logout(GameObject go) {
        PlayerController.ClearAccInfo(false);
        // Re-runs UpdateBtnFunction so the captions and texts reflect the cleared account info.
        UpdateBtnFunction(null);
    }

    public void Destroy() {
        // Destroys the pane's root object directly.
        Object.Destroy(go_pane);
    }
}
