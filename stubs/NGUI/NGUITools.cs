// Stand-in for NGUI 2's helpers NGUITools and NGUIMath: activation through the engine, child creation, parent search and widget bounds.
using UnityEngine;

public static class NGUITools
{
	public static void SetActive(GameObject go, bool state)
	{
		if (go != null) go.SetActiveRecursively(state);
	}

	public static bool GetActive(GameObject go)
	{
		return go != null && go.activeInHierarchy;
	}

	public static GameObject AddChild(GameObject parent)
	{
		return Attach(parent, new GameObject());
	}

	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		return Attach(parent, Object.Instantiate(prefab) as GameObject);
	}

	static GameObject Attach(GameObject parent, GameObject go)
	{
		if (go != null && parent != null)
		{
			Transform t = go.transform;
			t.parent = parent.transform;
			t.localPosition = Vector3.zero;
			t.localRotation = Quaternion.identity;
			t.localScale = Vector3.one;
			go.layer = parent.layer;
		}
		return go;
	}

	public static BoxCollider AddWidgetCollider(GameObject go)
	{
		if (go == null) return null;
		BoxCollider box = go.GetComponent<BoxCollider>();
		if (box == null) box = go.AddComponent<BoxCollider>();
		Bounds b = NGUIMath.CalculateRelativeWidgetBounds(go.transform);
		box.isTrigger = true;
		box.center = b.center;
		box.size = new Vector3(b.size.x, b.size.y, 0f);
		return box;
	}

	public static Camera FindCameraForLayer(int layer)
	{
		int mask = 1 << layer;
		foreach (Camera cam in Object.FindObjectsOfType(typeof(Camera)))
		{
			if ((cam.cullingMask & mask) != 0) return cam;
		}
		return null;
	}

	public static T FindInParents<T>(GameObject go) where T : Component
	{
		if (go == null) return null;
		for (Transform t = go.transform; t != null; t = t.parent)
		{
			T comp = t.GetComponent<T>();
			if (comp != null) return comp;
		}
		return null;
	}

	public static AudioSource PlaySound(AudioClip clip)
	{
		// This stub plays nothing and always returns null, unlike NGUI, which plays the clip
		// through an AudioSource at the scene's audio listener and returns that source.
		return null;
	}
}

public static class NGUIMath
{
	// Bounds of the widgets under trans (active ones), in root's local space or in world space when root is null.
	static Bounds WidgetBounds(Transform root, Transform trans)
	{
		UIWidget[] widgets = trans.GetComponentsInChildren<UIWidget>();
		if (widgets.Length == 0) return new Bounds(root == null ? trans.position : Vector3.zero, Vector3.zero);
		bool first = true;
		Bounds b = new Bounds();
		foreach (UIWidget w in widgets)
		{
			Vector2 size = w.relativeSize;
			Vector2 off = w.pivotOffset;
			float left = off.x * size.x, top = off.y * size.y;
			for (int i = 0; i < 4; ++i)
			{
				Vector3 p = w.cachedTransform.TransformPoint(new Vector3(left + (i & 1) * size.x, top - (i >> 1) * size.y, 0f));
				if (root != null) p = root.InverseTransformPoint(p);
				if (first) b = new Bounds(p, Vector3.zero);
				else b.Encapsulate(p);
				first = false;
			}
		}
		return b;
	}

	public static Bounds CalculateRelativeWidgetBounds(Transform trans)
	{
		return WidgetBounds(trans, trans);
	}

	public static Bounds CalculateAbsoluteWidgetBounds(Transform trans)
	{
		return WidgetBounds(null, trans);
	}
}
