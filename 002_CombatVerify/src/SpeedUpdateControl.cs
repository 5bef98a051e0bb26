/*
 * Eases Time.timeScale each frame according to a static mode. It speeds up by 0.025 per frame to
 * at most 3, slows by 0.01 per frame to no less than 1, or resets straight to 1.
 */
using UnityEngine;

class SpeedUpdateControl : MonoBehaviour
{
    private const int UpperLimit = 3;
    private const int LowerLimit = 1;

    public enum Mode
    {
        Normal = 0,
        SpeedUp = 1,
        SpeedDown = 2,
    }

    /// <summary>
    /// Other code sets the mode; only this class reads it.
    /// </summary>
    public static Mode SpeedMode { private get; set; }

    void Update()
    {
	    switch (SpeedMode)
	    {
            case Mode.SpeedUp:
            {
                // The steps are per frame, so the ramp depends on frame rate: rising from 1 to 3
                // takes 80 frames, while falling from 3 back to 1 takes 200.
                Time.timeScale += 0.025f;
                if (Time.timeScale > UpperLimit)
                {
                    Time.timeScale = UpperLimit;
                }
                break;
	        }
            case Mode.SpeedDown:
	        {
                Time.timeScale -= 0.01f;
                if (Time.timeScale < LowerLimit)
	            {
                    Time.timeScale = LowerLimit;
	            }
                break;
	        }
            case Mode.Normal:
                Time.timeScale = 1;
                break;

	    }
    }
}
