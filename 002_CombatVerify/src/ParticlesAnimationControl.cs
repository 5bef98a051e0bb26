/*
 * Drives a group of particle systems as one effect. Play turns the object on, runs all systems for
 * duration seconds, stops them, and then turns the object off once existing particles have had
 * maxLifeTime to fade. SpeedUpPlay temporarily speeds up and enlarges newly emitted particles,
 * then restores the values cached in Start. In debug mode, an on-screen button triggers Play.
 */
using System.Collections;
using UnityEngine;

class ParticlesAnimationControl : MonoBehaviour
{
   
    public ParticleSystem[] systems;
    public float[] startSpeeds;
    public float[] startSizes;
    public bool debugMode;

    public float duration = 0.5f;
    public float maxLifeTime = 0.5f;

    void Start()
    {
        // An empty inspector list falls back to every child system, including inactive ones.
        if (systems == null || systems.Length == 0)
        {
            systems = GetComponentsInChildren<ParticleSystem>(true);
        }
        // Base speeds and sizes are cached once, so each boost scales from them and boosts never
        // compound. For example, a start speed of 2 becomes 10 during a boost and returns to 2
        // afterwards.
        startSpeeds = new float[systems.Length];
        for (int i = 0; i < systems.Length; i++)
        {
            startSpeeds[i] = systems[i].startSpeed;
        }
        startSizes = new float[systems.Length];
        for (int i = 0; i < systems.Length; i++)
        {
            startSizes[i] = systems[i].startSize;
        }
      
    }


    public void SpeedUpPlay(float time)
    {
        // Nothing happens on an inactive object, since coroutines can't start there.
        if (NGUITools.GetActive(gameObject))
        {
            // Stopping any running boost first keeps a stale restore from firing early.
            StopCoroutine("CoSpeedUpPlay");
            StartCoroutine("CoSpeedUpPlay", time);
        }
    }

    IEnumerator CoSpeedUpPlay(float time)
    {
        for (int i = 0; i < systems.Length; i++)
        {
            systems[i].startSpeed = startSpeeds[i] * 5;
            systems[i].startSize = startSizes[i] * 3;
        }
        yield return new WaitForSeconds(time);
        for (int i = 0; i < systems.Length; i++)
        {
            systems[i].startSpeed = startSpeeds[i];
            systems[i].startSize = startSizes[i];
        }
    }


    public void Play()
    {
        NGUITools.SetActive(gameObject, true);
        // Restarting by name means a second Play cancels a pending stop and runs the full duration
        // again.
        StopCoroutine("CoPlay");
        StartCoroutine("CoPlay");
    }

    IEnumerator CoPlay()
    {
        foreach (ParticleSystem p in systems)
        {
            p.Play();
        }

        // With duration at zero or below, the systems keep playing and the object stays active
        // until something else stops it.
        if (duration > 0)
        {
            yield return new WaitForSeconds(duration);
            foreach (ParticleSystem p in systems)
            {
                p.Stop();
            }
            // Waiting maxLifeTime lets particles already emitted finish before the object is
            // hidden.
            yield return new WaitForSeconds(maxLifeTime);
            NGUITools.SetActive(gameObject, false);
        }
    }

    void OnGUI()
    {
        if (debugMode)
        {
            if (GUI.Button(new Rect(Screen.width - 50, Screen.height - 50, 50, 50), "Test"))
            {
                Play();
            }
        }
    }
}
