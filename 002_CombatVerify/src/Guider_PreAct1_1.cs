using UnityEngine;

public class Guider_PreAct1_1 : GuiderBase
{
    public Guider_PreAct1_1(LitJson.JsonData data)
        : base(data)
    {
        keyStep = GuideRouter.KeyStep.PreAct1_1;
    }
}
