/*
 * The main game object: it holds a static instance, drives a table of game states each frame,
 * handles the desktop Escape key, and hosts shared helpers for settings, MD5 and server time.
 * Awake sets the instance and version text; Start then builds the login, menu and combat states
 * and enters login. Update does nothing with states until InitApp sets mInitDone. Coroutine
 * helpers send work to the simulator instead when simulator mode is on.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Security.Cryptography;

public class CardGame:MonoBehaviour
{
	public enum GameSetting
	{
		SoundOnBGM = 0,
		SoundOnSE = 1,
	}

	/// <summary>
	/// Baseline from which the build counter in VerCode counts hours.
	/// </summary>
	readonly DateTime BUILD_DATE_BEGIN = new DateTime (2013, 05, 01);

	/// <summary>
	/// Set in Awake; Instance() returns null before that.
	/// </summary>
	static CardGame instance;

	private CardGame ()
	{
	}
	#region Game Control

	bool mInitDone = false;
	GSBase mCurState;
	#endregion

	#region Misc
	public static string Version = "0.0.1";
	public static string VerCode = "N/A";

	static int keyPressed = 0;
	public static bool activeEscKey = true;
	static System.DateTime UtcStart = new System.DateTime (1970, 1, 1, 0, 0, 0, 0, DateTimeKind.Utc);
	#endregion

	public static CardGame Instance ()
	{
		return instance;
	}

	/// <summary>
	/// Routes to CardGameSimulator while SimulatorMode is set, so shared code can run coroutines in
	/// either scene.
	/// </summary>
	public static Coroutine RunCoroutine (IEnumerator routine)
	{
		if (CardGameSimulator.SimulatorMode) {
			return CardGameSimulator.Instance ().StartCoroutine (routine);
		}
		return Instance ().StartCoroutine (routine);
	}
	
	public static void StopAllCoroutine ()
	{
		if (CardGameSimulator.SimulatorMode) {
			CardGameSimulator.Instance ().StopAllCoroutines ();
		}else{
			Instance ().StopAllCoroutines ();
		}
	}

	public GestureCamera MainCamera{
		get;set;
	}

	/// <summary>
	/// Registers the instance first so anything created below can already call Instance().
	/// </summary>
	void Awake ()
	{
		instance = this;

		InitGameSettings ();

		// Takes the first camera carrying a GestureCamera; MainCamera stays null if none has one.
		foreach (Camera cam in Camera.allCameras) {
			GestureCamera gcam = cam.GetComponent<GestureCamera> ();
			if (gcam != null) {
				MainCamera = gcam;
				break;
			}
		}

		LoadingPanel.Instance ();

		#region setup version
		// The resource holds a DateTime in ToBinary form; a missing or unparsable file leaves
		// VerCode as "N/A".
		TextAsset buildDateText = Resources.Load ("DATA/builddate") as TextAsset;
		long buildBinary;
		if (buildDateText != null && long.TryParse (buildDateText.text, out buildBinary)) {
			//Date
			DateTime buildDate = DateTime.FromBinary (buildBinary);
			TimeSpan timeSpan = buildDate - BUILD_DATE_BEGIN;
			// The third version number is whole hours since the baseline: a build 50.5 hours later
			// gives "Ver 0.95.50".
			VerCode = string.Format ("Ver 0.95.{0}({1}/{2} {3})", (int)timeSpan.TotalHours, buildDate.Month, buildDate.Day, buildDate.ToShortTimeString ());
		}
		#endregion
	}

	void Start ()
	{
		InitApp ();
	}

	void Update ()
	{
		if (mInitDone) {
			// A state asks to leave by setting ReadyToSwitchState and NextState; the old state
			// exits before the new one enters, and the new one gets its first update in the same
			// frame.
			if (mCurState.ReadyToSwitchState) {
				mCurState.ExitState ();
				mCurState = mStates [(int)mCurState.NextState];
				mCurState.EnterState ();
			}
			mCurState.UpdateState ();
		}
		
		//桌面ESC退出逻辑
		if(!GuideRouter.isActive && activeEscKey && Input.GetKeyUp (KeyCode.Escape)){
			// On the main pane or login screen Escape first acts as a back button and asks to quit
			// only if none is active.
			if(MainPane.Instance().IsActive() || mCurState == mStates[(int)GameState.GS_LOGIN]){
				bool retFlag = false;
                // Scans from the most recently added back button down, so the newest active one
                // receives the click.
                for (int i = ButtonControl.retButtonGo.Count; i > 0; --i)
                {
                    if(ButtonControl.retButtonGo[i-1].GetComponent<ButtonControl>().IsActive()){
                        ButtonControl.retButtonGo[i-1].SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
						retFlag = true;
						break;
					}
				}
				if(!retFlag){
					// Confirming logs out through the SDK before quitting.
					MessageBox.ShowMessage(string.Empty, Localization.instance.Get("QuitGame"), (GameObject btn)=>{
						SeltenorSdk.CallPluginMethod(PluginMethod.Logout);
						Application.Quit();
					});
				}
			}else if(!MainPane.Instance().IsActive()){
                // Elsewhere, Escape clicks the newest back button whose GameObject is active, and
                // never offers to quit.
                for (int i = ButtonControl.retButtonGo.Count; i > 0; --i)
                {
                    if (ButtonControl.retButtonGo[i - 1].active)
                    {
                        ButtonControl.retButtonGo[i-1].SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
						break;
					}
				}
			}
		}
	}

	// Saves the local card sets once they are loaded (CardsInfo.Init makes node), as Unity quits.
	void OnApplicationQuit ()
	{
		if (CardsInfo.node != null)
			UIInfo.Instance ().OnExit ();
	}

	/// <summary>
	/// Runs the loading phases in order: resource list, database, effects, then scene resources.
	/// </summary>
	public IEnumerator InitResource ()
	{
		LoadingPanel.Instance ().NewPhase ();

		ResourceManager.Instance.Initialize ();
		yield return StartCoroutine (ResourceManager.Instance.UpdateInfoList ());
		yield return LoadingPanel.Instance().ProcessPhase ();

		yield return StartCoroutine (ResourceManager.Instance.InitDatatbase ());
		EffectManager.NewInstance ();

		//加载场景相关资源
		yield return LoadingPanel.Instance().ProcessPhase();
		
		// The loading panel's end phase runs only once the player has passed at least one guide
		// step.
		if(PlayerController.Instance.FinishedGuideStep > 0){
			yield return LoadingPanel.Instance().EndPhase ();
		}
	}

	#region GameState

	/// <summary>
	/// Indexed by GameState; only the states built in InitApp are filled, and the rest stay null.
	/// </summary>
	GSBase[] mStates = new GSBase[(int)GameState.GS_TOTAL];

	/// <summary>
	/// Seeds Random with the current millisecond, 0 to 999. It then loads the shared sounds and
	/// starts the menu music, builds and initializes the three states, and registers them with the
	/// network manager. It enters login last and only then sets mInitDone, so Update never sees a
	/// half-built table.
	/// </summary>
	void InitApp ()
	{
		// 初始化随机数种子
		UnityEngine.Random.seed = DateTime.Now.Millisecond;

		//共用的声音资源
		SoundManager.Instance ().LoadSoundGroup (SoundManager.SoundGroup.Menu);
		SoundManager.Instance ().LoadSoundGroup (SoundManager.SoundGroup.Common);

		SoundManager.Instance ().PlayBGM ("MenuBGM", loop: true, fadein: true);

		GSBase gsLogin;
		// SDK_LOGIN selects the SDK login flow instead of the built-in login screen.
		if (PlayerController.SDK_LOGIN) {
			gsLogin = new SDKLoginState ();
		}else{
			gsLogin = new LoginState ();
		}
		MenuState gsMenu = new MenuState ();
		CombatState gsCombat = new CombatState ();

		gsLogin.Init();
		gsMenu.Init ();
		gsCombat.Init ();

		NetworkManager.InitEncryption ();
		// The login state is registered through its ILoginStateNetListener interface.
		NetworkManager.Instance().AddEventListener((ILoginStateNetListener)gsLogin);
		NetworkManager.Instance().AddEventListener(gsMenu);
		NetworkManager.Instance().AddEventListener(gsCombat);
		NetworkManager.Instance().AddEventListener(PlayerController.Instance);
		
		mStates [(int)GameState.GS_LOGIN] = gsLogin;
		mStates [(int)GameState.GS_MENU] = gsMenu;
		mStates [(int)GameState.GS_COMBAT] = gsCombat;
		
		mCurState = gsLogin;
		mCurState.EnterState ();
		
		mInitDone = true;
	}

	#endregion
	

	/// <summary>
	/// Returns the digest as 32 lowercase hex characters of the UTF-8 bytes.
	/// </summary>
	public static string ComputeMD5 (string input)
	{
		//创建md5对象
		MD5 mD5 = MD5.Create ();

		//将字符串转换为byte[]
		byte[] byteNew = System.Text.Encoding.UTF8.GetBytes (input);

		//调用加密方法
		byte[] byteCrypto = mD5.ComputeHash (byteNew);

		//将加密结果转换为字符串
		System.Text.StringBuilder sb = new System.Text.StringBuilder ();
		// "x2" pads each byte to two digits, so 0x0A becomes "0a".
		foreach (byte b in byteCrypto) {
			//按照16进制转换字符串
			sb.Append (b.ToString ("x2"));
		}
		
		return sb.ToString ();
	}

	/// <summary>
	/// Server time minus local time; zero until SyncSrvTime runs.
	/// </summary>
	static TimeSpan sLocalSrvTimeSpan;
	
	/// <summary>
	/// Shifts local time onto server time and returns whole seconds since the Unix epoch in UTC. If
	/// the server runs 30 s ahead, local T maps to the stamp of T+30 s.
	/// </summary>
	public static int ToSrvTimeStamp (DateTime localTime)
	{
		DateTime srvLocalTime = localTime + sLocalSrvTimeSpan;
		DateTime srvUtcTime = srvLocalTime.ToUniversalTime ();
		return (int)( srvUtcTime.ToUniversalTime () - UtcStart.ToUniversalTime ()).TotalSeconds;
	}

	/// <summary>
	/// Inverse of ToSrvTimeStamp: the epoch plus seconds, turned into local time, minus the same
	/// offset.
	/// </summary>
	public static DateTime ToLocalDateTime (int srvTimeStamp)
	{	
		//按照服务器提供的1970年1月1日的UTC0时区规则来反算，传入的是秒
		DateTime srvLocalTimeAsUtc0 = UtcStart.AddSeconds(srvTimeStamp).ToLocalTime ();
		return srvLocalTimeAsUtc0 - sLocalSrvTimeSpan;
	}

	/// <summary>
	/// Call with the server's time once it is known; later conversions use the offset measured at
	/// that moment.
	/// </summary>
	public static void SyncSrvTime (DateTime srvTimeInLocalZone)
	{
		sLocalSrvTimeSpan = srvTimeInLocalZone - DateTime.Now;
	}

	/// <summary>
	/// Turns both sounds on by default, only when no value was stored yet.
	/// </summary>
	static void InitGameSettings ()
	{
		if (!PlayerPrefs.HasKey (GameSetting.SoundOnBGM.ToString ())) {
				PlayerPrefs.SetInt (GameSetting.SoundOnBGM.ToString (), 1);
		}
		if (!PlayerPrefs.HasKey (GameSetting.SoundOnSE.ToString ())) {
				PlayerPrefs.SetInt (GameSetting.SoundOnSE.ToString (), 1);
		}
		PlayerPrefs.Save ();
	}
	
	/// <summary>
	/// An absent key reads as off, and any nonzero value reads as on.
	/// </summary>
	public static bool GetSetting (GameSetting gs)
	{
		if(PlayerPrefs.HasKey(gs.ToString())){
			return (PlayerPrefs.GetInt(gs.ToString()) == 0)?false:true;
		}
		return false;
	}

	public static void SaveSetting (GameSetting gs, bool val)
	{
		PlayerPrefs.SetInt(gs.ToString(), (val)?1:0);
		PlayerPrefs.Save();
	}
}
