/*
 * A grid of card icons offered for sale, limited to one star level and card type, or to one
 * upgrade-material type. InitCards builds icons from the player's collections, skipping used,
 * training and locked cards, sorts them, and parents them under gridTf with prices shown and Mark
 * as the click handler. Mark and the buttonTextSwitcher's select-all and deselect-all actions keep
 * selectedCards in step with each icon's Selected bit. CalValues then sums their prices into
 * addedGold and fires action. Clear moves the icons to a temporary node once the operation ends.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

public class SellCardGroup : MonoBehaviour
{

    /// <summary>
    /// 选中卡片的数目有更新后调用的回调。
    /// </summary>
    public Action action;

    /// <summary>
    /// Called with a card's transform just before it becomes selected, never on deselection.
    /// </summary>
    public Action<Transform> selectAct;

    public ButtonTextSwitcher buttonTextSwitcher;

    public Transform gridTf;

    public Transform Stars;

    private CardType mCardType;

    /// <summary>
    /// 选中要出售的卡片后，能获得的金币数
    /// </summary>
    public int addedGold = 0;

    private List<GameObject> mCards = new List<GameObject>();

    public List<GameObject> selectedCards = new List<GameObject>();

    /// <summary>
    /// 初始化标题星星个数。
    /// </summary>
    /// <param name="starLevel"></param>
    private void InitTitleStars(int starLevel)
    {
        // Expects Stars to have children 0–6. For starLevel 3, children 3–6 are hidden, 0–2 are
        // shown, and child 0's "Star" is set to 20x20. With 0, children 1–6 are hidden and child
        // 0's "Star" is hidden as well.
        if (starLevel > 0)
        {
            for (int i = 6; i >= starLevel; --i)
            {
                Stars.GetChild(i).transform.localScale = UIInfo.closeToZero;
            }
            for (int i = 0; i < starLevel; ++i)
            {
                Stars.GetChild(i).transform.localScale = new Vector3(1f, 1f, 1f);
            }
            Stars.GetChild(0).FindChild("Star").transform.localScale = new Vector3(20f, 20f, 1f);
        }
        else
        {
            for (int i = 6; i > 0; --i)
            {
                Stars.GetChild(i).transform.localScale = UIInfo.closeToZero;
            }
            Stars.GetChild(0).FindChild("Star").transform.localScale = UIInfo.closeToZero;
        }
    }

    public int cardCount
    {
        get
        {
            // Counts every child of the grid, selected or not.
            return gridTf.childCount;
        }
    }

    private void InitButtonTextSwitcherActions()
    {
        // Action 0 selects every card in the grid and action 1 clears the selection.
        buttonTextSwitcher.actions = new UIEventListener.VoidDelegate[] { 
            (go) => {
                // The list is rebuilt from scratch, so it gets no duplicates. selectAct runs only
                // for cards that were not already selected.
                selectedCards.Clear();
                for (int i = 0; i < gridTf.childCount; ++i) {
                    GameObject child = gridTf.GetChild(i).gameObject;
                    CardIcon cc = child.GetComponent<CardIcon>();
                    if (!cc.Selected)
                        if (selectAct != null)
                            selectAct(child.transform);
                    cc.Selected = true;
                    selectedCards.Add(child);
                }
                CalValues();
            },
            (go) => {
                // Resets the total directly to 0 rather than through CalValues, then notifies.
                foreach (GameObject child in selectedCards) {
                    child.GetComponent<CardIcon>().Selected = false;
                }
                selectedCards.Clear();
                addedGold = 0;
                if (action != null)
                    action();
            }
        };
    }

    /// <summary>
    /// 以某一星级某一卡牌种类初始化卡列表
    /// </summary>
    public void InitCards(int starLevel, CardType cardType)
    {
        mCardType = cardType;
        // The switcher actions are reassigned on every call.
        InitButtonTextSwitcherActions();
        InitTitleStars(starLevel);

        CardsInfo.CardCamparer comparer = new CardsInfo.CardCamparer();
        List<GameObject> cards = new List<GameObject>();
        switch (cardType)
        {
            case CardType.UNIT:
                SortedDictionary<int, UnitModel>.Enumerator enumA = PlayerController.Instance.UnitEnumerator;
                while (enumA.MoveNext())
                {
                    UnitModel data = enumA.Current.Value;
                    if (data.StarLevel == starLevel)
                    {
                        // Cards that are in use, on a training task or locked are never offered.
                        // The material branch below checks only the used and locked sets.
                        if (CardsInfo.usedCardIds.Contains(data.UnitId) || CardsInfo.trainingCardsTimeIds.Contains(data.UnitId) || CardsInfo.lockedCardIds.Contains(data.UnitId))
                        {
                            continue;
                        }

                        // Each icon comes from the UIPrototypeManager CardIcon prototype.
                        GameObject c = UIPrototypeManager.Instance().GetGameObject(E_PrototypeType.CardIcon);
                        CardIcon cardIcon = c.GetComponent<CardIcon>();
                        cardIcon.Init(data);
                        cards.Add(c);
                    }
                }
                break;
            case CardType.EQUIP:
                SortedDictionary<int, EquipCard>.Enumerator enumB = PlayerController.Instance.EquipEnumerator;
                while (enumB.MoveNext())
                {
                    EquipCard data = enumB.Current.Value;
                    if (data.StarLevel == starLevel)
                    {
                        if (CardsInfo.usedCardIds.Contains(data.EquipId) || CardsInfo.trainingCardsTimeIds.Contains(data.EquipId) || CardsInfo.lockedCardIds.Contains(data.EquipId))
                        {
                            continue;
                        }

                        GameObject c = UIPrototypeManager.Instance().GetGameObject(E_PrototypeType.CardIcon);
                        CardIcon cardIcon = c.GetComponent<CardIcon>();
                        cardIcon.Init(data);
                        cards.Add(c);
                    }
                }
                break;
            case CardType.MATERIAL:
                SortedDictionary<int, MaterialCard>.Enumerator enumC = PlayerController.Instance.MaterialEnumerator;
                while (enumC.MoveNext())
                {
                    MaterialCard data = enumC.Current.Value;
                    if (data.StarLevel == starLevel)
                    {
                        if (CardsInfo.usedCardIds.Contains(data.MatId) || CardsInfo.lockedCardIds.Contains(data.MatId))
                        {
                            continue;
                        }

                        GameObject c = UIPrototypeManager.Instance().GetGameObject(E_PrototypeType.CardIcon);
                        CardIcon cardIcon = c.GetComponent<CardIcon>();
                        cardIcon.Init(data);
                        cards.Add(c);
                    }
                }
                break;
            default:
                Debug.LogError("error");
                break;
        }
        // Sorted with CardsInfo.CardCamparer before being added to the grid.
        cards.Sort(comparer);
        foreach (GameObject go in cards)
        {
            InitCard(go);
        }
    }


    private void InitCard(GameObject go)
    {
        // ShowPrice is set after Init, so the level label shows the price. Enable sets Mark as the
        // click handler.
        NGUITools.SetActive(go, false);
        go.transform.parent = gridTf;
        CardIcon cardIcon = go.GetComponent<CardIcon>();
        cardIcon.ShowPrice = true;
        cardIcon.Enable(Mark);
    }

    /// <summary>
    ///  使某一卡片生效其被选中功能
    /// </summary>
    /// <param name="go"></param>
    private void Mark(GameObject go)
    {
        // Toggles the card. A card being selected gets selectAct first and is appended to
        // selectedCards; a card being deselected is removed. The total is then recomputed.
        CardIcon cardIcon = go.GetComponent<CardIcon>();
        if (cardIcon.Selected)
        {
            cardIcon.Selected = false;
            selectedCards.Remove(go);
        }
        else
        {

            if (selectAct != null)
                selectAct(go.transform);
            cardIcon.Selected = true;
            selectedCards.Add(go);
        }
        CalValues();
    }


    /// <summary>
    /// 清空选择的卡片
    /// </summary>
    public void ClearSelection()
    {
        // Moves the switcher back to action 0 and clears the selection without firing action.
        buttonTextSwitcher.index = 0;
        foreach (GameObject go in selectedCards)
        {
            go.GetComponent<CardIcon>().Selected = false;
        }
        selectedCards.Clear();
        addedGold = 0;
    }

    public void ForceReposition()
    {
        gridTf.GetComponent<UIGrid>().ForceReposition();
    }

    public void InitCards(MatTypeToUpgrade matType)
    {
        InitButtonTextSwitcherActions();
        InitTitleStars(0);
        // These objects come from CardsInfo.GetUpgradeMatCards and are neither filtered nor sorted
        // here.
        List<GameObject> go_list = CardsInfo.GetUpgradeMatCards(matType);
        foreach (GameObject go in go_list)
        {
            InitCard(go);
        }
    }

    /// <summary>
    /// 进行完操作的后的清除特效处理
    /// </summary>
    public void Clear()
    {
        // Walks backwards because reparenting removes each child from gridTf and shifts the lower
        // indices. ShowPrice = false restores the level text before the icon is parked under
        // tempNode and deactivated.
        for (int i = gridTf.childCount; i > 0; --i)
        {
            Transform go = gridTf.GetChild(i - 1);
            CardIcon cardIcon = go.GetComponent<CardIcon>();
            cardIcon.ShowPrice = false;
            cardIcon.Selected = false;
            go.parent = UIInfo.Instance().tempNode.transform;
            NGUITools.SetActive(go.gameObject, false);
        }
    }


    /// <summary>
    /// 统计当前选择的装备们可以获得的金币总量
    /// </summary>
    private void CalValues()
    {
        // Recomputes from scratch on each change, querying each price live. For example, cards
        // priced 120 and 300 give addedGold 420.
        addedGold = 0;
        foreach (GameObject t in selectedCards)
        {
            CardIcon mark = t.GetComponent<CardIcon>();
            addedGold += mark.Price;
        }

        if (action != null)
            action();
    }
}
