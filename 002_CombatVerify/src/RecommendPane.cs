/*
 * Shows a list of recommended players that the server sends back, newest login first, and sends a
 * friend invite when one is picked. The first Show requests the list. The refresh button requests
 * it again and stays disabled until its countdown finishes. RefreshRecommondFriend rebuilds the
 * items and then shows the pane, whether the request succeeded or failed.
 */
using System;
using UnityEngine;

public class RecommendPane : UIPane
{
    const string path = "GUI2.0/Prefabs/FriendSystem/RecommendPane";

    CountDownControl btCountDownCom;
    ButtonControl btControl;

    /// <summary>
    /// Public flag; after the first fetch, Show reuses the built list until Refresh or an outside
    /// reset.
    /// </summary>
    public bool initialized = false;

    public RecommendPane() : base(path)
    {
        InitEvent();

        GameObject go = bottomRightTweenTf.FindChild("Button1").gameObject;
        UIEventListener.Get(go).onClick = delegate(GameObject clicked) { Refresh(clicked); };
        btCountDownCom = go.GetComponent<CountDownControl>();
        // CountDownControl calls EnableRefreshBt when the countdown ends, which undoes
        // DisableRefreshBt.
        btCountDownCom.Callback = EnableRefreshBt;
        btControl = go.GetComponent<ButtonControl>();
    }

    void InitEvent()
    {
        UIEventManager.Instance().RefreshRecommondFriend = RefreshRecommondFriend;
        UIEventManager.Instance().Ret_UserMailSendInvite = Ret_UserMailSendInvite;
    }

    void Ret_UserMailSendInvite(CSEvent evt)
    {
        Loading.Instance().Hide();
        if (evt.GetUserData<int>(0) == 0)
        {
            MessageBox.ShowMessage(Localization.instance.Get("m_RequestSuccess"));
        }
        else
        {
            ErrorCode.Instance().ShowErrorDialog(evt.GetUserData<int>(0));
        }
    }

    void RefreshRecommondFriend(CSEvent evt)
    {
        Loading.Instance().Hide();
        if (evt.GetUserData<int>(0) == 0)
        {
            ClearFriendList();
            Friend_Recommend.nest_data[] nds = evt.GetUserData<Friend_Recommend.nest_data[]>(1);
            // Sorts descending by lastLoginTime; e.g. times 5, 9, 7 give order 9, 7, 5.
            Array.Sort(nds, (p1, p2) => p2.lastLoginTime.CompareTo(p1.lastLoginTime));

            Transform scrollTf = centerTweenTf.FindChild("Panel1");
            for (int i = 0; i < nds.Length; i++)
            {
                GameObject go = UIPrototypeManager.Instance().GetGameObject(E_PrototypeType.Item_Recommend);
                go.transform.parent = scrollTf;
                Item_Recommend recommendFriend = go.GetComponent<Item_Recommend>();
                recommendFriend.Init(nds[i]);
                recommendFriend.callback = SelectAFriend;
            }
            NGUITools.SetActive(go_pane, true);
            scrollTf.GetComponent<UIGrid>().ForceReposition();
            scrollTf.GetComponent<RestrictControl>().ReCalRestrictRange();
        }
        else
        {
            ErrorCode.Instance().ShowErrorDialog(evt.GetUserData<int>(0));
        }
        // Runs on the error path too, so the pane still opens showing no items.
        paneAnimationCom.EnableAnimation(UIAnchor.Side.Center);
        base.Show();
    }

    void SelectAFriend(GameObject go)
    {
        // The clicked button is a child of the recommendation item, and deactivating that item
        // before the request blocks a second invite to the same player.
        Item_Recommend recommendFriend = go.transform.parent.GetComponent<Item_Recommend>();
        recommendFriend.Deactivate();
        int vipId = recommendFriend.FriendID;

        Loading.Instance().Show();
        PlayerController.Instance.RequestUserMailSendInvite(vipId.ToString());
    }

    public override void Show()
    {
        // Handlers are re-registered on every Show, so this pane's handlers are the ones assigned
        // when the response arrives.
        InitEvent();
        if (initialized == false)
        {
            Loading.Instance().Show();
            PlayerController.Instance.RequestFriendRecommend();
            initialized = true;
            DisableRefreshBt();
        }
        else
        {
            base.Show();
        }
    }

    void EnableRefreshBt(GameObject go)
    {
        btControl.Activate();
    }

    void DisableRefreshBt()
    {
        btCountDownCom.StartCounting();
        btControl.Deactivate();
    }

    void Refresh(GameObject go)
    {
        ClearFriendList();
        Loading.Instance().Show();
        PlayerController.Instance.RequestFriendRecommend();
        DisableRefreshBt();
    }

    void ClearFriendList()
    {
        Transform scrollTf = centerTweenTf.FindChild("Panel1");
        // The scroll panel is hidden while its children are destroyed, and a successful load makes
        // it visible again.
        NGUITools.SetActive(scrollTf.gameObject, false);
        for (int i = scrollTf.childCount; i > 0; i--)
        {
            GameObject toClear = scrollTf.GetChild(i - 1).gameObject;
            toClear.transform.parent = UIInfo.Instance().tempNode.transform;
            Destroy(toClear);
        }
    }
}
