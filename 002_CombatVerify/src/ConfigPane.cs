/*
 * Settings screen with four tabs: personal info, settings, wiki and bug report, each backed by a
 * sub-pane built in the constructor. A tab click records the tab in state, shows its pane and
 * hides the other three. Show reactivates the tab for the saved state. Hide closes only the
 * current sub-pane and resets state, so the next Show opens on personal info.
 */
using UnityEngine;

class ConfigPane : UIPane
{
    private const string path = "GUI2.0/Prefabs/Config/ConfigPane";

    PersonalInfoPane personalInfoPane;
    SetPane setPane;
    WikiPane wikiPane;
    BugReportPane bugReportPane;

    public ConfigPane()
        : base(path)
    {
        Transform panelTf = leftTweenTf.FindChild("Panel1");
        // Show passes ActivateTab 1 to 4 in the same order as these children, so child 0 is tab 1.
        panelTf.GetChild(0).GetComponent<TabControl>().onClick = ShowPersonalInfoPane;
        panelTf.GetChild(1).GetComponent<TabControl>().onClick = ShowSetPane;
        panelTf.GetChild(2).GetComponent<TabControl>().onClick = ShowWikiPane;
        panelTf.GetChild(3).GetComponent<TabControl>().onClick = ShowBugReportPane;

        personalInfoPane = new PersonalInfoPane(this);
        // On logout this pane hides first. Then the local card data, stance info and account info
        // are cleared, and the menu goes back to the login pane.
        personalInfoPane.LogoutCallback = (go) =>
        {
            Hide();

            CardsInfo.ClearLocalCardData();
            RoleStanceInfo.Instance().Destroy();
            PlayerController.ClearAccInfo(true);
            MenuState.Instance.BackToLoginPane();
        };
        setPane = new SetPane();
        wikiPane = new WikiPane();
        bugReportPane = new BugReportPane();
    }

    void ShowPersonalInfoPane(GameObject go)
    {
        state = STATE.PRESONAL_INFO;
        personalInfoPane.Show();
        setPane.Hide(true);
        wikiPane.Hide(true);
        bugReportPane.Hide(true);
    }

    void ShowSetPane(GameObject go)
    {
        state = STATE.SET;
        personalInfoPane.Hide(true);
        setPane.Show();
        wikiPane.Hide(true);
        bugReportPane.Hide(true);
    }

    void ShowWikiPane(GameObject go)
    {
        state = STATE.WIKI;
        personalInfoPane.Hide(true);
        setPane.Hide(true);
        wikiPane.Show();
        bugReportPane.Hide(true);
    }

    void ShowBugReportPane(GameObject go)
    {
        state = STATE.BUG_REPORT;
        personalInfoPane.Hide(true);
        setPane.Hide(true);
        wikiPane.Hide(true);
        bugReportPane.Show();
    }

    enum STATE
    {
        PRESONAL_INFO,
        SET,
        WIKI,
        BUG_REPORT,
    }

    STATE state = STATE.PRESONAL_INFO;

    public override void Show()
    {
        PreShow();
        // The saved tab is reopened; e.g. state WIKI activates tab 3.
        switch (state)
        {
            case STATE.PRESONAL_INFO:
                ActivateTab(1);
                break;
            case STATE.SET:
                ActivateTab(2);
                break;
            case STATE.WIKI:
                ActivateTab(3);
                break;
            case STATE.BUG_REPORT:
                ActivateTab(4);
                break;
        }
    }

    public override void Hide()
    {
        switch (state)
        {
            case STATE.PRESONAL_INFO:
                personalInfoPane.Hide();
                break;
            case STATE.SET:
                setPane.Hide();
                break;
            case STATE.WIKI:
                wikiPane.Hide();
                break;
            case STATE.BUG_REPORT:
                bugReportPane.Hide();
                break;
        }
        // Reset so the pane reopens on personal info.
        state = STATE.PRESONAL_INFO;
        PreHide();
    }

    /// <summary>
    /// Deactivates the pane 0.5 seconds after hiding, unless it became visible again in the
    /// meantime.
    /// </summary>
    protected override System.Collections.IEnumerator PostHide()
    {
        yield return new WaitForSeconds(0.5f);
        if(!visual)
            NGUITools.SetActive(go_pane, false);
    }
}
