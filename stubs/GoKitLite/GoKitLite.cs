// Stand-in for Prime31's GoKitLite tween runner: tweens move, scale and call custom actions over game time, with easing, delays, loops, chains and completion handlers.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Prime31.GoKitLite
{
	public class GoKitLite : MonoBehaviour
	{
		/// <summary>
		/// Only position, local position, scale and custom actions can be tweened in this stub,
		/// whereas GoKitLite also has rotation tweens.
		/// </summary>
		public enum TweenType { positionTo, localPositionTo, scaleTo, customAction }
		public enum LoopType { None, RestartFromBeginning, PingPong }

		public class Tween
		{
			static int sLastId;

			internal int id = ++sLastId;
			internal Transform trans;
			internal TweenType type;
			internal float duration;
			internal float delay;
			internal float elapsed;
			internal Vector3 target;
			internal Vector3 from;
			internal Vector3 to;
			internal bool relative;
			internal bool started;
			internal bool reversed;
			internal bool stopped;
			internal Func<float, float, float> ease;
			internal Action<Transform, float> action;
			internal Action<Transform> onComplete;
			internal LoopType loopType = LoopType.None;
			internal int loops;
			internal Tween nextTween;

			public int getId()
			{
				return id;
			}

			public Tween setCompletionHandler(Action<Transform> onComplete)
			{
				this.onComplete = onComplete;
				return this;
			}

			// loops: how many more runs after the first; a negative count loops for ever.
			public Tween setLoopType(LoopType loopType, int loops = 1)
			{
				this.loopType = loopType;
				this.loops = loopType == LoopType.None ? 0 : loops;
				return this;
			}

			public Tween next(float duration, Vector3 targetVector, float delay = 0)
			{
				return next(type, duration, targetVector, delay, ease, relative);
			}

			// The chained tween starts when this one completes, from wherever this one left the transform.
			public Tween next(TweenType tweenType, float duration, Vector3 targetVector, float delay = 0, Func<float, float, float> easeFunction = null, bool isRelativeTween = false)
			{
				nextTween = Make(trans, tweenType, duration, targetVector, delay, easeFunction, isRelativeTween);
				return nextTween;
			}

			// Advances by dt; true when done with all loops.
			internal bool Tick(float dt)
			{
				if (delay > 0f)
				{
					delay -= dt;
					if (delay > 0f) return false;
					dt = -delay;
					delay = 0f;
				}
				if (!started)
				{
					started = true;
					from = Current();
					to = relative ? from + target : target;
				}
				elapsed += dt;
				bool done = elapsed >= duration;
				float t = Mathf.Min(elapsed, duration);
				Apply(reversed ? duration - t : t);
				if (!done) return false;
				if (loops == 0) return true;
				if (loops > 0) loops--;
				elapsed = duration > 0f ? elapsed - duration : 0f;
				if (loopType == LoopType.PingPong) reversed = !reversed;
				return false;
			}

			Vector3 Current()
			{
				switch (type)
				{
					case TweenType.positionTo: return trans.position;
					case TweenType.localPositionTo: return trans.localPosition;
					case TweenType.scaleTo: return trans.localScale;
				}
				return Vector3.zero;
			}

			internal void Apply(float t)
			{
				float e = duration > 0f ? ease(t, duration) : (reversed ? 0f : 1f);
				Vector3 v = from + (to - from) * e;
				switch (type)
				{
					case TweenType.positionTo: trans.position = v; break;
					case TweenType.localPositionTo: trans.localPosition = v; break;
					case TweenType.scaleTo: trans.localScale = v; break;
					case TweenType.customAction: action(trans, e); break;
				}
			}
		}

		/// <summary>
		/// In this stub the field stays null until init runs, unlike GoKitLite, whose instance is a
		/// property that creates the runner the first time it is read.
		/// </summary>
		public static GoKitLite instance;
		List<Tween> mTweens = new List<Tween>();

		public static void init()
		{
			if (instance != null) return;
			GameObject go = new GameObject("GoKitLite");
			DontDestroyOnLoad(go);
			instance = go.AddComponent<GoKitLite>();
		}

		static Tween Make(Transform trans, TweenType type, float duration, Vector3 target, float delay, Func<float, float, float> ease, bool relative)
		{
			Tween tw = new Tween();
			tw.trans = trans;
			tw.type = type;
			tw.duration = duration;
			tw.target = target;
			tw.delay = delay;
			tw.ease = ease ?? GoKitLiteEasing.Linear.EaseNone;
			tw.relative = relative;
			return tw;
		}

		Tween Add(Tween tw)
		{
			mTweens.Add(tw);
			return tw;
		}

		public Tween positionTo(Transform trans, float duration, Vector3 targetPosition, float delay = 0, Func<float, float, float> easeFunction = null, bool isRelativeTween = false)
		{
			return Add(Make(trans, TweenType.positionTo, duration, targetPosition, delay, easeFunction, isRelativeTween));
		}

		public Tween localPositionTo(Transform trans, float duration, Vector3 targetPosition, float delay = 0, Func<float, float, float> easeFunction = null, bool isRelativeTween = false)
		{
			return Add(Make(trans, TweenType.localPositionTo, duration, targetPosition, delay, easeFunction, isRelativeTween));
		}

		public Tween scaleTo(Transform trans, float duration, Vector3 targetScale, float delay = 0, Func<float, float, float> easeFunction = null, bool isRelativeTween = false)
		{
			return Add(Make(trans, TweenType.scaleTo, duration, targetScale, delay, easeFunction, isRelativeTween));
		}

		public Tween customAction(Transform trans, float duration, Action<Transform, float> action, float delay = 0, Func<float, float, float> easeFunction = null)
		{
			Tween tw = Make(trans, TweenType.customAction, duration, Vector3.zero, delay, easeFunction, false);
			tw.action = action;
			return Add(tw);
		}

		// Stops the tween (running, waiting or chained); bringToCompletion first sets its end value. No completion handler runs.
		public bool stopTween(int id, bool bringToCompletion = false)
		{
			foreach (Tween head in mTweens)
			{
				for (Tween tw = head; tw != null; tw = tw.nextTween)
				{
					if (tw.id != id || tw.stopped) continue;
					tw.stopped = true;
					if (tw == head)
					{
						mTweens.Remove(tw);
						if (bringToCompletion && tw.started && tw.trans != null) tw.Apply(tw.reversed ? 0f : tw.duration);
					}
					return true;
				}
			}
			return false;
		}

		void Update()
		{
			float dt = Time.deltaTime;
			foreach (Tween tw in mTweens.ToArray())
			{
				if (tw.stopped) continue;
				if (tw.trans == null)
				{
					mTweens.Remove(tw);
					continue;
				}
				if (!tw.Tick(dt)) continue;
				mTweens.Remove(tw);
				tw.stopped = true;
				if (tw.onComplete != null) tw.onComplete(tw.trans);
				if (tw.nextTween != null && !tw.nextTween.stopped) mTweens.Add(tw.nextTween);
			}
		}
	}
}
