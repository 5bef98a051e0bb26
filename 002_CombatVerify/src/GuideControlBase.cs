/*
 * Guide controls share this behaviour for choosing a highlight, showing it after a delay and
 * closing it on a click. When the router is active, Show turns on this object's collider unless
 * blockEvent is set. It then waits delay seconds and asks GuideRouter for the shared text, rect,
 * circle or fixed-rect widget that matches guideStepType. OnClick hides that widget; on the final
 * step it also turns back on every collider under the UI centre and ends the guider. Hide picks
 * its widget by the same guideStepType, so the type must stay the same between Show and Hide.
 */
using UnityEngine;
using System.Collections;

public class GuideControlBase:UITestMonoBehaviour
{
    public enum Direction
    {
        Top,
        Down,
        Right,
        Left
    }

	public bool isEnd;
    public GuiderBase guider;
    public GuideStepType guideStepType;
    public string text;
    public bool blockEvent;
    public Direction direction;
    public float delay;

    /// <summary>
    /// GuiderBase calls this; guider must be set because a final step calls its EndGuide.
    /// </summary>
    public void Init(GuiderBase guider, string text, bool isEnd)
    {
        this.guider = guider;
        this.text = text;
        this.isEnd = isEnd;
    }
    public virtual void OnClick()
    {
        if(GuideRouter.isActive)
        {
    		if(isEnd)
    		{
    		    Hide();
    		    // Passing true includes inactive objects, so colliders that were turned off under
    		    // hidden children are restored as well.
    		    Collider[] colliders = UIInfo.Instance().center.GetComponentsInChildren<Collider>(true);
                foreach (Collider co in colliders)
                {
    		        co.enabled = true;
    		    }
                guider.EndGuide();
    		}	
    		else
    		{
                Hide();
    		}
        }
	}
	
	public virtual void Show()
	{
        if (!GuideRouter.isActive)
        {
            return;
        }
        Debug.Log(gameObject.name + "'s GuideControl Show");
        // With blockEvent set, this object's own collider is left as it is.
        if (!blockEvent && collider != null)
        {
		    collider.enabled = true;
        }
        // The delay coroutine runs on UICoroutineManager instead of on this object.
        UICoroutineManager.Instance().StartCoroutine(DelayShowControl(delay));
	}
	
	IEnumerator DelayShowControl(float delay)
	{
	    yield return new WaitForSeconds(delay);
	    ShowControl();
	}
    void ShowControl()
    {
        switch (guideStepType)
        {
            case GuideStepType.Text:
                GuideTextControl ctl = GuideRouter.Instance().GetGuideTextControl();
                ctl.Init(text);
                // The text and circle widgets send their clicks to OnClick; the rect widget gets
                // no clickAction here.
                ctl.clickAction = OnClick;
                ctl.Show();
                break;
            case GuideStepType.Rect:
                GuideRectControl ctl1 = GuideRouter.Instance().GetGuideRectControl();
                ctl1.Init(transform, direction, text);
                ctl1.Show();
                break;
            case GuideStepType.Circle:
                GuideCircleControl ctl2 = GuideRouter.Instance().GetGuideCircleControl();
                ctl2.Init(transform, direction, text);
                ctl2.clickAction = OnClick;
                ctl2.Show();
                break;
            case GuideStepType.Rect_Fixed:
                GuideRectControl_Fixed ctl3 = GuideRouter.Instance().GetGuideRectControl_Fixed();
                // The fixed rectangle's collider is turned on so it catches the click that moves
                // the step on.
                ctl3.collider.enabled = true;
                // The bounds of this transform are measured relative to dynamicTf, the same space
                // CombatRectGuideControl uses.
                Bounds bounds = NGUIMathExt.CalculateRelativeTransformBounds(UIInfo.Instance().dynamicTf, transform);
                ctl3.Init(bounds, direction, text);
                ctl3.clickAction = OnClick;
                ctl3.Show();
                break;
        }
    }

    public virtual void Hide()
    {
        switch (guideStepType)
        {
            case GuideStepType.Text:
                GuideTextControl ctl = GuideRouter.Instance().GetGuideTextControl();
                ctl.Hide();
                break;
            case GuideStepType.Rect:
                GuideRectControl ctl1 = GuideRouter.Instance().GetGuideRectControl();
                ctl1.Hide();
                break;
            case GuideStepType.Circle:
                GuideCircleControl ctl2 = GuideRouter.Instance().GetGuideCircleControl();
                ctl2.Hide();
                break;
            case GuideStepType.Rect_Fixed:
                GuideRectControl_Fixed ctl3 = GuideRouter.Instance().GetGuideRectControl_Fixed();
                ctl3.Hide();
                break;
        }
    }
}
