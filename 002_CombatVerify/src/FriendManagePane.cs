/*
 * Shows the player's friend list with a count, lets them select and delete friends, and lets them
 * mail a friend through a native plugin. Show only sends a list request; the reply builds the rows
 * and then shows the pane. The delete button switches between a normal mode and a delete mode,
 * rewiring both its own click and the return button. selectedFriends collects checked friend IDs
 * until ConfirmDelete sends them. Mailing runs WriteGameMail, then the plugin's OnWriteGameMail
 * callback, then the server reply, and isGMailSending guards the whole chain.
 */
using UnityEngine;
using System.Collections.Generic;

internal class FriendManagePane : UIPane
{
    const string path = "GUI2.0/Prefabs/FriendSystem/FriendManagePane";
    UILabel mFriendNumLabel;
    Transform mCenterPanelTf;
    Transform mRetBtnTf;
    Transform mDeleteBtnTf;

    /// <summary>
    /// Recipient of the mail being written, held between WriteGameMail and the plugin callback.
    /// </summary>
    int MailToId;
    /// <summary>
    /// True from opening the plugin's mail editor until the send ends or the editor returns a
    /// non-zero code. While it is set, further mail clicks are ignored.
    /// </summary>
    bool isGMailSending;

    List<int> selectedFriends = new List<int>();

    public FriendManagePane():base(path)
    {
        InitEvent();

        mCenterPanelTf = centerTweenTf.FindChild("Panel1");
        UIEventListener.Get(bottomRightTweenTf.FindChild("Button1").gameObject).onClick = EnterDeleteFriendMode;
        mFriendNumLabel = bottomLeftTweenTf.FindChild("Label1").GetComponent<UILabel>();
        mRetBtnTf = leftTweenTf.FindChild("TabBg/Button1");
        mDeleteBtnTf = bottomRightTweenTf.FindChild("Button1");
    }

    void InitEvent()
    {
        UIEventManager.Instance().Ret_UserFriendsGetByUser = Ret_UserFriendsGetByUser;
        UIEventManager.Instance().Ret_UserFriendsDelete = Ret_UserFriendsDelete;
        UIEventManager.Instance().Ret_UserMailSend = Ret_UserMailSend;
		NetworkManager.Instance().OnWriteGameMail = OnWriteGameMail;
    }

    void Ret_UserFriendsGetByUser(CSEvent evt)
    {
        Loading.Instance().Hide();
        if (evt.GetUserData<int>(0) == 0)
        {
            InitList();
            UpdateFriendNum();
        }
        else
        {
          
            ErrorCode.Instance().ShowErrorDialog(evt.GetUserData<int>(0));
        }
        // PreShow runs on error as well, so the pane opens even with an empty list, and the scroll
        // range is recalculated after it.
        PreShow();
        ResetScrollRange();
    }

    //删除好友回调
    void Ret_UserFriendsDelete(CSEvent evt)
    {
        Loading.Instance().Hide();
        if (evt.GetUserData<int>(0) == 0)
        {
            // Both outcomes drop the selection and leave delete mode, but only success rebuilds
            // the rows and refreshes the count.
            selectedFriends.Clear();
            EnterInitialMode(null);
            InitList();
            paneAnimationCom.EnableAnimation(UIAnchor.Side.Center);
            ResetScrollRange();
            UpdateFriendNum();
        }
        else
        {
            selectedFriends.Clear();
            EnterInitialMode(null);
            ErrorCode.Instance().ShowErrorDialog(evt.GetUserData<int>(0));
        }
    }

    public void UpdateFriendNum()
    {
        mFriendNumLabel.text = string.Format(Localization.instance.Get("_FriendNum"), PlayerController.Instance.FriendNum);
    }

    //清除mCenterPanel下的好友
    void ClearFriends()
    {
        // Children are taken from the last index down because detaching one removes it from the
        // parent and shifts the later indices.
        for (int i = mCenterPanelTf.childCount; i > 0; i--)
        {
            GameObject go = mCenterPanelTf.GetChild(i - 1).gameObject;
            go.transform.parent = null;
            UIPrototypeManager.Instance().ReturnGameObject(E_PrototypeType.Item_Friend, go);
        }
    }

    //滚动列表重新计算控制范围
    void ResetScrollRange()
    {
        mCenterPanelTf.GetComponent<UIGrid>().ForceReposition();
        mCenterPanelTf.GetComponent<RestrictControl>().ReCalRestrictRange();
    }

    public override void Show()
    {
        Request();
    }

    public override void HideAndClean()
    {
        ClearFriends();
        base.HideAndClean();
    }

    //通过数据格式化好友界面
    public void InitList()
    {
        // Rows are taken from the pool in the enumerator's order and attached to the grid. Their
        // positions are set afterwards by the callers' ResetScrollRange.
        var it = PlayerController.Instance.FriendEnumerator;
        ClearFriends();
        while (it.MoveNext())
        {   
            GameObject obj = UIPrototypeManager.Instance().GetGameObject(E_PrototypeType.Item_Friend);
            Item_Friend comp = obj.GetComponent<Item_Friend>();
            comp.style = Item_Friend.Style.Normal;

            comp.Init(it.Current);
            comp.sendEmailAction = WriteGameMail;
            comp.checkDeleteAction = Select;
            obj.transform.parent = mCenterPanelTf;
        }

    }

    //进入删除好友状态
    public void EnterDeleteFriendMode(GameObject go)
    {
        UILabel lablel = mDeleteBtnTf.FindChild("Label").GetComponent<UILabel>();
        lablel.text = Localization.instance.Get("ConfirmDelete");
        UIEventListener.Get(mDeleteBtnTf.gameObject).onClick = ConfirmDelete;
        UIEventListener.Get(mRetBtnTf.gameObject).onClick = EnterInitialMode;
        // Every row switches to the delete style and starts unchecked.
        for (int i = mCenterPanelTf.childCount; i > 0; i--)
        {
            GameObject obj = mCenterPanelTf.GetChild(i - 1).gameObject;
            Item_Friend comp = obj.GetComponent<Item_Friend>();
            comp.style = Item_Friend.Style.Delete;
            comp.isChecked = false;
        }
    }

    void Select(GameObject go)
    {
        Item_Friend comp = go.GetComponent<Item_Friend>();
        int friendid = comp.friendID;
        // Reads the row's current checked state: an unchecked row's ID is removed and a checked
        // row's ID is added.
        if (comp.isChecked == false)
        {
            selectedFriends.Remove(friendid);
        }
        else
            selectedFriends.Add(friendid);

    }

    void ConfirmDelete(GameObject go)
    {
        // An empty selection sends nothing.
        if (selectedFriends.Count > 0)
        {
            Loading.Instance().Show();
            PlayerController.Instance.RequestDeleteFriends(selectedFriends);
        }
    }

    //进入默认状态
    void EnterInitialMode(GameObject go)
    {
        UILabel lablel = mDeleteBtnTf.FindChild("Label").GetComponent<UILabel>();
        lablel.text = Localization.instance.Get("DeleteFriend");
        UIEventListener.Get(mDeleteBtnTf.gameObject).onClick = EnterDeleteFriendMode;
        // Restores the return button's normal behaviour, which delete mode had replaced with
        // EnterInitialMode.
        SetReturnAndCleanCallback(returnFunction);
        //返回所有位置状态为正常
        for (int i = mCenterPanelTf.childCount; i > 0; i--)
        {
            GameObject obj = mCenterPanelTf.GetChild(i - 1).gameObject;
            Item_Friend comp = obj.GetComponent<Item_Friend>();
            comp.style = Item_Friend.Style.Normal;
        }
    }

    void Request()
    {
        Loading.Instance().Show();
        ClearFriends();
        PlayerController.Instance.RequestFriendList();
    }

    //邮件发送
    void WriteGameMail(GameObject go)
    {
        if (isGMailSending)
        {
            return;
        }
        // The mail button is a child of the Item_Friend row, so the row is found through the
        // parent.
        Item_Friend friend = go.transform.parent.GetComponent<Item_Friend>();
		
		int id = friend.friendID;
        MailToId = id;
        string FName = PlayerController.Instance.GetFriendInfo(id).fname;
        // The friend's fname is passed to the plugin, and the written content comes back later
        // through OnWriteGameMail.
        SeltenorSdk.CallPluginMethod(PluginMethod.WriteGameMail, new string[] { FName });
		isGMailSending = true;
    }

    private void OnWriteGameMail(int retCode, string content)
    {
        // Callbacks for mail not started here are ignored, and a non-zero code clears the flag
        // without sending anything.
        if (!isGMailSending) return;

        if (retCode == 0)
        {
            Loading.Instance().Show();
            PlayerController.Instance.RequestUserMailSend(MailToId, content);
        }
        else
        {
            isGMailSending = false;
        }
    }


    void Ret_UserMailSend(CSEvent evt)
    {
        // The flag is cleared whatever the error code, so the next mail can be written.
        if (!isGMailSending) return;
        Loading.Instance().Hide();
        int errorCode = evt.GetUserData<int>(0);
        if (errorCode == 0)
        {
            MessageBox.ShowMessage(Localization.instance.Get("m_SendSuccess"));
        }
        else
        {
            ErrorCode.Instance().ShowErrorDialog(errorCode);
        }
        isGMailSending = false;
    }
}
