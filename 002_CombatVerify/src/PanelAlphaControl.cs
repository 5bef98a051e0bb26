/*
 * Fades a UIPanel's alpha from one value to another, defaulting in Start to a UIPanel on this same
 * object.
 */
using UnityEngine;

public class PanelAlphaControl : GokitCtrlBase 
{
	public UIPanel panel;
	
	public float from;
	public float to;
	
	
	void Start () 
	{
		if(panel == null)
		{
			panel = transform.GetComponent<UIPanel> ();
		}
		if(panel == null)
		{
			Debug.LogError("error");
		}
	}
	
	public float alpha
	{
		get
		{
			return panel.alpha;
		}
		set
		{
			panel.alpha = value;
		}
	}
	
	protected override void Begin()
	{
		System.Action<Transform, float> update = (trans, dt) =>
		{
			if(!forward)
				dt = 1 - dt;
			// With no panel found, each frame's update writes nothing instead of failing.
			if(panel != null)
				panel.alpha = (to - from) * animationCurve.Evaluate(dt) + from;
		};
		
		mTween = Prime31.GoKitLite.GoKitLite.instance.customAction(transform, duration, update, delay, mEasingFunc).setLoopType(loopType, loopNum);
	}
}
