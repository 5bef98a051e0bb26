/*
 * One of three page slots managed by UILoopPagePanel: index is the slot (0, 1 or 2, matching the
 * panel's positions) and pageIndex is the logical page it shows. It registers with the panel in
 * Awake and forwards press and drag to it, and the panel calls Move or SpringToPosition on
 * release. A slot that wraps from one end to the other jumps there instantly and shifts its
 * pageIndex by 3, so the three slots keep covering three consecutive pages.
 */
using UnityEngine;

public class UILoopPageContent : MonoBehaviour {

    public int index;
    public int pageIndex;
    public UILoopPagePanel loopPagePanel;
    Transform mTran;
    /// <summary>
    /// The panel must be assigned or found among the parents, otherwise RegisterContent throws.
    /// </summary>
    void Awake() {
        mTran=transform;
        if (loopPagePanel == null) {
            loopPagePanel = NGUITools.FindInParents<UILoopPagePanel>(gameObject);
        }
        loopPagePanel.RegisterContent(this);
    }

    // Use this for initialization
    void Start () {
        switch (index) {
        case 0:
            mTran.localPosition = loopPagePanel.positions[0];
            break;
        case 1:
            mTran.localPosition = loopPagePanel.positions[1];
            break;
        case 2:
            mTran.localPosition = loopPagePanel.positions[2];
            break;
        default:
            Debug.LogError("error");
            break;
        }
    }

    void OnPress(bool pressed){
        if (enabled && NGUITools.GetActive(gameObject)&&loopPagePanel!=null){
            loopPagePanel.Press (pressed);
        }
    }

    /// <summary>
    /// Records which logical page is being dragged, so the panel can refuse to move past
    /// minPageIndex or maxPageIndex.
    /// </summary>
    void OnDrag(Vector2 delta){
        if (enabled && NGUITools.GetActive(gameObject)&&loopPagePanel!=null){
            loopPagePanel.currentDragPageIndex = pageIndex;
            loopPagePanel.Drag (delta);
        }
    }

    /// <summary>
    /// Springs the slot back to its own current position, used when a drag is too short or would
    /// leave the page range.
    /// </summary>
    public void SpringToPosition(){
        switch (index) {
        case 0:
            RestrictWithinPage (0, false);
            break;
        case 1:
            RestrictWithinPage(1, false);
            break;
        case 2:
            RestrictWithinPage (2, false);
            break;
        }
    }
    /// <summary>
    /// Horizontally, direction true (dragging right) shifts slots 0 to 1 and 1 to 2, and wraps 2 to
    /// 0 with pageIndex-3: slots showing 4,5,6 then show 3,4,5. Otherwise the mapping is reversed
    /// because the panel mirrors positions: direction true wraps slot 0 to 2 with pageIndex+3.
    /// </summary>
    public void Move(bool direction){
        if (loopPagePanel.dragType == UILoopPagePanel.DragType.Horizontal) {
            if (direction) {
                switch (index) {
                case 0:
                    RestrictWithinPage (1, false);
                    index = 1;
                    break;
                case 1:
                    RestrictWithinPage (2, false);
                    index = 2;
                    break;
                case 2:
                    RestrictWithinPage (0, true);
                    index = 0;
                    pageIndex -= 3;
                    break;
                }
            } else {
                switch (index) {
                case 0:
                    RestrictWithinPage (2, true);
                    index = 2;
                    pageIndex += 3;
                    break;
                case 1:
                    RestrictWithinPage (0, false);
                    index = 0;
                    break;
                case 2:
                    RestrictWithinPage (1, false);
                    index = 1;
                    break;
                }
            }
        }else{
            if (direction) {
                switch (index) {
                case 0:
                    RestrictWithinPage (2, true);
                    index = 2;
                    pageIndex += 3;
                    break;
                case 1:
                    RestrictWithinPage (0, false);
                    index = 0;
                    break;
                case 2:
                    RestrictWithinPage (1, false);
                    index = 1;
                    break;
                }
            } else {
                switch (index) {
                case 0:
                    RestrictWithinPage (1, false);
                    index = 1;
                    break;
                case 1:
                    RestrictWithinPage (2, false);
                    index = 2;
                    break;
                case 2:
                    RestrictWithinPage (0, true);
                    index = 0;
                    pageIndex -= 3;
                    break;
                }
            }
        }
    }

    /// <summary>
    /// The parameter shadows the pageIndex field and is a slot number. Returns true and moves
    /// (spring of strength 5, or instantly) only when the slot is more than 0.1 units away; an
    /// invalid slot is logged and returns false.
    /// </summary>
    public bool RestrictWithinPage (int pageIndex, bool instant) {

        Vector3 p=Vector3.zero;
        Vector3 p2=Vector3.zero;
        switch (pageIndex) {
        case 0:
            p = mTran.localPosition - loopPagePanel.positions[0];
            p2 = loopPagePanel.positions [0];
            break;
        case 1:
            p = mTran.localPosition-loopPagePanel.positions [1];
            p2 = loopPagePanel.positions [1];
            break;
        case 2:
            p = mTran.localPosition-loopPagePanel.positions [2];
            p2 = loopPagePanel.positions [2];
            break;
        default:
            Debug.LogError("error");
            break;
        }
        if (p.magnitude > 0.1f)  {
            if (!instant) {
                SpringPosition.Begin(transform.gameObject, p2, 5f);
            }else{
                mTran.localPosition=p2;
            }
            return true;
        } else
            return false;

    }
}
