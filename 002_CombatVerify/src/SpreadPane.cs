/*
 * A tabbed container holding three sub-panes: invitations, friend rewards and gift codes. Each tab
 * handler shows its own pane and calls Hide(true) on the other two. HideAndClean cleans all three
 * before the base pane.
 */
using UnityEngine;

class SpreadPane : UIPane
{
    const string path = "GUI2.0/Prefabs/FriendSystem/SpreadPane";

    InvitationPane invitationPane;
    FriendRewardPane friendRewardPane;
    GiftCodePane giftCodePane;

    public SpreadPane()
        : base(path)
    {
        invitationPane = new InvitationPane();
        friendRewardPane = new FriendRewardPane();
        giftCodePane = new GiftCodePane();

        Transform tf = leftTweenTf.FindChild("Panel1");
        tf.GetChild(0).GetComponent<TabControl>().onClick = ShowInvitationPane;
        tf.GetChild(1).GetComponent<TabControl>().onClick = ShowFriendRewardPane;
        tf.GetChild(2).GetComponent<TabControl>().onClick = ShowGiftCodePane;
    }

    void ShowInvitationPane(GameObject go)
    {
        friendRewardPane.Hide(true);
        invitationPane.Show();
        giftCodePane.Hide(true);
    }

    void ShowFriendRewardPane(GameObject go)
    {
        invitationPane.Hide(true);
        friendRewardPane.Show();
        giftCodePane.Hide(true);
    }

    void ShowGiftCodePane(GameObject go)
    {
        invitationPane.Hide(true);
        friendRewardPane.Hide(true);
        giftCodePane.Show();
    }

    /// <summary>
    /// Shows the container and activates tab 1, whose handler then shows the matching sub-pane.
    /// </summary>
    public override void Show()
    {
        PreShow();
        ActivateTab(1);
    }

    public override void HideAndClean()
    {
        invitationPane.HideAndClean();
        friendRewardPane.HideAndClean();
        giftCodePane.HideAndClean();
        base.HideAndClean();
    }
}
