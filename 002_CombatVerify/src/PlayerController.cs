using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;

public class PlayerController : SubjectBase, IPlayerDataNetListener
{
	/// <summary>
	/// Because this is true, ReqBindAccount sends no bind request of its own and only updates the
	/// in-memory account fields.
	/// </summary>
	public static readonly bool SDK_LOGIN = true;
	public const string SDK_Domain = "mobcard";
	/// <summary>
	/// SDK_UID and SDK_UKey are set only by GenLoginData, which also builds SDK_MCSS from them.
	/// </summary>
	public static int SDK_UID { get; private set; }
	public static string SDK_UKey { get; private set; }
	/// <summary>
	/// Session string shaped "uid_domain_timestamp_md5", where the last part is the MD5 of the
	/// first three parts joined with the key.
	/// </summary>
	public static string SDK_MCSS { get; private set; }
	
	// Dev acc login
	public static string UserAccountID { get; private set; }
	public static string UserAccountPwd { get; private set; }
	public static string UserAccountName { get; private set; }
	
	private const string DefautUserName = "Player";
	/// <summary>
	/// Each key stores a three-element string array in the order ID, password, name, written by
	/// SaveAccInfo and read back by ReloadLoginInfo and ClearAccInfo.
	/// </summary>
	private const string TAG_CUR_ACC = "CurAcc";
	private const string TAG_DEV_ACC = "DevAcc";
	/// <summary>
	/// Return code that OnReqBindAccount treats as "already bound", after which it reads the bound
	/// account's email out of the reply message.
	/// </summary>
	public const int ERR_HAS_BIND = 18;
	
	/// <summary>
	/// The numeric values line up with the 0/1/2 pay-type switches in the mall handlers: 0 deducts
	/// Crystal, 1 Gold, 2 Reputation.
	/// </summary>
	public enum PayType : int
	{
		Crystal = 0,
		Gold = 1,
		Reputation = 2,
	}
	
	/// <summary>
	/// True once a dev-account record has been saved, which Init does on first login when no custom
	/// account exists.
	/// </summary>
	public static bool HasTryGame {
		get { return PlayerPrefs.HasKey(TAG_DEV_ACC); }
	}
	public static bool HasCustomAccount {
		get { return PlayerPrefs.HasKey(TAG_CUR_ACC); }
	}
	/// <summary>
	/// Bound means a dev record exists and its first element, the account ID, is non-empty; the
	/// HasTryGame check runs first, so the read only happens when the key is present.
	/// </summary>
	public static bool HasBindAccount {
		get { 
			if (HasTryGame) {
				string[] devLoginData = PlayerPrefsX.GetStringArray(PlayerController.TAG_DEV_ACC, String.Empty, 3);
				return !string.IsNullOrEmpty(devLoginData[0]);
			}
			return false; 
		}
	}
	
	/// <summary>
	/// The current account takes priority over the dev account; when neither key exists, the three
	/// empty strings are copied in, so all three statics end up empty.
	/// </summary>
	public static void ReloadLoginInfo()
	{
		string[] curLoginData = new string[]{string.Empty,string.Empty,string.Empty};
		if (PlayerPrefs.HasKey(TAG_CUR_ACC))
			curLoginData = PlayerPrefsX.GetStringArray(TAG_CUR_ACC);
		else if (PlayerPrefs.HasKey(TAG_DEV_ACC))
			curLoginData = PlayerPrefsX.GetStringArray(TAG_DEV_ACC);
		// A stored array with fewer than three entries is ignored, and the previous static values
		// stay in place.
		if (curLoginData.Length >= 3) {
			UserAccountID = curLoginData[0];
			UserAccountPwd = curLoginData[1];
			UserAccountName = curLoginData[2];
		}
	}
	
	/// <summary>
	/// Changes memory only; nothing reaches PlayerPrefs until SaveAccInfo is called.
	/// </summary>
	public static void SetAccInfo(string uid, string pwd, string name)
	{
		UserAccountID = uid;
		UserAccountPwd = pwd;
		UserAccountName = name;
	}
	
	/// <summary>
	/// Saves the ID, pwd, and user name into player perfs.
	/// </summary>
	/// <param name='isDevAcc'>
	/// If false, there is a custom account previously, save as-is, do not affect dev account
	/// </param>
	public static void SaveAccInfo(bool isDevAcc)
	{
		// The three statics are written in ID, password, name order, and PlayerPrefs.Save flushes
		// them at once so a crash right after login keeps the record.
		PlayerPrefsX.SetStringArray(isDevAcc ? TAG_DEV_ACC : TAG_CUR_ACC, 
				new string[3]{UserAccountID, UserAccountPwd, UserAccountName});
		PlayerPrefs.Save();
	}
	
	/// <summary>
	/// The current-account record is always dropped. With keepDevAcc the statics are reloaded from
	/// the dev record; without it the dev record is deleted as well.
	/// </summary>
	public static void ClearAccInfo(bool keepDevAcc)
	{
		// The statics are blanked only when a current record existed; without one they keep their
		// values until the branch below overwrites or leaves them.
		if (PlayerPrefs.HasKey(TAG_CUR_ACC)) {
			UserAccountID = UserAccountPwd = UserAccountName = String.Empty;
			PlayerPrefs.DeleteKey(TAG_CUR_ACC);
		}
		if (keepDevAcc) {
			string[] devLoginData = PlayerPrefsX.GetStringArray(TAG_DEV_ACC, String.Empty, 3);
			UserAccountID = devLoginData[0];
			UserAccountPwd = devLoginData[1];
			UserAccountName = devLoginData[2];
		} else {
			PlayerPrefs.DeleteKey(TAG_DEV_ACC);
		}
		PlayerPrefs.Save();		
	}

	/// <summary>
	/// Called with the SDK's uid and key. A switch to a different non-zero uid clears the locally
	/// cached card data first, so the new user does not inherit it.
	/// </summary>
	public void GenLoginData(int uid, string ukey)
	{
		if (SDK_UID != 0 && uid != SDK_UID)
			CardsInfo.ClearLocalCardData();
		
		SDK_UID = uid;
		SDK_UKey = ukey;
		
		// Example: uid 1001 with timestamp T gives "1001_mobcard_T"; the hash below is
		// MD5("1001_mobcard_T_" + key), and SDK_MCSS becomes "1001_mobcard_T_" followed by that
		// hash.
		string rets = string.Format("{0}_{1}_{2}", SDK_UID, SDK_Domain, CardGame.ToSrvTimeStamp(DateTime.Now));
		string ret = CardGame.ComputeMD5(string.Format("{0}_{1}", rets, SDK_UKey));
		SDK_MCSS = string.Format("{0}_{1}", rets, ret);
	}
	
	/// <summary>
	/// The callback is set on NetworkManager before anything else, so it is in place for whatever
	/// reply follows.
	/// </summary>
	public void ReqBindAccount(string uid, string pwd, NetReqCallback callback)
	{
		NetworkManager.Instance().ReqCallback = callback;
		
		if (SDK_LOGIN) {
		} else {		
			// Non-SDK path: sends the device MAC address, the chosen ID and an MD5 of the
			// password, never the plain password.
			ArrayList tmp = new ArrayList();
			tmp.Add(NetworkManager.MacAddr);
			tmp.Add(uid);
			tmp.Add(CardGame.ComputeMD5(pwd));		
			NetworkManager.Instance().SendRequest(NetRequestID.Index_bindForTest, tmp);
		}
		// The name comes from the loaded player when Init has run, otherwise from the stored
		// account name; this runs whether or not a request was sent.
		SetAccInfo(uid, pwd, mPlayerModel != null? this.UserName:UserAccountName);
	}
	
	/// <summary>
	/// Success saves the pending account under the dev key. "Already bound" replaces the ID with
	/// the email found in the message and saves it with an empty password. Any other code blanks
	/// the ID and password in memory only.
	/// </summary>
	public void OnReqBindAccount(int retCode, string retMsg)
	{
		if (retCode == 0) {
			SaveAccInfo(true);
		} else if (retCode == ERR_HAS_BIND) {
			// Matches a local part of letters, digits, '_', '-' or '.', then '@', a domain label
			// and one or two dot-suffixes; only the first match is used.
			Regex reEmail = new Regex(@"([a-zA-Z0-9_\-\.]+)@([a-zA-Z0-9\-]+(\.[a-zA-Z]+){1,2})");
			MatchCollection mc = reEmail.Matches(retMsg);
			if (mc != null && mc.Count > 0 && mc[0].Success) {
				UserAccountID = mc[0].ToString();
				SetAccInfo(UserAccountID, String.Empty, mPlayerModel != null? this.UserName:UserAccountName);
				SaveAccInfo(true);
			}
		} else {
			SetAccInfo(String.Empty, String.Empty, mPlayerModel != null? this.UserName:UserAccountName);
		}
	}
	
	/// <summary>
	/// Updated only by OnReqSetGuideStep when the server accepts the step sent by SetGuideStep.
	/// </summary>
	public int FinishedGuideStep { get; private set; }
	
	/// <summary>
	/// Private, so Instance is the only way to obtain the controller.
	/// </summary>
	private PlayerController() 
	{	}
	
	private static PlayerController sInstance;
	public static PlayerController Instance {
		// Created on first access and reused afterwards.
		get { return sInstance ?? (sInstance = new PlayerController()); }
	}	
	
	/// <summary>
	/// Null until Init runs. UserInfo and every property built on it dereference this field.
	/// </summary>
	private PlayerModel mPlayerModel;

	// methods
	public int UserId {
		get { return UserInfo.id; }
	}
	
	/// <summary>
	/// The icon is stored in the server field named iron; ReqUserInfoUpdate sends it back under the
	/// same field.
	/// </summary>
	public int UserIconId {
		get { return UserInfo.iron; }
		set { UserInfo.iron = value; }
	}
	
	public string UserName {
		get { return UserInfo.name; }
		set { UserInfo.name = value; }
	}
	
	/// <summary>
	/// On a level increase the old level is recorded for the UI and the card capacity grows by the
	/// difference between the two levels' capacities. Example: capacity 50 at level 4 and 55 at
	/// level 6 adds 5 slots. A failed lookup counts as 0 capacity.
	/// </summary>
	public int UserLevel {
		get { return UserInfo.level; }
		private set { 
			if (value > UserLevel) {
				// This must happen before UserInfo.level is overwritten below, because both the
				// stored previous level and the old-capacity lookup read the current level.
				UIInfo.Instance().preUserLev = UserLevel;
				int oldMaxSlot = 0, newMaxSlot = 0;
				mc_user_level_defined_data lvDef;
				if (DBManager.Instance().FindUsrLevDefineData(UserInfo.level, out lvDef))
					oldMaxSlot = lvDef.card_capacity;
				if (DBManager.Instance().FindUsrLevDefineData(value, out lvDef))
					newMaxSlot = lvDef.card_capacity;
				
				// Capacity only ever grows here; a new level with equal or lower capacity leaves
				// MaxCardNum unchanged.
				if (newMaxSlot > oldMaxSlot)
					PlayerController.Instance.MaxCardNum += newMaxSlot - oldMaxSlot;
			}
			UserInfo.level = value;
			UserInfoPane.Instance().Level = value;
		}
	}
	
	/// <summary>
	/// After storing exp, the bar ratio is rebuilt from the level and the remaining exp to the next
	/// level. Example: level 3 gives maxExp 100 + 100*9 = 1000, and expNeedByUpgrade 400 gives a
	/// ratio of 0.6.
	/// </summary>
	public int UserExp {
		get { return UserInfo.exp; }
		private set { 
			UserInfo.exp = value; 
			float maxExp = (100 + 100 * Mathf.Pow(this.UserLevel, 2));
			// The ratio depends on expNeedByUpgrade rather than on the value just stored, so
			// callers update that field before assigning UserExp, as OnReqBattleDrops does.
			UserInfoPane.Instance().ExpRatio = (maxExp - UserInfo.expNeedByUpgrade) / maxExp;
		}
	}
	
	/// <summary>
	/// Throws a NullReferenceException if read before Init has created mPlayerModel.
	/// </summary>
	private User_InfoGet.nest_data.nest_user UserInfo { 
		get { return mPlayerModel.UserInfo; }
	}
			
	/// <summary>
	/// Builds the whole model from the server login payload. The order matters: server time, taken
	/// chapter rewards, the model itself, account save, equipment, materials, fragments, props,
	/// then units (which look up equipment), progress, formations and finally the events.
	/// </summary>
	public void Init(User_InfoGet.nest_data userInfo)
	{
		DateTime serverTime;
		// If the server time string does not parse, the client clock is simply not synced.
		if (DateTime.TryParse(userInfo.user.time, out serverTime))
			CardGame.SyncSrvTime(serverTime);
		
		// Cleared first so a second Init, after a re-login, does not keep the previous player's
		// chapter list.
		mChapterIdHasTakeReward.Clear();
		mChapterIdHasTakeReward.AddRange(userInfo.user.hasTakenChpAward);
		
		mPlayerModel = new PlayerModel(userInfo.user);
		
		// Assigning the value to itself runs the setter so the exp bar is drawn from the freshly
		// loaded values.
		UserExp = UserExp;
		
		UserAccountName = UserName;
		// With no custom account, the record is written to the dev key; otherwise the current
		// record is rewritten with the server's name.
		SaveAccInfo(!PlayerPrefs.HasKey(TAG_CUR_ACC));
		
		GUIDebug.FormatLog("GetUserInfo, UID:{2}, Name:{0}, LastSection:{1}", this.UserName, this.LastSectionID, this.UserId);
		
		// Init Card Data
		if (userInfo.userEquips != null) {
			// Equipment is loaded before units because the unit loop resolves equipped items
			// through GetEquipCard.
			foreach (User_InfoGet.nest_data.nest_userEquips data in userInfo.userEquips) {
				EquipCard eqCard = new EquipCard(data);
				mPlayerModel.EquipCards.Add(eqCard.EquipId, eqCard);
			}
		}
		if (userInfo.materials != null) {
			foreach (User_InfoGet.nest_data.nest_materials data in userInfo.materials) {
				MaterialCard matCard = new MaterialCard(data);
				mPlayerModel.MaterialCards.Add(matCard.MatId, matCard);
			}
		}
		if (userInfo.fragments != null) {
			foreach (User_InfoGet.nest_data.nest_fragments data in userInfo.fragments) {
				// Fragments are kept as (base id, count) pairs in a list rather than a dictionary.
				mPlayerModel.FragmentList.Add(new KeyValuePair<int, int>(data.id, data.number));
			}
		}
		if (userInfo.properties != null) {
			foreach (User_InfoGet.nest_data.nest_properties data in userInfo.properties) {
				mPlayerModel.PropItemList.Add( new PropItem(data.id, data.number) );
			}
		}
		
		// The card id is "baseId_timeId", and the time id becomes the key in UnitCards. Example:
		// "10005_123" gives base 10005 and key 123.
		int baseId = -1, timeId = -1;
		if (userInfo.userCards != null) {
			foreach (User_InfoGet.nest_data.nest_userCards card in userInfo.userCards) {
				String[] ids = card.id.Split('_');
				// A card whose id does not split into two integers is skipped without a warning.
				if (int.TryParse(ids[0], out baseId) && int.TryParse(ids[1], out timeId)) {
					UnitModel newCard = new UnitModel(timeId, baseId, card.level, default(Position), true) {
						PromotionLev = card.proLevel
					};
					newCard.InitLvExp(card.starLevel, card.level, card.exp);		
					newCard.UType = UnitType.Normal;
					newCard.InUsed = (card.status != 0);
					newCard.EnchantLevel = card.magicLevel;
					newCard.MaxHp = newCard.BaseHP = card.hp;
					newCard.Power = newCard.BasePower = card.power;
					
					// 装备处理
					String[] equips = card.equips.Split(';');
					// Each ';'-separated entry starts with a slot digit and ends with the
					// equipment's time id after the last '_'. Example: an entry starting '1' and
					// ending "_55" equips item 55 into slot 1.
					foreach (String ele in equips) {
						if (ele == null || ele.Length < 1)
							continue;
						// Only the first character is read as the slot, so slot numbers above 9
						// cannot be expressed in this format.
						int slot = ele[0] - '0';
						int eqId;
						if (int.TryParse(ele.Substring(ele.LastIndexOf('_') + 1), out eqId)) {
							EquipCard equipCard = this.GetEquipCard(eqId);
							newCard.EquipItem(equipCard, (EquipSlot)slot);
						}
					}
					// These are set after the equipment loop, so they take MaxHp and Power as they
					// stand once equipment is applied.
					newCard.Hp = newCard.MaxHp;
					newCard.OriginHp = newCard.MaxHp;
					newCard.OriginPower = newCard.Power;
					newCard.status = card.status;
					// A duplicate time id or a card with userId 0 is logged and dropped, which
					// keeps UnitCards.Add from seeing the same key twice.
					if (!mPlayerModel.UnitCards.ContainsKey(timeId) && card.userId != 0) {
						mPlayerModel.UnitCards.Add(timeId, newCard);
					} else {
						Debug.LogWarning(String.Format("Add UnitCard Fail. ID:{0}, BaseID:{1}", timeId, baseId));
					}
				}
			}
		}
		
		// load progress
		DBManager.Instance().InitSectionLimitInfo(UserInfo.cntSectionEnter, UserInfo.secStarLevel);
		
		// init battle formation units by conf string
		InitBattleFmt(mPlayerModel.DefFmtStr);
		// Formations are numbered 1 to 3; each one's units are handed to RoleStanceInfo for its
		// portraits.
		for (int i = 1; i <= 3; i++)
			RoleStanceInfo.Instance().InitPortraits(i, GetUnitsByFmtIndex(i));
		CardsInfo.Init();
		
		// Dispatch Event OnInitUserInfo
		CSEvent initEvt = new CSEvent(CSEventID.InitUserInfo);
		DispatchEvent(initEvt);
		CSEvent chapterProgressEvt = new CSEvent(CSEventID.InitChapterProgress);
		chapterProgressEvt.PushUserData<int>(mPlayerModel.UserInfo.lastSection);
		DispatchEvent(chapterProgressEvt);
	}	
	
	/// <summary>
	/// Only a successful reply moves FinishedGuideStep; a failure leaves the previous step in
	/// place.
	/// </summary>
	public void OnReqSetGuideStep(int retCode, int newStep)
	{
		if (retCode == 0) {
			FinishedGuideStep = newStep;
		}
	}
	
#region CardModule	
	
	/// <summary>
	/// Builds "base_time" pairs joined by commas. Example: bases [10001, 20003] and times [7, 9]
	/// give "10001_7,20003_9". Both lists must have the same length, indexed by timeIds.Count.
	/// </summary>
	public void RequestSellCards(List<int> timeIds, List<int> baseIds)
	{
		StringBuilder sb = new StringBuilder();
		for (int i = 0; i < timeIds.Count; i++) {
			sb.AppendFormat("{0}_{1},", baseIds[i], timeIds[i]);
		}
		// Removes the trailing comma; an empty selection sends an empty string.
		if (sb.Length > 1)
			sb.Remove(sb.Length - 1, 1);
		
		mArgs.Clear();
		mArgs.Add(sb.ToString());
		// mArgs layout for the reply: [0] id string, [1] time ids, [2] base ids.
		mArgs.Add(timeIds);	// pass for removing cards when response arrived
		mArgs.Add(baseIds); // pass for removing cards when response arrived
		NetworkManager.Instance().SendRequest(NetRequestID.Cards_Sell, mArgs);
	}
	
	/// <summary>
	/// The event carries the return code and, on success, the gold earned; sold cards are removed
	/// through the lists stored in mArgs by RequestSellCards.
	/// </summary>
	public void OnRequestSellCards(int retCode, int gold)
	{
		CSEvent ret = new CSEvent(CSEventID.Ret_UserSellCard);
		ret.PushUserData<int>(retCode);

		if (retCode == 0) {
			List<int> timeIds = (List<int>)mArgs[1];
			List<int> baseIds = (List<int>)mArgs[2];
			for (int i = 0; i < timeIds.Count; i++) {
				int timeId = timeIds[i];
				int baseId = baseIds[i];
				this.RemoveCard(timeId, baseId);
			}
			
			// update gold
			this.Gold += gold;
			ret.PushUserData<int>(gold);
		}

		DispatchEvent(ret);
	}
	
	/// <summary>
	/// For each consumed id, the collections are checked in order unit, equipment, material,
	/// treasure. A unit match skips the rest, while the other three are each checked on their own.
	/// The exp and proLevel arguments are not placed in the request.
	/// </summary>
	public void ReqCardUpgrade(int mainTimeId, int mainBaseId, List<int> usedCardTimeIds, 
			List<int> usedCardBaseIds, int level, int exp, int proLevel, int costGold)
	{
		UnitModel uCard = null;
		EquipCard eqCard = null;
		MaterialCard matCard = null;
		TreasureCard trsCard = null;
		StringBuilder sb = new StringBuilder();
		foreach (int id in usedCardTimeIds) {
			uCard = this.GetUnitCard(id);
			if (uCard != null) {
				sb.AppendFormat("{0},", uCard.BaseCard_Unit_Id);
				continue;
			}
			eqCard = this.GetEquipCard(id);
			if (eqCard != null) {
				sb.AppendFormat("{0},", eqCard.BaseCard_Equip_Id);
			}
			matCard = this.GetMaterialCard(id);
			if (matCard != null) {
				sb.AppendFormat("{0},", matCard.BaseCard_Mat_Id);
			}
			trsCard = GetTreasureCard(id);
			if (trsCard != null) {
				sb.AppendFormat("{0},", trsCard.BaseCard_Treasure_Id);
			}
		}
		// Drops the trailing comma left by the loop.
		sb.Remove(sb.Length - 1, 1);
		
		mArgs.Clear();
		// mArgs layout: [0] "mainBase_mainTime", [1] consumed base ids, [2] level, [3] main time
		// id, [4] consumed time ids, [5] consumed base ids, [6] gold cost; OnReqCardUpgrade reads
		// [3] to [6].
		mArgs.Add(String.Format("{0}_{1}", mainBaseId, mainTimeId));
		mArgs.Add(sb.ToString());
		mArgs.Add(level);
		mArgs.Add(mainTimeId);
		mArgs.Add(usedCardTimeIds);
		mArgs.Add(usedCardBaseIds);
		mArgs.Add(costGold);
		NetworkManager.Instance().SendRequest(NetRequestID.Cards_Upgrade, mArgs);		
	}
	
	/// <summary>
	/// On success, gold is deducted, the upgrade result is computed by the model from the main card
	/// and the consumed ids, the server's enchant bonuses are added to it, and the consumed cards
	/// are removed afterwards.
	/// </summary>
	public void OnReqCardUpgrade(int retCode, Ret_CardUpgrade enchant)
	{
		int id = (int)mArgs[3];
		List<int> timeIds = (List<int>)mArgs[4];
		List<int> baseIds = (List<int>)mArgs[5];
		
		CSEvent ret = new CSEvent(CSEventID.Ret_UserCardUpgrade);
		ret.PushUserData<int>(retCode);
		if (retCode == 0) {
			// deduct gold
			Gold -= (int)mArgs[6];
			
			object objCard;
			// Material cards are not handled by the switch, so upgrading one changes only gold and
			// the consumed cards.
			CardType cType = GetUserCardById(id, out objCard);
			PlayerModel.CardUpgradeInfo upInfo = null;
			switch (cType) {
			case CardType.UNIT:
				UnitModel unitCard = objCard as UnitModel;
				// update level exp power capacity
				upInfo = getUpGradeInfo(id, timeIds.ToArray());
				upInfo.HpTo += enchant.magicAddHp;
				upInfo.PowerTo += enchant.magicAddPower;
				unitCard.ApplyUpgradeInfo(upInfo);
				break;
			case CardType.EQUIP:
				EquipCard eqCard = objCard as EquipCard;
				upInfo = getUpGradeInfo(id, timeIds.ToArray());
				upInfo.HpTo += enchant.magicAddHp;
				upInfo.PowerTo += enchant.magicAddPower;
				eqCard.ApplyUpgradeInfo(upInfo);
				break;
			case CardType.TREASURE:
				TreasureCard treasureCard = objCard as TreasureCard;
				upInfo = getUpGradeInfo(id, timeIds.ToArray());
				upInfo.HpTo += enchant.magicAddHp;
				upInfo.PowerTo += enchant.magicAddPower;
				treasureCard.ApplyUpgradeInfo(upInfo);
				break;
			
			}
			
			// remove cards
			for (int i = 0; i < timeIds.Count; i++) {
				int timeId = timeIds[i];
				int baseId = baseIds[i];
				this.RemoveCard(timeId, baseId);
			}
			
			ret.PushUserData<Ret_CardUpgrade>(enchant);
		}
		
		DispatchEvent(ret);
	}
	
	/// <summary>
	/// Only consumed ids that are material cards contribute their base ids; any other id in the
	/// lists is still passed on for removal when the reply arrives.
	/// </summary>
	public void ReqCardCompose(int formulaId, List<int> usedTimeIds, List<int> usedBaseIds,
			int consumedFormulaId, int consumedFormulaNum, int consumedGold)
	{
		StringBuilder sb = new StringBuilder();
		foreach (int timeId in usedTimeIds) {
			if (mPlayerModel.MaterialCards.ContainsKey(timeId)) {
				MaterialCard m = mPlayerModel.MaterialCards[timeId];
				sb.Append(m.BaseCard_Mat_Id);
				sb.Append(',');
			}	
		}
		if (sb.Length > 1)
			sb.Remove(sb.Length - 1, 1);
		
		// mArgs layout: [0] formula, [1] material ids, [2] consumed formula id, [3] its count, [4]
		// time ids, [5] base ids, [6] gold cost.
		mArgs.Clear();
		mArgs.Add(formulaId);
		mArgs.Add(sb.ToString());
		mArgs.Add(consumedFormulaId);
		mArgs.Add(consumedFormulaNum);
		
		mArgs.Add(usedTimeIds);
		mArgs.Add(usedBaseIds);

		mArgs.Add(consumedGold);
		
		NetworkManager.Instance().SendRequest(NetRequestID.Cards_Compose, mArgs);
	}
	
	/// <summary>
	/// On success the consumed formula count is taken off fragments when it is a fragment type, the
	/// used cards are removed, gold is deducted, and the composed card is added and returned in the
	/// event.
	/// </summary>
	public void OnReqCardCompose(int retCode, Ret_CardCompose data)
	{
		CSEvent ret = new CSEvent(CSEventID.Ret_UserCardCompose);
		ret.PushUserData<int>(retCode);
		if (retCode == 0) {	
			// update fragment number
			int consumedFragId = (int)mArgs[2];
			int consumedFragNum = (int)mArgs[3];
			if (IDUtil.GetCardType(consumedFragId) == CardType.FRAGMENT) {
				// Passing the count negated makes UpdateFragNum subtract it and drop the entry
				// when nothing remains.
				this.UpdateFragNum(consumedFragId, -consumedFragNum);
			}
			
			List<int> timeIds = (List<int>)mArgs[4];
			List<int> baseIds = (List<int>)mArgs[5];
			for (int i = 0; i < timeIds.Count; i++) {
				RemoveCard(timeIds[i], baseIds[i]);
			}
			
			// deduct gold
			Gold -= (int)mArgs[6];
			
			List<DropItem> items = new List<DropItem>();
			items.Add( ObtainCardItem(data.id, data.level) );
			
			ret.PushUserData<List<DropItem>>(items);
		}
		
		DispatchEvent(ret);
	}
	
	/// <summary>
    /// 玩家信息更新，目前可以做玩家昵称、头像、性别的更新。
    /// </summary>
    /// <param name="activationCode">If null or empty, it will be ignored</param>
	public void ReqUserInfoUpdate(string activationCode)
    {
		Loading.Instance().Show();
		mArgs.Clear();
		mArgs.Add(UserInfo.name);
		mArgs.Add(UserInfo.iron);
		mArgs.Add(UserInfo.sex);
		if (!string.IsNullOrEmpty(activationCode))
			mArgs.Add(activationCode);
		
        NetworkManager.Instance().SendRequest(NetRequestID.User_InfoUpdate, mArgs);
    }
	
	/// <summary>
	/// On success the server's name, icon and gender are copied in and the name also becomes
	/// UserAccountName, which is not saved to PlayerPrefs here. Code 998 shows the activation-code
	/// error and leaves the naming panel open; other errors show a dialog and close it.
	/// </summary>
	public void OnReqUserInfoUpdate(int retCode, Ret_UserInfoUpdate ret)
	{
		Loading.Instance().Hide();
		if (retCode == 0) {
			UserAccountName = this.mPlayerModel.UserInfo.name = ret.name;
			this.mPlayerModel.UserInfo.iron = ret.icon;
			this.mPlayerModel.UserInfo.sex = ret.gender;
			CombatState.Instance.HideNamingPanel();
		} else if (retCode == 998) {
			// 兑换码有误
			MessageBox.ShowMessage(Localization.instance.Get("ActivationCode_err"));
		} else {
			ErrorCode.Instance().ShowErrorDialog(retCode);
			CombatState.Instance.HideNamingPanel();
		}		
	}
	
	public void RequestConsumeGiftCode(string giftCode)
	{
		mArgs.Clear();
		mArgs.Add(giftCode);
		NetworkManager.Instance().SendRequest(NetRequestID.User_ConsumeGiftCode, mArgs);		
	}
	
	/// <summary>
	/// Adds the gift's currencies through their setters so the pane updates, then adds each card;
	/// the event carries the whole payload on success.
	/// </summary>
	public void OnRequestConsumeGiftCode(int retCode, User_ConsumeGiftCode.nest_data data)
	{
		CSEvent ret = new CSEvent(CSEventID.Ret_ConsumeGiftCode);
		ret.PushUserData<int>(retCode);
		if (retCode == 0) {
			this.Gold += data.gold;
			this.Reputation += data.reputation;
			this.Crystal += data.crystal;
			foreach (User_ConsumeGiftCode.nest_data.nest_card card in data.cards) {
				this.ObtainCardItem(card.id, card.level);
			}
			ret.PushUserData<User_ConsumeGiftCode.nest_data>(data);
		}
		DispatchEvent(ret);
	}
	
	public void ReqDrawCardStart(int secId)
	{
		ArrayList args = new ArrayList();
		args.Add(secId);
		NetworkManager.Instance().SendRequest(NetRequestID.Section_DrawCardStart, args);
	}
	
	/// <summary>
	/// Converts the server items into DropItems of the given type, id and level; nothing is added
	/// to the player here.
	/// </summary>
	public void OnReqDrawCardStart(int retCode, Section_DrawCardStart.nest_data[] items)
	{
		CSEvent ret = new CSEvent(CSEventID.DrawCardStart);
		ret.PushUserData<int>(retCode);
		if (retCode == 0) {
			DropItem[] drops = new DropItem[items.Length];
			for (int i = 0; i < items.Length; i++) {
				drops[i] = new DropItem((DropType)items[i].type, items[i].id_number, items[i].level);
			}
			ret.PushUserData<DropItem[]>(drops);
		}
		DispatchEvent(ret);
	}
	
	/// <summary>
	/// Sends the indexes whose state is false. Example: [true, false, true, false] gives "1,3".
	/// </summary>
	public void ReqDrawCardEnd(bool[] delCardState, int cost)
	{
		string delInfo = String.Empty;
		for (int i = 0; i < delCardState.Length; i++) {
			if (delCardState[i] == false)
				delInfo += String.Format("{0},", i);
		}
		
		mArgs.Clear();
		// The Length > 1 check also handles a single index: "2," becomes "2", and an empty string
		// stays empty.
		mArgs.Add( delInfo.Length > 1 ? delInfo.Remove(delInfo.Length - 1) : delInfo ); // remove the trailing comma
		mArgs.Add(cost);
		NetworkManager.Instance().SendRequest(NetRequestID.Section_DrawCardEnd, mArgs);	
	}
	
	/// <summary>
	/// On success the battle save data is cleared, the crystal cost stored at mArgs[1] is deducted,
	/// and the chosen item is obtained and returned in the event.
	/// </summary>
	public void OnReqDrawCardEnd(int retCode, Section_DrawCardEnd.nest_data item)
	{
		CSEvent ret = new CSEvent(CSEventID.DrawCardEnd);
		ret.PushUserData<int>(retCode);
		if (retCode == 0) {
			CombatState.Instance.ClearBatSvData();
			// deduct crystal
			Crystal -= (int)mArgs[1];
			ret.PushUserData<DropItem>(this.ObtainItem(item.type, item.id_number, item.level));
		}
		DispatchEvent(ret);
	}
	
	/// <summary>
	/// The six strings are sent in parameter order, and the reply only reports a return code.
	/// </summary>
	public void RequestBugReport(string content, string gameId, string deviceType, string systemVersion, string gameVersion, string netType)
	{
		ArrayList args = new ArrayList();
		args.Add(content);
		args.Add(gameId);
		args.Add(deviceType);
		args.Add(systemVersion);
		args.Add(gameVersion);
		args.Add(netType);
		NetworkManager.Instance().SendRequest(NetRequestID.User_BugReport, args);
	}
	
	public void OnRequestBugReport(int retCode)
	{
		CSEvent ret = new CSEvent(CSEventID.Ret_BugReport);
		ret.PushUserData<int>(retCode);
			
		DispatchEvent(ret);
	}
	
	public void RequestTakeChapterAwards(int chapterId)
	{
		mArgs.Clear();
		mArgs.Add(chapterId);
		NetworkManager.Instance().SendRequest(NetRequestID.User_TakeChapterAwards, mArgs);
	}
	
	/// <summary>
	/// Filled from the login payload by Init and extended by each successful chapter-reward claim.
	/// </summary>
	private List<int> mChapterIdHasTakeReward = new List<int>();
	
	public bool HasTakenChpReward(int chapterId)
	{
		return mChapterIdHasTakeReward.Contains(chapterId);
	}
	
	/// <summary>
	/// mArgs[0] is the chapter id stored by RequestTakeChapterAwards; every reward is applied
	/// through ObtainItem and returned as DropItems.
	/// </summary>
	public void OnRequestTakeChapterAwards(int retCode, Ret_Chapter3StarReward[] data)
	{
		CSEvent ret = new CSEvent(CSEventID.Ret_UserTakeChapterAwards);
		ret.PushUserData<int>(retCode);
		if (retCode == 0) {
			mChapterIdHasTakeReward.Add((int)mArgs[0]);
			List<DropItem> lstItems = new List<DropItem>();
			foreach (Ret_Chapter3StarReward reward in data) {
				lstItems.Add(this.ObtainItem(reward.type, reward.id_number, reward.level));
			}
			ret.PushUserData<List<DropItem>>(lstItems);
		}
		DispatchEvent(ret);
	}
	
	public void SetGuideStep(int step)
	{
		ArrayList args = new ArrayList();
		args.Add(step);
		NetworkManager.Instance().SendRequest(NetRequestID.User_SetGuideStep, args);
	}
	
	/// <summary>
	/// A null payload is reported as code -1 with no further data; otherwise the four counters
	/// follow in the order new mail, mall, draw card, finished cultures.
	/// </summary>
	public void OnReqSrvUpdateMsg(int retCode, Ret_SrvUpdateMsg data)
	{
		CSEvent ret = new CSEvent(CSEventID.ServerUpdateMsg);
		ret.PushUserData<int>(data != null ? retCode : -1);
		if (data != null) {
			ret.PushUserData<int>(data.newMail);
			ret.PushUserData<int>(data.mallUpdate);
			ret.PushUserData<int>(data.drawCardUpdate);
			ret.PushUserData<int>(data.finishCulNum);
		}
		DispatchEvent(ret);
	}
	
	public void RequestUserNotice()
	{
		mArgs.Clear();
		mArgs.Add(this.UserId);
		NetworkManager.Instance().SendRequest(NetRequestID.User_NoticeGet, mArgs);
	}
	
	public void OnRequestUserNoticeGet(int retCode, Ret_UserNoticeGet.nest_data data)
	{
		CSEvent ret = new CSEvent(CSEventID.Ret_ReqUserNoticeGet);
		// As above, a null payload becomes -1 and the notice strings are pushed only when present.
		ret.PushUserData<int>(data != null ? retCode : -1);
		if (data != null)
			ret.PushUserData<string[]>(data.notice);
			
		DispatchEvent(ret);
	}
	
#region InfoGetter
	
	/// <summary>
	/// Counts units, equipment and materials only; treasures, props and fragments are left out of
	/// the storage total.
	/// </summary>
	public int CardNum {
		get { return mPlayerModel.UnitCards.Count + mPlayerModel.EquipCards.Count + mPlayerModel.MaterialCards.Count; }
	}
	
	/// <summary>
	/// Also raised by UserLevel on level-up, by store-slot drops and by the extend-store purchase.
	/// </summary>
	public int MaxCardNum {
		get { return mPlayerModel.UserInfo.maxCardNum; }
		set { mPlayerModel.UserInfo.maxCardNum = value; }
	}
	
	public int UnitCardNum {
		get { return mPlayerModel.UnitCards.Count; }
	}
	
	public int EquipCardNum {
		get { return mPlayerModel.EquipCards.Count; }
	}
	
	public int MaterialCount {
		get { return mPlayerModel.MaterialCards.Count; }
	}
	
	public int TreasureCount {
		get { return mPlayerModel.TreasureCards.Count; }	
	}
	
	public int FirendCount {
		get { return mPlayerModel.FriendList.Count; }
	}
	
	public int MailCount {
		get { return mPlayerModel.MailList.Count; }	
	}
	
	/// <summary>
	/// Sums each prop's Num, so this is a total quantity, not the number of distinct props.
	/// </summary>
	public int PropNum {
		get {
			int propCount = 0;
			foreach (PropItem p in mPlayerModel.PropItemList)
				propCount += p.Num;
			return propCount;
		}
	}
	
	/// <summary>
	/// Get upgrade info for imitation unit card
	/// </summary>
	/// <returns>The up grade info.</returns>
	/// <param name="timeId">Time identifier.</param>
	/// <param name="usrCardIds">Usr card identifiers.</param>
	public PlayerModel.CardUpgradeInfo getUpGradeInfo(int timeId, int[] usrCardIds)
	{			
		return mPlayerModel.getUpGradeInfo(timeId, usrCardIds);
	}
	
	/// <summary>
	/// Get compose info for imitation card
	/// </summary>
	/// <returns>The compose info.</returns>
	/// <param name="targetId">Target identifier.</param>
	public PlayerModel.ComposeInfo GetComposeInfo(int targetId)
	{			
		return mPlayerModel.GetComposeInfo(targetId);
	}
	
	/// <summary>
	/// SortedDictionary enumerators yield cards in ascending time-id order.
	/// </summary>
	public SortedDictionary<int, UnitModel>.Enumerator UnitEnumerator {
		get { return mPlayerModel.UnitCards.GetEnumerator(); }
	}
	
	/// <summary>
	/// Get UnitCard by id that unique in the player's container
	/// </summary>
	/// <returns>
	/// the UnitCard if found, otherwise null returned
	/// </returns>
	/// <param name='unitId'>
	/// Unit identifier.
	/// </param>
	public UnitModel GetUnitCard(int unitId)
	{
		return mPlayerModel.UnitCards.ContainsKey(unitId) ? mPlayerModel.UnitCards[unitId] : null;
	}
	
	public SortedDictionary<int, EquipCard>.Enumerator EquipEnumerator {
		get { return mPlayerModel.EquipCards.GetEnumerator();}
	}
	
	public EquipCard GetEquipCard(int eqId)
	{
		return mPlayerModel.EquipCards.ContainsKey(eqId) ? mPlayerModel.EquipCards[eqId] : null;
	}	
	
	public SortedDictionary<int, MaterialCard>.Enumerator MaterialEnumerator {
		get { return mPlayerModel.MaterialCards.GetEnumerator();}
	}
	
	public MaterialCard GetMaterialCard(int matId)
	{
		return mPlayerModel.MaterialCards.ContainsKey(matId) ? mPlayerModel.MaterialCards[matId] : null;
	}
	
	public SortedDictionary<int, TreasureCard>.Enumerator TreasureEnumerator {
		get { return mPlayerModel.TreasureCards.GetEnumerator(); }
	}
	
	public TreasureCard GetTreasureCard(int tId)
	{
		return mPlayerModel.TreasureCards.ContainsKey(tId) ? mPlayerModel.TreasureCards[tId] : null;
	}
	
	public TreasureCard[] EquipedTreasure {
		get { return mPlayerModel.EquipedTreasure; }
	}
	
	public List<TreasureCard> GetTreasureCards(TreasureType type)
	{
		List<TreasureCard> tList = new List<TreasureCard>();
		foreach (TreasureCard card in mPlayerModel.TreasureCards.Values) {
			if (card.TresType == type) {
				tList.Add(card);
			}
		}
		return tList;
	}
	
	public List<KeyValuePair<int, int>>.Enumerator FragmentEnumerator {
		get { return mPlayerModel.FragmentList.GetEnumerator(); }
	}
	
	/// <summary>
	/// Returns -1 for an unknown fragment rather than 0, and GetCardNumByBaseId passes that -1 on.
	/// </summary>
	public int GetFragNum(int fragId)
	{
		int idx = mPlayerModel.FragmentList.FindIndex(delegate(KeyValuePair<int, int> frag) {
			return fragId == frag.Key;	
		});
		
		if (idx < 0)
			return idx;
		else
			return mPlayerModel.FragmentList[idx].Value;
	}
	
	/// <summary>
	/// Sets an absolute count: a positive count replaces the pair in place, zero or less removes
	/// the pair, and an unknown id is never added.
	/// </summary>
	public void SetFragNum(int fragId, int num)
	{
		int idx = mPlayerModel.FragmentList.FindIndex(delegate(KeyValuePair<int, int> frag) {
			return fragId == frag.Key;	
		});
		
		// could be negative, when NOT found
		if (idx >= 0 && num > 0) {
			KeyValuePair<int, int> pair = mPlayerModel.FragmentList[idx];
			mPlayerModel.FragmentList[idx] = new KeyValuePair<int, int>(pair.Key, num);
		} else if (idx >= 0)
			mPlayerModel.FragmentList.RemoveAt(idx);
	}
	
	/// <summary>
	/// Applies a delta. A positive result moves the pair to the end of the list, a result of zero
	/// or less removes it, and an unknown id is appended only for a positive delta. Example: 5 held
	/// with -3 leaves 2; with -5 the pair is removed.
	/// </summary>
	public void UpdateFragNum(int fragId, int num)
	{
		int idx = mPlayerModel.FragmentList.FindIndex(delegate(KeyValuePair<int, int> frag) {
			return frag.Key == fragId;
		});
		
		// could be negative, when NOT found
		if (idx >= 0) {
			int total = mPlayerModel.FragmentList[idx].Value + num;
			if (total > 0) {
				mPlayerModel.FragmentList.RemoveAt(idx);
				mPlayerModel.FragmentList.Add(new KeyValuePair<int, int>(fragId, total));
			} else {
				mPlayerModel.FragmentList.RemoveAt(idx);
			}
		} else {
			if (num > 0)
				mPlayerModel.FragmentList.Add(new KeyValuePair<int, int>(fragId, num));
		}
	}
	
	public List<PropItem>.Enumerator PropItemEnumerator {
		get { return mPlayerModel.PropItemList.GetEnumerator(); }
	}
	
	/// <summary>
	/// Adds to an existing prop or appends a new one. The same num, even a negative one, goes into
	/// UIInfo.newPropNum, and a prop that reaches zero stays in the list.
	/// </summary>
	public void AddPropItem(int bid, int num)
	{
		PropItem prop = GetPropItem(bid);
		if (prop != null) {
			prop.Num += num;		
		} else {
			mPlayerModel.PropItemList.Add(new PropItem(bid, num));
		}
		
		UIInfo.Instance().newPropNum += num;
	}
	
	public PropItem GetPropItem(int bid)
	{
		return mPlayerModel.FindPropItemById(bid);
	}
	
	/// <summary>
	/// Decides the type from base_id / 10000. Example: 20015 gives 2 (equipment), and 620001 gives
	/// 62 (fragment). Heads not listed return INVALID.
	/// </summary>
	public static CardType GetCardTypeByBaseId(int base_id)
	{
		int head = base_id / 10000;
		switch (head) {
		case 1:
			return CardType.UNIT;
		case 2:
			return CardType.EQUIP;
		case 4:
			return CardType.MATERIAL;
		case 5:
			return CardType.TREASURE;
		case 61:
		case 62:
		case 64:
		case 65:
		case 67:
			return CardType.FRAGMENT;
		case 7:
			return CardType.PROPERTY;
		}
		return CardType.INVALID;
	}
	
	/// <summary>
	/// Only the first character is checked, so every id starting with '6' is a fragment. It works
	/// on "base_time" strings as well as on plain base ids.
	/// </summary>
	public static CardType GetCardTypeByBaseIdStr(string idStr)
	{
		if (String.IsNullOrEmpty(idStr))
			return CardType.INVALID;
		
		switch (idStr[0]) {
		case '1':
			return CardType.UNIT;
		case '2':
			return CardType.EQUIP;
		case '4':
			return CardType.MATERIAL;
		case '5':
			return CardType.TREASURE;
		case '6':
			return CardType.FRAGMENT;
		case '7':
			return CardType.PROPERTY;
		}
		return CardType.INVALID;
	}
	
	/// <summary>
	/// Looks in units, equipment, materials and treasures in that order and returns the first
	/// collection holding the time id.
	/// </summary>
	public CardType GetUserCardTypeById(int id)
	{
		if (this.GetUnitCard(id) != null) {
			return CardType.UNIT;
		} else if (this.GetEquipCard(id) != null) {
			return CardType.EQUIP;
		} else if (this.GetMaterialCard(id) != null) {
			return CardType.MATERIAL;
		} else if (this.GetTreasureCard(id) != null) {
			return CardType.TREASURE;
		}
		return CardType.INVALID;			
	}
	
	/// <summary>
	/// Same search order as GetUserCardTypeById, also returning the card object; cardRef is null
	/// with INVALID when nothing matches.
	/// </summary>
	public CardType GetUserCardById(int id, out object cardRef)
	{
		UnitModel uCard = this.GetUnitCard(id);
		if (uCard != null) {
			cardRef = uCard;
			return CardType.UNIT;
		}
			
		EquipCard eqCard = this.GetEquipCard(id);
		if (eqCard != null)	{
			cardRef = eqCard;
			return CardType.EQUIP;
		}
		
		MaterialCard matCard = this.GetMaterialCard(id);
		if (matCard != null) {
			cardRef = matCard;
			return CardType.MATERIAL;
		}
		
		TreasureCard trsCard = this.GetTreasureCard(id);
		if (trsCard != null) {
			cardRef = trsCard;
			return CardType.TREASURE;
		}
		
		cardRef = null;
		return CardType.INVALID;
	}
	
	/// <summary>
	/// Counts owned items sharing a base id. Props are counted as entries, not by their Num;
	/// fragments return the stored count, or -1 if none; other types log and return 0.
	/// </summary>
	public int GetCardNumByBaseId(int baseId)
	{
		int total = 0;
		switch (IDUtil.GetCardType(baseId)) {
		case CardType.UNIT:
			foreach (KeyValuePair<int, UnitModel> kvp in mPlayerModel.UnitCards) {
				if (kvp.Value.BaseCardId == baseId)
					total ++;
			}
			break;
		case CardType.EQUIP:
			foreach (KeyValuePair<int, EquipCard> kvp in mPlayerModel.EquipCards) {
				if (kvp.Value.BaseEqId == baseId)
					total ++;
			}			
			break;
		case CardType.MATERIAL:
			foreach (KeyValuePair<int, MaterialCard> kvp in mPlayerModel.MaterialCards) {
				if (kvp.Value.BaseCardId == baseId)
					total ++;
			}
			break;
		case CardType.TREASURE:
			foreach (TreasureCard card in mPlayerModel.TreasureCards.Values) {
				if (card.BaseId == baseId) total++;
			}
			break;
		case CardType.PROPERTY:
			foreach (PropItem card in mPlayerModel.PropItemList) {
				if (card.BaseId == baseId) total++;
			}
			break;
		case CardType.FRAGMENT:
			total = GetFragNum(baseId);
			break;
		default:
			Debug.Log("error:" + baseId);
			break;
		}
		return total;
	} 
	
	/// <summary>
	/// Accepts exactly "a_b" with both parts integers and length over 2. Example: "10001_7" gives
	/// 10001 and 7; "1_2_3" or "12" fail with both outputs -1 and a log line.
	/// </summary>
	public static bool ParseIDStr(string str, out int base_id, out int idOrNum)
	{
		if (str != null && str.Length > 2) {
			string[] substrs = str.Split('_');
			if (substrs.Length == 2) {
				if (int.TryParse(substrs[0], out base_id) && int.TryParse(substrs[1], out idOrNum)) {
					return true;
				}
			}
		}
		base_id = -1;
		idOrNum = -1;
		GUIDebug.FormatLog("ParseID Fail: {0}", str);
		return false;
	}
	
	/// <summary>
	/// Currency drops add their amount through the matching setter, so energy, action point and PVP
	/// token are clamped there. Card-like drops are handed to ObtainCardItem, which picks the type
	/// from the id prefix rather than from type. Unknown types return null.
	/// </summary>
	public DropItem ObtainItem(int type, string idStr, int level)
	{
		DropItem item = null;
		switch ((DropType)type) {
		case DropType.GOLD:
			item = new DropItem((DropType)type, idStr, level);
			this.Gold += item.Num;
			return item;
		case DropType.CRYSTAL:
			item = new DropItem((DropType)type, idStr, level);
			this.Crystal += item.Num;
			return item;
		case DropType.REPUTATION:
			item = new DropItem((DropType)type, idStr, level);
			this.Reputation += item.Num;		
			return item;
		case DropType.PVP_TOKEN:
			item = new DropItem((DropType)type, idStr, level);
			this.PvpToken += item.Num;			
			return item;
		case DropType.ACTION_POINT:
			item = new DropItem((DropType)type, idStr, level);
			this.ActionPoint += item.Num;
			return item;
		case DropType.ENERGY:
			item = new DropItem((DropType)type, idStr, level);
			this.Energy += item.Num;
			return item;
		case DropType.CARD_STORE_SLOT:
			item = new DropItem((DropType)type, idStr, level);
			this.MaxCardNum += item.Num;
			return item;
		
		case DropType.UNIT_CARD:
		case DropType.EQUIP_CARD:
		case DropType.MATERIAL_CARD:
		case DropType.TREASURE_CARD:
		case DropType.CARD_FRAGMENT:
		case DropType.PROPERTY_ITEM:
			return ObtainCardItem(idStr, level);
		}		
		return item;
	}
	
	/// <summary>
	/// Picks the type from the id's first character. Cards are inserted only when their time id is
	/// not already held, so a repeated drop keeps the existing card; fragments and props add
	/// item.Num to their counts. Every recognised item is recorded in CardsInfo.
	/// </summary>
	public DropItem ObtainCardItem(string idStr, int level)
	{
		DropItem item = null;
		switch (GetCardTypeByBaseIdStr(idStr)) {
		case CardType.UNIT:
			item = new DropItem(DropType.UNIT_CARD, idStr, level);
			if (!mPlayerModel.UnitCards.ContainsKey(item.Id)) {
				UnitModel uCard = new UnitModel(item.Id, item.BaseId, item.Level, Position.Invalid, true);
				mPlayerModel.UnitCards.Add(uCard.UnitId, uCard);
			}
			break;
		case CardType.EQUIP:
			item = new DropItem(DropType.EQUIP_CARD, idStr, level);
			if (!mPlayerModel.EquipCards.ContainsKey(item.Id)) {
				EquipCard eqCard = new EquipCard(item.Id, item.BaseId, item.Level);
				mPlayerModel.EquipCards.Add(eqCard.EquipId, eqCard);
			}
			break;
		case CardType.MATERIAL:
			item = new DropItem(DropType.MATERIAL_CARD, idStr, level);
			if (!mPlayerModel.MaterialCards.ContainsKey(item.Id)) {
				MaterialCard matCard = new MaterialCard(item.Id, item.BaseId);
				mPlayerModel.MaterialCards.Add(matCard.MatId, matCard);
			}
			break;
		case CardType.TREASURE:
			item = new DropItem(DropType.TREASURE_CARD, idStr, level);
			if (!mPlayerModel.TreasureCards.ContainsKey(item.Id)) {
				TreasureCard tresCard = new TreasureCard(item.Id, item.BaseId, item.Level);
				mPlayerModel.TreasureCards.Add(tresCard.TreasureId, tresCard);
			}
			break;
		case CardType.FRAGMENT:
			item = new DropItem(DropType.CARD_FRAGMENT, idStr, level);			
			this.UpdateFragNum(item.BaseId, item.Num);
			break;
		case CardType.PROPERTY:
			item = new DropItem(DropType.PROPERTY_ITEM, idStr, level);
			this.AddPropItem(item.BaseId, item.Num);
			break;					
		}
		
		if (item != null)
			CardsInfo.AddHavedCard(item.BaseId);
		return item;
	}
	
	/// <summary>
	/// Uses the integer prefix of baseId; fragments and props are not handled here. Removing a time
	/// id that is absent leaves the collections unchanged.
	/// </summary>
	private void RemoveCard(int timeId, int baseId)
	{
		switch (GetCardTypeByBaseId(baseId)) {
		case CardType.UNIT:
			UnitModel uCard = this.GetUnitCard(timeId);
			if (uCard != null) {
				// Weapon, armor and medal are unloaded and reported to CardsInfo before the unit
				// goes, so its equipment is released instead of staying marked as in use.
				EquipCard eqRemove = uCard.UnloadItem(EquipSlot.Weapon);
				if (eqRemove != null)
					CardsInfo.UnloadEquipCard(eqRemove.EquipId, eqRemove.BaseEqId);
				eqRemove = uCard.UnloadItem(EquipSlot.Armor);
				if (eqRemove != null)
					CardsInfo.UnloadEquipCard(eqRemove.EquipId, eqRemove.BaseEqId);
				eqRemove = uCard.UnloadItem(EquipSlot.Medal);
				if (eqRemove != null)
					CardsInfo.UnloadEquipCard(eqRemove.EquipId, eqRemove.BaseEqId);
			}
			mPlayerModel.UnitCards.Remove(timeId);
			break;
		case CardType.EQUIP:
			mPlayerModel.EquipCards.Remove(timeId);
			break;
		case CardType.MATERIAL:
			mPlayerModel.MaterialCards.Remove(timeId);
			break;
		case CardType.TREASURE:
			mPlayerModel.TreasureCards.Remove(timeId);
			break;
		}
	}
	
	//add for GM
	public void ReqAddCard(int baseId)
	{
		ArrayList args = new ArrayList();
		args.Add(baseId);
		NetworkManager.Instance().SendRequest(NetRequestID.Cards_Drop, args);
	}
	
	//add for GM
	public void OnReqAddCard(int retCode, Ret_DebugDropCard data)
	{
		int baseId, timeId;
		if (retCode == 0 && ParseIDStr(data.id, out baseId, out timeId)) {
			CardType type = GetCardTypeByBaseId(baseId);
			switch (type) {
			case CardType.UNIT:
				this.mPlayerModel.UnitCards.Add(timeId, new UnitModel(timeId, baseId, data.level, default(Position), true));
				break;
			case CardType.EQUIP:
				this.mPlayerModel.EquipCards.Add(timeId, new EquipCard(timeId, baseId, data.level));
				break;
			case CardType.MATERIAL:
				this.mPlayerModel.MaterialCards.Add(timeId, new MaterialCard(timeId, baseId));
				break;
			case CardType.TREASURE:
				break;
			case CardType.INVALID:
				break;
			default:
				break;
			}
		}
	}

#endregion InfoGetter

#endregion CardModule
	
#region Activation Code	
	
	public int activationCode {
		get { return mPlayerModel.activationCode; }
		set { mPlayerModel.activationCode = value; }	
	}
	
#endregion
	
#region Arena Info	
	
	public int PvpLevel {
		get { return mPlayerModel.PvpLevel; }
		set { mPlayerModel.PvpLevel = value; }
	}
	
	public float PvpWinRate {
		get { return mPlayerModel.PvpWinRate; }
		set { mPlayerModel.PvpWinRate = value; }
	}
	
	public int PvpReputation {
		get { return mPlayerModel.PvpReputation; }
		set { 
			mPlayerModel.PvpReputation = value;
			UserInfoPane.Instance().Prestige = value;
		}
	}
	
	public int MaxPvpReputation {
		get { return mPlayerModel.MaxPvpReputation; }
		set { mPlayerModel.MaxPvpReputation = value; }
	}
	
	/// <summary>
	/// Clamped to the range 0 to MaxPvpToken. Example: with a maximum of 10, assigning 13 stores 10
	/// and assigning -2 stores 0.
	/// </summary>
	public int PvpToken {
		get { return UserInfo.pvpToken; }
		set { UserInfo.pvpToken = value; 
			if (UserInfo.pvpToken > UserInfo.maxPvpToken) 
				UserInfo.pvpToken = UserInfo.maxPvpToken; 
			if (UserInfo.pvpToken < 0)
				UserInfo.pvpToken = 0;
		}
	}
	
	public int MaxPvpToken {
		get { return UserInfo.maxPvpToken; }
		set { UserInfo.maxPvpToken = value; }
	}
	
	public ArenaLvMatchType PvpLvMathType {
		get { return mPlayerModel.PvpLvMathType; }
		set { mPlayerModel.PvpLvMathType = value; }
	}
	
	/// <summary>
	/// 通过Arena信息主界面协议初始化PVP信息
	/// </summary>
	/// <param name="lv"></param>
	/// <param name="token"></param>
	/// <param name="winRate"></param>
	/// <param name="lvMatchType"></param>
	public void InitPvpInfo(int lv, int token, double winRate, int lvMatchType, int pvpReputation)
	{
		this.PvpLevel = lv;
		this.PvpToken = token;		
		this.PvpWinRate = (float)winRate;
		this.PvpReputation = pvpReputation;
		
		if (lvMatchType == (int)ArenaLvMatchType.LEVEL_MATCH_PROM) {
			this.PvpLvMathType = ArenaLvMatchType.LEVEL_MATCH_PROM;
		} else if (lvMatchType == (int)ArenaLvMatchType.LEVEL_MATCH_KEEP) {
			this.PvpLvMathType = ArenaLvMatchType.LEVEL_MATCH_KEEP;
		} else {
			this.PvpLvMathType = ArenaLvMatchType.LEVEL_MATCH_NONE;	
		}
	}
	
#endregion Arena Info
	
#region Battle Formation & Equipment	
	
	/// <summary>
	/// Time and base id of the card sent by ReqCardsFinishCulCard, kept so OnReqCardsFinishCulCard
	/// knows which card gets the experience.
	/// </summary>
	private int mCulCardTimeId;
	private int mCulCardBaseId;	
	/// <summary>
	/// Read-and-reset: the first read after OnReqBattleDrops raises the level returns true, and
	/// later reads return false until the next level-up.
	/// </summary>
	public bool HasLevelUped {
		get {
			bool rst = false;
			if (mHasLevelUped)
				rst = true;
			mHasLevelUped = false;
			return rst;
		} 
	}
	
	private bool mHasLevelUped = false;
	
	public int LastSectionID {
		get { return UserInfo.lastSection; }
		private set { UserInfo.lastSection = value; }
	}

	public UnitModel[] ServerSideBattleUnits {
		get { return mPlayerModel.BattleUnits; }
	}

	/// <summary>
	/// Shared argument list. Request methods refill it and handlers read it by index, so the
	/// handler always sees the most recent request that used it.
	/// </summary>
	ArrayList mArgs = new ArrayList();

	/// <summary>
	/// Converts the formation string into six unit ids by slot, with 0 for empty or unknown slots,
	/// and gives them to the model as the battle units.
	/// </summary>
	private void InitBattleFmt(string fmtStr)
	{
		int[] ids = new int[6];
		UnitModel[] units = GetUnitsByFmtStr(fmtStr);
		for (int i = 0; i < ids.Length; i++) {
			if (units[i] != null)
				ids[i] = units[i].UnitId;
		}
		mPlayerModel.ConfigBattleUnits(ids);
	}
	
	/// <summary>
	/// Each ';'-separated entry ends with a separator and a slot digit 1 to 6, which becomes index
	/// 0 to 5; what comes before it must parse as "base_time". Example: "10005_42:3" puts unit 42
	/// at index 2.
	/// </summary>
	UnitModel[] GetUnitsByFmtStr(string fmtStr)
	{
		UnitModel[] result = new UnitModel[6];
		if (!string.IsNullOrEmpty(fmtStr)) {
			int baseId = -1, timeId = -1, idx = -1;
			string[] uInfo = fmtStr.Split(';');
			foreach (string info in uInfo) {
				idx = info[info.Length - 1] - '1';
				if (ParseIDStr(info.Substring(0, info.Length - 2), out baseId, out timeId)) {
					result[idx] = GetUnitCard(timeId);
				}
			}
		}
		return result;
	}
	
	/// <summary>
	/// The battle units are rebuilt only when the index actually changes.
	/// </summary>
	public int DefaultFmtIndex {
		get { return mPlayerModel.DefFmtIndex; }
		set { 
			if (mPlayerModel.DefFmtIndex != value) {
				mPlayerModel.DefFmtIndex = value; 
				this.InitBattleFmt(mPlayerModel.DefFmtStr);
			}
		}
	}
	
	/// <summary>
	/// 根据阵型顺序号1-3获得对应阵型单位列表
	/// </summary>
	/// <returns>按照阵型顺序排列的单位数组</returns>
	/// <param name="fmtIdx">Index.</param>
	public UnitModel[] GetUnitsByFmtIndex(int fmtIdx)
	{
		return this.GetUnitsByFmtStr(mPlayerModel.GetFmtStr(fmtIdx - 1));	
	}
	
	/// <summary>
	/// 根据战斗顺序设置战斗阵型
	/// </summary>
	/// <param name="unitIds">按照阵型顺序排列的单位数组.</param>
	public void SetFmtStrByUnitIds(int fmtIdx, int[] unitIds)
	{
		StringBuilder sb = new StringBuilder();
		for (int i = 0; i < unitIds.Length; i++) {
			UnitModel u = this.GetUnitCard(unitIds[i]);
			if (u != null)
				sb.AppendFormat("{0}:{1};", u.BaseCard_Unit_Id, i + 1);
		}
		if (sb.Length > 0)
			sb.Remove(sb.Length - 1, 1);
		
		mPlayerModel.SetFmtStr(fmtIdx - 1, sb.ToString());
	}
	
	/// <summary>
	/// Queues the three formation strings, then one equipment string per non-zero unit in the
	/// current formations, and sends the buffer so both updates go out together.
	/// </summary>
	public void ReqBattleCfgUpdate()
	{
		StringBuilder tmpStr = new StringBuilder();
		// 阵型修改
		ArrayList args = new ArrayList();
		for (int i = 1; i <= 3; i++) {
			tmpStr.Remove(0, tmpStr.Length);
			int[] unitIds = RoleStanceInfo.Instance().GetFormation(i);
			for (int j = 0; j < 6; j++) {
				UnitModel unit = PlayerController.Instance.GetUnitCard(unitIds[j]); 
				if (unit != null) {
					tmpStr.AppendFormat("{0}:{1};", unit.BaseCard_Unit_Id, j + 1);
				}
			}
			// Trims the trailing ';'; a formation with no units is sent as an empty string.
			if (tmpStr.Length > 1)
				tmpStr.Remove(tmpStr.Length - 1, 1);
			
			args.Add(tmpStr.ToString());
		}
		NetworkManager.Instance().AppendRequestBuffer(NetRequestID.User_ChangeFormation, args);
			

		// 装备修改
		args = new ArrayList();
		List<int> fmtIds = RoleStanceInfo.Instance().GetFmtIds();
		foreach (int unitId in fmtIds) {
			tmpStr.Remove(0, tmpStr.Length);
			if (unitId != 0) {
				UnitModel card = GetUnitCard(unitId);
				if (card != null) {
					// Equipment string shape is "unit:weapon,armor,medal". A missing weapon leaves
					// the text right after ':' empty, for example "unit:,armor".
					tmpStr.AppendFormat("{0}:", card.BaseCard_Unit_Id);
					EquipCard weapon = card.GetEquipBySlot(EquipSlot.Weapon);
					if (weapon != null)
						tmpStr.AppendFormat("{0}", weapon.BaseCard_Equip_Id);
					EquipCard armor = card.GetEquipBySlot(EquipSlot.Armor);
					if (armor != null)
						tmpStr.AppendFormat(",{0}", armor.BaseCard_Equip_Id);
					EquipCard medal = card.GetEquipBySlot(EquipSlot.Medal);
					if (medal != null)
						tmpStr.AppendFormat(",{0}", medal.BaseCard_Equip_Id);
				}
				// A non-zero id with no matching card still adds an empty string to the list.
				args.Add(tmpStr.ToString());
			}
		}
		NetworkManager.Instance().AppendRequestBuffer(NetRequestID.Cards_ChangeEquip, args);
		
		NetworkManager.Instance().ProcessRequestBuffer();
	}
	
	/// <summary>
	/// With bufferReq the change waits in the request buffer for a later send, as ReqBattleDrops
	/// does; otherwise it is sent at once.
	/// </summary>
	public void ReqChangeFormation(bool bufferReq)
	{
		StringBuilder sb = new StringBuilder();
		ArrayList args = new ArrayList();
		for (int i = 1; i <= 3; i++) {
			sb.Remove(0, sb.Length);
			int[] unitIds = RoleStanceInfo.Instance().GetFormation(i);
			for (int j = 0; j < 6; j++){
				UnitModel unit = PlayerController.Instance.GetUnitCard(unitIds[j]); 
				if (unit != null) {
					sb.AppendFormat("{0}:{1};", unit.BaseCard_Unit_Id, j + 1);
				}
			}
			if (sb.Length > 1)
				sb.Remove(sb.Length - 1, 1);
			
			args.Add(sb.ToString());
		}
		
		if (bufferReq) {
			NetworkManager.Instance().AppendRequestBuffer(NetRequestID.User_ChangeFormation, args);
		} else {
			NetworkManager.Instance().SendRequest(NetRequestID.User_ChangeFormation, args);	
		}
	}
	
	/// <summary>
	/// On success the formations held by RoleStanceInfo become the model's formation strings, and
	/// only the default formation's units are made the battle units.
	/// </summary>
	public void OnReqChangeFormation(int retCode)
	{
		if (retCode != 0) {
			ErrorCode.Instance().ShowErrorDialog(retCode);
		} else {
			// update client formation data
			int[] fmt = null;
			for (int i = 1; i <= 3; i++) {
				fmt = RoleStanceInfo.Instance().GetFormation(i);
				this.SetFmtStrByUnitIds(i, fmt);
				if (i == this.DefaultFmtIndex)
					this.mPlayerModel.ConfigBattleUnits(fmt);
			}
		}
	}
	
	public void OnReqChangeEquip(int retCode)
	{
		if (retCode != 0) {
			ErrorCode.Instance().ShowErrorDialog(retCode);
		} 
	}
	
	public void OnReqChangeTreasure(int retCode)
	{
		if (retCode != 0) {
			ErrorCode.Instance().ShowErrorDialog(retCode);
		}	
	}
	
	/// <summary>
	/// Queues the formation, the current equipment and then the auto-equip request, so the server
	/// has the latest layout before choosing equipment.
	/// </summary>
	public void ReqAutoEquip()
	{
		StringBuilder sb = new StringBuilder();

		ArrayList args = new ArrayList();
		for (int i = 1; i <= 3; i++) {
			sb.Remove(0, sb.Length);
			int[] unitIds = RoleStanceInfo.Instance().GetFormation(i);
			for (int j = 0; j < 6; j++){
				UnitModel unit = PlayerController.Instance.GetUnitCard(unitIds[j]); 
				if (unit != null) {
					sb.AppendFormat("{0}:{1};", unit.BaseCard_Unit_Id, j + 1);
				}
			}
			if (sb.Length > 1)
				sb.Remove(sb.Length - 1, 1);
			
			args.Add(sb.ToString());
		}
		NetworkManager.Instance().AppendRequestBuffer(NetRequestID.User_ChangeFormation, args);
		
		sb.Remove(0, sb.Length);
		args = new ArrayList();
		List<int> fmtIds = RoleStanceInfo.Instance().GetFmtIds();
		foreach (int unitId in fmtIds) {
			sb.Remove(0, sb.Length);
			if (unitId != 0) {
				UnitModel card = GetUnitCard(unitId);
				if (card != null) {
					sb.AppendFormat("{0}:", card.BaseCard_Unit_Id);
					EquipCard weapon = card.GetEquipBySlot(EquipSlot.Weapon);
					if (weapon != null)
						sb.AppendFormat("{0}", weapon.BaseCard_Equip_Id);
					EquipCard armor = card.GetEquipBySlot(EquipSlot.Armor);
					if (armor != null)
						sb.AppendFormat(",{0}", armor.BaseCard_Equip_Id);
					EquipCard medal = card.GetEquipBySlot(EquipSlot.Medal);
					if (medal != null)
						sb.AppendFormat(",{0}", medal.BaseCard_Equip_Id);
				}
				args.Add(sb.ToString());
			}
		}
		
		NetworkManager.Instance().AppendRequestBuffer(NetRequestID.Cards_ChangeEquip, args);
		NetworkManager.Instance().AppendRequestBuffer(NetRequestID.Cards_AutoEquip, null);
		NetworkManager.Instance().ProcessRequestBuffer();
	}
	
	/// <summary>
	/// On success every unit's weapon, armor and medal are first unloaded and dropped from
	/// usedCardIds, then the server's assignments are applied, so units the server leaves out end
	/// up without equipment.
	/// </summary>
	public void OnReqAutoEquip(int retCode, Ret_AutoEquip[] data)
	{
		if (retCode == 0) {
			foreach (KeyValuePair<int, UnitModel> kvp in mPlayerModel.UnitCards) {
				EquipCard ec = kvp.Value.UnloadItem(EquipSlot.Weapon);
				if (ec != null)
					CardsInfo.usedCardIds.Remove(ec.EquipId);
				EquipCard ea = kvp.Value.UnloadItem(EquipSlot.Armor);
				if (ea != null)
					CardsInfo.usedCardIds.Remove(ea.EquipId);
				EquipCard em = kvp.Value.UnloadItem(EquipSlot.Medal);
				if (em != null)
					CardsInfo.usedCardIds.Remove(em.EquipId);					
			}
			foreach (Ret_AutoEquip autoInfo in data) {
				int baseId, timeId;
				if (ParseIDStr(autoInfo.id, out baseId, out timeId)) {
					// Each entry starts with a slot code and holds "base_time" from its third
					// character on. Example: "1_20003_88" equips equipment 88 as armor.
					string[] equips = autoInfo.equips.Split(';');
					foreach (string el in equips) {
						if (el != String.Empty) {
							UnitModel u = GetUnitCard(timeId);
							string el1 = el.Substring(2);
							int baseIdNew, timeIdNew;
							if (ParseIDStr(el1, out baseIdNew, out timeIdNew)) {
								// Only codes "0", "1" and "3" are mapped, to weapon, armor and
								// medal; other codes are ignored.
								switch (el.Substring(0, 1)) {
								case "0":
									EquipCard eqW = GetEquipCard(timeIdNew);
									if (eqW != null) {
										u.EquipItem(eqW, EquipSlot.Weapon);
										CardsInfo.usedCardIds.Add(eqW.EquipId);
									}
									break;
								case "1":
									EquipCard eqA = GetEquipCard(timeIdNew);
									if (eqA != null) {
										u.EquipItem(eqA, EquipSlot.Armor);
										CardsInfo.usedCardIds.Add(eqA.EquipId);
									}
									break;
								case "3":
									EquipCard eqM = GetEquipCard(timeIdNew);
									if (eqM != null) {
										u.EquipItem(eqM, EquipSlot.Medal);
										CardsInfo.usedCardIds.Add(eqM.EquipId);
									}							
									break;
								}	
							}
						}
					}				
				}
			}
		}
		// Dispatched whatever the return code, carrying only the code.
		CSEvent ev = new CSEvent(CSEventID.Ret_AutoEquip);
		ev.PushUserData<int>(retCode);
		DispatchEvent(ev);
	}
	
#endregion	
	
	
	/// <summary>
	/// Does nothing unless a battle index above 0 is set. The SectionEnd phase is logged before the
	/// verify log is read, so the log sent includes it.
	/// </summary>
	public void ReqBattleDrops()
	{	
		if (CombatState.Instance.CurBatIndex > 0) {
			// add log data
			CombatVerify.LogManager.Instance.LogPhase(CombatVerify.PhaseName.SectionEnd);

			// change formation first
			this.ReqChangeFormation(true);
			
			ArrayList args = new ArrayList();
			args.Add(CombatState.Instance.CurSecID);
			args.Add(CombatState.Instance.CurBatIndex);
			args.Add(CombatVerify.LogManager.Instance.GetVerifyLog());
			NetworkManager.Instance().SendRequest(NetRequestID.Section_DropGet, args);
		}
	}
	
	/// <summary>
	/// A higher server level raises UserLevel, resets energy and marks HasLevelUped. Then the
	/// remaining exp is stored before the exp gain runs its setter, rewards are applied, and a
	/// SectionUnlock event is sent only when the last section moves forward.
	/// </summary>
	public void OnReqBattleDrops(int retCode, Section_DropGet.nest_data drops)
	{
		if (retCode == 0 && drops != null) {
			if (drops.Lv > UserLevel) {
				UserLevel = drops.Lv;
				// Assignment runs right to left, so MaxEnergy is raised before Energy is clamped
				// to it. Example: level 8 gives 25 + 7 = 32 for both.
				Energy = MaxEnergy = 25 + (UserLevel - 1);
				mHasLevelUped = true;
			}
			
			UserInfo.expNeedByUpgrade = drops.nextLvExp;
			this.UserExp += drops.expGain;

			foreach(Section_DropGet.nest_data.nest_awards award in drops.awards) {
				ObtainItem(award.type, award.id_number, award.level);
			}
			
			if (drops.lastSection > LastSectionID) {
				LastSectionID = drops.lastSection;

				CSEvent ev = new CSEvent(CSEventID.SectionUnlock);
				ev.PushUserData<int>(drops.lastSection);
				DispatchEvent(ev);
			}
		}
		
		// The battle save point is recorded for every code except -1, failures included.
		if (retCode != -1)
			CombatState.Instance.SaveBatSvData(BatSvPoint.ItemDropEnd, false);
	}
	
	
#region PVP	
	
	/// <summary>
	/// 请求PVP主界面信息
	/// </summary>
	public void ReqPvpInfo()
	{
		NetworkManager.Instance().SendRequest(NetRequestID.Pvp_InfoGet, null);		
	}
	
	/// <summary>
	/// On success the PVP fields are refreshed and the payload is passed on; the event always
	/// starts with the return code.
	/// </summary>
	public void OnReqPvpInfo(int retCode, Pvp_InfoGet.nest_data info)
	{
		CSEvent ret = new CSEvent(CSEventID.UpdatePvpInfo);
		ret.PushUserData<int>(retCode);
		if (retCode == (int)RetCode.SUCCESS) {
			this.InitPvpInfo(info.level, info.token, info.winRate, info.level_race, info.reputation);
			ret.PushUserData<Pvp_InfoGet.nest_data>(info);
		}
		DispatchEvent(ret);
	}
	
	/// <summary>
	/// Updates PVP state while keeping the current reputation, then writes the previous win rate
	/// and match type back into info, so later readers of info see the values from before this
	/// result. Gold and reputation gains are added at the end.
	/// </summary>
	public void OnReqPvpResult(int retCode, string retMsg, Pvp_GameResult.nest_data info)
	{
		if (retCode == (int)RetCode.SUCCESS) {
			float oldWinRate = PvpWinRate;
			int oldLvMatchType = (int)PvpLvMathType;
			this.InitPvpInfo(info.level, info.token, info.winRate, info.level_race, this.PvpReputation);
			info.winRate = oldWinRate;
			info.level_race = oldLvMatchType;
			this.Gold += info.gold;
			this.PvpReputation += info.reputation;
		}	
	}
	
#endregion PVP
	
#region Activity
	public void ReqActivitySectionList()
	{
		NetworkManager.Instance().SendRequest(NetRequestID.Activity_SectionListGet, null);
	}
	
	/// <summary>
	/// The payload's lists and notice are pushed whatever the return code; only the database update
	/// is limited to success.
	/// </summary>
	public void OnReqActivitySectionList(int retCode, Activity_SectionListGet.nest_data secList)
	{
		// update related info
		if (retCode == (int)RetCode.SUCCESS) {
			DBManager.Instance().UpdateActivityInfo(secList.chapterList, secList.sectionList);
		}
		
		CSEvent ret = new CSEvent(CSEventID.UpdateActivitySectionList);
		ret.PushUserData<int>(retCode);
		ret.PushUserData<Activity_SectionListGet.nest_data.nest_sectionList[]>(secList.sectionList);
		ret.PushUserData<Activity_SectionListGet.nest_data.nest_chapterList[]>(secList.chapterList);
		ret.PushUserData<string>(secList.notice);
		
		DispatchEvent(ret);
	}
#endregion Activity
	
#region Dollars
	
	/// <summary>
	/// The total is paid cash plus gift cash. Increases go to cash; decreases come out of gift cash
	/// first and the rest from cash. Example: cash 100 and gift 30 set to 110 leave gift 10; set to
	/// 80 instead, cash becomes 80 and gift 0.
	/// </summary>
	public int Crystal {
		get { return UserInfo.cash + UserInfo.giftCash; }
		private set {
			int gap = value - this.Crystal;
			if (gap >= 0) {
				UserInfo.cash += gap;
			} else if (gap + UserInfo.giftCash >= 0) {
				UserInfo.giftCash += gap;
			} else {
				UserInfo.cash += gap + UserInfo.giftCash;
				UserInfo.giftCash = 0;
			}
			UserInfoPane.Instance().Crystal = this.Crystal;
		}
	}
	
	public int Gold {
		get { return UserInfo.gold; }
		private set { UserInfo.gold = value;
			UserInfoPane.Instance().Gold = this.Gold;
		}
	}
	
	public int Reputation {
		get { return UserInfo.score; }
		private set { UserInfo.score = value;
			UserInfoPane.Instance().Reputation = this.Reputation;
		}
	}
	
	/// <summary>
	/// Clamped to the range 0 to MaxEnergy.
	/// </summary>
	public int Energy {
		get { return UserInfo.energy; }
		set { UserInfo.energy = value; 
		  	if (UserInfo.energy > UserInfo.maxEnergy) UserInfo.energy = UserInfo.maxEnergy; 
		  	if (UserInfo.energy < 0) UserInfo.energy = 0; }
	}
	
	public int MaxEnergy {
		get { return UserInfo.maxEnergy; }
		private set { UserInfo.maxEnergy = value; }
	}
	
	/// <summary>
	/// Clamped to the range 0 to MaxActionPoint.
	/// </summary>
	public int ActionPoint {
		get { return UserInfo.exePower; }
		set { UserInfo.exePower = value; 
			if (UserInfo.exePower > UserInfo.maxExePower) UserInfo.exePower = UserInfo.maxExePower; 
			if (UserInfo.exePower < 0) UserInfo.exePower = 0; } 
	}
	
	public int MaxActionPoint {
		get { return UserInfo.maxExePower; }	
		private set { UserInfo.maxExePower = value; }
	}
	
#endregion
	
#region Mall(Shop)
	
	/// <summary>
	/// Requests the mall info list.
	/// </summary>
	public void ReqMallInfoList()
	{
		ArrayList args = new ArrayList();
		NetworkManager.Instance().SendRequest(NetRequestID.Mall_InfoGet, args);
	}
		
	public void OnReqMallInfoList(int retCode, Mall_InfoGet.nest_data mallInfo)
	{
		CSEvent ret = new CSEvent(CSEventID.Ret_UserMallInfoGet);
		ret.PushUserData<int>(retCode);
		if (retCode == (int)RetCode.SUCCESS) {
			DBManager.Instance().UpdateMallCardPackageInfo(mallInfo.cardPackage);
			ret.PushUserData<Mall_InfoGet.nest_data.nest_cardPackage[]>(mallInfo.cardPackage);
			ret.PushUserData<string>(mallInfo.notice);
		}
		DispatchEvent(ret);
	}		
	
	/// <summary>
	/// Requests the mall pay package.
	/// </summary>
	/// <param name='packageId'>
	/// Item identifier.
	/// </param>
	public void ReqMallPayPackage(int packageId)
	{
		ArrayList args = new ArrayList();
		args.Add(packageId);
		NetworkManager.Instance().SendRequest(NetRequestID.Mall_ConsumePackage, args);
	}
	
	/// <summary>
	/// On success the package's price is deducted by its configured pay type and each item is
	/// obtained. If the package is not found in the database, nothing is deducted and the event
	/// carries only the code.
	/// </summary>
	public void OnReqMallPayPackage(int retCode, int packageId, Mall_ConsumePackage.nest_data[] package)
	{
		CSEvent ret = new CSEvent(CSEventID.Ret_UserPayPackage);
		ret.PushUserData<int>(retCode);
		if (retCode == (int)RetCode.SUCCESS) {
			Mall_CardPackage info; 
			if (DBManager.Instance().FindMallPackageById(packageId, out info)) {			
				switch (info.pay_type) {
				case 0:
					Crystal -= info.price;
					break;
				case 1:
					Gold -= info.price;
					break;
				case 2:
					Reputation -= info.price;
					break;
				}
				List<DropItem> lstItems = new List<DropItem> ();
				for (int i = 0; i < package.Length; i++) {
					lstItems.Add( this.ObtainCardItem(package[i].id, package[i].level) );
				}
				ret.PushUserData<List<DropItem>>(lstItems);
			}
		} else {
			GUIDebug.Log("UserPayPackage Fail");
		}
		DispatchEvent(ret);
	}

	/// <summary>
	/// 请求购买功能
	/// </summary>
	/// <param name="functionId">
	/// Function identifier.
	/// </param>
	/// <param name="number">
	/// Number, 相关数值，例如充值金币的数量
	/// </param>
	/// <param name="payType">
	/// Pay type, 支付类型 0:钻石   1:金币  2:声望
	/// </param>
	public void ReqMallPayFunction(int functionId, int number, PayFuncType payType)
	{
		ArrayList args = new ArrayList();
		args.Add(functionId);
		args.Add(number);
		args.Add(payType);
		NetworkManager.Instance().SendRequest(NetRequestID.Mall_ConsumeFunction, args);
	}
	
	/// <summary>
	/// Deducts the configured price by pay type, then applies the effect. Gold and reputation grow
	/// by the configured number, the store limit grows directly in UserInfo, and energy, PVP token
	/// and action point take the server's new value through their clamping setters.
	/// </summary>
	public void OnReqMallPayFunction(int retCode, int payId, int newVal)
	{
		CSEvent ret = new CSEvent(CSEventID.Ret_UserPayFunction);
		ret.PushUserData<int>(retCode);
		if (retCode == (int)RetCode.SUCCESS) {
			mc_pay_function payInfo;
			if (DBManager.Instance().FindPayFuncById(payId, out payInfo)) {
				switch (payInfo.pay_type) {
				case 0:
					Crystal -= payInfo.price;
					break;
				case 1:
					Gold -= payInfo.price;
					break;
				case 2:
					Reputation -= payInfo.price;
					break;
				}
				
								
				switch ((PayFuncType)payInfo.type) {
				case PayFuncType.BUY_GOLD:
					Gold += payInfo.number;
					break;
				case PayFuncType.EXTEND_CARD_STORE:
					UserInfo.maxCardNum += payInfo.number;
					break;
				case PayFuncType.RESET_CARD:
					break;
				case PayFuncType.BUY_ENERGY:
					Energy = newVal;
					break;
				case PayFuncType.REVIVE:
					// The code is already known to be success here, so the revive is always called
					// with true.
					CombatState.Instance.BattleRevive(retCode == 0);
					break;
				case PayFuncType.CANCLE_CARD:
					break;
				case PayFuncType.BUY_REPUTATION:
					Reputation += payInfo.number;
					break;
				case PayFuncType.ADD_ACTIVITY:
					break;
				case PayFuncType.BUY_PVP_TOKEN:
					PvpToken = newVal;
					break;
				case PayFuncType.BUY_ACTION_POINT:
					ActionPoint = newVal;
					break;
				}
			}
			ret.PushUserData<int>(payInfo.number);
		}
		DispatchEvent(ret);		
	}
	
	
	/// <param name='payType'>
	/// 支付方式。0表示钻石购买；1表示金币购买 ；2表示声望购买
	/// </param>
	/// <param name='drawCardNum'>
	/// 一次购买抽卡次数，是大于或等于1的整数值
	/// </param>
	/// <param name='price'>
	/// 价格，单位是钻石或者金币或者声望
	/// </param>
	public void ReqMallPayDrawCard(PayType payType, int drawCardNum, int price)
	{
		// Replaces mArgs with a new list instead of clearing it: [0] pay type as int, [1] number
		// of draws, [2] unit price.
		mArgs = new ArrayList();
		mArgs.Add((int)payType);
		mArgs.Add(drawCardNum);
		mArgs.Add(price);
		NetworkManager.Instance().SendRequest(NetRequestID.Mall_DrawCard, mArgs);
	}
	
	public void OnReqMallPayDrawCard(int retCode, Mall_DrawCard.nest_data[] cards)
	{
		Loading.Instance().Hide();
		CSEvent ret = new CSEvent(CSEventID.Ret_UserPayDrawCard);
		ret.PushUserData<int>(retCode);
		if (retCode == (int)RetCode.SUCCESS) {
			int payType = (int)mArgs[0];
			int drawCardNum = (int)mArgs[1];
			int price = (int)mArgs[2];
			// The charge is draws times unit price. Example: 10 draws at 30 deducts 300 from the
			// currency chosen by pay type.
			int totalPrice = drawCardNum * price;
			switch (payType) {
			case 0:
				Crystal -= totalPrice;
				break;
			case 1:
				Gold -= totalPrice;
				break;
			case 2:
				Reputation -= totalPrice;
				break;
			}
			ret.PushUserData<Mall_DrawCard.nest_data[]>(cards);
		}
		// The drawn cards are added after the event: the reward cards tell a new card by the cards owned before
		DispatchEvent(ret);
		if (retCode == (int)RetCode.SUCCESS) {
			foreach (Mall_DrawCard.nest_data card in cards) {
				this.ObtainCardItem(card.id, card.level);
			}
		}
	}

#endregion Mall
	
#region PropMall	
	public void ReqPropertyItemList()
	{
		NetworkManager.Instance().SendRequest(NetRequestID.Mall_ReleasedPropertyGet, null);
	}
	
	public void OnReqPropertyItemList(int retCode, Ret_PropItemInfoList[] propItemList)
	{
		CSEvent ret = new CSEvent(CSEventID.Ret_PropertyItemList);
		ret.PushUserData<int>(retCode);
		if (retCode == (int)RetCode.SUCCESS) {		
			DBManager.Instance().UpdateMallPropItemInfo(propItemList);
			ret.PushUserData<Ret_PropItemInfoList[]>(propItemList);
		}
		DispatchEvent(ret);
	}
	
	/// <summary>
	/// Reqs the buy property item.
	/// </summary>
	/// <param name='pid'>
	/// Identifier.
	/// </param>
	/// <param name='num'>
	/// Number.
	/// </param>
	public void ReqBuyPropertyItem(int pid, int num)
	{	
		mArgs.Clear();
		mArgs.Add(pid);
		mArgs.Add(num);
		NetworkManager.Instance().SendRequest(NetRequestID.Mall_BuyPropertyCard, mArgs);
	}
	
	/// <summary>
	/// The event's DropItem uses the returned number as its level argument. The cost is unit price
	/// times quantity in the item's price type, then the quantity is added to props.
	/// </summary>
	public void OnReqBuyPropertyItem(int retCode, Ret_BuyPropItem ret)
	{
		CSEvent ev = new CSEvent(CSEventID.Ret_BuyPropertyItem);
		ev.PushUserData<int>(retCode);
		if (retCode == (int)RetCode.SUCCESS) {
			List<DropItem> lstItems = new List<DropItem>();
			lstItems.Add( new DropItem(DropType.PROPERTY_ITEM, ret.id, ret.number) );
			ev.PushUserData<List<DropItem>>(lstItems);
			
			Mall_PropItemInfo buyInfo;
			if (DBManager.Instance().FindPropItemInfo(ret.id, out buyInfo)) {
				switch (buyInfo.PayType) {
				case PriceType.Crystal:
					Crystal -= buyInfo.Price * ret.number;
					break;
				case PriceType.Gold:
					Gold -= buyInfo.Price * ret.number;
					break;
				case PriceType.Reputation:
					Reputation -= buyInfo.Price * ret.number;
					break;
				}
			}
			
			AddPropItem(ret.id, ret.number);
		}
		DispatchEvent(ev);
	}
	
	public void ReqUsePropertyItem(int propId)
	{
		mArgs.Clear();
		mArgs.Add(propId);
		NetworkManager.Instance().SendRequest(NetRequestID.Mall_ConsumeProperty, mArgs);
	}
	
	/// <summary>
	/// On success the used prop is reduced by one. The server returns the new absolute value, and
	/// the difference is passed as the drop amount so the stat lands on that value. Example: energy
	/// 12 with a returned 20 adds "8". The event carries the list, which stays empty on failure.
	/// </summary>
	public void OnReqUsePropertyItem(int retCode, Ret_UsePropItem ret)
	{
		CSEvent ev = new CSEvent(CSEventID.Ret_UsePropertyItem);
		ev.PushUserData<int>(retCode);
		List<DropItem> lstItems = new List<DropItem>();
		if (retCode == (int)RetCode.SUCCESS) {
			this.AddPropItem((int)mArgs[0], -1);
			switch ((PropItem.PropType)ret.type) {
			case PropItem.PropType.energy:
				lstItems.Add(ObtainItem((int)DropType.ENERGY, (ret.number - Energy).ToString(), 0));
				break;
			case PropItem.PropType.actionPiont:
				lstItems.Add(ObtainItem((int)DropType.ACTION_POINT, (ret.number - ActionPoint).ToString(), 0));
				break;
			case PropItem.PropType.pvpToken:
				lstItems.Add(ObtainItem((int)DropType.PVP_TOKEN, (ret.number - PvpToken).ToString(), 0));
				break;
			case PropItem.PropType.storeSlot:
				lstItems.Add(ObtainItem((int)DropType.CARD_STORE_SLOT, (ret.number - MaxCardNum).ToString(), 0));
				break;
			case PropItem.PropType.cardPack:
				lstItems.Add(ObtainCardItem(ret.id, ret.level));
				break;
			}
		}		
		ev.PushUserData<List<DropItem>>(lstItems);
		DispatchEvent(ev);
	}
		
#endregion PropMall
	
#region PrestigeShop
	
	/// <summary>
	/// Reqs the prestige shop list: Pvp_MallInfoGet
	/// </summary>
	public void ReqPrestigeShopList()
	{
		ArrayList args = new ArrayList();
		args.Add(this.UserId);
		NetworkManager.Instance().SendRequest(NetRequestID.Pvp_MallInfoGet, args);
	}

	
	/// <summary>
	/// The payload is read whatever the return code.
	/// </summary>
	public void OnReqPrestigeShopList(int retCode, Pvp_MallInfoGet.nest_data data)
	{
		CSEvent ret = new CSEvent(CSEventID.Ret_ReqPrestigeShopList);
		ret.PushUserData<int>(retCode);
		ret.PushUserData<Pvp_MallInfoGet.nest_data.nest_mallInfo[]>(data.mallInfo);
		ret.PushUserData<int>(data.nextRefreshTime);
		DispatchEvent(ret);
	}
	
	/// <summary>
	/// Reqs the prestige shop buy.
	/// </summary>
	/// <param name='itemPos'>
	/// Item position.
	/// </param>
	/// <param name='repCost'>
	/// Rep cost.
	/// </param>
	public void ReqPrestigeShopBuy(int itemPos, int repCost)
	{
		mArgs.Clear();
		mArgs.Add(itemPos);
		mArgs.Add(this.UserId);
		mArgs.Add(repCost);
		NetworkManager.Instance().SendRequest(NetRequestID.Pvp_BuyFromMall, mArgs);
	}
	
	
	/// <summary>
	/// mArgs[2] is read before the code check; the reputation cost is deducted and the bought card
	/// obtained only on success.
	/// </summary>
	public void OnReqPrestigeShopBuy(int retCode, Ret_PvpBuyFromMall.nest_data data)
	{
		CSEvent ret = new CSEvent(CSEventID.Ret_ReqPrestigeShopBuy);
		ret.PushUserData<int>(retCode);
		int repCost = (int)mArgs[2];
		if (retCode == (int)RetCode.SUCCESS) {
			this.PvpReputation -= repCost;
			DropItem item = this.ObtainCardItem(data.id, data.level);
			ret.PushUserData<DropItem>(item);
		}
		DispatchEvent(ret);
	}
	
	/// <summary>
	/// Reqs the prestige shop refresh.
	/// </summary>
	/// <param name='cost'>
	/// Cost.
	/// </param>
	public void ReqPrestigeShopRefresh(int cost)
	{
		mArgs.Clear();
		mArgs.Add(this.UserId);
		mArgs.Add(cost);
		NetworkManager.Instance().SendRequest(NetRequestID.Pvp_PayForRefreshMall, mArgs);
	}
	
	
	/// <summary>
	/// The refresh cost stored at mArgs[1] is paid in Crystal.
	/// </summary>
	public void OnReqPrestigeShopRefresh(int retCode, Pvp_MallInfoGet.nest_data data)
	{
		CSEvent ret = new CSEvent(CSEventID.Ret_ReqPrestigeShopRefresh);
		ret.PushUserData<int>(retCode);
		if (retCode == (int)RetCode.SUCCESS) {
			this.Crystal -= (int)mArgs[1];
			ret.PushUserData<Pvp_MallInfoGet.nest_data.nest_mallInfo[]>(data.mallInfo);
			ret.PushUserData<int>(data.nextRefreshTime);
		}
		DispatchEvent(ret);
	}

#endregion PrestigeShop
	
#region Culture Module
	
	public int CulCardSlotNum {
		get { return UserInfo.culNum; }
		set { UserInfo.culNum = value; }
	}
	
	public void ReqCardsGetCulCards()
	{
		NetworkManager.Instance().SendRequest(NetRequestID.Cards_GetCulCards, null);
	}
	
	public void OnReqCardsGetCulCards(int retCode, Ret_CardsGetCulCards.nest_data.nest_cardInfo[] data)
	{
		CSEvent ret = new CSEvent(CSEventID.Ret_ReqCardsGetCulCards);
		ret.PushUserData<int>(retCode);
		ret.PushUserData<Ret_CardsGetCulCards.nest_data.nest_cardInfo[]>(data);
		DispatchEvent(ret);
	}

	public void ReqCardsStartCulCard(string cardId)
	{
		ArrayList list = new ArrayList();
		list.Add(cardId);
		list.Add(UserId);
		NetworkManager.Instance().SendRequest(NetRequestID.Cards_startCulCard, list);
	}
	
	public void OnReqCardsStartCulCard(int retCode, Ret_CardsStartCulCard.nest_data data)
	{
		CSEvent ret = new CSEvent(CSEventID.Ret_ReqCardsStartCulCard);
		ret.PushUserData<int>(retCode);
		ret.PushUserData<Ret_CardsStartCulCard.nest_data>(data);
		DispatchEvent(ret);
	}
	
	public void ReqCardsCancelCulCard(string cardId)
	{
		ArrayList list = new ArrayList();
		list.Add(cardId);
		list.Add(UserId);
		NetworkManager.Instance().SendRequest(NetRequestID.Cards_CancelCulCard, list);
	}
	
	public void OnReqCardsCancelCulCard(int retCode)
	{
		CSEvent ret = new CSEvent(CSEventID.Ret_ReqCardsCancelCulCard);
		ret.PushUserData<int>(retCode);
		DispatchEvent(ret);
	}
	
	public void ReqCardsPayforCulCD(string cardId)
	{
		ArrayList list = new ArrayList();
		list.Add(cardId);
		list.Add(UserId);
		NetworkManager.Instance().SendRequest(NetRequestID.Cards_payforCulCD, list);
	}
	
	/// <summary>
	/// The cost is pushed into the event even on failure; Crystal changes only on success.
	/// </summary>
	public void OnReqCardsPayforCulCD(int retCode, int cryStalCost)
	{
		CSEvent ret = new CSEvent(CSEventID.Ret_ReqCardspayforCulCD);
		ret.PushUserData<int>(retCode);
		ret.PushUserData<int>(cryStalCost);
		if (retCode == (int)RetCode.SUCCESS) {
			Crystal -= cryStalCost;			
		}
		DispatchEvent(ret);
	}
	
	/// <summary>
	/// The card's ids are kept in fields for the reply, and the request sends them as "base_time".
	/// </summary>
	public void ReqCardsFinishCulCard(int baseCardId, int timeId)
	{
		mCulCardBaseId = baseCardId;
		mCulCardTimeId = timeId;
		ArrayList list = new ArrayList();
		list.Add(baseCardId.ToString() + "_" + timeId.ToString());
		list.Add(UserId);
		NetworkManager.Instance().SendRequest(NetRequestID.Cards_finishCulCard, list);
	}
	
	/// <summary>
	/// The experience goes to the card stored by ReqCardsFinishCulCard in the collection that
	/// matches its type. The level pushed is the card's level after the gain, or 0 on failure or
	/// for other types.
	/// </summary>
	public void OnReqCardsFinishCulCard(int retCode, int getExp)
	{
		CSEvent ret = new CSEvent(CSEventID.Ret_ReqCardsfinishCulCard);
		ret.PushUserData<int>(retCode);
		ret.PushUserData<int>(getExp);
		int RetLevel = 0;
		if(retCode == (int)RetCode.SUCCESS){
			CardType culCardType = IDUtil.GetCardType(mCulCardBaseId);
			switch(culCardType){
				case CardType.UNIT:
					UnitModel culCardUnit = Instance.GetUnitCard(mCulCardTimeId);
					culCardUnit.AddExp(getExp);
					RetLevel = culCardUnit.Level;
					break;
				case CardType.EQUIP:
					EquipCard culCardEquip = Instance.GetEquipCard(mCulCardTimeId);
					culCardEquip.AddExp(getExp);
					RetLevel = culCardEquip.Level;
					break;
				case CardType.TREASURE:
					TreasureCard culCardTreasure = Instance.GetTreasureCard(mCulCardTimeId);
					culCardTreasure.AddExp(getExp);
					RetLevel = culCardTreasure.Level;
					break;
			}
		}
		ret.PushUserData<int>(RetLevel);
		DispatchEvent(ret);
	}
	
	public void ReqCardsAddCulSlot()
	{
		ArrayList list = new ArrayList();
		list.Add(UserId);
		NetworkManager.Instance().SendRequest(NetRequestID.Cards_addCulSlot, list);
	}
	
	/// <summary>
	/// On success the crystal cost is paid and one slot is added; the event also reports the cost
	/// on failure.
	/// </summary>
	public void OnReqCardsAddCulSlot(int retCode, int cryStalCost)
	{
		CSEvent ret = new CSEvent(CSEventID.Ret_ReqCardsaddCulSlot);
		ret.PushUserData<int>(retCode);
		ret.PushUserData<int>(cryStalCost);
		if (retCode == (int)RetCode.SUCCESS){
			Crystal -= cryStalCost;
			CulCardSlotNum ++;
		}
		DispatchEvent(ret);
	}
	
#endregion Culture Module
	
#region Friend Module
	
	public int InviteFriendCode {
		get { return this.UserInfo.inviteCode; }
	}
	
	public string InviteFriendReward {
		get { return this.UserInfo.inviteFrdRwd; }
	}
	
	public int InviteFriendNum {
		get { return this.UserInfo.inviteFriendsNum; }
	}
 
	#region SNSProperties
	public string SNSUserName {
		get { return this.UserInfo.snsUserName; }
	}
	
	public int SNSPlatformId {
		get { return this.UserInfo.snsPlatformId; }
	}
	
	public string SNSToken {
		get { return this.UserInfo.snsToken; }
	}
	
	public string SNSTokenSecret {
		get { return this.UserInfo.snsTokenSecret; }
	}
	#endregion

	public List<Friend_Get.nest_data>.Enumerator FriendEnumerator {
		get { return mPlayerModel.FriendList.GetEnumerator(); }
	}
	
	public int FriendNum {
		get { return mPlayerModel.FriendList.Count; }
	}
	
	public Friend_Get.nest_data GetFriendInfo(int friendId)
	{
		return mPlayerModel.FriendList.Find(delegate(Friend_Get.nest_data i) {
			return i.friendId == friendId;
		});
	}
	
	public List<MailInfo>.Enumerator MailEnumerator {
		get { return mPlayerModel.MailList.GetEnumerator(); }
	}
	
	public MailInfo GetMailInfo(int mailId)
	{
		return mPlayerModel.MailList.Find(delegate(MailInfo i) {
			return i.ID == mailId;
		});		
	}
	
	/// <summary>
	/// Requests the mail list.
	/// </summary>
	public void RequestMailList()
	{
		ArrayList args = new ArrayList();
		NetworkManager.Instance().SendRequest(NetRequestID.Mail_Get, args);
	}
		
	/// <summary>
	/// The local list is rebuilt only on success, then sorted newest first by SendTime. List.Sort
	/// is not stable, so mails with equal times may change order.
	/// </summary>
	public void OnRequestMailList(int retCode, Mail_Get.nest_data[] mails)
	{
		CSEvent ret = new CSEvent(CSEventID.Ret_UserMailGetByUser);
		ret.PushUserData<int>(retCode);
		if (retCode == 0) {
			mPlayerModel.MailList.Clear();
			foreach (Mail_Get.nest_data data in mails) {
				mPlayerModel.MailList.Add(new MailInfo(data));
			}
			
			mPlayerModel.MailList.Sort(delegate(MailInfo obj1, MailInfo obj2) {
					int res = 0;
					if (obj1.SendTime > obj2.SendTime) {
						res = -1;   
					} else if (obj1.SendTime < obj2.SendTime) {
						res = 1;
					} 
					return res;
					});
		} else {
			GUIDebug.Log("Get mail list fail");
		}
		
		DispatchEvent(ret);
	}
	
	/// <summary>
	/// Requests the user mail delete.
	/// </summary>
	/// <param name='mailList'>
	/// Mail list. string format "2_mail_id"
	/// </param>
	public void RequestUserMailDelete(List<string> mailList)
	{
		StringBuilder sb = new StringBuilder();
		foreach(string id in mailList) {
			sb.AppendFormat("{0},", id);
		}
		sb.Remove(sb.Length - 1, 1);

		ArrayList args = new ArrayList();
		args.Add(sb.ToString());
		NetworkManager.Instance().SendRequest(NetRequestID.Mail_Delete, args);
	}
	
	public void OnRequestUserMailDelete(int retCode, string strList)
	{
		CSEvent ret = new CSEvent(CSEventID.Ret_UserMailDelete);
		ret.PushUserData<int>(retCode);
		if (retCode == 0) {
			string[] ids = strList.Split(',');
			foreach (string id in ids) {
				string typeId = id;
				MailInfo temp = mPlayerModel.MailList.Find( delegate (MailInfo m) {
						return m.Type_ID == typeId;
				});
				// When no mail matches, temp is null and List.Remove(null) leaves the list
				// unchanged.
				mPlayerModel.MailList.Remove(temp);
			}
		}
		DispatchEvent(ret);
	}
	
	/// <summary>
	/// Requests deleting all user mails.
	/// </summary>
	public void RequestUserMailDeleteAll()
	{
		NetworkManager.Instance().SendRequest(NetRequestID.Mail_DeleteAll, null);
	}
	
	/// <summary>
	/// The local mail list is cleared only when the server confirms.
	/// </summary>
	public void OnRequestUserMailDeleteAll(int retCode)
	{
		if (retCode == 0) {
			mPlayerModel.MailList.Clear();
		}
		
		CSEvent ret = new CSEvent(CSEventID.Ret_UserMailDeleteAll);
		ret.PushUserData<int>(retCode);
		DispatchEvent(ret);
	}
	
	/// <summary>
	/// Requests the user mail send.
	/// </summary>
	public void RequestUserMailSend(int friendId, string content)
	{
		ArrayList args = new ArrayList();
		args.Add(friendId);
		args.Add(content);
		NetworkManager.Instance().SendRequest(NetRequestID.Mail_Send, args);
	}
	
	public void OnRequestUserMailSend(int retCode)
	{
		CSEvent ret = new CSEvent(CSEventID.Ret_UserMailSend);
		ret.PushUserData<int>(retCode);
		DispatchEvent(ret);
	}
	
	/// <summary>
	/// Requests the user mail receive.
	/// </summary>
	/// <param name='mailTypeId'>
	/// Mail type_identifier.
	/// </param>
	/// <param name='mailId'>
	/// Mail identifier.
	/// </param>
	public void RequestUserMailReceive(int mailTypeId, int mailId)
	{
		mArgs.Clear();
		mArgs.Add(String.Format("{0}_{1}", mailTypeId, mailId));
		mArgs.Add(mailId);
		NetworkManager.Instance().SendRequest(NetRequestID.Mail_Receive, mArgs);
	}
	
	/// <summary>
	/// On success the mail is removed, its rewards are applied and its cards obtained; the event
	/// carries the code and payload either way.
	/// </summary>
	public void OnRequestUserMailReceive(int retCode, Mail_Receive.nest_data data)
	{
		CSEvent ret = new CSEvent(CSEventID.Ret_UserMailReceive);
		ret.PushUserData<int>(retCode);
		ret.PushUserData<Mail_Receive.nest_data>(data);
		int mailId = (int)mArgs[1];
				
		if (retCode == 0) {
			mPlayerModel.RemoveMail(mailId);
			// process gain
			UserInfo.giftCash += data.giftCash;
			// update
			Crystal = Crystal;

			Gold += data.gold;
						
			Energy += data.energy;
			
			Reputation += data.reputation;
			
			for (int i = 0; i < data.cards.Length; i++) {
				this.ObtainCardItem(data.cards[i].id, data.cards[i].level);
			}
		}
		DispatchEvent(ret);
	}
	
	/// <summary>
	/// Requests the user mail send invite.
	/// </summary>
	public void RequestUserMailSendInvite(string friendIds)
	{
		ArrayList args = new ArrayList();
		args.Add(friendIds);
		NetworkManager.Instance().SendRequest(NetRequestID.Mail_SendInvite, args);
	}
		
	public void OnRequestUserMailSendInvite(int retCode)
	{
		CSEvent ret = new CSEvent(CSEventID.Ret_UserMailSendInvite);
		ret.PushUserData<int>(retCode);
		DispatchEvent(ret);
	}
	
	
	/// <summary>
	/// Requests the friend list.
	/// </summary>
	public void RequestFriendList()
	{
		NetworkManager.Instance().SendRequest(NetRequestID.Friend_Get, null);
	}
	
	public void OnRequestFriendList(int retCode, Friend_Get.nest_data[] friends)
	{
		CSEvent ret = new CSEvent(CSEventID.Ret_UserFriendsGetByUser);
		ret.PushUserData<int>(retCode);
		if (retCode == 0) {
			mPlayerModel.FriendList.Clear();
			foreach (Friend_Get.nest_data frd in friends) {
				mPlayerModel.FriendList.Add(frd);
			}
		}
		DispatchEvent(ret);
	}
	
	/// <summary>
	/// Sends nothing when the mail id is not in the local list.
	/// </summary>
	public void ReqMailHandleInvite(bool accept, int mailId)
	{
		MailInfo m = GetMailInfo(mailId);
		if (m != null) {
			ArrayList args = new ArrayList();
			args.Add(m.Type_ID);
			args.Add(accept ? 1 : 0);
			args.Add(mailId);
			NetworkManager.Instance().SendRequest(NetRequestID.Mail_DealWithFrdReq, args);
		}
	}
	
	public void OnReqMailHandleInvite(int retCode, int mailId, int accept)
	{
		if (retCode == 0) {
			MailInfo m = GetMailInfo(mailId);
			if (m != null) {
				// remove received mail
				foreach (MailInfo tmpM in mPlayerModel.MailList) {
					if (tmpM.ID == m.ID) {
						// The break matters: removing from the list and then continuing the
						// foreach would throw on the next step.
						mPlayerModel.MailList.Remove(tmpM);
						break;
					}
				}
			}
		}
		// Reported as a mail-delete event, so the same listeners as normal deletion react.
		CSEvent evt = new CSEvent(CSEventID.Ret_UserMailDelete);
		evt.PushUserData<int>(retCode);
		DispatchEvent(evt);
	}
	
	public void RequestFriendRecommend()
	{
		NetworkManager.Instance().SendRequest(NetRequestID.Friend_Recommend, null);
	}
	
	public void OnRequestFriendRecommend(int retCode, Friend_Recommend.nest_data[] friends)
	{
		CSEvent ret = new CSEvent(CSEventID.RefreshRecommondFriend);
		ret.PushUserData<int>(retCode);
		if (retCode == 0) {			
			ret.PushUserData<Friend_Recommend.nest_data[]>(friends);
		}
		DispatchEvent(ret);
	}
	
	/// <summary>
	/// Sends the whole stored invite-reward string; the overload below sends a single id instead.
	/// </summary>
	public void RequestGetFrdInviteRwd()
	{
		if (!string.IsNullOrEmpty(this.mPlayerModel.UserInfo.inviteFrdRwd)) {
			mArgs.Clear();
			mArgs.Add(this.mPlayerModel.UserInfo.inviteFrdRwd);
			NetworkManager.Instance().SendRequest(NetRequestID.User_GetInviteRwd, mArgs);
		}
	}
	
	public void RequestGetFrdInviteRwd(int id)
	{
		mArgs.Clear();
		mArgs.Add(id);
		NetworkManager.Instance().SendRequest(NetRequestID.User_GetInviteRwd, mArgs);
	}

	
	/// <summary>
	/// Adds currencies straight to UserInfo without the setters, so the pane is not updated here.
	/// For prop and fragment ids the second number is a count, not a time id: "70001_3" adds three
	/// of prop 70001.
	/// </summary>
	public void OnRequestGetFrdInviteRwd(int retCode, User_GetInviteRwd.nest_data reward)
	{
		if (retCode == 0) {
			// update input award
			this.mPlayerModel.UserInfo.gold += reward.gold;
			this.mPlayerModel.UserInfo.score += reward.reputation;
			this.mPlayerModel.UserInfo.cash += reward.crystal;
			// update cards
			int nBaseId, nTimeId;
			foreach (User_GetInviteRwd.nest_data.nest_cards card in reward.cards) {
				if (ParseIDStr(card.id, out nBaseId, out nTimeId)) {
					CardType type = GetCardTypeByBaseId(nBaseId);
					switch (type) {
					case CardType.UNIT:
						this.mPlayerModel.UnitCards.Add(nTimeId, new UnitModel(nTimeId, nBaseId, card.level, Position.Invalid, true));
						break;
					case CardType.EQUIP:
						this.mPlayerModel.EquipCards.Add(nTimeId, new EquipCard(nTimeId, nBaseId, card.level));
						break;
					case CardType.MATERIAL:
						this.mPlayerModel.MaterialCards.Add(nTimeId, new MaterialCard(nTimeId, nBaseId));
						break;
					case CardType.PROPERTY:
						this.AddPropItem(nBaseId, nTimeId);
						break;
					case CardType.FRAGMENT:
						this.UpdateFragNum(nBaseId, nTimeId);
						break;
					}
				}
			}
			// Removes the claimed entry from the stored list, then collapses the double comma left
			// behind. Example: "3,5,7" with 5 claimed becomes "3,,7" and then "3,7".
			this.mPlayerModel.UserInfo.inviteFrdRwd = this.mPlayerModel.UserInfo.inviteFrdRwd.Replace(mArgs[0].ToString(), string.Empty);
			this.mPlayerModel.UserInfo.inviteFrdRwd = this.mPlayerModel.UserInfo.inviteFrdRwd.Replace(",,", ",");
		}
		CSEvent ret = new CSEvent(CSEventID.GetFriendInviteRwd);
		ret.PushUserData<int>(retCode);
		ret.PushUserData<User_GetInviteRwd.nest_data>(reward);
		DispatchEvent(ret);
	}	
	
	/// <summary>
	/// Requests the add friend.
	/// </summary>
	/// <param name='friendId'>
	/// Friend identifier.
	/// </param>
	/// <param name='mailId'> 
	/// delete mail after request process done
	/// </param>
	public void RequestAddFriends(int friendId, int mailId)
	{
		mArgs.Clear();
		mArgs.Add(friendId);
		mArgs.Add(mailId);
		NetworkManager.Instance().SendRequest(NetRequestID.Friend_Add, mArgs);
	}
	
	/// <summary>
	/// The mail stored at mArgs[1] is removed whatever the return code.
	/// </summary>
	public void OnRequestAddFriends(int retCode)
	{
		mPlayerModel.RemoveMail((int)mArgs[1]);
		CSEvent ret = new CSEvent(CSEventID.Ret_UserFriendAdd);
		ret.PushUserData<int>(retCode);
		DispatchEvent(ret);
	}
	
	/// <summary>
	/// Requests the delete friends.
	/// </summary>
	/// <param name='deletedFriendsIds'>
	/// Deleted friends identifiers.
	/// </param>
	public void RequestDeleteFriends(List<int> deletedFriendsIds)
	{
		StringBuilder sb = new StringBuilder();
		foreach(int id in deletedFriendsIds) {
			sb.AppendFormat("{0},", id);
		}
		sb.Remove(sb.Length - 1, 1);

		mArgs.Clear();
		mArgs.Add(sb.ToString());
		NetworkManager.Instance().SendRequest(NetRequestID.Friend_Delete, mArgs);	
	}
	
	/// <summary>
	/// On success the ids are read back from the comma string in mArgs[0] and every matching friend
	/// is removed.
	/// </summary>
	public void OnRequestDeleteFriends(int retCode)
	{
		if (retCode == 0) {
			// update friend list
			string srcIds = (string)mArgs[0];
			string[] strIdList = srcIds.Split(',');
			List<int> ids = new List<int>(strIdList.Length);
			foreach (string id in strIdList) {
				ids.Add(int.Parse(id));
			}
			mPlayerModel.FriendList.RemoveAll(delegate(Friend_Get.nest_data item) {
					foreach (int delId in ids) {
						if (item.friendId == delId)
							return true;
					}
					return false;
			});			
		} else {
			GUIDebug.Log("Delete friends fail");
		}		
		CSEvent ret = new CSEvent(CSEventID.Ret_UserFriendsDelete);
		ret.PushUserData<int>(retCode);
		DispatchEvent(ret);
	}
	
	public void OnReqFriendHelpList(int retCode, Friend_GetListForHelp.nest_data[] friendArray)
	{
		CSEvent ret = new CSEvent(CSEventID.UpdateFriendHelpList);
		ret.PushUserData<int>(retCode);
		if (retCode == (int)RetCode.SUCCESS) {
			ret.PushUserData<Friend_GetListForHelp.nest_data[]>(friendArray);
		}
		DispatchEvent(ret);
	}
	
	/// <summary>
	/// Nothing is dispatched on failure, so listeners only hear about successful replies.
	/// </summary>
	public void OnRequestSNSList(int retCode, int[] data)
	{
		if (retCode == 0) {
			CSEvent evt = new CSEvent(CSEventID.Ret_UserGetSNSList);
			evt.PushUserData<int[]>(data);
			DispatchEvent(evt);
		}
	}
	
	public void RequestSaveSNSInfo(string snsUserName, string snsToken, string snsTokenSecret)
	{
		mArgs.Clear();
		mArgs.Add(snsUserName);
		mArgs.Add(snsToken);
		mArgs.Add(snsTokenSecret);
		NetworkManager.Instance().SendRequest(NetRequestID.User_saveSNSInfo, mArgs);		
	}
	
	public void OnRequestSaveSNSInfo(int retCode)
	{
		CSEvent evt = new CSEvent(CSEventID.Ret_UserSaveSNSInfo);
		evt.PushUserData<int>(retCode);
		DispatchEvent(evt);
	}
	

	/// <summary>
	/// As with the SNS list, the event is sent only on success.
	/// </summary>
	public void OnRequestGetSNSMessage(int retCode, User_GetSNSMessage.nest_data[] data)
	{
		if (retCode == 0) {
			CSEvent evt = new CSEvent(CSEventID.Ret_UserGetSNSMessage);
			evt.PushUserData<User_GetSNSMessage.nest_data[]>(data);
			DispatchEvent(evt);
		}
	}

	public void RequestSaveSNSMessage(int msgId, string parameters)
	{
		mArgs.Clear();
		mArgs.Add(msgId.ToString());
		mArgs.Add(parameters);
		NetworkManager.Instance().SendRequest(NetRequestID.User_SaveSNSMessage, mArgs);
	}

	public void RequestGetSNSAward(int id)
	{
		mArgs.Clear();
		mArgs.Add(id.ToString());
		NetworkManager.Instance().SendRequest(NetRequestID.User_GetSNSAward, mArgs);
	}
	
	/// <summary>
	/// On success the reward is reported and added to gold through the setter, which updates the
	/// pane.
	/// </summary>
	public void OnRequestGetSNSAward(int retCode, int gold)
	{
		CSEvent ret = new CSEvent(CSEventID.Ret_UserGetSNSAward);
		ret.PushUserData<int>(retCode);
		if (retCode == 0) {
			ret.PushUserData<int>(gold);
			Instance.Gold += gold;
		}
		DispatchEvent(ret);
	}
	
	
	public void RequestNoticeList()
	{
		NetworkManager.Instance().SendRequest(NetRequestID.Activity_NoticeListGet, null);
	}
	
	/// <summary>
	/// Passes the notice HTML string to listeners unchanged.
	/// </summary>
	public void OnRequestNoticeList(string htmlStr)
	{
		CSEvent ret = new CSEvent(CSEventID.Ret_NoticeListGet);
		ret.PushUserData<string>(htmlStr);
		DispatchEvent(ret);
	}
#endregion	
}
