/*
 * The guide for key step Act1_2 uses only the base step handling.
 */
using UnityEngine;

public class Guider_Act1_2 : GuiderBase
{
	public Guider_Act1_2(LitJson.JsonData data):base(data)
    {
        keyStep = GuideRouter.KeyStep.Act1_2;
    }
}
