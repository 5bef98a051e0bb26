// Stand-in for Unity's UnityEngine.Object (headless engine): identity, fake null after Destroy, Instantiate with Unity-style serialized field copy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		static int s_nextId;
		[NonSerialized] internal int m_id = System.Threading.Interlocked.Increment(ref s_nextId);
		[NonSerialized] internal string m_name = "";
		[NonSerialized] internal bool m_destroyed;

		internal virtual string GetName() { return m_name; }
		internal virtual void SetName(string n) { m_name = n; }
		public string name { get { return GetName(); } set { SetName(value); } }
		public override int GetHashCode() { return m_id; }
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		static bool IsNull(Object o) { return (object)o == null || o.m_destroyed; }
		public static bool operator ==(Object x, Object y)
		{
			bool xn = IsNull(x), yn = IsNull(y);
			if (xn || yn) return xn && yn;
			return (object)x == (object)y;
		}
		public static bool operator !=(Object x, Object y) { return !(x == y); }
		public static implicit operator bool(Object o) { return !IsNull(o); }

		public static void Destroy(Object obj) { Destroy(obj, 0f); }
		public static void Destroy(Object obj, float t)
		{
			if (IsNull(obj)) return;
			if (obj is Transform) { Debug.LogError("Can't destroy Transform component of '" + obj.name + "'."); return; }
			if (IsAsset(obj)) return;
			EngineHost.s_pendingDestroy.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
		}
		public static void DestroyImmediate(Object obj) { if (!IsNull(obj) && !(obj is Transform) && !IsAsset(obj)) obj.DestroyNow(); }
		static bool IsAsset(Object obj)
		{
			GameObject go = obj as GameObject ?? (obj is Component ? ((Component)obj).m_go : null);
			if (go == null || go.m_inScene) return false;
			Debug.LogError("Destroying assets is not permitted to avoid data loss.");
			return true;
		}
		/// <summary>
		/// The body is empty in this stub, while Unity keeps the target alive when a new scene
		/// loads.
		/// </summary>
		public static void DontDestroyOnLoad(Object target) { }

		internal virtual void DestroyNow() { m_destroyed = true; }

		public static Object FindObjectOfType(Type type) { Object[] a = FindObjectsOfType(type); return a.Length > 0 ? a[0] : null; }
		public static Object[] FindObjectsOfType(Type type)
		{
			List<Object> r = new List<Object>();
			foreach (GameObject go in EngineHost.s_scene.ToArray())
			{
				if (go.m_destroyed || !go.activeInHierarchy) continue;
				foreach (Component c in go.m_components) if (type.IsInstanceOfType(c)) r.Add(c);
			}
			return r.ToArray();
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Clone(original, true, position, rotation); }
		public static Object Instantiate(Object original) { return Clone(original, false, Vector3.zero, Quaternion.identity); }

		static Object Clone(Object original, bool place, Vector3 position, Quaternion rotation)
		{
			if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject srcGo = original as GameObject ?? (original is Component ? ((Component)original).gameObject : null);
			if (srcGo == null)
			{
				Object copy = (Object)original.MemberwiseClone();
				copy.m_id = System.Threading.Interlocked.Increment(ref s_nextId);
				copy.m_name = original.name + "(Clone)";
				return copy;
			}
			Dictionary<object, object> map = new Dictionary<object, object>();
			GameObject root = CloneTree(srcGo, null, map);
			root.m_name = srcGo.name + "(Clone)";
			Transform st = srcGo.transform, rt = root.transform;
			rt.m_localPosition = place ? position : st.position;
			rt.m_localRotation = place ? rotation : st.rotation;
			rt.m_localScale = st.localScale;
			foreach (KeyValuePair<object, object> kv in new List<KeyValuePair<object, object>>(map))
				if (kv.Key is Component && !(kv.Key is Transform)) Serializer.CopyFields(kv.Key, kv.Value, map, 0);
			root.RefreshTree();
			return original is GameObject ? (Object)root : (Object)map[original];
		}

		static GameObject CloneTree(GameObject src, Transform parent, Dictionary<object, object> map)
		{
			GameObject go = new GameObject(src.name, true);
			map[src] = go;
			go.m_activeSelf = src.m_activeSelf;
			go.m_layer = src.m_layer;
			go.m_tag = src.m_tag;
			Transform t = go.m_transform, s = src.m_transform;
			map[s] = t;
			t.m_localPosition = s.m_localPosition; t.m_localRotation = s.m_localRotation; t.m_localScale = s.m_localScale;
			if (parent != null) { t.m_parent = parent; parent.m_children.Add(t); }
			foreach (Component c in src.m_components)
			{
				if (c is Transform) continue;
				Component n = go.CreateComponent(c.GetType());
				if (c is Behaviour) ((Behaviour)n).m_enabled = ((Behaviour)c).m_enabled;
				map[c] = n;
			}
			foreach (Transform ch in s.m_children) CloneTree(ch.gameObject, t, map);
			return go;
		}
	}

	// Unity's serialization rules, used by Instantiate (and to normalize layout assets).
	internal static class Serializer
	{
		static readonly Dictionary<Type, FieldInfo[]> s_fields = new Dictionary<Type, FieldInfo[]>();

		internal static FieldInfo[] Fields(Type t)
		{
			FieldInfo[] r;
			if (s_fields.TryGetValue(t, out r)) return r;
			List<FieldInfo> l = new List<FieldInfo>();
			for (Type b = t; b != null && b != typeof(object) && b != typeof(Object); b = b.BaseType)
				foreach (FieldInfo f in b.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					bool engine = b.Assembly == typeof(Object).Assembly;
					if (f.IsInitOnly || f.IsNotSerialized || !(engine || f.IsPublic || f.IsDefined(typeof(SerializeField), true))) continue;
					if (IsSerializable(f.FieldType)) l.Add(f);
				}
			return s_fields[t] = l.ToArray();
		}

		static bool IsSimple(Type t)
		{
			return t.IsPrimitive || t.IsEnum || t == typeof(string) || (t.IsValueType && t.Namespace == "UnityEngine") || t == typeof(AnimationCurve) || typeof(Object).IsAssignableFrom(t);
		}

		static bool IsClass(Type t)
		{
			return t.IsClass && !t.IsAbstract && !t.IsGenericType && t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(t) && t.Namespace != "System";
		}

		static bool IsSerializable(Type t)
		{
			Type e = t.IsArray && t.GetArrayRank() == 1 ? t.GetElementType() : t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0] : null;
			if (e != null) return IsSimple(e) || IsClass(e);
			return IsSimple(t) || IsClass(t);
		}

		internal static void CopyFields(object src, object dst, Dictionary<object, object> map, int depth)
		{
			foreach (FieldInfo f in Fields(src.GetType()))
				f.SetValue(dst, Copy(f.GetValue(src), f.FieldType, map, depth));
		}

		static object Copy(object v, Type t, Dictionary<object, object> map, int depth)
		{
			if (t == typeof(string)) return v ?? "";
			if (typeof(Object).IsAssignableFrom(t))
			{
				object m;
				return v != null && map.TryGetValue(v, out m) ? m : v;
			}
			if (t == typeof(AnimationCurve)) return v == null ? new AnimationCurve() : new AnimationCurve(((AnimationCurve)v).keys);
			if (IsSimple(t)) return v;
			if (t.IsArray)
			{
				Type e = t.GetElementType();
				Array a = (Array)v;
				Array n = Array.CreateInstance(e, a == null ? 0 : a.Length);
				for (int i = 0; i < n.Length; i++) n.SetValue(Copy(a.GetValue(i), e, map, depth + 1), i);
				return n;
			}
			if (t.IsGenericType)
			{
				Type e = t.GetGenericArguments()[0];
				IList n = (IList)Activator.CreateInstance(t);
				if (v != null) foreach (object o in (IList)v) n.Add(Copy(o, e, map, depth + 1));
				return n;
			}
			if (depth > 7) return null;
			object c = Activator.CreateInstance(t, true);
			if (v != null) CopyFields(v, c, map, depth + 1);
			return c;
		}
	}
}
