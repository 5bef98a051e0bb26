// Stand-in for Unity's MonoBehaviour (headless engine): messages by name, coroutines and yield instructions, Invoke.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		[NonSerialized] internal bool m_awake, m_on, m_started;

		internal override void Refresh()
		{
			if (m_destroyed || !m_go.m_inScene) return;
			bool act = m_go.activeInHierarchy;
			if (act && !m_awake)
			{
				m_awake = true;
				Messages.Send(this, "Awake", null);
				if (m_destroyed) return;
				act = m_go.activeInHierarchy;
			}
			bool on = act && m_enabled;
			if (on && !m_on) { m_on = true; Messages.Send(this, "OnEnable", null); }
			else if (!on && m_on) { m_on = false; Messages.Send(this, "OnDisable", null); }
			if (!act) StopAllCoroutines();
		}
		internal override void BeforeDestroy()
		{
			if (m_on) { m_on = false; Messages.Send(this, "OnDisable", null); }
			if (m_awake) Messages.Send(this, "OnDestroy", null);
			StopAllCoroutines();
			CancelInvoke();
		}
		internal override void Kill()
		{
			base.Kill();
			EngineHost.s_behaviours.Remove(this);
		}

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (routine == null) return null;
			if (m_destroyed || !m_go.m_inScene || !m_go.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
				return null;
			}
			Coroutine c = new Coroutine(this, routine);
			EngineHost.s_coroutines.Add(c);
			c.Step();
			return c;
		}
		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
		public Coroutine StartCoroutine(string methodName, object value)
		{
			System.Reflection.MethodInfo m = GetType().GetMethod(methodName, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic);
			return StartCoroutine((IEnumerator)m.Invoke(this, value == null ? null : new object[] { value }));
		}
		public void StopCoroutine(string methodName)
		{
			// Unity's StopCoroutine(string) stops only coroutines that were started by name. This
			// stub instead looks for the method name inside the iterator object's type name, so it
			// also stops that method's coroutines started with an IEnumerator.
			string key = "<" + methodName + ">";
			foreach (Coroutine c in EngineHost.s_coroutines) if (c.m_owner == this && c.m_typeName.Contains(key)) c.m_done = true;
		}
		public void StopAllCoroutines()
		{
			foreach (Coroutine c in EngineHost.s_coroutines) if (c.m_owner == this) c.m_done = true;
		}

		public void Invoke(string methodName, float time) { EngineHost.s_invokes.Add(new Invocation { owner = this, name = methodName, time = Time.time + time, rate = -1f }); }
		public void InvokeRepeating(string methodName, float time, float repeatRate) { EngineHost.s_invokes.Add(new Invocation { owner = this, name = methodName, time = Time.time + time, rate = repeatRate }); }
		public void CancelInvoke() { foreach (Invocation i in EngineHost.s_invokes) if (i.owner == this) i.cancelled = true; }
		public void CancelInvoke(string methodName) { foreach (Invocation i in EngineHost.s_invokes) if (i.owner == this && i.name == methodName) i.cancelled = true; }
		public bool IsInvoking() { return EngineHost.s_invokes.Exists(i => i.owner == this && !i.cancelled); }
	}

	internal class Invocation
	{
		public MonoBehaviour owner;
		public string name;
		public float time, rate;
		public bool cancelled;
	}

	public class YieldInstruction { }
	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float m_seconds;
		public WaitForSeconds(float seconds) { m_seconds = seconds; }
	}
	public sealed class WaitForEndOfFrame : YieldInstruction { }
	public class AsyncOperation : YieldInstruction
	{
		/// <summary>
		/// In Unity, isDone stays false until the operation finishes. Here it starts true, so a
		/// coroutine that yields a new AsyncOperation resumes on the next frame.
		/// </summary>
		internal bool m_done = true;
		public bool isDone { get { return m_done; } }
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour m_owner;
		internal IEnumerator m_routine;
		internal string m_typeName;
		internal bool m_done;
		internal object m_wait;
		internal int m_waitFrame;
		internal float m_until;
		internal Coroutine m_waiter;
		internal long m_seq;
		static long s_seq;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			m_owner = owner;
			m_routine = routine;
			m_typeName = routine.GetType().Name;
		}

		internal void Step()
		{
			if (m_done) return;
			if (m_owner.m_destroyed) { Finish(); return; }
			bool more;
			try { more = m_routine.MoveNext(); }
			catch (Exception e) { Debug.LogException(e); more = false; }
			if (!more || m_done) { Finish(); return; }
			object y = m_routine.Current;
			m_seq = ++s_seq;
			m_wait = y;
			m_waitFrame = Time.frameCount;
			if (y is WaitForSeconds) m_until = Time.time + ((WaitForSeconds)y).m_seconds;
			else if (y is WaitForEndOfFrame) m_waitFrame = EngineHost.s_inEndOfFrame ? Time.frameCount + 1 : Time.frameCount;
			else if (y is IEnumerator)
			{
				Coroutine c = new Coroutine(m_owner, (IEnumerator)y);
				EngineHost.s_coroutines.Add(c);
				m_wait = c;
				c.m_waiter = this;
				c.Step();
			}
			else if (y is Coroutine && !((Coroutine)y).m_done) ((Coroutine)y).m_waiter = this;
		}

		void Finish()
		{
			m_done = true;
			Coroutine w = m_waiter;
			m_waiter = null;
			if (w != null && !w.m_done && w.m_wait == this) w.Step();
		}

		internal bool Ready(bool endOfFrame)
		{
			object w = m_wait;
			if (w is WaitForEndOfFrame) return endOfFrame && Time.frameCount >= m_waitFrame;
			if (endOfFrame) return false;
			if (Time.frameCount <= m_waitFrame) return false;
			if (w is Coroutine) return ((Coroutine)w).m_done;
			if (w is WaitForSeconds) return Time.time >= m_until;
			if (w is WWW) return ((WWW)w).isDone;
			if (w is AsyncOperation) return ((AsyncOperation)w).isDone;
			return true;
		}
	}

	internal static class Messages
	{
		static readonly Dictionary<Type, Dictionary<string, MethodInfo[]>> s_cache = new Dictionary<Type, Dictionary<string, MethodInfo[]>>();
		static readonly MethodInfo[] s_none = new MethodInfo[0];

		internal static MethodInfo[] Find(Type t, string name)
		{
			Dictionary<string, MethodInfo[]> d;
			if (!s_cache.TryGetValue(t, out d)) s_cache[t] = d = new Dictionary<string, MethodInfo[]>();
			MethodInfo[] r;
			if (d.TryGetValue(name, out r)) return r;
			r = s_none;
			for (Type b = t; b != null && b != typeof(MonoBehaviour); b = b.BaseType)
			{
				List<MethodInfo> l = new List<MethodInfo>();
				foreach (MethodInfo m in b.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length <= 1) l.Add(m);
				if (l.Count > 0) { r = l.ToArray(); break; }
			}
			return d[name] = r;
		}

		internal static bool Send(Component c, string name, object arg)
		{
			if (!(c is MonoBehaviour) || c.m_destroyed) return false;
			MethodInfo[] ms = Find(c.GetType(), name);
			if (ms.Length == 0) return false;
			MethodInfo pick = null;
			object[] args = null;
			if (ms.Length == 1 && arg == null && ms[0].GetParameters().Length == 0) pick = ms[0];
			else
			{
				foreach (MethodInfo m in ms)
				{
					ParameterInfo[] p = m.GetParameters();
					if (p.Length == 1 && (arg == null ? !p[0].ParameterType.IsValueType : p[0].ParameterType.IsInstanceOfType(arg))) { pick = m; args = new object[] { arg }; break; }
				}
				if (pick == null) foreach (MethodInfo m in ms) if (m.GetParameters().Length == 0) { pick = m; break; }
			}
			if (pick == null) { Debug.LogError("Failed to call function " + name + " of class " + c.GetType().Name); return true; }
			try { pick.Invoke(c, args); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
			return true;
		}

		internal static bool SendAll(GameObject go, string name, object arg)
		{
			bool got = false;
			foreach (Component c in go.m_components.ToArray()) got |= Send(c, name, arg);
			return got;
		}
	}
}
