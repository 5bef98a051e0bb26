/*
 * Tweens this object's euler angles from one vector to another, component by component.
 */
using UnityEngine;

//旋转控制
public class RotationControl : GokitCtrlBase 
{
	public Vector3 from = Vector3.zero;
	public Vector3 to = Vector3.zero;
	
	protected override void Begin()
	{
		 System.Action<Transform, float> update = (trans, dt) =>
		{
			if(!forward)
				dt = 1 - dt;
			// Angles blend as plain numbers, so going from 0 to 350 turns through 350 degrees
			// rather than taking the short way.
			transform.eulerAngles = (to - from) * animationCurve.Evaluate(dt) + from;
		};
		
		
		mTween = Prime31.GoKitLite.GoKitLite.instance.customAction(transform, duration, update, delay, mEasingFunc).setLoopType(loopType, loopNum);;
	}
}
