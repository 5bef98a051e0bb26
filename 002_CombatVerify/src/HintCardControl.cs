/*
 * Slides a hint-card group in from the right edge and fans its cards out, or slides it back and
 * folds them. Awake records each tweener's from and to positions, and Shrink and Unfold reuse them
 * as the folded and unfolded positions. Every motion starts after the delay it is given.
 */
using System.Linq;
using Prime31.GoKitLite;
using UnityEngine;

class HintCardControl : MonoBehaviour
{
    public GameObject[] nextCards;
    const float TweenTime = 0.3f;
    public TweenPosition[] tweeners;
    Vector3[] froms, tos;
    Transform mTrans;
    void Awake()
    {
        // The group is parked 60 units past the right half-width, and Show moves it to 60 units
        // inside it; with RelativeWidth 960 it goes from x 540 to 420.
        initPosition = new Vector3(UIInfo.Instance().RelativeWidth / 2 + 60, -120, 0);
        mTrans = transform;
        froms = new Vector3[tweeners.Length];
        tos = new Vector3[tweeners.Length];
        for (int i = 0; i < tweeners.Length; i++)
        {
            froms[i] = tweeners[i].from;
            tos[i] = tweeners[i].to;
        }
    }
    Vector3 initPosition;
    public void Show(float delay)
    {
        Vector3 targetPos = initPosition;
        targetPos.x = UIInfo.Instance().RelativeWidth / 2 - 60;
        GoKitLite.instance.localPositionTo(mTrans, TweenTime, targetPos, delay, GoKitLiteEasing.Exponential.EaseOut, false);
        NGUITools.SetActive(gameObject, true);
        Unfold(delay);
    }

    public void Hide(float delay)
    {
        Vector3 targetPos = initPosition;
        GoKitLite.instance.localPositionTo(mTrans, TweenTime, targetPos, delay, GoKitLiteEasing.Exponential.EaseOut, false);
        Shrink(delay);
        // Deactivation waits delay plus TweenTime so the slide-out can finish.
        UICoroutineManager.Instance().DelayRun(() =>
        {
            NGUITools.SetActive(gameObject, false);
        }, delay + TweenTime);
    }

    public void Shrink(float delay)
    {
        UICoroutineManager.Instance().DelayRun(() =>
      {
          // Moves only the first three tweeners back to their recorded from positions, each over
          // its own duration.
          for (int i = 0; i < 3; i++)
          {
              TweenPosition.Begin(tweeners[i].gameObject, tweeners[i].duration, froms[i]);
          }
      }, delay);
    }

    public void InitPokers()
    {
    }

    public void Unfold(float delay)
    {
        UICoroutineManager.Instance().DelayRun(() =>
        {
            for (int i = 0; i < 3; i++)
            {
                TweenPosition.Begin(tweeners[i].gameObject, tweeners[i].duration, tos[i]);
            }
        }, delay);
    }

    /// <summary>
    /// Slides out and folds at delay, then slides in and unfolds one TweenTime later. With delay 0
    /// the group leaves during 0 to 0.3 s and returns from 0.3 to 0.6 s.
    /// </summary>
    public void ReUnfold(float delay)
    {
        Vector3 vec1 = initPosition;
        GoKitLite.instance.localPositionTo(mTrans, TweenTime, vec1, delay, GoKitLiteEasing.Exponential.EaseOut, false);
        Shrink(delay);
        Vector3 vec = initPosition;
        vec.x = UIInfo.Instance().RelativeWidth / 2 - 60;
        GoKitLite.instance.localPositionTo(mTrans, TweenTime, vec, delay + TweenTime, GoKitLiteEasing.Exponential.EaseOut, false);
        Unfold(delay + TweenTime);
    }
}
