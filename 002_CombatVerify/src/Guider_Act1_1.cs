/*
 * The guide for key step Act1_1 moves forward on the reply to a paid card draw. Its observer is
 * registered with PlayerController and removes itself on the first reply. A zero result moves to
 * phase 1, saves the phase and sets up the shared GuideWaitControl to show a text step once the
 * dropped card object appears. Any other result leaves the guide.
 */
using UnityEngine;

class Guider_Act1_1 : GuiderBase
{
    private ObserverBase mObserver = new ObserverBase();

    public Guider_Act1_1(LitJson.JsonData data)
        : base(data)
    {
        Debug.Log("Guider_Act1_1 construct");
        keyStep = GuideRouter.KeyStep.Act1_1;
        InitObserver();
    }

    public void InitObserver()
    {
        PlayerController.Instance.AddObserver("_Guider_Act1_1", this);
        //抽卡
        mObserver.RegisterEvent(CSEventID.Ret_UserPayDrawCard, evt =>
        {
            // Unregistering first means only one reply is ever handled.
            mObserver.UnregiterEvent(CSEventID.Ret_UserPayDrawCard);
            int gotResult = evt.GetUserData<int>(0);
            if (gotResult == 0)
            {
                phase = 1;
                GuideRouter.Instance().SaveGuidePhase();
                GuideWaitControl ctl = GuideRouter.Instance().guideWaitControl;
                ctl.uiPath = "DropItem_UnitCard";
                ctl.guideStepType = GuideStepType.Text;
                ctl.text = Localization.instance.Get("m_ClickScrGetCard");
                ctl.enableUpdate = true;
            }
            else
            {
                GuideRouter.Instance().Leave();
            }
        });
    }

    /// <summary>
    /// Lets this guider be passed where an ObserverBase is expected, as in the AddObserver call, by
    /// handing over its mObserver.
    /// </summary>
    public static implicit operator ObserverBase(Guider_Act1_1 ui)
    {
        return ui.mObserver;
    }

}
