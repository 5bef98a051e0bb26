/*
 * Classifies static item ids by fixed digit ranges into card, equipment, treasure and weapon
 * types. GetCardType returns INVALID when no range matches. The other type methods log the id and
 * return Invalid. IsSystemUserId applies the same kind of range test to user ids.
 */
using UnityEngine;

//此类只负责处理静态数据物品的ID类型解析
public static class IDUtil
{

	public static TreasureType GetTreasureType(int baseId)
	{
		// Uses the thousands prefix: 52017 / 1000 = 52, which is a Talisman.
		if (baseId / 1000 == 50)
		{
			return TreasureType.Flag;
		}
		if (baseId / 1000 == 51)
		{
			return TreasureType.Mask;
		}
		if (baseId / 1000 == 52)
		{
			return TreasureType.Talisman;
		}
		if (baseId / 1000 == 53)
		{
			return TreasureType.Ring;
		}
		if (baseId / 1000 == 54)
		{
			return TreasureType.Potion;
		}
		if (baseId / 1000 == 55)
		{
			return TreasureType.Orb;
		}

		Debug.LogError("error" + baseId);
		return TreasureType.Invalid;
	}

	public static EquipType GetEquipType(int baseId)
	{
		// Prefix 22 has no equipment type, so it falls through to Invalid.
		if (baseId / 1000 == 20)
		{
			return EquipType.Weapon;
		}
		if (baseId / 1000 == 21)
		{
			return global::EquipType.Armor;
		}
		if (baseId / 1000 == 23)
		{
			return global::EquipType.Medal;
		}

		Debug.LogError("error" + baseId);
		return global::EquipType.Invalid;
	}

	//武器类型解析规则
	public static WeaponType GetWeaponType(int baseId)
	{
		// Reads the tens digit: 20031 gives 31 / 10 = 3, which is a Book.
		int weaponType = (baseId % 100) / 10;
		if (weaponType == 0)
		{
			return WeaponType.Sword;
		}
		if (weaponType == 1)
		{
			return WeaponType.Bow;
		}
		if (weaponType == 2)
		{
			return WeaponType.Staff;
		}
		if (weaponType == 3)
		{
			return WeaponType.Book;
		}

		Debug.LogError("error" + baseId);
		return global::WeaponType.Invalid;
	}
	
	//卡牌类型解析规则
	public static CardType GetCardType(int baseId)
	{
		// Dividing 12345 by 10000 gives 1, which is UNIT. Ids from 600000 to 699999 give 60 to 69,
		// and the default branch maps these to FRAGMENT. A result of 3, and any other unlisted
		// value, gives INVALID.
		int cardType = baseId / 10000;		
		switch (cardType)
		{
		case 1:
			return CardType.UNIT;
		case 2:
			return CardType.EQUIP;
		case 4:		
			return CardType.MATERIAL;
		case 5:
			return CardType.TREASURE;
		case 7:
			return CardType.PROPERTY;
		default:
		{
			if (cardType/10 == 6)
			{
				return CardType.FRAGMENT;
			}
			else
			{
				return CardType.INVALID;
			}
		}
		}		
	}
	
	//武器类型解析规则
	public static WeaponType GetWeaponTypeByUnit(int unitTimeId)
	{
	    // Reads the CardType number from the player's owned unit card rather than from a base id.
	    int weaponType = PlayerController.Instance.GetUnitCard(unitTimeId).CardType;

		if (weaponType == 0)
		{
			return WeaponType.Sword;
		}
		if (weaponType == 1)
		{
			return WeaponType.Bow;
		}
		if (weaponType == 2)
		{
			return WeaponType.Staff;
		}
		if (weaponType == 3)
		{
			return WeaponType.Book;
		}

		Debug.LogError("error");
		return WeaponType.Invalid;
	}

	public static bool IsSystemUserId(int userId)
	{
		// True only for user ids from 100000000 to 199999999.
		if(userId / 100000000 == 1)
		{
			return true;
		}
		return false;
	}
}
