/*
 * Ties a control to one key step and phase, which GuiderBase.Check compares.
 */
using UnityEngine;

public class GuideControl : GuideControlBase
{
    public GuideRouter.KeyStep keyStep;

    public int phase = -1;
}
