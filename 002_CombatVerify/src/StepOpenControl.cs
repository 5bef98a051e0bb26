/*
 * Gates a button on section progress. On enable it compares lastSectionId with this StepOpen
 * threshold, giving clickable full alpha when it is strictly greater, and otherwise half alpha
 * with a warning on click.
 */
using UnityEngine;

public class StepOpenControl : MonoBehaviour
{
    public UIEventListener.VoidDelegate clickAction;

    public bool enableEvent;

    public DBManager.StepOpenItem StepOpen;

    public MultiAlphaControl multiAlphaControl;

    void OnClick()
    {
        if (enableEvent)
        {
            if(clickAction != null)
            {
                clickAction(gameObject);
            }
        }
        else
        {
            ShowWarning();
        }
    }

    void OnEnable()
    {
        // The check is strict, so a section equal to the threshold stays locked, and it is worked
        // out again only when the object is enabled.
        if (UIInfo.Instance().lastSectionId > DBManager.StepOpenData[StepOpen])
        {
            enableEvent = true;
            if (multiAlphaControl != null)
                multiAlphaControl.alpha = 1;
        }
        else
        {
            enableEvent = false;
            if (multiAlphaControl != null)
                multiAlphaControl.alpha = 0.5f;
        }
    }

    public void ShowWarning()
    {
        // The threshold is split into two format arguments, its value divided by 100 and the
        // remainder; for example, 305 gives 3 and 5.
        MessageBox.ShowWarningMessage(string.Format(Localization.instance.Get("_NotOpenNeedSection"), DBManager.StepOpenData[StepOpen] / 100, DBManager.StepOpenData[StepOpen] % 100));
    }
}
