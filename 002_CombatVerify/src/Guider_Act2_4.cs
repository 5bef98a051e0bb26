/*
 * The guide for key step Act2_4 uses only the base step handling.
 */
using UnityEngine;

class Guider_Act2_4 : GuiderBase
{
    public Guider_Act2_4(LitJson.JsonData data)
        : base(data)
    {
        keyStep = GuideRouter.KeyStep.Act2_4;
    }
}
