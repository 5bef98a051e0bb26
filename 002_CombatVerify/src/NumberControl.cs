/*
 * Counts a label from one number to another. The text is green while rising, red while falling and
 * plain on the final frame, and a repeating tick sound plays while it counts. The count's length
 * comes from the distance between the numbers, not from duration alone.
 */
using UnityEngine;

//数字控制
public class NumberControl : GokitCtrlBase 
{	
	public float from;
	public float to;
	float mDist;
	
	public UILabel label;
	
	public int fractionLength;
	
	int mValue;
	
	public float currentValue;
		
	/// <summary>
	/// Writes the label directly through format; the tween writes currentValue instead of this
	/// field.
	/// </summary>
	public int Value
	{
		get
		{
			return mValue;
		}
		set
		{
			mValue = value;
			label.text = string.Format(format, value);
		}
	}
	
	public string format = "{0}";
		
	float mTempDuration;
	float mSoundInterval;
	
	protected override void PlaySound()
	{
		// The tick repeats every mSoundInterval from delay and is cancelled at delay +
		// mTempDuration, so it lasts exactly as long as the count.
		if (audioClip != null && mSoundInterval >0)
		{
			InvokeRepeating("_PlaySound", delay, mSoundInterval);
			Invoke("StopSound",delay+mTempDuration);
		}
	}
	
	void StopSound()
	{
		CancelInvoke("_PlaySound");
	}
	
	void OnDisable()
	{
		CancelInvoke ("_PlaySound");
		CancelInvoke ("StopSound");
	}
		
	protected override void Begin()
	{
		mSoundInterval = 0.05f;
		
		mDist = Mathf.Abs(from - to);
		// The count runs 0.05 s per unit, capped at duration. A distance of 10 gives 0.5 s, and 40
		// gives 2 s cut to duration 1. A distance of 1 gives 0.05 s, raised to 0.1 s with a slower
		// 0.1 s tick.
		mTempDuration = mDist* 0.05f;
		if(mTempDuration > duration)
		{
			mTempDuration = duration;
		}
		else if(mTempDuration < 0.1f)
		{
			mTempDuration = 0.1f;
			mSoundInterval = 0.1f;
		}
		// A distance of zero turns the interval negative, so PlaySound skips the tick entirely.
		if(mDist == 0)
		{
			mSoundInterval = -1;
		}
		
		System.Action<Transform, float> update = (trans, dt) =>
		{
			if(!forward)
			dt = 1 - dt;
			float val = (to - from) * animationCurve.Evaluate(dt) + from;
			
			currentValue = val;
			
			if(fractionLength<0)
			{
				fractionLength = 0;
			}
			string strVal = val.ToString(string.Format ("F{0}", fractionLength));
			
			if(from < to)
			{
				label.text = string.Format (format, "[00FF00]"+strVal+"[-]");
			}
			else if(to < from)
			{
				label.text = string.Format (format, "[FF0000]"+strVal+"[-]");
			}
			else
			{
				label.text = string.Format (format, strVal);
			}
			
			// At the end of a forward run the colour tag is dropped and the final number is shown
			// plain.
			if(dt == 1)
			{
				label.text = string.Format (format, strVal);
			}
		};
		
		mTween = Prime31.GoKitLite.GoKitLite.instance.customAction(transform, mTempDuration, update, delay, mEasingFunc).setLoopType (loopType, loopNum);
	}
	
	/// <summary>
	/// Runs Begin, PlaySound and SetCompleteHandler without Init or Stop, so the easing is whatever
	/// InitMethod last set.
	/// </summary>
	public void Begin(float duration, float to)
	{
		this.duration = duration;
		this.to = to;
		
		Begin ();
		PlaySound ();
		SetCompleteHandler();
	}
}
