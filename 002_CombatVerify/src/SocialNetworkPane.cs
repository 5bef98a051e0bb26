/*
 * Hosts two tabbed sub-panes, one for posting and one for account binding. Constructing the pane
 * binds a stored SNS account when a platform id exists, then queues the SNS list and message
 * requests and sends them as one batch.
 */
using UnityEngine;

class SocialNetworkPane : UIPane
{
    const string path = "GUI2.0/Prefabs/FriendSystem/SocialNetworkPane";

    private BindPane bindPane;
    private WeiboPane weiboPane;
    private bool initialized = false;

    public SocialNetworkPane() : base(path)
    {
        Transform tf = leftTweenTf.FindChild("Panel1");
        tf.GetChild(0).GetComponent<TabControl>().onClick = Post;
        tf.GetChild(1).GetComponent<TabControl>().onClick = Bind;

        bindPane = new BindPane();
        weiboPane = new WeiboPane();
        
        Init();
    }

    void Init()
    {
        // A platform id of 0 means no stored account, so binding is skipped.
        if (PlayerController.Instance.SNSPlatformId != 0)
        {
            BindOldUser(PlayerController.Instance.SNSPlatformId, PlayerController.Instance.SNSToken,
                PlayerController.Instance.SNSTokenSecret);
        }

        // Both requests go into the buffer first, and ProcessRequestBuffer then sends them
        // together.
        NetworkManager.Instance().AppendRequestBuffer(NetRequestID.User_getSNSList, null);
        NetworkManager.Instance().AppendRequestBuffer(NetRequestID.User_GetSNSMessage, null);
        NetworkManager.Instance().ProcessRequestBuffer();
    }

    /// <summary>
    /// Tab handlers hide the other sub-pane before showing theirs, so only one is visible.
    /// </summary>
    void Post(GameObject go)
    {
        bindPane.Hide();
        weiboPane.Show();
    }

    void Bind(GameObject go)
    {
        weiboPane.Hide();
        bindPane.Show();
    }

    public override void Show()
    {
        PreShow();
        ActivateTab(1);
    }

    public override void HideAndClean()
    {
        // Sub-panes are cleaned before the base pane, which matters as each holds its own UI.
        weiboPane.HideAndClean();
        bindPane.HideAndClean();
        base.HideAndClean();
    }

    void BindOldUser(int platformId, string snsToken, string snsTokenSecret)
    {
        GartaFen.bindOldUsr(platformId, snsToken, snsTokenSecret);
    }
}
