/*
 * Offers three ways to invite others with the player's invite code. Email and SMS messages are
 * built from message template 7 and sent through the native plugin. The third way is a post
 * through GartaFen to the platform bound in BindPane.
 */
using UnityEngine;

public class InvitationPane : UIPane
{
    const string path = "GUI2.0/Prefabs/FriendSystem/InvitationPane";
    bool initialized;

    public InvitationPane() : base(path)
    {
        UIEventListener.Get(bottomRightTweenTf.FindChild("Button1").gameObject).onClick = SendInvitationMail;
        UIEventListener.Get(bottomRightTweenTf.FindChild("Button2").gameObject).onClick = SendMessage;
        UIEventListener.Get(bottomRightTweenTf.FindChild("Button3").gameObject).onClick = PostInvitationWeibo;
        NetworkManager.Instance().OnSendInviteSNS = OnSendInviteSNS;
    }

    public void Show()
    {
        if (initialized == false)
        {
            // The invite code label is filled before PreShow whenever initialized is false.
            centerTweenTf.FindChild("Label2").GetComponent<UILabel>().text = PlayerController.Instance.InviteFriendCode.ToString();
        }
        PreShow();
    }

    void SendInvitationMail(GameObject go)
    {
        int msgId = 7;
        mc_sns_message data = DBManager.Instance().GetSNSMsgById(msgId);
        if (data != null)
        {
            // Template 7 takes the player's level as {0} and the invite code as {1}. If the
            // template is missing, nothing is sent.
            string str = string.Format(data.content, new object[] { PlayerController.Instance.UserLevel, PlayerController.Instance.InviteFriendCode });
            SeltenorSdk.CallPluginMethod(PluginMethod.WriteEmail, new string[] { str});
        }
    }

    void SendMessage(GameObject go)
    {
        // SMS uses the same template and the same argument order as the email.
        int inviteCode = PlayerController.Instance.InviteFriendCode;
        int userLevel = PlayerController.Instance.UserLevel;
        int msgId = 7;
        mc_sns_message data = DBManager.Instance().GetSNSMsgById(msgId);
        if (data != null)
        {
            string str = string.Format(data.content, new object[] { userLevel, inviteCode });
            SeltenorSdk.CallPluginMethod(PluginMethod.SendSmsMessage, new string[] { str });
        }

    }

    bool isSending;
    void PostInvitationWeibo(GameObject go)
    {
        // Posting needs a bound platform, read from BindPane's static platformId, and only one
        // post can run at a time.
        if (BindPane.isAnyPlatBinded() == false)
        {
            MessageBox.ShowWarningMessage(Localization.instance.Get("m_NotBindWeibo"));
            return;
        }
        if (isSending)
        {
            MessageBox.ShowWarningMessage(Localization.instance.Get("m_SendingWeibo"));
            return;
        }
        isSending = true;
        Loading.Instance().Show();
        int msgId = 6;
        mc_sns_message data = DBManager.Instance().GetSNSMsgById(msgId);
        string msgStr = string.Format(data.content);
        GartaFen.sendMsg(BindPane.getBindedPlatFormId(), msgStr);
    }

    private void OnSendInviteSNS(int retCode, string retMsg)
    {
        
        // Callbacks with no post in progress are ignored. isSending is cleared after either result
        // so another post can start.
        if (!isSending) return;
        Loading.Instance().Hide();
        if (retCode == 0)
        {
            MessageBox.ShowWarningMessage(Localization.instance.Get("m_SendSuccess"));
        }
        else
        {
            ErrorCode.Instance().ShowErrorDialog(retCode);
        }
        isSending = false;
    }
}
