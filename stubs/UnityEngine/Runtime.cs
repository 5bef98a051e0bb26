// Stand-in for Unity's runtime services (headless engine): Time, Random, Debug, Input, Screen, Application, PlayerPrefs, SystemInfo, attributes, enums.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public sealed class Time
	{
		static float s_time, s_real, s_delta, s_scale = 1f;
		static int s_frame;
		internal static void Reset() { s_time = s_real = s_delta = 0f; s_scale = 1f; s_frame = 0; }
		internal static void BeginFrame()
		{
			s_frame++;
			s_delta = EngineHost.FixedStep * s_scale;
			s_time += s_delta;
			s_real += EngineHost.FixedStep;
		}
		public static float deltaTime { get { return s_delta; } }
		public static float time { get { return s_time; } }
		public static float realtimeSinceStartup { get { return s_real; } }
		public static float timeScale { get { return s_scale; } set { s_scale = value; } }
		public static int frameCount { get { return s_frame; } }
	}

	public sealed class Random
	{
		static int s_seed;
		static System.Random s_rng = new System.Random(0);
		public static int seed { get { return s_seed; } set { s_seed = value; s_rng = new System.Random(value); } }
		public static float value { get { return s_rng.Next(0x1000001) / (float)0x1000000; } }
		public static float Range(float min, float max) { return min + value * (max - min); }
		public static int Range(int min, int max) { return max > min ? (int)(min + (long)(s_rng.NextDouble() * ((long)max - min))) : min; }
	}

	public enum LogType { Error, Assert, Warning, Log, Exception }

	public sealed class Debug
	{
		internal static void Write(LogType type, string msg, string stack)
		{
			Console.Error.WriteLine((type == LogType.Log ? "" : type + ": ") + msg);
			Application.LogCallback cb = Application.s_logCallback;
			if (cb != null)
			{
				Application.s_logCallback = null;
				try { cb(msg, stack ?? "", type); } finally { Application.s_logCallback = cb; }
			}
		}
		static string Str(object m) { return m == null ? "Null" : m.ToString(); }
		public static void Log(object message) { Write(LogType.Log, Str(message), null); }
		public static void LogWarning(object message) { Write(LogType.Warning, Str(message), null); }
		public static void LogError(object message) { Write(LogType.Error, Str(message), null); }
		public static void LogException(Exception e) { Write(LogType.Exception, e.GetType().Name + ": " + e.Message, e.StackTrace); Console.Error.WriteLine(e.StackTrace); }
	}

	public enum KeyCode { None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32 }
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
	public struct Touch
	{
		public Vector2 position { get; }
		public Vector2 deltaPosition { get; }
		public TouchPhase phase { get; }
	}

	public sealed class Input
	{
		public static bool GetKey(KeyCode key) { return EngineHost.s_keys.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return EngineHost.s_keys.Contains(key); }
		public static Vector3 mousePosition { get; internal set; }
		public static int touchCount { get { return 0; } }
		public static Touch GetTouch(int index) { return new Touch(); }
	}

	public sealed class Screen
	{
		public static int width { get { return 960; } }
		public static int height { get { return 640; } }
		public static int sleepTimeout { get; set; }
	}
	public sealed class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}

	public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, Android = 11 }
	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

	public sealed class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);
		internal static LogCallback s_logCallback;
		public static RuntimePlatform platform { get; internal set; } = RuntimePlatform.Android;
		public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }
		public static string dataPath { get { return EngineHost.s_dataPath; } }
		public static string streamingAssetsPath { get { return EngineHost.s_dataPath + "/StreamingAssets"; } }
		public static string persistentDataPath { get { return EngineHost.s_persistentDataPath; } }
		public static bool isEditor { get { return platform == RuntimePlatform.WindowsEditor || platform == RuntimePlatform.OSXEditor; } }
		public static bool isPlaying { get { return true; } }
		// Unity sends OnApplicationQuit to the scene's behaviours before the player ends.
		public static void Quit()
		{
			if (!EngineHost.QuitRequested) foreach (MonoBehaviour b in EngineHost.s_behaviours.ToArray()) if (b.m_on) Messages.Send(b, "OnApplicationQuit", null);
			EngineHost.QuitRequested = true;
		}
		public static void CaptureScreenshot(string filename) { }
		public static void RegisterLogCallback(LogCallback handler) { s_logCallback = handler; }
		// A scene of an open scene bundle: the bundle's layout of that name; its root's children become scene roots.
		public static AsyncOperation LoadLevelAdditiveAsync(string name)
		{
			foreach (AssetBundle b in AssetBundle.s_open.ToArray())
			{
				GameObject level = b.Load(name, typeof(GameObject)) as GameObject;
				if (level == null) continue;
				Transform root = ((GameObject)Object.Instantiate(level)).transform;
				while (root.childCount > 0) root.GetChild(0).parent = null;
				Object.DestroyImmediate(root.gameObject);
				break;
			}
			return new AsyncOperation();
		}
	}

	public sealed class SystemInfo
	{
		public static string deviceModel { get { return "Headless"; } }
		public static string operatingSystem { get { return "Android OS 4.4 / API-19"; } }
	}

	public sealed class PlayerPrefs
	{
		static Dictionary<string, object> s_prefs = new Dictionary<string, object>();
		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }
		static string Esc(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r"); }
		static string Unesc(string s)
		{
			StringBuilder b = new StringBuilder();
			for (int i = 0; i < s.Length; i++)
			{
				char c = s[i];
				if (c == '\\' && i + 1 < s.Length) { c = s[++i]; b.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c); }
				else b.Append(c);
			}
			return b.ToString();
		}
		internal static void Load()
		{
			s_prefs = new Dictionary<string, object>();
			if (!File.Exists(FilePath)) return;
			foreach (string line in File.ReadAllLines(FilePath, Encoding.UTF8))
			{
				string[] p = line.Split('\t');
				if (p.Length != 3) continue;
				string k = Unesc(p[0]), v = Unesc(p[2]);
				if (p[1] == "i") s_prefs[k] = int.Parse(v, CultureInfo.InvariantCulture);
				else if (p[1] == "f") s_prefs[k] = float.Parse(v, CultureInfo.InvariantCulture);
				else s_prefs[k] = v;
			}
		}
		public static void Save()
		{
			StringBuilder b = new StringBuilder();
			foreach (KeyValuePair<string, object> kv in s_prefs)
			{
				string t = kv.Value is int ? "i" : kv.Value is float ? "f" : "s";
				string v = kv.Value is float ? ((float)kv.Value).ToString("R", CultureInfo.InvariantCulture) : Convert.ToString(kv.Value, CultureInfo.InvariantCulture);
				b.Append(Esc(kv.Key)).Append('\t').Append(t).Append('\t').Append(Esc(v)).Append('\n');
			}
			Directory.CreateDirectory(Application.persistentDataPath);
			File.WriteAllText(FilePath, b.ToString(), new UTF8Encoding(false));
		}
		static void Set(string key, object v) { s_prefs[key] = v; Save(); }
		public static void SetInt(string key, int value) { Set(key, value); }
		public static void SetFloat(string key, float value) { Set(key, value); }
		public static void SetString(string key, string value) { Set(key, value ?? ""); }
		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue) { object v; return s_prefs.TryGetValue(key, out v) && v is int ? (int)v : defaultValue; }
		public static float GetFloat(string key) { return GetFloat(key, 0f); }
		public static float GetFloat(string key, float defaultValue) { object v; return s_prefs.TryGetValue(key, out v) && v is float ? (float)v : defaultValue; }
		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string defaultValue) { object v; return s_prefs.TryGetValue(key, out v) && v is string ? (string)v : defaultValue; }
		public static bool HasKey(string key) { return s_prefs.ContainsKey(key); }
		public static void DeleteKey(string key) { if (s_prefs.Remove(key)) Save(); }
	}

	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }
	public enum Space { World, Self }
	public enum QueueMode { CompleteOthers, PlayNow = 4 }
	public enum TextureFormat { RGB24 = 3 }

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		internal Type m_Type0, m_Type1;
		public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
	}
	public sealed class ExecuteInEditMode : Attribute { }
	public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }
	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute { }
}
