/*
 * Keeps static, in-memory records of card states: which card instances are in use, locked or
 * training (keyed by time id), and which base cards the player has ever owned. Init rebuilds these
 * sets from two PlayerPrefsX int arrays and from the unit, equipment, material and fragment
 * enumerators of PlayerController. After that, callers mark instances used or locked through the
 * static methods. Only AddLockedCard, AddHavedCard and the two Save methods write back to
 * PlayerPrefs. CardCamparer sorts card-icon GameObjects for display, and GetUpgradeMatCards builds
 * such icons for the materials that can upgrade a unit, an equipment or a treasure.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

#region card container


// 很多时候我们需要记录卡牌是否被使用，是否被锁定，是否已经拥有
// 这部分代码就是为了记录这些卡牌状态
public class CardsInfo
{
    public enum ShowType : int
    {
        UNIT = 0,
        EQUIP = 1,
        MATERIAL = 2,
        PROP = 3,
        TREASURE = 4,
    }

    /// <summary>
    /// PlayerPrefs keys for the saved locked set and the saved owned set; ClearLocalCardData
    /// deletes both.
    /// </summary>
    private const string LockedName = "locked", HavedName = "havedCard";

    /// <summary>
    /// Parent transform for the player's card objects. Init creates it under the UI center and
    /// offsets it 1000 units along local x.
    /// </summary>
    public static Transform node;

    /// <summary>
    /// Time ids of card instances marked as in use. Init fills it from units and equipment with
    /// status 1, and UseCard and UnloadEquipCard change it afterwards. It is never saved to
    /// PlayerPrefs.
    /// </summary>
    public static HashSet<int> usedCardIds = new HashSet<int>();
    /// <summary>
    /// Time ids of locked card instances. Unlike the used set, it is restored from and saved to
    /// PlayerPrefs under LockedName.
    /// </summary>
    public static HashSet<int> lockedCardIds = new HashSet<int>();

    /// <summary>
    /// Base ids, not time ids, of every card the player has had. HavedCard exposes it, and it is
    /// persisted under HavedName.
    /// </summary>
    private static HashSet<int> havedCard =
        new HashSet<int>();

    /// <summary>
    /// Unit instance ids whose status is 2, collected only in Init.
    /// </summary>
    public static HashSet<int> trainingCardsTimeIds
        = new HashSet<int>();

    // 是否有新的图鉴解锁
    public static bool haveNewComposeFormula = false;

    #region piece upgrade card
    /// <summary>
    /// Orders card icons: a negative result puts go1 first. Both objects must carry a CardIcon, and
    /// its time id must resolve to a card in PlayerController. Within a shared kind, the category
    /// field sorts ascending, while base id, star level and level sort descending. Icons of
    /// different kinds fall through to the last branch and are ordered by base id alone.
    /// </summary>
    public class CardCamparer : IComparer<GameObject>
    {
        public int Compare(GameObject go1, GameObject go2)
        {
            int rtn = 0;
            // Nulls sort ahead of any real object, and two nulls compare equal.
            if (go1 == null && go2 == null)
                return 0;
            else if (go1 != null && go2 == null)
                return 1;
            else if (go1 == null && go2 != null)
                return -1;
            int id1 = go1.GetComponent<CardIcon>().timeId;
            int id2 = go2.GetComponent<CardIcon>().timeId;
            int bid1 = go1.GetComponent<CardIcon>().BaseId;
            int bid2 = go2.GetComponent<CardIcon>().BaseId;
            // Both are units. CardType ascends first, then the higher star level, higher base id
            // and higher level win. Example: same CardType with stars 5 and 3 makes the 5-star
            // card return -1, so it comes first.
            if (IDUtil.GetCardType(bid1) == CardType.UNIT &&
                IDUtil.GetCardType(bid2) == CardType.UNIT)
            {

                var unit1 = PlayerController.Instance.GetUnitCard(id1);
                var unit2 = PlayerController.Instance.GetUnitCard(id2);
                if (unit1.CardType > unit2.CardType)
                {
                    rtn = 1;
                }
                else if (unit1.CardType < unit2.CardType)
                {
                    rtn = -1;
                }
                else if (unit1.StarLevel > unit2.StarLevel)
                {
                    rtn = -1;
                }
                else if (unit1.StarLevel < unit2.StarLevel)
                {
                    rtn = 1;
                }
                else if (unit1.BaseCardId > unit2.BaseCardId)
                {
                    rtn = -1;
                }
                else if (unit1.BaseCardId < unit2.BaseCardId)
                {
                    rtn = 1;
                }
                else if (unit1.Level > unit2.Level)
                {
                    rtn = -1;
                }
                else if (unit1.Level < unit2.Level)
                {
                    rtn = 1;
                }
                else
                {
                    rtn = 0;
                }
            }
            else if (IDUtil.GetCardType(bid1) == CardType.EQUIP &&
            IDUtil.GetCardType(bid2) == CardType.EQUIP)
            {
                var equip1 = PlayerController.Instance.GetEquipCard(id1);
                var equip2 = PlayerController.Instance.GetEquipCard(id2);
                var t1 = (int)equip1.Type;
                var t2 = (int)equip2.Type;
                if (t1 > t2)
                {
                    rtn = 1;
                }
                else if (t1 < t2)
                {
                    rtn = -1;
                }
                else if (equip1.Type == EquipType.Weapon
                         && equip2.Type == EquipType.Weapon)
                {
                    // Only when both are weapons does RequireType decide ahead of base id, with
                    // smaller values first.
                    if (equip1.RequireType > equip2.RequireType)
                    {
                        rtn = 1;
                    }
                    else if (equip1.RequireType < equip2.RequireType)
                    {
                        rtn = -1;
                    }

                    else if (bid1 > bid2)
                    {
                        rtn = -1;
                    }
                    else if (bid1 < bid2)
                    {
                        rtn = 1;
                    }
                    else if (equip1.Level > equip2.Level)
                    {
                        rtn = -1;
                    }
                    else if (equip1.Level < equip2.Level)
                    {
                        rtn = 1;
                    }
                    else
                    {
                        rtn = 0;
                    }
                }
                else
                {
                    // Non-weapon equipment of the same Type skips RequireType and goes straight to
                    // base id, then level, both descending.
                    if (bid1 > bid2)
                    {
                        rtn = -1;
                    }
                    else if (bid1 < bid2)
                    {
                        rtn = 1;
                    }
                    else if (equip1.Level > equip2.Level)
                    {
                        rtn = -1;
                    }
                    else if (equip1.Level < equip2.Level)
                    {
                        rtn = 1;
                    }
                    else
                    {
                        rtn = 0;
                    }
                }
            }
            else if (IDUtil.GetCardType(bid1) == CardType.TREASURE &&
                IDUtil.GetCardType(bid2) == CardType.TREASURE)
            {
                // Treasures group by TresType ascending, then higher base id, then higher level.
                var treas1 = PlayerController.Instance.GetTreasureCard(id1);
                var treas2 = PlayerController.Instance.GetTreasureCard(id2);
                var t1 = (int)treas1.TresType;
                var t2 = (int)treas2.TresType;
                if (t1 > t2)
                {
                    rtn = 1;
                }
                else if (t1 < t2)
                {
                    rtn = -1;
                }
                else if (bid1 > bid2)
                {
                    rtn = -1;
                }
                else if (bid1 < bid2)
                {
                    rtn = 1;
                }
                else if (treas1.Level > treas2.Level)
                {
                    rtn = -1;
                }
                else if (treas1.Level < treas2.Level)
                {
                    rtn = 1;
                }
                else
                {
                    rtn = 0;
                }
            }
            else
            {
                // Covers mixed kinds and kinds with no rule of their own, such as materials.
                // Example: base ids 300 and 200 give -1, so 300 comes first.
                if (bid1 > bid2)
                {
                    rtn = -1;
                }
                else if (bid1 < bid2)
                {
                    rtn = 1;
                }
                else
                {
                    rtn = 0;
                }
            }
            return rtn;
        }
    }

    /// <summary>
    /// Walks every material the player owns and looks up its database row. It keeps those whose row
    /// type matches the requested target: 1 for units, 2 for equipment, 5 for treasures. For each
    /// match it takes a CardIcon object from the prototype manager and initialises it with the
    /// card. The list follows the enumerator's order and is not sorted here.
    /// </summary>
    public static List<GameObject> GetUpgradeMatCards(MatTypeToUpgrade type)
    {
        List<GameObject> listcard = new List<GameObject>();        

        var iter_mat = PlayerController.Instance.MaterialEnumerator;
        while (iter_mat.MoveNext())
        {
            var card = iter_mat.Current.Value;
            DB_BaseMaterial dbMat;
            DBManager.Instance().FindBaseMaterialData(card.BaseCardId, out dbMat);
            // A material with no database row is logged and skipped rather than stopping the whole
            // scan.
            if (dbMat == null)
            {
                Debug.LogError("error");
                continue;
            }
            switch (type)
            {
                case MatTypeToUpgrade.ForUnit:
                    if (dbMat.type == 1) //升级卡牌
                    {
                        GameObject go = UIPrototypeManager.Instance().GetGameObject(
                            E_PrototypeType.CardIcon);
                        CardIcon com = go.GetComponent<CardIcon>();
                        com.Init(card);
                        listcard.Add(go);
                    }
                    break;
                case MatTypeToUpgrade.ForEquip:
                    if (dbMat.type == 2) //提升装备卡
                    {
                        GameObject go = UIPrototypeManager.Instance().GetGameObject(
                            E_PrototypeType.CardIcon);
                        CardIcon com = go.GetComponent<CardIcon>();
                        com.Init(card);
                        listcard.Add(go);
                    }
                    break;
                case MatTypeToUpgrade.ForTreasure:
                    if (dbMat.type == 5)
                    {
                        GameObject go = UIPrototypeManager.Instance().GetGameObject(
                            E_PrototypeType.CardIcon);
                        CardIcon com = go.GetComponent<CardIcon>();
                        com.Init(card);
                        listcard.Add(go);
                    }
                    break;
            }
        }
        return listcard;
    }
    #endregion

    /// <summary>
    /// Drops only the used mark for this instance. The base id does not take part.
    /// </summary>
    public static void UnloadEquipCard(int timeId, int baseId)
    {
        usedCardIds.Remove(timeId);
    }

    /// <summary>
    /// true marks the instance used and false clears it. A repeated add or a missing remove is a
    /// no-op on the HashSet. Nothing is saved.
    /// </summary>
    public static void UseCard(bool value, int timeId, int baseId)
    {
        if (value)
        {
            usedCardIds.Add(timeId);
        }
        else
        {
            usedCardIds.Remove(timeId);
        }
    }

    /// <summary>
    /// Same add-or-remove toggle as UseCard, on the locked set.
    /// </summary>
    public static void LockCard(bool value, int timeId, int baseId)
    {
        if (value)
        {
            lockedCardIds.Add(timeId);
        }
        else
        {
            lockedCardIds.Remove(timeId);
        }
    }

    /// <summary>
    /// Only adding saves the lock set; RemoveLockedCard and LockCard change memory only and need a
    /// later SaveLockedCard (UIInfo.OnExit makes it when the game quits).
    /// </summary>
    public static void AddLockedCard(int timeId)
    {
        lockedCardIds.Add(timeId);
        SaveLockedCard();
    }

    public static void RemoveLockedCard(int timeId)
    {
        lockedCardIds.Remove(timeId);
    }

    /// <summary>
    /// Copies the set into an array in HashSet enumeration order, which is unspecified, and stores
    /// it under LockedName. An empty set stores an empty array.
    /// </summary>
    public static void SaveLockedCard()
    {
        int[] ca = new int[lockedCardIds.Count];
        int i = 0;
        foreach (var v in lockedCardIds)
        {
            ca[i++] = v;
        }
        PlayerPrefsX.SetIntArray(LockedName, ca);
    }

    // clear static data relate to userid
    public static void ClearLocalCardData()
    {
        // Resets the guide phase and removes both saved keys. The in-memory sets are left as they
        // are.
        UIInfo.SetGuidePhase(GuideRouter.KeyStep.None, 0);

        PlayerPrefs.DeleteKey(LockedName);
        PlayerPrefs.DeleteKey(HavedName);
    }

    // 已经保存到 变量 和 本地 中
    public static HashSet<int> HavedCard
    {
        // Returns the live set itself, so a caller that changes it changes the owned record
        // directly.
        get
        {
            return havedCard;
        }
    }

    //增加一张已经获得的卡
    public static void AddHavedCard(int baseId)
    {
        // Only a base id seen for the first time can raise haveNewComposeFormula. It is raised
        // when the id is a compose target, or else when it appears among the core material ids.
        // The flag is only ever set to true here.
        if (!havedCard.Contains(baseId))
        {
            havedCard.Add(baseId);

            // 图鉴定制解锁条件：
            // 获得任何 核心卡牌子集中 的卡牌，或者是某个卡牌的目标
            if (DBManager.Instance().ComposeTargetIds.Contains(baseId))
            {
                haveNewComposeFormula = true;
            }
            else
            {
                foreach (var id in DBManager.Instance().ComposeCoreMatIds)
                {
                    if (id == baseId)
                    {
                        haveNewComposeFormula = true;
                    }
                }
            }
        }

        // Saves on every call, even when the id was already owned.
        SaveHavedCard();
    }

    /// <summary>
    /// Writes the owned base ids under HavedName, in the same way SaveLockedCard writes the locked
    /// set.
    /// </summary>
    public static void SaveHavedCard()
    {
        int[] ca = new int[havedCard.Count];
        int i = 0;
        foreach (var v in havedCard)
        {
            ca[i++] = v;
        }
        PlayerPrefsX.SetIntArray(HavedName, ca);
    }

    /// <summary>
    /// Merges the saved sets into memory first, then adds state derived from live inventory.
    /// Because all are HashSets, calling it again adds no duplicates but also never removes
    /// anything.
    /// </summary>
    public static void Init()
    {
        int[] ca = PlayerPrefsX.GetIntArray(LockedName);
        foreach (int v in ca)
        {
            lockedCardIds.Add(v);
        }
        int[] ha = PlayerPrefsX.GetIntArray(HavedName);
        foreach (int v in ha)
        {
            havedCard.Add(v);
        }
        // 非常奇妙的问题，如果 self.position不ok，遍历结束后会报 null 
        node = new GameObject("player cards").transform;
        node.parent = UIInfo.Instance().center;
        node.localPosition = new Vector3(1000, 0, 0);
        var iter_unit = PlayerController.Instance.UnitEnumerator;
        while (iter_unit.MoveNext())
        {
            var card = iter_unit.Current.Value;
            // For units, status 2 marks training and status 1 marks used. Any other status leaves
            // the unit in neither set, though its base id is still counted as owned.
            if (card.status == 2)
            {
                trainingCardsTimeIds.Add(card.UnitId);
            }
            else if(card.status == 1)
            {
                usedCardIds.Add(card.UnitId);
            }

            havedCard.Add(card.BaseCardId);
        }

        var iter_equip = PlayerController.Instance.EquipEnumerator;
        while (iter_equip.MoveNext())
        {
            var card = iter_equip.Current.Value;
            // Equipment has no training state, so only status 1 is recorded as used.
            if (card.status == 1)
            {
                usedCardIds.Add(card.EquipId);
            }
            havedCard.Add(card.BaseEqId);
        }
        var iter_mat = PlayerController.Instance.MaterialEnumerator;
        while (iter_mat.MoveNext())
        {
            var card = iter_mat.Current.Value;            
            havedCard.Add(card.BaseCardId);
        }

        var iter_fragment = PlayerController.Instance.FragmentEnumerator;
        while (iter_fragment.MoveNext())
        {
            // Fragments are keyed by the id recorded as owned, so the dictionary key itself is
            // added to the owned set.
            var id = iter_fragment.Current.Key;
            havedCard.Add(id);
        }
    }
}
#endregion
