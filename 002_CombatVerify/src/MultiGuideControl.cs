/*
 * A guide control can serve several key step and phase pairs, kept in parallel arrays read at the
 * same index.
 */
using UnityEngine;

public class MultiGuideControl : GuideControlBase
{
    public int[] phases;

    public GuideRouter.KeyStep[] keySteps;

    void Awake()
    {
        // A length mismatch is only logged; Check still reads phases at each index of keySteps.
        if (phases.Length != keySteps.Length)
        {
            Debug.LogError("引导：MultiGuideControl中phases和keySteps的长度必须一样");
        }
    }

    public override void OnClick()
    {
        if (GuideRouter.isActive)
        {
            // A click on any step but the final one does nothing here; only the final step hides,
            // restores colliders and ends the guide.
            if (isEnd)
            {
                Hide();
                Collider[] colliders = UIInfo.Instance().center.GetComponentsInChildren<Collider>(true);
                foreach (Collider co in colliders)
                {
                    co.enabled = true;
                }
                guider.EndGuide();
            }
        }
    }
}
