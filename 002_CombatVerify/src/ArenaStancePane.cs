/*
 * Arena pre-battle screen that lays out the player's formation cards and the enemy slot icons. It
 * pages between three opponents using left/right buttons or by dragging the page panel.
 * ChangeRoleStance must run before any paging, because SetEnemy reads the stored opponents and
 * indexes the enemy icons that it creates. The field currentPage is shared by the button handlers,
 * the drag callback and ResetScrollPosition. The combat button later sends that value as the
 * chosen opponent index. The CurFormationIdx setter shows the combat button only when the
 * formation holds at least one character.
 */
using UnityEngine;



public class ArenaStancePane : UIPane
{
    private const string path = "GUI2.0/Prefabs/MissionSystem/ArenaStancePane";

    private GameObject tempNode;
    private GameObject tempNode2;
    private Transform pagesTf;
    private Transform panelTf;

    private BatUserInfo enyInfo1;
    private BatUserInfo enyInfo2;
    private BatUserInfo enyInfo3;
    private GameObject combatBtnGo;

    private GameObject switchTeamBtnGo;
    private UILabel teamLabel;

    public ArenaStancePane()
        : base(path)
    {
        // tempNode receives the player's cards from CombatStancePane.InstantiatePlayerCards, and
        // tempNode2 receives the enemy slot icons created in ChangeRoleStance.
        tempNode = centerTweenTf.FindChild("Items").gameObject;
        tempNode2 = centerTweenTf.FindChild("Items2").gameObject;
        combatBtnGo = bottomTweenTf.transform.FindChild("Button1").gameObject;

        mLeftButtonTf = centerTweenTf.FindChild("Button2");
        mRightButtonTf = centerTweenTf.FindChild("Button3");

        UIEventListener.Get(combatBtnGo).onClick += OnBtnCombat;
        // Steps one page left and stays at 0 on the first page; a page outside 0..2 logs an error,
        // and ResetScrollPosition still runs to re-apply buttons and enemy slots.
        UIEventListener.Get(mLeftButtonTf.gameObject).onClick = (go) =>
        {
            if (currentPage == 0)
            {
            }
            else if (currentPage == 1)
            {
                currentPage = 0;
            }
            else if (currentPage == 2)
            {
                currentPage = 1;
            }
            else
            {
                Debug.LogError("error");
            }
            ResetScrollPosition(currentPage);
        };
        // Steps one page right and stays at 2 on the last page.
        UIEventListener.Get(mRightButtonTf.gameObject).onClick = (go) =>
        {
            if (currentPage == 0)
            {
                currentPage = 1;
            }
            else if (currentPage == 1)
            {
                currentPage = 2;
            }
            else if (currentPage == 2)
            {
            }
            else
            {
                Debug.LogError("error");
            }
            ResetScrollPosition(currentPage);
        };

        panelTf = centerTweenTf.FindChild("Tf").FindChild("Panel1");
        pagesTf = panelTf.FindChild("Pages");
        mPagePanel = panelTf.GetComponent<UIPagePanel>();
        // After a drag settles, the panel's own page index becomes currentPage, so the arrows and
        // enemy slots follow the drag.
        mPagePanel.onDragFinished = () =>
        {
            currentPage = mPagePanel.currentPageIndex;
            ResetScrollPosition(mPagePanel.currentPageIndex);
        };

        // Assigned through the property so the combat button's visibility is decided as soon as
        // the pane is built.
        CurFormationIdx = RoleStanceInfo.Instance().DefaultFmtIndex;
    }

    public override void Show()
    {
        base.Show();

        // In PVP_LEVEL battles both arrows are hidden and dragging is turned off, so the opponent
        // cannot be changed from this pane.
        if (CombatState.CombatType == BatType.PVP_LEVEL)
        {
            SetScrollButton(HideType.HideBoth);
        }
        else
        {
            SetScrollButton(HideType.HideLeft);
        }
    }

    enum HideType
    {
        HideNull,
        HideLeft,
        HideRight,
        HideBoth
    }
    /// <summary>
    /// Maps a HideType to arrow visibility; dragging stays enabled for every case except HideBoth.
    /// </summary>
    void SetScrollButton(HideType type)
    {
        switch (type)
        {
            case HideType.HideBoth:
                NGUITools.SetActive(mLeftButtonTf.gameObject, false);
                NGUITools.SetActive(mRightButtonTf.gameObject, false);
                mPagePanel.enableDrag = false;
                break;
            case HideType.HideLeft:
                NGUITools.SetActive(mLeftButtonTf.gameObject, false);
                NGUITools.SetActive(mRightButtonTf.gameObject, true);
                mPagePanel.enableDrag = true;
                break;
            case HideType.HideRight:
                NGUITools.SetActive(mLeftButtonTf.gameObject, true);
                NGUITools.SetActive(mRightButtonTf.gameObject, false);
                mPagePanel.enableDrag = true;
                break;
            case HideType.HideNull:
                NGUITools.SetActive(mLeftButtonTf.gameObject, true);
                NGUITools.SetActive(mRightButtonTf.gameObject, true);
                mPagePanel.enableDrag = true;
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Pages 0, 1 and 2 choose the arrow layout (left hidden, both shown, right hidden), the panel
    /// page and the matching opponent. Any other index only logs an error, yet the panel is still
    /// restricted to its current page.
    /// </summary>
    void ResetScrollPosition(int index)
    {
        if (index == 0)
        {
            SetScrollButton(HideType.HideLeft);
            mPagePanel.currentPageIndex = 0;
            SetEnemy(enyInfo1);
        }
        else if (index == 1)
        {
            SetScrollButton(HideType.HideNull);
            mPagePanel.currentPageIndex = 1;
            SetEnemy(enyInfo2);
        }
        else if (index == 2)
        {
            SetScrollButton(HideType.HideRight);
            mPagePanel.currentPageIndex = 2;
            SetEnemy(enyInfo3);
        }
        else
        {
            Debug.LogError("error");
        }

        mPagePanel.RestrictToPage(mPagePanel.currentPageIndex, false);
    }

    /// <summary>
    /// Each slot handler gets 1 as its second Init argument where the opponent has a unit at that
    /// index and 0 where it is null. The slots are children of tempNode2, so that container needs
    /// at least BatUnits.Length children.
    /// </summary>
    void SetEnemy(BatUserInfo enyInfo)
    {
        for (int i = 0; i < enyInfo.BatUnits.Length; i++)
        {
            var go = tempNode2.transform.GetChild(i).gameObject;
            var handler = go.GetComponent<ChangeStanceHandler>();
            if (enyInfo.BatUnits[i] != null)
            {
                handler.Init(false, 1, 1);
            }
            else
            {
                handler.Init(false, 0, 1);
            }
        }
        // Counts down over every enemy icon and resets its scale to one.
        for (int i = tempNode2.transform.childCount; i > 0; --i)
        {
            tempNode2.transform.GetChild(i - 1).localScale = Vector3.one;
        }
    }

    /// <summary>
    /// Stores the three opponents, builds the player's cards and the enemy icons, shows the pane,
    /// then fills the icon, level, name and win-rate labels on Page1 to Page3.
    /// </summary>
    public void ChangeRoleStance(BatUserInfo playerInfo, BatUserInfo enyInfo1, BatUserInfo enyInfo2, BatUserInfo enyInfo3)
    {
        this.enyInfo1 = enyInfo1;
        this.enyInfo2 = enyInfo2;
        this.enyInfo3 = enyInfo3;
        CombatStancePane.InstantiatePlayerCards(RoleStanceInfo.Instance().DefaultFmtIndex, tempNode.transform);

        //  EnyInfo
        for (int i = 0; i < enyInfo1.BatUnits.Length; i++)
        {
            var go = UIPrototypeManager.Instance().GetGameObject(E_PrototypeType.CardIcon_Stance);
            go.transform.parent = tempNode2.transform;
            // Row i of RoleStanceInfo.combatEnemyPos gives x and y; z is fixed at -20.
            go.transform.localPosition = new Vector3(RoleStanceInfo.combatEnemyPos[i, 0], RoleStanceInfo.combatEnemyPos[i, 1], -20);
        }
        for (int i = tempNode.transform.childCount; i > 0; --i)
        {
            tempNode.transform.GetChild(i - 1).localScale = Vector3.one;
        }

        // Runs after the icons exist because SetEnemy indexes tempNode2's children.
        SetEnemy(enyInfo1);
        Show();

        var tf1 = pagesTf.FindChild("Page1");
        var tf2 = pagesTf.FindChild("Page2");
        var tf3 = pagesTf.FindChild("Page3");

        UIAtlasManager.Instance().SetIconSprite(tf1.FindChild("Icon").FindChild("bk").GetComponent<UISprite>(), enyInfo1.UsrIconId);
        UIAtlasManager.Instance().SetIconSprite(tf2.FindChild("Icon").FindChild("bk").GetComponent<UISprite>(), enyInfo2.UsrIconId);
        UIAtlasManager.Instance().SetIconSprite(tf3.FindChild("Icon").FindChild("bk").GetComponent<UISprite>(), enyInfo3.UsrIconId);


        tf1.FindChild("Icon").FindChild("level").GetComponent<UILabel>().text = "Lv." + enyInfo1.UsrLv;
        tf2.FindChild("Icon").FindChild("level").GetComponent<UILabel>().text = "Lv." + enyInfo2.UsrLv;
        tf3.FindChild("Icon").FindChild("level").GetComponent<UILabel>().text = "Lv." + enyInfo3.UsrLv;

        tf1.FindChild("SysFont").GetComponent<SysFontControl>().text = enyInfo1.UsrName;
        tf2.FindChild("SysFont").GetComponent<SysFontControl>().text = enyInfo2.UsrName;
        tf3.FindChild("SysFont").GetComponent<SysFontControl>().text = enyInfo3.UsrName;

        // The win rate is multiplied by 100 before formatting, so 0.45 is passed to the format
        // string as 45.
        tf1.FindChild("Label2").GetComponent<UILabel>().text = string.Format(Localization.instance.Get("_WinRate"), enyInfo1.PvpWinRate * 100);
        tf2.FindChild("Label2").GetComponent<UILabel>().text = string.Format(Localization.instance.Get("_WinRate"), enyInfo2.PvpWinRate * 100);
        tf3.FindChild("Label2").GetComponent<UILabel>().text = string.Format(Localization.instance.Get("_WinRate"), enyInfo3.PvpWinRate * 100);
    }

    /// <summary>
    /// Sends currentPage as the opponent index and the formation read from the drag handlers. It
    /// then runs the asset check with ReadyStartBattle as its continuation.
    /// </summary>
    void OnBtnCombat(GameObject go)
    {
        CombatState.Instance.ChoosePvpOppIndex(currentPage);
        CombatState.Instance.ChangeBatFmt(PlayerController.Instance.DefaultFmtIndex, CurFormation);
        CombatState.Instance.CheckAssetAndStartBattle(false, ReadyStartBattle);
    }

    private void SaveFormation()
    {
        RoleStanceInfo.Instance().SetFormation(CurFormationIdx, CurFormation);
    }

    /// <summary>
    /// Saves the formation, starts the battle and stops UI coroutines. It then hands every card
    /// from both containers back to the prototype pool before hiding the pane.
    /// </summary>
    void ReadyStartBattle(bool autoBat)
    {
        SaveFormation();
        CombatState.Instance.StartBattle(autoBat);
        UICoroutineManager.Instance().StopAllCoroutines();

        // Walks from the last child down, so indices stay valid if returning an object detaches it
        // from the container.
        for (int i = tempNode.transform.childCount; i > 0; --i)
        {
            UIPrototypeManager.Instance().ReturnGameObject(E_PrototypeType.CardIcon_Stance, tempNode.transform.GetChild(i - 1).gameObject);
        }
        for (int i = tempNode2.transform.childCount; i > 0; --i)
        {
            UIPrototypeManager.Instance().ReturnGameObject(E_PrototypeType.CardIcon_Stance, tempNode2.transform.GetChild(i - 1).gameObject);
        }

        HideAndClean();
    }

    int mCurFormationIdx = 0;

    private Transform mLeftButtonTf;
    private Transform mRightButtonTf;
    private int currentPage = 0;
    private UIPagePanel mPagePanel;

    /// <summary>
    /// The setter stores the index, then reads that formation from RoleStanceInfo.
    /// </summary>
    int CurFormationIdx
    {
        set
        {
            mCurFormationIdx = value;

            var formation = RoleStanceInfo.Instance().GetFormation(mCurFormationIdx);
            bool atLestOne = false;
            // Any id above zero counts as a placed character. A formation of all zeros or
            // negatives hides the combat button.
            foreach (int charID in formation)
            {
                if (charID > 0)
                {
                    atLestOne = true;
                    break;
                }
            }

            if (!atLestOne)
            {
                NGUITools.SetActive(combatBtnGo, false);
            }
            else
            {
                NGUITools.SetActive(combatBtnGo, true);
            }
        }

        get
        {
            return mCurFormationIdx;
        }
    }
    /// <summary>
    /// Always returns six entries, one from each of the first six objects in the static
    /// ChangeStanceHandler.gos list, each giving its originPosIndex.
    /// </summary>
    int[] CurFormation
    {
        get {
            int[] tmp = new int[6] { 0, 0, 0, 0, 0, 0 };
            for (int i = 0; i < 6; ++i)
            {
                tmp[i] = ChangeStanceHandler.gos[i].GetComponent<ChangeStanceHandler>().originPosIndex;
            }
            return tmp;
        }
    }
}
