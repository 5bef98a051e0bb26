/*
 * A card thumbnail component that draws one unit, equip, material or treasure card and tracks its
 * display flags. Each Init overload copies a model's fields into property setters (BaseId,
 * StarLevel, Level, PromotionLevel, State), and every setter updates its sprite or label at once,
 * hiding elements by scaling them to UIInfo.closeToZero. State is a bit mask of the CIS_* flags.
 * Locked, Training, Used and Selected each flip one bit through the State setter, which redraws
 * the level label, the status badge and the selection mark. The static selectedCom and
 * selectedCardId pair hold one icon that carries the selection effect, shared by all instances.
 */
using UnityEngine;

public class CardIcon : MonoBehaviour
{
    /// <summary>
    /// Bit flags combined with | into mState. CIS_NORMAL marks non-material cards and
    /// CIS_NORMAL_MAT marks material cards; the State setter uses these two to decide whether the
    /// level label is shown.
    /// </summary>
    public const int CIS_NORMAL = 0x01;
    public const int CIS_NORMAL_MAT = 0x02;
    public const int CIS_USED = 0x04;
    public const int CIS_SELECTED = 0x08;
    public const int CIS_LOCKED = 0x10;//卡牌制作中选中的卡牌，进化中选中的卡牌，转职中选中的卡牌
    public const int CIS_TRAINING = 0x20;//试炼任务中

    /// <summary>
    /// 表示选中的CardIcon对象，用于给其添加和去除选中特效
    /// </summary>
    public static CardIcon selectedCom;
    /// <summary>
    /// timeId of the icon held in selectedCom, or -1 when no icon holds the selection effect.
    /// </summary>
    public static int selectedCardId;

    /// <summary>
    /// 卡牌的选择特效
    /// </summary>
    public UISprite selectEffectSprite;

    /// <summary>
    /// 是否显示卡牌的选择特效
    /// </summary>
    private bool mSelected = false;

    /// <summary>
    /// 卡牌的等级， 该label和其BG同时显示
    /// </summary>
    public UILabel levelLabel;

    /// <summary>
    /// 卡牌等级label的背景
    /// </summary>
    public UISprite levLabelBg;

    /// <summary>
    /// 卡牌图像
    /// </summary>
    public UISprite iconSprite;

    /// <summary>
    /// 卡牌品级 边框
    /// </summary>
    public UISprite borderSprite;

    /// <summary>
    /// 卡牌是否为卡组正在使用中的标志
    /// </summary>
    public UISprite usedOrLockSprite;

    /// <summary>
    /// 卡牌是否处于已被选择状态
    /// </summary>
    public Transform selectedMarkTf;

    /// <summary>
    /// 角色卡的职业类型
    /// </summary>
    public UISprite typeSprite;

    /// <summary>
    /// 卡牌强化等级
    /// </summary>
    public UILabel enchanceLabel;

    /// <summary>
    /// 卡牌等级/出售卡牌价格模式下是否显示卡牌出售的价格
    /// </summary>
    private bool mShowPrice = false;

    /// <summary>
    /// Bit mask of CIS_* flags. Only the State setter writes it, so every change also redraws the
    /// label, badge and mark.
    /// </summary>
    private int mState;
    /// <summary>
    /// The card's base id. Its card category comes from IDUtil.GetCardType, and TreasureType reads
    /// one decimal digit of it.
    /// </summary>
    private int mBaseId;
    public CardType cardType;
    /// <summary>
    /// Per-card instance id (UnitId, EquipId, MatId or TreasureId). It is the key used in the
    /// CardsInfo id sets and in PlayerController lookups.
    /// </summary>
    public int timeId = 0;
    public UISprite starLevelSprite;

    private int mStarLevel;
    private int mLevel;
    private int mPromotionLevel;
    public Transform composeNumTf;

    /// <summary>
    /// The setter switches the effect sprite directly, so this brings a reactivated icon's sprite
    /// back in line with mSelected.
    /// </summary>
    void OnEnable()
    {
        if (selectEffectSprite != null)
        {
            selectEffectSprite.enabled = showSelectEffect;
        }
    }

    /// <summary>
    /// Sets the id to -1 before turning off the holder. The final null assignment covers a holder
    /// with no effect sprite, whose setter leaves selectedCom untouched.
    /// </summary>
    public static void ClearCardSelectEffect()
    {
        selectedCardId = -1;
        if (selectedCom != null)
        {
            selectedCom.showSelectEffect = false;
        }
        selectedCom = null;
    }

    /// <summary>
    /// 是否显示卡牌的选择特效
    /// </summary>
    public bool showSelectEffect
    {
        get
        {
            return mSelected;
        }
        // mSelected is stored even when selectEffectSprite is null, but in that case the shared
        // selection is not changed.
        set
        {
            mSelected = value;
            if (selectEffectSprite != null)
            {
                if (value)
                {
                    // Turning off the previous holder goes through its own setter, which finds
                    // itself in selectedCom and resets it. This icon then takes over. For example,
                    // selecting icon B while A holds it leaves only B lit, and selectedCardId
                    // becomes B's timeId.
                    if (selectedCom != null && selectedCom != this)
                    {
                        selectedCom.showSelectEffect = false;
                    }
                    selectedCom = this;
                    selectedCardId = timeId;
                    selectEffectSprite.enabled = true;
                } else
                {
                    // Turning off the current holder clears the global selection; other icons
                    // leave it untouched.
                    if (selectedCom == this)
                    {
                        selectedCom = null;
                        selectedCardId = -1;
                    }
                    selectEffectSprite.enabled = false;
                }
            }
        }
    }

    /// <summary>
    /// 卡牌的强化等级
    /// </summary>
    public int enchanceLevel
    {
        // Write-only. A value of 0 hides the label; any other value shows it, so 3 becomes "+3" at
        // a 30x30 scale.
        set
        {
            if (enchanceLabel != null)
            {
                if (value != 0)
                {
                    enchanceLabel.transform.localScale = new Vector3(30f, 30f, 1.0f);
                    enchanceLabel.text = string.Format("+{0}", value);
                }
                else
                {
                    enchanceLabel.transform.localScale = UIInfo.closeToZero;
                }
            }
        }
    }

    /// <summary>
    /// Resets the icon to an empty placeholder. BaseId 0 still runs through its setter. State is
    /// not assigned, so flags from earlier use stay in mState.
    /// </summary>
    public void InitAsNull()
    {
        name = "card.null";
        BaseId = 0;
        timeId = 0;
        StarLevel = 0;
        Level = 0;
        PromotionLevel = 0;
    }

    /// <summary>
    /// 初始化角色卡
    /// </summary>
    /// <param name="data"></param>
    public void Init(UnitModel data)
    {
        // Unit cards read their enchant level; the other Init overloads set it to 0.
        enchanceLevel = data.EnchantLevel;
        name = "card.unit";
        BaseId = data.BaseCardId;
        timeId = data.UnitId;
        StarLevel = data.StarLevel;
        Level = data.Level;
        PromotionLevel = data.PromotionLev;
        // Assigning State replaces the whole mask, which drops flags left from any earlier card.
        // Because CIS_NORMAL makes the State setter show the level label without checking the
        // level, this also overrides the hiding that Level = 0 performed above. Locked and
        // Training are then added back from the CardsInfo id sets.
        State = CIS_NORMAL;

        if (CardsInfo.lockedCardIds.Contains(timeId))
        {
            Locked = true;
        }
        if (CardsInfo.trainingCardsTimeIds.Contains(timeId))
        {
            Training = true;
        }
    }

    /// <summary>
    /// 初始化装备卡
    /// </summary>
    /// <param name="data"></param>
    public void Init(EquipCard data)
    {
        enchanceLevel = 0;
        // Every listed branch assigns the same name. A weapon whose RequireType is outside 0–3, or
        // an unlisted type, keeps its previous name.
        switch (data.Type)
        {
            case EquipType.Weapon:
                switch (data.RequireType)
                {
                    case 0:
                        name = "card.equip";
                        break;
                    case 1:
                        name = "card.equip";
                        break;
                    case 2:
                        name = "card.equip";
                        break;
                    case 3:
                        name = "card.equip";
                        break;
                }
                break;
            case EquipType.Armor:
                name = "card.equip";
                break;
            case EquipType.Medal:
                name = "card.equip";
                break;
        }

        BaseId = data.BaseEqId;
        timeId = data.EquipId;
        StarLevel = data.StarLevel;
        Level = data.Level;
        PromotionLevel = data.PromotionLev;
        State = CIS_NORMAL;

        if (CardsInfo.lockedCardIds.Contains(timeId))
        {
            Locked = true;
        }

        // Unlike units, equips also check usedCardIds here, so the used badge is restored.
        if (CardsInfo.usedCardIds.Contains(timeId))
        {
            Used = true;
        }
        if (CardsInfo.trainingCardsTimeIds.Contains(timeId))
        {
            Training = true;
        }
    }

    /// <summary>
    /// 初始化素材卡
    /// </summary>
    /// <param name="data"></param>
    public void Init(MaterialCard data)
    {
        enchanceLevel = 0;
        name = "card.material";
        BaseId = data.BaseCardId;
        timeId = data.MatId;
        StarLevel = data.StarLevel;
        // The material-only mask makes the State setter hide the level label unless ShowPrice is
        // on. Level and PromotionLevel are not assigned and keep their earlier values.
        State = CIS_NORMAL_MAT;
        if (CardsInfo.lockedCardIds.Contains(timeId))
        {
            Locked = true;
        }
    }

    public void Init(TreasureCard data)
    {
        enchanceLevel = 0;
        switch (data.TresType)
        {
            case global::TreasureType.Flag:
                name = "card.treasure";
                break;
            case global::TreasureType.Mask:
                name = "card.treasure";
                break;
            case global::TreasureType.Talisman:
                name = "card.treasure";
                break;
            case global::TreasureType.Ring:
                name = "card.treasure";
                break;
            case global::TreasureType.Potion:
                name = "card.treasure";
                break;
            case global::TreasureType.Orb:
                name = "card.treasure";
                break;
        }
        BaseId = data.BaseId;
        timeId = data.TreasureId;
        PromotionLevel = data.PromotionLev;
        Level = data.Level;
        StarLevel = data.StarLevel;
        State = CIS_NORMAL;
        if (CardsInfo.lockedCardIds.Contains(timeId))
        {
            Locked = true;
        }
        // An equipped treasure is flagged as used. The Used setter already adds its timeId, which
        // equals TreasureId, to CardsInfo.usedCardIds.
        if (data.Equiped)
        {
            Used = true;
            CardsInfo.usedCardIds.Add(data.TreasureId);
        }
    }

    /// <summary>
    /// Looks up the live model by timeId in the PlayerController collection that matches the
    /// category derived from BaseId. It returns 0 when the card is not found, and for an unknown
    /// category it logs an error and returns 0.
    /// </summary>
    public int Price
    {
        get
        {
            switch (IDUtil.GetCardType(BaseId))
            {
                case CardType.UNIT:
                    UnitModel unitModel = PlayerController.Instance.GetUnitCard(timeId);
                    if (unitModel != null)
                    {
                        return unitModel.getPrice();
                    }
                    return 0;
                case CardType.EQUIP:
                    EquipCard equipCard = PlayerController.Instance.GetEquipCard(timeId);
                    if (equipCard != null)
                    {
                        return equipCard.getPrice();
                    }
                    return 0;
                case CardType.MATERIAL:
                    MaterialCard matCard = PlayerController.Instance.GetMaterialCard(timeId);
                    if (matCard != null)
                    {
                        return matCard.getPrice();
                    }
                    return 0;
                case CardType.TREASURE:
                    TreasureCard treasureCard = PlayerController.Instance.GetTreasureCard(timeId);
                    if (treasureCard != null)
                    {
                        return treasureCard.getPrice();
                    }
                    return 0;
                default:
                    Debug.LogError("error");
                    return 0;
            }
        }
    }

    /// <summary>
    /// 是否显示价格
    /// </summary>
    public bool ShowPrice
    {
        get
        {
            return mShowPrice;
        }
        // Price is read once at assignment; the label is not refreshed if the price changes later.
        // Turning the price off re-runs the Level setter, which restores "Lv.N", or hides the
        // label when the level is 0.
        set
        {
            mShowPrice = value;
            if (value)
            {
                levelLabel.transform.localScale = new Vector3(30f, 30f, 1.0f);
                levelLabel.text = "<gold>" + UIUtil.ConvertNum(Price);
                if (levLabelBg != null)
                {
                    levLabelBg.transform.localScale = new Vector3(106f, 32f, 1.0f);
                }
            }
            else
            {
                Level = Level;
            }
        }
    }

    public int State
    {
        get
        {
            return mState;
        }
        set
        {
            mState = value;

            // With CIS_NORMAL but not CIS_NORMAL_MAT, the label and background are shown. With
            // CIS_NORMAL_MAT only, they are hidden unless a price is displayed. With both bits or
            // neither bit set, the label is left as it was.
            if ((mState & CIS_NORMAL) > 0 && ((mState & CIS_NORMAL_MAT) == 0))
            {//表示对于material，不显示级别/价格
                if (levelLabel != null)
                {//这里认为级别一定不为0
                    levelLabel.transform.localScale = new Vector3(30f, 30f, 1.0f);
                    if (levLabelBg != null)
                    {
                        levLabelBg.transform.localScale = new Vector3(106f, 32f, 1.0f);
                    }
                }
            }
            else if ((mState & CIS_NORMAL) == 0 && ((mState & CIS_NORMAL_MAT) > 0))
            {
                if (!ShowPrice)
                {
                    if (levelLabel != null)
                    {
                        levelLabel.transform.localScale = UIInfo.closeToZero;
                        if (levLabelBg != null)
                        {
                            levLabelBg.transform.localScale = UIInfo.closeToZero;
                        }
                    }
                }
            }

            // The badge follows precedence USED, then LOCKED, then TRAINING. For example, mask
            // 0x15 (NORMAL|USED|LOCKED) shows "font_used". Only the case with none of these bits
            // changes the badge's scale.
            if (usedOrLockSprite != null)
            {
                if ((mState & CIS_USED) > 0)
                {
                    usedOrLockSprite.spriteName = "font_used";
                    usedOrLockSprite.color = new Color32(0xe1, 0x34, 0x05, 0xff);
                    usedOrLockSprite.MakePixelPerfect();
                }
                else if ((mState & CIS_LOCKED) > 0)
                {
                    usedOrLockSprite.spriteName = "font_locked";
                    usedOrLockSprite.color = new Color32(0x23, 0xcb, 0xfa, 0xff);
                    usedOrLockSprite.MakePixelPerfect();
                }
                else if ((mState & CIS_TRAINING) > 0)
                {
                    usedOrLockSprite.spriteName = "font_training";
                    usedOrLockSprite.color = new Color32(0xff, 0xff, 0xff, 0xff);
                    usedOrLockSprite.MakePixelPerfect();
                }
                else
                {
                    usedOrLockSprite.transform.localScale = UIInfo.closeToZero;
                }
            }


            // The mark follows only the CIS_SELECTED bit, shown at unit scale or hidden.
            if (selectedMarkTf != null)
            {
                if ((mState & CIS_SELECTED) > 0)
                {
                    selectedMarkTf.localScale = Vector3.one;
                }
                else
                {
                    selectedMarkTf.localScale = UIInfo.closeToZero;
                }
            }
        }
    }

    /// <summary>
    /// Removes every UIEventListener on the object so clicks stop reaching any callback. Enable
    /// attaches a new one through UIEventListener.Get.
    /// </summary>
    public void Disable()
    {
        UIEventListener[] eventListeners = gameObject.GetComponents<UIEventListener>();
        foreach (UIEventListener child in eventListeners)
        {
            Destroy(child);
        }
    }

    /// <summary>
    /// Redraws the icon for mBaseId and assigns the click handler with =, which replaces any
    /// handler set before.
    /// </summary>
    public void Enable(UIEventListener.VoidDelegate callback)
    {
        UIAtlasManager.Instance().SetIconSprite(iconSprite, mBaseId);
        iconSprite.MakePixelPerfect();
        UIEventListener.Get(gameObject).onClick = callback;
    }

    public bool Locked
    {
        get
        {
            return (mState & CIS_LOCKED) > 0;
        }
        set
        {
            if (value)
            {
                State = (mState | CardIcon.CIS_LOCKED);
            }
            else
            {
                State = (mState & ~CardIcon.CIS_LOCKED);
            }
        }
    }

    public bool Training
    {
        get
        {
            return (mState & CIS_TRAINING) > 0;
        }
        set
        {
            if (value)
            {
                State = (mState | CardIcon.CIS_TRAINING);
            }
            else
            {
                State = (mState & ~CardIcon.CIS_TRAINING);
            }
        }
    }

    /// <summary>
    /// The getter has a side effect: it re-syncs the CIS_USED bit from CardsInfo.usedCardIds. It
    /// goes through State, and so redraws, only when the bit disagrees with the set. The setter
    /// updates both the bit and the shared set.
    /// </summary>
    public bool Used
    {
        get
        {
            if (CardsInfo.usedCardIds.Contains(timeId))
            {
                if ((mState & CIS_USED) == 0)
                {
                    State = (mState | CardIcon.CIS_USED);
                }
                return true;
            }
            else
            {
                if ((mState & CIS_USED) > 0)
                {
                    State = (mState & ~CardIcon.CIS_USED);
                }
                return false;
            }
        }
        set
        {
            if (value)
            {
                State = (mState | CardIcon.CIS_USED);
                CardsInfo.usedCardIds.Add(timeId);
            }
            else
            {
                State = (mState & ~CardIcon.CIS_USED);
                CardsInfo.usedCardIds.Remove(timeId);
            }
        }
    }

    /// <summary>
    /// Write-only. Values 0–3 choose a class icon; any other value keeps the previous sprite name.
    /// Callers must make sure typeSprite is not null, which the BaseId setter checks.
    /// </summary>
    public int CharType
    {
        set
        {
            switch (value)
            {
                case 0:
                    typeSprite.spriteName = "icon_sword";
                    break;
                case 1:
                    typeSprite.spriteName = "icon_bow";
                    break;
                case 2:
                    typeSprite.spriteName = "icon_staff";
                    break;
                case 3:
                    typeSprite.spriteName = "icon_book";
                    break;
            }
            typeSprite.MakePixelPerfect();
        }
    }

    public int BaseId
    {
        get
        {
            return mBaseId;
        }
        // Sets cardType and the icon image first. For unit cards it then reads char_type from the
        // DB_BaseUnit row for this id to choose the class icon; every other category hides the
        // type sprite.
        set
        {
            mBaseId = value;
            cardType = IDUtil.GetCardType(mBaseId);
            UIAtlasManager.Instance().SetIconSprite(iconSprite, mBaseId);
            iconSprite.MakePixelPerfect();
            if (typeSprite != null)
            {
                if (cardType == CardType.UNIT)
                {
                    DB_BaseUnit bu;
                    DBManager.Instance().FindBaseUnitData(mBaseId, out bu);
                    CharType = bu.char_type;
                }
                else
                {
                    typeSprite.transform.localScale = UIInfo.closeToZero;
                }
            }
        }
    }

    public int StarLevel
    {
        get
        {
            return mStarLevel;
        }
        // Levels 1–7 show sprite "star_N" at 37x37, so 4 shows "star_4". A value of 0 or anything
        // else hides the stars.
        set
        {
            mStarLevel = value;
            if (starLevelSprite != null)
            {
                switch (mStarLevel)
                {
                    case 1:
                    case 2:
                    case 3:
                    case 4:
                    case 5:
                    case 6:
                    case 7:
                        starLevelSprite.spriteName = string.Format("star_{0}", mStarLevel);
                        starLevelSprite.transform.localScale = new Vector3(37f, 37f, 1.0f);
                        break;
                    default:
                        starLevelSprite.transform.localScale = UIInfo.closeToZero;
                        break;
                }

            }
        }
    }

    public int Level
    {
        get
        {
            return mLevel;
        }
        // Level 0 hides the label and its background; any other value shows it, so 12 shows
        // "Lv.12". The State and ShowPrice setters may later change the label's scale or text.
        set
        {
            mLevel = value;
            if (levelLabel != null)
            {
                if (mLevel == 0)
                {
                    levelLabel.transform.localScale = UIInfo.closeToZero;
                    if (levLabelBg != null)
                    {
                        levLabelBg.transform.localScale = UIInfo.closeToZero;
                    }
                }
                else
                {
                    levelLabel.transform.localScale = new Vector3(30f, 30f, 1.0f);
                    levelLabel.text = "Lv." + mLevel.ToString();
                    if (levLabelBg != null)
                    {
                        levLabelBg.transform.localScale = new Vector3(106f, 32f, 1.0f);
                    }
                }
            }
        }
    }

    public int PromotionLevel
    {
        get
        {
            return mPromotionLevel;
        }
        // Promotion levels 0 and 1 share the white border, and 2–5 step through green, blue,
        // purple and gold. Any other value logs an error and keeps the previous border.
        set
        {
            mPromotionLevel = value;
            if (borderSprite != null)
            {
                switch (value)
                {
                    case 0:
                    case 1:
                        borderSprite.spriteName = "border_white";
                        break;
                    case 2:
                        borderSprite.spriteName = "border_green";
                        break;
                    case 3:
                        borderSprite.spriteName = "border_blue";
                        break;
                    case 4:
                        borderSprite.spriteName = "border_purple";
                        break;
                    case 5:
                        borderSprite.spriteName = "border_gold";
                        break;
                    default:
                        Debug.LogError("error");
                        break;
                }
            }
        }
    }

    /// <summary>
    /// This bit is separate from showSelectEffect. Several icons can be Selected at once, as in a
    /// multi-card sell list, while only one holds the effect.
    /// </summary>
    public bool Selected
    {
        get
        {
            return (mState & CIS_SELECTED) > 0;
        }
        set
        {
            if (value)
            {
                State = (mState | CIS_SELECTED);
            }
            else
            {
                State = (mState & ~CIS_SELECTED);
            }
        }
    }

    public TreasureType TreasureType
    {
        get
        {
            // Reads the thousands digit of the base id. For example, 43512 / 1000 = 43, and 43 %
            // 10 = 3, which gives (TreasureType)3.
            return (TreasureType)((mBaseId / 1000) % 10);
        }
    }

    public int composeNum
    {
        // Write-only. Needs a child named "Label" under composeNumTf. Values of 0 or less hide the
        // counter.
        set
        {
            if (composeNumTf != null)
            {
                if (value > 0)
                {
                    composeNumTf.localScale = Vector3.one;
                    composeNumTf.FindChild("Label").GetComponent<UILabel>().text = value.ToString();
                }
                else
                {
                    composeNumTf.localScale = UIInfo.closeToZero;
                }
            }
        }

    }
}
