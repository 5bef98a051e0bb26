/*
 * Shows one card as an icon with a count and a star rating. Init keeps the full ID but uses only
 * its last five digits as the base id for the icon, the card type and the database star lookup. It
 * also renames the GameObject after the card type.
 */
using UnityEngine;

public class FormulaIcon : MonoBehaviour 
{
    public UISprite iconSprite;
    public UILabel numLabel;
    public UISprite starLevelSprite;
	
	private int mNum;
	
	public int ID { get; private set; }

	public int IconID
	{
		// For example, ID 612345 gives 12345.
		get { return ID % 100000; }
	}

	public int Num
	{ 
		get
		{
			return mNum;
		}
		set
		{
			mNum = value;
			// Setting Num also refreshes the label, so numLabel must be assigned before it is set.
			numLabel.text = mNum.ToString();
		}
	}
	
	private int StarLevel
	{
		set
		{
			// Icons without a star sprite skip the star. A value of 0 hides it by scaling to 0.01,
			// and 1 to 7 select "star_n".
			if (starLevelSprite != null)
			{
				switch(value)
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
					starLevelSprite.spriteName = string.Format("star_{0}", value);
					starLevelSprite.MakePixelPerfect();
					break;
				}
			}
		}
	}
	
	public CardType Type
	{
		get { return IDUtil.GetCardType(ID % 100000); }
	}
    public void Init(int id, int num)
    {
		ID = id;		
		UIAtlasManager.Instance().SetIconSprite(iconSprite, id % 100000);
		// Scales the icon to 80% of whatever scale it has after SetIconSprite.
		iconSprite.transform.localScale *= 0.8f;
		Num = num;
		int baseId = ID % 100000;
		
		// The star is set only when the matching database row is found. Any other card type,
		// including PROPERTY and FRAGMENT, is logged as an error.
		switch (IDUtil.GetCardType(baseId)) {
			case CardType.UNIT:
				DB_BaseUnit unitData;
				if (DBManager.Instance().FindBaseUnitData(baseId, out unitData)) {
					this.StarLevel = unitData.star_level;
				}
				name = "formula.unit";
				break;
			case CardType.EQUIP:
                DB_BaseEquip equipData;
                if (DBManager.Instance().FindBaseEquipData(baseId, out equipData))
                {
                    this.StarLevel = equipData.star_level;
                }
                name = "formula.equip";
				break;
		     case CardType.MATERIAL:
                DB_BaseMaterial materialData;
                if (DBManager.Instance().FindBaseMaterialData(baseId, out materialData))
                {
                    this.StarLevel = materialData.star_level;
                }
                name = "formula.material";
				break;
			case CardType.TREASURE:
                DB_BaseTreasure treasureData;
                if (DBManager.Instance().FindBaseTreasureData(baseId, out treasureData))
                {
                    this.StarLevel = treasureData.star_level;
                }
                name = "formula.treasure";
				break;
			default:
                Debug.LogError("error");
				break;
		}
    }
}
