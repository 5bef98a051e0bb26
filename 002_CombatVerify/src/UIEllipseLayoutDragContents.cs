using UnityEngine;
using System;

/// <summary>
/// Holds one item's place on its parent UIEllipseLayout. UpdatePosition turns relativePositionIndex
/// and the layout's rotateAngle into a local position and an angle in degrees.
/// absolutePositionIndex sorts that angle into seven 30-degree slots, and UpdatePositionIndex
/// caches the item once it enters the 0-180 degree half. The alpha and scale setters restart their
/// tweens from the current value.
/// </summary>
public class UIEllipseLayoutDragContents : MonoBehaviour
{
    public int relativePositionIndex;
    public int mAbsolutePositionIndex;

    public float mAngle;
    public UIEllipseLayout ellipseLayout;
    public PanelAlphaControl panelAlphaControl;
    public ScaleControl scaleControl;

    //将2D坐标转换为椭圆相对角度后做
    public int absolutePositionIndex
    {
        get
        {
            //内部范围
            int index = 0;
            // The ranges share their edges and the first match wins, so 195 is slot 0. Angles
            // between 15 and 165 return -1, and the result is also stored in
            // mAbsolutePositionIndex.
            if (165f <= mAngle && mAngle <= 195f)
            {
                index = 0;
            }
            else if (195f <= mAngle && mAngle <= 225f)
            {
                index = 1;
            }
            else if (225f <= mAngle && mAngle <= 255f)
            {
                index = 2;
            }
            else if (255f <= mAngle && mAngle <= 285f)
            {
                index = 3;
            }
            else if (285f <= mAngle && mAngle <= 315f)
            {
                index = 4;
            }
            else if (315f <= mAngle && mAngle <= 345f)
            {
                index = 5;
            }
            else if (345f <= mAngle || mAngle <= 15f)
            {
                index = 6;
            }
            else
            {
                index = -1;
            }
            mAbsolutePositionIndex = index;
            return index;
        }
    }

    public float alpha
    {
        set
        {
            panelAlphaControl.Stop();
            panelAlphaControl.from = panelAlphaControl.alpha;
            panelAlphaControl.to = value;
            panelAlphaControl.Play(true);
        }
    }

    public Vector3 scale
    {
        set
        {

            scaleControl.Stop();
            scaleControl.from = transform.localScale;
            scaleControl.to = value;
            scaleControl.Play(true);
        }
    }

    public float angle
    {
        get { return mAngle; }
        // Brings the angle into 0 to 360; exactly 360 stays 360 and falls in slot 6.
        set
        {
            //Fix angle
            while (value > 360)
            {
                value -= 360;
            }

            while (value < 0)
            {
                value += 360;
            }

            mAngle = value;
        }
    }

    /// <summary>
    /// rotateAngle is scaled by 2π/180, so each unit turns the ellipse two degrees, and the +90
    /// puts index 0 at 180 degrees when rotateAngle is 0. With segmentNum 10, index 1 adds 36
    /// degrees, giving 216, which is slot 1.
    /// </summary>
    public void UpdatePosition(float parentRotateAngle)
    {
        //上位动画
        //果然只有在父物体动画上面得不到平滑效果，这样写这个动画，是单独的动画
        float parentPhi = (float)(Mathf.PI * 2 * (parentRotateAngle + 90) / 180);
        //相对的椭圆圆周扇区每曲面角度
        float radian = (float)(Mathf.PI * 2 * relativePositionIndex / ellipseLayout.segmentNum) + parentPhi;
        // The stored angle is kept in degrees, so absolutePositionIndex and UpdatePositionIndex
        // can compare it.
        transform.localPosition = ellipseLayout.GetChildPosition(radian);
        angle = radian / Mathf.PI * 180;
    }

    public void UpdatePositionIndex()
    {
        //用自身角度代替父物体计算椭圆療法
        if (mAngle > 0 && mAngle < 180)
        {
            // Only angles strictly inside 0-180 are cached, and the Contains check keeps a
            // transform from entering tfCache twice.
            NGUITools.SetActive(gameObject, false);
            transform.parent = null;
            if (ellipseLayout.tfCache.Contains(transform) == false)
            {
                ellipseLayout.tfCache.Add(transform);
            }
        }
    }

    void OnEnable()
    {
        // Finds the layout among the parents when none is assigned.
        if (ellipseLayout == null)
        {
            ellipseLayout = NGUITools.FindInParents<UIEllipseLayout>(this.gameObject);
        }
    }
}
