/*
 * Battle result screen with a title for win, retreat or failure, the dropped items, animated
 * statistics from CombatStatistics and up to three stars. The constructor builds everything from
 * the drop list. Show runs CoShow on the shared coroutine manager, which counts the numbers up and
 * spawns the stars one at a time. Only then does the screen become clickable. The click may lead
 * through a level-up pane and a new-feature pane, and it ends in screenClickCallback, so
 * SetCallback has to be called before it.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Summary Pane.
/// </summary>
class SummaryPane : UIPane
{
    private const string path = "GUI2.0/Prefabs/CombatUI/SummaryPane";

    private Transform topTweenTf;

    private NumberControl roundNumCom;
    private NumberControl dieNumCom;
    private NumberControl avgDamageCom;
    private NumberControl avgBonusCom;
    private NumberControl getGoldCom;
    private NumberControl getCardNumCom;
    /// <summary>
    /// Number of drop entries, not the sum of their Num values; shown as the cards-gained figure.
    /// </summary>
    private int mDropItemNum;

    /// <summary>
    /// Set by SetCallback. Every path out of the screen click ends here, either directly or after
    /// the other panes close.
    /// </summary>
    private UIEventListener.VoidDelegate screenClickCallback;

    public SummaryPane(DropItem[] batDropItems)
        : base(path)
    {
        // A null drop list counts as zero items and adds no icons below.
        mDropItemNum = (batDropItems != null) ? batDropItems.Length : 0;
        roundNumCom = leftTweenTf.FindChild("Label1").GetComponent<NumberControl>();
        roundNumCom.format = Localization.instance.Get("_RoundNum");
        roundNumCom.Value = 0;
        dieNumCom = leftTweenTf.FindChild("Label2").GetComponent<NumberControl>();
        dieNumCom.format = Localization.instance.Get("_SelfCasualties");
        dieNumCom.Value = 0;
        avgDamageCom = leftTweenTf.FindChild("Label3").GetComponent<NumberControl>();
        avgDamageCom.format = Localization.instance.Get("_AvgDamage");
        avgDamageCom.Value = 0;
        avgBonusCom = leftTweenTf.FindChild("Label4").GetComponent<NumberControl>();
        avgBonusCom.format = Localization.instance.Get("_AvgCardAward");
        avgBonusCom.Value = 0;

        // The right-side labels sit under the first child of "Right" on the pane root, not under a
        // tween transform.
        Transform rightTf = go_pane.transform.FindChild("Right").GetChild(0);
        getGoldCom = rightTf.FindChild("Label1").GetComponent<NumberControl>();
        getGoldCom.format = Localization.instance.Get("_GetGold");
        getGoldCom.Value = 0;
        getCardNumCom = rightTf.FindChild("Label2").GetComponent<NumberControl>();
        getCardNumCom.format = Localization.instance.Get("_GetCard");
        getCardNumCom.Value = 0;

        // Any result other than Win or Retreat shows the failure title.
        if (CombatStatistics.BatResult == CombatStatistics.ResultType.Win)
        {
            centerTweenTf.FindChild("Title").GetComponent<UISprite>().spriteName = "font_win";
        }
        else if (CombatStatistics.BatResult == CombatStatistics.ResultType.Retreat)
        {
            centerTweenTf.FindChild("Title").GetComponent<UISprite>().spriteName = "font_withdraw";
        }
        else
        {
            centerTweenTf.FindChild("Title").GetComponent<UISprite>().spriteName = "font_fail";
        }

        Transform panel1Tf = centerTweenTf.FindChild("Panel1");
        for (int i = 0; batDropItems != null && i < batDropItems.Length; i++)
        {
            // Fragments use a formula icon with a count. Every other card type uses a card icon
            // with a level and a star level.
            if (IDUtil.GetCardType(batDropItems[i].BaseId) == CardType.FRAGMENT)
            {
                GameObject newGo = UIPrototypeManager.Instance().GetGameObject(E_PrototypeType.FormulaIcon);
                newGo.transform.parent = panel1Tf;
                FormulaIcon roleCom = newGo.GetComponent<FormulaIcon>();
                roleCom.Init(batDropItems[i].BaseId, batDropItems[i].Num);
            }
            else
            {
                GameObject newGo = UIPrototypeManager.Instance().GetGameObject(E_PrototypeType.CardIcon_Summary);
                newGo.transform.parent = panel1Tf;
                CardIcon roleCom = newGo.GetComponent<CardIcon>();
                roleCom.BaseId = batDropItems[i].BaseId;
                // A level of 0 or below is shown as 0.
                roleCom.Level = batDropItems[i].Level > 0 ? batDropItems[i].Level : 0;
                roleCom.StarLevel = batDropItems[i].StarLevel;
            }
        }

        // Star slots are read from placeholder objects, so CoShow can put each spawned star on one
        // of them.
        starPostions[0] = centerTweenTf.FindChild("star1").localPosition;
        starPostions[1] = centerTweenTf.FindChild("star2").localPosition;
        starPostions[2] = centerTweenTf.FindChild("star3").localPosition;
    }

    public override void Show()
    {
        UICoroutineManager.Instance().StartCoroutine(CoShow());
    }

    /// <summary>
    /// Field initializers run before the constructor body, so the array already exists when the
    /// constructor fills it.
    /// </summary>
    Vector3[] starPostions = new Vector3[3];

    private IEnumerator CoShow()
    {
        NGUITools.SetActive(go_pane, true);

        Transform panelTf = centerTweenTf.FindChild("Panel1");
        // The drop icons were added in the constructor; the grid is laid out and its scroll range
        // recalculated once the pane is active, before the 0.7 second pause.
        panelTf.GetComponent<UIGrid>().ForceReposition();
        panelTf.GetComponent<RestrictControl>().ReCalRestrictRange();
        yield return new WaitForSeconds(0.7f);

        //Set Summary Data
        roundNumCom.Begin(0.3f, CombatStatistics.TotalTurn);
        dieNumCom.Begin(0.3f, CombatStatistics.TotalDieNum);
        avgDamageCom.Begin(0.3f, CombatStatistics.AvgDamage);
        avgBonusCom.Begin(0.3f, CombatStatistics.AvgCardBonus);
        getGoldCom.Begin(0.3f, CombatStatistics.AdvGoldGain);
        getCardNumCom.Begin(0.3f, mDropItemNum);

        int starEstimate = CombatStatistics.StarEstimate;

        // starEstimate indexes starPostions, so it has to be from 0 to 3; e.g. 2 spawns stars at
        // star1 and star2, AnimationTime apart.
        for (int i = 0; i < starEstimate; i++)
        {
            GameObject temp = (GameObject)GameObject.Instantiate(Resources.Load("GUI2.0/Prefabs/CombatUI/SummaryStar"));
            temp.transform.parent = centerTweenTf;
            temp.transform.localPosition = Vector3.zero;
            temp.transform.localPosition = starPostions[i];
            yield return new WaitForSeconds(AnimationTime);
        }

        // The three-star notice appears only when three stars are reached and the previous
        // estimate was not 3. It adds a 0.5 second pause.
        if (CombatStatistics.StarEstimate == 3 && CombatStatistics.LastStarEstimate != 3)
        {
            BubbleTextManager.Instance().Show(Localization.instance.Get("m_3StarInform"));
            yield return new WaitForSeconds(0.5f);
        }

        yield return new WaitForSeconds(0.5f);

        // The click handler is attached only after every animation, so clicks during the
        // animations do nothing here.
        UIEventListener.Get(centerTweenTf.gameObject).onClick = (go) =>
        {
            // Clicks are ignored until CombatState reports that the drop items have been received.
            if(!CombatState.Instance.IsDropItemGot())
                return;
            bool levelUped = PlayerController.Instance.HasLevelUped;
            bool openNewFeature = false;
            if (UIInfo.Instance().openNewFeature)
            {
                openNewFeature = true;
            }

            // With both a level-up and a new feature, the level-up pane opens first and its
            // callback opens the new-feature pane, which ends in screenClickCallback. With only
            // one of them, that pane alone leads there; with neither, the callback runs at once.
            if (levelUped || openNewFeature)
            {
                //根据有效的feature开启信息弹出相应的界面
                if (levelUped)
                {
                    LevUpPane levUpPane = new LevUpPane();
                    levUpPane.InitUIInfo();
                    levUpPane.SetCallback((o) =>
                    {
                        if (openNewFeature)
                        {
                            NewOpenPane pane = new NewOpenPane();
                            pane.InitUIInfo(PlayerController.Instance.LastSectionID);
                            pane.SetCallback(screenClickCallback);
                            Hide();
                            pane.Show();
                        }
                        else
                        {
                            screenClickCallback(o);
                        }
                    });
                    Hide();
                    levUpPane.Show();
                }
                else if (openNewFeature)
                {
                    NewOpenPane pane = new NewOpenPane();
                    pane.InitUIInfo(PlayerController.Instance.LastSectionID);
                    pane.SetCallback(screenClickCallback);
                    Hide();
                    pane.Show();
                }
            }
            else
            {
                screenClickCallback(go);
            }
        };
    }

    /// <summary>
    /// state picks function1 when true and function2 when false. Either wrapper runs HideAndClean
    /// before the chosen continuation.
    /// </summary>
    public void SetCallback(bool state, UIEventListener.VoidDelegate function1, UIEventListener.VoidDelegate function2)
    {
        Debug.Log("screenClickCallback");
        if (state)
        {
            screenClickCallback = (go) =>
            {
                HideAndClean();
                function1(go);
            };
        }
        else
        {
            screenClickCallback = (go) =>
            {
                HideAndClean();
                function2(go);
            };
        }
    }

    /// <summary>
    /// After the hide animation time the pane object is destroyed, so this instance can't be shown
    /// again.
    /// </summary>
    public override IEnumerator PostHideAndClean()
    {
        yield return new WaitForSeconds(AnimationTime);
        NGUITools.SetActive(go_pane, false);
        GameObject.Destroy(go_pane);
    }
}
