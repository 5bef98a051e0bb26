/*
 * Sends game requests to the server through Unity's WWW, one at a time from a FIFO queue, and
 * passes each parsed reply to the registered listener interfaces. A request enters the queue
 * through SendRequest, or through AppendRequestBuffer followed by ProcessRequestBuffer.
 * ProcessRequestList peeks at the head, and WaitRequestDone posts it through MakeWWW and
 * MakeParams, waiting with a timeout and a retry dialog. OnRequestDone then decodes the body with
 * HandleReturnData, and NotifyListenter dispatches it by request id before the head is dequeued.
 * Parameters and replies for later enum ids go through a character rotation and a repeating XOR
 * key, which InitEncryption must load first. The single mWWW field is shared by asset downloads
 * and queued requests, while a timer polls separately for server update messages.
 */
using LitJson;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System;
using UnityEngine;

/// <summary>
/// Instance() returns whichever component of this type ran Awake last.
/// </summary>
public class NetworkManager : MonoBehaviour
{
	/// <summary>
	/// Property names that HandleReturnData looks for in each JSON reply: ret holds the integer
	/// result code, msg the message text, and data marks where the payload begins.
	/// </summary>
	public const string SRVMSG_TAG_RET = "ret";
	public const string SRVMSG_TAG_MSG = "msg";
	public const string SRVMSG_TAG_DATA = "data";

	/// <summary>
	/// Seconds a request may stay unfinished before WaitRequestDone or WaitUpdateReqDone stops
	/// waiting. It is measured with realtimeSinceStartup, so changing Time.timeScale does not
	/// stretch it.
	/// </summary>
	private const float TIME_OUT_SECONDS = 15.0f;
	/// <summary>
	/// Seconds between server update polls started by StartReqSrvUpdate; 300 gives one poll every
	/// five minutes.
	/// </summary>
	private const float SRVMSG_UPDATE_INTERVAL = 300f;

	private static NetworkManager instance;

	/// <summary>
	/// Raw bytes of the Resources key asset, set by InitEncryption and cycled by ConvertString. It
	/// is null until then, so ConvertString needs InitEncryption to have run.
	/// </summary>
	private static byte[] EncryptKey;
	/// <summary>
	/// Awake sets this to an empty string when nothing has assigned it yet; only this class can
	/// write it.
	/// </summary>
	public static string MacAddr { get; private set; }

	#region Monobehaviour

	/// <summary>
	/// Unity creates MonoBehaviours itself, so the private constructor only blocks direct
	/// construction with new.
	/// </summary>
	private NetworkManager() {}

	// Use this for initialization
	private void Awake()
	{
		// A later Awake on another component replaces the reference that Instance() returns.
		instance = this;

		if (MacAddr == null)
			MacAddr = string.Empty;
	}
	#endregion

	/// <summary>
	/// Lookup tables filled by InitEncryption. Characters outside the printable range 33 to 126
	/// have no entry, so RotString leaves them unchanged.
	/// </summary>
	private static Dictionary<char, char> mRotMapEncrypt = new Dictionary<char, char>();
	private static Dictionary<char, char> mRotMapDecrypt = new Dictionary<char, char>();

	public static NetworkManager Instance()
	{
		return instance;
	}

	/// <summary>
	/// Builds both rotation tables and loads the XOR key; it must run before any ConvertString
	/// call. A second call throws, because Dictionary.Add rejects keys already present.
	/// </summary>
	public static void InitEncryption()
	{
		// map rot13 table to [33, 126]
		const string oldString = @"!""#$%&'()*+,-./0123456789:;<=>?@ABCDEFGHIJKLMNOPQRSTUVWXYZ[\]^_`abcdefghijklmnopqrstuvwxyz{|}~";
		// Each character maps to the one 47 places later within 33 to 126, wrapping at the end.
		// For example, 'A' (65) sits at index 32 of the first string, and index 32 of the second
		// is 'p' (112), while '~' wraps round to 'O'.
		const string newString = @"PQRSTUVWXYZ[\]^_`abcdefghijklmnopqrstuvwxyz{|}~!""#$%&'()*+,-./0123456789:;<=>?@ABCDEFGHIJKLMNO";

		for (int i = 0; i < oldString.Length; ++i)
			mRotMapEncrypt.Add(oldString[i], newString[i]); // assume lengths of two tables are equal

		// This is the inverse map. Because the shift of 47 is half of the 94 characters, it ends
		// up holding the same pairs as the forward map; for example, 'p' maps back to 'A'.
		for (int i = 0; i < oldString.Length; ++i)
			mRotMapDecrypt.Add(newString[i], oldString[i]); // assume lengths of two tables are equal

		string keyFileName = "DATA/key"; // it is a binary file
		// Resources.Load takes a path without extension under a Resources folder. A missing asset
		// gives null, and the next line then throws.
		TextAsset binFile = Resources.Load(keyFileName) as TextAsset;

		EncryptKey = binFile.bytes;
	}

	/// <summary>
	/// Encrypting rotates the characters, XORs their UTF-8 bytes with the key and returns Base64.
	/// Decrypting XORs the UTF-8 bytes of the given text directly, with no Base64 step, decodes
	/// them as UTF-8 and then rotates back.
	/// </summary>
	public static string ConvertString(string str, bool encrypt)
	{
		if (encrypt)
		{
			// first rot13
			str = RotString(str, true);
			// second xor
			byte[] byteStr = Encoding.UTF8.GetBytes(str);
			// The key repeats: with a 16-byte key, byte 20 is XORed with key byte 4, since 20 % 16
			// is 4.
			for (int i = 0, j = EncryptKey.Length; i < str.Length; i++)
			{
				byteStr[i] = (byte)(byteStr[i] ^ EncryptKey[i % j]);
			}
			return Convert.ToBase64String(byteStr);
		} else
		{
			byte[] byteStr = Encoding.UTF8.GetBytes(str);
			for (int i = 0, j = EncryptKey.Length; i < str.Length; i++)
			{
				byteStr[i] = (byte)(byteStr[i] ^ EncryptKey[i % j]);
			}

			// Turns the XORed bytes back into text before the rotation step, because RotString
			// works on characters.
			string enXorData = Encoding.UTF8.GetString(byteStr);

			// second rot
			return RotString(enXorData, false);
		}
	}

	/// <summary>
	/// Maps each character through the chosen table. A character with no entry, such as a space or
	/// non-ASCII text, is kept as it is.
	/// </summary>
	private static string RotString(string str, bool encrypt)
	{
		Dictionary<char, char> rotMap = encrypt ? mRotMapEncrypt : mRotMapDecrypt;

		char[] charArr = str.ToCharArray();

		for (int i = 0; i < charArr.Length; i++)
		{
			if (rotMap.ContainsKey(charArr[i]))
				charArr[i] = rotMap[charArr[i]];
		}

		return new string(charArr);
	}

	/// <summary>
	/// One-shot callback: NotifyListenter and OnAndroidMsg call it with the result code and message
	/// and then clear it, so it fires for only the next reply of either kind.
	/// </summary>
	public NetReqCallback ReqCallback { get; set; }

	/// <summary>
	/// The head request stays queued until its reply has been handled, so this stays false while a
	/// request is in flight.
	/// </summary>
	public bool IsAllRequestDone
	{
		get { return mRequestList.Count == 0; }
	}
	
	#region Request
	
	/// <summary>
	/// Pending requests in send order. The head is the one in flight, and it is dequeued only after
	/// its listener has been notified.
	/// </summary>
	private Queue<KeyValuePair<NetRequestID, ArrayList>> mRequestList =
		new Queue<KeyValuePair<NetRequestID, ArrayList>>(10);
	
	#endregion
	
	#region WWW

	/// <summary>
	/// The current WWW, shared by downloads and queued requests. Starting either one replaces it,
	/// and the WWW* properties read whichever is current.
	/// </summary>
	private WWW mWWW = null;
	/// <summary>
	/// Set to false when a queued request starts, and to true by OnRequestDone or CancelAllRequest.
	/// ProcessRequestList polls it every frame, and SendRequest reads it to decide whether to start
	/// processing.
	/// </summary>
	private bool mCurReqDone = false;
	
	/// <summary>
	/// Returns null while nothing is loaded or the current WWW is unfinished, so callers wait on
	/// the coroutine returned by a Download method first.
	/// </summary>
	public AssetBundle WWWAssetBundle
	{
		get { return (mWWW != null && mWWW.isDone) ? mWWW.assetBundle : null; }
	}
	
	public string WWWText
	{
		get { return (mWWW != null && mWWW.isDone) ? mWWW.text : null; }
	}
	
	public string WWWError
	{
		get { return (mWWW != null && mWWW.isDone) ? mWWW.error : null; }
	}

	/// <summary>
	/// Returns the waiting coroutine, so a caller can yield on it and then read WWWAssetBundle,
	/// WWWText or WWWError.
	/// </summary>
	public Coroutine DownloadAsset(string url)
	{
		mWWW = new WWW(url);
		GUIDebug.FormatLog("Download: {0}", mWWW.url);
		return StartCoroutine(WaitForAsset());
	}

	/// <summary>
	/// Unity serves the bundle from its cache when a copy with version ver is stored there, and
	/// downloads it otherwise.
	/// </summary>
	public Coroutine DownloadCachedAsset(string url, int ver)
	{
		mWWW = WWW.LoadFromCacheOrDownload(url, ver);
		GUIDebug.FormatLog("LoadFromCacheOrDownload: Ver:{0}, URL:{1}", ver, mWWW.url);
		return StartCoroutine(WaitForAsset());
	}

	IEnumerator WaitForAsset() // wait for the AssetBundle to load
	{
		// Yielding a WWW suspends the coroutine until the transfer completes.
		yield return mWWW;

		if (mWWW.error != null)
		{
			GUIDebug.FormatLog("WWW.error: {0}", mWWW.error);
		}
	}
	
	/// <summary>
	/// When the current download has finished with a bundle, the bundle is unloaded together with
	/// the objects loaded from it, because Unload(true) is used.
	/// </summary>
	public void StopDownloadAsset()
	{
		StopCoroutine("WaitForAsset");
		if (mWWW.isDone && mWWW.assetBundle != null)
		{
			mWWW.assetBundle.Unload(true);
		}
	}
	
	#endregion

	/// <summary>
	/// 发送一个Request
	/// </summary>
	/// <param name="reqId"></param>
	/// <param name="args"></param>
	public void SendRequest(NetRequestID reqId, ArrayList args)
	{
		// Read before enqueueing. If the queue was empty or the current request had completed,
		// this call starts a processing coroutine; otherwise the running loop reaches the new
		// entry after the current one.
		bool bAllDone = IsAllRequestDone;
		
		mRequestList.Enqueue(new KeyValuePair<NetRequestID, ArrayList>(reqId, args));
		
		if (bAllDone || mCurReqDone)
		{
			StartCoroutine(ProcessRequestList());
		}
	}

	/// <summary>
	/// 追加一个Requst到缓冲区
	/// </summary>
	/// <param name="reqId"></param>
	/// <param name="args"></param>
	public void AppendRequestBuffer(NetRequestID reqId, ArrayList args)
	{
		// Queues the request without starting anything; call ProcessRequestBuffer afterwards to
		// send the batch.
		mRequestList.Enqueue(new KeyValuePair<NetRequestID, ArrayList>(reqId, args));
	}

	/// <summary>
	/// 发送缓冲区中所有Request
	/// </summary>
	public void ProcessRequestBuffer()
	{
		// Starts a loop over whatever is queued; with an empty queue the loop ends at once.
		StartCoroutine(ProcessRequestList());
	}

	/// <summary>
	/// 放弃请求列表中的请求
	/// </summary>
	public void CancelAllRequest()
	{
		// Stops every coroutine on this component, including downloads, update polls and any
		// WaitRequestDone in progress. The repeating SrvMsgUpdate invoke is not a coroutine and
		// keeps running.
		StopAllCoroutines();

		// Marked done so that the next SendRequest starts a fresh processing loop even though no
		// reply arrived.
		mCurReqDone = true;
		mRequestList.Clear();
	}
	
	/// <summary>
	/// Runs until the queue is empty, handling one request at a time: it starts its send coroutine,
	/// waits for completion and only then removes it.
	/// </summary>
	private IEnumerator ProcessRequestList()
	{
		// Process the requests in queue
		while (mRequestList.Count > 0)
		{
			// Peeks instead of dequeuing, because NotifyListenter compares the reply's id with the
			// head and reads its arguments from it.
			NetRequestID reqId = mRequestList.Peek().Key;
			ArrayList args = mRequestList.Peek().Value;
			mCurReqDone = false;
			
			StartCoroutine(WaitRequestDone(reqId, args));
			
			// Waits one frame at a time until OnRequestDone sets the flag.
			while (!mCurReqDone)
				yield return new WaitForEndOfFrame();
			
			// Dequeue on an empty Queue throws InvalidOperationException, so the count is checked
			// first.
			if (mRequestList.Count > 0)
			{
				// remove this request
				mRequestList.Dequeue();
			}
		}
	}
	
	private IEnumerator WaitRequestDone(NetRequestID reqId, ArrayList args)
	{
		int retryNum = 0;
		float reqTimeStart = 0;

		mWWW = MakeWWW(reqId, args, retryNum++);

		while (true)
		{
			// The timer restarts on every attempt, so each retry gets its own 15 seconds.
			reqTimeStart = Time.realtimeSinceStartup;

			// Stops waiting when the WWW finishes or after TIME_OUT_SECONDS; an unfinished WWW
			// then falls through to the dialog.
			while (!mWWW.isDone && Time.realtimeSinceStartup - reqTimeStart < TIME_OUT_SECONDS)
				yield return new WaitForEndOfFrame();

			// 战斗中请求获得掉落信息返回超时，需要先将计时器减10s
			if (reqId == NetRequestID.Section_DropGet)
				reqTimeStart -= 10.0f;
			
			// Success here means the request finished without a transport error; the server's ret
			// code is examined later by HandleReturnData.
			if (mWWW.isDone && mWWW.error == null)
			{
				Loading.Instance().Hide();
				break;
			}

			bool isTimeout = false;

			// For Section_DropGet the start time was moved back 10 seconds above, so elapsed time
			// reads 10 seconds longer. An error after 6 seconds then counts as 16 and is reported
			// as a timeout.
			if (Time.realtimeSinceStartup - reqTimeStart > TIME_OUT_SECONDS)
				isTimeout = true;
			else if (mWWW.error != null)
				GUIDebug.FormatLog("WWW.error:{0}", mWWW.error);

			bool wait = true;

			Loading.Instance().Hide();

			MessageBox box = new MessageBox(MessageBox.DialogResult.OK);
			box.ColorMode = MessageBox.COLORMODE.RED;
			box.SetTitle(Localization.instance.Get("Warn"));
			// An unreachable network takes precedence over the timeout and error messages.
			if (Application.internetReachability == NetworkReachability.NotReachable)
				box.SetMessage(Localization.instance.Get("_NetNotReachable"));
			else
				box.SetMessage(Localization.instance.Get(isTimeout ? "_NetReqTimeout" : "_NetReqError"));
			// The closure captures reqId, args and retryNum, so each press resends the same
			// request with the retry number raised by one. Requests at or above Mail_Get carry
			// that number as requestSerNum.
			box.SetRightButton(Localization.instance.Get("Retry"), MessageBox.Btn_bg.red, delegate(GameObject go)
			{
				Loading.Instance().Show();
				string url = mWWW.url;

				mWWW = MakeWWW(reqId, args, retryNum++);

				wait = false;
			});

			box.Show();

			// The queue does not move past this request until Retry clears the flag.
			while (wait)
				yield return new WaitForEndOfFrame();
		}

		// Reached only after an attempt finishes without a transport error.
		OnRequestDone(reqId);
	}


	/// <summary>
	/// Activity_NoticeListGet replies go to the listener as raw text, without JSON parsing; every
	/// other reply is decoded and dispatched. Setting mCurReqDone last lets ProcessRequestList
	/// dequeue the head.
	/// </summary>
	private void OnRequestDone(NetRequestID reqId)
	{
		// Notify the listener
		if (reqId == NetRequestID.Activity_NoticeListGet)
		{
			// DLC 获取公告, 无json数据
			mPlayerCtrlListener.OnRequestNoticeList(mWWW.text);
		}
		else
		{
			int retCode;
			string retMsg;
			JsonReader jr;
			HandleReturnData(reqId, mWWW.text, out retCode, out retMsg, out jr);

			NotifyListenter(reqId, retCode, retMsg, jr);
		}


		mCurReqDone = true;
	}

	/// <summary>
	/// If the reply lacks ret or msg, retCode stays -1 and the message is a localized error.
	/// Reading stops right after the data property name, so the returned reader sits at the payload
	/// for MapJson; without a data property the reader ends exhausted.
	/// </summary>
	private void HandleReturnData(NetRequestID reqId, string retTextData, out int retCode, out string retMsg, out JsonReader jr)
	{
		// Relies on NetRequestID order: replies for ids from Cards_Drop onward are decrypted
		// before parsing.
		if (reqId >= NetRequestID.Cards_Drop)
		{
			retTextData = ConvertString(retTextData, false);
		}

		retCode = -1;
		retMsg = Localization.instance.Get("_ServerRetError");
		jr = new JsonReader(retTextData);
		while (jr.Read())
		{
			if (jr.Token == JsonToken.PropertyName)
			{
				string key = jr.Value.ToString();
				if (key.Equals(NetworkManager.SRVMSG_TAG_RET))
				{
					// Consumes the value token; a ret value that is not an integer keeps -1.
					if (jr.Read() && jr.Token == JsonToken.Int)
					{
						retCode = (int)jr.Value;
					}
					else
					{
						GUIDebug.Log("Parse ret Error");
					}
				}
				else if (key.Equals(NetworkManager.SRVMSG_TAG_MSG))
				{
					if (jr.Read() && jr.Token == JsonToken.String)
					{
						retMsg = (string)jr.Value;
					}
					else
					{
						GUIDebug.Log("Parse msg Error");
					}
				}
				else if (key.Equals(NetworkManager.SRVMSG_TAG_DATA))
					break; // 要读Data部分了，调用相应RequestID的Parse进一步处理
			}
		}
	}

	/// <summary>
	/// Builds the params string in three stages. It adds the shared fields for ids from Mail_Get
	/// onward, then the per-request fields from args in caller order, then encrypts and URI-escapes
	/// the result. Ids without a case add no fields of their own.
	/// </summary>
	private static string MakeParams(NetRequestID id, ArrayList args, int retryNum)
	{
		StringBuilder sb = new StringBuilder(256);

		// Depends on enum order. retryNum becomes requestSerNum, so a retried request differs from
		// the original only in that field.
		if (id >= NetRequestID.Mail_Get)
		{
			sb.AppendFormat("&klmc_ss={0}&key={1}&version={2}&requestSerNum={3}", PlayerController.SDK_MCSS,
			                PlayerController.SDK_UKey, CardGame.Version, retryNum);

			if (!string.IsNullOrEmpty(NetDef.DummyUID))
				sb.AppendFormat("&userId={0}", NetDef.DummyUID); // only for test
		}
		
		switch (id)
		{
		case NetRequestID.BackYard_fetchMysqlSample:
		case NetRequestID.BackYard_fetchMysqlData:
			break;
		
		case NetRequestID.BackYard_SimulatorInfoGet:
			// {0:d3} pads an integer to three digits, so 7 becomes 007.
			sb.AppendFormat("&uid={0:d3}", args[0]);
			break;

		case NetRequestID.Index_getKey:
			sb.AppendFormat("&klsso={0}", args[0]);
			break;

		case NetRequestID.Index_tryGame:
			//userName(必要字段)，匿名用户为设备mac MAC地址无:号，必须大写，转换为小写都会导致登陆失败。
			sb.AppendFormat("&macAddr={0}", args[0]);
			break;
			
		case NetRequestID.Index_bindForTest:
			// 绑定测试帐号 password
			sb.AppendFormat("&macAddr={0}&userName={1}&password={2}", args[0], args[1], args[2]);
			break;
			
		case NetRequestID.Index_registForTest:
		case NetRequestID.Index_loginForTest:
			sb.AppendFormat("&userName={0}&password={1}", args[0], args[1]);
			break;
			
		case NetRequestID.User_GetGuideStep:
			break;
			
		case NetRequestID.User_SetGuideStep:
			sb.AppendFormat("&guideStep={0}", args[0]);
			break;
			
		case NetRequestID.User_InfoGet:
			break;
			
		case NetRequestID.User_InfoUpdate:
			// The free-text name and activation code are URL-escaped, so characters like & or =
			// cannot split the field list. The optional fourth argument is added only when
			// present.
			sb.AppendFormat("&name={0}&icon={1}&gender={2}",
			                WWW.EscapeURL(args[0].ToString()), args[1], args[2]);
			if (args.Count >= 4)
				sb.AppendFormat("&activationCode={0}",
				                WWW.EscapeURL(args[3].ToString()));
			break;
			
		case NetRequestID.User_FormationSetToDef:	// 更改卡牌列表
			sb.AppendFormat("&formationIdx={0}", args[0]);
			break;

		case NetRequestID.User_CreateInviteCode:	//创建邀请码
			break;
			
		case NetRequestID.User_ConsumeInviteCode:	//使用邀请码
			break;

		case NetRequestID.User_GetInviteRwd:		//领取邀请奖励
			sb.AppendFormat("&rewardIds={0}", args[0]);
			break;

		case NetRequestID.User_TakeChapterAwards:	//领取章节星级奖励
			sb.AppendFormat("&chapterId={0}", args[0]);
			break;

		case NetRequestID.User_ConsumeGiftCode:
			// 兑换礼品码
			sb.AppendFormat("&giftCode={0}", args[0]);
			break;

		case NetRequestID.User_GetUpdateMsg:
			break;
		
		case NetRequestID.Cards_Drop:
			sb.AppendFormat("&cardId={0}", args[0]);
			break;
			
		case NetRequestID.Cards_Upgrade:
			sb.AppendFormat("&mainCardId={0}&useCardIds={1}&level={2}", args[0], args[1], args[2]);
			break;
			
		case NetRequestID.Cards_Compose:
			sb.AppendFormat("&formulaId={0}&useCardIds={1}", args[0], args[1]);
			break;
			
		case NetRequestID.Cards_RemoveById:
			break;
			
		case NetRequestID.Cards_Sell:
			sb.AppendFormat("&cardIds={0}", args[0]);
			break;
			
		case NetRequestID.User_ChangeFormation:
			sb.AppendFormat("&formation[0]={0}&formation[1]={1}&formation[2]={2}",
			                args[0], args[1], args[2]);
			break;
			
		case NetRequestID.Cards_ChangeEquip:
			// Every argument becomes its own equips[] entry, so three ids give
			// &equips[]=a&equips[]=b&equips[]=c.
			foreach (object o in args)
				sb.AppendFormat("&equips[]={0}", o);
			break;
			
		case NetRequestID.Cards_ChangeTreasure:
			sb.AppendFormat("&treasure={0}", args[0]);
			break;
			
		case NetRequestID.Cards_AutoEquip:
		case NetRequestID.Cards_AutoEquipTreasure:
			break;

		case NetRequestID.Cards_GetCulCards:
			break;
		case NetRequestID.Cards_startCulCard:
			sb.AppendFormat("&culCardId={0}&uid={1}", args[0], args[1]);
			break;
		case NetRequestID.Cards_CancelCulCard:
			sb.AppendFormat("&culCardId={0}&uid={1}", args[0], args[1]);
			break;
		case NetRequestID.Cards_payforCulCD:
			sb.AppendFormat("&culCardId={0}&uid={1}", args[0], args[1]);
			break;
		case NetRequestID.Cards_finishCulCard:
			sb.AppendFormat("&culCardId={0}&uid={1}", args[0], args[1]);
			break;
		case NetRequestID.Cards_addCulSlot:
			sb.AppendFormat("&uid={0}", args[0]);
			break;

		case NetRequestID.Friend_Recommend:
			break;

		case NetRequestID.Friend_Add:
			sb.AppendFormat("&friendId={0}", args[0]);
			break;
			
		case NetRequestID.Friend_Refuse:
			break;
			
		case NetRequestID.Friend_Delete:
			sb.AppendFormat("&friendIds={0}", args[0]);
			break;
			
		case NetRequestID.Friend_Get:
			break;

		case NetRequestID.Friend_GetListForHelp:
			break;

		case NetRequestID.Friend_Help:
			sb.AppendFormat("&friendId={0}&sectionId={1}&battleId={2}", args[0], args[1], args[2]);
			break;

		case NetRequestID.Friend_HelpEnd:
			break;

		case NetRequestID.Mail_Send:
			sb.AppendFormat("&friendId={0}&content={1}", args[0], WWW.EscapeURL(args[1].ToString()));
			break;
			
		case NetRequestID.Mail_SendInvite:
			sb.AppendFormat("&friendId={0}", args[0]);
			break;
			
		case NetRequestID.Mail_Delete:
			sb.AppendFormat("&mailIds={0}", args[0]);
			break;
			
		case NetRequestID.Mail_DeleteAll:
			break;

		case NetRequestID.Mail_DealWithFrdReq:
			sb.AppendFormat("&mailId={0}&agree={1}", args[0], args[1]);
			break;
			
		case NetRequestID.Section_MonsterGet:
		case NetRequestID.Section_StartBattle:
			sb.AppendFormat("&sectionId={0}", args[0]);
			break;
			
		case NetRequestID.Section_DropGet:
			sb.AppendFormat("&sectionId={0}&winBatNum={1}&combatLog={2}", args[0], args[1], args[2]);
			break;

		case NetRequestID.Section_DrawCardStart:
			sb.AppendFormat("&sectionId={0}", args[0]);
			break;

		case NetRequestID.Section_DrawCardEnd:
			sb.AppendFormat("&withdrawCards={0}", args[0]);
			break;

		case NetRequestID.Section_WarReport:
			sb.AppendFormat("&test=1&lastWarOfSection={0}&chapter={1}&section={2}",
			                args[0], args[1], args[2]);
			break;
			
		case NetRequestID.Mall_InfoGet:
			break;
			
		case NetRequestID.Mall_DrawCard:
			sb.AppendFormat("&payType={0}&drawCardsNum={1}", args[0], args[1]);
			break;
			
		case NetRequestID.Mall_ConsumePackage:
			sb.AppendFormat("&packageId={0}", args[0]);
			break;
			
		case NetRequestID.Mall_FunctionInfoGet:
			break;
			
		case NetRequestID.Mall_ConsumeFunction:
			sb.AppendFormat("&functionId={0}&number={1}", args[0], args[1]);
			break;
			
		case NetRequestID.Mall_ReleasedPropertyGet:
			break;
			
		case NetRequestID.Mall_BuyPropertyCard:
			sb.AppendFormat("&propId={0}&propNum={1}", args[0], args[1]);
			break;
			
		case NetRequestID.Mall_ConsumeProperty:
			sb.AppendFormat("&propId={0}", args[0]);
			break;
			
		case NetRequestID.Pvp_InfoGet:
			break;
			
		case NetRequestID.Pvp_GameEnter:
			sb.AppendFormat("&gameType={0}", args[0]);
			break;

		case NetRequestID.Pvp_GameResult:
			sb.AppendFormat("&gameType={0}&oppIds={1}", args[0], args[1]);
			break;

		case NetRequestID.Pvp_MallInfoGet:
			sb.AppendFormat("&uid={0}", args[0]);
			break;

		case NetRequestID.Pvp_BuyFromMall:
			sb.AppendFormat("&pos={0}&uid={1}", args[0], args[1]);
			break;

		case NetRequestID.Pvp_PayForRefreshMall:
			sb.AppendFormat("&uid={0}", args[0]);
			break;
			
		case NetRequestID.Activity_SectionListGet:
			break;
			
		case NetRequestID.Activity_MonsterGet:
			sb.AppendFormat("&sectionId={0}", args[0]);
			break;
			
		case NetRequestID.Activity_NoticeListGet:
			break;
			
		case NetRequestID.User_BugReport:
			sb.AppendFormat("content={0}&gameId={1}&deviceType={2}&systemVersion={3}&gameVersion={4}&netType={5}", 
				args[0].ToString(), args[1].ToString(), args[2].ToString(), args[3].ToString(), args[4].ToString(), args[5].ToString());
			break;

		case NetRequestID.Mail_Receive:
			sb.AppendFormat("&mailId={0}", args[0]);
			break;

		case NetRequestID.User_getSNSList:
			break;

		case NetRequestID.User_saveSNSInfo:
			sb.AppendFormat("&snsUserName={0}&snsToken={1}&snsTokenSecret={2}", args[0], args[1], args[2]);
			break;

		case NetRequestID.User_NoticeGet:
			sb.AppendFormat("&uid={0}", args[0]);
			break;
		}

		// Logs the endpoint base followed by the id name.
		GUIDebug.Log(NetDef.ReqURLBase + id.ToString());

		// With no fields at all, the params value is an empty string and is sent without
		// encryption.
		if (sb.Length == 0)
			return string.Empty;

		// The encrypted text is Base64, and escaping turns its +, / and = into %2B, %2F and %3D.
		string strForCoded = ConvertString(sb.ToString(), true);

		// Older .NET runtimes reject very long input to Uri.EscapeDataString, so longer text is
		// escaped in 32766-character slices. Escaping works per character, so joining the pieces
		// gives the same result; a 70000-character string is escaped as 32766, 32766 and 4468.
		if (strForCoded.Length <= 32766)
		{
			return Uri.EscapeDataString(strForCoded);
		}
		else
		{
			StringBuilder retSb = new StringBuilder();
			while (true)
			{
				string slicedText = strForCoded.Substring(0, 32766);
				retSb.Append(Uri.EscapeDataString(slicedText));
				strForCoded = strForCoded.Substring(slicedText.Length);

				if (strForCoded.Length <= 32766)
				{
					retSb.Append(Uri.EscapeDataString(strForCoded));
					break;
				}
			}
			return retSb.ToString();
		}

	}

    /// <summary>
    /// Posts the params form field to NetDef.ReqURLBase plus the id name with underscores turned
    /// into dots, so User_InfoGet becomes User.InfoGet. Constructing the WWW starts the request
    /// immediately.
    /// </summary>
    public static WWW MakeWWW(NetRequestID id, ArrayList args, int retryNum)
    {
        WWWForm form = new WWWForm();
        form.AddField("params", MakeParams(id, args, retryNum));
		
		return new WWW(string.Format("{0}{1}", NetDef.ReqURLBase, id.ToString().Replace('_', '.')), form);
    }

	/// <summary>
	/// Checks that the reply belongs to the queue head, then hands the decoded payload to the
	/// listener for that id. User_GetUpdateMsg skips the check, since it comes from
	/// WaitUpdateReqDone and not the queue.
	/// </summary>
	private void NotifyListenter(NetRequestID reqId, int retCode, string retMsg, JsonReader jr)
	{
		// 这个协议的Request不是从队列里取的.
		if (reqId != NetRequestID.User_GetUpdateMsg && mRequestList.Count > 0)
		{
			// A mismatch drops the reply, and ReqCallback is not fired.
			if (mRequestList.Peek().Key != reqId)
			{
				GUIDebug.FormatLog("Notify Error: RequsetId does not match, " + 
				                   "reqId:{0}, retCode:{1}, retMsg:{2}",
				                   reqId,
				                   retCode,
				                   retMsg);
				return;
			}
		}
		
		// args stays null for update polls and when the queue is empty, so cases that index args
		// need a queued request.
		ArrayList args = null;
		if (reqId != NetRequestID.User_GetUpdateMsg && mRequestList.Count > 0)
			args = mRequestList.Peek().Value;

		// Only retCode 0 lets MapJson parse; otherwise listeners receive default values such as
		// null or 0 together with the code.
		bool parseEnabled = (retCode == 0);

		if (!parseEnabled)
		{
			GUIDebug.FormatLog("RequestFail: reqId:{2}, retCode: {0}, retMsg: {1}", retCode, retMsg, reqId);
		}

		switch (reqId)
		{
		case NetRequestID.BackYard_SimulatorInfoGet:
			mCombatStateListener.OnReqSimulatorEnemy(retCode, MapJson<BackYard_SimulatorInfoGet.nest_data>(parseEnabled, jr));
			break;

		case NetRequestID.Index_getKey:
			Debug.Log(jr.ToString());
			// args[1] is read here, although MakeParams sends only args[0], so callers supply
			// both; regionId is forwarded to InitServer afterwards.
			PlayerController.Instance.GenLoginData((int)args[1], MapJson<string>(parseEnabled, jr));
			SeltenorSdk.CallPluginMethod(PluginMethod.InitServer, new string[] { regionId });
			break;

		case NetRequestID.Index_tryGame:
		case NetRequestID.Index_loginForTest:
			LoginState.Instance.OnReqLogin(retCode, retMsg, 
			                               reqId == NetRequestID.Index_tryGame, 
			                               MapJson<Ret_LoginMessage>(parseEnabled, jr));
			break;

		case NetRequestID.User_SetGuideStep:
			mPlayerCtrlListener.OnReqSetGuideStep(retCode, MapJson<int>(parseEnabled, jr));
			break;

		case NetRequestID.User_GetGuideStep:
			mPlayerCtrlListener.OnReqSetGuideStep(retCode, MapJson<int>(parseEnabled, jr));
			break;

		case NetRequestID.User_InfoGet:
			mLoginStateListener.OnReqPlayerData(retCode, retMsg,
			                                    MapJson<User_InfoGet.nest_data>(parseEnabled, jr));
			break;

		case NetRequestID.User_InfoUpdate:
			mPlayerCtrlListener.OnReqUserInfoUpdate(retCode, MapJson<Ret_UserInfoUpdate>(parseEnabled, jr));
			break;
			
		case NetRequestID.User_FormationSetToDef:
			mMenuStateListener.OnReqSetDefFmtIdx(retCode, MapJson<int>(parseEnabled, jr), retMsg);
			break;

		case NetRequestID.User_GetInviteRwd:
			mPlayerCtrlListener.OnRequestGetFrdInviteRwd(retCode, MapJson<User_GetInviteRwd.nest_data>(parseEnabled, jr));
			break ;

		case NetRequestID.User_getSNSList:
			mPlayerCtrlListener.OnRequestSNSList(retCode, MapJson<int[]>(parseEnabled, jr));
			break;

		case NetRequestID.User_TakeChapterAwards:
			mPlayerCtrlListener.OnRequestTakeChapterAwards(retCode, MapJson<Ret_Chapter3StarReward[]>(parseEnabled, jr));
			break;

		case NetRequestID.User_ConsumeGiftCode:
			mPlayerCtrlListener.OnRequestConsumeGiftCode(retCode, MapJson<User_ConsumeGiftCode.nest_data>(parseEnabled, jr));
			break;

		case NetRequestID.User_GetSNSMessage:
			mPlayerCtrlListener.OnRequestGetSNSMessage(retCode, MapJson<User_GetSNSMessage.nest_data[]>(parseEnabled, jr));
			break;

		case NetRequestID.User_GetSNSAward:
			mPlayerCtrlListener.OnRequestGetSNSAward(retCode, MapJson<int>(parseEnabled, jr));
			break;

		case NetRequestID.User_saveSNSInfo:
			mPlayerCtrlListener.OnRequestSaveSNSInfo(retCode);
			break;

		case NetRequestID.User_GetUpdateMsg:
			mPlayerCtrlListener.OnReqSrvUpdateMsg(retCode, MapJson<Ret_SrvUpdateMsg>(parseEnabled, jr));
			break;

		case NetRequestID.Section_MonsterGet:
			mCombatStateListener.OnReqSectionEnemy(retCode, (int)args[0],
			                                       MapJson<Section_MonsterGet.nest_data[]>(parseEnabled, jr));
			mMenuStateListener.OnReqBattleEnyReady(retCode, retMsg);
			break;

		case NetRequestID.Section_StartBattle:
			mCombatStateListener.OnReqStartSecBattle(retCode, (int)args[0], MapJson<Section_StartBattle.nest_data>(parseEnabled, jr));
			break;
			
		case NetRequestID.Section_WarReport:
			// The payload fields are read only on success, because MapJson returns null on
			// failure; failure reports false, false and -1.
			if (parseEnabled)
			{
				Section_WarReport.nest_data data = MapJson<Section_WarReport.nest_data>(parseEnabled, jr);
				mCombatStateListener.OnReqBatResultValidation(retCode, data.validateRet, true, data.nextSectionId);
			}
			else
			{
				mCombatStateListener.OnReqBatResultValidation(retCode, false, false, -1);
			}
			break;

		case NetRequestID.Section_DropGet:
			mPlayerCtrlListener.OnReqBattleDrops(retCode, MapJson<Section_DropGet.nest_data>(parseEnabled, jr));
			break;
			
		case NetRequestID.Section_DrawCardStart:
			mPlayerCtrlListener.OnReqDrawCardStart(retCode, MapJson<Section_DrawCardStart.nest_data[]>(parseEnabled, jr));
			break;
			
		case NetRequestID.Section_DrawCardEnd:
			mPlayerCtrlListener.OnReqDrawCardEnd(retCode, MapJson<Section_DrawCardEnd.nest_data>(parseEnabled, jr));
			break;

		case NetRequestID.Pvp_InfoGet:
			mPlayerCtrlListener.OnReqPvpInfo(retCode, MapJson<Pvp_InfoGet.nest_data>(parseEnabled, jr));
			break;

		case NetRequestID.Pvp_GameEnter:
			mCombatStateListener.OnReqPvpEnemy(retCode, MapJson<Pvp_GameEnter.nest_data[]>(parseEnabled, jr));
			mMenuStateListener.OnReqBattleEnyReady(retCode, retMsg);
			break;

		case NetRequestID.Pvp_GameResult:
			// Parsed once and given to both listeners.
			Pvp_GameResult.nest_data pgrData = MapJson<Pvp_GameResult.nest_data>(parseEnabled, jr);
			mPlayerCtrlListener.OnReqPvpResult(retCode, retMsg, pgrData);
			mCombatStateListener.OnPvpBatEnd(retCode, retMsg, pgrData);
			break;
			
		case NetRequestID.Activity_SectionListGet:
			mPlayerCtrlListener.OnReqActivitySectionList(retCode,
			                                             MapJson<Activity_SectionListGet.nest_data>(parseEnabled, jr));
			break;
			
		case NetRequestID.Activity_MonsterGet:
			mCombatStateListener.OnReqActivitySecEnemy(retCode, (int)args[0],
			                                           MapJson<Activity_MonsterGet.nest_data[]>(parseEnabled, jr));
			mMenuStateListener.OnReqBattleEnyReady(retCode, retMsg);
			break;
			
		case NetRequestID.Cards_Drop:
			mPlayerCtrlListener.OnReqAddCard(retCode, MapJson<Ret_DebugDropCard>(parseEnabled, jr));
			break;

		case NetRequestID.Cards_Sell:
			mPlayerCtrlListener.OnRequestSellCards(retCode, MapJson<int>(parseEnabled, jr));
			break;
			
		case NetRequestID.Cards_Upgrade:
			mPlayerCtrlListener.OnReqCardUpgrade(retCode, MapJson<Ret_CardUpgrade>(parseEnabled, jr));
			break;
			
		case NetRequestID.Cards_Compose:
			mPlayerCtrlListener.OnReqCardCompose(retCode, MapJson<Ret_CardCompose>(parseEnabled, jr));
			break;

		case NetRequestID.User_ChangeFormation:
			mPlayerCtrlListener.OnReqChangeFormation(retCode);
			break;
			
		case NetRequestID.Cards_ChangeEquip:
			mPlayerCtrlListener.OnReqChangeEquip(retCode);
			break;
			
		case NetRequestID.Cards_AutoEquip:
			mPlayerCtrlListener.OnReqAutoEquip(retCode, MapJson<Ret_AutoEquip[]>(parseEnabled, jr));
			break;

		case NetRequestID.Cards_GetCulCards:
			mPlayerCtrlListener.OnReqCardsGetCulCards(retCode,
			                                          MapJson<Ret_CardsGetCulCards.nest_data.nest_cardInfo[]>(
				parseEnabled, jr));
			break;
		case NetRequestID.Cards_startCulCard:
			mPlayerCtrlListener.OnReqCardsStartCulCard(retCode,
			                                           MapJson<Ret_CardsStartCulCard.nest_data>(parseEnabled, jr));
			break;
		case NetRequestID.Cards_CancelCulCard:
			mPlayerCtrlListener.OnReqCardsCancelCulCard(retCode);
			break;
		case NetRequestID.Cards_payforCulCD:
			mPlayerCtrlListener.OnReqCardsPayforCulCD(retCode, MapJson<int>(parseEnabled, jr));
			break;
		case NetRequestID.Cards_finishCulCard:
			mPlayerCtrlListener.OnReqCardsFinishCulCard(retCode, MapJson<int>(parseEnabled, jr));
			break;
		case NetRequestID.Cards_addCulSlot:
			mPlayerCtrlListener.OnReqCardsAddCulSlot(retCode, MapJson<int>(parseEnabled, jr));
			break;

		case NetRequestID.Mall_ReleasedPropertyGet:
			mPlayerCtrlListener.OnReqPropertyItemList(retCode, MapJson<Ret_PropItemInfoList[]>(parseEnabled, jr));
			break;
			
		case NetRequestID.Mall_BuyPropertyCard:
			mPlayerCtrlListener.OnReqBuyPropertyItem(retCode, MapJson<Ret_BuyPropItem>(parseEnabled, jr));
			break;
			
		case NetRequestID.Mall_ConsumeProperty:
			mPlayerCtrlListener.OnReqUsePropertyItem(retCode, MapJson<Ret_UsePropItem>(parseEnabled, jr));
			break;

		case NetRequestID.Mail_Get:
			mPlayerCtrlListener.OnRequestMailList(retCode, MapJson<Mail_Get.nest_data[]>(parseEnabled, jr));
			break;

		case NetRequestID.Mail_SendInvite:
			mPlayerCtrlListener.OnRequestUserMailSendInvite(retCode);
			break;
			
		case NetRequestID.Mail_Delete:
			mPlayerCtrlListener.OnRequestUserMailDelete(retCode, (string)args[0]);
			break;
			
		case NetRequestID.Mail_DeleteAll:
			mPlayerCtrlListener.OnRequestUserMailDeleteAll(retCode);
			break;

		case NetRequestID.Mail_Send:
			mPlayerCtrlListener.OnRequestUserMailSend(retCode);
			break;

		case NetRequestID.Mail_DealWithFrdReq:
			// Reads args[2] and args[1], so callers of Mail_DealWithFrdReq pass at least three
			// arguments, although only the first two are sent.
			mPlayerCtrlListener.OnReqMailHandleInvite(retCode, (int)args[2], (int)args[1]);
			break;

		case NetRequestID.Mail_Receive:
			mPlayerCtrlListener.OnRequestUserMailReceive(retCode, MapJson<Mail_Receive.nest_data>(parseEnabled, jr));
			break;

		case NetRequestID.Friend_Get:
			mPlayerCtrlListener.OnRequestFriendList(retCode, MapJson<Friend_Get.nest_data[]>(parseEnabled, jr));
			break;
			
		case NetRequestID.Friend_Add:
			mPlayerCtrlListener.OnRequestAddFriends(retCode);
			break;
			
		case NetRequestID.Friend_Delete:
			mPlayerCtrlListener.OnRequestDeleteFriends(retCode);
			break;
		
		case NetRequestID.Friend_Recommend:
			mPlayerCtrlListener.OnRequestFriendRecommend(retCode,
			                                             MapJson<Friend_Recommend.nest_data[]>(parseEnabled, jr));
			break;

		case NetRequestID.Friend_GetListForHelp:
			mPlayerCtrlListener.OnReqFriendHelpList(retCode, MapJson<Friend_GetListForHelp.nest_data[]>(parseEnabled, jr));
			break;

		case NetRequestID.Friend_Help:
			mCombatStateListener.OnReqFriendHelpBattleStart(retCode, MapJson<Friend_Help.nest_data>(parseEnabled, jr));
			break;

		case NetRequestID.Friend_HelpEnd:
			break;
			
		case NetRequestID.Mall_InfoGet:
			mPlayerCtrlListener.OnReqMallInfoList(retCode, MapJson<Mall_InfoGet.nest_data>(parseEnabled, jr));
			break;
			
		case NetRequestID.Mall_DrawCard:
			mPlayerCtrlListener.OnReqMallPayDrawCard(retCode,
			                                         MapJson<Mall_DrawCard.nest_data[]>(parseEnabled, jr));
			break;
			
		case NetRequestID.Mall_ConsumePackage:
			mPlayerCtrlListener.OnReqMallPayPackage(retCode, (int)args[0],
			                                        MapJson<Mall_ConsumePackage.nest_data[]>(parseEnabled, jr));
			break;
			
		case NetRequestID.Mall_ConsumeFunction:
			mPlayerCtrlListener.OnReqMallPayFunction(retCode, (int)args[0], MapJson<int>(parseEnabled, jr));
			break;
			
		case NetRequestID.User_BugReport:
			mPlayerCtrlListener.OnRequestBugReport(retCode);
			break;

		case NetRequestID.Pvp_MallInfoGet:
			mPlayerCtrlListener.OnReqPrestigeShopList(retCode, MapJson<Pvp_MallInfoGet.nest_data>(parseEnabled, jr));
			break;

		case NetRequestID.Pvp_BuyFromMall:
			mPlayerCtrlListener.OnReqPrestigeShopBuy(retCode, MapJson<Ret_PvpBuyFromMall.nest_data>(parseEnabled, jr));
			break;

		case NetRequestID.Pvp_PayForRefreshMall:
			mPlayerCtrlListener.OnReqPrestigeShopRefresh(retCode, MapJson<Pvp_MallInfoGet.nest_data>(parseEnabled, jr));
			break;

		case NetRequestID.User_NoticeGet:
			mPlayerCtrlListener.OnRequestUserNoticeGet(retCode, MapJson<Ret_UserNoticeGet.nest_data>(parseEnabled, jr));
			break;
		}

		// If somebody asked for a callback, fire the event on each request
		if (ReqCallback != null)
		{
			ReqCallback(retCode, retMsg);
			// Cleared after the call, so a callback assigned during its own invocation is cleared
			// as well.
			ReqCallback = null;
		}
	}

	/// <summary>
	/// Handles a JSON message describing an SDK call result. Its method names a PluginMethod value,
	/// retCode and retMsg give the outcome, and data carries string values. Enum.Parse throws for a
	/// method name not in PluginMethod.
	/// </summary>
	private void OnAndroidMsg(string jsonMsg)
	{
		Ret_SDKMessage obj = MapJson<Ret_SDKMessage>(jsonMsg);

		GUIDebug.Log(string.Format("OnAndroidMessage:{0}, retCode:{1}, retMsg:{2}", obj.method, obj.retCode,
            obj.retMsg));

		PluginMethod jsMethod = (PluginMethod)Enum.Parse(typeof(PluginMethod), obj.method);
		switch (jsMethod)
		{
			case PluginMethod.Init:
			case PluginMethod.Logout:
                break;

			case PluginMethod.Login:
				SDKLoginState.Instance.DestroyMask();
                // On success it keeps data[4] and the integer parsed from data[0] for the server
                // selection pane, then asks for the server list. On failure it starts login again
                // with two empty strings.
                if (obj.retCode == 0)
                {
                    mKlsso = obj.data[4];
                    mUid = int.Parse(obj.data[0]);
					SeltenorSdk.CallPluginMethod(PluginMethod.GetServerList, null);
                }
                else
                {
					SeltenorSdk.CallPluginMethod(PluginMethod.Login, new string[] { string.Empty, string.Empty });
                }
                break;

            case PluginMethod.GetRegionList:
                Loading.Instance().Hide();

				List<string> regionIds = new List<string>();
				List<string> urls = new List<string>();
				List<string> names = new List<string>();        

				// Each entry is itself a JSON array string of id, name and url, stored in three
				// parallel lists by index.
				foreach (string s in obj.data)
                {
					string[] data = MapJson<string[]>(s);
					regionIds.Add(data[0]);
					names.Add(data[1]);
					urls.Add(data[2]);
				}

				new SelectServerPane(mKlsso, mUid){ regionIds = regionIds, serverUrls = urls, serverNames = names }.Show();
				break;

			case PluginMethod.GetUserInfo:
				SDKLoginState.Instance.ReqUserInfo(obj.retCode, obj.retMsg);
				break;

			case PluginMethod.UpdateRoleInfo:
				break;

			case PluginMethod.DoKLContactUs:
				break;
			
			case PluginMethod.GameMail:
				// Each mail handler that is set receives the first data value on success, or the
				// error message otherwise.
				if (OnWriteGameMail != null)
				{
					if (obj.retCode == 0)
						OnWriteGameMail(obj.retCode, obj.data[0]);
					else
						OnWriteGameMail(obj.retCode, obj.retMsg);
				}

				if (OnReplyMail != null)
				{
					if (obj.retCode == 0)
						OnReplyMail(obj.retCode, obj.data[0]);
					else
						OnReplyMail(obj.retCode, obj.retMsg);
				}

				break;

			case PluginMethod.Pay:
				break;

			case PluginMethod.PaySuccessCallBack:
				break;

			case PluginMethod.BindKLUserAccount:
				// Arguments are passed in the order data[2], data[0], data[1], and only when
				// retCode is 0.
				if (OnBind != null && obj.retCode == 0)
					OnBind(obj.data[2], obj.data[0], obj.data[1]);
				break;

			case PluginMethod.KLUserSnsShare:
				if (OnSendSNS != null)
					OnSendSNS(obj.retCode, obj.retMsg);
				if (OnSendInviteSNS != null)
					OnSendInviteSNS(obj.retCode, obj.retMsg);
				break;
		}

		// If somebody asked for a callback, fire the event on each android callback message
		if (ReqCallback != null)
		{
			ReqCallback(obj.retCode, obj.retMsg);
			ReqCallback = null;
		}
	}

	/// <summary>
	/// Restarts polling. CancelInvoke with no arguments cancels every Invoke on this component;
	/// then SrvMsgUpdate runs at once and every 300 seconds after.
	/// </summary>
	public void StartReqSrvUpdate()
	{
		if (this.IsInvoking())
			this.CancelInvoke();

		InvokeRepeating("SrvMsgUpdate", 0f, SRVMSG_UPDATE_INTERVAL);
	}

	/// <summary>
	/// 向服务器申请更新信息，暂时为广播信息，
	/// </summary>
	private void SrvMsgUpdate()
	{
		StartCoroutine(WaitUpdateReqDone(NetRequestID.User_GetUpdateMsg, null));
	}

	/// <summary>
	/// Makes one attempt only. The loop body always ends in break, so a timeout or error is dropped
	/// without a dialog or retry. It leaves the queue and mWWW untouched, and the using block
	/// disposes the WWW when the coroutine ends.
	/// </summary>
	private IEnumerator WaitUpdateReqDone(NetRequestID reqId, ArrayList args)
	{
		using (WWW w = MakeWWW(reqId, args, 0))
		{
			float reqTimeStart = 0;
			while (true)
			{
				reqTimeStart = Time.realtimeSinceStartup;

				// Yielding null checks again on the next frame.
				while (!w.isDone && Time.realtimeSinceStartup - reqTimeStart < TIME_OUT_SECONDS)
					yield return null;
				

				if (w.isDone && w.error == null)
				{
					int retCode;
					string retMsg;
					JsonReader jr;
					HandleReturnData(reqId, w.text, out retCode, out retMsg, out jr);
					
					NotifyListenter(reqId, retCode, retMsg, jr);
				}

				break;
			}
		}
	}

    /// <summary>
    /// Logs and returns default(T) when the text cannot be mapped to T, so callers see null or zero
    /// instead of an exception.
    /// </summary>
    public static T MapJson<T>(string str)
    {
		try
		{
			return JsonMapper.ToObject<T>(str);
		}
		catch 
		{
			GUIDebug.FormatLog("Map {0} to Type {1} Fail.", str, typeof(T));
			return default(T);
		}
    }

	/// <summary>
	/// Returns default(T) without reading when succeed is false. Otherwise it maps from the
	/// reader's current position, which HandleReturnData leaves at the data value.
	/// </summary>
	public static T MapJson<T>(bool succeed, JsonReader jr)
	{
		if (!succeed)
			return default(T);

		try
		{
			return JsonMapper.ToObject<T>(jr);
		}
		catch 
		{
			GUIDebug.FormatLog("Map {0}/{1} to Type {2} Fail.", jr.Token, jr.Value, typeof(T));
			return default(T);
		}
	}

	#region Events

	// Event Listener
	private ILoginStateNetListener mLoginStateListener = null;
	/// <summary>
	/// Each slot holds a single listener; a later AddEventListener call for the same interface
	/// replaces the earlier one. NotifyListenter calls them without null checks, so the listener
	/// for a request's id is registered before that request is sent.
	/// </summary>
	private IMenuStateNetListener mMenuStateListener = null;
	private ICombatStateNetListener mCombatStateListener = null;
	private IPlayerDataNetListener mPlayerCtrlListener = null;

	public void AddEventListener(ILoginStateNetListener listener)
	{
		mLoginStateListener = listener;
	}

	public void AddEventListener(IMenuStateNetListener listener)
	{
		mMenuStateListener = listener;
	}

	public void AddEventListener(ICombatStateNetListener listener)
	{
		mCombatStateListener = listener;
	}

	public void AddEventListener(IPlayerDataNetListener listener)
	{
		mPlayerCtrlListener = listener;
	}
	#endregion

	#region SDK
	public Action<string, string, string> OnBind;

	public Action<int, string> OnSendSNS;
	public Action<int, string> OnSendInviteSNS;

	public Action<int, string> OnWriteGameMail;
	public Action<int, string> OnReplyMail;

	/// <summary>
	/// Filled on a successful SDK login and passed to SelectServerPane when the region list
	/// arrives.
	/// </summary>
	private string mKlsso;
	private int mUid;

	/// <summary>
	/// Sent as the argument of InitServer after an Index_getKey reply.
	/// </summary>
	public string regionId;
	#endregion

	/// <summary>
	/// Anything other than a carrier or LAN connection, including NotReachable, gives the localized
	/// none label.
	/// </summary>
	public string NetTypeNameString
	{
		get
		{
			switch (Application.internetReachability)
			{
				case NetworkReachability.ReachableViaCarrierDataNetwork:
					return Localization.instance.Get("_NetTypeMobile");
				case NetworkReachability.ReachableViaLocalAreaNetwork:
					return Localization.instance.Get("_NetTypeWIFI");
				default:
					return Localization.instance.Get("_NetTypeNone");
			}
		}
	}

	/// <summary>
	/// Uses 1024-based units with two decimals, so 1536 gives 1.50KB and 1048576 gives 1.00MB. Zero
	/// or a negative value gives 0B, and since an int stops near 2 GB, GB is the last unit.
	/// </summary>
	public static string FormatBytes(int bytes)
	{
		if (bytes <= 0)
			return "0B";

		if (bytes < 1024)
			return string.Format("{0}B", bytes);

		int k = 1024;
		if (bytes / k < 1024)
			return string.Format("{0:f2}KB", (float)bytes / k);

		k *= 1024;
		if (bytes / k < 1024)
			return string.Format("{0:f2}MB", (float)bytes / k);

		k *= 1024;
		return string.Format("{0:f2}GB", (float)bytes / k);

	}
}
