/*
 * Fades a set of UIWidgets together from one alpha to another. The set defaults to every UIWidget
 * under this object, inactive ones included.
 */
using UnityEngine;

public class MultiAlphaControl : GokitCtrlBase 
{
	
	public UIWidget[] widgets;
	
	public float from;
	public float to;
	
	void Start () 
	{
		Init();
	}
	
	void Init()
	{
		// The widget list is filled only when it is empty, so a list set in the inspector is kept;
		// ReInitWidgets forces a refresh.
		if(widgets == null || widgets.Length == 0)
		{
			widgets = transform.GetComponentsInChildren<UIWidget>(true);
		}
	}
	
	public void ReInitWidgets ()
	{
		widgets = transform.GetComponentsInChildren<UIWidget>(true);
	}
	
	public float alpha
	{
		set
		{
			Init();
			foreach(UIWidget widget in widgets)
			{
				widget.alpha = value;
			}
		}
	}
	
	protected override void Begin()
	{
		 System.Action<Transform, float> update = (trans, dt) =>
		{
			if(!forward)
				dt = 1 - dt;
			float val = (to - from) * animationCurve.Evaluate(dt) + from;
			foreach(UIWidget widget in widgets)
			{
				// Widgets destroyed since the list was gathered are skipped.
				if(widget)
					widget.alpha = val;
			}
		};
		mTween = Prime31.GoKitLite.GoKitLite.instance.customAction(transform, duration, update, delay, mEasingFunc).setLoopType (loopType, loopNum);
	}
}
