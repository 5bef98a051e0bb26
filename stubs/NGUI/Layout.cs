// Stand-in for NGUI 2's layout parts (UIGrid, UITable, UIDraggablePanel, UIAnchor, UIStretch, UIRoot): grids and tables really place their children.
using System.Collections.Generic;
using UnityEngine;

public class UIGrid : MonoBehaviour
{
	public enum Arrangement { Horizontal, Vertical }

	public Arrangement arrangement = Arrangement.Horizontal;
	public int maxPerLine;
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	public bool repositionNow;
	public bool sorted;
	public bool hideInactive = true;

	internal static List<Transform> Children(Transform t, bool sorted, bool hideInactive)
	{
		List<Transform> list = new List<Transform>();
		for (int i = 0; i < t.childCount; ++i)
		{
			Transform c = t.GetChild(i);
			if (!hideInactive || c.gameObject.activeSelf) list.Add(c);
		}
		if (sorted) list.Sort(delegate(Transform a, Transform b) { return string.CompareOrdinal(a.name, b.name); });
		return list;
	}

	protected virtual void Start()
	{
		Reposition();
	}

	protected virtual void Update()
	{
		if (!repositionNow) return;
		repositionNow = false;
		Reposition();
	}

	public virtual void Reposition()
	{
		int x = 0, y = 0;
		foreach (Transform c in Children(transform, sorted, hideInactive))
		{
			float z = c.localPosition.z;
			c.localPosition = arrangement == Arrangement.Horizontal ? new Vector3(cellWidth * x, -cellHeight * y, z) : new Vector3(cellWidth * y, -cellHeight * x, z);
			if (++x >= maxPerLine && maxPerLine > 0)
			{
				x = 0;
				++y;
			}
		}
	}
}

public class UITable : MonoBehaviour
{
	public enum Direction { Down, Up }
	public delegate void OnReposition();

	public int columns;
	public Direction direction = Direction.Down;
	public Vector2 padding = Vector2.zero;
	public bool sorted;
	public bool hideInactive = true;
	public bool repositionNow;
	public OnReposition onReposition;

	protected virtual void Start()
	{
		Reposition();
	}

	protected virtual void Update()
	{
		if (!repositionNow) return;
		repositionNow = false;
		Reposition();
	}

	// Cells sized by their widgets' bounds: each column as wide as its widest cell, each row as tall as its tallest.
	public virtual void Reposition()
	{
		List<Transform> list = UIGrid.Children(transform, sorted, hideInactive);
		int cols = columns > 0 ? columns : Mathf.Max(list.Count, 1);
		Bounds[] b = new Bounds[list.Count];
		float[] colW = new float[cols];
		float[] rowH = new float[(list.Count + cols - 1) / cols];
		for (int i = 0; i < list.Count; ++i)
		{
			b[i] = NGUIMath.CalculateRelativeWidgetBounds(list[i]);
			colW[i % cols] = Mathf.Max(colW[i % cols], b[i].size.x);
			rowH[i / cols] = Mathf.Max(rowH[i / cols], b[i].size.y);
		}
		float x = 0f, y = 0f;
		for (int i = 0; i < list.Count; ++i)
		{
			int c = i % cols;
			if (c == 0) x = 0f;
			Vector3 p = list[i].localPosition;
			p.x = x + padding.x - b[i].min.x;
			p.y = direction == Direction.Down ? -(y + padding.y + b[i].max.y) : y + padding.y - b[i].min.y;
			list[i].localPosition = p;
			x += colW[c] + padding.x * 2f;
			if (c == cols - 1) y += rowH[i / cols] + padding.y * 2f;
		}
		if (onReposition != null) onReposition();
	}
}

public class UIDraggablePanel : MonoBehaviour
{
	// Content bounds in the panel's own space.
	public Bounds bounds { get { return NGUIMath.CalculateRelativeWidgetBounds(transform); } }

	public void MoveRelative(Vector3 relative)
	{
		transform.localPosition += relative;
		UIPanel p = GetComponent<UIPanel>();
		if (p == null) return;
		Vector4 cr = p.clipRange;
		cr.x -= relative.x;
		cr.y -= relative.y;
		p.clipRange = cr;
	}

	public void DisableSpring()
	{
		SpringPanel sp = GetComponent<SpringPanel>();
		if (sp != null) sp.enabled = false;
	}
}

/// <summary>
/// This stub holds only the side names, unlike NGUI's UIAnchor, which keeps its object at that side
/// or corner of the screen.
/// </summary>
public class UIAnchor : MonoBehaviour
{
	public enum Side { BottomLeft, Left, TopLeft, Top, TopRight, Right, BottomRight, Bottom, Center }
}

/// <summary>
/// This stub does nothing, unlike NGUI's UIStretch, which resizes its object to fill the camera's
/// view.
/// </summary>
public class UIStretch : MonoBehaviour
{
	public Camera uiCamera;
}

/// <summary>
/// This stub is empty, unlike NGUI's UIRoot, which scales the whole UI tree to fit the screen.
/// </summary>
public class UIRoot : MonoBehaviour
{
}
