/*
 * Fills one reward slot (icon, border, name, amount or level label, and star sprite) from several
 * kinds of source data: a DropItem, a raw card id with a number, a mail card entry, or a plain
 * gold, crystal or energy amount. Card ids are resolved through IDUtil.GetCardType and DBManager
 * lookups to get names and star levels. Fragment and formula rewards share one style: an 80-unit
 * icon, the "border4" border, and an id reduced with % 100000 before lookup. Other rewards use the
 * white border.
 */
using UnityEngine;


public class RewardControl : MonoBehaviour
{
    public UILabel nameLabel;
    public UILabel lvOrNumLabel;
    public UISprite borderSprite;
    public UISprite iconSprite;
    public UISprite starLevelSprite;

    /// <summary>
    /// isFormula selects the border used for fragment and formula rewards; every other reward gets
    /// the white one.
    /// </summary>
    void SetBorder(bool isFormula)
    {
        if (isFormula)
        {
            borderSprite.spriteName = "border4";
        }
        else
        {
            borderSprite.spriteName = "border_white";
        }
    }

    void SetIcon(DropType dropType, int BaseId)
    {
        // Fragment icons are drawn smaller, 80 by 80, against 96 by 96 for every other drop type.
        if (dropType == DropType.CARD_FRAGMENT)
        {
            iconSprite.transform.localScale = new Vector3(80, 80, 1);
        }
        else
        {
            iconSprite.transform.localScale = new Vector3(96, 96, 1);
        }

        // Currency-like drops have no stars, so StarLevel 0 hides the star sprite and a fixed
        // atlas icon id is used. Card drops take their icon and stars from BaseId. A drop type
        // with no case here keeps the previous icon and stars.
        switch (dropType)
        {
            case DropType.GOLD: StarLevel = 0; UIAtlasManager.Instance().SetIconSprite(iconSprite, 10); break;
            case DropType.CRYSTAL: StarLevel = 0; UIAtlasManager.Instance().SetIconSprite(iconSprite, 13); break;
            case DropType.REPUTATION: StarLevel = 0; UIAtlasManager.Instance().SetIconSprite(iconSprite, 11); break;
            case DropType.ENERGY: StarLevel = 0; UIAtlasManager.Instance().SetIconSprite(iconSprite, 14); break;
            case DropType.PVP_TOKEN: StarLevel = 0; UIAtlasManager.Instance().SetIconSprite(iconSprite, 12); break;
            case DropType.ACTION_POINT: StarLevel = 0; UIAtlasManager.Instance().SetIconSprite(iconSprite, 17); break;
            case DropType.CARD_STORE_SLOT: StarLevel = 0; UIAtlasManager.Instance().SetIconSprite(iconSprite, 16); break;
            case DropType.UNIT_CARD: SetStarLevel(BaseId); UIAtlasManager.Instance().SetIconSprite(iconSprite, BaseId); break;
            case DropType.EQUIP_CARD: SetStarLevel(BaseId); UIAtlasManager.Instance().SetIconSprite(iconSprite, BaseId); break;
            case DropType.MATERIAL_CARD: SetStarLevel(BaseId); UIAtlasManager.Instance().SetIconSprite(iconSprite, BaseId); break;
            case DropType.TREASURE_CARD: SetStarLevel(BaseId); UIAtlasManager.Instance().SetIconSprite(iconSprite, BaseId); break;
            case DropType.PROPERTY_ITEM: SetStarLevel(BaseId); UIAtlasManager.Instance().SetIconSprite(iconSprite, BaseId); break;
            // Fragments look up both icon and stars by BaseId % 100000, e.g. 612345 becomes 12345.
            case DropType.CARD_FRAGMENT: SetStarLevel(BaseId % 100000); UIAtlasManager.Instance().SetIconSprite(iconSprite, BaseId % 100000); break;
        }
    }

    void SetStarLevel(int baseId)
    {
        // If the record is not found, the star sprite is left as it was. A card type with no case
        // here logs an error and also leaves the sprite unchanged.
        switch (IDUtil.GetCardType(baseId))
        {
            case CardType.UNIT:
                DB_BaseUnit dbu;
                if (DBManager.Instance().FindBaseUnitData(baseId, out dbu))
                {
                    StarLevel = dbu.star_level;
                }
                break;
            case CardType.EQUIP:
                DB_BaseEquip dbe;
                if (DBManager.Instance().FindBaseEquipData(baseId, out dbe))
                {
                    StarLevel = dbe.star_level;
                }
                break;
            case CardType.MATERIAL:
                DB_BaseMaterial dbm;
                if (DBManager.Instance().FindBaseMaterialData(baseId, out dbm))
                {
                    StarLevel = dbm.star_level;
                }
                break;
            case CardType.TREASURE:
                DB_BaseTreasure dbt;
                if (DBManager.Instance().FindBaseTreasureData(baseId, out dbt))
                {
                    StarLevel = dbt.star_level;
                }
                break;
            case CardType.PROPERTY:
                DB_BasePropItem dbp;
                if (DBManager.Instance().FindBasePropItemData(baseId, out dbp))
                {
                    StarLevel = dbp.star_level;
                }
                break;
            default:
                Debug.LogError("error");
                break;
        }
    }

    /// <summary>
    /// Write-only. A value of 0 shrinks the star sprite to 0.01 scale to hide it, 1 to 7 switch to
    /// the matching "star_N" sprite, and any other value leaves it as it is. Nothing happens if no
    /// star sprite is assigned.
    /// </summary>
    int StarLevel
    {
        set
        {
            if (starLevelSprite != null)
            {
                switch (value)
                {
                    case 0:
                        starLevelSprite.transform.localScale = new Vector3(0.01f, 0.01f, 1f);
                        break;
                    case 1:
                    case 2:
                    case 3:
                    case 4:
                    case 5:
                    case 6:
                    case 7:
                        // MakePixelPerfect runs after the sprite name changes, so it sizes to the
                        // new stars.
                        starLevelSprite.spriteName = string.Format("star_{0}", value);
                        starLevelSprite.MakePixelPerfect();
                        break;

                }
            }
        }
    }

    string GetName(int baseId)
    {
        // Fragment ids return the localized "ComposeTicket" name without a lookup. An id whose
        // record is missing, or whose type has no case, falls through to the "_UnknownObjectId"
        // format with the id filled in.
        switch (IDUtil.GetCardType(baseId))
        {
            case CardType.UNIT:
                DB_BaseUnit dbu;
                if (DBManager.Instance().FindBaseUnitData(baseId, out dbu))
                {
                    return dbu.char_name;
                }
                break;
            case CardType.EQUIP:
                DB_BaseEquip dbe;
                if (DBManager.Instance().FindBaseEquipData(baseId, out dbe))
                {
                    return dbe.name;
                }
                break;
            case CardType.MATERIAL:
                DB_BaseMaterial dbm;
                if (DBManager.Instance().FindBaseMaterialData(baseId, out dbm))
                {
                    return dbm.name;
                }
                break;
            case CardType.TREASURE:
                DB_BaseTreasure dbt;
                if (DBManager.Instance().FindBaseTreasureData(baseId, out dbt))
                {
                    return dbt.name;
                }
                break;
            case CardType.FRAGMENT:
                return Localization.instance.Get("ComposeTicket");
            case CardType.PROPERTY:
                DB_BasePropItem dbp;
                if (DBManager.Instance().FindBasePropItemData(baseId, out dbp))
                {
                    return dbp.name;
                }
                break;

        }
        return string.Format(Localization.instance.Get("_UnknownObjectId"), baseId);
    }

    /// <summary>
    /// The name and amount text come ready-made from the DropItem; only the icon, stars and border
    /// are derived here.
    /// </summary>
    public void Init(DropItem data)
    {
        if (lvOrNumLabel != null)
        {
            lvOrNumLabel.text = data.Description;
        }
        if (nameLabel != null)
        {
            nameLabel.text = data.Name;
        }
        SetIcon(data.ItemType, data.BaseId);
        SetBorder(data.ItemType == DropType.CARD_FRAGMENT);
    }

    /// <summary>
    /// For formula rewards, the icon is set to 80 units, the border to "border4", the name and icon
    /// come from baseId % 100000, and lvOrNum is shown as a plain count. For other rewards, the
    /// border is white and lvOrNum is shown as a level, e.g. 12 becomes "Lv.12". This overload
    /// doesn't touch the star sprite.
    /// </summary>
    public void Init(int baseId, int lvOrNum,bool isFormula)
    {
       if(isFormula)
       {
			iconSprite.transform.localScale = new Vector3(80, 80, 1);
           SetBorder(true);
           UIAtlasManager.Instance().SetIconSprite(iconSprite, baseId % 100000);
           if (nameLabel != null)
           {
               nameLabel.text = GetName(baseId % 100000);
           }
           lvOrNumLabel.text = lvOrNum.ToString();
       }
       else
       {
           iconSprite.MakePixelPerfect();
           SetBorder(false);
           UIAtlasManager.Instance().SetIconSprite(iconSprite, baseId);
           if (nameLabel != null)
           {
               nameLabel.text = GetName(baseId);
           }
           lvOrNumLabel.text = string.Format("Lv.{0}", lvOrNum);
       }
    }

    public void Init(Mail_Get.nest_data.nest_ext.nest_cards data)
    {
        // A card id whose integer division by 100000 equals 6 is shown in the formula style: e.g.
        // 612345 / 100000 = 6, so the icon and name come from 12345. Any other id is used as it
        // is. In both cases data.number is shown as a plain count.
        if (data.cardId / 100000 == 6)
        {
            iconSprite.transform.localScale = new Vector3(80, 80, 1);
            SetBorder(true);
            UIAtlasManager.Instance().SetIconSprite(iconSprite, data.cardId % 100000);
            if (nameLabel != null)
            {
                nameLabel.text = GetName(data.cardId % 100000);
            }
        }
        else
        {
            iconSprite.MakePixelPerfect();
            SetBorder(false);
            UIAtlasManager.Instance().SetIconSprite(iconSprite, data.cardId);
            if (nameLabel != null)
            {
                nameLabel.text = GetName(data.cardId);
            }

        }
        lvOrNumLabel.text = data.number.ToString();
    }

    /// <summary>
    /// Gold goes through SetIcon, so it gets the 96-unit icon and a hidden star sprite. The crystal
    /// and energy variants below set the icon directly instead.
    /// </summary>
    public void InitAsGold(int data)
    {
        SetBorder(false);
        if (lvOrNumLabel != null)
        {
            lvOrNumLabel.text = data.ToString();
        }
      
        SetIcon(DropType.GOLD, 0);
        if (nameLabel != null)
        {
            nameLabel.text = Localization.instance.Get("Gold");
        }
    }
     
    public void InitAsCrystal(int data)
    {
        SetBorder(false);
        lvOrNumLabel.text = data.ToString();
        // Sets the fixed crystal icon and sizes it with MakePixelPerfect; the star sprite is not
        // touched.
        UIAtlasManager.Instance().SetIconSprite(iconSprite, 13);
        iconSprite.MakePixelPerfect();
        if (nameLabel != null)
        {
            nameLabel.text = Localization.instance.Get("Crystal");
        }
    }

    public void InitAsEnergy(int data)
    {
        SetBorder(false);
        lvOrNumLabel.text = data.ToString();
        // Same as the crystal variant, but with the energy icon and name.
        UIAtlasManager.Instance().SetIconSprite(iconSprite, 14);
        iconSprite.MakePixelPerfect();
        if (nameLabel != null)
        {
            nameLabel.text = Localization.instance.Get("Energy");
        }
    }
}
