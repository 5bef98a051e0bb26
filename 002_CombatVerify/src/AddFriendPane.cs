/*
 * Hosts two sub-panes for adding friends, one for entering an ID and one for recommendations,
 * switched by the two tabs under Panel1. Hiding or cleaning this pane passes the call to both
 * sub-panes before acting on itself.
 */
using UnityEngine;

internal class AddFriendPane : UIPane
{
    const string path = "GUI2.0/Prefabs/FriendSystem/AddFriendPane";
    AddIDPane addIdPane;
    RecommendPane recommendPane;

    public AddFriendPane() : base(path)
    {
        addIdPane = new AddIDPane();
        recommendPane = new RecommendPane();

        // Item1 switches to the ID entry pane and Item2 to the recommendation list, and each
        // handler hides the other sub-pane.
        Transform tf = leftTweenTf.FindChild("Panel1");
        tf.FindChild("Item1").GetComponent<TabControl>().onClick = ShowAddIDPane;
        tf.FindChild("Item2").GetComponent<TabControl>().onClick = ShowRecommendPane;
    }

    void ShowAddIDPane(GameObject go)
    {
        recommendPane.Hide(true);
        addIdPane.Show();
    }

    void ShowRecommendPane(GameObject go)
    {
        recommendPane.Show();
        addIdPane.Hide(true);
    }

    public override void Hide()
    {
        addIdPane.Hide();
        recommendPane.Hide();
        NGUITools.SetActive(go_pane, false);
    }

    public override void Show()
    {
        PreShow();

        //默认进去后转到推荐列表
        ActivateTab(1);
    }

    public override void HideAndClean()
    {
        addIdPane.HideAndClean();
        recommendPane.HideAndClean();

        base.HideAndClean();
    }
}
