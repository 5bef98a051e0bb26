/*
 * The guide for key step Act2_1 moves forward on the mail delete reply and handles only the first
 * one. A zero result moves to phase 1, saves the phase and, if a MailPane2 object exists, passes
 * it to GuideRouter.OnSwitchPane. Any other result leaves the guide.
 */
using UnityEngine;

class Guider_Act2_1 : GuiderBase
{
    private ObserverBase mObserver = new ObserverBase();

    public Guider_Act2_1(LitJson.JsonData data)
        : base(data)
    {
        keyStep = GuideRouter.KeyStep.Act2_1;
        InitObserver();
    }

    public void InitObserver()
    {
        PlayerController.Instance.AddObserver("_Guider_Act2_1", this);
        mObserver.RegisterEvent(CSEventID.Ret_UserMailDelete, evt =>
        {
            mObserver.UnregiterEvent(CSEventID.Ret_UserMailDelete);
            int result = evt.GetUserData<int>(0);
            if (result == 0)
            {
                phase = 1;
                GuideRouter.Instance().SaveGuidePhase();
                Transform tf = UIInfo.Instance().dynamicTf.FindChild("MailPane2");
                if (tf != null)
                {
	                GuideRouter.Instance().OnSwitchPane(tf.gameObject);
                }
            }
            else
            {
                GuideRouter.Instance().Leave();
            }
        });
    }

    public static implicit operator ObserverBase(Guider_Act2_1 ui)
    {
        return ui.mObserver;
    }

}
