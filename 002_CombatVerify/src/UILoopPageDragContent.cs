/*
 * Forwards press and drag from a nested collider to the enclosing UILoopPagePanel, tagging each
 * drag with the owning content's pageIndex. With refresh set, both references are looked up again
 * on every enable; otherwise missing ones are filled in once in Start.
 */
using UnityEngine;

class UILoopPageDragContent : MonoBehaviour {

    public UILoopPagePanel loopPagePanel;
    public UILoopPageContent target;
    public bool refresh=false;

    void OnEnable() {
        if (refresh) {
            loopPagePanel = NGUITools.FindInParents<UILoopPagePanel> (gameObject);
            target = NGUITools.FindInParents<UILoopPageContent> (gameObject);
        }
    }

    void Start() {
        if (loopPagePanel == null) {
            loopPagePanel = NGUITools.FindInParents<UILoopPagePanel> (gameObject);
        }
        if (target == null) {
            target = NGUITools.FindInParents<UILoopPageContent> (gameObject);
        }
    }
    void OnPress(bool pressed){
        if (enabled && NGUITools.GetActive(gameObject)&&loopPagePanel!=null){
            loopPagePanel.Press (pressed);
        }
    }

    void OnDrag(Vector2 delta){
        if (enabled && NGUITools.GetActive(gameObject)&&loopPagePanel!=null){
            // target is not null-checked, so it must be found or assigned before the first drag.
            loopPagePanel.currentDragPageIndex = target.pageIndex;
            loopPagePanel.Drag (delta);
        }
    }
}
