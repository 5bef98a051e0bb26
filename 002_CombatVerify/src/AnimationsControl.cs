/*
 * Plays several Animation components together, each forward from the start or backward from the
 * end at speedScale, with optional start delays by index. When no list is assigned, Start collects
 * the Animations from child objects, including inactive ones.
 */
using UnityEngine;
using System.Collections;

public class AnimationsControl : MonoBehaviour {
    public Animation[] anims;
    public float[] delays = null;

    public float speedScale = 1;

    // Use this for initialization
    void Start () {
        if (anims == null || anims.Length == 0)
        {
            anims = this.transform.GetComponentsInChildren<Animation>(true);
        }
	}
	
    public void Play(bool forward)
    {
        int index = 0;
        foreach (Animation anim in anims)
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
            // An animation whose index is past the end of delays starts at once; e.g. with three
            // animations and delays {0.2}, only the first is delayed. delays starts as null, so it
            // has to be assigned before Play.
            if (index < delays.Length)
            {
                StartCoroutine(AnimPlayCtrl(anim, delays[index]));
            }
            else
            {
                anim.Play();
            }
            index++;
        }
    }

    IEnumerator AnimPlayCtrl(Animation anim, float delay)
    {
        yield return new WaitForSeconds(delay);
        anim.Play();
    }
}
