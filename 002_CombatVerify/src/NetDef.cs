/*
 * Holds the game's network endpoints and test values as static state. A server enum indexes two
 * parallel arrays, base URLs and request prefixes ending in "/?act=", and ServerIndex picks which
 * entry ServerURL and ReqURLBase return. SetServerURL rewrites both arrays together so they stay
 * matched.
 */
using UnityEngine;

public static class NetDef
{
	private const string UpdateListURLBase = "http://t1.mw.gameserver.example/bundle";
	
	/// <summary>
	/// Enum values are used as array indices, so their order must match ServerURLList and
	/// ReqURLBaseList.
	/// </summary>
	public enum Server {
	  Server_Rel,	
	  Server_Dev,
	  Server_3rd,
	}
	
	public static readonly string[] ServerNames = {Server.Server_Rel.ToString(), Server.Server_Dev.ToString()};	

	private static string[] ServerURLList = { "http://t1.mw.gameserver.example", "http://www.cardportal.example", "http://s0.mw.gameserver.example" };
	/// <summary>
	/// Static initializers run in textual order, so this relies on ServerURLList being declared
	/// above it.
	/// </summary>
	private static string[] ReqURLBaseList = {
	 string.Format ("{0}/?act=", ServerURLList[(int)NetDef.Server.Server_Rel]),
	 string.Format ("{0}/?act=", ServerURLList[(int)NetDef.Server.Server_Dev]),
	 string.Format ("{0}/?act=", ServerURLList[(int)NetDef.Server.Server_3rd]),
	};
	
	public static void SetServerURL(NetDef.Server s, string url) {
		ServerURLList[(int)s] = url;
		ReqURLBaseList[(int)s] = string.Format ("{0}/?act=", url);
	}
	
	public static string GetServerURL(NetDef.Server s) {
		return ServerURLList[(int)s];
	}

	/// <summary>
	/// Defaults to Server_Rel, the zero value, until set.
	/// </summary>
	public static Server ServerIndex {get; set;} 
	
	public static string ServerURL { get {return ServerURLList[(int)ServerIndex];} }
	
	public static string ReqURLBase { get {return ReqURLBaseList[(int)ServerIndex];} }
	
	public static string AssetInfoListURL {
		get {
			return string.Format("{0}/{1}/android/{2}.txt", UpdateListURLBase, ResourceManager.AssetVersion, "AssetInfoList");
		}
	}
	
	
	public static string DummyUID = string.Empty;
	
	public static string TestUsrName = "test1";
	public static string TestUsrPwd = "123";
	
	public static int TesterUserID = 4;
	public static int TesterChapterID = 1;
	public static int TesterSectionID = 101;
	public static int TesterFriendID = 3;
	public static string TesterMailId = "3_4";
	public static int SimulatorUID = 22;
	public static string TesterSoldCardID = "10034_259";
	public static int AddCharCardID = 10030;
	public static int PackageId = 2000;
	public static string TesterUpgradedCard = "10002_20";
	public static string TesterUpgradeUsedCards = "10002_21";
}
