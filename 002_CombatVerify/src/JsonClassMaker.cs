/*
 * Generates C# class source from JSON server responses and exports a database snapshot, all driven
 * from an immediate-mode Unity GUI. The user logs in through OnGUI and picks a request ID. OpenURL
 * then starts HandleRequest, which downloads the response, rewrites keyword text with
 * FilterKeywords and has GenClass walk the JSON tree into class text stored in mClassCodeMap.
 * SaveClass writes that map to .cs files through SaveFile and OpenClassFile, while ExportDBContent
 * runs SerializeDB, which maps a fetched dump onto BackYard_fetchMysqlSample and writes it with
 * BinaryFormatter. mEnableInput, mCurReqId and mClassCodeMap are shared between the GUI and these
 * coroutines, and the classes after the component have the shapes this generator emits.
 */
using System;
using System.IO;
using System.Text;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using LitJson;


public class JsonClassMaker : MonoBehaviour
{
	/// <summary>
	/// False until a login or request finishes; OnGUI hides SaveClass and OpenURL while it is
	/// false, so they are not used while a download is pending.
	/// </summary>
	private bool mEnableInput = false;
	private Vector2 mReqListScrollVec;
	/// <summary>
	/// Set only by a successful login; it switches OnGUI from the login panel to the request list
	/// for the rest of the session.
	/// </summary>
	private bool mHasLogin = false;
	/// <summary>
	/// Shown in the top text field. HandleRequest and SerializeDB overwrite it with the real
	/// request URL, and a list button writes the request name into it. Requests are built from
	/// mCurReqId, not from this text.
	/// </summary>
	private string mURL = string.Empty;
	/// <summary>
	/// Holds every AddLog message; OnGUI draws them newest first, and nothing removes entries.
	/// </summary>
	private List<string> mLogList = new List<string>();
	private string mUsrName = NetDef.TestUsrName;
	private string mUsrPwd = NetDef.TestUsrPwd;
	
	/// <summary>
	/// Last response body after ConvertString and FilterKeywords; HandleRequest and SerializeDB
	/// both overwrite it.
	/// </summary>
	private string mJsonTxt = string.Empty;
	/// <summary>
	/// Generated class text keyed by class name. GenClass returns null for a name already present
	/// and, in serializable mode, adds nested classes here itself; SaveFile skips null values.
	/// </summary>
	private Dictionary<string, string> mClassCodeMap = new Dictionary<string, string>();
	// use class name replace nested class name
	private Dictionary<string, string> mClassNameReplace = new Dictionary<string, string>();

	/// <summary>
	/// Requests offered as buttons once logged in; FakeArgs supplies their arguments.
	/// </summary>
	private NetRequestID[] mReqIdList;
	/// <summary>
	/// Request whose response is handled next. HandleRequest uses it to choose decoding, login
	/// handling and the class name, and SaveFile uses it to choose between one file and one file
	/// per class.
	/// </summary>
	private NetRequestID mCurReqId;

	void Start()
	{
		// Encryption is set up in Start, which runs before OnGUI can issue any request.
		NetworkManager.InitEncryption();

		// Table keys mapped to fixed class names. GenClass applies this after adding its prefix,
		// so with the empty prefix used for the database dump, key mc_buff yields class DB_Buff;
		// keys without an entry keep their own name.
		mClassNameReplace.Add("mc_base_char_cards", "DB_BaseUnit");
		mClassNameReplace.Add("mc_char_extra_attribute", "DB_BaseUnitTypeAttribute");

		mClassNameReplace.Add("mc_base_equip_cards", "DB_BaseEquip");
		mClassNameReplace.Add("mc_base_material_cards", "DB_BaseMaterial");
		mClassNameReplace.Add("mc_base_treasure_cards", "DB_BaseTreasure");
		mClassNameReplace.Add("mc_property_cards", "DB_BasePropItem");
		mClassNameReplace.Add("mc_base_fragment_cards", "DB_FragDropSecId");

		mClassNameReplace.Add("mc_buff", "DB_Buff");
		mClassNameReplace.Add("mc_skills", "DB_Skill");
		mClassNameReplace.Add("mc_card_skill", "DB_CardSkill");
		// Both card skill tables map to DB_CardSkill. In serializable mode GenClass adds the class
		// only for the first key it meets, and the second key just reuses it as the member type.
		mClassNameReplace.Add("mc_card_skill1", "DB_CardSkill");
		mClassNameReplace.Add("mc_char_skill", "DB_UnitSkillInfo");
		mClassNameReplace.Add("mc_trigger", "DB_PasSkillTrigger");
		mClassNameReplace.Add("mc_treasure_skill_trigger", "DB_TreasureSkillTrigger");

		mClassNameReplace.Add("mc_chapters", "DB_ChapterInfo");
		mClassNameReplace.Add("mc_sections", "DB_SectionInfo");
		mClassNameReplace.Add("mc_daily_sections", "DB_DailySectionInfo");
		mClassNameReplace.Add("mc_section_drop", "DB_SecDrop");
		mClassNameReplace.Add("mc_base_sub_attribute", "DB_EquipSubAttribute");

		mClassNameReplace.Add("mc_compose_formula", "DB_ComposeFormula");

		// Order here is the button order in OnGUI.
		mReqIdList = new NetRequestID[]
		{
			NetRequestID.BackYard_fetchMysqlSample,
			NetRequestID.BackYard_SimulatorInfoGet,
			NetRequestID.User_InfoGet,
			NetRequestID.User_GetInviteRwd,
			NetRequestID.Section_MonsterGet,
			NetRequestID.Section_StartBattle,
			NetRequestID.Section_WarReport,
			NetRequestID.Mail_Get,
			NetRequestID.Mail_Receive,
			NetRequestID.Friend_Get,
			NetRequestID.Friend_Recommend,
			NetRequestID.Friend_GetListForHelp,
			NetRequestID.Friend_Help,
			NetRequestID.Mall_DrawCard,
			NetRequestID.Mall_InfoGet,
			NetRequestID.Mall_ConsumePackage,
			NetRequestID.Pvp_InfoGet,
			NetRequestID.Pvp_GameEnter,
			NetRequestID.Pvp_GameResult,
			NetRequestID.Pvp_MallInfoGet,
			NetRequestID.Activity_SectionListGet,
			NetRequestID.Activity_MonsterGet,
		};
	}

	void OnGUI()
	{
		// GUILayout Begin and End calls must pair on every frame and in both branches below,
		// otherwise Unity reports a layout error.
		GUILayout.BeginVertical();
		GUILayout.BeginHorizontal();

		if (mEnableInput)
		{
			if(GUILayout.Button("SaveClass", GUILayout.MaxWidth(75)))
			{
				this.SaveFile();
			}

			if(GUILayout.Button("OpenURL", GUILayout.MaxWidth(75)))
			{
				// Clearing first means a later SaveClass writes only classes from this response;
				// without it HandleRequest would report the class as already defined.
				mClassCodeMap.Clear();
				StartCoroutine(HandleRequest(NetworkManager.MakeWWW(mCurReqId, FakeArgs(mCurReqId), 0)));
			}
		}
		else
		{
			GUILayout.Label("Wait URL Request...", GUILayout.MaxWidth(150));
		}

		// Editing the text here only changes what is displayed; the next request or list button
		// replaces it.
		mURL = GUILayout.TextField(mURL, GUILayout.MinWidth(500));
		GUILayout.EndHorizontal();

		GUILayout.BeginHorizontal();
		if (mHasLogin)
		{
			// Request buttons stay visible even while a request is pending; picking one only
			// changes mCurReqId and the label.
			mReqListScrollVec = GUILayout.BeginScrollView(mReqListScrollVec, GUILayout.MaxWidth(150));
			if (GUILayout.Button("ExportDBContent"))
			{
				StartCoroutine(this.SerializeDB());
			}
			for (int i = 0; i < mReqIdList.Length; ++i)
			{
				if (GUILayout.Button(mReqIdList[i].ToString()))
				{
					mCurReqId = mReqIdList[i];
					mURL = mCurReqId.ToString();
				}
			}
			GUILayout.EndScrollView();
		}
		else
		{
			GUILayout.BeginVertical(GUILayout.MinWidth(100));
			GUILayout.Label("UserID:");
			mUsrName = GUILayout.TextField(mUsrName);
			GUILayout.Label("UserPwd:");
			mUsrPwd = GUILayout.TextField(mUsrPwd);
			// Dev and Rel differ only in the server index they set before building the login
			// request. mCurReqId is set so that HandleRequest takes its login branch.
			if (GUILayout.Button("Login-Dev"))
			{
				NetDef.ServerIndex = NetDef.Server.Server_Dev;

				ArrayList args = new ArrayList();
				args.Add(mUsrName);
				// The password goes through CardGame.ComputeMD5 before it is sent.
				args.Add(CardGame.ComputeMD5(mUsrPwd));
				mCurReqId = NetRequestID.Index_loginForTest;
				StartCoroutine(HandleRequest(NetworkManager.MakeWWW(NetRequestID.Index_loginForTest, args, 0)));
			}

			if (GUILayout.Button("Login-Rel"))
			{
				NetDef.ServerIndex = NetDef.Server.Server_Rel;

				ArrayList args = new ArrayList();
				args.Add(mUsrName);
				args.Add(CardGame.ComputeMD5(mUsrPwd));
				mCurReqId = NetRequestID.Index_loginForTest;
				StartCoroutine(HandleRequest(NetworkManager.MakeWWW(NetRequestID.Index_loginForTest, args, 0)));
			}
			GUILayout.EndVertical();
		}

		GUILayout.BeginVertical();
		// The reverse loop draws the newest message first.
		for (int i = mLogList.Count - 1; i >= 0; i--)
		{
			GUILayout.Label(mLogList[i]);
		}
		GUILayout.EndVertical();
		GUILayout.EndHorizontal();
		GUILayout.EndVertical();
	}

	/// <summary>
	/// Builds sample arguments for a request from NetDef test values. Cases that add nothing, and
	/// IDs with no case at all, get an empty list.
	/// </summary>
	ArrayList FakeArgs(NetRequestID reqId)
	{
		ArrayList arg = new ArrayList();
		switch (reqId)
		{
		case NetRequestID.BackYard_fetchMysqlSample:
			break;
		case NetRequestID.BackYard_SimulatorInfoGet:
			arg.Add(NetDef.SimulatorUID);
			break;
		case NetRequestID.User_InfoGet:
			break;
		case NetRequestID.User_GetInviteRwd:
			arg.Add("2,3");
			break;
            // Both section requests take only the section ID.
            case NetRequestID.Section_MonsterGet:
		case NetRequestID.Section_StartBattle:
			arg.Add(NetDef.TesterSectionID);
			break;
		case NetRequestID.Section_WarReport:
			arg.Add(0);
			arg.Add(NetDef.TesterChapterID);
			arg.Add(NetDef.TesterSectionID);
			break;
		case NetRequestID.Mail_Receive:
			arg.Add(NetDef.TesterMailId);
			break;
		case NetRequestID.Mail_Send:
			arg.Add(NetDef.TesterFriendID);
			arg.Add("testmail");
			break;
		case NetRequestID.Friend_Add:
			arg.Add(NetDef.TesterFriendID);
			break;
		case NetRequestID.Friend_Help:
			arg.Add(NetDef.TesterFriendID);
			arg.Add(NetDef.TesterSectionID);
			arg.Add(1);
			break;
		case NetRequestID.Friend_HelpEnd:
			break;
		case NetRequestID.Mall_ConsumePackage:
			arg.Add(NetDef.PackageId);
			break;
		case NetRequestID.Mall_DrawCard:
			arg.Add(0);
			arg.Add(0);
			break;
		case NetRequestID.Pvp_InfoGet:
			break;
		case NetRequestID.Pvp_GameEnter:
			arg.Add(1);
			break;
		case NetRequestID.Pvp_GameResult:
			arg.Add(1);
			arg.Add(1);
			break;
		case NetRequestID.Pvp_MallInfoGet:
			// Needs PlayerController.Instance to exist, since UserId is read from it.
			arg.Add(PlayerController.Instance.UserId);
			arg.Add(1);
			arg.Add(CardGame.Version);
			break;
            case NetRequestID.Activity_MonsterGet:
                arg.Add(200001);
                break;
		}
		return arg;
	}

	/// <summary>
	/// Downloads the full database dump and writes it as a binary file. The JSON data field is
	/// mapped onto BackYard_fetchMysqlSample, the class that SaveFile writes for that request, so
	/// the mapping depends on the classes last generated and compiled.
	/// </summary>
	IEnumerator SerializeDB()
	{
		// Hides SaveClass and OpenURL while the download runs.
		mEnableInput = false;
		WWW www = NetworkManager.MakeWWW(NetRequestID.BackYard_fetchMysqlData, null, 0);
		mURL = www.url;
		yield return www;
		
		// Unlike HandleRequest, the text is not passed through ConvertString. FilterKeywords still
		// runs so that keys match the generated member names.
		this.mJsonTxt = www.text;
		FilterKeywords(ref mJsonTxt);
		JsonData jd = JsonMapper.ToObject(mJsonTxt);

		// Only the data field is mapped; the ret and msg around it are not checked here.
		BackYard_fetchMysqlSample db = JsonMapper.ToObject<BackYard_fetchMysqlSample>(jd["data"].ToJson());
		string path;
		// The editor writes into the project's ExtAsset/DB folder, and standalone Windows and
		// macOS players write next to their data folder. Other platforms log an error and stop,
		// which leaves mEnableInput false.
		if (Application.isEditor)
		{
			path = Application.dataPath + "/ExtAsset/DB/db.bytes";
		}
		else if (Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.OSXPlayer)
		{
			path = string.Format("{0}/db.bytes", Application.dataPath);
		}
		else
		{
			AddLog("This platform is not supported!", true);
			yield break;
		}
		try
		{
			// FileMode.Create truncates an existing db.bytes, so each export replaces the previous
			// one.
			using (FileStream fs = File.Open(path, FileMode.Create))
			{
				System.Runtime.Serialization.Formatters.Binary.BinaryFormatter bf = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
				// BinaryFormatter requires every class in the object graph to be marked
				// [System.Serializable], which is why GenClass marks the dump classes.
				bf.Serialize(fs, db);
				AddLog(string.Format("File serialized: {0}", fs.Name));
			}
		}
		catch (Exception e)
		{
			AddLog(string.Format("Exception:{0}###{1}", e.Message, e.StackTrace), true);
		}

		// Reached both after success and after a logged write failure.
		mEnableInput = true;
	}
	
	/// <summary>
	/// Waits for a response, then either completes login or turns the JSON into class text. For
	/// login it reads ret and, when ret is 0, hands sid and key to PlayerController and unlocks the
	/// request list. Any other request becomes one class named after the request ID.
	/// </summary>
	IEnumerator HandleRequest(WWW www)
	{
		mURL = www.url;
		mEnableInput = false;
		yield return www;

		// Responses for IDs whose numeric value is below 3 are used as received; all others go
		// through NetworkManager.ConvertString first.
		this.mJsonTxt = (int)mCurReqId >= 3 ? NetworkManager.ConvertString(www.text, false) : www.text;
		if (mCurReqId == NetRequestID.Index_loginForTest)
		{
			JsonData jd = JsonMapper.ToObject(mJsonTxt);
			// The data field is mapped only after ret is checked, so an error answer is logged
			// whatever shape its data has.
			if ((int)jd["ret"] == 0)
			{
				Ret_LoginMessage msg = NetworkManager.MapJson<Ret_LoginMessage>(jd["data"].ToJson());
				PlayerController.Instance.GenLoginData(msg.sid, msg.key);
				mHasLogin = true;
				mEnableInput = true;
				// Preselects a request so OpenURL has a target right after login.
				mCurReqId = NetRequestID.User_InfoGet;
			}
			else
			{
				AddLog(string.Format("RetCode {0}, Msg {1}", jd["ret"], jd["msg"]), true);
			}
			// On failure mEnableInput stays false, but the login buttons remain visible for
			// another try.
			yield break;
		}
		else
		{
			// This runs only outside the login branch, so the login JSON keeps its original keys.
			FilterKeywords(ref mJsonTxt);
			string clsName = string.Format("{0}", mCurReqId);
			try
			{
				JsonData jd = JsonMapper.ToObject(mJsonTxt);
				if (mClassCodeMap.ContainsKey(clsName))
				{
					AddLog(string.Format("Class [{0}] already has a definition", clsName), true);
				}
				else
				{
					string clsStr = null;
					if (mCurReqId == NetRequestID.BackYard_fetchMysqlSample)
					{
						// The dump's data root is generated with no prefix and as serializable.
						// Each table therefore becomes its own top-level class in mClassCodeMap,
						// renamed by mClassNameReplace, alongside the root class.
						clsStr = GenClass(clsName, jd["data"], string.Empty, true);
						mClassCodeMap.Add(clsName, clsStr);
					}
					else
					{
						// Other responses use the whole JSON with the prefix nest_, giving one
						// class with further classes nested inside, as in Activity_MonsterGet
						// below with its nest_data.
						clsStr = GenClass(clsName, jd, "nest_");
						mClassCodeMap.Add(clsName, clsStr);
						AddLog(string.Format("GenClass Succeed, Name: {0}", clsName));
					}
				}
			}
			catch (Exception e)
			{
				Debug.LogWarning(e.Message);
				Debug.LogWarning(e.StackTrace);
				Debug.LogWarning(string.Format("{0} / {1}", clsName, www.url));
				// Drops any entry under the root name so the request can be retried without the
				// already-defined message.
				mClassCodeMap.Remove(clsName);
			}			
		}

		mEnableInput = true;
	}

	/// <summary>
	/// Writes mClassCodeMap to .cs files, each starting with the header built below. For the dump
	/// sample, all classes go into one file named after the request; otherwise each map entry gets
	/// its own file named after its key.
	/// </summary>
	void SaveFile()
	{
		// The header is plain comment text with an example JSON object and the class this tool
		// makes from it.
		StringBuilder headBuilder = new StringBuilder();
		headBuilder.AppendLine("/*");
		headBuilder.AppendLine(" * Classes in this file are automatic generated by JsonClassMaker.");
		headBuilder.AppendLine(" * That helper class can parse JSON structure and generate corresponding classes code.");
		headBuilder.AppendLine(" * Generated classes' member name depends on JSON key name, DO NOT USE number key in JSON.");
		headBuilder.AppendLine(" * Author: Alex Sample");
		headBuilder.AppendLine(" * Data: 2012/9/6");
		headBuilder.AppendLine(" * Version: 1.7");
		headBuilder.AppendLine(" *");
		headBuilder.AppendLine(" * Example:");
		headBuilder.AppendLine(" * \t\t{\"user\" : {\"id\" : 1001, \"name\" : \"Tom\", \"unitId\" : [10001, 10031, 10043]}}");
		headBuilder.AppendLine(" * Generated Class:");
		headBuilder.AppendLine(" * \t\tpublic class user");
		headBuilder.AppendLine(" * \t\t{");
		headBuilder.AppendLine(" * \t\t\tpublic int id;");
		headBuilder.AppendLine(" * \t\t\tpublic string name;");
		headBuilder.AppendLine(" * \t\t\tpublic int[] unitId;");
		headBuilder.AppendLine(" * \t\t}");
		headBuilder.AppendLine(" */");
		headBuilder.AppendLine();
		headBuilder.AppendLine();

		FileStream fs = null;
		try
		{
			if (mCurReqId == NetRequestID.BackYard_fetchMysqlSample)
			{
				fs = OpenClassFile(mCurReqId.ToString());
				var headByte = Encoding.UTF8.GetBytes(headBuilder.ToString());
				fs.Write(headByte, 0, headByte.Length);
				foreach (var it in mClassCodeMap)
				{
					if (it.Value != null)
					{
						var clsByte = Encoding.UTF8.GetBytes(it.Value);
						fs.Write(clsByte, 0, clsByte.Length);
					}
				}
				// Closed here on success. The finally block closes it again when a write throws,
				// and closing a FileStream that is already closed has no effect.
				fs.Close();
				AddLog("File Saved: " + fs.Name);
			}
			else
			{
				foreach (var it in mClassCodeMap)
				{
					if (it.Value != null)
					{
						fs = OpenClassFile(it.Key);
						var headByte = Encoding.UTF8.GetBytes(headBuilder.ToString());
						fs.Write(headByte, 0, headByte.Length);
						var clsByte = Encoding.UTF8.GetBytes(it.Value);
						fs.Write(clsByte, 0, clsByte.Length);
						fs.Close();
						AddLog("File Saved: " + fs.Name);
					}
				}
			}
		}
		catch (Exception e)
		{
			AddLog("Exception:" + e.Message, true);
		}
		finally
		{
			if (fs != null)
			{
				fs.Close();
			}
		}
	}
	
	/// <summary>
	/// Returns class text for a JSON object, or null when the name is already in mClassCodeMap or
	/// the root is not an object. Member types come from the sample value: a key holding 3 becomes
	/// int, 3.5 becomes double and text becomes string. Nested objects and arrays of objects become
	/// classes named prefix plus key; with serializable set they are stored in mClassCodeMap as
	/// separate top-level classes, otherwise their text is inserted inside the parent.
	/// </summary>
	string GenClass(string className, JsonData rootData, string nestClassPrefix, bool serializable = false)
	{
		if (mClassCodeMap.ContainsKey(className))
		{
			return null;
		}
		
		StringBuilder clsBuilder = new StringBuilder();

		if (rootData.IsObject)
		{
			if (serializable)
			{
				clsBuilder.AppendLine("[System.Serializable]");
			}
			clsBuilder.Append("public class " + className);
			clsBuilder.AppendLine("");
			clsBuilder.AppendLine("{");

			foreach (string key in rootData.Keys)
			{
				JsonData jd = rootData[key];
				// A JSON null carries no type, so an object array member is emitted and an error
				// is logged.
				if (jd == null)
				{
					AddLog(string.Format("Can't deduce type information of ({0}) in class ({1}), [Null value], use object instead!", key, className), true);
					this.AppendMemeber(clsBuilder, "object", key, true);
					continue;
				}

				switch (jd.GetJsonType())
				{
					case JsonType.Array:
						// The element type comes from the first element only. For an array of
						// objects the nested class is built from jd[0], so keys that appear only
						// in later elements get no member.
						JsonType jType = FindArrayType(jd);
						switch (jType)
						{
							case JsonType.Object:
							{
								string nestClsName = string.Format("{0}{1}", nestClassPrefix, key);
								
								// 同名清理
								if (mClassNameReplace.ContainsKey(nestClsName))
								{
									nestClsName = mClassNameReplace[nestClsName];
								}
								
								if (serializable)
								{
									if (!mClassCodeMap.ContainsKey(nestClsName))
									{
										mClassCodeMap.Add(nestClsName, this.GenClass(nestClsName, jd[0], nestClassPrefix, serializable));
									}
								}
								else
								{
									this.AppendNestClass(clsBuilder, this.GenClass(nestClsName, jd[0], nestClassPrefix, serializable));
								}
								// Declared as an array of the nested class; for example, key data
								// with prefix nest_ gives public nest_data[] data;.
								this.AppendMemeber(clsBuilder, nestClsName, key, true);
								clsBuilder.AppendLine();
							}
								break;
							case JsonType.String:
								this.AppendMemeber(clsBuilder, "string", key, true);
								break;
							case JsonType.Int:
								this.AppendMemeber(clsBuilder, "int", key, true);
								break;
							case JsonType.Long:
								this.AppendMemeber(clsBuilder, "long", key, true);
								break;
							case JsonType.Double:
								this.AppendMemeber(clsBuilder, "double", key, true);
								break;
							case JsonType.Boolean:
								this.AppendMemeber(clsBuilder, "bool", key, true);
								break;
							// An empty array has no element to inspect, so it gets an object array
							// member and a non-error log.
							case JsonType.None:
								this.AppendMemeber(clsBuilder, "object", key, true);
								AddLog(string.Format("Can't deduce type information of ({0}) in class ({1}), [Empty array], use object instead!", key, className));
								break;
						}
						break;
					case JsonType.Object:
					{
						string nestClsName = string.Format("{0}{1}", nestClassPrefix, key);

						if (mClassNameReplace.ContainsKey(nestClsName))
						{
							nestClsName = mClassNameReplace[nestClsName];
						}
						
						if (serializable)
						{
							if (!mClassCodeMap.ContainsKey(nestClsName))
							{
								mClassCodeMap.Add(nestClsName, this.GenClass(nestClsName, jd, nestClassPrefix, serializable));
							}
						}
						else
						{
							this.AppendNestClass(clsBuilder, this.GenClass(nestClsName, jd, nestClassPrefix, serializable));
						}
						// A single object becomes a plain member, not an array.
						this.AppendMemeber(clsBuilder, nestClsName, key, false);
						clsBuilder.AppendLine();
					}
						break;
					case JsonType.String:
						this.AppendMemeber(clsBuilder, "string", key, false);
						break;
					case JsonType.Int:
						this.AppendMemeber(clsBuilder, "int", key, false);
						break;
					case JsonType.Long:
						this.AppendMemeber(clsBuilder, "long", key, false);
						break;
					case JsonType.Double:
						this.AppendMemeber(clsBuilder, "double", key, false);
						break;
					case JsonType.Boolean:
						this.AppendMemeber(clsBuilder, "bool", key, false);
						break;
					// A scalar key whose type is None adds no member.
					case JsonType.None:
						break;
					default:
						break;
				}
			}
			
			clsBuilder.AppendLine("}");
			clsBuilder.AppendLine();
			
			return clsBuilder.ToString();
		}
		return null;
	}
	
	/// <summary>
	/// Returns the JSON type of an array's first element, or None for null, for non-arrays and for
	/// empty arrays.
	/// </summary>
	JsonType FindArrayType(JsonData arrayData)
	{
		if (arrayData != null && arrayData.IsArray)
		{
			if (arrayData.Count > 0)
			{
				JsonData jd = arrayData[0];
				switch (jd.GetJsonType())
				{
					case JsonType.Array:
						return this.FindArrayType(jd[0]);
					case JsonType.Object:
					case JsonType.String:
					case JsonType.Int:
					case JsonType.Long:
					case JsonType.Double:
					case JsonType.Boolean:
						return jd.GetJsonType();
					default:
						return JsonType.None;
				}
			}
		}
		return JsonType.None;
	}
	
	void AppendMemeber(StringBuilder builder, string typeName, string memberName, bool isArray)
	{
		// A C# identifier cannot start with a digit, so key 1st becomes member _1st. The log warns
		// that mapping JSON back onto that member will then throw.
		if (memberName[0] >= '0' && memberName[0] <= '9')
		{
			AddLog(string.Format("Key name starts with number:{0}, replace it with _{1}, will cause exception when parse", memberName, memberName), true);
			memberName = '_' + memberName;
		}
		builder.AppendLine("\tpublic " + typeName + (isArray ? "[] " : " ") + memberName + ";");
	}
	
	/// <summary>
	/// Inserts nested class text as is; a null string adds nothing, since StringBuilder.Append
	/// ignores null.
	/// </summary>
	void AppendNestClass(StringBuilder builder, string classDeclare)
	{
		builder.Append(classDeclare);
	}

	/// <summary>
	/// Every message goes to mLogList for the GUI. It is echoed to the Unity console only in the
	/// editor, as an error when isError is set.
	/// </summary>
	void AddLog(string log, bool isError = false)
	{
		mLogList.Add(log);
		if (Application.isEditor)
		{
			if (isError)
			{
				Debug.LogError(log);
			}
			else
			{
				Debug.Log(log);
			}
		}
	}

	/// <summary>
	/// The editor writes under Assets/Code/Util/JsonClasses, and a player uses a JsonClasses folder
	/// relative to the working directory. An existing file is truncated, otherwise a new one is
	/// created, and the folder must already exist or File.Open throws into SaveFile's catch.
	/// </summary>
	FileStream OpenClassFile(string className)
	{
		string fullPath = Application.isEditor ?
			Application.dataPath + "/Code/Util/JsonClasses/" + className + ".cs" 
			: "JsonClasses/" + className + ".cs";
		return File.Exists(fullPath) ? File.Open(fullPath, FileMode.Truncate) : File.Open(fullPath, FileMode.CreateNew);
	}
	
	/// <summary>
	/// Replaces every occurrence of object with target anywhere in the text, keys and values alike.
	/// A key named object thus becomes member target instead of a C# keyword, and objectId likewise
	/// becomes targetId.
	/// </summary>
	public static void FilterKeywords(ref string jsonTxt)
	{
		StringBuilder jsonBuilder = new StringBuilder(jsonTxt);
		jsonBuilder = jsonBuilder.Replace("object", "target");
		jsonTxt = jsonBuilder.ToString();
	}
	
}

/// <summary>
/// Response shape for Activity_MonsterGet in the nested form HandleRequest produces: ret, msg and a
/// data array whose element class nest_data sits inside.
/// </summary>
public class Activity_MonsterGet
{
    public int ret;
    public string msg;
    public nest_data[] data;

    public class nest_data
    {
        public int level;
        public int position;
        public int base_card_id;
        public int hp;
        public int power;
        public int powerCorrect;
        public int hpCorrect;
        public int isBoss;
        public int sectionId;
        public int battleId;
    }
}

/// <summary>
/// Here data is a single object, so nest_data is a plain member, and its two arrays of objects nest
/// their own classes one level deeper.
/// </summary>
public class Activity_SectionListGet
{
    public int ret;
    public string msg;
    public nest_data data;

    public class nest_data
    {
        public nest_sectionList[] sectionList;
        public nest_chapterList[] chapterList;
        public string notice;

        public class nest_sectionList
        {
            public int sectionId;
            public int limit;
            public int exePowerNeeded;
            public string name;
            public string coreAward;
        }

        public class nest_chapterList
        {
            public int chapterId;
            public int startTime;
            public int endTime;
            public int showTime;
            public string updateDate;
            public string name;
            public int scene;
        }
    }
}

/// <summary>
/// formation and treasure are arrays of objects, so each gets its own class inside nest_data.
/// </summary>
public class BackYard_SimulatorInfoGet
{
    public int ret;
    public string msg;
    public nest_data data;

    public class nest_data
    {
        public nest_formation[] formation;
        public nest_treasure[] treasure;

        public class nest_formation
        {
            public int id;
            public int uid;
            public int type;
            public int base_char_id;
            public int char_level;
            public int armor;
            public int HP_correct;
            public int power_correct;
            public int position;
            public int first_CD;
            public int default_skill_0;
            public int default_skill_1;
            public int default_skill_2;
            public int default_skill_3;
            public int active_skill;
            public string pass_skill;
        }

        public class nest_treasure
        {
            public int id;
            public int uid;
            public int type;
            public int tid;
            public int t_type;
            public int level;
        }
    }
}

/// <summary>
/// Table classes from the dump are flat, top-level and marked [System.Serializable] so that
/// SerializeDB's BinaryFormatter can write them; DB_BaseUnit is the name that mc_base_char_cards
/// maps to.
/// </summary>
[System.Serializable]
public class DB_BaseUnit
{
    public int char_id;
    public string char_name;
    public int char_type;
    public int sub_type;
    public int star_level;
    public int char_level;
    public double base_HP;
    public double base_power;
    public double grow_HP;
    public double grow_power;
    public string pic_name;
    public string desc;
    public int evolution_to;
    public string evolution_cond;
}

[System.Serializable]
public class DB_BaseEquip
{
    public int id;
    public string name;
    public string desc;
    public int star_level;
    public double grow_HP;
    public double grow_power;
    public int type;
    public int limit;
    public double hp;
    public double power;
    public string sub_prop;
    public string pic_name;
    public int evolution_to;
    public string evolution_cond;
}

[System.Serializable]
public class DB_BaseMaterial
{
    public int id;
    public string name;
    public int type;
    public string desc;
    public int magic_level;
    public int star_level;
    public string pic_name;
    public int price;
    public int experience;
}

[System.Serializable]
public class DB_BaseTreasure
{
    public int id;
    public string name;
    public int type;
    public double base_power;
    public double grow_power;
    public int skill_id;
    public int evolution_to;
    public string evolution_cond;
    public int star_level;
    public string desc;
    public string pic_name;
}

[System.Serializable]
public class DB_BasePropItem
{
    public int id;
    public string name;
    public int type;
    public int star_level;
    public string content;
    public int pic_id;
    public string desc;
}

[System.Serializable]
public class DB_FragDropSecId
{
    public int id;
    public int section_id;
    public string desc;
}

[System.Serializable]
public class DB_Buff
{
    public int id;
    public string name;
    public int ratio;
    public int helo;
    public int target;
    public int range;
    public int effect_type;
    public int invincible;
    public int immune;
    public int no_remedy;
    public int no_award;
    public int no_morale;
    public int no_magic;
    public int blind;
    public int exile;
    public int revive_oneself;
    public int revive_hp_ratio;
    public int no_phy_hurt;
    public int no_spell_hurt;
    public int delay_morale_skill;
    public int effect_hp_x;
    public double effect_hp_ratio;
    public int effect_power_x;
    public double effect_power_ratio;
    public int add_one_time;
    public int hp_add_point;
    public int power_add_point;
    public int hp_add;
    public int morale;
    public int morale_each_round;
    public int morale_from_hurt;
    public int morale_point_from_hurt;
    public int power_add;
    public int mark;
    public int alter_award;
    public int alter_award_type;
    public int default_skill_repeat_time;
    public int default_skill_repeat_ratio;
    public int effect_add;
    public int skill_type;
    public int recover_add;
    public int phy_resist;
    public int spell_resist;
    public int defence_power;
    public int defence_hp;
    public int shield_val;
    public int shield_power;
    public int crit;
    public int avoid;
    public int bounce_val;
    public int suck_blood;
    public int avoid_die;
    public int irremove;
    public int wake_by_hurt;
    public int no_avoid;
    public int resist;
    public int resist_ratio;
    public string buff_desc;
}

/// <summary>
/// One class shared by mc_card_skill and mc_card_skill1 through mClassNameReplace.
/// </summary>
[System.Serializable]
public class DB_CardSkill
{
    public int id;
    public string name;
    public int round;
    public string desc;
    public int type;
    public int target;
    public int ratio;
    public int effect;
    public int last_round;
    public int param_n;
    public int card_change_from;
    public int card_change_to;
}

[System.Serializable]
public class DB_ChapterInfo
{
    public int id;
    public string chapter_name;
    public int section_num;
    public int user_formation_limit;
    public string chapter_drop;
}

[System.Serializable]
public class DB_BaseUnitTypeAttribute
{
    public int id;
    public string name;
    public int type;
    public int sub_type;
    public int hp;
    public int power;
    public int morale_each_round;
    public int morale_from_hurt;
    public int morale_init;
    public int morale_need;
    public int morale_step;
    public int phy_resist;
    public int spell_resist;
    public int phy_resistIgnore;
    public int spell_resistIgnore;
    public int crit;
    public int avoidIgnore;
    public int avoid;
    public int critIgnore;
    public int resist_99;
}

/// <summary>
/// Tables with no mClassNameReplace entry keep their table key as the class name, as here.
/// </summary>
[System.Serializable]
public class mc_continual_login_award
{
    public int id;
    public int keep_login_day;
    public int giftCash;
    public int gold;
    public int reputation;
    public string cards;
    public int is_even_month;

}

[System.Serializable]
public class DB_EquipSubAttribute
{
    public int id;
    public string name;
    public string desc;
}

[System.Serializable]
public class mc_mobile_pay_info
{
    public int id;
    public string productId;
    public double price;
    public double kCoin;
    public int chargeGold;
    public int awardGold;
    public int goodsId;
}

[System.Serializable]
public class mc_fqa
{
    public int id;
    public string content;
}

[System.Serializable]
public class DB_PasSkillTrigger
{
    public int id;
    public string name;
    public string desc;
}

[System.Serializable]
public class mc_pay_draw_cards
{
    public int id;
    public string name;
    public string content;
    public string limit;
    public int price;
    public int pay_type;
    public int type;
    public string desc;

}

[System.Serializable]
public class mc_pay_function
{
    public int id;
    public int type;
    public string name;
    public int number;
    public string ex_param;
    public int price;
    public int pay_type;
    public string desc;

}

[System.Serializable]
public class DB_UnitSkillInfo
{
    public int id;
    public int char_id;
    public int skill_id;
    public int skill_type;
}

[System.Serializable]
public class DB_SectionInfo
{
    public int section_id;
    public string section_name;
    public int chapter_id;
    public int section_star_level;
    public int section_power;
    public int energy_needed;
    public int fighting_session;
    public string section_draw_award;
    public string section_draw_core_award;
    public int environment;
    public int gold_ratio;
    public int gold_num;
    public int drop_char_card_ratio;
    public string drop_char_card;
    public int drop_equip_card_ratio;
    public string drop_equip_card;
    public int drop_material_card_ratio;
    public string drop_material_card;
    public int limit;
}

[System.Serializable]
public class DB_Skill
{
    public int id;
    public string name;
    public string desc;
    public int target;
    public int type;
    public int attack_type;
    public int ratio;
    public int no_avoid;
    public string condition;
    public int repeat;
    public int cancel_def_skill;
    public int target_pos;
    public int target_range;
    public int target_type;
    public int random;
    public int dec_ratio;
    public int effect_param_x;
    public double effect_param_ratio;
    public int special_type;
    public int new_card_id;
    public int new_card_hp_ratio;
    public int new_card_power_ratio;
    public int buff_id1;
    public int buff1_ratio;
    public int buff1_refresh_type;
    public int buff1_round;
    public int buff_id2;
    public int buff2_ratio;
    public int buff2_refresh_type;
    public int buff2_round;
    public int self_ratio;
}

/// <summary>
/// mc_vouch is another table with no replacement name, so its key stands as the class name.
/// </summary>
[System.Serializable]
public class mc_vouch
{
    public int id;
    public int crystal;
    public int crystal_add;
}
