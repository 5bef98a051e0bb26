/*
 * Displays one slot of a shop priced in prestige. Init(data) fills the icon, name and description
 * from the card database, then the price and the remaining purchase count; that count picks the
 * normal or sold-out state. Init(pos) instead marks the slot as unopened. The private state setter
 * rearranges sprites and labels, restoring prefab scales captured in Awake. For unopened slots it
 * also shows the PvP rank needed for the slot's position.
 */
using UnityEngine;

class Item_PrestigeShop : MonoBehaviour
{
	public enum State{ normal,sellOut,notOpen};
	public Transform btnTf;
	
	public UILabel descLabel, titleLabel, priceLabel, canBuyNumLabel;
	public UISprite buyNumBg, iconSprite, backGround, sellOutSprite, prestigeLab;
	
	private int mCardBaseId = 0;
	private int mPrice;
	private int mCanBuyNum;
	/// <summary>
	/// These stay near zero until Awake copies the prefab's real scales; the states use them to
	/// show these parts again after hiding them.
	/// </summary>
	private Vector3 priceLabelScale = UIInfo.closeToZero, prestigeLabScale = UIInfo.closeToZero,
					sellOutSpriteScale = UIInfo.closeToZero;
	public  int pos;
	private State mState;
	
	void Awake()
	{
		priceLabelScale = priceLabel.transform.localScale;
		prestigeLabScale = prestigeLab.transform.localScale;
		sellOutSpriteScale = sellOutSprite.transform.localScale;
	}
	
	public void Init(Pvp_MallInfoGet.nest_data.nest_mallInfo data)
	{		
		BaseCardId = data.cardId;
		Price = data.price;
		// Remaining purchases: a limit of 5 with 5 already bought gives 0, which selects sellOut.
		CanBuyNum = data.limit - data.buyNum;
		pos = data.pos;
	}
	
	/// <summary>
	/// 初始化未开放属性
	/// </summary>
	/// <param name="pos">Position.</param>
	public void Init(int pos)
	{
		// pos is set before state because the notOpen branch looks up its open level by pos.
		this.pos = pos;
		state = State.notOpen;
	}
	
	public int BaseCardId
	{
		get
		{
			return mCardBaseId;
		}
		set
		{
			mCardBaseId = value;
			UIAtlasManager.Instance().SetIconSprite(iconSprite, mCardBaseId);
			iconSprite.MakePixelPerfect();
			
			// A missing row or an unknown card type only logs, leaving the labels as they were.
			CardType type = IDUtil.GetCardType(mCardBaseId);
			switch (type)
			{
				case CardType.UNIT:
					DB_BaseUnit baseUnitData;
					if (DBManager.Instance().FindBaseUnitData(mCardBaseId, out baseUnitData))
					{
						Desc = baseUnitData.desc;
						CardName = baseUnitData.char_name;
					}
					else
					{
						Debug.LogError(string.Format("baseId:{0} is not exist", mCardBaseId));
					}
					break;
				case CardType.EQUIP:
					DB_BaseEquip baseEquipData;
					if (DBManager.Instance().FindBaseEquipData(mCardBaseId, out baseEquipData))
					{
						Desc = baseEquipData.desc;
						CardName = baseEquipData.name;
					}
					else
					{
						Debug.LogError(string.Format("baseId:{0} is not exist", mCardBaseId));
					}					
					break;
				case CardType.TREASURE:
					DB_BaseTreasure baseTreasureData;
					if (DBManager.Instance().FindBaseTreasureData(mCardBaseId, out baseTreasureData))
					{
						Desc = baseTreasureData.desc;
						CardName = baseTreasureData.name;
					}
					else
					{
						Debug.LogError(string.Format("baseId:{0} is not exist", mCardBaseId));
					}
					break;
				case CardType.MATERIAL:
					DB_BaseMaterial materialData;
					if (DBManager.Instance().FindBaseMaterialData(mCardBaseId, out materialData))
					{
						CardName = materialData.name;
						Desc = materialData.desc;
					}
					else
					{
						Debug.LogError(string.Format("baseId:{0} is not exist", mCardBaseId));
					}
					break;
				default:
					Debug.LogError(string.Format("baseId:{0} is not exist", mCardBaseId));
					break;
			}
		}
	}
	
	public int Price
	{
		get
		{
			return mPrice;
		}
		set
		{
			mPrice = value;
			priceLabel.text = mPrice.ToString();
		}
	}
	
	public int CanBuyNum
	{
		get
		{
			return mCanBuyNum;
		}
		set
		{
			mCanBuyNum = value;
			canBuyNumLabel.text = mCanBuyNum.ToString();
			// Every count change re-selects normal or sold out, so the state follows the count.
			if (mCanBuyNum <= 0)
			{
				state = State.sellOut;
			}
			else
			{
				state = State.normal;
			}
		}
	}
	
	private string Desc
	{
		set
		{
			descLabel.text = value;
		}
	}
	
	private string CardName
	{
		set
		{
			titleLabel.text = value;
		}
	}
	
	public State state 
	{
		get
		{
			return mState;
		}
		private set
		{
			mState = value;
			switch (mState)
			{
			case State.normal:
				backGround.spriteName = "item_shop";
				titleLabel.transform.localScale = new Vector3(32f, 32f, 1f);
				priceLabel.transform.localScale = priceLabelScale;
				prestigeLab.transform.localScale = prestigeLabScale;
				sellOutSprite.transform.localScale = UIInfo.closeToZero;
				buyNumBg.transform.localScale = new Vector3(106f, 32f, 1f);
				
				titleLabel.transform.localPosition = new Vector3(-85f, -38f, -20f);
				descLabel.transform.localPosition = new Vector3(-85f, -60f, -20f);
				descLabel.transform.localScale = new Vector3(26f, 26f, 1f);
				break;
			// Sold out keeps the normal layout and adds the sell-out sprite on top.
			case State.sellOut:
				backGround.spriteName = "item_shop";
				priceLabel.transform.localScale = priceLabelScale;
				prestigeLab.transform.localScale = prestigeLabScale;
				sellOutSprite.transform.localScale = sellOutSpriteScale;
				buyNumBg.transform.localScale = new Vector3(106f, 32f, 1f);
				titleLabel.transform.localScale = new Vector3(32f, 32f, 1f);
				
				titleLabel.transform.localPosition = new Vector3(-85f, -38f, -20f);
				descLabel.transform.localPosition = new Vector3(-85f, -60f, -20f);
				descLabel.transform.localScale = new Vector3(26f, 26f, 1f);
				break;
			case State.notOpen:
				backGround.spriteName = "item_shop_";
				titleLabel.transform.localScale = UIInfo.closeToZero;
				priceLabel.transform.localScale = UIInfo.closeToZero;
				prestigeLab.transform.localScale = UIInfo.closeToZero;
				sellOutSprite.transform.localScale = UIInfo.closeToZero;
				
				UIAtlasManager.Instance().SetIconSprite(iconSprite, 15);
				iconSprite.MakePixelPerfect();
				// An unopened slot clears its description and count; the description is then
				// rewritten below with the rank requirement.
				Desc = string.Empty;
				canBuyNumLabel.text = string.Empty;
				buyNumBg.transform.localScale = UIInfo.closeToZero;
				
				descLabel.transform.localPosition = new Vector3(-77f, -50f, -20f);
				descLabel.transform.localScale = new Vector3(30f, 30f, 1f);
				// The value from GetPvpMallOpenLev indexes levelStr, so it has to lie within 0 to
				// 10.
				descLabel.text = string.Format(Localization.instance.Get("_OpenNeedPvpLev"), levelStr[DBManager.Instance().GetPvpMallOpenLev(pos)]);
				break;
			}
		}
	}
	
	/// <summary>
	/// Rank labels indexed by open level, from 0 for E up to 10 for AAA.
	/// </summary>
	private string[] levelStr = new string[11]{"E","E+","D","D+","C","C+","B","B+","A","A+","AAA"};
	
	public UIEventListener.VoidDelegate callback
	{
		set
		{
			// Assigning replaces any earlier click handler on the button.
			UIEventListener.Get(btnTf.gameObject).onClick = value;
		}
	}
}
