/*
 * Moves this object from one marker transform's position to another's, even when the markers sit
 * under different parents than this object.
 */
using UnityEngine;

//3D物体从一个位置移动到另一个位置的控制
public class PositionBetween : GokitCtrlBase 
{
	public Transform posFrom;
	public Transform posTo;

	Vector3 vecFrom;
	Vector3 vecTo;
	
	private void ConvertPos()
	{
		// If either marker is missing, the previous end points are kept; before any conversion
		// these are zero vectors.
		if(posFrom != null && posTo != null)
		{
			//坐标转换前：相对于它父类的本地坐标
			vecFrom = posFrom.parent.TransformPoint(posFrom.localPosition);
			//坐标转换后：相对于自己父类的本地坐标
			vecFrom = transform.parent.InverseTransformPoint(vecFrom);
		
			//坐标转换前：相对于它父类的本地坐标
			vecTo = posTo.parent.TransformPoint(posTo.localPosition);
			//坐标转换后：相对于自己父类的本地坐标
			vecTo = transform.parent.InverseTransformPoint(vecTo);
		}
	}
	
	protected override void Begin()
	{
		// End points are taken once when the move starts, so markers that move later are not
		// followed.
		ConvertPos();
		System.Action<Transform, float> update = (trans, dt) =>
		{
			if(!forward)
				dt = 1 - dt;
			// The points are already in this object's parent space, so assigning localPosition
			// puts the object exactly on the markers.
			Vector3 pos = (vecTo - vecFrom) * animationCurve.Evaluate(dt) + vecFrom;
			trans.localPosition = pos;
		};

		mTween = Prime31.GoKitLite.GoKitLite.instance.customAction(transform, duration, update, delay, mEasingFunc).setLoopType(loopType, loopNum);
	}
}
