// Stand-in for NGUI 2's tweens (IgnoreTimeScale, UITweener, TweenPosition/Scale/Alpha/Rotation/Color, SpringPosition, SpringPanel), run by Update in game time.
using UnityEngine;

public class IgnoreTimeScale : MonoBehaviour
{
	float mLast;

	protected virtual void OnEnable()
	{
		mLast = Time.realtimeSinceStartup;
	}

	protected float UpdateRealTimeDelta()
	{
		float now = Time.realtimeSinceStartup;
		float d = Mathf.Max(0f, now - mLast);
		mLast = now;
		return d;
	}
}

public abstract class UITweener : IgnoreTimeScale
{
	public enum Method { Linear, EaseIn, EaseOut, BounceIn }
	public delegate void OnFinished(UITweener tween);

	public Method method = Method.Linear;
	public float delay;
	public float duration = 1f;
	public bool steeperCurves;
	public OnFinished onFinished;

	bool mStarted;
	float mWait;
	float mFactor;
	float mDir = 1f;

	void Update()
	{
		float d = UpdateRealTimeDelta();
		if (!mStarted)
		{
			mStarted = true;
			mWait = delay;
		}
		if (mWait > 0f)
		{
			mWait -= d;
			return;
		}
		mFactor += (duration > 0f ? d / duration : 1f) * mDir;
		// Every run in this stub stops at its end and disables the tweener, whereas NGUI's tweener
		// also has Loop and PingPong styles that keep it going.
		if (mDir > 0f ? mFactor >= 1f : mFactor <= 0f)
		{
			mFactor = Mathf.Clamp01(mFactor);
			Sample(mFactor, true);
			enabled = false;
			if (onFinished != null) onFinished(this);
		}
		else
		{
			Sample(mFactor, false);
		}
	}

	public void Sample(float factor, bool isFinished)
	{
		float v = Mathf.Clamp01(factor);
		switch (method)
		{
			case Method.EaseIn:
				v = 1f - Mathf.Sin(0.5f * Mathf.PI * (1f - v));
				if (steeperCurves) v *= v;
				break;
			case Method.EaseOut:
				v = Mathf.Sin(0.5f * Mathf.PI * v);
				if (steeperCurves) v = 1f - (1f - v) * (1f - v);
				break;
			case Method.BounceIn:
				v = GoKitLiteEasing.Bounce.EaseIn(v, 1f);
				break;
		}
		OnUpdate(v, isFinished);
	}

	protected abstract void OnUpdate(float factor, bool isFinished);

	public void Play(bool forward)
	{
		mDir = forward ? 1f : -1f;
		enabled = true;
	}

	static public T Begin<T>(GameObject go, float duration) where T : UITweener
	{
		T comp = go.GetComponent<T>();
		if (comp == null) comp = go.AddComponent<T>();
		comp.mStarted = false;
		comp.mFactor = 0f;
		comp.mDir = 1f;
		comp.duration = duration;
		comp.onFinished = null;
		comp.enabled = true;
		return comp;
	}

	// A tween of no duration is at its end at once.
	protected void EndIfInstant(float duration)
	{
		if (duration <= 0f)
		{
			Sample(1f, true);
			enabled = false;
		}
	}
}

public class TweenPosition : UITweener
{
	public Vector3 from;
	public Vector3 to;

	public Transform cachedTransform { get { return transform; } }
	public Vector3 position { get { return cachedTransform.localPosition; } set { cachedTransform.localPosition = value; } }

	protected override void OnUpdate(float factor, bool isFinished) { position = from * (1f - factor) + to * factor; }

	static public TweenPosition Begin(GameObject go, float duration, Vector3 pos)
	{
		TweenPosition comp = UITweener.Begin<TweenPosition>(go, duration);
		comp.from = comp.position;
		comp.to = pos;
		comp.EndIfInstant(duration);
		return comp;
	}
}

public class TweenScale : UITweener
{
	public Vector3 from = Vector3.one;
	public Vector3 to = Vector3.one;

	public Vector3 scale { get { return transform.localScale; } set { transform.localScale = value; } }

	protected override void OnUpdate(float factor, bool isFinished) { scale = from * (1f - factor) + to * factor; }

	static public TweenScale Begin(GameObject go, float duration, Vector3 scale)
	{
		TweenScale comp = UITweener.Begin<TweenScale>(go, duration);
		comp.from = comp.scale;
		comp.to = scale;
		comp.EndIfInstant(duration);
		return comp;
	}
}

public class TweenRotation : UITweener
{
	public Vector3 from;
	public Vector3 to;

	public Quaternion rotation { get { return transform.localRotation; } set { transform.localRotation = value; } }

	protected override void OnUpdate(float factor, bool isFinished) { rotation = Quaternion.Slerp(Quaternion.Euler(from), Quaternion.Euler(to), factor); }

	static public TweenRotation Begin(GameObject go, float duration, Quaternion rot)
	{
		TweenRotation comp = UITweener.Begin<TweenRotation>(go, duration);
		comp.from = comp.rotation.eulerAngles;
		comp.to = rot.eulerAngles;
		comp.EndIfInstant(duration);
		return comp;
	}
}

public class TweenAlpha : UITweener
{
	public float from = 1f;
	public float to = 1f;

	public float alpha
	{
		get
		{
			UIWidget w = GetComponent<UIWidget>();
			if (w != null) return w.alpha;
			UIPanel p = GetComponent<UIPanel>();
			return p != null ? p.alpha : 1f;
		}
		set
		{
			UIWidget w = GetComponent<UIWidget>();
			if (w != null) w.alpha = value;
			else
			{
				UIPanel p = GetComponent<UIPanel>();
				if (p != null) p.alpha = value;
			}
		}
	}

	protected override void OnUpdate(float factor, bool isFinished) { alpha = Mathf.Lerp(from, to, factor); }

	static public TweenAlpha Begin(GameObject go, float duration, float alpha)
	{
		TweenAlpha comp = UITweener.Begin<TweenAlpha>(go, duration);
		comp.from = comp.alpha;
		comp.to = alpha;
		comp.EndIfInstant(duration);
		return comp;
	}
}

public class TweenColor : UITweener
{
	public Color from = Color.white;
	public Color to = Color.white;

	/// <summary>
	/// This stub reads and sets only a UIWidget's color: with no widget the getter gives white and
	/// the setter does nothing. NGUI's TweenColor can also drive a renderer's material color or a
	/// Light.
	/// </summary>
	public Color color
	{
		get { UIWidget w = GetComponent<UIWidget>(); return w != null ? w.color : Color.white; }
		set { UIWidget w = GetComponent<UIWidget>(); if (w != null) w.color = value; }
	}

	protected override void OnUpdate(float factor, bool isFinished) { color = Color.Lerp(from, to, factor); }

	static public TweenColor Begin(GameObject go, float duration, Color color)
	{
		TweenColor comp = UITweener.Begin<TweenColor>(go, duration);
		comp.from = comp.color;
		comp.to = color;
		comp.EndIfInstant(duration);
		return comp;
	}
}

public class SpringPosition : IgnoreTimeScale
{
	public delegate void OnFinished();

	public Vector3 target = Vector3.zero;
	public float strength = 10f;
	public OnFinished onFinished;
	float mThreshold;

	// One spring step of t toward target over d seconds; false once it has arrived.
	internal static bool Step(Transform t, Vector3 target, float strength, float d, ref float threshold)
	{
		Vector3 pos = t.localPosition;
		if (threshold == 0f) threshold = Mathf.Max((target - pos).magnitude * 0.001f, 0.0001f);
		pos = Vector3.Lerp(pos, target, 1f - Mathf.Exp(-strength * d));
		bool moving = (target - pos).magnitude > threshold;
		t.localPosition = moving ? pos : target;
		return moving;
	}

	void Update()
	{
		enabled = Step(transform, target, strength, Time.deltaTime, ref mThreshold);
		if (!enabled && onFinished != null) onFinished();
	}

	static public SpringPosition Begin(GameObject go, Vector3 pos, float strength)
	{
		SpringPosition sp = go.GetComponent<SpringPosition>();
		if (sp == null) sp = go.AddComponent<SpringPosition>();
		sp.target = pos;
		sp.strength = strength;
		sp.onFinished = null;
		sp.mThreshold = 0f;
		sp.enabled = true;
		return sp;
	}
}

// Moves a panel like SpringPosition and shifts its clip range back so the visible window stays put.
public class SpringPanel : IgnoreTimeScale
{
	public delegate void OnFinished();

	public Vector3 target = Vector3.zero;
	public float strength = 10f;
	public OnFinished onFinished;
	float mThreshold;

	void Update()
	{
		Transform t = transform;
		Vector3 before = t.localPosition;
		enabled = SpringPosition.Step(t, target, strength, UpdateRealTimeDelta(), ref mThreshold);
		Vector3 after = t.localPosition;
		UIPanel panel = GetComponent<UIPanel>();
		if (panel != null)
		{
			Vector4 cr = panel.clipRange;
			cr.x -= after.x - before.x;
			cr.y -= after.y - before.y;
			panel.clipRange = cr;
		}
		if (!enabled && onFinished != null) onFinished();
	}

	static public SpringPanel Begin(GameObject go, Vector3 pos, float strength)
	{
		SpringPanel sp = go.GetComponent<SpringPanel>();
		if (sp == null) sp = go.AddComponent<SpringPanel>();
		sp.target = pos;
		sp.strength = strength;
		sp.onFinished = null;
		sp.mThreshold = 0f;
		sp.enabled = true;
		return sp;
	}
}
