/*
 * The guide for key step Act3_7 jumps from phase 0 straight to phase 2 on the first
 * Ret_ReqCardsStartCulCard event, then unregisters.
 */
using UnityEngine;

class Guider_Act3_7 : GuiderBase
{
    private ObserverBase mObserver = new ObserverBase();

    public Guider_Act3_7(LitJson.JsonData data)
        : base(data)
    {
        keyStep = GuideRouter.KeyStep.Act3_7;
        InitObserver();
    }

    public void InitObserver()
    {
        PlayerController.Instance.AddObserver("_Guider_Act3_7", this);
        
        mObserver.RegisterEvent(CSEventID.Ret_ReqCardsStartCulCard, evt =>
        {
            mObserver.UnregiterEvent(CSEventID.Ret_ReqCardsStartCulCard);
            // The reply's result is not read, and when the phase is already past 0 the event is
            // used up without any change.
            if (phase == 0)
            {
                phase = 2;
                GuideRouter.Instance().SaveGuidePhase();
            }

        });
    }

    public static implicit operator ObserverBase(Guider_Act3_7 ui)
    {
        return ui.mObserver;
    }
}
