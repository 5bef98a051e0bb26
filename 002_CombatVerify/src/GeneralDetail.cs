/*
 * Fills a detail panel for one item, either from a card the player owns or from a base database
 * row. Each Init overload sets the name label, star count, attribute text, description and
 * category label, then calls UpdateUI. UpdateUI sets the icon from baseId, collapses empty
 * sections and sizes the background to the content. Overloads for owned equipment, material and
 * treasure cards also set the lock badge from CardsInfo.lockedCardIds after layout. Database-row
 * overloads always show level 1 and leave the badge as it was.
 */
using UnityEngine;

class GeneralDetail : MonoBehaviour
{
    /// <summary>
    /// Text for the attribute label; UpdateUI shrinks that label to near zero when this is null or
    /// empty, which is what material and prop items set.
    /// </summary>
    string mainAttribute;
    string subAttribute;
    /// <summary>
    /// Description for descLabel; when empty, UpdateUI also shrinks the Tf2/Tf1 child section.
    /// </summary>
    string desc;
    /// <summary>
    /// Id passed to UIAtlasManager.SetIconSprite in UpdateUI, so each Init sets it before calling
    /// UpdateUI.
    /// </summary>
    int baseId;

    public UISprite iconSprite;
    public UILabel descLabel;
    public UILabel nameLevelLabel;
    public Transform starsTf;
    public UILabel attriLabel;
    public UITable textTabel;
    public UILabel categoryLabel;
    public Transform bgTf;
    public UISprite lockedSpite;

    /// <summary>
    /// Weapons show Power only and armor Hp only. Any other equipment type is treated as a medal
    /// and shows both, so Power 120 and Hp 300 give +120 Power and +300 Hp on separate lines.
    /// </summary>
    public void Init(EquipCard ec)
    {
        baseId = ec.BaseEqId;
        if (ec.Type == EquipType.Weapon)
        {
            nameLevelLabel.text = ec.Name + " LV." + ec.Level;
            starLevel = ec.StarLevel;
            mainAttribute = string.Format("+{0} Power", ec.Power);
            desc = ec.Desc;
            categoryLabel.text = Localization.instance.Get("Weapon");
        }
        else if (ec.Type == EquipType.Armor)
        {
            nameLevelLabel.text = ec.Name + " LV." + ec.Level;
            starLevel = ec.StarLevel;
            mainAttribute = string.Format("+{0} Hp", ec.Hp);
            desc = ec.Desc;
            categoryLabel.text = Localization.instance.Get("Armor");
        }
        else
        {
            nameLevelLabel.text = ec.Name + " LV." + ec.Level;
            starLevel = ec.StarLevel;
            mainAttribute = string.Format("+{0} Power\n+{1} Hp", ec.Power, ec.Hp);
            desc = ec.Desc;
            categoryLabel.text = Localization.instance.Get("Medal");
        }
        UpdateUI();

        // Lock state is keyed by the card's own EquipId, not by its base id.
        if (CardsInfo.lockedCardIds.Contains(ec.EquipId))
        {
            locked = true;
        }
        else
        {
            locked = false;
        }

    }

    /// <summary>
    /// Same layout as the EquipCard overload, but type is a raw number: 0 is weapon, 1 is armor and
    /// anything else is a medal.
    /// </summary>
    public void Init(DB_BaseEquip data)
    {
        baseId = data.id;
        if (data.type == 0)
        {
            nameLevelLabel.text = data.name + " LV." + 1;
            starLevel = data.star_level;
            mainAttribute = string.Format("+{0} Power", data.power);
            desc = data.desc;
            categoryLabel.text = Localization.instance.Get("Weapon");
        }
        else if (data.type == 1)
        {
            nameLevelLabel.text = data.name + " LV." + 1;
            starLevel = data.star_level;
            mainAttribute = string.Format("+{0} Hp", data.hp);
            desc = data.desc;
            categoryLabel.text = Localization.instance.Get("Armor");
        }
        else
        {
            nameLevelLabel.text = data.name + " LV." + 1;
            starLevel = data.star_level;
            mainAttribute = string.Format("+{0} Power\n+{1} Hp", data.power, data.hp);
            desc = data.desc;
            categoryLabel.text = Localization.instance.Get("Medal");
        }
        UpdateUI();
    }

    /// <summary>
    /// Materials have no attribute line, so UpdateUI collapses the attribute label.
    /// </summary>
    public void Init(MaterialCard mc)
    {
        baseId = mc.BaseCardId;
        nameLevelLabel.text = mc.Name;
        starLevel = mc.StarLevel;
        mainAttribute = string.Empty;
        desc = mc.Desc;
        categoryLabel.text = Localization.instance.Get("Material");
        UpdateUI();

        if (CardsInfo.lockedCardIds.Contains(mc.MatId))
        {
            locked = true;
        }
        else
        {
            locked = false;
        }
    }

    public void Init(DB_BaseMaterial data)
    {
        baseId = data.id;
        nameLevelLabel.text = data.name;
        starLevel = data.star_level;
        mainAttribute = string.Empty;
        desc = data.desc;
        categoryLabel.text = Localization.instance.Get("Material");
        UpdateUI();
    }

    /// <summary>
    /// Treasure power goes into the localized _AddEnchantPow format string as its first argument.
    /// </summary>
    public void Init(TreasureCard tc)
    {
        baseId = tc.BaseId;
        nameLevelLabel.text = tc.Name + " LV." + tc.Level;
        starLevel = tc.StarLevel;
        mainAttribute = string.Format(Localization.instance.Get("_AddEnchantPow"), tc.Power);
        desc = tc.Desc;

        // Category comes from the treasure type derived from the base id; an unlisted type hits
        // default and leaves categoryLabel with whatever text it already had.
        switch (IDUtil.GetTreasureType(baseId))
        {
            case TreasureType.Flag:
                categoryLabel.text = Localization.instance.Get("CambatFlag");
                break;
            case TreasureType.Mask:
                categoryLabel.text = Localization.instance.Get("FaceMask");
                break;
            case TreasureType.Orb:
                categoryLabel.text = Localization.instance.Get("MagicBall");
                break;
            case TreasureType.Potion:
                categoryLabel.text = Localization.instance.Get("Medicine");
                break;
            case TreasureType.Ring:
                categoryLabel.text = Localization.instance.Get("Ring");
                break;
            case TreasureType.Talisman:
                categoryLabel.text = Localization.instance.Get("Phylactery");
                break;
            default:
                break;
        }

        UpdateUI();

        if (CardsInfo.lockedCardIds.Contains(tc.TreasureId))
        {
            locked = true;
        }
        else
        {
            locked = false;
        }
    }

    /// <summary>
    /// Database counterpart of the TreasureCard overload: base_power fills the attribute and no
    /// lock state is set.
    /// </summary>
    public void Init(DB_BaseTreasure data)
    {
        baseId = data.id;
        nameLevelLabel.text = data.name + " LV."+1;
        starLevel = data.star_level;
        mainAttribute = string.Format(Localization.instance.Get("_AddEnchantPow"), data.base_power);
        desc = data.desc;

        switch (IDUtil.GetTreasureType(baseId))
        {
            case TreasureType.Flag:
                categoryLabel.text = Localization.instance.Get("CambatFlag");
                break;
            case TreasureType.Mask:
                categoryLabel.text = Localization.instance.Get("FaceMask");
                break;
            case TreasureType.Orb:
                categoryLabel.text = Localization.instance.Get("MagicBall");
                break;
            case TreasureType.Potion:
                categoryLabel.text = Localization.instance.Get("Medicine");
                break;
            case TreasureType.Ring:
                categoryLabel.text = Localization.instance.Get("Ring");
                break;
            case TreasureType.Talisman:
                categoryLabel.text = Localization.instance.Get("Phylactery");
                break;
            default:
                break;
        }

        UpdateUI();
    }

    public void Init(PropItem pc)
    {
        baseId = pc.BaseId;
        nameLevelLabel.text = pc.Name;
        starLevel = pc.StarLv;
        mainAttribute = string.Empty;
        desc = pc.Desc;
        categoryLabel.text = Localization.instance.Get("Property");
        UpdateUI();
    }

    public void Init(DB_BasePropItem item)
    {
        baseId = item.id;
        nameLevelLabel.text = item.name;
        starLevel = item.star_level;
        mainAttribute = string.Empty;
        desc = item.desc;
        categoryLabel.text = Localization.instance.Get("Property");
        UpdateUI();
    }
    /// <summary>
    /// The fragment id is reduced by keeping its last five decimal digits, e.g. 1234567 % 100000 =
    /// 34567. The parameter shadows the field, so this.baseId gets the reduced id for the icon,
    /// while the fragment lookup below uses the full id.
    /// </summary>
    public void InitFragment(int baseId)
    {
        int realBaseId = baseId % 100000;
        this.baseId = realBaseId;

        // Only unit and equipment targets fill name and stars; any other card type, or a failed
        // lookup, leaves the label and stars from the panel's previous use.
        switch (IDUtil.GetCardType(realBaseId))
        {
            case CardType.UNIT:
                DB_BaseUnit unitData;
                if (DBManager.Instance().FindBaseUnitData(realBaseId, out unitData))
                {
                    nameLevelLabel.text = unitData.char_name + Localization.instance.Get("ComposeTicket");
                    starLevel = unitData.star_level;
                }
                break;
            case CardType.EQUIP:
                DB_BaseEquip equipData;
                if (DBManager.Instance().FindBaseEquipData(realBaseId, out equipData))
                {
                    nameLevelLabel.text = equipData.name + Localization.instance.Get("ComposeTicket");
                    starLevel = equipData.star_level;
                }
                break;

        }

        mainAttribute = string.Empty;
        DB_FragDropSecId fragInfo;
        // With no fragment row the description becomes empty and its section is hidden.
        if (DBManager.Instance().FindFragmentInfo(baseId, out fragInfo))
        {
            desc = fragInfo.desc;
        }
        else
        {
            desc = string.Empty;
        }

        categoryLabel.text = Localization.instance.Get("ComposeTicket");
        UpdateUI();
    }

    /// <summary>
    /// Lays the panel out from the fields set by Init, so it must run after them.
    /// </summary>
    public void UpdateUI()
    {
        Transform tf = transform.FindChild("Tf1");
        Transform tf2 = transform.FindChild("Tf2");
        UIAtlasManager.Instance().SetIconSprite(iconSprite, baseId);
        if (string.IsNullOrEmpty(mainAttribute))
        {
            attriLabel.text = string.Empty;
            attriLabel.transform.localScale = UIInfo.closeToZero;
        }
        else
        {
            attriLabel.text = mainAttribute;
            // Shown at 50x50; the near-zero scale in the other branch hides the label while
            // keeping it in the hierarchy.
            attriLabel.transform.localScale = new Vector3(50, 50, 1);
        }

        descLabel.text = desc;
        if (string.IsNullOrEmpty(desc))
        {
            tf2.FindChild("Tf1").localScale = UIInfo.closeToZero;
        }
        // The table must reposition before the bounds are measured, or the height would reflect
        // the old row positions.
        textTabel.ForceReposition(); 

        Bounds bs = NGUIMath.CalculateRelativeWidgetBounds(transform);

        var scale = bgTf.localScale;
        // Background height is the content height plus 10, e.g. 230 for content 220 high.
        scale.y = bs.size.y + 10;
        bgTf.localScale = scale;
        // Translate is relative, so the panel moves up by half the content height from wherever it
        // already is, e.g. 110 for content 220 high.
        transform.Translate(0f, bs.size.y / 2, 0f);
    }

    /// <summary>
    /// Write-only star display over the children of starsTf at indices 0 to 6. Value 3 hides
    /// children 6, 5, 4 and 3 and shows 0, 1 and 2. Value 0 hides them all.
    /// </summary>
    int starLevel
    {
        set
        {
            var v = UIInfo.closeToZero;
            for (int i = 6; i >= value; i--)
            {
                starsTf.GetChild(i).transform.localScale = v;
            }

            for (int i = 0; i < value; i++)
            {
                starsTf.GetChild(i).transform.localScale = Vector3.one;
            }
        }
    }

    /// <summary>
    /// Write-only lock badge: true scales lockedSpite to 100x40, false shrinks it to near zero.
    /// </summary>
    public bool locked
    {
        set
        {
            if (value)
            {
                lockedSpite.transform.localScale = new Vector3(100,40,1);
            }
            else
            {
                lockedSpite.transform.localScale = UIInfo.closeToZero;
            }
        }
    }
}
