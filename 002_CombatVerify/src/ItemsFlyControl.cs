/*
 * Plays a fly-to-target effect for a group of transforms. OnPlay puts every transform at the
 * pointer position, taken relative to the first transform, and records the target and the timing
 * window. Update then moves each transform along the shared motion curve, delayed by its own time
 * offset. Once the window ends, it hides the object and puts the transforms back at the start
 * point. Timing uses real time since startup.
 */
using UnityEngine;

public class ItemsFlyControl : MonoBehaviour {
    public Transform[] transforms;
    public AnimationCurve motionCurve;
    public float[] timeOffsets;
    public Vector3 fromPosition;
    public Vector3 targetPostion;

    bool isPlaying = false;
    Vector3[] initPositions;

    float startTime;
    float endTime;

    void Update()
    {
        if (isPlaying)
        {
            if (Time.realtimeSinceStartup > endTime)
            {
                isPlaying = false;
                NGUITools.SetActive(gameObject, false);
                for (int i = 0; i < transforms.Length; i++)
                {
                    transforms[i].localPosition = initPositions[i];
                }
                return;
            }
            for (int i = 0; i < transforms.Length; i++)
            {
                float normalTime = Time.realtimeSinceStartup - startTime;
                // Each item's progress is the curve sampled at elapsed time minus its offset, used
                // directly as the blend weight, so curve values outside 0..1 overshoot or fall
                // short of the target.
                normalTime = motionCurve.Evaluate(normalTime - timeOffsets[i]);

                transforms[i].localPosition =
                    initPositions[i] * (1f - normalTime) + targetPostion * normalTime;
            }
        }
    }

    public void OnPlay(Transform target)
    {
        fromPosition = NGUIToolsExt.GetRelativeMousePosition(UICamera.currentCamera, transforms[0]);
        targetPostion = NGUIToolsExt.GetRelativeTargetPosition(UICamera.currentCamera, target, transforms[0]);

        startTime = Time.realtimeSinceStartup;
        // The window lasts the curve's last key time plus the last offset, e.g. 0.5 + 0.3 ends it
        // 0.8 seconds after the start.
        endTime = startTime + motionCurve.keys[motionCurve.keys.Length - 1].time + timeOffsets[timeOffsets.Length - 1];

        // The mismatch is only logged; setup carries on regardless.
        if (transforms.Length != timeOffsets.Length)
            Debug.LogError("error");
        initPositions = new Vector3[transforms.Length];
        for (int i = 0; i < transforms.Length; i++)
        {
            initPositions[i] = new Vector3();
            initPositions[i].x = fromPosition.x;
            initPositions[i].y = fromPosition.y;
            initPositions[i].z = fromPosition.z;
        }

        // The target takes the start depth, so items move only in x and y.
        targetPostion.z = initPositions[0].z;
        isPlaying = true;
    }
}
