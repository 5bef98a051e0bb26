/*
 * The guide for key step Act1_3 moves forward on the card upgrade reply and handles only the first
 * one. A zero result moves to phase 1, saves the phase and, if an UpgradeCardPane2 object exists,
 * passes it to GuideRouter.OnSwitchPane. Any other result leaves the guide. InitObserver runs
 * before keyStep is set.
 */
using UnityEngine;

public class Guider_Act1_3 : GuiderBase
{
    private ObserverBase mObserver = new ObserverBase();

    public Guider_Act1_3(LitJson.JsonData data)
        : base(data)
    {
        InitObserver();
        keyStep = GuideRouter.KeyStep.Act1_3;
    }

    public void InitObserver()
    {
        PlayerController.Instance.AddObserver("_Guider_Act1_3", this);
        mObserver.RegisterEvent(CSEventID.Ret_UserCardUpgrade, evt =>
        {
            mObserver.UnregiterEvent(CSEventID.Ret_UserCardUpgrade);
            int result = evt.GetUserData<int>(0);
            // If the pane is not found after a success, the phase is still saved but nothing else
            // happens.
            if (result == 0)
            {
                phase = 1;
                GuideRouter.Instance().SaveGuidePhase();
                Transform tf = UIInfo.Instance().dynamicTf.FindChild("UpgradeCardPane2");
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

    public static implicit operator ObserverBase(Guider_Act1_3 ui)
    {
        return ui.mObserver;
    }
}
