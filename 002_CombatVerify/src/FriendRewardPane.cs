/*
 * Shows the invite-count milestone rewards, lets the player claim one reward or all ready ones,
 * and marks them claimed when the server replies. The list is built once from the reward table,
 * the player's invite count and the comma-separated string of claimable IDs. Rows being claimed
 * are kept in curGetAwardComs until the reply arrives. The reply sets them to HaveGet and plays
 * the reward drop, which hides the pane and shows it again through the two callbacks.
 */
using UnityEngine;
using System.Collections.Generic;

public class FriendRewardPane : UIPane
{
    const string path = "GUI2.0/Prefabs/FriendSystem/FriendRewardPane";
    ButtonControl bottomRightButtonCom;
    Transform mBottomRightTweenTf2;
    Transform mCenterPanelTf;
    /// <summary>
    /// Rows with a claim in progress. The claim handlers fill it, and the reply empties it whether
    /// the claim succeeds or fails.
    /// </summary>
    List<Item_FriendReward> curGetAwardComs = new List<Item_FriendReward>();
    public bool inited = false; //所有奖励数据是否已经得到
    public FriendRewardPane() : base(path)
    {
        InitEvent();
        mBottomRightTweenTf2 = go_pane.transform.FindChild("BottomRight2/TweenTransform");
        bottomRightButtonCom = mBottomRightTweenTf2.FindChild("Button1").GetComponent<ButtonControl>();
        UIEventListener.Get(bottomRightButtonCom.gameObject).onClick = GetRewardAll;
        mCenterPanelTf = centerTweenTf.FindChild("Panel1");
    }

    void InitEvent()
    {
        UIEventManager.Instance().GetFriendInviteRwd = GetFriendInviteRwd;
    }

    void GetFriendInviteRwd(CSEvent evt)
    {
        // Replies that arrive while the pane is inactive are ignored, and curGetAwardComs keeps
        // its rows.
        if (!go_pane.active)
            return;

        if (evt.GetUserData<int>(0) == 0)
        {
            foreach (Item_FriendReward rewardCom in curGetAwardComs)
            {
                rewardCom.state = Item_FriendReward.State.HaveGet;
            }
            curGetAwardComs.Clear();
            User_GetInviteRwd.nest_data RtnData = evt.GetUserData<User_GetInviteRwd.nest_data>(1);
            DropPlayManager.Instance().ReceiveReward(RtnData, delegate(GameObject go)
            {
                Hide();
            }, 1.5f, delegate(GameObject go)
            {
                Show();
            });
        }
        else
        {
            curGetAwardComs.Clear();
            ErrorCode.Instance().ShowErrorDialog(evt.GetUserData<int>(0));
        }
    }

    void GetAwardCallBack(GameObject go, int awardId)
    {
        if (awardId > 0)
        {
            // The clicked button sits two levels under the Item_FriendReward row.
            curGetAwardComs.Add(go.transform.parent.parent.gameObject.GetComponent<Item_FriendReward>());
            PlayerController.Instance.RequestGetFrdInviteRwd(awardId);
        }
    }


    void GetRewardAll(GameObject go)
    {
        foreach (Transform child in mCenterPanelTf)
        {
            Item_FriendReward row = child.GetComponent<Item_FriendReward>();
            if (row != null && row.state == Item_FriendReward.State.CanGet)
                curGetAwardComs.Add(row);
        }
        // The request carries no ID; every CanGet row is collected first so that all of them are
        // marked on success.
        PlayerController.Instance.RequestGetFrdInviteRwd();
    }

    public override void Show()
    {
        if (inited == false)
        {
            InitRewardList();
            inited = true;


            // Rows are repositioned and the scroll range is recalculated only when the list is
            // built.
            mCenterPanelTf.GetComponent<UITable>().ForceReposition();
            mCenterPanelTf.GetComponent<RestrictControl>().ReCalRestrictRange();
        }
        PreShow();

        // The second bottom-right group slides in only when the reward string is not empty.
        if (PlayerController.Instance.InviteFriendReward != string.Empty)
        {
            mBottomRightTweenTf2.GetComponent<TweenPosition>().Play(true);
        }
    }

    public override void Hide()
    {
        mBottomRightTweenTf2.GetComponent<TweenPosition>().Play(false);
        PreHide();
    }

    public override void HideAndClean()
    {
        mBottomRightTweenTf2.GetComponent<TweenPosition>().Play(false);
        base.HideAndClean();
    }
     
    void InitRewardList()
    {
        Transform controllerTf = centerTweenTf.FindChild("Panel1");
        for (int i = controllerTf.childCount; i > 0; i--)
        {
            GameObject go = controllerTf.GetChild(i - 1).gameObject;
            // Each old row is moved under tempNode before Destroy so it leaves Panel1 at once,
            // because Unity's Destroy takes effect at the end of the frame.
            go.transform.parent = UIInfo.Instance().tempNode.transform;
            GameObject.Destroy(go);
        }

        List<mc_invite_reward> rewardList = DBManager.Instance().GetInviteRewardList();

        string rewardStr = PlayerController.Instance.InviteFriendReward;
        int inviteNum = PlayerController.Instance.InviteFriendNum;
        List<int> rewardIntList = new List<int>();
        if (rewardStr != string.Empty)
        {
            // Entries that don't parse as integers are skipped, so "1,x,3" gives [1, 3].
            string[] rewardIdStrArray = rewardStr.Split(',');
            int result = 0;
            for (int j = 0; j < rewardIdStrArray.Length; j++)
            {
                if (int.TryParse(rewardIdStrArray[j], out result))
                {
                    rewardIntList.Add(result);
                }
            }
            mBottomRightTweenTf2.GetComponent<TweenPosition>().Play(true);
        }

        for (int i = 0; i < rewardList.Count; i++)
        {
            // Rows with invite_num at or below zero are skipped, but i still counts them.
            if (rewardList[i].invite_num > 0)
            {
                //实例化一个奖励
                GameObject go = UIPrototypeManager.Instance().GetGameObject(E_PrototypeType.Item_FriendReward);
                go.transform.parent = controllerTf;
                Item_FriendReward comp = go.GetComponent<Item_FriendReward>();

                //初始化信息显示
                comp.Init(rewardList[i]);
                //设置奖励状态
                if (i < inviteNum)
                {
                    if (rewardIntList.Contains(i + 1))
                    {
                        comp.state = Item_FriendReward.State.CanGet;
                        comp.getAwardCallBack = GetAwardCallBack;
                    }
                    else
                        comp.state = Item_FriendReward.State.HaveGet;
                }
                else
                {
                    comp.state = Item_FriendReward.State.CantGet;
                }
                comp.awardId = rewardList[i].invite_num;
            }
        }
    }
}
