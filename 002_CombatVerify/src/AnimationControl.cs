/*
 * Plays a Unity Animation forward or in reverse, either one named clip or every state it holds,
 * scaled by speedScale. The parameterless Play waits delay seconds on the shared coroutine
 * manager, activates the object and plays in the configured direction. After duration seconds it
 * cross-fades a named clip to a "stop" clip, then stops all animation one second later.
 */
using System.Collections;
using UnityEngine;

public class AnimationControl : MonoBehaviour
{
    public Animation anim;
    public float delay = 0;
    public float speedScale = 1;
    public string clipName = string.Empty;

    //动画默认是正放的，speed为正，forward为false时，倒放
    public bool forward = true;
    public float duration = 1f;
    
    /// <summary>
    /// Reverse play starts each state at its end with negative speed; e.g. speedScale 2 gives speed
    /// -2, so the clip runs backwards at double rate. With an empty clipName every state is set and
    /// the default clip plays.
    /// </summary>
    public void Play(bool forward)
    {
        anim.enabled = true;
        if (clipName != string.Empty)
        {
            AnimationState state = anim[clipName];
            if (forward)
            {
                state.time = 0;
                state.speed = 1 * speedScale;
            }
            else
            {
                state.time = state.length;
                state.speed = -1 * speedScale;
            }
            anim.Play(clipName);
        }
        else
        {
            foreach (AnimationState state in anim)
            {
                if (forward)
                {
                    state.time = 0;
                    state.speed = 1 * speedScale;
                }
                else
                {
                    state.time = state.length;
                    state.speed = -1 * speedScale;
                }
            }
            anim.Play();
        }
    }

    void OnEnable()
    {
    }

    IEnumerator Play(float delay)
    {
        yield return new WaitForSeconds(delay);
        NGUITools.SetActive(gameObject, true);
        Play(forward);
        
        yield return new WaitForSeconds(duration);
        if (clipName != string.Empty)
        {
            // Only a named clip cross-fades to "stop"; for the default clip, the coroutine just
            // waits and stops.
            anim.CrossFade("stop");
        }
        yield return new WaitForSeconds(1);
        anim.Stop();
    }

    public void Play()
    {
        UICoroutineManager.Instance().StartCoroutine(Play(delay));
    }
    public void Stop()
    {
        anim.Stop();
    }
}
