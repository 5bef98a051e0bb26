using UnityEngine;

public static class NGUIToolsExt
{
	/// <summary>
	/// Function will compute a bounding volume for the target transform,
	/// and will set that as the volume of the collider.
	/// </summary>
	public static BoxCollider AddWidgetCollider (GameObject go, int depth = 0)
	{
		if (go != null) {
			Collider co = go.GetComponent<Collider>();
			// Any collider that is not a BoxCollider is removed and replaced by one.
			BoxCollider box = co as BoxCollider;

			if (box == null) {
				if (co != null) {
					// Destroy is deferred to the end of the frame in play mode. Edit mode needs
					// DestroyImmediate.
					if (Application.isPlaying) {
						Object.Destroy(co);
					} else {
						Object.DestroyImmediate(co);
					}
				}
				box = go.AddComponent<BoxCollider>();
			}

			Bounds b = NGUIMath.CalculateRelativeWidgetBounds(go.transform);
			// A trigger receives events without any physical response.
			box.isTrigger = true;
			// depth goes into the z of the center. A zero z size keeps the box flat.
			box.center = new Vector3(b.center.x, b.center.y, (float)depth);
			box.size = new Vector3(b.size.x, b.size.y, 0f);
			return box;
		}
		
		return null;
	}

	/// <summary>
	/// Function will calculate the relative rect of widget to screen camera.
	/// </summary>
	/// NGUIMath.CalculateAbsoluteWidgetBounds doesn't account of pivot.
	public static Rect CalWidgetScreenRect (Camera camera, UIWidget widget)
	{
		//calculate vertex coordinate on world space lefttop, righttop and rightbottom.
		Bounds bounds = NGUIMath.CalculateAbsoluteWidgetBounds(widget.transform);
		// Three corners are enough to get the width and the height.
		Vector3 ltPt = new Vector3 (bounds.center.x - bounds.size.x / 2f, bounds.center.y + bounds.size.y / 2f);
		Vector3 rtPt = new Vector3 (bounds.center.x + bounds.size.x / 2f, bounds.center.y + bounds.size.y / 2f);
		Vector3 rbPt = new Vector3 (bounds.center.x + bounds.size.x / 2f, bounds.center.y - bounds.size.y / 2f);
		
		//calculate those points on screen space.
		ltPt = camera.WorldToScreenPoint(ltPt);
		rtPt = camera.WorldToScreenPoint(rtPt);
		rbPt = camera.WorldToScreenPoint(rbPt);
		
		float rectX = ltPt.x;
		float rectY = ltPt.y;
		float rectW = rtPt.x - ltPt.x;
		float rectH = rtPt.y - rbPt.y;
		
		// Screen y grows upward, so this moves y from the top edge to the bottom edge. For
		// example, a top edge at 300 with height 40 gives y = 260.
		rectY -= rectH;
		
		return new Rect (rectX, rectY, rectW, rectH);
	}

	/// <summary>
	/// Function will return the mouse position relative to the given transform.
	/// </summary>
	public static Vector3 GetRelativeMousePosition(Camera camera, Transform t)
	{
		Vector2 pos = Input.mousePosition;
		Vector3 pos3D = camera.ScreenToWorldPoint(pos);
		// The result is in the parent's space, the same space as t.localPosition. t must have a
		// parent.
		pos3D = t.parent.InverseTransformPoint(pos3D);
		return pos3D;
	}

	/// <summary>
	/// Function will return the target position relative to given transform.
	/// </summary>
	public static Vector3 GetRelativeTargetPosition(Camera camera, Transform target, Transform t)
	{
		// The target is mapped to world space through its parent, then into t's parent space.
		Vector3 pos = target.parent.TransformPoint(target.localPosition);
		pos = t.parent.InverseTransformPoint(pos);
		return pos;
	}

	/// <summary>
	/// Function will return the screen extents relative to the provided transform, with the ZW equal to the
	/// screen's x/y extents relative to the transform; XY are left at zero.
	/// </summary>
	public static Vector4 GetRelativeScreenRange(Camera camera, Transform transform)
	{
		Vector4 extents = new Vector4 ();
		Rect pixelRect = camera.pixelRect;
		Vector3 ltPt = new Vector3(pixelRect.xMin, pixelRect.yMax);
		Vector3 rbPt = new Vector3(pixelRect.xMax, pixelRect.yMin);
		ltPt = camera.ScreenToWorldPoint(ltPt);
		rbPt = camera.ScreenToWorldPoint(rbPt);
		// Both corners are mapped into this transform's local space, so z is the local width and w
		// is the local height.
		ltPt = transform.InverseTransformPoint(ltPt);
		rbPt = transform.InverseTransformPoint(rbPt);
		extents.z = -ltPt.x + rbPt.x;
		extents.w = ltPt.y - rbPt.y;
		return extents;
	}

	/// <summary>
	/// Function will return the size of the target relative to the given transform.
	/// </summary>
	/// NGUIMath.CalculateAbsoluteWidgetBounds doesn't account of pivot.
	public static Vector2 GetRelativeSize(this Transform target, Transform transform)
	{
		Bounds bounds = NGUIMath.CalculateAbsoluteWidgetBounds(target);
		Vector3 ltPt = new Vector3 (bounds.center.x - bounds.size.x / 2f, bounds.center.y + bounds.size.y / 2f);
		Vector3 rtPt = new Vector3 (bounds.center.x + bounds.size.x / 2f, bounds.center.y + bounds.size.y / 2f);
		Vector3 rbPt = new Vector3 (bounds.center.x + bounds.size.x / 2f, bounds.center.y - bounds.size.y / 2f);
		
		ltPt = transform.InverseTransformPoint(ltPt);
		rtPt = transform.InverseTransformPoint(rtPt);
		rbPt = transform.InverseTransformPoint(rbPt);
		
		float w = -ltPt.x + rtPt.x;
		float h = rtPt.y - rbPt.y;
		
		return new Vector2 (w, h);
	}

	/// <summary>
	/// Based on the height of the screen, we compute the ratio of how big the pixel dimension is
	/// relative to the height of the screen, and compute that to the relative scale of what we
	/// need to use n pixel dimensions.
	/// </summary>
	public static int ConvertPixelValueToRelative(int pixelDimension, Camera camera, Transform transform)
	{
		// For example, 50 pixels on a 1000-pixel-high camera is 0.05. With a local height of 720
		// this gives 36. Fractions are rounded to the nearest integer.
		float ratioOfScreen = (float)pixelDimension / camera.pixelHeight;
		return Mathf.RoundToInt(ratioOfScreen * GetRelativeScreenRange(camera, transform).w);
	}

	// Lays the children out at once, so callers can read their positions right after.
	public static void ForceReposition(this UIGrid grid)
	{
		grid.Reposition();
	}

	public static void ForceReposition(this UITable table)
	{
		table.Reposition();
	}
}
