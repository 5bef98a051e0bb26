/*
 * The guide for key step Act3_1 uses only the base step handling.
 */
using UnityEngine;

class Guider_Act3_1 : GuiderBase
{

    public Guider_Act3_1(LitJson.JsonData data)
        : base(data)
    {
        keyStep = GuideRouter.KeyStep.Act3_1;
    }
}
