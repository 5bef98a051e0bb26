/*
 * A pair of guide controls serves one step, and the guide goes to whichever twin is on screen. The
 * first twin is the one with nextGuideControl set; the second points back through preGuideControl,
 * which GuiderBase links. While enableUpdate is on, LateUpdate asks each frame which twin is
 * visible. If that is the other twin, it shows it and stops its own polling. Visible means the
 * viewport position is strictly inside 0 to 1 on both axes of the 2D UI camera.
 */
using UnityEngine;

class GuideTwinControl : MultiGuideControl
{
    public bool isFirst
    {
        get
        {
            if (nextGuideControl != null)
            {
                return true;
            }
            return false;
        }
    }

    public GuideTwinControl nextGuideControl;

    public GuideTwinControl preGuideControl;

    public bool enableUpdate;

    public override void OnClick()
    {
        // Only the second twin stops polling on a click; the first keeps watching.
        if (!isFirst)
        {
            enableUpdate = false;
        }
    }

    void LateUpdate()
    {
        if(enableUpdate)
        {
            GuideTwinControl gc = GetActiveGuideControl();
            if (gc != null)
            {
                if (gc != this)
                {
                    gc.Show();
                    enableUpdate = false;
                }
            }
        }
    }

    public GuideTwinControl GetActiveGuideControl()
    {
        // When both twins are visible, the first returns its partner and the second returns
        // itself, so both settle on the second twin.
        if(isFirst)
        {

            if(nextGuideControl.isInScreen)
            {
                return nextGuideControl;
            }
            else if(isInScreen)
            {
                return this;
            }
            else
            {
                return null;
            }

        }
        else
        {
            if(isInScreen)
            {
                return this;
            }
            else if(preGuideControl.isInScreen)
            {
                return preGuideControl;
            }
            else
            {
                return null;
            }
        }
    }

    public bool isInScreen
    {
        get
        {
            Vector3 screenPos = UIInfo.Instance().D2UICamera.WorldToViewportPoint(transform.position);
            // Example: a viewport point of (0.5, 1.0) counts as off screen because the edges are
            // excluded.
            if(screenPos.x > 0 && screenPos.x < 1 && screenPos.y > 0 && screenPos.y < 1)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
    }

    public override void Show()
    {
        // Polling is turned on even when base.Show returns early because the router is inactive.
        enableUpdate = true;
        base.Show();
    }

    public override void Hide()
    {
        enableUpdate = false;
        base.Hide();
    }
}
