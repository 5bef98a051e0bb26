/*
 * The guide for key step Act2_7 uses only the base step handling.
 */
using UnityEngine;

public class Guider_Act2_7 : GuiderBase
{
    public Guider_Act2_7(LitJson.JsonData data)
        : base(data)
    {
        keyStep = GuideRouter.KeyStep.Act2_7;
    }
}
