/*
 * A Unity component that fills one large card view from runtime card models, catalogue rows, drop
 * entries or property items, driving sprite and label widgets through property setters. Each Init
 * overload hides the two change labels, sets cardType and an id, then assigns stats; each setter
 * stores the value and redraws its widget. The used, locked and training setters mirror their flag
 * into shared static id sets in CardsInfo keyed by timeId, and a static pair tracks which one
 * instance is selected. Order matters: set timeId before the flags, cardType before
 * promotionLevel, and style before hp or power.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

public class BigCardControl : MonoBehaviour {
    public UISprite bgSprite;
    public UILabel nameLabel;
    public UILabel levelLabel;
    public UILabel startLevelLabel;
    public UILabel hpLabel;
    public UILabel powerLabel;
    public UISprite hpSprite;
    public UISprite powerSprite;
    public UILabel addLabel1;
    public UILabel addLabel2;
    public UISprite iconSprite;
    public UISprite borderSprite;
    public UISprite typeSprite;
    public UISprite usedOrLockedSprite;

    public CardType cardType;

    /// <summary>
    /// Shared across all instances: at most one card is selected at a time, because the selected
    /// setter deselects the previous holder. selectedCardId holds that card's timeId, or -1 when
    /// none is selected.
    /// </summary>
    public static BigCardControl selectedCom;
    public static int selectedCardId;
    public UISprite selectEffectSprite;

    /// <summary>
    /// Stored even when no effect sprite exists, so OnEnable can reapply it later.
    /// </summary>
    bool mSelected;

    public UILabel enchanceLabel;
    int mEnchanceLevel;

    /// <summary>
    /// Chooses which stat rows are visible and where they sit; Magic uses the same layout as Hp,
    /// with the hp row showing magic.
    /// </summary>
    public enum Style
    {
        Power,
        Hp,
        PowerAndHp,
        Magic,
    }

    bool mUsed;
    bool mLocked;
    bool mTraining;
    /// <summary>
    /// mBaseId is the catalogue id that picks the icon; mTimeId is the per-instance key used in the
    /// CardsInfo sets and the selection.
    /// </summary>
    int mBaseId;
    int mTimeId;
    int mHp;
    int mPower;
    int mMagic;
    int mStarLevel;

    public UILabel descLabel;
    /// <summary>
    /// Public, so writing it directly skips the truncation and label update done by description.
    /// </summary>
    public string mDestription;

    /// <summary>
    /// Shown in levelLabel, the same label that level writes, so whichever is set last wins.
    /// </summary>
    int mNum;

    int mPromotionLevel;
    int mLevel;

    public TextSwitchControl textSwitchControl;
    public TextSwitchControl EnchantLvSwitchCom;

    /// <summary>
    /// Write-only delta shown beside the hp row. Zero hides it by shrinking it to
    /// UIInfo.closeToZero and stopping its AlphaControl; otherwise it is scaled to 30, made opaque
    /// and the fade restarts. A value of -5 shows "-5" in red; 7 shows "+7" in green. The
    /// AlphaControl component must be present or GetComponent returns null.
    /// </summary>
    public int addValue1 {
        set {
            if (addLabel1 == null)
                return;

            if (value == 0) {
                addLabel1.transform.localScale = UIInfo.closeToZero;
                AlphaControl scaleControl = addLabel1.GetComponent<AlphaControl>();
                scaleControl.Stop();
            } else {
                addLabel1.transform.localScale = new Vector3(30, 30, 1);
                addLabel1.alpha = 1;
                AlphaControl scaleControl = addLabel1.GetComponent<AlphaControl>();
                scaleControl.Stop();
                scaleControl.Play();
                if (value < 0) {
                    addLabel1.text = value.ToString();
                    addLabel1.color = Color.red;
                } else {
                    addLabel1.text = string.Format("+{0}", value);
                    addLabel1.color = Color.green;
                }
            }
        }
    }

    /// <summary>
    /// Same as addValue1 but for the power row; unlike addValue1 it does not reset alpha to 1
    /// before replaying the fade.
    /// </summary>
    public int addValue2 {
        set {
            if (addLabel2 == null)
                return;

            if (value == 0) {
                addLabel2.transform.localScale = UIInfo.closeToZero;
                AlphaControl scaleControl = addLabel2.GetComponent<AlphaControl>();
                scaleControl.Stop();
            } else {
                addLabel2.transform.localScale = new Vector3(30, 30, 1);
                AlphaControl scaleControl = addLabel2.GetComponent<AlphaControl>();
                scaleControl.Stop();
                scaleControl.Play();
                if (value < 0) {
                    addLabel2.text = value.ToString();
                    addLabel2.color = Color.red;
                } else {
                    addLabel2.text = string.Format("+{0}", value);
                    addLabel2.color = Color.green;
                }
            }
        }
    }

    /// <summary>
    /// Re-syncs the effect sprite's visibility with the stored flag when the object is re-enabled;
    /// only enabled is set, not the scale.
    /// </summary>
    void OnEnable() {
        if (selectEffectSprite != null) {
            selectEffectSprite.enabled = selected;
        }
    }

    /// <summary>
    /// Clears the static id first, then deselects the holder; that setter clears the statics again
    /// since the holder is this instance, and the final null covers a holder with no effect sprite.
    /// </summary>
    public static void ClearCardSelectEffect() {
        selectedCardId = -1;
        if (selectedCom != null)
            selectedCom.selected = false;
        selectedCom = null;
    }

    /// <summary>
    /// Static tracking only changes when selectEffectSprite is assigned; without it only mSelected
    /// is stored. Selecting this card recursively deselects the previous holder, which resets the
    /// statics before this card claims them with its timeId. Hiding also shrinks the effect to
    /// UIInfo.closeToZero, and showing restores it to 218 by 289.
    /// </summary>
    public bool selected {
        get {
            return mSelected;
        }
        set {
            mSelected = value;

            if (selectEffectSprite != null) {
                if (value) {
                    if (selectedCom != null && selectedCom != this)
                        selectedCom.selected = false;
                    selectedCom = this;
                    selectedCardId = timeId;
                    selectEffectSprite.enabled = true;
                    selectEffectSprite.transform.localScale = new Vector3(218, 289, 1);                    
                } else {
                    if (selectedCom == this) {
                        selectedCom = null;
                        selectedCardId = -1;
                    }
                    selectEffectSprite.enabled = false;
                    selectEffectSprite.transform.localScale = UIInfo.closeToZero;      
                }
            }
        }
    }

    /// <summary>
    /// Nonzero shows "+N" at scale 35; zero clears the text but keeps the current scale. The value
    /// is stored even without a label, which lets StopSwitchEnchantLv redraw it.
    /// </summary>
    public int enchanceLevel {
        get {
            return mEnchanceLevel;
        }
        set {
            if (enchanceLabel != null) {
                enchanceLabel.alpha = 1;
                if (value != 0) {
                    enchanceLabel.transform.localScale = new Vector3(35, 35, 1);
                    enchanceLabel.text = string.Format("+{0}", value);
                } else {
                    enchanceLabel.text = string.Empty;
                }
            }
            mEnchanceLevel = value;
        }
    }

    /// <summary>
    /// Write-only layout switch with no null checks, so both stat labels, both stat sprites and
    /// both add labels must be assigned. Hidden rows shrink to UIInfo.closeToZero and their add
    /// label moves to the local origin. PowerAndHp stacks hp at y -73 and power at y -97.
    /// MakePixelPerfect is what gives a shown sprite a visible size again.
    /// </summary>
    public Style style {
        set {
            switch (value) {
                case Style.Power:
                    hpLabel.transform.localScale = UIInfo.closeToZero;
                    hpSprite.transform.localScale = UIInfo.closeToZero;
                    powerLabel.transform.localScale = new Vector3(30, 30, 1);
                    powerSprite.MakePixelPerfect();
                    powerLabel.transform.localPosition = new Vector3(-17, -83);
                    powerSprite.transform.localPosition = new Vector3(-35, -83);
                    addLabel1.transform.localPosition = Vector3.zero;
                    addLabel2.transform.localPosition = new Vector3(34, -73);
                    break;
                case Style.Hp:
                case Style.Magic:
                    hpLabel.transform.localScale = new Vector3(30, 30, 1);
                    hpSprite.MakePixelPerfect();
                    hpLabel.transform.localPosition = new Vector3(-17, -83);
                    hpSprite.transform.localPosition = new Vector3(-35, -83);
                    powerLabel.transform.localScale = UIInfo.closeToZero;
                    powerSprite.transform.localScale = UIInfo.closeToZero;
                    addLabel1.transform.localPosition = new Vector3(34, -73);
                    addLabel2.transform.localPosition = Vector3.zero;
                    break;
                case Style.PowerAndHp:
                    hpLabel.transform.localScale = new Vector3(30, 30, 1);
                    hpSprite.MakePixelPerfect();
                    hpLabel.transform.localPosition = new Vector3(-17, -73);
                    hpSprite.transform.localPosition = new Vector3(-35, -73);
                    powerLabel.transform.localScale = new Vector3(30, 30, 1);
                    powerSprite.MakePixelPerfect();
                    powerLabel.transform.localPosition = new Vector3(-17, -97);
                    powerSprite.transform.localPosition = new Vector3(-35, -97);
                    addLabel1.transform.localPosition = new Vector3(50, -55);
                    addLabel2.transform.localPosition = new Vector3(50, -80);
                    break;
            }
        }
    }

    /// <summary>
    /// Adds or removes timeId in CardsInfo.usedCardIds, so timeId must already be set. The used
    /// mark is drawn only when the card is not locked, so the locked mark takes precedence. Showing
    /// sets no scale itself and relies on MakePixelPerfect to resize the shrunken sprite.
    /// </summary>
    public bool used {
        get {
            return mUsed;
        }
        set {
            mUsed = value;
            if (value) {
                CardsInfo.usedCardIds.Add(timeId);
            } else {
                CardsInfo.usedCardIds.Remove(timeId);
            }

            if (mUsed && !locked) {
                usedOrLockedSprite.spriteName = "font_used";
                usedOrLockedSprite.color = new Color32(225, 52, 5, 255);
                usedOrLockedSprite.MakePixelPerfect();
            } else if (!mUsed && !locked) {
                usedOrLockedSprite.transform.localScale = UIInfo.closeToZero;
            } else {
                //Do nothing
            }
        }
    }

    /// <summary>
    /// The locked mark replaces any other mark. Unlocking a used card calls used = used, which
    /// redraws the used mark and adds timeId to the used set again.
    /// </summary>
    public bool locked {
        get {
            return mLocked;
        }
        set {
            mLocked = value;

            if (value) {
                CardsInfo.lockedCardIds.Add(timeId);
            } else {
                CardsInfo.lockedCardIds.Remove(timeId);
            }
            
            if (mLocked && !used) {
                usedOrLockedSprite.spriteName = "font_locked";
                usedOrLockedSprite.color = new Color32(35, 203, 250, 255);
                usedOrLockedSprite.MakePixelPerfect();
            } else if (!mLocked && !used) {
                usedOrLockedSprite.transform.localScale = UIInfo.closeToZero;
            } else if (!mLocked) {
                used = used;
            } else {
                //Do nothing
            }
        }
    }

    /// <summary>
    /// The training mark appears only when the card is neither locked nor used; in those cases the
    /// existing mark is left alone. The flag is still mirrored into CardsInfo.trainingCardsTimeIds
    /// by timeId.
    /// </summary>
    public bool training {
        get {
            return mTraining;
        }
        set {
            mTraining = value;

            if (value) {
                CardsInfo.trainingCardsTimeIds.Add(timeId);
            } else {
                CardsInfo.trainingCardsTimeIds.Remove(timeId);
            }

            if (!mLocked && mTraining && !used) {
                usedOrLockedSprite.spriteName = "font_training";
                usedOrLockedSprite.color = new Color32(255, 255, 255, 255);
                usedOrLockedSprite.MakePixelPerfect();
            } else if (!mLocked && !mTraining && !used) {
                usedOrLockedSprite.transform.localScale = UIInfo.closeToZero;
            } else {
                //Do nothing
            }
        }
    }

    /// <summary>
    /// Sets the icon through UIAtlasManager and sizes it pixel-perfect. For unit ids, per IDUtil,
    /// it then enlarges the icon by 1.25; that must come after MakePixelPerfect, which would
    /// otherwise undo it. char_type 0 to 3 picks the class sprite; other values are logged and
    /// leave typeSprite unchanged, as does a failed lookup.
    /// </summary>
    public int baseId {
        get {
            return mBaseId;
        }
        set {
            mBaseId = value;
            UIAtlasManager.Instance().SetIconSprite(iconSprite, value);
            iconSprite.MakePixelPerfect();

            if (IDUtil.GetCardType(mBaseId) == CardType.UNIT) {
                iconSprite.transform.localScale *= 1.25f;

                DB_BaseUnit bu;
                if (DBManager.Instance().FindBaseUnitData(mBaseId, out bu)) {
                    switch (bu.char_type) {
                        case 0: {
                                typeSprite.spriteName = "sword";
                                break;
                            }
                        case 1: {
                                typeSprite.spriteName = "bow";
                                break;
                            }
                        case 2: {
                                typeSprite.spriteName = "staff";
                                break;
                            }
                        case 3: {
                                typeSprite.spriteName = "book";
                                break;
                            }
                        default:
                            Debug.LogError("error" + bu.char_type);
                            break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Plain store with no side effects: changing it does not move entries in the CardsInfo sets,
    /// so set it before used, locked or training.
    /// </summary>
    public int timeId {
        get {
            return mTimeId;
        }
        set {
            mTimeId = value;            
        }
    }

    /// <summary>
    /// After writing the text, it moves addLabel1 to just right of the hp text: x = label x +
    /// relative width * scale. With the label at -17, a relative width of 2 and scale 30, the delta
    /// lands at x = 43. Its y keeps whatever style last set.
    /// </summary>
    public int hp {
        get {
            return mHp;
        }
        set {
            mHp = value;

            if (hpSprite != null && hpLabel != null) {
                hpSprite.spriteName = "icon_blood";
                hpLabel.text = mHp.ToString();

                if (addLabel1 != null) {
                    float hpWidth = hpLabel.relativeSize.x * hpLabel.transform.localScale.x;
                    Vector3 pos = addLabel1.transform.localPosition;
                    pos.x = hpLabel.transform.localPosition.x + hpWidth;
                    addLabel1.transform.localPosition = pos;
                }
            }
        }
    }

    /// <summary>
    /// Same as hp for the power row, placing addLabel2 right after the power text.
    /// </summary>
    public int power {
        get {
            return mPower;
        }
        set {
            mPower = value;

            if (powerSprite != null && powerLabel != null) {
                powerSprite.spriteName = "icon_battle";
                powerLabel.text = mPower.ToString();

                if (addLabel2 != null) {
                    float powerWidth = powerLabel.relativeSize.x * powerLabel.transform.localScale.x;
                    Vector3 pos = addLabel2.transform.localPosition;
                    pos.x = powerLabel.transform.localPosition.x + powerWidth;
                    addLabel2.transform.localPosition = pos;
                }
            }
        }
    }

    /// <summary>
    /// Reuses the hp row with the magic icon and has no null checks. It does not reposition
    /// addLabel1.
    /// </summary>
    public int magic {
        get {
            return mMagic;
        }
        set {
            mMagic = value;
            hpSprite.spriteName = "icon_magic";
            hpLabel.text = mMagic.ToString();
        }
    }

    public int starLevel {
        get {
            return mStarLevel;
        }
        set {
            mStarLevel = value;
            startLevelLabel.text = value.ToString();
        }
    }

    /// <summary>
    /// The value must not be null because Length is read first. Text longer than 10 characters is
    /// cut to its first 10 plus "...": a 14-character text shows as 13 characters. The full text is
    /// still stored.
    /// </summary>
    public string description {
        get {
            return mDestription;
        }
        set {
            mDestription = value;

            string strDesc;
            if (value.Length > 10) {
                strDesc = value.Substring(0, 10);
                strDesc += "...";
            } else {
                strDesc = value;
            }

            if (descLabel != null) {
                descLabel.text = strDesc;
            }
        }
    }

    /// <summary>
    /// Dispatches on runtime type, checking UnitModel, then EquipCard, then TreasureCard. Any other
    /// type is only logged, and the card keeps its old content apart from the hidden add labels.
    /// </summary>
    public void Init(UsrCardBase data) {
        addValue1 = 0;
        addValue2 = 0;

        if (data is UnitModel) {
            Init(data as UnitModel);
        } else if (data is EquipCard) {
            Init(data as EquipCard);
        } else if (data is TreasureCard) {
            Init(data as TreasureCard);
        } else {
            Debug.LogError("what happend!");
        }
    }

    /// <summary>
    /// timeId comes before used, locked and training because they key the shared sets by it.
    /// cardType comes before promotionLevel because the border depends on it. Style is not set
    /// here, so the layout stays as it was.
    /// </summary>
    public void Init(UnitModel data) {
        addValue1 = 0;
        addValue2 = 0;

        enchanceLevel = data.EnchantLevel;

        timeId = data.UnitId;
        cardType = CardType.UNIT;
        nameLabel.text = data.Name;
        level = data.Level;
        starLevel = data.StarLevel;
        hp = data.BaseHP;
        power = data.BasePower;
        promotionLevel = data.PromotionLev;
        used = CardsInfo.usedCardIds.Contains(data.UnitId);
        locked = CardsInfo.lockedCardIds.Contains(data.UnitId);
        training = CardsInfo.trainingCardsTimeIds.Contains(data.UnitId);
        baseId = data.BaseCardId;
    }

    /// <summary>
    /// Style is set before the stats so hp and power place their add labels relative to labels
    /// already laid out. An EquipType outside the three cases sets no style or stats.
    /// </summary>
    public void Init(EquipCard data) {
        addValue1 = 0;
        addValue2 = 0;

        timeId = data.EquipId;
        cardType = CardType.EQUIP;
        nameLabel.text = data.Name;
        level = data.Level;
        starLevel = data.StarLevel;
        switch (data.Type) {
            case EquipType.Weapon:
                style = Style.Power;
                power = data.Power;
                break;
            case EquipType.Armor:
                style = Style.Hp;
                hp = data.Hp;
                break;
            case EquipType.Medal:
                style = Style.PowerAndHp;
                power = data.Power;
                hp = data.Hp;
                break;
        }
        promotionLevel = data.PromotionLev;
        used = CardsInfo.usedCardIds.Contains(data.EquipId);
        locked = CardsInfo.lockedCardIds.Contains(data.EquipId);
        training = CardsInfo.trainingCardsTimeIds.Contains(data.EquipId);
        baseId = data.BaseEqId;

    }

    /// <summary>
    /// magic writes the hp row with the magic icon. power writes the power label, which Style.Magic
    /// has shrunk. The training flag is not refreshed here.
    /// </summary>
    public void Init(TreasureCard data) {
        addValue1 = 0;
        addValue2 = 0;

        timeId = data.TreasureId;
        cardType = CardType.TREASURE;
        nameLabel.text = data.Name;
        level = data.Level;
        starLevel = data.StarLevel;
        style = Style.Magic;
        magic = data.Power;
        power = data.Power;
        promotionLevel = data.PromotionLev;
        used = CardsInfo.usedCardIds.Contains(data.TreasureId);
        locked = CardsInfo.lockedCardIds.Contains(data.TreasureId);
        baseId = data.BaseId;
    }

    /// <summary>
    /// Sets no level or promotion. used = false also removes MatId from the shared used set.
    /// </summary>
    public void Init(MaterialCard data) {
        addValue1 = 0;
        addValue2 = 0;

        timeId = data.MatId;
        cardType = CardType.MATERIAL;
        nameLabel.text = data.Name;
        starLevel = data.StarLevel;
        description = data.Desc;
        used = false;
        locked = CardsInfo.lockedCardIds.Contains(data.MatId);
        baseId = data.BaseCardId;

    }

    /// <summary>
    /// Catalogue entries are shown as fresh cards: level 1, promotion 1, and no used or locked
    /// marks. timeId is not set here, so the marks are cleared without touching the shared id
    /// sets.
    /// </summary>
    public void Init(DB_BaseTreasure data) {
        addValue1 = 0;
        addValue2 = 0;

        cardType = CardType.TREASURE;
        ClearUsedAndLocked();
        nameLabel.text = data.name;
        promotionLevel = 1;
        baseId = data.id;
        starLevel = data.star_level;
        level = 1;
        style = Style.Magic;
        magic = (int)data.base_power;        
    }

    /// <summary>
    /// mTraining is cleared directly, like the used and locked flags, so the shared training set is
    /// left untouched.
    /// </summary>
    public void Init(DB_BaseEquip data) {
        addValue1 = 0;
        addValue2 = 0;

        cardType = CardType.EQUIP;
        ClearUsedAndLocked();
        mTraining = false;
        nameLabel.text = data.name;
        promotionLevel = 1;
        baseId = data.id;
        starLevel = data.star_level;
        level = 1;
        switch ((EquipType)data.type) {
            case EquipType.Weapon:
                style = Style.Power;
                power = (int)data.power;
                break;
            case EquipType.Armor:
                style = Style.Hp;
                hp = (int)data.hp;
                break;
            case EquipType.Medal:
                style = Style.PowerAndHp;
                power = (int)data.power;
                hp = (int)data.hp;
                break;
        }        
    }

    /// <summary>
    /// No level is set, so levelLabel keeps whatever it last showed.
    /// </summary>
    public void Init(DB_BaseMaterial data) {
        addValue1 = 0;
        addValue2 = 0;

        cardType = CardType.MATERIAL;
        ClearUsedAndLocked();
        nameLabel.text = data.name;
        promotionLevel = 1;
        baseId = data.id;
        starLevel = data.star_level;
        description = data.desc;
    }

    /// <summary>
    /// No style is set; both stat rows keep their current layout.
    /// </summary>
    public void Init(DB_BaseUnit data) {
        addValue1 = 0;
        addValue2 = 0;

        enchanceLevel = 0;

        cardType = CardType.UNIT;
        ClearUsedAndLocked();
        mTraining = false;
        nameLabel.text = data.char_name;
        promotionLevel = 1;
        baseId = data.char_id;
        starLevel = data.star_level;
        level = 1;
        hp = (int)data.base_HP;
        power = (int)data.base_power;
    }

    /// <summary>
    /// Writes the flags directly, skipping the setters, so the CardsInfo sets keep any entries for
    /// the current timeId. It then hides the mark sprite. The training flag is not touched.
    /// </summary>
    void ClearUsedAndLocked() {
        mUsed = false;
        mLocked = false;
        usedOrLockedSprite.transform.localScale = UIInfo.closeToZero;
    }

    /// <summary>
    /// Shares levelLabel with level, writing the count without changing the label's scale.
    /// </summary>
    public int num {
        get {
            return mNum;
        }
        set {
            mNum = value;
            levelLabel.text = value.ToString();
        }
    }

    /// <summary>
    /// Unlike the other overloads, it does not hide the add labels or set promotion.
    /// </summary>
    public void Init(PropItem data) {
        cardType = CardType.PROPERTY;
        nameLabel.text = data.Name;
        starLevel = data.StarLv;
        description = data.Desc;
        baseId = data.BaseId;
        num = data.Num;
    }

    /// <summary>
    /// Unit, equip and treasure drops take cardType from the id via IDUtil and fix promotion at 1
    /// before GetCardData, so the stats are the level's promotion-1 values. Material drops keep the
    /// previous cardType and add labels and read their description from the material table, falling
    /// back to empty. Property drops show a count. Any other type leaves the card unchanged.
    /// </summary>
    public void Init(DropItem data) {
        switch (data.ItemType) {
            case DropType.UNIT_CARD:
                addValue1 = 0;
                addValue2 = 0;

                cardType = IDUtil.GetCardType(data.BaseId);
                ClearUsedAndLocked();
                nameLabel.text = data.Name;
                level = data.Level;
                promotionLevel = 1;
                UsrCardBase.CardData cd = UsrCardBase.GetCardData(data.BaseId, data.Level, promotionLevel);
                hp = cd.hp;
                power = cd.power;
                enchanceLevel = 0;
                baseId = data.BaseId;
                starLevel = data.StarLevel;
                break;
            case DropType.EQUIP_CARD:
                addValue1 = 0;
                addValue2 = 0;

                cardType = IDUtil.GetCardType(data.BaseId);
                ClearUsedAndLocked();
                nameLabel.text = data.Name;
                level = data.Level;
                promotionLevel = 1;
                UsrCardBase.CardData ecd = UsrCardBase.GetCardData(data.BaseId, data.Level, promotionLevel);
                hp = ecd.hp;
                power = ecd.power;
                enchanceLevel = 0;
                baseId = data.BaseId;
                starLevel = data.StarLevel;
                break;
            case DropType.MATERIAL_CARD:
                ClearUsedAndLocked();
                nameLabel.text = data.Name;
                UsrCardBase.CardData mcd = UsrCardBase.GetCardData(data.BaseId, data.Level, promotionLevel);
                baseId = data.BaseId;
                starLevel = data.StarLevel;
                DB_BaseMaterial db_material;
                if (DBManager.Instance().FindBaseMaterialData(baseId, out db_material)) {
                    description = db_material.desc;
                } else {
                    description = string.Empty;
                }
                break;
            case DropType.TREASURE_CARD:
                addValue1 = 0;
                addValue2 = 0;

                cardType = IDUtil.GetCardType(data.BaseId);
                ClearUsedAndLocked();
                nameLabel.text = data.Name;
                level = data.Level;
                promotionLevel = 1;
                UsrCardBase.CardData tcd = UsrCardBase.GetCardData(data.BaseId, data.Level, promotionLevel);
                power = tcd.power;
                enchanceLevel = 0;
                baseId = data.BaseId;
                starLevel = data.StarLevel;
                break;
            case DropType.PROPERTY_ITEM:
                cardType = IDUtil.GetCardType(data.BaseId);
                nameLabel.text = data.Name;
                num = data.Num;
                baseId = data.BaseId;
                starLevel = data.StarLevel;
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Promotions 1 to 5 map to border sprites: unit cards use numbered borders and all other types
    /// use colours from white to gold. Any other value is logged and keeps the current border.
    /// cardType must be set first.
    /// </summary>
    public int promotionLevel {
        get {
            return mPromotionLevel;
        }
        set {
            mPromotionLevel = value;
            switch (value) {
                case 1:
                    borderSprite.spriteName = cardType == CardType.UNIT ? "border1" : "border_white";
                    break;
                case 2:
                    borderSprite.spriteName = cardType == CardType.UNIT ? "border2" : "border_green";
                    break;
                case 3:
                    borderSprite.spriteName = cardType == CardType.UNIT ? "border3" : "border_blue";
                    break;
                case 4:
                    borderSprite.spriteName = cardType == CardType.UNIT ? "border4" : "border_purple";
                    break;
                case 5:
                    borderSprite.spriteName = cardType == CardType.UNIT ? "border5" : "border_gold";
                    break;
                default:
                    Debug.LogError("error");
                    break;
            }
        }
    }

    /// <summary>
    /// Positive values show "Lv.N" at scale 30. Zero or negative values shrink the label to 0.01
    /// but leave its old text.
    /// </summary>
    public int level {
        get {
            return mLevel;
        }
        set {
            mLevel = value;

            if (levelLabel != null) {
                levelLabel.alpha = 1;
                if (value > 0) {
                    levelLabel.transform.localScale = new Vector3(30, 30, 1);
                    levelLabel.text = string.Format("Lv.{0}", value);
                } else {
                    levelLabel.transform.localScale = new Vector3(0.01f, 0.01f, 1);
                }
            }
        }
    }

    /// <summary>
    /// Stops the switcher before swapping in the new strings, so a running cycle does not continue
    /// on the old list.
    /// </summary>
    public void SwitchLevel(string[] strs) {
        textSwitchControl.Stop();
        textSwitchControl.strings = strs;
        textSwitchControl.Play(true);
    }

    /// <summary>
    /// level = level rewrites the level label from the stored value, putting back the "Lv.N" text
    /// or the shrunken scale once the switcher stops.
    /// </summary>
    public void StopSwitchLevel() {
        textSwitchControl.Stop();
        level = level;
    }

    /// <summary>
    /// Same stop, replace and play sequence as SwitchLevel, but for the enchant level switcher.
    /// </summary>
    public void SwitchEnchantLv(string[] strs) {
        EnchantLvSwitchCom.Stop();
        EnchantLvSwitchCom.strings = strs;
        EnchantLvSwitchCom.Play(true);
    }

    /// <summary>
    /// Reapplies the stored enchant level so the enchant label shows "+N", or empty text, again.
    /// </summary>
    public void StopSwitchEnchantLv() {
        EnchantLvSwitchCom.Stop();
        enchanceLevel = enchanceLevel;
    }
}
