/*
 * Links guide steps into a chain: an accepted click runs the base click handling, then shows
 * nextGuideControl.
 */
using UnityEngine;

class GuideChainControl : GuideControl
{
    public bool isFirst;

    public GuideChainControl nextGuideControl;

    public override void OnClick()
    {
        if (GuideRouter.isActive && GuideRouter.Instance().Check(this))
        {
            base.OnClick();
            if (nextGuideControl != null)
            {
                nextGuideControl.Show();
            }
        }
    }
}
