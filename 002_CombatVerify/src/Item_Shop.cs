/*
 * Shows one shop entry with a buy button, filled by one of three Init overloads for items, pay
 * functions and card packages. Price and payType are set only through these overloads. payType
 * picks the currency icon and the buy button sprite.
 */
using UnityEngine;

class Item_Shop : MonoBehaviour
{
	public Transform btnTf;
	
	public UILabel descLabel, titleLabel, priceLabel;
	public UISprite iconSprite;
	
	private int mPrice;
	
	private PriceType mPayType;
	public UISprite payTypeSprite, buyBtnSprite;
	
	public int propBaseId { get; private set;}
	
	public void Init(Mall_PropItemInfo data)
	{
		UIAtlasManager.Instance().SetIconSprite(iconSprite, data.BaseItem.id);
		iconSprite.MakePixelPerfect();
		titleLabel.text = data.BaseItem.name;
		descLabel.text = data.BaseItem.desc;
		payType = data.PayType;
		Price = data.Price;
		propBaseId = data.BaseItem.id;
	}
	
	public void Init(mc_pay_function data)
	{
		// Pay-function icons sit 20 ids after the function id, so id 3 uses icon 23.
		int iconId = 20 + data.id;
		UIAtlasManager.Instance().SetIconSprite(iconSprite, iconId);
		iconSprite.MakePixelPerfect();
		titleLabel.text = data.name;
		descLabel.text = data.desc;
		Price = data.price;
		number = data.number;
		payFunctionId = data.id;
		payType = (PriceType)data.pay_type;
	}
	
	public int payFunctionId { get; private set; }
	/// <summary>
	/// Card packages set no icon here, only the text, price and currency.
	/// </summary>
	public void Init (Mall_InfoGet.nest_data.nest_cardPackage data)
	{
		payFunctionId = data.id;
		titleLabel.text = data.name;
		descLabel.text = data.desc;
		Price = data.price;
		payType = (PriceType)data.pay_type;
	}
	
	public int Price
	{
		get
		{
			return mPrice;
		}
		private set
		{
			mPrice = value;
			priceLabel.text = mPrice.ToString();
		}
	}
	
	public PriceType payType
	{
		get
		{
			return mPayType;
		}
		private set
		{
			mPayType = value;
			// A pay type outside these three leaves both sprites as they were, though the currency
			// icon is still resized.
			switch (mPayType)
			{
				case PriceType.Crystal:
					payTypeSprite.spriteName = "icon_crystal";
					buyBtnSprite.spriteName = "bt_blue";
					break;
				case PriceType.Gold:
					payTypeSprite.spriteName = "icon_gold";
 					buyBtnSprite.spriteName = "bt_standard";
					break;
				case PriceType.Reputation:
					payTypeSprite.spriteName = "icon_reputation";
					buyBtnSprite.spriteName = "bt_standard";
					break;
			}
			payTypeSprite.MakePixelPerfect();
		}
	} 
	
	public int number { get; private set;}
	
	public UIEventListener.VoidDelegate callback
	{
		set
		{
			UIEventListener.Get(btnTf.gameObject).onClick = value;
		}
	}
}
