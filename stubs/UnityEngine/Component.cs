// Stand-in for Unity's Component, Behaviour and Transform (headless engine): hierarchy, paths, local/world math.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Components reach their GameObject through m_go. A Transform keeps a parent link and a child
	/// list, and world position, rotation and matrices are recomputed on each access by walking up
	/// the parent chain.
	/// </summary>
	public class Component : Object
	{
		[NonSerialized] internal GameObject m_go;

		internal override string GetName() { return m_go != null ? m_go.m_name : m_name; }
		internal override void SetName(string n) { if (m_go != null) m_go.m_name = n; else m_name = n; }
		public GameObject gameObject { get { return m_go; } }
		public Transform transform { get { return m_go.m_transform; } }
		public bool active { get { return m_go.active; } }

		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Collider collider { get { return m_go.collider; } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		public Animation animation { get { return GetComponent<Animation>(); } }

		public T GetComponent<T>() where T : Component { return m_go.GetComponent<T>(); }
			public T[] GetComponents<T>() where T : Component { return m_go.GetComponents<T>(); }
		public T[] GetComponentsInChildren<T>() where T : Component { return m_go.GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) where T : Component { return m_go.GetComponentsInChildren<T>(includeInactive); }

		internal virtual void Refresh() { }
		internal virtual void BeforeDestroy() { }
		internal virtual void Kill() { m_destroyed = true; }
		internal override void DestroyNow()
		{
			if (m_destroyed) return;
			BeforeDestroy();
			m_go.m_components.Remove(this);
			Kill();
		}
	}

	public class Behaviour : Component
	{
		[NonSerialized] internal bool m_enabled = true;
		public bool enabled { get { return m_enabled; } set { if (m_enabled == value) return; m_enabled = value; Refresh(); } }
	}

	public class Transform : Component, IEnumerable
	{
		[NonSerialized] internal Vector3 m_localPosition;
		[NonSerialized] internal Quaternion m_localRotation = Quaternion.identity;
		[NonSerialized] internal Vector3 m_localScale = Vector3.one;
		[NonSerialized] internal Transform m_parent;
		[NonSerialized] internal List<Transform> m_children = new List<Transform>();

		public Vector3 localPosition { get { return m_localPosition; } set { m_localPosition = value; } }
		public Quaternion localRotation { get { return m_localRotation; } set { m_localRotation = value; } }
		public Vector3 localScale { get { return m_localScale; } set { m_localScale = value; } }
		public Vector3 localEulerAngles { get { return m_localRotation.eulerAngles; } set { m_localRotation = Quaternion.Euler(value); } }
		public Vector3 position
		{
			get { return m_parent != null ? m_parent.TransformPoint(m_localPosition) : m_localPosition; }
			set { m_localPosition = m_parent != null ? m_parent.InverseTransformPoint(value) : value; }
		}
		public Quaternion rotation
		{
			get { return m_parent != null ? m_parent.rotation * m_localRotation : m_localRotation; }
			set { m_localRotation = m_parent != null ? Quaternion.Inverse(m_parent.rotation) * value : value; }
		}
		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
		/// <summary>
		/// Here lossyScale is the plain product of local scales up the chain and ignores rotations.
		/// Unity derives it from the full world matrix, so a rotated parent with non-uniform scale
		/// gives a different value there.
		/// </summary>
		public Vector3 lossyScale { get { return m_parent != null ? Vector3.Scale(m_parent.lossyScale, m_localScale) : m_localScale; } }
		public Vector3 forward { get { return rotation * Vector3.forward; } set { rotation = Quaternion.LookRotation(value); } }
		public Vector3 right { get { return rotation * Vector3.right; } }
		public Matrix4x4 localToWorldMatrix
		{
			get
			{
				Matrix4x4 m = Matrix4x4.TRS(m_localPosition, m_localRotation, m_localScale);
				return m_parent != null ? m_parent.localToWorldMatrix * m : m;
			}
		}
		public Matrix4x4 worldToLocalMatrix { get { return localToWorldMatrix.inverse; } }

		public Transform parent { get { return m_parent; } set { SetParent(value, true); } }
		void SetParent(Transform p, bool worldPositionStays)
		{
			if (p == null) p = null;
			if (p == m_parent) return;
			for (Transform t = p; t != null; t = t.m_parent)
				if (t == this) { Debug.LogError("Cannot make '" + name + "' a child of itself"); return; }
			Vector3 wp = position, ws = lossyScale;
			Quaternion wr = rotation;
			if (m_parent != null) m_parent.m_children.Remove(this);
			m_parent = p;
			if (p != null) p.m_children.Add(this);
			if (worldPositionStays)
			{
				position = wp;
				rotation = wr;
				Vector3 ps = p != null ? p.lossyScale : Vector3.one;
				m_localScale = new Vector3(ps.x != 0f ? ws.x / ps.x : m_localScale.x, ps.y != 0f ? ws.y / ps.y : m_localScale.y, ps.z != 0f ? ws.z / ps.z : m_localScale.z);
			}
			m_go.RefreshTree();
		}
		public int childCount { get { return m_children.Count; } }
		public Transform GetChild(int index) { return m_children[index]; }
		public void DetachChildren() { foreach (Transform c in m_children.ToArray()) c.parent = null; }
		public Transform FindChild(string name) { return Find(name); }
		public Transform Find(string name)
		{
			Transform cur = this;
			foreach (string part in name.Split('/'))
			{
				Transform next = null;
				foreach (Transform c in cur.m_children) if (c.m_go.m_name == part) { next = c; break; }
				if (next == null) return null;
				cur = next;
			}
			return cur;
		}
		public IEnumerator GetEnumerator() { for (int i = 0; i < m_children.Count; i++) yield return m_children[i]; }

		public Vector3 TransformPoint(Vector3 p)
		{
			Vector3 v = m_localPosition + m_localRotation * Vector3.Scale(m_localScale, p);
			return m_parent != null ? m_parent.TransformPoint(v) : v;
		}
		public Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 q = m_parent != null ? m_parent.InverseTransformPoint(p) : p;
			q = Quaternion.Inverse(m_localRotation) * (q - m_localPosition);
			Vector3 s = m_localScale;
			return new Vector3(s.x != 0f ? q.x / s.x : 0f, s.y != 0f ? q.y / s.y : 0f, s.z != 0f ? q.z / s.z : 0f);
		}
		public Vector3 TransformDirection(Vector3 d) { return rotation * d; }
		public Vector3 InverseTransformDirection(Vector3 d) { return Quaternion.Inverse(rotation) * d; }

		public void Translate(float x, float y, float z) { Translate(x, y, z, Space.Self); }
		public void Translate(float x, float y, float z, Space relativeTo) { Vector3 t = new Vector3(x, y, z); position += relativeTo == Space.World ? t : TransformDirection(t); }
		public void Rotate(float x, float y, float z) { m_localRotation = m_localRotation * Quaternion.Euler(x, y, z); }
		public void RotateAround(Vector3 point, Vector3 axis, float angle)
		{
			Quaternion q = Quaternion.AngleAxis(angle, axis);
			position = point + q * (position - point);
			rotation = q * rotation;
		}
		public void LookAt(Vector3 worldPosition) { Vector3 d = worldPosition - position; if (d != Vector3.zero) rotation = Quaternion.LookRotation(d); }
	}
}
