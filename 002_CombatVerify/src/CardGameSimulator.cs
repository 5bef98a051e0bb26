/*
 * Runs a battle test scene in place of the normal game. Its Start switches on SimulatorMode, so
 * shared coroutine calls run here, then loads resources and data. It builds only a simulator state
 * and a combat state and steps them with the same exit, enter and update cycle as CardGame. The
 * simulator state's IMGUI window either fetches a lineup from the server by user ID or lets the
 * tester place up to twelve units locally. Either path sets the combat type and switches to
 * combat.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class CardGameSimulator : MonoBehaviour
{
	private CardGameSimulator(){}
	
	bool mInitDone = false;
	GSBase mCurState;
	#region Static Members
	/// <summary>
	/// Read by CardGame.RunCoroutine and StopAllCoroutine to choose which object runs coroutines.
	/// </summary>
	public static bool SimulatorMode = false;
	static CardGameSimulator instance;
	/// <summary>
	/// Lets the simulator state hand a locally built lineup straight to the combat state.
	/// </summary>
	public CombatState GS_Combat
	{
		get{return mStates[(int)GameState.GS_COMBAT] as CombatState;}
	}
	public static CardGameSimulator Instance(){return instance;}
	#endregion

	/// <summary>
	/// Only the simulator and combat entries are filled.
	/// </summary>
	GSBase[] mStates = new GSBase[(int)GameState.GS_TOTAL];

	/// <summary>
	/// mInitDone stays false until the InitApp coroutine finishes, so Update and OnGUI wait through
	/// the loading frames.
	/// </summary>
	void Start ()
	{
		instance = this;
		SimulatorMode = true;

		GUIDebug.ShowBatUtil = true;

		StartCoroutine(InitApp());
	}

	/// <summary>
	/// Resource setup mirrors CardGame.InitResource but skips the loading-panel phases.
	/// </summary>
	IEnumerator InitApp ()
	{
		#region Init Running Environment
		//共用的声音资源
		SoundManager.Instance ().LoadSoundGroup (SoundManager.SoundGroup.Common);

		ResourceManager.Instance.Initialize ();
		yield return StartCoroutine (ResourceManager.Instance.UpdateInfoList ());
		yield return StartCoroutine (ResourceManager.Instance.InitDatatbase ());
		
		EffectManager.NewInstance ();
		NetworkManager.InitEncryption ();
		NetworkManager.Instance ().AddEventListener (PlayerController.Instance);
		#endregion
		
		// 初始化随机数种子
		UnityEngine.Random.seed = DateTime.Now.Millisecond;
		// Both generators draw their seeds from the time-seeded Random, so each run differs.
		RandomMaker.SkillRand.Init (UnityEngine.Random.Range (int.MinValue, int.MaxValue));
		RandomMaker.HandCardRand.Init (UnityEngine.Random.Range (int.MinValue, int.MaxValue));

		// States are created only after the database has loaded, since SimulatorState.Init reads
		// the base unit list.
		SimulatorState gsSimulator = new SimulatorState ();
		CombatState gsCombat = new CombatState ();
		
		NetworkManager.Instance ().AddEventListener (gsCombat);

		gsSimulator.Init ();
		gsCombat.Init ();

		// The simulator state is entered first.
		mStates[(int)GameState.GS_SIMULATOR] = gsSimulator;
		mStates [(int)GameState.GS_COMBAT] = gsCombat;

		mCurState = gsSimulator;
		mCurState.EnterState ();
		
		mInitDone = true;
	}

	/// <summary>
	/// A state switch takes effect before the frame's update, as in CardGame.
	/// </summary>
	void Update()
	{
		if (mInitDone) {
			if (mCurState.ReadyToSwitchState) {
				mCurState.ExitState ();
				mCurState = mStates[(int)mCurState.NextState];
				mCurState.EnterState ();
			}
			mCurState.UpdateState ();
		}

		// On Android, holding Escape quits at once, with no confirmation.
		if (Application.platform == RuntimePlatform.Android && Input.GetKey (KeyCode.Escape)) {
			GUIDebug.Log("Quit App");
			Application.Quit ();
		}
	}

	/// <summary>
	/// IMGUI drawing goes to the current state.
	/// </summary>
	void OnGUI()
	{
		if (mInitDone) {
			mCurState.OnGUI();
		}
	}
}

//战斗模拟器
class SimulatorState : GSBase
{
	/// <summary>
	/// Runs as the GS_SIMULATOR state.
	/// </summary>
	public SimulatorState ():base (GameState.GS_SIMULATOR){}
	
	#region Test
	/// <summary>
	/// Window rectangles are fixed from the screen size when the state is created. The first is
	/// 200×300, with its left edge 100 px left of centre and its top 150 px above centre.
	/// </summary>
	Rect mRectTyp1 = new Rect (Screen.width/2 - 100, Screen.height/2 - 150, 200, 300);
	Rect mRectTyp2 = new Rect (Screen.width/2 - 200, Screen.height/2 - 150, 400, 500);

	string mUID = "022";

	int mSimType;
	string[] SimTypeStr = new string[]{"Server","Local"};

	int mSelSlotIdx;
	/// <summary>
	/// Slot labels for the 4-column grid; each label shows "Empty" or the placed unit's name and
	/// tracks mSlotInfo at the same index.
	/// </summary>
	string[] SlotIdxStr = new string[]{
		"Empty", "Empty", "Empty",
		"Empty", "Empty", "Empty",
		"Empty", "Empty", "Empty",
		"Empty", "Empty", "Empty"
	};
	SimuUnitInfo[] mSlotInfo = new SimuUnitInfo[12];

	int mSelStarIdx;
	string[] StarIdxStr = new string[]{
		"全部","1星", "2星", "3星", "4星", "5星", "6星", "7星"
	};
	int mSelClassIdx;
	string[] ClassIdxStr = new string[]{
		"全部","剑", "弓", "奥术", "神术"
	};
	int mSelBaseIdIdx;
	int[] BaseIdStr;
	int mSelInfoIdx;
	string[] SelectableInfoStr;
	
	List<SimuUnitInfo> mAllInfoList = new List<SimuUnitInfo> ();
	List<SimuUnitInfo> mSelectableInfoList = new List<SimuUnitInfo> ();
	#endregion
	
	/// <summary>
	/// Character types are shifted by one so that index 0 of the class toolbar can mean all
	/// classes.
	/// </summary>
	public override void Init ()
	{
		foreach (DB_BaseUnit baseUnit in DBManager.Instance().GetBaseUnitList()) {
			mAllInfoList.Add (new SimuUnitInfo (baseUnit.char_id, baseUnit.char_name, baseUnit.star_level, baseUnit.char_type + 1));
		}
		// The initial filter differs from the default 0/0 selection, which forces FilterUnitInfo
		// to build SelectableInfoStr before the first OnGUI uses it.
		FilterUnitInfo (1, 1);
	}

	/// <summary>
	/// Restores the last user ID typed in this scene.
	/// </summary>
	public override void EnterState ()
	{
		ReadyToSwitchState = false;
		if (PlayerPrefs.HasKey ("SimUID")) {
			mUID = PlayerPrefs.GetString ("SimUID");
		}

		BackgroundControl.Instance ().Hide ();
		GUIDebug.ShowLoginUtil = true;

		GUIDebug.ShowBatUtil = false;
	}

	/// <summary>
	/// Reverses the debug panel flags set on entry.
	/// </summary>
	public override void ExitState ()
	{
		GUIDebug.ShowLoginUtil = false;

		GUIDebug.ShowBatUtil = true;
	}

	public override void UpdateState ()
	{

	}
	
	void StartBat(bool auto){
		BattleController.Instance.SetAutoBattleStatus(auto, true);
		// Grid row r covers slots 4r to 4r+3. Column 1 feeds attacker r and column 0 attacker r+3;
		// column 2 feeds defender r and column 3 defender r+3. Each assignment goes through the
		// implicit conversion, so an empty slot becomes a null unit.
		BatUserInfo.UnitInfo[] atkUnit = new BatUserInfo.UnitInfo[6];
		BatUserInfo.UnitInfo[] defUnit = new BatUserInfo.UnitInfo[6];

		//3, 0,4,1,5,2
		atkUnit[3] = mSlotInfo[0];
		atkUnit[0] = mSlotInfo[1];
		atkUnit[4] = mSlotInfo[4];
		atkUnit[1] = mSlotInfo[5];
		atkUnit[5] = mSlotInfo[8];
		atkUnit[2] = mSlotInfo[9];
		defUnit[0] = mSlotInfo[2];
		defUnit[3] = mSlotInfo[3];
		defUnit[1] = mSlotInfo[6];
		defUnit[4] = mSlotInfo[7];
		defUnit[2] = mSlotInfo[10];
		defUnit[5] = mSlotInfo[11];
		
		//公式顺序和显示顺序不一样，直接替换id
		//服务器协议0,1,2,3,4,5
		CombatState.CombatType = BatType.SIMULATOR;
		// The local lineup goes to the combat state before the switch, so combat starts with it
		// already set.
		CardGameSimulator.Instance ().GS_Combat.OnReqSimulatorEnemy(atkUnit, defUnit);
		SwitchToState (GameState.GS_COMBAT);
	}
	
	public override void OnGUI ()
	{
		// The window grows for the local editor, which needs room for the unit grid.
		GUILayout.BeginArea (mSimType == 0 ? mRectTyp1 : mRectTyp2);
		mSimType = GUILayout.Toolbar (mSimType, SimTypeStr);
		if (mSimType == 0) {
			GUILayout.BeginHorizontal ();
			GUILayout.Label ("UID:");
			mUID = GUILayout.TextField (mUID);
			GUILayout.EndHorizontal ();
			// Go and Auto differ only in the auto-battle flag passed. Each saves the ID, sends the
			// fetch request and switches to combat before any reply arrives.
			if (GUILayout.Button ("Go")) {
				PlayerPrefs.SetString ("SimUID", mUID);

				BattleController.Instance.SetAutoBattleStatus(false, true);
				CombatState.CombatType = BatType.SIMULATOR;
				
				//! 发送请求
				ArrayList parameter = new ArrayList (1);
				parameter.Add (mUID);
				NetworkManager.Instance ().SendRequest (NetRequestID.BackYard_SimulatorInfoGet, parameter);
				LoadingPanel.Instance().NewPhase();
				
				SwitchToState (GameState.GS_COMBAT);
			}
			if (GUILayout.Button ("Auto")) {
				PlayerPrefs.SetString ("SimUID", mUID);
				BattleController.Instance.SetAutoBattleStatus(true, true);
				CombatState.CombatType = BatType.SIMULATOR;
				
				//! 发送请求
				ArrayList parameter = new ArrayList (1);
				parameter.Add (mUID);
				NetworkManager.Instance ().SendRequest (NetRequestID.BackYard_SimulatorInfoGet, parameter);
				LoadingPanel.Instance().NewPhase();
				
				SwitchToState (GameState.GS_COMBAT);
			}
		} else {
			// Selecting a slot shows either the unit picker, for an empty slot, or the editor for
			// the unit placed there.
			mSelSlotIdx = GUILayout.SelectionGrid (mSelSlotIdx, SlotIdxStr, 4);
			SimuUnitInfo sInfo = mSlotInfo [mSelSlotIdx];
			
			GUILayout.BeginHorizontal ();
			GUILayout.BeginVertical ();
			if (sInfo == null) {
				// Both toolbars are drawn every frame; the list is rebuilt only when their values
				// change.
				FilterUnitInfo (GUILayout.Toolbar (mSelStarIdx, StarIdxStr), GUILayout.Toolbar (mSelClassIdx, ClassIdxStr));
				mSelInfoIdx = GUILayout.SelectionGrid (mSelInfoIdx, SelectableInfoStr, 5, GUILayout.Width (350));
			} else {
				sInfo.IsChieftain = GUILayout.Toggle (sInfo.IsChieftain, "Chieftain");
				GUILayout.BeginHorizontal ();
				GUILayout.Label ("Level:", GUILayout.Width (100));
				int tmpVal;
				// Edits apply only when the text parses as an int, so a field briefly left empty
				// or non-numeric keeps the old value.
				if (int.TryParse (GUILayout.TextField (sInfo.Lv.ToString ()), out tmpVal)) {
					sInfo.Lv = tmpVal;
				}
				GUILayout.EndHorizontal ();
				GUILayout.BeginHorizontal ();
				GUILayout.Label ("HpAdd:", GUILayout.Width (100));
				if (int.TryParse (GUILayout.TextField (sInfo.HpAdd.ToString ()), out tmpVal)) {
					sInfo.HpAdd = tmpVal;
				}
				GUILayout.EndHorizontal ();
				GUILayout.BeginHorizontal ();
				GUILayout.Label ("PowerAdd:", GUILayout.Width (100));
				if (int.TryParse (GUILayout.TextField (sInfo.PowerAdd.ToString ()), out tmpVal)) {
					sInfo.PowerAdd = tmpVal;
				}
				GUILayout.EndHorizontal ();
			}
			GUILayout.EndVertical ();

			if(GUILayout.Button(sInfo != null ? "删除" : "新建", GUILayout.Width(40), GUILayout.Height(70))){
				if(sInfo != null){
					mSlotInfo[mSelSlotIdx] = null;
					SlotIdxStr[mSelSlotIdx] = "Empty";
				}else if(mSelInfoIdx >= 0 && mSelInfoIdx < mSelectableInfoList.Count){
					// The copy gives the slot its own object, so editing it leaves the shared list
					// entry unchanged.
					mSlotInfo[mSelSlotIdx] = mSelectableInfoList[mSelInfoIdx].MakeCopy();
					SlotIdxStr[mSelSlotIdx] = mSlotInfo[mSelSlotIdx].Name;
				}
			}
			GUILayout.EndHorizontal ();

			if(GUILayout.Button("Go")){
				StartBat(false);
			}

			if (GUILayout.Button ("Auto")) {
				StartBat(true);
			}
		}
		GUILayout.EndArea ();
	}

	/// <summary>
	/// Index 0 of either filter means no filtering on that attribute.
	/// </summary>
	void FilterUnitInfo (int starLv, int ctype)
	{
		// Rebuilding only on a change keeps the per-frame OnGUI call cheap.
		if (starLv != mSelStarIdx || ctype != mSelClassIdx) {
			mSelStarIdx = starLv;
			mSelClassIdx = ctype;
			//过滤英雄
			mSelectableInfoList.Clear ();
			foreach (SimuUnitInfo si in mAllInfoList) {
				if (mSelStarIdx != 0 && si.StarLv != mSelStarIdx) {
					continue;
				}
				if (mSelClassIdx != 0 && si.ClassType != mSelClassIdx) {
					continue;
				}
				mSelectableInfoList.Add (si);
			}
			//Ready
			SelectableInfoStr = new string[mSelectableInfoList.Count];
			for (int i=0; i<mSelectableInfoList.Count; ++i) {
				SelectableInfoStr [i] = mSelectableInfoList [i].Name;
			}
		}
	}
}

/// <summary>
/// One unit as configured in the local simulator, carrying the database base id, name, star level
/// and shifted class type, plus the tester's edits.
/// </summary>
class SimuUnitInfo
{
	public int BaseId;
	public string Name;
	public int Lv = 1;
	public int StarLv;
	public int ClassType;
	public bool IsChieftain;
	public int HpAdd;
	public int PowerAdd;
	
	public SimuUnitInfo (int bid, string name, int slv, int ctype){
		BaseId = bid;
		Name = name;
		StarLv = slv;
		ClassType = ctype;
	}
	
	/// <summary>
	/// Creates a fresh instance from the base fields and carries over the HP and power bonuses and
	/// the chieftain flag.
	/// </summary>
	public SimuUnitInfo MakeCopy ()
	{
		return new SimuUnitInfo (BaseId, Name, StarLv, ClassType){ HpAdd = HpAdd, PowerAdd = PowerAdd, IsChieftain = IsChieftain };
	}
	
	/// <summary>
	/// Null stays null, so empty slots become empty positions. Base HP and power are sent as 0,
	/// with HpAdd and PowerAdd as their corrections; the chieftain flag picks unit type 1,
	/// otherwise 0.
	/// </summary>
	public static implicit operator BatUserInfo.UnitInfo (SimuUnitInfo info)
	{
		if (info != null) {
			return new BatUserInfo.UnitInfo (info.BaseId, info.Lv, 0, info.HpAdd, 0, info.PowerAdd, (UnitType)(info.IsChieftain ? 1 : 0));
		}
		return null;
	}
}
