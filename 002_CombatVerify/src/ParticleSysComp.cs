/*
 * Switches a group of particle systems and trail renderers on and off as one effect, and passes
 * each switch on to an optional linked sub-effect. Start gathers the systems and trails under the
 * object. Active plays them and restarts the life timer, Update switches the object off once Life
 * seconds pass, and DeActive clears and stops the systems before switching off.
 */
using UnityEngine;
using System.Collections.Generic;

public class ParticleSysComp : MonoBehaviour {

    private List<ParticleSystem> mPSList = new List<ParticleSystem>();
    private List<TrailRenderer> mTRList = new List<TrailRenderer>();
    private float mElaspedTime = 0.0f;

    public ParticleSysComp SubPSComp;

    public float Life = 1.0f;

    // Use this for initialization
    void Start()
    {
        ParticleSystem[] pslist = GetComponentsInChildren<ParticleSystem>();
        foreach (ParticleSystem ps in pslist)
        {
            if (ps != null)
            {
                mPSList.Add(ps);
            }
        }

        TrailRenderer[] trlist = GetComponentsInChildren<TrailRenderer>();
        foreach (TrailRenderer tr in trlist)
        {
            if (tr != null)
            {
                mTRList.Add(tr);
            }
        }
    }
	
	// Update is called once per frame
	void Update () {

        mElaspedTime += Time.deltaTime;

        // A Life of zero or below turns the timer off; with Life 1.0, the object turns off on the
        // first frame after more than 1 s. This path skips the Clear and Stop that DeActive does.
        if (Life > 0 && mElaspedTime > Life)
        {
            gameObject.SetActiveRecursively(false);
        }
	}

    public bool IsActive()
    {
        return gameObject.active;
    }

    public void Active()
    {
        if (!gameObject.active)
        {
            gameObject.SetActiveRecursively(true);

            foreach (ParticleSystem ps in mPSList)
            {
                ps.Play();
            }
            mElaspedTime = 0.0f;

            foreach (TrailRenderer tr in mTRList)
            {
                // Trail times are negated here, and ResetTrails flips them back after 0.01 s; the
                // IsInvoking check keeps a second call from being queued.
                tr.time = -tr.time;
            }

            if (!IsInvoking())
            {
                Invoke("ResetTrails", 0.01f);
            }
        }
        // The sub-effect is activated even when this object was already active.
        if (SubPSComp != null)
        {
            SubPSComp.Active();
        }
    }

    public void DeActive()
    {
        if (gameObject.active)
        {
            foreach (ParticleSystem ps in mPSList)
            {
                ps.Clear();
                ps.Stop();
            }
            gameObject.SetActiveRecursively(false);
        }
        if (SubPSComp != null)
        {
            SubPSComp.DeActive();
        }
    }

    private void ResetTrails()
    {
        foreach (TrailRenderer tr in mTRList)
        {
            if (tr.time < 0)
            {
                tr.time = -tr.time;
            }
        }
    }
}
