/*
 * Base for GoKitLite-driven tweens. Each subclass's Begin creates mTween with customAction, using
 * duration, delay, mEasingFunc and the loop settings, and usually maps tween progress through
 * animationCurve between its own from and to values. Play runs Init (easing selection), Stop,
 * Begin, PlaySound and SetCompleteHandler in that order. SetCompleteHandler needs the tween that
 * Begin just stored. OnEnable runs the same chain without Stop when automatic is set, and
 * OnDisable stops playback.
 */
using System;
using UnityEngine;
using Prime31.GoKitLite;

public abstract class GokitCtrlBase : MonoBehaviour
{
	public enum MethodStyle
	{
	    EaseNone,
	    EaseIn, 
	    EaseOut, 
	    EaseInOut,
		
		Punch
	}
	
	public enum Method
	{
		Linear,
	    Quadratic,
	    Back,
	    Bounce,
		Circular,
		Cubic,
		Elastic,
		Exponential,
		Quartic,
		Quintic,
		Sinusoidal,
	}
	
	public int uniqueId;
	public bool automatic = false;
	
	/// <summary>
	/// Non-null only while a tween is running; isPlaying reads it, and both Stop and the completion
	/// handler clear it.
	/// </summary>
	protected Prime31.GoKitLite.GoKitLite.Tween mTween;
	public float duration = 1.0f;
	public Method method = Method.Linear;
	public bool forward = true;
	public MethodStyle methodStyle = MethodStyle.EaseIn;
	public GoKitLite.LoopType loopType = GoKitLite.LoopType.PingPong;
	public int loopNum = -1;
	/// <summary>
	/// Set by InitMethod before every start and handed to customAction as the easing.
	/// </summary>
	protected Func<float, float, float> mEasingFunc;
	public float delay = 0.0f;
	
	/// <summary>
	/// Called both when a tween finishes on its own and when Stop cancels one that is running.
	/// </summary>
	public Action completionAction;
	/// <summary>
	/// The default curve rises from (0,0) to (1,1); subclasses evaluate it at tween progress to
	/// blend from into to.
	/// </summary>
	public AnimationCurve animationCurve = new AnimationCurve(new Keyframe(0, 0, 0 ,1), new Keyframe(1, 1, 1, 0));

	public AudioClip audioClip;

	public bool debugMode;

	void Awake()
	{
		// Initialises GoKitLite before any tween can be started from this object.
		Prime31.GoKitLite.GoKitLite.init();
	}
	
	void Init()
	{
		InitMethod();
	}
	
	public bool isPlaying
	{
		get
		{
			return mTween != null;
		}
	}
	
	/// <summary>
	/// Init runs first so the easing matches the current method settings, even when automatic is
	/// off.
	/// </summary>
	void OnEnable()
	{
		Init();
		
		if(automatic)
		{
			if(!gameObject.active)
			{
				NGUITools.SetActive(gameObject, true);
			}
			Begin();
			PlaySound();
			SetCompleteHandler();
		}
	}

	void OnDisable()
	{
		// Drops a delayed sound that has not yet fired, so it does not play after the object is
		// disabled.
		CancelInvoke ("_PlaySound");
		Stop();
	}
	
	public void Stop()
	{
		// With no GoKitLite instance the stop call and completionAction are skipped, but mTween is
		// still cleared.
		if(mTween != null && GoKitLite.instance != null)
		{
			GoKitLite.instance.stopTween(mTween.getId(), true);
			if(completionAction != null)
			{
				completionAction();
			}
		}
		mTween = null;
	}
	
	public void Play()
	{
		Play(forward);
	}
	
	/// <summary>
	/// Stop runs before Begin, so a running tween is cancelled and its completionAction fires
	/// before mTween is replaced.
	/// </summary>
	public void Play(bool isForward)
	{
		Init();
		forward = isForward;
		if(!gameObject.active)
		{
			NGUITools.SetActive(gameObject, true);
		}
		Stop();

		Begin();
		PlaySound ();
		SetCompleteHandler();
	}
	
	protected void SetCompleteHandler()
	{
		// Clears mTween first so isPlaying is already false inside completionAction.
		mTween.setCompletionHandler((trans)=>
		{
			mTween = null;
			if(completionAction != null)
			{
				completionAction();
			}
		});		
	}

	protected void _PlaySound ()
	{
		NGUITools.PlaySound (audioClip);
	}

	/// <summary>
	/// The sound is delayed by the tween's own delay so that sound and motion start together. It
	/// does nothing without a clip.
	/// </summary>
	protected virtual void PlaySound()
	{
		if(audioClip != null)
			Invoke ("_PlaySound",delay);
	}

	/// <summary>
	/// Maps method and methodStyle to an easing function. Any style a method lacks falls back to
	/// that method's EaseIn; Punch exists only for Elastic, and Linear always ends up EaseNone
	/// whatever the style.
	/// </summary>
	public void InitMethod()
	{
		switch(method)
		{
		case Method.Linear:
			switch(methodStyle)
			{
			case MethodStyle.EaseNone:
				mEasingFunc = GoKitLiteEasing.Linear.EaseNone;
				break;
			}
			mEasingFunc = GoKitLiteEasing.Linear.EaseNone;
			break;
		case Method.Quadratic:
			switch(methodStyle)
			{
			case MethodStyle.EaseIn:
				mEasingFunc = GoKitLiteEasing.Quadratic.EaseIn;
				break;
			case MethodStyle.EaseOut:
				mEasingFunc = GoKitLiteEasing.Quadratic.EaseOut;
				break;
			case MethodStyle.EaseInOut:
				mEasingFunc = GoKitLiteEasing.Quadratic.EaseInOut;
				break;
			default:
				mEasingFunc = GoKitLiteEasing.Quadratic.EaseIn;
				break;
			}
			break;
		case Method.Back:
			switch(methodStyle)
			{
			case MethodStyle.EaseIn:
				mEasingFunc = GoKitLiteEasing.Back.EaseIn;
				break;
			case MethodStyle.EaseOut:
				mEasingFunc = GoKitLiteEasing.Back.EaseOut;
				break;
			case MethodStyle.EaseInOut:
				mEasingFunc = GoKitLiteEasing.Back.EaseInOut;
				break;
			default:
				mEasingFunc = GoKitLiteEasing.Back.EaseIn;
				break;
			}
			break;
		case Method.Bounce:
			switch(methodStyle)
			{
			case MethodStyle.EaseIn:
				mEasingFunc = GoKitLiteEasing.Bounce.EaseIn;
				break;
			case MethodStyle.EaseOut:
				mEasingFunc = GoKitLiteEasing.Bounce.EaseOut;
				break;
			case MethodStyle.EaseInOut:
				mEasingFunc = GoKitLiteEasing.Bounce.EaseInOut;
				break;
			default:
				mEasingFunc = GoKitLiteEasing.Bounce.EaseIn;
				break;
			}
			break;
		case Method.Circular:
			switch(methodStyle)
			{
			case MethodStyle.EaseIn:
				mEasingFunc = GoKitLiteEasing.Circular.EaseIn;
				break;
			case MethodStyle.EaseOut:
				mEasingFunc = GoKitLiteEasing.Circular.EaseOut;
				break;
			case MethodStyle.EaseInOut:
				mEasingFunc = GoKitLiteEasing.Circular.EaseInOut;
				break;
			default:
				mEasingFunc = GoKitLiteEasing.Circular.EaseIn;
				break;
			}
			break;
		case Method.Cubic:
			switch(methodStyle)
			{
			case MethodStyle.EaseIn:
				mEasingFunc = GoKitLiteEasing.Cubic.EaseIn;
				break;
			case MethodStyle.EaseOut:
				mEasingFunc = GoKitLiteEasing.Cubic.EaseOut;
				break;
			case MethodStyle.EaseInOut:
				mEasingFunc = GoKitLiteEasing.Cubic.EaseInOut;
				break;
			default:
				mEasingFunc = GoKitLiteEasing.Cubic.EaseIn;
				break;
			}
			break;
		case Method.Elastic:
			switch(methodStyle)
			{
			case MethodStyle.EaseIn:
				mEasingFunc = GoKitLiteEasing.Elastic.EaseIn;
				break;
			case MethodStyle.EaseOut:
				mEasingFunc = GoKitLiteEasing.Elastic.EaseOut;
				break;
			case MethodStyle.EaseInOut:
				mEasingFunc = GoKitLiteEasing.Elastic.EaseInOut;
				break;
			case MethodStyle.Punch:
				mEasingFunc = GoKitLiteEasing.Elastic.Punch;
				break;
			default:
				mEasingFunc = GoKitLiteEasing.Elastic.EaseIn;
				break;
			}
			break;
		case Method.Exponential:
			switch(methodStyle)
			{
			case MethodStyle.EaseIn:
				mEasingFunc = GoKitLiteEasing.Exponential.EaseIn;
				break;
			case MethodStyle.EaseOut:
				mEasingFunc = GoKitLiteEasing.Exponential.EaseOut;
				break;
			case MethodStyle.EaseInOut:
				mEasingFunc = GoKitLiteEasing.Exponential.EaseInOut;
				break;
			default:
				mEasingFunc = GoKitLiteEasing.Exponential.EaseIn;
				break;
			}
			break;
		case Method.Quartic:
			switch(methodStyle)
			{
			case MethodStyle.EaseIn:
				mEasingFunc = GoKitLiteEasing.Quartic.EaseIn;
				break;
			case MethodStyle.EaseOut:
				mEasingFunc = GoKitLiteEasing.Quartic.EaseOut;
				break;
			case MethodStyle.EaseInOut:
				mEasingFunc = GoKitLiteEasing.Quartic.EaseInOut;
				break;
			default:
				mEasingFunc = GoKitLiteEasing.Quartic.EaseIn;
				break;
			}
			break;
		case Method.Quintic:
			switch(methodStyle)
			{
			case MethodStyle.EaseIn:
				mEasingFunc = GoKitLiteEasing.Quintic.EaseIn;
				break;
			case MethodStyle.EaseOut:
				mEasingFunc = GoKitLiteEasing.Quintic.EaseOut;
				break;
			case MethodStyle.EaseInOut:
				mEasingFunc = GoKitLiteEasing.Quintic.EaseInOut;
				break;
			default:
				mEasingFunc = GoKitLiteEasing.Quintic.EaseIn;
				break;
			}
			break;
		case Method.Sinusoidal:
			switch(methodStyle)
			{
			case MethodStyle.EaseIn:
				mEasingFunc = GoKitLiteEasing.Sinusoidal.EaseIn;
				break;
			case MethodStyle.EaseOut:
				mEasingFunc = GoKitLiteEasing.Sinusoidal.EaseOut;
				break;
			case MethodStyle.EaseInOut:
				mEasingFunc = GoKitLiteEasing.Sinusoidal.EaseInOut;
				break;
			default:
				mEasingFunc = GoKitLiteEasing.Sinusoidal.EaseIn;
				break;
			}
			break;
		default:
			mEasingFunc = GoKitLiteEasing.Linear.EaseNone;
			break;
		}
	}
	
	protected abstract void Begin();

	/// <summary>
	/// Debug buttons in the bottom-right corner; GoKitLite is initialised again before each Play or
	/// Stop.
	/// </summary>
	void OnGUI()
	{
		if(debugMode == true)
		{
			if(GUI.Button(new Rect(Screen.width-50, Screen.height-50, 50, 50),  "Play"))
			{
				Prime31.GoKitLite.GoKitLite.init();
				Play(true);
			}
			if(GUI.Button(new Rect(Screen.width-120, Screen.height-50, 50, 50),  "Stop"))
			{
				Prime31.GoKitLite.GoKitLite.init();
				Stop();
			}
		}
	}
}
