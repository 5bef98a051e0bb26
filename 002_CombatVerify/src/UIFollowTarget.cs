/*
 * Keeps this UI element over a world object. The target's position goes through the game camera's
 * viewport into the UI camera's world space; then local x and y are rounded, z is zeroed and
 * offset is added.
 */
using UnityEngine;

public class UIFollowTarget : MonoBehaviour
{
	/// <summary>
	/// Target that should be followed.
	/// </summary>
	
	public Transform  target;
	public Camera mGameCamera;
	public Camera mUICamera;
	public Vector3 offset;
	void Start()
	{
		if (target != null)
		{
			mGameCamera = NGUITools.FindCameraForLayer(target.gameObject.layer);
			mUICamera = NGUITools.FindCameraForLayer(gameObject.layer);
		}
	}

	void Update ()
	{
		// If either camera is missing, the component disables itself; Start finds the cameras only
		// when target is set.
		if (mGameCamera == null || mUICamera == null)
		{
			enabled = false;
			return;
		}
		if (target != null)
		{
			Vector3 v = mGameCamera.WorldToViewportPoint(target.position);
			transform.position = mUICamera.ViewportToWorldPoint(v);
			
			v = transform.localPosition;
			v.x = Mathf.RoundToInt(v.x);
			v.y = Mathf.RoundToInt(v.y);
			v.z = 0f;
			transform.localPosition = v + offset;
		}
		
	}

}
