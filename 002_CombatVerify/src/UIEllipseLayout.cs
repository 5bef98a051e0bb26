/*
 * Lays out child items on an ellipse in the local x-z plane and lets the user spin them by
 * dragging. Setting rotateAngle runs Calc, which places every child, caches the children whose
 * angle is between 0 and 180 degrees, rebuilds tfShow by relativePositionIndex, and pulls a cached
 * item back in at either end while content remains. Press records a drag plane and Drag turns
 * horizontal movement into rotation. On release, EllipseLayoutTweener springs the layout to the
 * nearest slot in the drag direction, and alpha is then refreshed so that only the item in slot 3
 * is fully opaque.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// EX版
/// </summary>
public class UIEllipseLayout : MonoBehaviour
{
    //椭圆长短轴参数
    public int a;
    public int b;

    public System.Action<GameObject,int> updateContentAction;
    /// <summary>
    /// The start angle is chosen by childNum: counts 2 to 5 give 45, 30, 30 and 15, and counts
    /// above 7 use the last entry.
    /// </summary>
    private int[] angles = new int[] { 0,0,45,30,30,15,0,0};
    /// <summary>
    /// The number of slots around the whole ellipse. Item k sits 2π·k/segmentNum radians past the
    /// layout's phase, and one slot equals 180/segmentNum units of rotateAngle.
    /// </summary>
    public int segmentNum = 10;
    private int mChildNum = 10;
    //可见内容个数  越大越模糊  越小越流畅  必须保证不小于7
    public int childNum
    {
        get{ return mChildNum;}
        set
        {
            // Calc also uses this value as the upper bound for relativePositionIndex. Setting it
            // resets rotateAngle, which lays out the children again.
            mChildNum = value;
            //当前显示内容个数
            if (mChildNum > 7)
            {
                rotateAngle =  angles[7];
            }
            else
            {
                rotateAngle = angles[childNum];
            }
        }
    }

    //控制旋转的参数
    private Plane mPlane;
    private Vector3 mLastPos;
    private Transform mTrans;
    /// <summary>
    /// The total rotation one press may apply: Drag sums each step into dragDeltaSum and stops
    /// applying steps once the magnitude reaches threshold.
    /// </summary>
    public float threshold;
    public float dragDeltaSum;
    /// <summary>
    /// True when the last drag moved right; on release the angle is rounded up when true and down
    /// otherwise.
    /// </summary>
    public bool dragDirection;

    //相对于椭圆上
    public int minPositionIndexOfShow;
    public int maxPositionIndexOfShow;

    /// <summary>
    /// Detached items waiting for reuse; Calc takes them from the end.
    /// </summary>
    public List<Transform> tfCache = new List<Transform>();
    /// <summary>
    /// Active children sorted by relativePositionIndex, rebuilt by each Calc. OnDrag reads its
    /// first and last entries, so it must not be empty when a drag starts.
    /// </summary>
    public List<Transform> tfShow = new List<Transform>();

    private static Comparison<Transform> sf;

    public Vector3 scale = Vector3.one;
    public bool debugMode;

    //为了获取当前弧度。
    public float rotateAngle
    {
        get { return mRotateAngle; }
        set
        {
            // Writing mRotateAngle directly skips Calc; only this setter lays the children out
            // again.
            mRotateAngle = value;
            Calc();
        }
    }

    //因为滚动是一个综合了弧度的过程 所以mRotateAngle 随着弧度变化会溢出。
    public float mRotateAngle;

    public Vector3 GetChildPosition(float theta)
    {
        Vector3 v = new Vector3();
        // x comes from a and z from b while y stays 0, so the ellipse lies flat in local x-z;
        // theta is in radians.
        v.x = (float)(a * Mathf.Cos(theta));
        v.y = 0f;
        v.z = (float)(b * Mathf.Sin(theta));
        return v;
    }

    public void UpdateAlpha()
    {
        for (int i = transform.childCount; i > 0; i--)
        {
            Transform tf = transform.GetChild(i - 1);
            UIEllipseLayoutDragContents dragContents = tf.GetComponent<UIEllipseLayoutDragContents>();
            // Update alpha for custom work.
            if (dragContents.absolutePositionIndex == 3)
            {
                dragContents.alpha = 1f;
            }
            else
            {
                dragContents.alpha = 0.6f;
            }
        }
    }

    void Awake()
    {
        mTrans = transform;
    }

    public void Drag(Vector2 delta)
    {
        if (enabled && NGUITools.GetActive(gameObject))
        {
            // Lets NGUI decide from the distance moved whether this touch still counts as a click.
            UICamera.currentTouch.clickNotification = UICamera.ClickNotification.BasedOnDelta;

            Ray ray = UICamera.currentCamera.ScreenPointToRay(UICamera.currentTouch.pos);
            float dist = 0f;

            // The hit on the plane set up in Press; comparing it with mLastPos gives the movement
            // since the last step.
            if (mPlane.Raycast(ray, out dist))
            {
                Vector3 currentPos = ray.GetPoint(dist);
                Vector3 offset = currentPos - mLastPos;
                mLastPos = currentPos;

                if (offset.x != 0f || offset.y != 0f)
                {
                    offset = mTrans.InverseTransformDirection(offset);
                    offset = mTrans.TransformDirection(offset);
                }
                // Rotate
                float rotateAngle = offset.x / b * 360 * scale.x;
                dragDeltaSum += rotateAngle;

                // Once the summed movement reaches threshold in either direction, later steps are
                // counted but not applied.
                if(Math.Abs(dragDeltaSum) < threshold)
                        this.rotateAngle += rotateAngle;
            }
        }
    }

    public void Press(bool pressed)
    {
        if (enabled && NGUITools.GetActive(gameObject))
        {
            if (pressed)
            {
                // Starting a gesture clears the threshold sum, stops any running spring so it
                // cannot overwrite the drag, and builds a plane through the hit point facing the
                // layout's back axis for Drag.
                dragDeltaSum = 0;

                DisableTweener();

                //获取NGUI鼠标点击最近的点（world position）
                mLastPos = UICamera.lastHit.point;
                //创建一个平面  horizontal area   第一位是平面的法向量，第二位是面的中心点。转换到local space just for draging
                mPlane = new Plane(mTrans.rotation * Vector3.back, mLastPos);
            }
            // Using slot instead of free drag.
            //spring to center when stop drag. 
            else
            {
                // One slot in rotateAngle units. With segmentNum 10 it is 18, so releasing at 25
                // snaps to 36 after a rightward drag and to 18 after a leftward one.
                float angle = 180f / segmentNum;

                //根据正负判断SPRING方向
                if (dragDirection)
                {
                    RestrictToAngle(angle * Mathf.Ceil(rotateAngle / angle));
                }
                else
                {
                    RestrictToAngle(angle * Mathf.Floor(rotateAngle / angle));
                }
            }
        }
    }

    //禁止弹簧动画
    private void DisableTweener()
    {
        // Stops a running spring so a new press takes control at once.
        EllipseLayoutTweener spring = GetComponent<EllipseLayoutTweener>();
        if (spring != null) spring.enabled = false;
    }

    private void RestrictToAngle(float angle)
    {
        // Springs over 0.3 s, and refreshes alpha after the same delay so it matches the slot the
        // item settles in.
        EllipseLayoutTweener.Begin(this.gameObject, 0.3f, angle);
        StartCoroutine(DelayUpdateAlpha(0.3f));
    }

    private IEnumerator DelayUpdateAlpha(float delay)
    {
        yield return new WaitForSeconds(delay);
        UpdateAlpha();
    }

    void OnPress(bool pressed)
    {
        if (enabled && NGUITools.GetActive(gameObject))
        {
            Press(pressed);
        }
    }

    void OnDrag(Vector2 delta)
    {
        if (enabled && NGUITools.GetActive(gameObject))
        {
            // The content stops at slot 3 at each end: a rightward drag is refused once the first
            // shown item is there, and a leftward one once the last item is.
            dragDirection = delta.x > 0f;
            if(dragDirection)
            {
                if (tfShow[0].GetComponent<UIEllipseLayoutDragContents>().absolutePositionIndex == 3)
                {
                    return;
                }
            }
            else
            {
                if (tfShow[tfShow.Count - 1].GetComponent<UIEllipseLayoutDragContents>().absolutePositionIndex == 3)
                {
                    return;
                }
            }

            Drag(delta);
        }
    }

    void Calc()
    {
        #region Layout

        int childCount = transform.childCount;

        // Positions every child before any child moves to the cache, so UpdatePositionIndex below
        // reads fresh angles.
        for (int i = childCount; i > 0; i--)
        {
            Transform tf = transform.GetChild(i - 1);

            UIEllipseLayoutDragContents contents = tf.GetComponent<UIEllipseLayoutDragContents>();

            contents.UpdatePosition(rotateAngle);
        }
        #endregion
        #region Update

        foreach (Transform t in transform)
        {
            UIEllipseLayoutDragContents contents = t.GetComponent<UIEllipseLayoutDragContents>();
            // Children now between 0 and 180 degrees are deactivated, unparented and cached.
            contents.UpdatePositionIndex();
        }

        // The visible list is rebuilt from the active children, lowest relativePositionIndex
        // first.
        tfShow.Clear();
        foreach (Transform t in transform)
        {
            if (NGUITools.GetActive(t.gameObject))
            {
                tfShow.Add(t);
            }
        }

        tfShow.Sort(delegate (Transform left, Transform right)
        {
            int leftIndex = left.GetComponent<UIEllipseLayoutDragContents>().relativePositionIndex;
            int rightIndex = right.GetComponent<UIEllipseLayoutDragContents>().relativePositionIndex;

            return leftIndex - rightIndex;
        });

        if (tfShow.Count > 0)
        {
            // When more content lies before the first item and that item reaches slot 1, the last
            // cached transform is reparented with the index one lower, then placed, filled by
            // updateContentAction and shown. This needs a spare transform in tfCache.
            UIEllipseLayoutDragContents contents = tfShow[0].GetComponent<UIEllipseLayoutDragContents>();
            //为了一次更新多个
            //左边加载新内容
            if (contents.relativePositionIndex > 0)
            {
                switch (contents.absolutePositionIndex)
                {    
                    case 0:
                        break;
                    case 1:
                        Transform cacheTransform = tfCache[tfCache.Count - 1];
                        tfCache.RemoveAt(tfCache.Count - 1);
                        UIEllipseLayoutDragContents cacheContents = cacheTransform.GetComponent<UIEllipseLayoutDragContents>();

                        cacheTransform.parent = transform;
                        cacheContents.relativePositionIndex = contents.relativePositionIndex - 1;
                        cacheContents.UpdatePosition(rotateAngle);

                        //可以出栈cache
                        if(updateContentAction != null)
                        {
                            updateContentAction(cacheContents.gameObject,cacheContents.relativePositionIndex);
                        }

                        NGUITools.SetActive(cacheTransform.gameObject, true);
                        break;
                    case 2:
                        break;
                    case 3:
                        break;
                    default:
                        break;
                }
            }
            // Mirror of the left side: when the last item reaches slot 5 and is not at index
            // mChildNum - 1, a cached transform takes the index one higher.
            contents = tfShow[tfShow.Count - 1].GetComponent<UIEllipseLayoutDragContents>();
            //右边加载新内容
            if (contents.relativePositionIndex < mChildNum - 1)
            {
                switch (contents.absolutePositionIndex)
                {
                    case 6:
                        break;
                    case 5:

                        Transform cacheTransform = tfCache[tfCache.Count - 1];
                        tfCache.RemoveAt(tfCache.Count - 1);
                        UIEllipseLayoutDragContents cacheContents = cacheTransform.GetComponent<UIEllipseLayoutDragContents>();

                        cacheTransform.parent = transform;
                        cacheContents.relativePositionIndex = contents.relativePositionIndex + 1;
                        if (updateContentAction != null)
                        {
                            updateContentAction(cacheContents.gameObject, cacheContents.relativePositionIndex);
                        }
                        cacheContents.UpdatePosition(rotateAngle);
                        NGUITools.SetActive(cacheTransform.gameObject, true);
                        break;
                    case 4:
                        break;
                    case 3:
                        break;
                    default:
                        break;
                }
            }
        }
        #endregion
    }

    public void Init()
    {
        // Lays out and fades at once, without the spring delay used on release.
        Calc();
        UpdateAlpha();
    }

    //debug
    void OnGUI()
    {
        if (debugMode)
        {
            // A debug button in the lower-right corner runs Init again.
            if (GUI.Button(new Rect(Screen.width - 50, Screen.height - 50, 50, 50), "Test"))
            {
                Init();
            }
        }
    }
}
