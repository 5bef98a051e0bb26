/*
 * Scrolls a clipped NGUI panel horizontally between pages placed pageStep apart, with page i
 * resting at local x = -i * pageStep. Drag moves the panel along the pointer's path on a plane
 * fixed at press. In Page mode the release either springs one page on or springs back to the
 * current page, and onDragFinished fires only when the page index actually changes.
 */
using UnityEngine;

//处理多页面拖拽滚动,
[RequireComponent(typeof(UIPanel))]
public class UIPagePanel : MonoBehaviour {
    
    public int pageStep = 900;  //物体之间距离

    public int threshold = 40;  //超过该值会滚动到下一个位置 拖动失效

    public int maxPageIndex = 1; //总共的页面数量,从0开始

    public float strength = 13f; //滚动速度

    public Vector3 scale = Vector3.one;   //滑动比 
    
    public delegate void OnDragFinished ();

    public OnDragFinished onDragFinished;

    /// <summary>
    /// -10 marks that no touch owns the drag; the first Drag claims it and its own release clears
    /// it.
    /// </summary>
    private int mDragID = -10;
    private Transform mTrans;
    private UIPanel mPanel;
    private Plane mPlane;
    private Vector3 mLastPos;
    private bool mPressed;
    /// <summary>
    /// Sums the raw delta values NGUI passes to Drag since the press, while the panel itself moves
    /// by plane offsets. Only dragDelta.x is compared with threshold.
    /// </summary>
    public UnityEngine.Vector3 dragDelta;
    public UILoopPagePanel.DragType dragType;
    public int currentPageIndex;
    /// <summary>
    /// True when the latest drag event moved right. A release reads only this, so dragging 100 left
    /// and then 1 right counts as a move to the previous page.
    /// </summary>
    public bool dragDirection;

    public UIPanel panel
    {
        get { 
            return mPanel;
        }
    }

    void Awake()
    {
        mTrans = transform;
        mPanel = GetComponent<UIPanel>();
    }

    void Start()
    {
        RestrictToPage(currentPageIndex, true);
    }
   
    public bool enableDrag
    {
        set { enabled=value; }
    }

    public void DisableSpring ()
    {
        SpringPanel sp = GetComponent<SpringPanel>();
        if (sp) sp.enabled = false;
    }
   
    public void MoveRelative(Vector3 relative)
    {
        // The clip centre moves opposite to the transform so the visible window stays put on
        // screen: moving by (-900, 0, 0) adds 900 to clipRange.x.
        mTrans.localPosition += relative;
        Vector4 co = mPanel.clipRange;
        co.x -= relative.x;
        co.y -= relative.y;
        mPanel.clipRange = co;
    }

    public void MoveAbsolute (Vector3 absolute)
    {
        // Subtracting the transformed origin removes the translation, turning a world-space
        // direction into a local one before MoveRelative.
        Vector3 a = mTrans.InverseTransformPoint(absolute);
        Vector3 b = mTrans.InverseTransformPoint(Vector3.zero);
        MoveRelative(a - b);
    }

    public void Press (bool pressed)
    {
        if (enabled && NGUITools.GetActive(gameObject))
        {
            if (!pressed && mDragID == UICamera.currentTouchID) mDragID = -10;

            mPressed = pressed;

            if (pressed)
            {
                dragDelta = Vector3.zero;
                // Remove all momentum on press
                DisableSpring();

                mLastPos = UICamera.lastHit.point;
                mPlane = new Plane(mTrans.rotation * Vector3.back, mLastPos);

            }
            else if (dragType == UILoopPagePanel.DragType.Page)
            {
                // With threshold 40, a release after 41 units of horizontal drag changes page.
                // Dragging toward the previous page at index 0, or the next at maxPageIndex,
                // springs back without calling onDragFinished.
                if (Mathf.Abs(dragDelta.x) > threshold)
                {
                    if (dragDirection)
                    {
                        //前一页
                        if (currentPageIndex == 0)
                        {
                            RestrictToPage(0, false);
                        }
                        else
                        {
                            // The index is changed before RestrictToPage reads it, so the spring
                            // heads to the new page.
                            RestrictToPage(currentPageIndex -= 1, false);

                            if (onDragFinished != null)
                            {
                                onDragFinished();
                            }
                        }
                    }
                    else
                    {
                        if (currentPageIndex == maxPageIndex)
                        {
                            RestrictToPage(maxPageIndex, false);

                        }
                        else
                        {
                            RestrictToPage(currentPageIndex += 1, false);

                            if (onDragFinished != null)
                            {
                                onDragFinished();
                            }
                        }

                    }
                }
                else
                {
                    //弹回当前页面
                    RestrictToPage(currentPageIndex, false);
                }
            }
        }
    }

    public void RestrictToPage(int pageIndex, bool instant)
    {
        Vector3 pos = mTrans.localPosition;
        // Only x is set, keeping y and z: page 2 with pageStep 900 targets x = -1800.
        pos.x = -pageIndex * pageStep;

        if (!instant)
        {
            // A non-instant move is handed to SpringPanel, which eases toward pos at the given
            // strength; Start uses the instant path to place the starting page.
            SpringPanel.Begin(mPanel.gameObject, pos, strength);
        }
        else
        {
            MoveRelative(pos - mTrans.localPosition);
        }
    }


    public void Drag (Vector2 delta)
    {
        if (enabled && NGUITools.GetActive(gameObject))
        {
            if (mDragID == -10) mDragID = UICamera.currentTouchID;
            UICamera.currentTouch.clickNotification = UICamera.ClickNotification.BasedOnDelta;

            // Create a plane and calculate this touch's delta from it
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

                if (dragType == UILoopPagePanel.DragType.Page)
                {
                    // Direction is tracked only in Page mode, and other drag types never snap on
                    // release.
                    dragDirection = offset.x > 0;
                }


                // Adjust the position of the scrollview
                dragDelta += (Vector3)delta;
                MoveAbsolute(offset);
            }
        }
    }
}
