/*
 * Lets the player send a friend invite by typing a 9-character user ID, and shows the player's own
 * invite code. The server's reply arrives through UIEventManager and is reported in a message box.
 */
using UnityEngine;

internal class AddIDPane : UIPane
{
    const string path = "GUI2.0/Prefabs/FriendSystem/AddIDPane";

    public AddIDPane() : base(path)
    {
        InitEvent();
        UIEventListener.Get(bottomRightTweenTf.FindChild("Button1").gameObject).onClick = InviteFriend;
    }

    /// <summary>
    /// Assigning the handler replaces whatever is already in that slot, so Show calls this again to
    /// point the reply back at this pane.
    /// </summary>
    void InitEvent()
    {
        UIEventManager.Instance().Ret_UserMailSendInvite = Ret_UserMailSendInvite;
    }

    void Ret_UserMailSendInvite(CSEvent evt)
    {
        // Replies that arrive while the pane is hidden are ignored, and the loading indicator is
        // left as it is.
        if (go_pane.active == false)
            return;

        Loading.Instance().Hide();
        int errorCode = evt.GetUserData<int>(0);
        if (errorCode == 0)
        {
            MessageBox.ShowMessage(Localization.instance.Get("m_InviteSuccess"));
        }
        else
        {
            ErrorCode.Instance().ShowErrorDialog(errorCode);
        }
    }

    void InviteFriend(GameObject go)
    {
        string idStr = centerTweenTf.FindChild("Input").FindChild("Label").GetComponent<UILabel>().text;
        // The ID must be exactly 9 characters, so "12345678" is rejected as too short before any
        // parsing.
        if (idStr.Length > 9)
        {
            MessageBox.ShowWarningMessage(Localization.instance.Get("m_IDLengthExceed"));
            return;
        }
        if (idStr.Length < 9)
        {
            MessageBox.ShowWarningMessage(Localization.instance.Get("m_IDLengthNotEnough"));
            return;
        }

        try
        {
            // A non-digit string makes int.Parse throw, which lands in the catch below. The
            // request itself sends the original string, not the parsed number.
            int id = int.Parse(idStr);
            if (PlayerController.Instance.UserId == id)
            {
                MessageBox.ShowWarningMessage(Localization.instance.Get("m_CannotAddSelf"));
                return;
            }
            Loading.Instance().Show();
            PlayerController.Instance.RequestUserMailSendInvite(idStr);
        }
        catch
        {
            Loading.Instance().Hide();
            MessageBox.ShowWarningMessage(Localization.instance.Get("m_PleaseInputDigit"));
            return;
        }
    }

    public override void Show()
    {
        InitEvent();
        UILabel label = centerTweenTf.FindChild("Label3").GetComponent<UILabel>();
        label.text = PlayerController.Instance.InviteFriendCode.ToString();
        PreShow();
    }
}
