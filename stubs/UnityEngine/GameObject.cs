// Stand-in for Unity's UnityEngine.GameObject (headless engine): components, active state with Awake/OnEnable/OnDisable, Find, messages.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		[NonSerialized] internal List<Component> m_components = new List<Component>();
		[NonSerialized] internal Transform m_transform;
		[NonSerialized] internal bool m_activeSelf = true;
		[NonSerialized] internal bool m_inScene;
		[NonSerialized] internal int m_layer;
		[NonSerialized] internal string m_tag = "Untagged";

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, true) { }
		public GameObject(string name, params Type[] components) : this(name, true)
		{
			foreach (Type t in components) AddComponent(t);
		}
		internal GameObject(string name, bool inScene)
		{
			m_name = name;
			m_inScene = inScene;
			m_transform = (Transform)CreateComponent(typeof(Transform));
			if (inScene) EngineHost.s_scene.Add(this);
		}

		public GameObject gameObject { get { return this; } }
		public Transform transform { get { return m_transform; } }
		/// <summary>
		/// Unity's layer setter rejects values outside 0 to 31 and logs an error. This stub stores
		/// any integer as given.
		/// </summary>
		public int layer { get { return m_layer; } set { m_layer = value; } }
		/// <summary>
		/// Unity throws a UnityException when the tag is not defined in the project's tag list.
		/// This stub accepts any string, including null.
		/// </summary>
		public string tag { get { return m_tag; } set { m_tag = value; } }

		public bool activeSelf { get { return m_activeSelf; } }
		public bool activeInHierarchy
		{
			get
			{
				for (Transform t = m_transform; t != null; t = t.m_parent) if (!t.m_go.m_activeSelf) return false;
				return true;
			}
		}
		public bool active { get { return activeInHierarchy; } set { SetActive(value); } }
		public void SetActive(bool value)
		{
			if (m_activeSelf == value) return;
			m_activeSelf = value;
			RefreshTree();
		}
		public void SetActiveRecursively(bool state)
		{
			SetFlags(m_transform, state);
			RefreshTree();
		}
		static void SetFlags(Transform t, bool state)
		{
			t.m_go.m_activeSelf = state;
			foreach (Transform c in t.m_children.ToArray()) SetFlags(c, state);
		}
		internal void RefreshTree()
		{
			if (m_destroyed) return;
			foreach (Component c in m_components.ToArray()) if (!c.m_destroyed) c.Refresh();
			foreach (Transform t in m_transform.m_children.ToArray()) t.m_go.RefreshTree();
		}

		internal Component CreateComponent(Type t)
		{
			Component c = (Component)Activator.CreateInstance(t, true);
			c.m_go = this;
			m_components.Add(c);
			if (m_inScene && c is MonoBehaviour) EngineHost.s_behaviours.Add((MonoBehaviour)c);
			return c;
		}

		internal Component AddInternal(Type t)
		{
			foreach (RequireComponent rc in t.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (Type r in new Type[] { rc.m_Type0, rc.m_Type1 })
					if (r != null && GetComponent(r) == null) AddInternal(r);
			return CreateComponent(t);
		}
		public Component AddComponent(Type t)
		{
			if (t == null) return null;
			Component c = AddInternal(t);
			foreach (Component x in m_components.ToArray()) if (!x.m_destroyed) x.Refresh();
			return c;
		}
		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
	
		public Component GetComponent(Type type)
		{
			if (type == null) return null;
			foreach (Component c in m_components) if (!c.m_destroyed && type.IsInstanceOfType(c)) return c;
			return null;
		}
		public T GetComponent<T>() where T : Component { return (T)GetComponent(typeof(T)); }
		public Component GetComponent(string type)
		{
			foreach (Component c in m_components) if (!c.m_destroyed && c.GetType().Name == type) return c;
			return null;
		}
		public T[] GetComponents<T>() where T : Component
		{
			List<T> r = new List<T>();
			foreach (Component c in m_components) if (!c.m_destroyed && c is T) r.Add((T)c);
			return r.ToArray();
		}
		public T[] GetComponentsInChildren<T>() where T : Component { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) where T : Component
		{
			List<Component> r = new List<Component>();
			Collect(typeof(T), includeInactive, r);
			return r.ConvertAll(c => (T)c).ToArray();
		}
		internal void Collect(Type type, bool includeInactive, List<Component> r)
		{
			if (!includeInactive && !activeInHierarchy) return;
			foreach (Component c in m_components) if (!c.m_destroyed && type.IsInstanceOfType(c)) r.Add(c);
			foreach (Transform t in m_transform.m_children) t.m_go.Collect(type, includeInactive, r);
		}

		public Collider collider { get { return GetComponent<Collider>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }

		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			if (!Messages.SendAll(this, methodName, value) && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		internal override void DestroyNow()
		{
			if (m_destroyed) return;
			Disable(this);
			Transform p = m_transform.m_parent;
			if (p != null) p.m_children.Remove(m_transform);
			m_transform.m_parent = null;
			Kill(this);
		}
		static void Disable(GameObject go)
		{
			foreach (Component c in go.m_components.ToArray()) if (!c.m_destroyed) c.BeforeDestroy();
			foreach (Transform t in go.m_transform.m_children.ToArray()) Disable(t.m_go);
		}
		static void Kill(GameObject go)
		{
			go.m_destroyed = true;
			foreach (Component c in go.m_components) c.Kill();
			foreach (Transform t in go.m_transform.m_children) Kill(t.m_go);
			if (go.m_inScene) EngineHost.s_scene.Remove(go);
		}

		public static GameObject Find(string name)
		{
			if (string.IsNullOrEmpty(name)) return null;
			bool rooted = name[0] == '/';
			string path = rooted ? name.Substring(1) : name;
			int slash = path.IndexOf('/');
			string first = slash < 0 ? path : path.Substring(0, slash);
			foreach (GameObject go in EngineHost.s_scene.ToArray())
			{
				if (go.m_destroyed || go.m_name != first || (rooted && go.m_transform.m_parent != null) || !go.activeInHierarchy) continue;
				if (slash < 0) return go;
				Transform t = go.m_transform.Find(path.Substring(slash + 1));
				if (t != null && t.m_go.activeInHierarchy) return t.m_go;
			}
			return null;
		}
	}
}
