/*
 * Tweens this object's local position from one vector to another, on a single axis or on all
 * three.
 */
using UnityEngine;

//3d物体移动控制
public class PositionControl : GokitCtrlBase 
{
	public enum Axis
	{
		X,
		Y,
		Z,
		All
	}
	
	public Vector3 from;

	public Vector3 to;
	
	public Axis axis = Axis.All;
	
	protected override void Begin()
	{
		 System.Action<Transform, float> update = (trans, dt) =>
		{
			if(!forward)
				dt = 1 - dt;
			// The current position is read every frame, so with Axis.Y the x and z values stay
			// wherever other code puts them.
			Vector3 pos = trans.localPosition;
			switch(axis)
			{
			case Axis.X:
				pos.x = (to.x - from.x) * animationCurve.Evaluate(dt) + from.x;
				trans.localPosition = pos;
				break;
			case Axis.Y:
				pos.y = (to.y - from.y) * animationCurve.Evaluate(dt) + from.y;
				trans.localPosition = pos;
				break;
			case Axis.Z:
				pos.z = (to.z - from.z) * animationCurve.Evaluate(dt) + from.z;
				trans.localPosition = pos;
				break;
			case Axis.All:
				// All moves the three axes together along one curve value, so the path is a
				// straight line from from to to.
				pos = (to - from) * animationCurve.Evaluate(dt) + from;
				
				trans.localPosition = pos;
				break;
			}
		};

		mTween = Prime31.GoKitLite.GoKitLite.instance.customAction(transform, duration, update, delay, mEasingFunc).setLoopType(loopType, loopNum);
	}
}
