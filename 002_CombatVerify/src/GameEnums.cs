// Enums and constants that the game code uses and no other file defines.
public enum BatType
{
	PVE_ADVENTURE, PVE_ACTVITY, PVP_GOLD, PVP_ELIMINATION, PVP_LEVEL, SIMULATOR, GUIDE
}

// In battle order: CombatState compares them.
public enum BatSvPoint
{
	PreBattle, FmtEdit, BatStart, BatEnd, ItemDropEnd
}

public enum BackToUIPanel
{
	None, ChapterPane, ActivityPane, ArenaPane
}

// Names are the section keys of the asset list.
public enum AssetType
{
	avatar, scene, database
}

// NeedDownload is 0: parsed entries keep the default state.
public enum AssetAvailability
{
	NeedDownload = 0, BuildIn, Cached
}

public enum ArenaBattleType
{
	ARENA_GOLD, ARENA_ELIMINATION, ARENA_LEVEL, ARENA_PROMOTIONGAME, ARENA_RELEGATIONGAME
}

// The server's level_race: 1 promotion, 2 relegation (keep level).
public enum ArenaLvMatchType
{
	LEVEL_MATCH_NONE = 0, LEVEL_MATCH_PROM = 1, LEVEL_MATCH_KEEP = 2
}

// Indices into AvatarController.AnimNameInFBX.
public enum AvatarAnim
{
	IDLE, HITED, DIE, ATTACK, SP_ATTACK, PAS_ATTACK, MOVE, STATE_SIZE
}

public enum AvatarMoveAnim
{
	None, Blink, Jump, Dash, Run_Humanoid, Run_Tetrapod
}

// Slots of UnitBuff.Buffs: 0 own-side buffs, 4 the one list no buff fills (transform), 5 mark.
public enum BuffGroup
{
	ATTRI_UP = 0, IS_TRANSFOR_O_SKILL = 4, ON_BE_SIGNAL = 5
}

// Buff effect_type ids; the two transfer types take 309 and 310, after BUFF_TAG_SUMMON (308).
public enum EffectTypeEnum
{
	RESIST_ALL = 99, DAMAGE_HURT_TRANSFOR_CP = 309, DAMAGE_ATTACKER_TRANSFOR_HP = 310
}

// 14 is past BOOL_BUFF_MEM.Len: no buff sets a spore flag, so the check stays false.
public enum AdditionalTypeEnum
{
	IS_SPORE = 14
}

// REVIVE result param: 3 is a revive without buff (AvatarController revives on 1 and 3).
public enum BattleReportType
{
	CATION_PASSSKILL = 3
}

// In WeaponType order.
public enum BuffSpriteType
{
	ATK, RANGE, MAGIC, COUNTERATK
}

public class CharProperty
{
	// Equip limit meaning no job restriction: 4, past WeaponType 0..3 (TypeTotal).
	public enum JOB
	{
		ALL = 4
	}
}

// Material base id / 1000, in MaterialType order (ENCHANT, SUMMON).
public enum CARD_AND_EQUIP_ID_DEFINE
{
	STRENGTH_MATERIAL = 40, SUMMON_MATERIAL = 41
}

// mc_sns_message ids 1..6; 6 is also InvitationPane's share template.
public enum WeiboMsgType
{
	招募获得金卡 = 1, 战斗全部消灭, 战斗首次打败BOSS, 战斗首次击杀Epic级, 战斗获得Epic碎片, 战斗获得Epic武器或装备
}

public enum RetCode
{
	SUCCESS = 0
}

public enum ErrorType
{
	Normal = 0
}
