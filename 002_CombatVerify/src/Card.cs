/// <summary>
/// 卡牌类型
/// </summary>
public enum CardType
{
    /// <summary>
    /// INVALID is the highest value, one past PROPERTY, so (int)type &lt; (int)INVALID holds for
    /// every real card type.
    /// </summary>
    UNIT = 0,
    EQUIP = 1,
    MATERIAL = 2,
    TREASURE = 3,
    FRAGMENT = 4,
    PROPERTY = 5,
    INVALID = 6,
}

/// <summary>
/// 卡牌详情的显示模式
/// </summary>
public enum DetailShowMode
{
    COMBATSET = 0,
    CARDSTORE = 1,
    PROPHOME = 2,
    COMPOSE = 3,
    COMPOSE_MAT = 4,
}

/// <summary>
/// 掉落类型
/// </summary>
public enum DropType
{
    GOLD = 0,
    REPUTATION = 1,
    ENERGY = 2,
    PVP_TOKEN = 3,
    UNIT_CARD = 4,
    EQUIP_CARD = 5,
    MATERIAL_CARD = 6,
    TREASURE_CARD = 7,
    CARD_FRAGMENT = 8,
    PROPERTY_ITEM = 9,
    CRYSTAL = 10,
    /// <summary>
    /// INVALID is 11 but is not the largest value: CARD_STORE_SLOT (12) and ACTION_POINT (13)
    /// follow it, so a check such as value &lt; INVALID leaves those two out.
    /// </summary>
    INVALID = 11,
    CARD_STORE_SLOT = 12,
    ACTION_POINT = 13,
}

public enum EquipSlot
{
    Weapon = 0,
    Armor = 1,
    Medal = 3,
    /// <summary>
    /// Slot values skip 2, so SlotTotal (4) is one past Medal rather than a count of named slots;
    /// an array indexed by (int)EquipSlot.Medal needs length 4, with one unnamed entry.
    /// </summary>
    SlotTotal = 4,
}

public enum EquipType
{
    Invalid = -1,
    Weapon = 0,
    Armor = 1,
    Medal = 2,
    /// <summary>
    /// TypeTotal equals the number of real types, Weapon 0 through Medal 2, and Invalid (-1) lies
    /// outside that range; TreasureType and WeaponType follow the same pattern.
    /// </summary>
    TypeTotal = 3,
}

public enum TreasureType
{
    Invalid = -1,
    Flag = 0,
    Mask = 1,
    Talisman = 2,
    Ring = 3,
    Potion = 4,
    Orb = 5,
    TypeTotal = 6,
}

public enum WeaponType
{
    Invalid = -1,
    Sword = 0,
    Bow = 1,
    Staff = 2,
    Book = 3,
    TypeTotal = 4,
}

public enum UnitType
{
    Normal = 0,
    Chieftain = 1,
    Boss = 2,
    Origin = 3,
}

public enum MatTypeToUpgrade
{
    Invalid = 0,
    ForUnit = 1,
    ForEquip = 2,
    ForTreasure = 3,
}

public enum MaterialType
{
    ENCHANT = 0,
    SUMMON = 1,
}

public enum MailType
{
    ALL = 0,
    USER_MAIL = 1,
    USER_INVITE_MAIL = 3,
    SYSTEM_MAIL = 99,
}

public enum PriceType
{
    Crystal = 0,
    Gold = 1,
    Reputation = 2,
}

/// <summary>
/// 付费功能类型
/// </summary>
public enum PayFuncType
{
    BUY_GOLD = 0,
    EXTEND_CARD_STORE = 1,
    RESET_CARD = 2,
    BUY_ENERGY = 3,
    REVIVE = 4,
    CANCLE_CARD = 5,
    BUY_REPUTATION = 6,
    ADD_ACTIVITY = 7,
    BUY_PVP_TOKEN = 8,
    BUY_ACTION_POINT = 9,
    DRAW_CARD_AGAIN = 10,
    PAY_FOR_CUL_CD = 11,
    ADD_CARD_CUL_SLOT = 12,
}
