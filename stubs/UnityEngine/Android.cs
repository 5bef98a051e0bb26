// Stand-in for Unity's AndroidJavaClass/AndroidJavaObject (headless engine): calls go by reflection to the Android stand-in's .NET classes.
using System;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// Calls go through reflection on .NET classes found by full name in the host's assemblies. The
	/// first public method with a matching name and argument count is picked, and arguments are
	/// converted with Convert.ChangeType.
	/// </summary>
	public class AndroidJavaObject : IDisposable
	{
		internal Type m_type;
		internal object m_obj;

		internal AndroidJavaObject(Type type, object obj) { m_type = type; m_obj = obj; }

		internal static Type FindClass(string name)
		{
			foreach (Assembly a in EngineHost.Assemblies())
			{
				Type t = a.GetType(name, false);
				if (t != null) return t;
			}
			throw new Exception("java.lang.ClassNotFoundException: " + name + " (no Android stand-in class on " + Application.platform + ")");
		}

		static object[] Unwrap(object[] args)
		{
			if (args == null) return new object[0];
			object[] r = new object[args.Length];
			for (int i = 0; i < args.Length; i++) r[i] = args[i] is AndroidJavaObject ? ((AndroidJavaObject)args[i]).m_obj : args[i];
			return r;
		}

		static T Wrap<T>(object v)
		{
			if (v == null) return default(T);
			if (typeof(T) == typeof(AndroidJavaObject)) return (T)(object)(v as AndroidJavaObject ?? new AndroidJavaObject(v.GetType(), v));
			if (v is T) return (T)v;
			return (T)Convert.ChangeType(v, typeof(T));
		}

		object Invoke(object target, bool isStatic, string methodName, object[] args)
		{
			args = Unwrap(args);
			BindingFlags f = BindingFlags.Public | (isStatic ? BindingFlags.Static : BindingFlags.Instance);
			foreach (MethodInfo m in m_type.GetMethods(f))
			{
				ParameterInfo[] p = m.GetParameters();
				if (m.Name != methodName || p.Length != args.Length) continue;
				object[] a = new object[args.Length];
				for (int i = 0; i < a.Length; i++)
					a[i] = args[i] == null || p[i].ParameterType.IsInstanceOfType(args[i]) ? args[i] : Convert.ChangeType(args[i], p[i].ParameterType);
				try { return m.Invoke(target, a); }
				catch (TargetInvocationException e) { throw e.InnerException ?? e; }
			}
			throw new Exception("java.lang.NoSuchMethodError: no method with name='" + methodName + "' in class " + m_type.FullName);
		}

		public void Call(string methodName, params object[] args) { Invoke(m_obj, false, methodName, args); }
		public ReturnType Call<ReturnType>(string methodName, params object[] args) { return Wrap<ReturnType>(Invoke(m_obj, false, methodName, args)); }
		public ReturnType CallStatic<ReturnType>(string methodName, params object[] args) { return Wrap<ReturnType>(Invoke(null, true, methodName, args)); }

		object Member(object target, bool isStatic, string name)
		{
			BindingFlags f = BindingFlags.Public | (isStatic ? BindingFlags.Static : BindingFlags.Instance);
			FieldInfo fi = m_type.GetField(name, f);
			if (fi != null) return fi.GetValue(target);
			PropertyInfo pi = m_type.GetProperty(name, f);
			if (pi != null) return pi.GetValue(target, null);
			throw new Exception("java.lang.NoSuchFieldError: no field with name='" + name + "' in class " + m_type.FullName);
		}
		public FieldType GetStatic<FieldType>(string fieldName) { return Wrap<FieldType>(Member(null, true, fieldName)); }
		/// <summary>
		/// Dispose does nothing here, while Unity's releases the underlying Java reference.
		/// </summary>
		public void Dispose() { }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(FindClass(className), null) { }
	}
}
