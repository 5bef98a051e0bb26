/*
 * Shows an icon with a count label and a star badge for a prop or material id. Init sets the
 * object's name, then ID, then Num. Setting ID picks the sprite through UIAtlasManager, then looks
 * up the star level in DBManager by card type. That setter is private, so Init is the only way in.
 */
using UnityEngine;

public class PropIcon : MonoBehaviour
{
	public UILabel numLabel;

	public UISprite iconSprite;

	public UISprite starLevelSprite;

	private int mID;

	private int mNum;

	public int ID
	{
		get
		{
			return this.mID;
		}
		private set
		{
			this.mID = value;
			UIAtlasManager.Instance().SetIconSprite(this.iconSprite, this.mID);
			// Reset first, so an id with no database row, or of an unhandled type, hides the
			// badge.
			this.StarLevel = 0;
			CardType cardType = IDUtil.GetCardType(this.mID);
			switch (cardType)
			{
			case CardType.UNIT:
			case CardType.EQUIP:
			case CardType.TREASURE:
				// Unit, equip and treasure ids are not supported here. They log an error and keep
				// star level 0.
				UnityEngine.Debug.LogError("error");
				break;
			case CardType.MATERIAL:
			{
				DB_BaseMaterial dB_BaseMaterial;
				if (DBManager.Instance().FindBaseMaterialData(this.mID, out dB_BaseMaterial))
				{
					this.StarLevel = dB_BaseMaterial.star_level;
				}
				break;
			}
			case CardType.PROPERTY:
			{
				DB_BasePropItem dB_BasePropItem;
				if (DBManager.Instance().FindBasePropItemData(this.mID, out dB_BasePropItem))
				{
					this.StarLevel = dB_BasePropItem.star_level;
				}
				break;
			}
			}
		}
	}

	public int Num
	{
		get
		{
			return this.mNum;
		}
		set
		{
			this.mNum = value;
			// -1 means "no count" and blanks the label; any other value is shown, 0 included.
			if (this.mNum != -1)
			{
				this.numLabel.text = this.mNum.ToString();
			}
			else
			{
				this.numLabel.text = string.Empty;
			}
		}
	}

	private int StarLevel
	{
		set
		{
			if (this.starLevelSprite != null)
			{
				switch (value)
				{
				case 0:
					// Hidden by shrinking the sprite, not by deactivating it.
					this.starLevelSprite.transform.localScale = new Vector3(0.01f, 0.01f, 1f);
					break;
				case 1:
				case 2:
				case 3:
				case 4:
				case 5:
				case 6:
				case 7:
					this.starLevelSprite.spriteName = string.Format("star_{0}", value);
					this.starLevelSprite.MakePixelPerfect();
					break;
				// Values outside 0..7 leave the badge as it was.
				default:
					return;
				}
			}
		}
	}

	public void Init(PropItem data)
	{
		base.name = "card.property";
		this.ID = data.BaseId;
		this.Num = data.Num;
	}

	public void Init(int id, int num)
	{
		base.name = "card.xx";
		this.ID = id;
		this.Num = num;
	}
}
