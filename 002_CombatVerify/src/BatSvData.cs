/*
 * Plain data for a battle that can be saved and resumed; CSSaver writes the whole object to JSON,
 * so every public field here is what gets persisted.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BatSvData
{
		public string GUID; //本次战斗guid

		public bool AutoBattle;
	
		public BatSvPoint CurSavePoint;

		//当前战斗轮数(1 2 3)
		public int CurBatIndex;
		//战斗总轮数(1 2 3)
		public int TotalBatNum;
	
		//战斗类型
		public BatType BattleType;
		//战斗Id
		public int BattleSecId;
	
		public int CardSeed;
		public int CardRndNum;
		public int SkillSeed;
		public int SkillRndNum;
	
		//战斗对手的信息
		public List<BatUserInfo> BatUserInfoList;
		//结算信息
		public int[] DropItemNumEachBattle;
		public List<DropItem> DropItemList;
		//战斗统计信息
		public ArrayList BatStatistic;

		/// <summary>
		/// The empty parameterless constructor lets JsonMapper.ToObject create the instance before
		/// it fills the fields.
		/// </summary>
		public BatSvData ()
		{
	
		}
}
