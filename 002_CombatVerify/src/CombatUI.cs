/*
 * Singleton front end for the combat screen's UI. It owns one CombatPane and forwards card and
 * turn-text calls to it, and Init creates the two skill-hint objects. When a battle ends it swaps
 * the pane for a summary, lotto, stance or defeat pane. Init must run before ShowSkillHint,
 * because the hint objects exist only after it. CombatUI is not a MonoBehaviour, so delayed
 * returns to the menu run as coroutines started on UICoroutineManager, 0.4 seconds after the
 * summary callback fires.
 */
using System.Collections;
using Prime31.GoKitLite;
using UnityEngine;

public class CombatUI
{
    /// <summary>
    /// Created lazily by Instance(); every caller shares this one object and its CombatPane.
    /// </summary>
    private static CombatUI instance = null;

    private GameObject message;
    private UILabel messageLabel;
    private GameObject skillHint;
    private GameObject enemySkillHint;
    private GameObject bonusText;
    public CombatUI() { combatPane = new CombatPane(); }
    public static CombatUI Instance()
    {
        if (instance == null)
        {
            instance = new CombatUI();
        }
        return instance;
    }

    public void Init()
    {
        // 技能提示
        skillHint = Object.Instantiate(Resources.Load("GUI2.0/Prefabs/Controls/SkillHint")) as GameObject;
        // Both hints are parented under the combat UI node and start hidden; ShowSkillHint later
        // fills and shows them.
        skillHint.transform.parent = UIInfo.Instance().combatUINode.transform;
        NGUITools.SetActive(skillHint, false);
        enemySkillHint = Object.Instantiate(Resources.Load("GUI2.0/Prefabs/Controls/SkillHintRight")) as GameObject;
        enemySkillHint.transform.parent = UIInfo.Instance().combatUINode.transform;
        NGUITools.SetActive(enemySkillHint, false);
    }

    public void Leave()
    {
        combatPane.Hide();

        //清理血条
        GameObject hpGaugeNode = UIInfo.Instance().hpGaugeNode;
        // Counts down from the last child so every HP gauge under the node is destroyed; Unity
        // removes each one at the end of the frame.
        for (int i = hpGaugeNode.transform.childCount; i > 0; i--)
        {
            GameObject.Destroy(hpGaugeNode.transform.GetChild(i - 1).gameObject);
        }
    }

    public void ChangeCardSelectState(int idx, bool pick)
    {
        combatPane.ChangeCardSelectState(idx, pick);
    }

    public void Enter()
    {
        combatPane.Show();
    }

    /// <summary>
    /// Waits 0.2 s, then shows the bonus effect for 1.5 s. The effect object is created on first
    /// use and reused after that; it sits at CombatUIInfo.MidPosition's height with z -80.
    /// </summary>
    IEnumerator DelayedShowBounsText(int value)
    {
        yield return new WaitForSeconds(0.2f);
        if (bonusText == null)
        {
            bonusText = Object.Instantiate(Resources.Load("GUI2.0/Prefabs/Effect/E017")) as GameObject;
            bonusText.transform.parent = UIInfo.Instance().combatUINode.transform;
            bonusText.transform.localPosition = new Vector3(0, CombatUIInfo.MidPosition.y, -80);
            bonusText.name = "combat.bouns";
        }
        bonusText.transform.FindChild("E00/Label").GetComponent<UILabel>().text = string.Format(Localization.instance.Get("_AllMemPlus"), value);
        NGUITools.SetActive(bonusText, true);

        yield return new WaitForSeconds(1.5f);
        NGUITools.SetActive(bonusText, false);
    }

    public void ShowMessage(bool show, bool isPlayerTurn)
    {
        // When show is false nothing changes, since this method never hides the turn text.
        if (show)
        {
            if (isPlayerTurn)
            {
                combatPane.ShowText(CombatPane.TextContent.WoFangHuiHe);
            }
            else
            {
                combatPane.ShowText(CombatPane.TextContent.DiFangHuiHe);
            }
        }
    }

    /// <summary>
    /// Player skills use the SkillHint object and enemy skills use the SkillHintRight one; both
    /// need Init to have run.
    /// </summary>
    public void ShowSkillHint(bool isPlayer, int baseId, string skillName)
    {
        if (isPlayer)
        {
            SkillHintControl ctrl = skillHint.GetComponent<SkillHintControl>();
            ctrl.Init(baseId, skillName);
            ctrl.Show();
        }
        else
        {
            SkillHintControl ctrl = enemySkillHint.GetComponent<SkillHintControl>();
            ctrl.Init(baseId, skillName);
            ctrl.Show();
        }
    }

    /// <summary>
    /// Opens an OK-only dialog titled with the skill-description string and showing the given text.
    /// </summary>
    public void ShowRoleSkill(string text, bool isActive)
    {
        MessageBox mb = new MessageBox(MessageBox.DialogResult.OK);
        mb.SetTitle(Localization.instance.Get("m_SkillDesc"));
        mb.SetMessage(text);
        mb.Show();
    }

    private CombatPane combatPane;

    /// <summary>
    /// batDropItems may be null, which is what the defeat path passes. The first SetCallback
    /// argument is true only when the recorded result is a win; the two delegates after it open the
    /// lotto pane or go back to the menu.
    /// </summary>
    public void ShowAdventureSummaryPane(DropItem[] batDropItems)
    {
        combatPane.Hide();

        SummaryPane panel = new SummaryPane(batDropItems);
        panel.Show();

        panel.SetCallback(CombatStatistics.BatResult == CombatStatistics.ResultType.Win,
          delegate (GameObject go) { ShowLottoPane(); },
          delegate (GameObject go)
          {
              BackgroundControl.Instance().Show();
              // Only activity and adventure battles lead back to a menu here; for other combat
              // types this callback only shows the background.
              if (CombatState.CombatType == BatType.PVE_ACTVITY)
              {
                  UICoroutineManager.Instance().StartCoroutine(BackToMenu(BackToUIPanel.ActivityPane, 0.4f));
              }
              else if (CombatState.CombatType == BatType.PVE_ADVENTURE)
              {
                  UICoroutineManager.Instance().StartCoroutine(BackToMenu(BackToUIPanel.ChapterPane, 0.4f));
              }
          }
        );
    }

    /// <summary>
    /// Runs on UICoroutineManager because CombatUI cannot start coroutines itself; after the delay,
    /// CombatState switches to the requested menu pane.
    /// </summary>
    private IEnumerator BackToMenu(BackToUIPanel e_switch, float delay)
    {
        yield return new WaitForSeconds(delay);
        CombatState.Instance.BackToMenuPane(e_switch);
    }

    public void ShowLottoPane()
    {
        combatPane.Hide();
        LottoPane panel = new LottoPane();
        panel.Show();
    }

    public void ShowArenaSummaryPane(int gold, int reputation, int oldLvMatchType, float oldWinRate)
    {
        combatPane.Hide();

        ArenaSummaryPane panel = new ArenaSummaryPane(gold, reputation, oldLvMatchType, oldWinRate);
        panel.Show();
        // Closing the arena summary returns to the arena pane after 0.4 s.
        panel.SetCallback(delegate (GameObject go) { UICoroutineManager.Instance().StartCoroutine(BackToMenu(BackToUIPanel.ArenaPane, 0.4f)); });
    }

    /// <summary>
    /// Unlike the overload below, this one leaves the combat pane visible.
    /// </summary>
    public void ChangeRoleStance(BatUserInfo friendInfo, BatUserInfo enyInfo)
    {
        CombatStancePane panel = new CombatStancePane();
        panel.ChangeRoleStance(friendInfo, enyInfo);
        panel.Show();
    }

    public void ChangeRoleStance(BatUserInfo enyInfo, bool isPrevBattleCfg)
    {
        combatPane.Hide();
        CombatStancePane panel = new CombatStancePane();
        panel.ChangeRoleStance(enyInfo, isPrevBattleCfg);
        panel.Show();
    }

    public void ChangeArenaStance(BatUserInfo playerInfo, BatUserInfo enyInfo1, BatUserInfo enyInfo2, BatUserInfo enyInfo3)
    {
        combatPane.Hide();
        ArenaStancePane panel = new ArenaStancePane();
        panel.ChangeRoleStance(playerInfo, enyInfo1, enyInfo2, enyInfo3);
    }

    private CombatStancePane combatStancePane;
    private ArenaStancePane arenaStancePane;

    public void HideCombatUI()
    {
        combatPane.Hide();
        NGUITools.SetActive(message, false);
    }

    public void ShowCombatUI()
    {
        combatPane.Show();
        NGUITools.SetActive(message, true);
    }

    private DefeatPane mDefeatPane;

    /// <summary>
    /// The defeat pane is built once and kept, and its summary action opens the adventure summary
    /// with no drops. batType is set on every call so the buttons are laid out for the current
    /// battle type.
    /// </summary>
    public void ShowDefeatPane(BatType batType)
    {
        if (mDefeatPane == null)
        {
            mDefeatPane = new DefeatPane();
            mDefeatPane.showSummaryPaneAction = () => { ShowAdventureSummaryPane(null); };
        }
        mDefeatPane.batType = batType;
        mDefeatPane.Show();
    }

    public void ClearCards()
    {
        combatPane.Hide();
    }

    public void SetCardsActive(bool active)
    {
        if (active)
        {
            combatPane.ActivateCards();
        }
        else
        {
            combatPane.DeactivateCards();
        }
    }

    public void ToggleCardsColor()
    {
        combatPane.ToggleCardsColor();
    }
}
