/*
 * Computes axis-aligned bounds in the local space of a root transform. Each rectangle's four
 * corners are carried into world space through their own transform, then into root space through
 * the root's worldToLocalMatrix, and a min/max pair grows around them. That pair then becomes the
 * returned Bounds.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Static class extension for NGUI math functionality: relative transformation and bounds calculations.
/// </summary>
public static class NGUIMathExt
{
	/// <summary>
	/// Function will calculate the combined bounds of each transform, under the coordinate space of the
	/// provided transform.
	/// </summary>
	public static Bounds CalculateRelativeWidgetBounds(Transform root, List<Transform> trans)
	{
		var widgets = new List<UIWidget>();

		foreach (var t in trans)
		{
			widgets.AddRange(t.GetComponentsInChildren<UIWidget>());
		}

		// Starts inverted so the first corner sets both; with no widgets the result spans from
		// float.MaxValue to float.MinValue instead of being empty.
		Vector3 vMin = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
		Vector3 vMax = new Vector3(float.MinValue, float.MinValue, float.MinValue);

		Matrix4x4 matrix = root.worldToLocalMatrix;

		for (int i = 0, imax = widgets.Count; i < imax; ++i)
		{
			UIWidget w = widgets[i];
			Vector2 size = w.relativeSize;
			Vector2 pivotOffset = w.pivotOffset;

			UnityEngine.Transform wt = w.cachedTransform;

			// Center of the rectangle relative to the transform, e.g. pivotOffset (0,1) and size
			// (100,40) give x0 = 50 and y0 = 20, so corners run 0..100 by 0..40.
			float x0 = (pivotOffset.x + 0.5f) * size.x;
			float y0 = (pivotOffset.y - 0.5f) * size.y;

			size *= 0.5f;

			Vector3 v = new Vector3(x0 - size.x, y0 - size.y, 0f);
			v = wt.TransformPoint(v);
			// Takes the world-space corner into the root's space.
			v = matrix.MultiplyPoint3x4(v);
			vMax = Vector3.Max(v, vMax);
			vMin = Vector3.Min(v, vMin);

			v = new Vector3(x0 - size.x, y0 + size.y, 0f);
			v = wt.TransformPoint(v);
			v = matrix.MultiplyPoint3x4(v);
			vMax = Vector3.Max(v, vMax);
			vMin = Vector3.Min(v, vMin);

			v = new Vector3(x0 + size.x, y0 - size.y, 0f);
			v = wt.TransformPoint(v);
			v = matrix.MultiplyPoint3x4(v);
			vMax = Vector3.Max(v, vMax);
			vMin = Vector3.Min(v, vMin);

			v = new Vector3(x0 + size.x, y0 + size.y, 0f);
			v = wt.TransformPoint(v);
			v = matrix.MultiplyPoint3x4(v);
			vMax = Vector3.Max(v, vMax);
			vMin = Vector3.Min(v, vMin);
		}

		// A zero-size box at the min corner, grown to reach the max corner.
		Bounds b = new Bounds(vMin, Vector3.zero);
		b.Encapsulate(vMax);
		return b;
	}

	/// <summary>
	/// Function will calculate the bounds of the transform's collider, under the coordinate space of the
	/// provided transform.
	/// </summary>
	public static Bounds CalculateRelativeTransformBounds(Transform root, Transform transform)
	{

		Vector3 vMin = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
		Vector3 vMax = new Vector3(float.MinValue, float.MinValue, float.MinValue);

		Collider collider = transform.GetComponent<Collider>();

		// Without a collider no corner is added and the result is the same inverted span as an
		// empty widget list.
		if (collider != null)
		{
			BoxCollider box = collider as BoxCollider;
				
			Matrix4x4 matrix = root.worldToLocalMatrix;

			// Corners are built in the parent's space, where localPosition and localScale apply,
			// so the transform needs a parent.
			Transform wt = transform.parent;
			// The local scale serves as the rectangle's size, e.g. scale (200,50,1) gives half
			// (100,25).
			Vector2 half = 0.5f * transform.localScale;

			float x0 = transform.localPosition.x;
			float y0 = transform.localPosition.y;

			Vector3 v = new Vector3(x0 - half.x, y0 - half.y, 0f);
			v = wt.TransformPoint(v);
			v = matrix.MultiplyPoint3x4(v);
			vMax = Vector3.Max(v, vMax);
			vMin = Vector3.Min(v, vMin);

			v = new Vector3(x0 - half.x, y0 + half.y, 0f);
			v = wt.TransformPoint(v);
			v = matrix.MultiplyPoint3x4(v);
			vMax = Vector3.Max(v, vMax);
			vMin = Vector3.Min(v, vMin);

			v = new Vector3(x0 + half.x, y0 - half.y, 0f);
			v = wt.TransformPoint(v);
			v = matrix.MultiplyPoint3x4(v);
			vMax = Vector3.Max(v, vMax);
			vMin = Vector3.Min(v, vMin);

			v = new Vector3(x0 + half.x, y0 + half.y, 0f);
			v = wt.TransformPoint(v);
			v = matrix.MultiplyPoint3x4(v);
			vMax = Vector3.Max(v, vMax);
			vMin = Vector3.Min(v, vMin);
		}

		Bounds b = new Bounds(vMin, Vector3.zero);
		b.Encapsulate(vMax);
		return b;
	}
}
