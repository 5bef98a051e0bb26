/*
 * Three registered UILoopPageContent slots sit at positions along the drag axis: -pageSize, 0 and
 * +pageSize horizontally, mirrored on y for any other dragType. Press records a drag plane; Drag
 * projects the touch onto it, moves every content whose page lies in [minPageIndex, maxPageIndex]
 * by the axis-filtered offset and accumulates dragDelta. On release, a drag past threshold calls
 * Move on every content to advance one page, unless it would go past an end, and then
 * pressUpCallback runs; shorter drags spring back. The scrollbar reflects the middle slot's page
 * within the range.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Pages through three recycled page contents by dragging, horizontally or vertically.
/// </summary>

[ExecuteInEditMode]
public class UILoopPagePanel : MonoBehaviour
{
    /// <summary>
    /// direction receives dragDirection at release.
    /// </summary>
    public delegate void PressUpCallback(GameObject go,bool direction);
    public enum DragType
    {
        Horizontal,
        Vertical,
        Page
    }
    Plane mPlane;
    Vector3 mLastPos;
    Transform mTrans;
    public bool dragDirection = false;//false for left or up, true for right or down
    public bool movable=false;
    public Vector3 dragDelta=Vector3.zero;
    /// <summary>
    /// Axis mask, overwritten in Awake to x for Horizontal and y for every other dragType, before
    /// Start uses it for positions.
    /// </summary>
    public Vector3 scale = new Vector3(1f,0f,0f);
    public DragType dragType=DragType.Horizontal;
    public PressUpCallback pressUpCallback;
    /// <summary>
    /// Distance between neighbouring slots along the drag axis.
    /// </summary>
    public int pageSize=1000;
    public int minPageIndex=0;
    private int mMaxPageIndex=1;
    /// <summary>
    /// Negative values are stored as 0, and each set refreshes the scrollbar.
    /// </summary>
    public int maxPageIndex{
        get{ return mMaxPageIndex; }
        set{
            mMaxPageIndex = value;
            if(value<0){
                mMaxPageIndex=0;
            }
            UpdateScrollbars ();
        }
    }
    /// <summary>
    /// Set by the dragged content just before each Drag call.
    /// </summary>
    public int currentDragPageIndex=1;
    public Vector3[] positions=new Vector3[3];
    /// <summary>
    /// Compared with the summed screen delta on the drag axis.
    /// </summary>
    public int threshold = 40;
    List<UILoopPageContent> mLoopPageContents=new List<UILoopPageContent>();
    void Start() {
        if (dragType == DragType.Horizontal) {
            positions [0] = scale* -1 * pageSize;
            positions [1] = Vector3.zero;
            positions [2] = scale* pageSize;
        } else {
            positions [0] = scale* pageSize;
            positions [1] = Vector3.zero;
            positions [2] = scale* -1 * pageSize;
        }
    }
    void Awake() {
        mTrans = transform;
        if (dragType == DragType.Horizontal) {
            scale = new Vector3(1f,0f,0f);
        } else {
            scale = new Vector3(0f,1f,0f);
        }
    }
    /// <summary>
    /// The world offset is taken into local space, masked to the drag axis and returned to world
    /// space, e.g. a horizontal panel keeps only the local x part of the movement.
    /// </summary>
    public void Drag (Vector2 delta)
    {
        if (enabled && gameObject.active)
        {
            UICamera.currentTouch.clickNotification = UICamera.ClickNotification.BasedOnDelta;
            Ray ray = UICamera.currentCamera.ScreenPointToRay(UICamera.currentTouch.pos);
            float dist = 0f;

            if (mPlane.Raycast(ray, out dist))
            {
                Vector3 currentPos = ray.GetPoint(dist);
                Vector3 offset = currentPos - mLastPos;
                mLastPos = currentPos;

                if (offset.x != 0f || offset.y != 0f)
                {
                    offset = mTrans.InverseTransformDirection(offset);
                    offset.Scale(scale);
                    offset = mTrans.TransformDirection(offset);
                }
                if (dragType == DragType.Horizontal) {
                    dragDirection = offset.x > 0f;
                } else {
                    dragDirection = offset.y > 0f;
                }
                // dragDelta sums the raw screen delta on the axis and serves only the threshold
                // test; the world offset is what moves the pages.
                dragDelta += Vector3.Scale(delta, scale);
                if (movable) {
                    foreach (var item in mLoopPageContents) {
                        // Inclusive range test; contents showing pages outside [min, max] are not
                        // moved.
                        if (item.pageIndex > minPageIndex-1 && item.pageIndex < maxPageIndex+1) {
                            item.transform.position +=(offset);
                        }
                    }
                }
            }
        }
    }
    void  DisableSpring(Transform transform)
    {
        SpringPosition sp = transform.GetComponent<SpringPosition>();
        if (sp!=null)
        {
            sp.enabled=false;
        }
    }
    /// <summary>
    /// Press stops any springs so dragging starts from the current positions. On release
    /// horizontally, a drag to the right while on minPageIndex would reveal a lower page, so
    /// everything springs back; the same applies to dragging left on maxPageIndex. Vertically the
    /// directions are swapped to match the mirrored slots.
    /// </summary>
    public void Press(bool pressed)
    {
        if (enabled && NGUITools.GetActive(gameObject))
        {
            if (pressed)
            {
                dragDelta=Vector3.zero;
                if (movable) {
                    foreach (var item in mLoopPageContents) {
                        DisableSpring (item.transform);
                    }
                }
                mLastPos = UICamera.lastHit.point;
                mPlane = new Plane(mTrans.rotation * Vector3.back, mLastPos);
            }
            else
            {
                // pressUpCallback fires on every drag past threshold, including when movable is
                // false or the pages sprang back at an end.
                if (dragDelta.magnitude > threshold) {
                    if (movable) {
                        if (dragType == DragType.Horizontal) {
                            if (currentDragPageIndex == minPageIndex
                                && dragDirection == true) {
                                foreach (var item in mLoopPageContents) {
                                    item.SpringToPosition ();
                                }
                            } else if (currentDragPageIndex == maxPageIndex
                                     && dragDirection == false) {
                                foreach (var item in mLoopPageContents) {
                                    item.SpringToPosition ();
                                }
                            } else {
                                foreach (var item in mLoopPageContents) {
                                    item.Move (dragDirection);
                                }
                            }
                        } else {
                            if (currentDragPageIndex == minPageIndex
                                && dragDirection == false) {
                                foreach (var item in mLoopPageContents) {
                                    item.SpringToPosition ();
                                }
                            } else if (currentDragPageIndex == maxPageIndex
                                     && dragDirection == true) {
                                foreach (var item in mLoopPageContents) {
                                    item.SpringToPosition ();
                                }
                            } else {
                                foreach (var item in mLoopPageContents) {
                                    item.Move (dragDirection);
                                }
                            }
                        }
                    }
                    if (pressUpCallback != null) {
                        pressUpCallback (gameObject, dragDirection);
                    }
                } else if (movable) {
                    foreach (var item in mLoopPageContents) {
                        item.SpringToPosition ();
                    }
                }
            }
        }
        // Runs on every Press call, even when the panel is disabled or inactive.
        UpdateScrollbars ();
    }
    void UpdateIndex(UILoopPageContent content, bool dragDirection) {
        if (dragType == DragType.Horizontal) {
            if (dragDirection) {
                switch (content.index) {
                case 0:
                    content.index = 1;
                    break;
                case 1:
                    content.index = 2;
                    break;
                case 2:
                    content.index = 0;
                    content.pageIndex -= 3;

                    break;
                }

            } else {
                switch (content.index) {
                case 0:
                    content.index = 2;
                    content.pageIndex += 3;
                    break;
                case 1:
                    content.index = 0;
                    break;
                case 2:
                    content.index = 1;
                    break;
                }
            }
        } else {
            if (dragDirection) {
                switch (content.index) {
                case 0:
                    content.index = 1;
                    content.pageIndex += 3;
                    break;
                case 1:
                    content.index = 2;
                    break;
                case 2:
                    content.index = 0;
                    break;
                }

            } else {
                switch (content.index) {
                case 0:
                    content.index = 2;
                    break;
                case 1:
                    content.index = 0;
                    break;
                case 2:
                    content.index = 1;
                    content.pageIndex -= 3;
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Duplicates are ignored, so each content appears once however often it registers.
    /// </summary>
    public void RegisterContent (UILoopPageContent content) {
        if (!mLoopPageContents.Contains(content)) {
            mLoopPageContents.Add(content);
        }
    }
    /// <summary>
    /// Assumes each slot 0..2 has a registered content; otherwise GetPageTransform returns null and
    /// this throws.
    /// </summary>
    public void InitPosition() {
        GetPageTransform(0).localPosition = positions[0];
        GetPageTransform(1).localPosition = positions[1];
        GetPageTransform(2).localPosition = positions[2];
    }

    /// <summary>
    /// startPageIndex 4 gives slots 0, 1 and 2 pages 4, 5 and 6, making currentPageIndex 5.
    /// </summary>
    public void InitPages(int startPageIndex) {
        GetPageTransform (0).GetComponent<UILoopPageContent> ().pageIndex=startPageIndex;
        GetPageTransform (1).GetComponent<UILoopPageContent> ().pageIndex=startPageIndex+1;
        GetPageTransform (2).GetComponent<UILoopPageContent> ().pageIndex=startPageIndex+2;
    }
    /// <summary>
    /// The page in the middle slot, which sits at the zero position.
    /// </summary>
    public int currentPageIndex{
        get{
            return GetPageTransform (1).GetComponent<UILoopPageContent> ().pageIndex;
        }
    }
    /// <summary>
    /// Returns the first registered content with that slot index, or null if there is none or index
    /// is outside 0..2.
    /// </summary>
    public Transform GetPageTransform(int index) {
        Transform tf=null;
        switch (index) {
        case 0:
            foreach (UILoopPageContent item in mLoopPageContents) {
                if (item.index == 0) {
                    tf=item.transform;
                    break;
                }
            }
            break;
        case 1:
            foreach (UILoopPageContent item in mLoopPageContents) {
                if (item.index == 1) {
                    tf = item.transform;
                    break;
                }
            }
            break;
        case 2:
            foreach (UILoopPageContent item in mLoopPageContents) {
                if (item.index == 2) {
                    tf = item.transform;
                    break;
                }
            }
            break;
        }
        return tf;
    }
    public UIScrollBar verticalScrollBar;
    /// <summary>
    /// Ignores what the user set on the bar and re-derives its size and value from the page
    /// indices.
    /// </summary>
    void OnVerticalBar (UIScrollBar sb){
        float top = (verticalScrollBar != null) ? verticalScrollBar.scrollValue : 0f;
        UpdateScrollbars ();
    }
    /// <summary>
    /// barSize is 1/(maxPageIndex+1), e.g. 0.2 for max 4. The bar's children named Foreground and
    /// Background are hidden when min equals max. The value is 0 on minPageIndex, 1 on
    /// maxPageIndex, otherwise index/max, e.g. page 2 of max 4 gives 0.5. When max is 1 or less and
    /// neither end matches, the value is left unchanged.
    /// </summary>
    public void UpdateScrollbars(){
        if (verticalScrollBar != null)
        {
            verticalScrollBar.barSize = 1 / (float)(mMaxPageIndex + 1);
            if (maxPageIndex == minPageIndex) {
                verticalScrollBar.transform.FindChild("Foreground").GetComponent<UIWidget>().alpha=0;
                verticalScrollBar.transform.FindChild("Background").GetComponent<UIWidget>().alpha=0;
            } else {
                verticalScrollBar.transform.FindChild("Foreground").GetComponent<UIWidget>().alpha=1;
                verticalScrollBar.transform.FindChild("Background").GetComponent<UIWidget>().alpha=1;
                int index = GetPageTransform (1).GetComponent<UILoopPageContent> ().pageIndex;
                if (index == minPageIndex) {
                    verticalScrollBar.scrollValue = 0f;
                } else if (index == maxPageIndex) {
                    verticalScrollBar.scrollValue = 1f;
                } else if (maxPageIndex>1) {
                    verticalScrollBar.scrollValue = (float)index / (float)maxPageIndex;
                }
            }
        }
    }
}
