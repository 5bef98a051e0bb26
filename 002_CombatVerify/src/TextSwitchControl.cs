/*
 * Shows each string in turn across one tween, replaying the alpha curve in each string's slot.
 */
using UnityEngine;

public class TextSwitchControl : GokitCtrlBase 
{
	public UILabel label;

	public string[] strings;
	
	void Start () 
	{
		if(label == null)
		{
			label = GetComponent<UILabel>();
		}
	}
		
	protected override void Begin()
	{
		 System.Action<Transform, float> update = (trans, dt) =>
		{
			if(!forward)
				dt = 1 - dt;
			// Progress is split into one slot per string: with 4 strings, dt 0.6 gives 2.4, which
			// becomes 0.4 into the third slot.
			float tempDt = dt * strings.Length;
			//以1为分割点
			while(tempDt>1)
			{
				tempDt--;
			}
			float alpha = animationCurve.Evaluate(tempDt);
			label.alpha = alpha;
			int index = (int)(dt * strings.Length);
			// At dt 1 the index would equal Length, so it is clamped to the last string.
			index = Mathf.Clamp(index, 0, strings.Length-1);
			label.text = strings[index];
		};

		mTween = Prime31.GoKitLite.GoKitLite.instance.customAction(transform, duration, update, delay, mEasingFunc).setLoopType(loopType, loopNum);
	}
}
