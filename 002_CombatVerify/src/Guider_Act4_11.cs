/*
 * The guide for key step Act4_11 uses only the base step handling.
 */
using UnityEngine;

class Guider_Act4_11 : GuiderBase
{
    public Guider_Act4_11(LitJson.JsonData data)
        : base(data)
    {
        keyStep = GuideRouter.KeyStep.Act4_11;
    }
}
