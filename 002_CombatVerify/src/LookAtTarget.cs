using UnityEngine;


/// <summary>
/// Smoothly rotates this object so that its forward axis points away from the target,
/// using slerp for a smooth transition.
/// </summary>

public class LookAtTarget : MonoBehaviour
{
    public int level = 0;
    public Transform target;
    public float speed = 8f;

    Transform mTrans;

    void Start() { mTrans = transform; }

    void LateUpdate()
    {
        if (target != null)
        {
            // Negated so the forward axis points away from the target.
            Vector3 dir =-( target.position - mTrans.position);
            float mag = dir.magnitude;

            // LookRotation needs a non-zero direction; skipped when the positions nearly coincide.
            if (mag > 0.001f)
            {
                // Create the wanted rotation
                Quaternion targetRotation = Quaternion.LookRotation(dir);
                // Frame-rate dependent easing; the factor is clamped so a long frame snaps fully
                // instead of overshooting.
                mTrans.rotation = Quaternion.Slerp(mTrans.rotation, targetRotation, Mathf.Clamp01(speed * Time.deltaTime));
            }
        }
    }
}
