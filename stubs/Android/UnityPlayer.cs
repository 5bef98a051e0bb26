// Stand-in for the Java side of the platform SDK (com.unity3d.player.UnityPlayer.currentActivity): a sign-in and billing stand-in that answers through UnitySendMessage; data from sdk.json (beside the binary, or stubs/Android/ next to Application.dataPath).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;
using UnityEngine;

namespace com.unity3d.player
{
	public class UnityPlayer
	{
		public static readonly UnityPlayerActivity currentActivity = new UnityPlayerActivity();
		public static readonly List<string> Calls = new List<string>();
		public static readonly JsonElement Settings = LoadSettings();
		public static string ServerUrl = Settings.GetProperty("serverUrl").GetString();
		public static int PayAnswer = -1;

		static JsonElement LoadSettings()
		{
			foreach (string f in new[] { Path.Combine(AppContext.BaseDirectory, "sdk.json"), Path.Combine(Application.dataPath, "..", "stubs", "Android", "sdk.json") })
				if (File.Exists(f))
					return JsonDocument.Parse(File.ReadAllText(f), new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip }).RootElement;
			throw new FileNotFoundException("sdk.json");
		}

		internal static void Record(string method, params object[] args)
		{
			Calls.Add(method + "(" + string.Join(", ", args.Select(a => Convert.ToString(a, CultureInfo.InvariantCulture))) + ")");
		}

		internal static string[] Strings(string name)
		{
			return Settings.GetProperty(name).EnumerateArray().Select(e => e.GetString()).ToArray();
		}

		public static void UnitySendMessage(string objectName, string methodName, string message)
		{
			EngineHost.Post(() => GameObject.Find(objectName).SendMessage(methodName, message));
		}

		// The SDK answers after its own work (a few frames): the game's request queue pops a reply's request only at the end of a frame.
		internal static void Answer(string method, int retCode, string retMsg, params string[] data)
		{
			string json = JsonSerializer.Serialize(new { method, retCode, retMsg, data });
			Later(3, () => UnitySendMessage("NetworkManager", "OnAndroidMsg", json));
		}

		static void Later(int frames, Action a)
		{
			EngineHost.Post(frames <= 1 ? a : () => Later(frames - 1, a));
		}
	}

	public class UnityPlayerActivity
	{
		public void InitKLSDK(string location, string productId, string unionId, string unionSid, string gameCode, bool log)
		{
			UnityPlayer.Record(nameof(InitKLSDK), location, productId, unionId, unionSid, gameCode, log);
			UnityPlayer.Answer("Init", 0, "");
		}

		public void Login(string a, string b)
		{
			UnityPlayer.Record(nameof(Login), a, b);
			UnityPlayer.Answer("Login", 0, "", UnityPlayer.Strings("login"));
		}

		public void GetServerList()
		{
			UnityPlayer.Record(nameof(GetServerList));
			UnityPlayer.Answer("GetRegionList", 0, "", UnityPlayer.Settings.GetProperty("regions").EnumerateArray()
				.Select(r => JsonSerializer.Serialize(r.EnumerateArray().Select(e => e.GetString().Replace("{server}", UnityPlayer.ServerUrl)))).ToArray());
		}

		public void InitServer(string regionId)
		{
			UnityPlayer.Record(nameof(InitServer), regionId);
			UnityPlayer.Answer("GetUserInfo", 0, "");
		}

		public void WriteGameMail(string to)
		{
			UnityPlayer.Record(nameof(WriteGameMail), to);
			UnityPlayer.Answer("GameMail", 0, "", UnityPlayer.Settings.GetProperty("gameMail").GetString());
		}

		public void WriteEmail(string text) { UnityPlayer.Record(nameof(WriteEmail), text); }

		public void SendSmsMessage(string text) { UnityPlayer.Record(nameof(SendSmsMessage), text); }

		// The platform's own bind and share screens finishing (GartaFen calls them).
		public void BindKLUserAccount()
		{
			UnityPlayer.Record(nameof(BindKLUserAccount));
			UnityPlayer.Answer("BindKLUserAccount", 0, "", UnityPlayer.Strings("bind"));
		}

		public void KLUserSnsShare(string content)
		{
			UnityPlayer.Record(nameof(KLUserSnsShare), content);
			UnityPlayer.Answer("KLUserSnsShare", 0, "");
		}

		public void Purchase(string productId)
		{
			UnityPlayer.Record(nameof(Purchase), productId);
			UnityPlayer.Answer("Pay", UnityPlayer.PayAnswer, UnityPlayer.PayAnswer == 0 ? "paid" : "not paid");
		}

		public string GetNetworkInfo()
		{
			UnityPlayer.Record(nameof(GetNetworkInfo));
			return UnityPlayer.Settings.GetProperty("networkInfo").GetString();
		}

		public void InitAD(string a, string b) { UnityPlayer.Record(nameof(InitAD), a, b); }

		public void SetUnityMsgHandler(string objectName, string method) { UnityPlayer.Record(nameof(SetUnityMsgHandler), objectName, method); }

		public void SetScreenBrightness(float value) { UnityPlayer.Record(nameof(SetScreenBrightness), value); }

		public void ShowFloatButton(bool show) { UnityPlayer.Record(nameof(ShowFloatButton), show); }

		public void EnterCenter() { UnityPlayer.Record(nameof(EnterCenter)); }

		public void Logout() { UnityPlayer.Record(nameof(Logout)); }

		public void ExitSDK() { UnityPlayer.Record(nameof(ExitSDK)); }
	}
}
