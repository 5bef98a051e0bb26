/*
 * A guide chain step waits for a UI object to appear under uiPath, then locks the area around it
 * and points the player at it. Show starts a coroutine that searches once per frame and adds up
 * the elapsed time; once that passes waitTime it leaves the guide. When the object is found, every
 * collider under its parent without a GuideImmunityControl is turned off. The target's collider is
 * turned back on, a UIMessenger aimed at this object is added, and a text or rect highlight is
 * shown according to guideStepType.
 */
using UnityEngine;
using System.Collections;

class DynamicGuideControl : GuideChainControl
{
    public Transform controledTransform;

    public string uiPath;

    /// <summary>
    /// This is never reset, so time spent in an earlier wait counts toward waitTime in a later one.
    /// </summary>
    float mElapseTime;
    public float waitTime = 5;

    IEnumerator WaitControledTransform()
    {
        // If controledTransform is already set, the search is skipped and the locking starts right
        // away.
        while (controledTransform == null)
        {
            // Example: with waitTime 5 at 60 frames per second, the search gives up after about
            // 300 frames.
            mElapseTime += Time.deltaTime;
            if (mElapseTime > waitTime)
            {
                GuideRouter.Instance().Leave();
                yield break;
            }
            controledTransform = UIInfo.Instance().dynamicTf.FindChild(uiPath);
            yield return new WaitForEndOfFrame();
        }
        Collider[] colliders = controledTransform.parent.GetComponentsInChildren<Collider>();
        foreach (Collider co in colliders)
        {
            if (co.GetComponent<GuideImmunityControl>() == null)
            {
                co.enabled = false;
            }
        }

        controledTransform.collider.enabled = true;
        // AddComponent adds a new messenger on every run, even if the target already has one.
        UIMessenger messager = controledTransform.gameObject.AddComponent<UIMessenger>();
        messager.to = gameObject;

        switch (guideStepType)
        {
            case GuideStepType.Text:
                // The router is checked again because the guide may have ended while the coroutine
                // was waiting.
                if (GuideRouter.isActive)
                {
                    GuideTextControl com = GuideRouter.Instance().GetGuideTextControl();
                    com.Init(text);
                    com.clickAction = OnClick;
                    com.Show();
                }
                break;
            case GuideStepType.Rect:

                if (GuideRouter.isActive)
                {
                    GuideRectControl com = GuideRouter.Instance().GetGuideRectControl();
                    com.Init(controledTransform, direction, text);
                    com.Show();
                }
                break;
            // A circle step shows no highlight here.
            case GuideStepType.Circle:
                break;
        }
    }

    public override void Show()
    {
        Debug.Log("DynamicGuideControl Show");
        UICoroutineManager.Instance().StartCoroutine(WaitControledTransform());
    }

}
