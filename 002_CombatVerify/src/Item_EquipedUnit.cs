/*
 * Shows one unit with its weapon, armor and medal slots and its HP and power. Init finds the unit
 * by id through PlayerController and fills the unit icon and class sprite. A filled slot shows the
 * item's icon at 96x96 over background "0" with the slot name hidden. An empty slot hides its icon
 * and shows the "bg_icon" background and the slot name. The Select callbacks route clicks on each
 * slot to the caller.
 */
using UnityEngine;

class Item_EquipedUnit : MonoBehaviour {

    public Transform weaponSlotTf;
    public Transform armorSlotTf;
    public Transform medalSlotTf;

    public UISprite weaponSprite;
    public UISprite armorSprite;
    public UISprite medalSprite;
    public UISprite UnitCardType;
    public UILabel weaponLabel;
    public UILabel armorLabel;
    public UILabel medalLabel;

    /// <summary>
    /// Scale that makes a slot name label visible on an empty slot.
    /// </summary>
    Vector3 mSlotNameScale = new Vector3(45, 45, 1);
    public UISprite weaponBg;
    public UISprite armorBg;
    public UISprite medalBg;

    /// <summary>
    /// Each Select setter replaces the click handler on its slot's transform.
    /// </summary>
    public UIEventListener.VoidDelegate SelectWeaponCallback
    {
        set
        {
            UIEventListener.Get(weaponSlotTf.gameObject).onClick = value;
        }
    }

    public UIEventListener.VoidDelegate SelectArmorCallback
    {
        set
        {
            UIEventListener.Get(armorSlotTf.gameObject).onClick = value;
        }
    }

    public UIEventListener.VoidDelegate SelectMedalCallback
    {
        set
        {
            UIEventListener.Get(medalSlotTf.gameObject).onClick = value;
        }
    }


    public CardIcon unitIcon;
    public CardIcon weaponIcon;
    public CardIcon armorIcon;
    public CardIcon medalIcon;
    public UILabel hpLabel;
    public UILabel powerLabel;
    public UILabel hpAddLabel;
    public UILabel powAddLabel;



    public int UnitID { get; private set; }

    int mBaseHp;
    /// <summary>
    /// BaseHp and BasePower only write labels; Init first caches the values in mBaseHp and
    /// mBasePower.
    /// </summary>
    public int BaseHp { set { hpLabel.text = string.Format("{0}", value); } }
    int mBasePower;
    public int BasePower { set { powerLabel.text = string.Format("{0}", value); } }

    /// <summary>
    /// Bonus labels render in parentheses, e.g. 300 shows as (+300).
    /// </summary>
    public int AddedHp { set { hpAddLabel.text = string.Format("(+{0})", value); } }
    public int AddedPower { set { powAddLabel.text = string.Format("(+{0})", value); } }

    /// <summary>
    /// Maps the unit's card type to a class sprite: 0 sword, 1 bow, 2 staff, 3 book; other values
    /// leave the sprite unchanged.
    /// </summary>
    int CardType { set 
    {
        switch (value)
        {
            case 1:
                UnitCardType.spriteName = "bow";
                break;
            case 2:
                UnitCardType.spriteName = "staff";
                break;
            case 0:
                UnitCardType.spriteName = "sword";
                break;
            case 3:
                UnitCardType.spriteName = "book";
                break;
            default:
                break;
        }
    } }
    /// <summary>
    /// The argument becomes UnitID and is the key passed to PlayerController.GetUnitCard.
    /// </summary>
    public void Init(int timeId)
    {
        UnitID = timeId;
        var unit = PlayerController.Instance.GetUnitCard(timeId);
        if (unit != null)
        {
            unitIcon.Init(unit);
            CardType = unit.CardType;
            mBaseHp = unit.BaseHP;
            mBasePower = unit.BasePower;
        }
        else
        {
            Debug.LogError("error");
        }

        // All three slots follow the same show-or-clear pattern.
        var weapon = unit.GetEquipBySlot(EquipSlot.Weapon);
        if (weapon != null)
        {
            weaponIcon.Init(weapon);
            weaponIcon.iconSprite.transform.localScale = new Vector3(96, 96, 1);
            weaponBg.spriteName = "0";
            weaponLabel.transform.localScale = UIInfo.closeToZero;
        }
        else
        {
            weaponIcon.InitAsNull();
            weaponIcon.iconSprite.transform.localScale = UIInfo.closeToZero;
            weaponBg.spriteName = "bg_icon";
            weaponLabel.transform.localScale = mSlotNameScale;
        }

        var armor = unit.GetEquipBySlot(EquipSlot.Armor);
        if (armor != null)
        {
            armorIcon.Init(armor);
            armorIcon.iconSprite.transform.localScale = new Vector3(96, 96, 1);
            armorLabel.transform.localScale = UIInfo.closeToZero;
            armorBg.spriteName="0";
        }
        else
        {
            armorIcon.InitAsNull();
            armorIcon.iconSprite.transform.localScale = UIInfo.closeToZero;
            armorLabel.transform.localScale = mSlotNameScale;
            armorBg.spriteName = "bg_icon";
        }

        var medal = unit.GetEquipBySlot(EquipSlot.Medal);
        if (medal != null)
        {
            medalIcon.Init(medal);
            medalIcon.iconSprite.transform.localScale = new Vector3(96, 96, 1);
            medalLabel.transform.localScale = UIInfo.closeToZero;
            medalBg.spriteName = "0";
        }
        else
        {
            medalIcon.InitAsNull();
            medalIcon.iconSprite.transform.localScale = UIInfo.closeToZero;
            medalLabel.transform.localScale = mSlotNameScale;
            medalBg.spriteName = "bg_icon";
        }

        BaseHp = mBaseHp;
        BasePower = mBasePower;
        // Bonuses are the difference between origin and base stats, e.g. OriginHp 1500 and BaseHP
        // 1200 give +300.
        AddedHp = unit.OriginHp - unit.BaseHP;
        AddedPower = unit.OriginPower - unit.BasePower;
    }
}
