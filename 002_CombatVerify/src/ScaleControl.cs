/*
 * Tweens this object's local scale from one vector to another.
 */
using UnityEngine;

//3D物体缩放控制
public class ScaleControl : GokitCtrlBase 
{
	
	public Vector3 from = Vector3.one;
	public Vector3 to = Vector3.one;
	
	/// <summary>
	/// Lets other code set the local scale directly, outside of any tween.
	/// </summary>
	public Vector3 scale
	{
		set
		{
			transform.localScale = value;
		}
	}
		
	protected override void Begin()
	{
		 System.Action<Transform, float> update = (trans, dt) =>
		{
			if(!forward)
				dt = 1 - dt;
			// from and to default to one, so a tween left unset keeps the scale at one.
			trans.localScale = (to - from) * animationCurve.Evaluate(dt) + from;
		};

		mTween = Prime31.GoKitLite.GoKitLite.instance.customAction(transform, duration, update, delay, mEasingFunc).setLoopType(loopType, loopNum);
	}
}
