/*
 * Friend-help picker opened from the defeat pane. Show rebuilds the left list with one portrait
 * per helper and selects the first one. UpdateLeftPane then fills the centre with that helper's
 * name, formation cards and summed fight power. Each portrait keeps its helper record in a
 * UserData component, so clicking it reruns UpdateLeftPane for that helper. The choose button
 * starts a help battle with the last selected friend and closes the pane.
 */
using Prime31.GoKitLite;
using UnityEngine;

class HelpPane : UIPane
{
    const string path = "GUI2.0/Prefabs/CombatUI/HelpPane";
    /// <summary>
    /// Set to 0 when the list is empty; otherwise it holds the friendId of the helper last shown.
    /// </summary>
    private int mSelectedFriendID;

    private Transform mLeftPanelTf;
    private SysFontControl mSysFontControl;
    private UILabel mFightPower;

    public HelpPane() : base(path)
    {
        mLeftPanelTf = leftTweenTf.FindChild("Panel1");
        UIEventListener.Get(bottomRightTweenTf.FindChild("Button2").gameObject).onClick = OnChooseFriend;
        mSysFontControl = centerTweenTf.FindChild("SysFont").GetComponent<SysFontControl>();
        mFightPower = centerTweenTf.FindChild("Page1/FightPower/Label").GetComponent<UILabel>();
    }

    private void OnChooseFriend(GameObject go)
    {
        CombatState.Instance.ReqFriendHelpBattleStart(mSelectedFriendID);
        Hide();
    }

    public void Show(Friend_GetListForHelp.nest_data[] friendArray)
    {
        InitFriendList(friendArray);
        PreShow();
        // Grid layout and the scroll restriction are recomputed only after the new portraits exist
        // and the pane is shown.
        mLeftPanelTf.GetComponent<UIGrid>().ForceReposition();
        mLeftPanelTf.GetComponent<RestrictControl>().ReCalRestrictRange();
    }

    private void InitFriendList(Friend_GetListForHelp.nest_data[] friendArray)
    {
        Transform panelBgTf = leftTweenTf.FindChild("Panel1");
        for (int i = panelBgTf.childCount; i > 0; i--)
        {
            GameObject del = panelBgTf.GetChild(i - 1).gameObject;
            // Reparenting first takes the old entry out of Panel1 at once, because Destroy only
            // acts at the end of the frame; without it, childCount and the grid would still count
            // the entry.
            del.transform.parent = UIInfo.Instance().tempNode.transform;
            GameObject.Destroy(del);
        }
        // Empty input leaves no portraits and returns before GetChild(0), which needs at least one
        // child.
        if (friendArray.Length == 0)
        {
            mSelectedFriendID = 0;
            return;
        }

        // 更新好友列表
        foreach (Friend_GetListForHelp.nest_data data in friendArray)
        {
            GameObject obj = UIPrototypeManager.Instance().GetGameObject(E_PrototypeType.PortraitIcon);
            CardIcon ci = obj.GetComponent<CardIcon>();
            ci.BaseId = data.iconId;
            ci.Level = data.level;
            obj.transform.parent = mLeftPanelTf;
            obj.AddComponent<UserData>();
            obj.GetComponent<UserData>().userData = data;
            // isFriend 1 hides the stranger marker by scaling it near zero, and 0 shows it at
            // 42x41; any other value keeps the pooled scale.
            if (data.isFriend == 1)
            {
                obj.transform.FindChild("StrangerSprite").localScale = UIInfo.closeToZero;
            }
            else if (data.isFriend == 0)
            {
                obj.transform.FindChild("StrangerSprite").localScale = new Vector3(42, 41, 1);
            }
            UIEventListener.Get(obj).onClick = UpdateLeftPane;
        }
        // Selects the first helper so the centre page shows it right away.
        UpdateLeftPane(mLeftPanelTf.GetChild(0).gameObject);
    }

    private void UpdateLeftPane(GameObject go)
    {
        go.GetComponent<CardIcon>().showSelectEffect = true;

        Transform cardTf = centerTweenTf.FindChild("Page1").FindChild("Items3");
        for (int i = cardTf.childCount; i > 0; i--)
        {
            GameObject del = cardTf.GetChild(i - 1).gameObject;
            // Old formation cards are moved out, stripped of their click listener and returned to
            // the CardIcon_CombatSet pool for reuse.
            del.transform.parent = UIInfo.Instance().tempNode.transform;

            var listener = del.GetComponent<UIEventListener>();
            if (listener != null)
            {
                GameObject.Destroy(listener);
            }

            UIPrototypeManager.Instance().ReturnGameObject(E_PrototypeType.CardIcon_CombatSet, del);
        }

        Friend_GetListForHelp.nest_data data = (Friend_GetListForHelp.nest_data)go.GetComponent<UserData>().userData;
        mSelectedFriendID = data.friendId;
        mSysFontControl.text = data.fname + " LV." + data.level;

        foreach (Friend_GetListForHelp.nest_data.nest_formation cell in data.formation)
        {
            GameObject go2 = UIPrototypeManager.Instance().GetGameObject(E_PrototypeType.CardIcon_CombatSet);
            go2.transform.parent = cardTf;
            CardIcon ci = go2.GetComponent<CardIcon>();
            ci.BaseId = cell.base_card_id;
            ci.Level = cell.level;
            // Positions 1 to 6 map to rows 0 to 5 of combatSetPos at z -20; a card with any other
            // position keeps the placement it had in the pool.
            switch (cell.position)
            {
                case 1:
                    go2.transform.localPosition = new Vector3(RoleStanceInfo.combatSetPos[0, 0], RoleStanceInfo.combatSetPos[0, 1], -20);
                    break;
                case 2:
                    go2.transform.localPosition = new Vector3(RoleStanceInfo.combatSetPos[1, 0], RoleStanceInfo.combatSetPos[1, 1], -20);
                    break;
                case 3:
                    go2.transform.localPosition = new Vector3(RoleStanceInfo.combatSetPos[2, 0], RoleStanceInfo.combatSetPos[2, 1], -20);
                    break;
                case 4:
                    go2.transform.localPosition = new Vector3(RoleStanceInfo.combatSetPos[3, 0], RoleStanceInfo.combatSetPos[3, 1], -20);
                    break;
                case 5:
                    go2.transform.localPosition = new Vector3(RoleStanceInfo.combatSetPos[4, 0], RoleStanceInfo.combatSetPos[4, 1], -20);
                    break;
                case 6:
                    go2.transform.localPosition = new Vector3(RoleStanceInfo.combatSetPos[5, 0], RoleStanceInfo.combatSetPos[5, 1], -20);
                    break;
            }
        }
        CalPower(data.formation);
        NGUITools.SetActive(centerTweenTf.gameObject, true);
    }

    private void CalPower(Friend_GetListForHelp.nest_data.nest_formation[] formation)
    {
        int calculatePower = 0;
        foreach (var item in formation)
        {
            // Sums power and hp, each with its correction, over the whole formation. For example,
            // cells (100,10,200,20) and (50,0,80,0) give 330 + 130 = 460.
            calculatePower += item.power + item.powerCorrect + item.hp + item.hpCorrect;
        }
        mFightPower.text = calculatePower.ToString();
    }
}
