/*
 * Moves a camera from touch input: a one-finger drag turns it around the world origin on the
 * vertical axis, and a two-finger pinch moves it along its forward direction. Update only turns
 * touches into a per-frame delta, and LateUpdate applies that delta. LateUpdate keeps running
 * totals inside MaxBounds and saves them to PlayerPrefs, so Start can restore the view later. A
 * shake started by Shake takes over LateUpdate until it runs out. SwitchViewTransform swaps to and
 * from a fixed elite-battle view.
 */
using UnityEngine;
using System;
using Prime31.GoKitLite;

public class GestureCamera : MonoBehaviour
{
    public const float DefaultZpos = 64;

    public float MoveSpeed = 0.05f;
    public float ZoomSpeed = 15;
    public float RotSpeed = 0.75f;
    /// <summary>
    /// Only y and z are read. The accumulated rotation must stay strictly between this y and 0, and
    /// the forward travel strictly between 0 and this z.
    /// </summary>
    public Vector3 MaxBounds = new Vector3(24, -45, 90);

    private Vector3 mOriginPos = Vector3.zero;
    private Quaternion mOriginRot = Quaternion.identity;

    private Vector3 mTranTotal = Vector3.zero;
    private Vector3 mTranDelta = Vector3.zero;
    private Vector2 mCurBoundXY = Vector2.zero;
    private float mLastDistance;
    private int mLastPinchFrame = -1;

    private bool mIsEliteBatView;

    private float mShakeTime = -1;
    /// <summary>
    /// Both tables are indexed by shake strength. Index 0 is never used, because Shake ignores
    /// values of 0 or less.
    /// </summary>
    private static readonly float[] ShakeStrength = new float[] { 0.0f, 0.07f, 0.14f, 0.2f };
    private static readonly float[] ShakeTimeLength = new float[] { 0.0f, 0.2f, 0.35f, 0.45f };
    private int mShakeStr;
    private Vector3 mPosBeforeShake = Vector3.zero;

    public static bool FallThroughUI = false;

    /// <summary>
    /// Start makes this object NGUI's fall-through target, so it receives presses that hit no UI.
    /// The flag is therefore true only while such a press is held.
    /// </summary>
    void OnPress(bool isPressed)
    {
        if (isPressed)
            FallThroughUI = true;
        else
            FallThroughUI = false;
    }

    public bool CanMove
    {
        set;
        get;
    }

    public Camera GetCamera()
    {
        return this.camera;
    }

    public void SwitchViewTransform(bool isEliteBattle, Transform newTrans)
    {
        // Nothing happens unless the mode changes, so repeated calls with the same flag don't
        // overwrite the saved transform.
        if (mIsEliteBatView != isEliteBattle)
        {
            if (isEliteBattle)
            {
                // save current camera transform.
                mOriginPos = this.transform.position;
                mOriginRot = this.transform.rotation;

                this.transform.position = newTrans.position;
                this.transform.rotation = newTrans.rotation;
                this.camera.fov = 16.5f;
            }
            else
            {
                // reset original transform.
                this.transform.position = mOriginPos;
                this.transform.rotation = mOriginRot;
                this.camera.fov = 10.5f;
            }

            mIsEliteBatView = isEliteBattle;
        }
    }

    private float CamRotY
    {
        set
        {
            PlayerPrefs.SetFloat("CamRotY", value);
        }
        get
        {
            return PlayerPrefs.GetFloat("CamRotY");
        }
    }

    private float CamTransZ
    {
        set
        {
            PlayerPrefs.SetFloat("CamTransZ", value);
        }
        get
        {
            return PlayerPrefs.GetFloat("CamTransZ");
        }
    }

    public void Shake(int str)
    {
        if (str > 0)
        {
            mShakeStr = str;
            // The resting position is captured only when no shake is running. A shake that starts
            // during another shake still settles back to the original spot.
            if (mShakeTime < 0)
            {
                mPosBeforeShake = this.transform.position;
            }
            mShakeTime = ShakeTimeLength[str];
        }
    }

    // Use this for initialization
    void Start()
    {
        UICamera.fallThrough = this.gameObject;

        if (PlayerPrefs.HasKey("CamRotY") && PlayerPrefs.HasKey("CamTransZ"))
        {
            mTranDelta.Set(CamRotY, 0, CamTransZ);
        }
        else
        {
            mTranDelta = new Vector3(0, 0, DefaultZpos);
            CamRotY = 0;
            CamTransZ = DefaultZpos;
            PlayerPrefs.Save();
        }

        CanMove = true;
        // LateUpdate is called once with movement enabled to replay the saved values as a single
        // step from zero. With the defaults, the camera moves 64 units forward and does not
        // rotate, since x is 0. The delta is then cleared and movement stays locked until CanMove
        // is set.
        LateUpdate();
        mTranDelta = Vector3.zero;
        CanMove = false;
    }

    // Update is called once per frame
    void Update()
    {
        if (!CanMove)
            return;

        // Cleared every frame so a delta is applied only on the frame its touch moved.
        mTranDelta.Set(0, 0, 0);

        if (FallThroughUI)
        {
            if (Input.touchCount == 1)
            {
                if (Input.GetTouch(0).phase == TouchPhase.Moved)
                {
                    mTranDelta.Set(RotSpeed * Input.GetTouch(0).deltaPosition.x,
                                   RotSpeed * Input.GetTouch(0).deltaPosition.y, 0);
                }
            }
            else if (Input.touchCount == 2)
            {
                Touch screen1Touch = Input.GetTouch(0);
                Touch screen2Touch = Input.GetTouch(1);

                // The spread is the sum of the x and y gaps between the two touches. For example,
                // going from 200 to 210 gives z = 2 × 0.05 × 10 = 1 unit forward.
                float distance = Mathf.Abs(screen1Touch.position.x - screen2Touch.position.x) +
                                    Mathf.Abs(screen1Touch.position.y - screen2Touch.position.y);

                if (mLastPinchFrame == Time.frameCount - 1 &&
                    (screen1Touch.phase == TouchPhase.Moved || screen2Touch.phase == TouchPhase.Moved))
                {
                    // A wider pinch gives a positive z, moving the camera forward. The first
                    // two-finger frame only records the distance.
                    mTranDelta.Set(0, 0, 2 * MoveSpeed * (distance - mLastDistance));
                }

                mLastDistance = distance;
                mLastPinchFrame = Time.frameCount;
            }
        }
    }

    void LateUpdate()
    {
        if (mShakeTime > 0)
        {
            mShakeTime -= Time.deltaTime;
            // Each shake frame starts from the resting position and adds a fresh random local
            // offset of up to ShakeStrength on each axis. On the frame the timer runs out, no
            // offset is added, so the camera ends at rest. The early return skips drag and pinch
            // handling while shaking.
            this.transform.position = mPosBeforeShake;
            if (mShakeTime > 0)
            {
                this.transform.Translate(UnityEngine.Random.Range(0.0f, ShakeStrength[mShakeStr]),
                                     UnityEngine.Random.Range(0.0f, ShakeStrength[mShakeStr]),
                                     UnityEngine.Random.Range(0.0f, ShakeStrength[mShakeStr]), Space.Self);
            }
            return;
        }

        if (!CanMove)
            return;

        if (mTranDelta.x != 0)
        {
            mTranTotal.y += mTranDelta.x;
            // Both ends of the range are open. With MaxBounds.y = -45, a total of -40 plus a step
            // of -10 gives -50, so the step is undone and no rotation happens.
            if (mTranTotal.y < 0 && mTranTotal.y > MaxBounds.y)
            {
                this.transform.RotateAround(Vector3.zero, Vector3.up, mTranDelta.x);
            }
            else
            {
                mTranTotal.y -= mTranDelta.x;
            }
            CamRotY = mTranTotal.y;
        }

        if (mTranDelta.z != 0)
        {
            mTranTotal.z += mTranDelta.z;
            if (mTranTotal.z > 0 && mTranTotal.z < MaxBounds.z)
            {
                this.transform.position += this.transform.forward * mTranDelta.z;
            }
            else
            {
                mTranTotal.z -= mTranDelta.z;
            }
            CamTransZ = mTranTotal.z;
        }

        // Prefs are written to disk and HPGauge is flagged only on frames with a nonzero delta.
        if (mTranDelta != Vector3.zero)
        {
            PlayerPrefs.Save();
            HPGauge.needUpdate = true;
        }
    }
}
