/*
 * Lays out a horizontal strip of child items spaced step apart, moves the strip with drags
 * received on eventReceiver, and on release tweens it to a multiple of step. While input or an
 * auto-play step is in progress, LateUpdate runs Calc, which sends off-screen children to tfCache
 * through UILinearLayoutDragContents.TryRecycle. Calc then adds one neighbour at either end when
 * the outermost visible item is inside the viewport and the index range 0..childNum-1 allows it.
 * updateContentAction lets the caller fill each newly placed item for its index. Init or
 * InitPositions places the strip at -stepNum*step and each child at relativePositionIndex*step;
 * Play starts an auto-advance that bounces between the ends.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class UILinearLayout : MonoBehaviour {
    public Transform eventReceiver;
    Transform mTrans;
    /// <summary>
    /// Number of content indices; valid relativePositionIndex values run from 0 to childNum-1.
    /// </summary>
    public int childNum = 0;
    /// <summary>
    /// Distance in local units between neighbouring indices, used both for item placement and for
    /// snapping the strip.
    /// </summary>
    public int step = 200;
    /// <summary>
    /// Pool of recycled item transforms, filled by TryRecycle and drained from the end by
    /// GetItemFromCache.
    /// </summary>
    public List<Transform> tfCache = new List<Transform> ();
    /// <summary>
    /// Scratch list rebuilt by every Calc, holding active children sorted by index.
    /// </summary>
    public List<Transform> tfShow = new List<Transform> ();
    /// <summary>
    /// Called with the item and its new index whenever Calc brings an item in at an end.
    /// </summary>
    public Action<GameObject, int> updateContentAction;
    bool mEnableLateUpdate = false;
    int mStepNum;

    /// <summary>
    /// eventReceiver must be assigned before Awake; the handlers are assigned with =, so they
    /// replace any onDrag or onPress already set on that listener.
    /// </summary>
    private void Awake() {
        mTrans = transform;
        UIEventListener.Get(eventReceiver.gameObject).onDrag = ((go, delta) => OnDrag(delta));
        UIEventListener.Get(eventReceiver.gameObject).onPress = ((go, state) => OnPress(state));

    }

    /// <summary>
    /// Only the x component is used, as a multiplier on the drag offset.
    /// </summary>
    public Vector3 scale = Vector3.one;
    /// <summary>
    /// Each cycle recomputes the current step from the strip position, e.g. x=-450 with step 200
    /// gives floor(2.25)=2, then moves one step and bounces at the ends. With childNum 5, moving
    /// left past index 4 gives 3 and flips dragDirection; moving right below 0 gives 1 and flips it
    /// back. No step is taken while the strip is pressed.
    /// </summary>
    IEnumerator AutoPlay(){
        yield return new WaitForSeconds (0.5f);
        while (autoPlay){
            mStepNum=Mathf.FloorToInt(Math.Abs(transform.localPosition.x/step));
            // Recycling is switched on only for the length of the tween and switched off again
            // after it.
            mEnableLateUpdate = true;
            if(!mPressed){
                if(dragDirection){
                    mStepNum--;
                    if(mStepNum<0){
                        mStepNum=1;
                        dragDirection=false;
                    }
                }else{
                    mStepNum++;
                    if(mStepNum>childNum-1){
                        mStepNum=childNum-2;
                        dragDirection=true;
                    }
                }
                Vector3 position = transform.localPosition;
                position.x =-mStepNum*step;
                TweenPosition.Begin(gameObject,0.3f,position);
                yield return new WaitForSeconds (0.3f);
            }
            mEnableLateUpdate = false;
            yield return new WaitForSeconds (1f);
        }
    }

    /// <summary>
    /// mEnableLateUpdate is set by press, drag and AutoPlay, and cleared only by AutoPlay, so after
    /// a manual drag Calc keeps running every frame.
    /// </summary>
    private void LateUpdate() {
        if (mEnableLateUpdate&&enabled && NGUITools.GetActive(gameObject)){
            Calc ();
        }
    }

    /// <summary>
    /// Every child must carry UILinearLayoutDragContents. Sorting by relativePositionIndex makes
    /// tfShow[0] the lowest index shown and the last entry the highest.
    /// </summary>
    void Calc(){
        foreach (Transform item in transform) {
            item.GetComponent<UILinearLayoutDragContents>().TryRecycle();
        }
        tfShow.Clear ();
        foreach (Transform item in transform) {
            if(NGUITools.GetActive(item.gameObject)){
                tfShow.Add(item);            
            }
        }
        tfShow.Sort((left, right) => {
            int l=left.GetComponent<UILinearLayoutDragContents>().relativePositionIndex;
            int r=right.GetComponent<UILinearLayoutDragContents>().relativePositionIndex;
            return l-r;
        });

        // At most one item is added at each end per frame, so a fast drag fills gaps over several
        // frames.
        if (tfShow.Count > 0) {
            UILinearLayoutDragContents content=tfShow [0].GetComponent<UILinearLayoutDragContents> ();
            // A viewport x above 0 means the lowest shown item has moved right of the left edge,
            // leaving room for index-1; mark is set by TryRecycle for items sent to the cache.
            if(!content.mark&&content.relativePositionIndex>0
                &&content.screenPosition.x>0f){
                Transform tf = GetItemFromCache ();
                UILinearLayoutDragContents c = tf.GetComponent<UILinearLayoutDragContents> ();
                c.linearLayout = this;
                tf.parent = transform ;
                // The index is set before InitPosition so the item lands at index*step.
                c.relativePositionIndex = content.relativePositionIndex - 1;
                c.InitPosition ();
                if (updateContentAction != null) {
                    updateContentAction (c.gameObject, c.relativePositionIndex);
                }

                // Activated last, so the content's OnEnable sees linearLayout already set and
                // skips its parent search.
                NGUITools.SetActive (tf.gameObject, true);
            }
            content=tfShow [tfShow.Count - 1].GetComponent<UILinearLayoutDragContents> ();
            // Mirror of the left case: room on the right for index+1 while the highest shown item
            // is left of the right viewport edge.
            if(!content.mark&&content.relativePositionIndex<childNum-1
                &&content.screenPosition.x<1f){
                Transform tf = GetItemFromCache ();
                UILinearLayoutDragContents c = tf.GetComponent<UILinearLayoutDragContents> ();
                c.linearLayout = this;
                tf.parent = transform ;
                c.relativePositionIndex = content.relativePositionIndex + 1;

                if (updateContentAction != null) {
                    updateContentAction (c.gameObject, c.relativePositionIndex);
                }
                // Here the callback runs before InitPosition, so any position it sets is
                // overwritten.
                c.InitPosition ();

                NGUITools.SetActive (tf.gameObject, true);
            }
        }
    }

    UnityEngine.Object mPrefab;
    public string prefabPath;
    /// <summary>
    /// Loaded from Resources on first use and cached; later changes to prefabPath have no effect
    /// once loaded.
    /// </summary>
    public UnityEngine.Object prefab{
        get{
            if (mPrefab == null) {
                mPrefab = Resources.Load(prefabPath);
            }
            return mPrefab;
        }
    }
    /// <summary>
    /// Reuses the most recently cached transform, or instantiates an inactive copy of prefab at
    /// unit scale and zero position; the caller is responsible for parenting and activating it.
    /// </summary>
    public Transform GetItemFromCache(){
        Transform tf = null;
        if (tfCache.Count == 0) {
            GameObject go =Instantiate (prefab) as GameObject;
            go.transform.localScale = Vector3.one;
            go.transform.localPosition = Vector3.zero;
            NGUITools.SetActive (go, false);
            tf = go.transform;
        } else {
            tf = tfCache [tfCache.Count - 1];
            tfCache.RemoveAt (tfCache.Count - 1);
        }
        return tf;
    }
    Plane mPlane;
    Vector3 mLastPos;

    /// <summary>
    /// Needs OnPress(true) first, which sets mPlane and mLastPos. The touch is projected onto that
    /// plane and the world-space change in x, times scale.x, is added to the strip's local x.
    /// </summary>
    public void Drag (Vector2 delta) {
        if (enabled && NGUITools.GetActive(gameObject))
        {
            UICamera.currentTouch.clickNotification = UICamera.ClickNotification.BasedOnDelta;
            Ray ray = UICamera.currentCamera.ScreenPointToRay(UICamera.currentTouch.pos);
            float dist = 0f;

            if (mPlane.Raycast(ray, out dist)) {
                Vector3 currentPos = ray.GetPoint(dist);
                Vector3 offset = currentPos - mLastPos;
                mLastPos = currentPos;

                if (offset.x != 0f || offset.y != 0f) {
                    offset = mTrans.InverseTransformDirection(offset);
                    offset = mTrans.TransformDirection(offset);
                }

                // Move the scroll view
                {
                Vector3 b = transform.localPosition;
                b.x += offset.x*scale.x;
                transform.localPosition = b;

                // True when the strip moved right; OnPress uses this to choose the snapping
                // direction.
                dragDirection = offset.x > 0f;
                }
            }
        }
    }

    void  DisableTweener() {
        TweenPosition tp = GetComponent<TweenPosition>();
        if (tp!=null) {
            tp.enabled=false;
        }
    }
    void  RestrictToPosition(Vector3 position) {
        TweenPosition.Begin(gameObject, 0.3f,position);
    }

    bool mPressed = false;
    public float threshold;
    public float dragDeltaSum = 0f;
    public bool dragDirection = false;//false for left, true for right
    /// <summary>
    /// Press stops any snap tween and sets the drag plane facing the object's back axis through the
    /// hit point. Release snaps in the last drag direction: with step 200 and x=-330, moving right
    /// gives ceil(-1.65)*200=-200, clamped to at most 0; moving left gives floor(-1.65)*200=-400,
    /// clamped to at least -step*(childNum-1). y is snapped to the grid the same way.
    /// </summary>
    void OnPress (bool pressed) {
        if (enabled && NGUITools.GetActive(gameObject)){
            if (pressed) {
                mPressed = true;
                mEnableLateUpdate=true;
                dragDeltaSum=0f;
                DisableTweener ();
                mLastPos = UICamera.lastHit.point;
                mPlane = new Plane(mTrans.rotation * Vector3.back, mLastPos);
            } else {
                mPressed = false;
                if (dragDirection) {
                    Vector3 v1 = transform.localPosition;
                    v1.x=Mathf.Ceil(v1.x/step)*step;
                    v1.y=Mathf.Ceil(v1.y/step)*step;
                    if(v1.x>0f){
                        v1.x=0f;
                    }
                    RestrictToPosition (v1);			
                } else {
                    Vector3 v1 = transform.localPosition;

                    v1.x=Mathf.Floor(v1.x/step)*step;
                    v1.y=Mathf.Floor(v1.y/step)*step;
                    if(v1.x<-step*(childNum-1)){
                        v1.x=-step*(childNum-1);
                    }
                    RestrictToPosition (v1);
                }
            }
        }
    }
    // Handle the horizontal part of the drag.
    void OnDrag (Vector2 delta) {
        // dragDirection is set from the screen delta here, then Drag overwrites it from the world
        // offset whenever the raycast hits.
        if (enabled && NGUITools.GetActive(gameObject))
        {
            mEnableLateUpdate=true;
            dragDirection = delta.x > 0f;
            Drag (delta);
        }
    }
    /// <summary>
    /// AutoPlay loops only while autoPlay is true, so set it before calling Play.
    /// </summary>
    public void Play(){
        StopAllCoroutines ();
        StartCoroutine (AutoPlay ());
    }
    /// <summary>
    /// Coroutines are stopped on disable, so Play must be called again after re-enabling.
    /// </summary>
    private void OnDisable() {
        StopAllCoroutines ();
    }

    public bool autoPlay=false;
    /// <summary>
    /// Init this instance.
    /// </summary>
    public void Init () {
        Init(0);
    }
    public void Init (int stepNum) {
        Debug.Log("LinearLayout Init:"+stepNum);
        InitPositions (stepNum);
    }
    /// <summary>
    /// Every direct child must have UILinearLayoutDragContents; each is bound to this layout and
    /// placed at its index.
    /// </summary>
    public void InitPositions () {
        for (int i = 0; i < transform.childCount; i++)
        {
            Transform tf = transform.GetChild(i);
            UILinearLayoutDragContents c = tf.GetComponent<UILinearLayoutDragContents>();
            c.linearLayout = this;
            c.InitPosition();
        }
    }
    /// <summary>
    /// Stops any tween and jumps the strip so index stepNum sits at the origin, e.g. stepNum 3 with
    /// step 200 gives x=-600, then repositions every child.
    /// </summary>
    public void InitPositions (int stepNum) {
        DisableTweener ();
        mStepNum=stepNum;
        Vector3 position = transform.localPosition;
        position.x = -mStepNum*step;
        transform.localPosition = position;
        InitPositions();
    }
    public bool debugMode=false;
    private void OnGUI() {
        if(debugMode){
            if(GUI.Button(new Rect(Screen.width-50,Screen.height-50,50,50),"Test")){
            }
        }
    }
}
