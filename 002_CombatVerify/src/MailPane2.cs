/*
 * Runs the mail screen, which fetches the player's mail list from the server, builds one list item
 * per mail under the centre panel and filters those items by tab without rebuilding them. Each
 * server reply arrives through a UIEventManager callback, and the constructor registers all of
 * them. Reward, accept, refuse and delete actions first record the target in mCurOprateMail, and
 * the matching reply handler then lowers the counters, destroys that item and lays the list out
 * again. Unread counts drive three badge properties, total counts drive the bottom label, and
 * replies go through an external mail editor that isGMailSending guards.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

class MailPane2 : UIPane
{
    const string path = "GUI2.0/Prefabs/FriendSystem/MailPane";

    /// <summary>
    /// The mail whose reward, invite or delete request is in flight, so the reply handler knows
    /// which item to remove; null when none is pending.
    /// </summary>
    private Mail mCurOprateMail;
    /// <summary>
    /// Set when a list request is sent and cleared only by HideAndClean; together with
    /// lastRequestTime it stops the list being fetched again within two seconds.
    /// </summary>
    private bool hasRequested = false;
    private DateTime lastRequestTime = DateTime.MinValue;
    private Transform mCenterPanelTf;
    private Transform mLeftPanelTf;
    private UILabel mMailNumLabel;
    /// <summary>
    /// Total mail counts per type (1 friend mail, 3 friend request, 99 system), filled in
    /// InitMailGoList and lowered by one per deleted or claimed mail.
    /// </summary>
    private int mFriendMailNum;
    private int mSysMailNum;
    private int mFriendReqNum;
    /// <summary>
    /// Every built mail item, including those parked off-panel by a tab filter; ShowMails walks
    /// this list rather than the panel's children.
    /// </summary>
    private List<GameObject> mMailGoList = new List<GameObject>();
    private MailType mailType;

    Transform newFriendReqNumTf;
    UILabel newFriendReqNumLabel;
    /// <summary>
    /// Unread counts per type; the newFriendReqNum-style properties below wrap these and keep the
    /// badges in step.
    /// </summary>
    int mNewFriendReqNum;

    Transform newSysMailNumTf;
    UILabel newSysMailNumLabel;
    int mNewSysMailNum;

    Transform newFriendMailNumTf;
    UILabel newFriendMailNumLabel;
    int mNewFriendMailNum;

    //For reply mail
    private int MailToId;
    private bool isGMailSending = false;

    public MailPane2()
        : base(path)
    {
        mLeftPanelTf = leftTweenTf.FindChild("Panel1");

        mMailNumLabel = bottomLeftTweenTf.FindChild("Label1").GetComponent<UILabel>();

        // Registering here means the list, delete, send and receive replies reach this pane from
        // construction onward.
        InitEvent();

        //Left Top QAB.
        Transform tf = leftTweenTf.FindChild("Panel1");
        // Tab order in Panel1 is All, friend requests, system, friend mail; the badge children
        // Item2 to Item4 below follow the same order.
        tf.GetChild(0).GetComponent<TabControl>().onClick = ShowAllMails;
        tf.GetChild(1).GetComponent<TabControl>().onClick = ShowFriendRequestMails;
        tf.GetChild(2).GetComponent<TabControl>().onClick = ShowSystemMails;
        tf.GetChild(3).GetComponent<TabControl>().onClick = ShowFriendMails;

        //badage
        newFriendReqNumTf = tf.FindChild("Item2/Num");
        newFriendReqNumLabel = newFriendReqNumTf.FindChild("Label").GetComponent<UILabel>();
        newSysMailNumTf = tf.FindChild("Item3/Num");
        newSysMailNumLabel = newSysMailNumTf.FindChild("Label").GetComponent<UILabel>();
        newFriendMailNumTf = tf.FindChild("Item4/Num");
        newFriendMailNumLabel = newFriendMailNumTf.FindChild("Label").GetComponent<UILabel>();

        // Mail items call back through these static hooks, so the most recently built MailPane2
        // receives every item's button clicks.
        Mail.ReplyCallback = Reply;
        Mail.AcceptInvitationCallback = Accept;
        Mail.RefuseInvitationCallback = Refuse;
        Mail.ReceiveRewardCallback = ReceiveReward;

        NetworkManager.Instance().OnReplyMail = OnReplyMail;


        mBottomRightTweenTf2 = go_pane.transform.FindChild("BottomRight2/TweenTransform");//删除按钮
        // The delete-all button sits in a tween slid in only on the All tab; the other tab
        // handlers play it backwards.
        UIEventListener.Get(mBottomRightTweenTf2.FindChild("Button1").gameObject).onClick = DeleteMailAll;
        mCenterPanelTf = centerTweenTf.FindChild("Panel1");

    }
    private Transform mBottomRightTweenTf2;
    void InitEvent()
    {
        UIEventManager.Instance().Ret_UserMailGetByUser = Ret_UserMailGetByUser;
        UIEventManager.Instance().Ret_UserMailDelete = Ret_UserMailDelete;
        UIEventManager.Instance().Ret_UserFriendAdd = Ret_UserFriendAdd;
        UIEventManager.Instance().Ret_UserMailSend = Ret_UserMailSend;
        UIEventManager.Instance().Ret_UserMailReceive = Ret_UserMailReceive;
        UIEventManager.Instance().Ret_UserMailDeleteAll = Ret_UserMailDeleteAll;
    }

    void RequestMailList()
    {
        // Refetches when two seconds have passed since the last successful load or nothing was
        // requested yet; e.g. a load done at 10.0s followed by Show at 11.0s reuses the existing
        // items via ShowAllMails.
        if ((DateTime.Now - lastRequestTime).TotalSeconds >= 2 || !hasRequested)
        {
            // Old items are destroyed before the request, so the list stays empty until
            // Ret_UserMailGetByUser rebuilds it.
            ClearMailGoes();

            PlayerController.Instance.RequestMailList();
            Loading.Instance().Show();
            hasRequested = true;

            mBottomRightTweenTf2.GetComponent<TweenPosition>().Play(true);
        }
        else
        {
            ShowAllMails(null);
        }
        // Either way the All tab is marked as selected, matching mailType ALL.
        mLeftPanelTf.GetChild(0).GetComponent<TabControl>().Set();
    }

    void Ret_UserMailGetByUser(CSEvent evt)
    {
        Loading.Instance().Hide();
        // A reply that arrives after the pane was hidden only dismisses the loading overlay and
        // builds nothing.
        if (go_pane.active == true)
        {
            PreShow();

            int ret = evt.GetUserData<int>(0);
            if (ret == 0)
            {
                InitMailGoList();

                // The throttle clock starts only on success, so a failed load can be retried at
                // once.
                lastRequestTime = DateTime.Now;

                paneAnimationCom.EnableAnimation(UIAnchor.Side.Center);
            }
            else
            {
                ErrorCode.Instance().ShowErrorDialog(evt.GetUserData<int>(0));
            }
        }
    }

    void Ret_UserMailDeleteAll(CSEvent evt)
    {
        Loading.Instance().Hide();
        int ret = evt.GetUserData<int>(0);
        if (ret == 0)
        {
            ClearMailGoes();
            MessageBox.ShowMessage(Localization.instance.Get("m_DelAllMailSuc"));

            //reset badge
            newSysMailNum = newFriendMailNum = newFriendReqNum = 0;
            mSysMailNum = mFriendMailNum = mFriendReqNum = 0;
        }
        else
        {
            ErrorCode.Instance().ShowErrorDialog(evt.GetUserData<int>(0));
        }
    }

    void Ret_UserMailReceive(CSEvent evt)
    {
        Loading.Instance().Hide();

        int ret = evt.GetUserData<int>(0);
        if (ret != 0)
        {
            ErrorCode.Instance().ShowErrorDialog(ret);
            return;
        }
        else
        {
            Mail_Receive.nest_data nd = evt.GetUserData<Mail_Receive.nest_data>(1);
            // The first delegate hides the pane for the reward display; the second re-shows it and
            // does the same bookkeeping as a single delete.
            DropPlayManager.Instance().ReceiveReward(nd, delegate(GameObject go) { Hide(); },
                1.5f, delegate(GameObject go)
                {
                    PreShow();
                    if (mCurOprateMail != null)
                    {
                        switch (mCurOprateMail.mailInfo.MailType)
                        {
                            case 99:
                                if (mCurOprateMail.isNew) { newSysMailNum--; }
                                mSysMailNum--;
                                break;
                            case 3:
                                if (mCurOprateMail.isNew) { newFriendReqNum--; }
                                mFriendReqNum--;
                                break;
                            case 1:
                                if (mCurOprateMail.isNew) { newFriendMailNum--; }
                                mFriendMailNum--;
                                break;
                        }
                        updateMailNum();
                        DelMailGo(mCurOprateMail); 
                        mCurOprateMail = null; 
                    }
                    UICoroutineManager.Instance().StartCoroutine(ResetMailPane());
                });
        }
    }

    void Ret_UserFriendAdd(CSEvent evt)
    {
        Loading.Instance().Hide();
        int ret = evt.GetUserData<int>(0);
        if (ret != 0)
        {
            ErrorCode.Instance().ShowErrorDialog(ret);
        }
        // The list is requested again whether or not the call failed; within two seconds of the
        // last load RequestMailList only re-shows the current items.
        RequestMailList();
    }

    void Ret_UserMailDelete(CSEvent evt)
    {
        Loading.Instance().Hide();

        int ret = evt.GetUserData<int>(0);
        if (ret == 0)
        {
            // The switch keeps counters and badges in step with the item about to be destroyed; a
            // type outside 1, 3 and 99 changes no counter but is still removed.
            if (mCurOprateMail != null)
            {
                switch (mCurOprateMail.mailInfo.MailType)
                {
                    case 99:
                        if (mCurOprateMail.isNew) { newSysMailNum--; }
                        mSysMailNum--;
                        break;
                    case 3:
                        if (mCurOprateMail.isNew) { newFriendReqNum--; }
                        mFriendReqNum--;
                        break;
                    case 1:
                        if (mCurOprateMail.isNew) { newFriendMailNum--; }
                        mFriendMailNum--;
                        break;
                }
                updateMailNum();
                DelMailGo(mCurOprateMail);
                mCurOprateMail = null;
            }
            // Relayout runs after a half-second wait; DelMailGo has already detached the item, so
            // the table closes the gap.
            UICoroutineManager.Instance().StartCoroutine( ResetMailPane() );
        }
        else
        {
            ErrorCode.Instance().ShowErrorDialog(evt.GetUserData<int>(0));
        }
    }

    private void ReCalColliderRange()
    {
        // The panel is activated first so the UITable repositions the visible children;
        // RestrictControl then recomputes the scroll limits from the new layout.
        NGUITools.SetActive(mCenterPanelTf.gameObject, true);
        mCenterPanelTf.GetComponent<UITable>().ForceReposition();
        mCenterPanelTf.GetComponent<RestrictControl>().ReCalRestrictRange();
    }

    IEnumerator ResetMailPane()
    {
        yield return new WaitForSeconds(0.5f);
        ReCalColliderRange();
    }

    void InitMailGoList()
    {
        // Enumerates the player's cached MailInfo list; entries whose MailType is not 1, 3 or 99
        // get no item and are not counted.
        List<MailInfo>.Enumerator ie = PlayerController.Instance.MailEnumerator;
        ClearMailGoes();
        // Counters restart from zero so a rebuild never adds to the previous totals; e.g. two
        // unread system mails and one read friend mail leave newSysMailNum 2, mSysMailNum 2,
        // mFriendMailNum 1.
        mFriendReqNum = mFriendMailNum = mSysMailNum = 0;
        newSysMailNum = newFriendMailNum = newFriendReqNum = 0;

        int i = 0;
        while (ie.MoveNext())
        {
            GameObject go = null;
            switch (ie.Current.MailType)
            {
                case 1://私信
                    go = UIPrototypeManager.Instance().GetGameObject(E_PrototypeType.Item_Mail1);
                    go.transform.parent = mCenterPanelTf;
                    go.GetComponent<Mail>().Init(ie.Current);
                    if (ie.Current.IsNew) { newFriendMailNum++; }
                    mFriendMailNum++;
                    break;
                case 3:
                    go = UIPrototypeManager.Instance().GetGameObject(E_PrototypeType.Item_Mail2);
                    go.transform.parent = mCenterPanelTf;
                    go.GetComponent<Mail>().Init(ie.Current);
                    if (ie.Current.IsNew) { newFriendReqNum++; }
                    mFriendReqNum++;
                    break;
                case 99:
                    go = UIPrototypeManager.Instance().GetGameObject(E_PrototypeType.Item_Mail3);
                    go.transform.parent = mCenterPanelTf;
                    go.GetComponent<Mail>().Init(ie.Current);
                    if (ie.Current.IsNew) { newSysMailNum++; }
                    mSysMailNum++;
                    break;
                default:
                    break;
            }
            if (go != null)
            {
                go.name = "0";
                mMailGoList.Add(go);
                ++i;
            }
        }

        ReCalColliderRange();
    }

    void ClearMailGoes()
    {
        mMailGoList.Clear();
        // Walks backwards because each detach removes the child from the panel and shifts later
        // indices; detaching first also keeps items out of the panel's child list until Destroy
        // completes at frame end.
        for (int i = mCenterPanelTf.childCount; i > 0; i--)
        {
            GameObject toClear = mCenterPanelTf.GetChild(i - 1).gameObject;
            toClear.transform.parent = null;
            Destroy(toClear);
        }
    }

    /// <summary>
    /// Unparents before Destroy, so a relayout in the same frame no longer counts the item.
    /// </summary>
    void DelMailGo(Mail mail)
    {
        mail.transform.parent = null;

        mMailGoList.Remove(mail.gameObject);
        Destroy(mail.gameObject);
    }

    /// <summary>
    /// Items that match the tab stay under the centre panel and active; the rest move under
    /// tempNode and are deactivated, so the UITable lays out only the filtered ones.
    /// </summary>
    void ShowMails(MailType mailType)
    {
        switch (mailType)
        {
            case MailType.ALL:
                foreach (GameObject go in mMailGoList)
                {
                    go.transform.parent = mCenterPanelTf;
                    NGUITools.SetActive(go, true);
                }

                // The All tab shows a fixed localized message instead of a count.
                mMailNumLabel.text = Localization.instance.Get("m_MaxMailNumInfo");
                break;

            case MailType.SYSTEM_MAIL:

                foreach (GameObject go in mMailGoList)
                {
                    Mail script = go.GetComponent<Mail>();
                    if (script.mailInfo.MailType == 99)
                    {
                        go.transform.parent = mCenterPanelTf;
                        NGUITools.SetActive(go, true);
                    }
                    else
                    {
                        go.transform.parent = UIInfo.Instance().tempNode.transform;
                        NGUITools.SetActive(go, false);
                    }
                }

                // The _CurMailNum format receives the total for the filtered type, e.g.
                // mSysMailNum 4 fills its placeholder with 4.
                mMailNumLabel.text = string.Format(Localization.instance.Get("_CurMailNum"), mSysMailNum);

                break;

            case MailType.USER_INVITE_MAIL:
                foreach (GameObject go in mMailGoList)
                {
                    Mail script = go.GetComponent<Mail>();
                    if (script.mailInfo.MailType == 3)
                    {
                        go.transform.parent = mCenterPanelTf;
                        NGUITools.SetActive(go, true);
                    }
                    else
                    {
                        go.transform.parent = UIInfo.Instance().tempNode.transform;
                        NGUITools.SetActive(go, false);
                    }
                }

                mMailNumLabel.text = string.Format(Localization.instance.Get("_CurMailNum"), mFriendReqNum);
                break;

            case MailType.USER_MAIL:
                foreach (GameObject go in mMailGoList)
                {
                    Mail script = go.GetComponent<Mail>();
                    if (script.mailInfo.MailType == 1)
                    {
                        go.transform.parent = mCenterPanelTf;
                        NGUITools.SetActive(go, true);
                    }
                    else
                    {
                        go.transform.parent = UIInfo.Instance().tempNode.transform;
                        NGUITools.SetActive(go, false);
                    }
                }

                mMailNumLabel.text = string.Format(Localization.instance.Get("_CurMailNum"), mFriendMailNum);
                break;
        }
        ReCalColliderRange();
    }

    void ShowAllMails(GameObject go)
    {
        // Storing mailType lets updateMailNum refresh the label for the right tab after a later
        // delete.
        this.mailType = MailType.ALL;
        ShowMails(this.mailType);

        paneAnimationCom.EnableAnimation(UIAnchor.Side.Center);
        mBottomRightTweenTf2.GetComponent<TweenPosition>().Play(true);
    }

    void ShowFriendRequestMails(GameObject go)
    {
        this.mailType = MailType.USER_INVITE_MAIL;
        ShowMails(this.mailType);

        paneAnimationCom.EnableAnimation(UIAnchor.Side.Center);
        mBottomRightTweenTf2.GetComponent<TweenPosition>().Play(false);
    }

    void ShowSystemMails(GameObject go)
    {
        this.mailType = MailType.SYSTEM_MAIL;
        ShowMails(this.mailType);

        paneAnimationCom.EnableAnimation(UIAnchor.Side.Center);
        mBottomRightTweenTf2.GetComponent<TweenPosition>().Play(false);
    }

    void ShowFriendMails(GameObject go)
    {
        this.mailType = MailType.USER_MAIL;
        ShowMails(this.mailType);

        paneAnimationCom.EnableAnimation(UIAnchor.Side.Center);
        mBottomRightTweenTf2.GetComponent<TweenPosition>().Play(false);
    }

    #region 红点


    int newFriendReqNum
    {
        get { return mNewFriendReqNum; }
        set
        {
            // Badges are hidden by scaling to UIInfo.closeToZero, not by deactivation; a zero or
            // negative count hides the badge and the label keeps its old text.
            if (value > 0)
            {
                newFriendReqNumTf.localScale = Vector3.one;
                newFriendReqNumLabel.text = value.ToString();
            }
            else
            {
                newFriendReqNumTf.localScale = UIInfo.closeToZero;
            }
            mNewFriendReqNum = value;
        }
    }
    int newSysMailNum
    {
        get { return mNewSysMailNum; }
        set
        {
            if (value > 0)
            {
                newSysMailNumTf.localScale = Vector3.one;
                newSysMailNumLabel.text = value.ToString();
            }
            else
            {
                newSysMailNumTf.localScale =UIInfo.closeToZero;
            }
            mNewSysMailNum = value;
        }
    }
    int newFriendMailNum
    {
        get { return mNewFriendMailNum; }
        set
        {
            if (value > 0)
            {
                newFriendMailNumTf.localScale = Vector3.one;
                newFriendMailNumLabel.text = value.ToString();
            }
            else
            {
                newFriendMailNumTf.localScale = UIInfo.closeToZero;
            }
            mNewFriendMailNum = value;
        }
    }
    #endregion


    /// <summary>
    /// Only the filtered tabs are handled; on the All tab the label keeps its fixed message.
    /// </summary>
    void updateMailNum()
    {
        switch (mailType)
        {
            case MailType.SYSTEM_MAIL:
                mMailNumLabel.text = string.Format(Localization.instance.Get("_CurMailNum"), mSysMailNum);
                break;

            case MailType.USER_INVITE_MAIL:
                mMailNumLabel.text = string.Format(Localization.instance.Get("_CurMailNum"), mFriendReqNum);
                break;

            case MailType.USER_MAIL:
                mMailNumLabel.text = string.Format(Localization.instance.Get("_CurMailNum"), mFriendMailNum);
                break;
        }
    }

    void DeleteMailAll(GameObject go)
    {
        // The server request is sent only from the confirmation callback; the result comes back in
        // Ret_UserMailDeleteAll.
        MessageBox.ShowMessage(string.Empty, Localization.instance.Get("m_SureToDelAllMail"), delegate(GameObject xx) {
            Loading.Instance().Show();
            PlayerController.Instance.RequestUserMailDeleteAll();
        });
    }

    void ReceiveReward(GameObject go)
    {
        Loading.Instance().Show();
        // The button is a direct child of the mail item, so its parent holds the Mail component.
        mCurOprateMail = go.transform.parent.GetComponent<Mail>();
        MailInfo info = mCurOprateMail.mailInfo;
        // Receiving always passes 99, so this path serves the reward buttons on items built from
        // type 99 mail.
        PlayerController.Instance.RequestUserMailReceive(99, info.ID);
    }

    void Accept(GameObject go)
    {
        Loading.Instance().Show();

        mCurOprateMail = go.transform.parent.GetComponent<Mail>();
        MailInfo info = mCurOprateMail.mailInfo;
        PlayerController.Instance.ReqMailHandleInvite(true, info.ID);
    }

    void Refuse(GameObject go)
    {
        Loading.Instance().Show();
        mCurOprateMail = go.transform.parent.GetComponent<Mail>();
        MailInfo info = mCurOprateMail.mailInfo;

        List<string> nameList = new List<string>();

        PlayerController.Instance.ReqMailHandleInvite(false, info.ID);
    }

    /// <summary>
    /// mailType is reset before the request so that the later relayout and label updates treat the
    /// All tab as active.
    /// </summary>
    public override void Show()
    {
        mailType = MailType.ALL;
        RequestMailList();
        go_pane.active = true;
        ActivateTab(1);
    }

    protected override void PreHide()
    {
        mBottomRightTweenTf2.GetComponent<TweenPosition>().Play(false);
        //clean later
        base.PreHide();
    }

    public override void HideAndClean()
    {
        // Destroys the items now and clears hasRequested, so the next Show always fetches instead
        // of reusing items within the two-second window.
        ClearMailGoes();
        hasRequested = false;
        mBottomRightTweenTf2.GetComponent<TweenPosition>().Play(false);
        //clean now
        base.HideAndClean();
    }

    void Reply(GameObject go)
    {
        // Only one reply may be open at a time; clicks are ignored while a reply is pending.
        if (isGMailSending) { return; }

        MailInfo info = go.transform.parent.GetComponent<Mail>().mailInfo;
        string name = info.SenderName;
        MailToId = info.SenderId;

        // Opens the external mail editor with the sender's name; the written text comes back
        // through OnReplyMail.
        SeltenorSdk.CallPluginMethod(PluginMethod.WriteGameMail, new string[] {name});

        isGMailSending = true;
    }

    void OnReplyMail(int retCode, string content)
    {
        // Editor results that arrive while no reply is pending are ignored.
        if (!isGMailSending) { return; }

        if (retCode == 0)
        {
            Loading.Instance().Show();
            PlayerController.Instance.RequestUserMailSend(MailToId, content);
        }
        else
        {
            // A non-zero editor result abandons the reply and frees the guard for the next one.
            isGMailSending = false;
        }
    }

    void Ret_UserMailSend(CSEvent evt)
    {
        // Send replies that arrive while no reply is pending are ignored entirely, including
        // hiding the loading overlay.
        if (!isGMailSending) { return; }

        Loading.Instance().Hide();

        int ret = evt.GetUserData<int>(0);
        if (ret != 0)
        {
            ErrorCode.Instance().ShowErrorDialog(ret);
        }
        else
        {
            MessageBox.ShowMessage(Localization.instance.Get("m_SendSuccess"));
        }
        isGMailSending = false;
    }
}
