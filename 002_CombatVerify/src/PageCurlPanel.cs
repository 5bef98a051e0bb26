/*
 * Turns pages between a left and a right Page by bending a curl mesh that all panels share. A
 * press records the hit point and a plane, then at the end of that frame copies the pressed page
 * onto the curl's material. Each drag moves the mesh's turn value and hides the pressed page. The
 * release either completes the turn with PageCurl, bounces at the first or last face, or cancels;
 * Play runs a turn with no drag. UIMaskManager is switched on while an animation runs and off at
 * its end or in OnDisable.
 */
using UnityEngine;
using System.Collections;

public class PageCurlPanel: MonoBehaviour {

    /// <summary>
    /// currentFaceIndex runs from 0 to faceNum - 1. With the default of one face, index 0 is both
    /// the first and the last face, so every release plays the end animation.
    /// </summary>
    public int faceNum = 1;
    public int currentFaceIndex = 0;

    public Page leftPage;
    public Page rightPage;
    private const int DragThreshold = 1; //在这个范围内认为是单击
    private const float PlayTime = .2f;

    public float maxDragDelta = 1f; //每次拖动最大改变度数
    public int leftThreshold = 200; //拖动超过这个量 页面向左翻
    public int rightThreshold = 60; //拖动超过这个量 页面向右翻
    public float leftEndOffset  = 300;  //翻到最后一页往右翻页的时候 拖动需要超过这个量才翻  
    public float rightEndOffset = 60;   //翻到第一页往左翻页的时候 拖动需要超过这个量才翻
    public float dragScale = 0.06f;     //拖动滚动比

    private static GameObject mShowEffectPrefab1;
    private static GameObject mShowEffectPrefab2;
    private static GameObject mPagePrefab;
    public static string path = "GUI2.0/Prefabs/Effect/TurnPage3";
    public static string showEffectPath1 = "GUI2.0/Effect/fanshu++";
    public static string showEffectPath2 = "GUI2.0/Effect/fanshu+";
    public static GameObject showEffectPrefab1
    {
        get
        {
            // On first use the loaded resource is instantiated, hidden and placed at the origin of
            // UIInfo's tempNode with unit scale. The property returns that instance, which every
            // panel then uses.
            if (mShowEffectPrefab1 == null && showEffectPath1 != string.Empty)
            {
                mShowEffectPrefab1 = Instantiate(Resources.Load(showEffectPath1)) as GameObject;
                NGUITools.SetActive(mShowEffectPrefab1.gameObject, false);
                mShowEffectPrefab1.transform.parent = UIInfo.Instance().tempNode.transform;
                mShowEffectPrefab1.transform.localPosition = Vector3.zero;
                mShowEffectPrefab1.transform.localScale = Vector3.one;
            }

            return mShowEffectPrefab1;
        }
    }
    public static GameObject showEffectPrefab2
    {
        get
        {
            if (mShowEffectPrefab2 == null && showEffectPath2 != string.Empty)
            {
                mShowEffectPrefab2 = Instantiate(Resources.Load(showEffectPath2)) as GameObject;
                NGUITools.SetActive(mShowEffectPrefab2.gameObject, false);
                mShowEffectPrefab2.transform.parent = UIInfo.Instance().tempNode.transform;
                mShowEffectPrefab2.transform.localPosition = Vector3.zero;
                mShowEffectPrefab2.transform.localScale = Vector3.one;
            }

            return mShowEffectPrefab2;
        }
    }

    public void PlayShowEffect(bool right)
    {
        if (right)
        {
            showEffectPrefab2.GetComponent<ParticlesAnimationControl>().Play();
        }
        else
        {
            showEffectPrefab1.GetComponent<ParticlesAnimationControl>().Play();
        }
    }

    public static GameObject pagePrefab
    {
        get
        {
            if (mPagePrefab == null && path != string.Empty)
            {
                mPagePrefab = Instantiate(Resources.Load(path)) as GameObject;
                NGUITools.SetActive(mPagePrefab.gameObject, false);
                mPagePrefab.transform.parent = UIInfo.Instance().tempNode.transform;
                mPagePrefab.transform.localPosition = Vector3.zero;
                mPagePrefab.transform.localScale = Vector3.one;

                // The curl mesh is the first child. Its MegaMeshPage is rebuilt, and the
                // MegaPageFlip added here is handed to TurnPageControl, so its tweens and this
                // panel's drags both write the same turn value.
                Transform child = mPagePrefab.transform.GetChild(0);
                child.GetComponent<MegaMeshPage>().Rebuild();
                child.gameObject.AddComponent<MegaModifyObject>();
                mPagePrefab.GetComponent<TurnPageControl>().megaPageFlip = child.gameObject.AddComponent<MegaPageFlip>();
            }

            return mPagePrefab;
        }
    }

    private TurnPageControl mTurnPageControl;
    public TurnPageControl turnPageControl
    {
        get 
        {
            if (mTurnPageControl == null)
            {
                mTurnPageControl = pagePrefab.GetComponent<TurnPageControl>();
            }
            return mTurnPageControl; 
        }
    }

    Plane mPlane;
    Vector3 mLastPos;
    Transform mTrans;
    /// <summary>
    /// Offsets are multiplied by this in the panel's local space. The default (1, 0, 0) keeps only
    /// horizontal motion, so a local offset of (3, 2, 0) becomes (3, 0, 0).
    /// </summary>
    public Vector3 scale = new Vector3(1, 0, 0);
    /// <summary>
    /// Sum of the clamped drag offsets since the last press, reset on every release; its x decides
    /// whether a release turns the page.
    /// </summary>
    public Vector3 dragOffset = Vector3.zero;
    private Texture2D mTexture;
    public System.Action<int> updatePageContentCallback;

    public bool debugMode = false;

    void Awake()
    {
        mTrans = transform;
    }

    private void PlayEndAnimation(bool right)
    {
        StartCoroutine(CoPlayEndAnimation(right));
    }

    public void Press(bool pressed, bool right)
    {
        if (enabled && NGUITools.GetActive(gameObject))
        {
            if (pressed)
            {
                mLastPos = UICamera.lastHit.point;
                // The plane runs through the touched point and faces along the panel's back
                // direction, so Drag can turn later pointer rays into positions on the page
                // surface.
                mPlane = new Plane(mTrans.rotation * Vector3.back, mLastPos);

                // Stopping the tween lets drags set megaPageFlip.turn directly. A right-side press
                // starts from turn 0 and a left-side one from 100.
                turnPageControl.enabled = false;
                if (right)
                {
                    turnPageControl.megaPageFlip.turn = 0;
                    StartCoroutine(ScreenShot(true));
                }
                else
                {
                    turnPageControl.megaPageFlip.turn = 100f;
                    StartCoroutine(ScreenShot(false));
                }
            }
            else
            {
                // At the edges (right side on the last face, left side on face 0) the release
                // always bounces, however far the drag went.
                if ((right && currentFaceIndex == faceNum - 1) || (currentFaceIndex == 0 && !right))
                {
                    PlayEndAnimation(right);
                }
                else
                {
                    // A total drag of at most DragThreshold (1 unit) counts as a click, and
                    // nothing is turned; the curl is hidden and both pages shown again.
                    if (Mathf.Abs(dragOffset.x) > DragThreshold)
                    {
                        if (right)
                        {
                            // dragOffset.x changes by at most maxDragDelta per event. With the
                            // defaults, a right-side turn needs dragOffset.x <= -60, which takes
                            // at least 60 leftward events; the left side needs +200.
                            if (dragOffset.x <= -rightThreshold)
                            {
                                // PageCurl(false, ...) tweens toward turn 100 and raises
                                // currentFaceIndex by one.
                                StartCoroutine(PageCurl(false, false));
                            }
                            else
                            {
                                NGUITools.SetActive(pagePrefab, false);
                                rightPage.SetAlpha(1);
                                leftPage.SetAlpha(1);
                            }
                        }
                        else
                        {
                            if (dragOffset.x >= leftThreshold)
                            {
                                // PageCurl(true, ...) tweens toward turn 0 and lowers
                                // currentFaceIndex by one.
                                StartCoroutine(PageCurl(true, false));
                            }
                            else
                            {
                                NGUITools.SetActive(pagePrefab, false);
                                rightPage.SetAlpha(1);
                                leftPage.SetAlpha(1);
                            }
                        }
                    }
                    else
                    {
                        NGUITools.SetActive(pagePrefab, false);
                        rightPage.SetAlpha(1);
                        leftPage.SetAlpha(1);
                    }
                }
                dragOffset = Vector3.zero;
            }
        }
    }

    IEnumerator ScreenShot(bool right)
    {
        yield return new WaitForEndOfFrame();
        // The capture goes on one material and the other gets its original texture back, so the
        // curl shows the screenshot on the side of the pressed page.
        if (right)
        {
            mTexture = rightPage.ScreenShot();
            turnPageControl.mat1.mainTexture = mTexture;
            turnPageControl.ResetMat2Texture();
        }
        else
        {
            mTexture = leftPage.ScreenShot();
            turnPageControl.mat2.mainTexture = mTexture;
            turnPageControl.ResetMat1Texture();
        }
    }

    IEnumerator PageCurl(bool right,bool back)
    {
        SoundManager.Instance().PlaySound("TurnBook");
        UIMaskManager.Instance().active = true;
        NGUITools.SetActive(pagePrefab, true);

        if (right)
        {
            TurnPageControl.Begin(pagePrefab, .3f, 0);
            PlayShowEffect(true);
        }
        else
        {
            TurnPageControl.Begin(pagePrefab, .3f, 100f);
            PlayShowEffect(false);
        }

        // Both branches tween for 0.3 s, so this wait lets the tween finish before the curl is
        // hidden.
        yield return new WaitForSeconds(.3f);
        NGUITools.SetActive(pagePrefab, false);
        if (!back)
        {
            if (right)
            {
                // The page on the turned side is hidden, and the callback gets the new index
                // before both pages fade back in 0.1 s later.
                rightPage.SetAlpha(0); 
                currentFaceIndex -= 1;
                if (updatePageContentCallback != null)
                {
                    updatePageContentCallback(currentFaceIndex);
                }
            }
            else
            {
                leftPage.SetAlpha(0); 
                currentFaceIndex += 1; 
                if (updatePageContentCallback != null)
                {
                    updatePageContentCallback(currentFaceIndex);
                }
            }
            yield return new WaitForSeconds(.1f);
            rightPage.TweenShowControlledWidgets();
            leftPage.TweenShowControlledWidgets();
            yield return new WaitForSeconds(.3f);
        }
        else
        {
            rightPage.SetAlpha(1);
            leftPage.SetAlpha(1);
        }

        UIMaskManager.Instance().active = false;
    }

    public void Drag(Vector2 delta, bool right)
    {
        if(GuideRouter.isActive)return;
        if (enabled && NGUITools.GetActive(gameObject))
        {
            // Makes NGUI judge by the touch's total movement whether the release still produces a
            // click.
            UICamera.currentTouch.clickNotification = UICamera.ClickNotification.BasedOnDelta;
            Ray ray = UICamera.currentCamera.ScreenPointToRay(UICamera.currentTouch.pos);
            float dist = 0f;
            if (mPlane.Raycast(ray, out dist))
            {
                Vector3 currentPos = ray.GetPoint(dist);
                // Positions lie on the press plane, so offsets are in world units. Moving mLastPos
                // every event makes each offset a per-event delta.
                Vector3 offset = currentPos - mLastPos;
                mLastPos = currentPos;

                if (offset.x != 0f || offset.y != 0f)
                {
                    offset = mTrans.InverseTransformDirection(offset);
                    offset.Scale(scale);
                    offset = mTrans.TransformDirection(offset);
                }

                // Clamped per event: with maxDragDelta 1, offsets of 2.5 and -3 become 1 and -1,
                // so a fast swipe counts no more than a slow one with as many events.
                if (offset.x > maxDragDelta)
                {
                    offset.x = maxDragDelta;
                }
                else if (offset.x < -maxDragDelta)
                {
                    offset.x = -maxDragDelta;
                }
                dragOffset += offset;

                if (!pagePrefab.active)
                {
                    NGUITools.SetActive(pagePrefab, true);
                }

                // At an edge the curl follows only until |dragOffset.x| reaches leftEndOffset on
                // the right side or rightEndOffset on the left. On the right with 300, the turn
                // stops moving after 300 units of travel.
                if ((right && currentFaceIndex == faceNum - 1) || (currentFaceIndex == 0 && !right))
                {
                    if (right)
                    {
                        if (Mathf.Abs(dragOffset.x) < leftEndOffset)
                        {
                            // Subtracting offset.x * dragScale means a leftward drag raises turn:
                            // an offset of -1 with dragScale 0.06 adds 0.06.
                            turnPageControl.megaPageFlip.turn -= offset.x * dragScale;
                            rightPage.SetAlpha(0);
                        }
                    }
                    else
                    {
                        if (Mathf.Abs(dragOffset.x) < rightEndOffset)
                        {
                            turnPageControl.megaPageFlip.turn -= offset.x * dragScale;
                            leftPage.SetAlpha(0);
                        }
                    }
                }
                else
                {
                    if (right)
                    {
                        // Away from the edges, the right page moves only while the total drag is
                        // leftward, and the left page only while it is rightward.
                        if (dragOffset.x < 0)
                        {
                            turnPageControl.megaPageFlip.turn -= offset.x * dragScale;
                            rightPage.SetAlpha(0);
                        }
                    }
                    else
                    {
                        if (dragOffset.x > 0)
                        {
                            turnPageControl.megaPageFlip.turn -= offset.x * dragScale;
                            leftPage.SetAlpha(0);
                        }
                    }
                }
            }
        }
    }

    IEnumerator CoPlayEndAnimation(bool dragRight)
    {
        UIMaskManager.Instance().active = true;
        yield return ScreenShot(dragRight);
        float time = PlayTime;
        NGUITools.SetActive(pagePrefab, true);

        if (dragRight)
        {
            rightPage.SetAlpha(0);
            // The bounce lifts the page a short way and drops it back. The right side goes 0 to 5
            // and back to 0, the left side 100 to 60 and back to 100, each leg taking PlayTime
            // (0.2 s).
            TurnPageControl.Begin(pagePrefab, time, 5);
            yield return new WaitForSeconds(time);
            TurnPageControl.Begin(pagePrefab, time, 0);
        }
        else
        {
            leftPage.SetAlpha(0);
            TurnPageControl.Begin(pagePrefab, time, 60);
            yield return new WaitForSeconds(time);
            TurnPageControl.Begin(pagePrefab, time, 100);

        }

        yield return new WaitForSeconds(time);
        rightPage.SetAlpha(1);
        leftPage.SetAlpha(1);

        NGUITools.SetActive(pagePrefab, false);
        turnPageControl.ResetMat2Texture();
        turnPageControl.ResetMat1Texture();
        UIMaskManager.Instance().active = false;
    }

    public IEnumerator CoPlay(bool right)
    {
        SoundManager.Instance().PlaySound("TurnBook");
        UIMaskManager.Instance().active = true;
        turnPageControl.enabled = false;
        // With no drag there is no screenshot: both pages are hidden and the curl shows the
        // materials' original textures.
        rightPage.SetAlpha(0);
        leftPage.SetAlpha(0);
        NGUITools.SetActive(pagePrefab, true);
        float time = PlayTime;

        turnPageControl.ResetMat2Texture();
        turnPageControl.ResetMat1Texture();
        // With a bound of 1 the body runs once, so the single tween lasts PlayTime (0.2 s).
        for (int i = 0; i < 1; i++)
        {
            if (right)
            {
                // A right play starts at turn 100 and tweens to 0, as PageCurl(true, ...) does; a
                // left play goes from 0 to 100.
                turnPageControl.megaPageFlip.turn = 100f;
                TurnPageControl.Begin(pagePrefab, time, 0);
                PlayShowEffect(true);
            }
            else
            {
                turnPageControl.megaPageFlip.turn = 0;
                TurnPageControl.Begin(pagePrefab, time, 100f);
                PlayShowEffect(false);
            }

            yield return new WaitForSeconds(time);
            time -= .1f;
            if (time < .1f)
            {
                time = .1f;
            }
        }
        // Unlike PageCurl, this leaves currentFaceIndex unchanged, calls no callback and leaves
        // both pages at alpha 0.
        NGUITools.SetActive(pagePrefab, false);
        UIMaskManager.Instance().active = false;
    }

    public void Play(bool right)
    {
        // Stopping first ends any running turn, capture or bounce on this panel, so two of its
        // animations never drive the curl at once.
        StopAllCoroutines();
        StartCoroutine(CoPlay(right));
    }

    void OnDisable()
    {
        // Without this, a turn cut short here would leave the shared curl shown and the mask on.
        StopAllCoroutines();
        NGUITools.SetActive(pagePrefab, false);
        UIMaskManager.Instance().active = false;
    }

    void OnGUI()
    {
        if (debugMode)
        {
            if (GUI.Button(new Rect(Screen.width - 50, Screen.height - 50, 50, 50), "Test"))
            {
                Play(true);
            }
            if (GUI.Button(new Rect(Screen.width - 100, Screen.height - 50, 50, 50), "Test"))
            {
                Play(false);
            }
        }
    }
}
