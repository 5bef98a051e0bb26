/// <summary>
/// Declares the shared enums for client state and presentation: the top-level game state, tutorial
/// step shapes, UI prefab kinds, effect placement and per-update results, shader modes, text
/// animation order and kind, asset bundle unload policy, and update-info field tags. GameState,
/// E_PrototypeType and UITextAnimationType end with a total member equal to the count of members
/// before it (4, 46 and 9), so it can size an array indexed by the enum.
/// </summary>
public enum GameState
{
    GS_LOGIN = 0,
    GS_MENU = 1,
    GS_COMBAT = 2,
    GS_SIMULATOR = 3,
    GS_TOTAL = 4,
}

public enum GuideStepType
{
    Text = 0,
    Rect = 1,
    Circle = 2,
    Rect_Fixed = 3,
}

/// <summary>
/// 界面预制体的类型
/// </summary>
public enum E_PrototypeType
{
    CardIcon = 0,
    CardIcon_Compose = 1,
    CardIcon_CombatSet = 2,
    CardIcon_Summary = 3,
    CardIcon_Stance = 4,
    Used = 5,
    SelectedEffect = 6,
    SelectedEffect2 = 7,
    Item_Mail1 = 8,
    Item_Mail2 = 9,
    Item_Mail3 = 10,
    Item_Section3 = 11,
    Item_Act = 12,
    Item_Friend = 13,
    Item_Activity = 14,
    Item_Attachment = 15,
    Item_EquipedUnit = 16,
    Item_FriendReward = 17,
    Item_Bind = 18,
    Item_Weibo = 19,
    Item_Skill = 20,
    FormulaIcon = 21,
    PropIcon = 22,
    MessageBox = 23,
    MessageBoxBtn = 24,
    Combat_Card = 25,
    Combat_Text = 26,
    CombatHUDText = 27,
    Combat_Digit = 28,
    Combat_HpGauge = 29,
    Combat_AdditionHint = 30,
    PortraitIcon = 31,
    HavedPortrait = 32,
    Card_Unit = 33,
    Card_Equip = 34,
    Card_Mat = 35,
    Card_Prop = 36,
    Item_Shop = 37,
    Item_PrestigeShop = 38,
    Item_MagicBox = 39,
    Item_Recommend = 40,
    Item_EllipseLayout = 41,
    Item_LinearLayout = 42,
    BubbleText = 43,
    Item_Notice = 44,
    Item_Server = 45,
    Total = 46,
}

/// <summary>
/// 特效的表现方式
/// </summary>
public enum EftBehaviour
{
    AriseHead = 0,
    AriseBody = 1,
    AriseFoot = 2,
    AriseRow = 3,
    AriseCol = 4,
    AriseAll = 5,
    MissileAvatar = 6,
    MissileRow = 7,
    MissileCol = 8,
    MissileAll = 9,
    AriseAOE = 10,
    MissileAOE = 11,
    AriseRepeat = 12,
    MissileRepeat = 13,
    Bounce = 14,
    Chain = 15,
    Beam = 16,
}

public enum EftUpdateRetCode
{
    /// <summary>
    /// Continue is 0, so a default or unset EftUpdateRetCode reads as Continue.
    /// </summary>
    Continue = 0,
    TriggerEvent = 1,
    Die = 2,
}

public enum ShaderType
{
    Normal = 0,
    AlphaFading = 1,
    Dissovle = 2,
    StoneSkin = 3,
}

public enum TextAnimMode
{
    FIRST_LAST = 0,
    LAST_FIRST = 1,
    EDGES_CENTER = 2,
    CENTER_EDGES = 3,
    RANDOM = 4,
}

public enum UITextAnimationType
{
    INCREANSE_BLOOD = 0,
    DECREASE_BLOOD = 1,
    DECREASE_SHIELD = 2,
    CRITICALHIT_CAST = 3,
    CRITICALHIT_TARGET = 4,
    MISS = 5,
    FAIL = 6,
    RESIST = 7,
    ADD_SHIELD = 8,
    Total = 9,
}

public enum UnloadPolicy
{
    NoUnload = 0,
    UnloadBunldeOnly = 1,
    UnloadBundleAndLoadedObject = 2,
    AutoUnload = 3,
}

/// <summary>
/// Member names are lower case, so ToString() gives the lower-case text, e.g. asset_url yields
/// "asset_url".
/// </summary>
public enum UpdateInfoTag
{
    package = 0,
    version = 1,
    asset_url = 2,
    force_update = 3,
    asset_list = 4,
}
