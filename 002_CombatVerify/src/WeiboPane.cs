/*
 * Pane listing SNS messages that the player can post to a bound platform in exchange for an award.
 * The constructor wires the server replies. Ret_UserGetSNSMessage rebuilds the list under Panel1
 * from pooled Item_Weibo objects, each of which calls PostWeibo when used. PostWeibo remembers the
 * item's ID and sends its content; on success OnSendSNS requests the award for that ID.
 * Ret_UserGetSNSAward removes the matching item once the award reply reports 0, and isSending
 * allows only one post at a time.
 */
using UnityEngine;

public class WeiboPane : UIPane
{
	const string path = "GUI2.0/Prefabs/FriendSystem/WeiboPane";
	
	int mSNSMessageID;
	public WeiboPane():base(path)
	{
		InitEvent();
	}
	
	void InitEvent()
	{
		UIEventManager.Instance().Ret_UserGetSNSMessage = Ret_UserGetSNSMessage;
		UIEventManager.Instance().Ret_UserGetSNSAward = Ret_UserGetSNSAward;
		
		NetworkManager.Instance().OnSendSNS = OnSendSNS;
	}
	
	void Ret_UserGetSNSAward(CSEvent evt)
    {
        Loading.Instance().Hide();
        int resCode = evt.GetUserData<int>(0);
        if (resCode != 0)
        {
            return;//领取出错，不进行列表删除
        }
        Transform tf = centerTweenTf.FindChild("Panel1");
        // Walks the children from last to first and returns only the first one whose ID matches
        // mSNSMessageID; if none matches, nothing is removed.
        for (int i = tf.childCount; i > 0; i--)
        {
            if (tf.GetChild(i - 1).GetComponent<Item_Weibo>().ID == mSNSMessageID)
            {
                UIPrototypeManager.Instance().ReturnGameObject(E_PrototypeType.Item_Weibo, tf.GetChild(i - 1).gameObject);
                break;
            }
        }
    }

    private void Ret_UserGetSNSMessage(CSEvent evt)
    {
        User_GetSNSMessage.nest_data[] msgs = evt.GetUserData<User_GetSNSMessage.nest_data[]>(0);

        Transform tf = centerTweenTf.FindChild("Panel1");
        // Every existing item goes back to the pool before the new list is built, so the list
        // holds only this reply's messages.
        for (int i = tf.childCount; i > 0; i--)
        {
            UIPrototypeManager.Instance().ReturnGameObject(E_PrototypeType.Item_Weibo, tf.GetChild(i - 1).gameObject);
        }

        foreach (User_GetSNSMessage.nest_data data in msgs)
        {
            GameObject go = UIPrototypeManager.Instance().GetGameObject(E_PrototypeType.Item_Weibo);
            go.transform.parent = tf;
            Item_Weibo item = go.GetComponent<Item_Weibo>();
            item.Init(data);
            item.Callback = PostWeibo;
        }

        NGUITools.SetActive(tf.gameObject, true);
    }

    public void Show()
    {
        PreShow();
    }

    bool isSending = false;
    public void PostWeibo(GameObject go)
    {
        if (isSending)
        {
            MessageBox.ShowWarningMessage(Localization.instance.Get("m_SendingWeibo"));
			return;
		}
        // Set before the bind check and cleared again on the unbound path, so only a real send
        // waits for OnSendSNS.
        isSending = true;
        if (BindPane.isAnyPlatBinded())
        {
            Item_Weibo item = go.GetComponent<Item_Weibo>();
            Loading.Instance().Show();
            mSNSMessageID = item.ID;
            GartaFen.sendMsg(BindPane.getBindedPlatFormId(), item.Content);
        }
        else
        {
            isSending = false;
            MessageBox.ShowWarningMessage(Localization.instance.Get("m_NotBindWeibo"));
        }
    }

    private void OnSendSNS(int retCode, string retMsg)
    {
        // Replies that arrive when no post is pending are ignored.
        if(!isSending)
            return;
        Loading.Instance().Hide();
        if (retCode == 0) //成功
        {
			MessageBox.ShowMessage(Localization.instance.Get("m_RequestSuccess"));
        PlayerController.Instance.RequestGetSNSAward(mSNSMessageID);
        }
        else
        {
            ErrorCode.Instance().ShowErrorDialog(retCode);
        }
        isSending = false;
    }
}
