/*
 * Plain data holder for three integer magic values after an upgrade.
 */
using UnityEngine;

public class Ret_CardUpgrade			// カードの育成
{
	public int magicLevel;
	public int magicAddHp;
	public int magicAddPower;
	
}
