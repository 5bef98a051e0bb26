// Stand-in for Unity's player loop (headless engine): the host API that drives frames, input, IMGUI presses and engine state.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class EngineHost
	{
		internal static List<GameObject> s_scene = new List<GameObject>();
		internal static List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
		internal static List<KeyValuePair<Object, float>> s_pendingDestroy = new List<KeyValuePair<Object, float>>();
		internal static List<Coroutine> s_coroutines = new List<Coroutine>();
		internal static List<Invocation> s_invokes = new List<Invocation>();
		internal static List<Action> s_posted = new List<Action>();
		internal static List<WWW> s_inFlight = new List<WWW>();
		internal static HashSet<KeyCode> s_keys = new HashSet<KeyCode>(), s_pendingKeys = new HashSet<KeyCode>();
		internal static bool s_inEndOfFrame;
		internal static string s_pressedGui;
		internal static string[] s_typedGui;
		internal static string s_dataPath = "Assets", s_persistentDataPath = ".";

		public static float FixedStep = 1f / 30f;
		public static Dictionary<string, string> HostMap = new Dictionary<string, string>();
		public static List<string> GuiTexts = new List<string>();
		public static bool QuitRequested;
		public static RuntimePlatform Platform { get { return Application.platform; } set { Application.platform = value; } }
		// Where the finger is (Unity's mouse follows the first touch).
		public static Vector3 MousePosition { get { return Input.mousePosition; } set { Input.mousePosition = value; } }

		public static void Init(string dataPath, string persistentDataPath)
		{
			s_dataPath = dataPath ?? "Assets";
			s_persistentDataPath = persistentDataPath ?? ".";
			s_scene = new List<GameObject>();
			s_behaviours = new List<MonoBehaviour>();
			s_pendingDestroy.Clear();
			s_coroutines = new List<Coroutine>();
			s_invokes = new List<Invocation>();
			lock (s_posted) s_posted.Clear();
			s_keys.Clear();
			s_pendingKeys.Clear();
			s_pressedGui = null;
			s_typedGui = null;
			GuiTexts = new List<string>();
			QuitRequested = false;
			Time.Reset();
			Application.s_logCallback = null;
			Input.mousePosition = Vector3.zero;
			Random.seed = 0;
			// Unity reports the platform it actually runs on. This stub resets the platform to
			// Android on every Init and keeps it there until the host sets Platform.
			Application.platform = RuntimePlatform.Android;
			PlayerPrefs.Load();
			Resources.s_cache.Clear();
			Caching.s_cached.Clear();
			AssetBundle.s_open.Clear();
		}

		public static void Post(Action a) { lock (s_posted) s_posted.Add(a); }
		public static void PressKey(KeyCode k) { s_pendingKeys.Add(k); }
		public static void PressGuiButton(string text) { s_pressedGui = text; }
		// The next GUI text field drawn right after the text `after` returns `text` once.
		public static void TypeGuiField(string after, string text) { s_typedGui = new[] { after, text }; }
		public static IEnumerable<GameObject> SceneRoots() { return s_scene.FindAll(go => !go.m_destroyed && go.m_transform.m_parent == null); }

		public static void RunSeconds(float s)
		{
			float end = Time.realtimeSinceStartup + s - FixedStep * 0.5f;
			while (Time.realtimeSinceStartup < end)
			{
				WaitForWWW();
				Frame();
			}
		}

		internal static void WaitForWWW()
		{
			WWW[] all;
			lock (s_inFlight) all = s_inFlight.ToArray();
			foreach (WWW w in all) w.Wait();
		}

		/// <summary>
		/// Unity's player loop also runs FixedUpdate and physics steps. This frame calls no
		/// FixedUpdate on any behaviour, and none of its steps simulate physics.
		/// </summary>
		public static void Frame()
		{
			Time.BeginFrame();
			s_keys.Clear();
			s_keys.UnionWith(s_pendingKeys);
			s_pendingKeys.Clear();
			Action[] posted;
			lock (s_posted) { posted = s_posted.ToArray(); s_posted.Clear(); }
			foreach (Action a in posted) Guard(a);

			MonoBehaviour[] all = s_behaviours.ToArray();
			foreach (MonoBehaviour b in all) if (b.m_on && !b.m_started && !b.m_destroyed) { b.m_started = true; Messages.Send(b, "Start", null); }
			foreach (MonoBehaviour b in all) Call(b, "Update");

			Invocation[] inv = s_invokes.ToArray();
			foreach (Invocation i in inv)
			{
				if (i.cancelled || Time.time < i.time) continue;
				if (i.owner.m_destroyed) { i.cancelled = true; continue; }
				if (i.rate > 0f) i.time += i.rate; else i.cancelled = true;
				Messages.Send(i.owner, i.name, null);
			}
			s_invokes.RemoveAll(i => i.cancelled);
			RunCoroutines(false);

			foreach (MonoBehaviour b in all) Call(b, "LateUpdate");

			GuiTexts = new List<string>();
			// Unity calls OnGUI several times per frame, once for layout and once for repaint,
			// plus once per input event. Here each enabled behaviour gets a single OnGUI call per
			// frame, so every button or label is recorded once per frame.
			foreach (MonoBehaviour b in s_behaviours.ToArray()) Call(b, "OnGUI");

			s_inEndOfFrame = true;
			RunCoroutines(true);
			s_inEndOfFrame = false;

			List<KeyValuePair<Object, float>> due = s_pendingDestroy.FindAll(kv => kv.Value <= Time.time);
			s_pendingDestroy.RemoveAll(kv => kv.Value <= Time.time);
			foreach (KeyValuePair<Object, float> kv in due) if (!kv.Key.m_destroyed) kv.Key.DestroyNow();
		}

		static void Call(MonoBehaviour b, string name)
		{
			if (!b.m_on || b.m_destroyed) return;
			if (!b.m_started) { b.m_started = true; Messages.Send(b, "Start", null); if (!b.m_on || b.m_destroyed) return; }
			Messages.Send(b, name, null);
		}

		// Unity resumes waiting coroutines in the order they yielded.
		static void RunCoroutines(bool endOfFrame)
		{
			List<Coroutine> list = s_coroutines.FindAll(c => !c.m_done);
			list.Sort((x, y) => x.m_seq.CompareTo(y.m_seq));
			foreach (Coroutine c in list) if (!c.m_done && c.Ready(endOfFrame)) c.Step();
			s_coroutines.RemoveAll(c => c.m_done);
		}

		static void Guard(Action a)
		{
			try { a(); }
			catch (Exception e) { Debug.LogException(e); }
		}

		static readonly Dictionary<string, Type> s_types = new Dictionary<string, Type>();
		static bool s_loaded;
		internal static Assembly[] Assemblies()
		{
			if (!s_loaded)
			{
				s_loaded = true;
				Queue<Assembly> q = new Queue<Assembly>(AppDomain.CurrentDomain.GetAssemblies());
				HashSet<string> seen = new HashSet<string>();
				while (q.Count > 0)
					foreach (AssemblyName n in q.Dequeue().GetReferencedAssemblies())
						if (seen.Add(n.FullName))
							try { q.Enqueue(Assembly.Load(n)); } catch (Exception) { }
				try { Assembly.Load("Assembly-CSharp"); } catch (Exception) { }
			}
			return AppDomain.CurrentDomain.GetAssemblies();
		}

		internal static Type FindType(string name)
		{
			Type t;
			if (s_types.TryGetValue(name, out t) && t != null) return t;
			foreach (Assembly a in Assemblies())
			{
				if (a != typeof(Object).Assembly && Array.FindIndex(a.GetReferencedAssemblies(), n => n.Name == "UnityEngine") < 0) continue;
				Type[] ts;
				try { ts = a.GetTypes(); } catch (ReflectionTypeLoadException e) { ts = e.Types; }
				foreach (Type x in ts)
					if (x != null && x.Name == name && typeof(Component).IsAssignableFrom(x) && (t == null || (t.IsNested && !x.IsNested))) t = x;
			}
			s_types[name] = t;
			return t;
		}
	}
}
