/*
 * A guide step checks for the object at uiPath on each late update and shows itself once that
 * object appears.
 */
using UnityEngine;

public class GuideWaitControl : GuideControl
{
    public Transform controledTransform;

    public string uiPath;

    public bool enableUpdate;

    void LateUpdate()
    {
        if (enableUpdate)
        {
            if (string.IsNullOrEmpty(uiPath))
                return;
            Transform tf = UIInfo.Instance().dynamicTf.FindChild(uiPath);
            if (tf != null)
            {
                controledTransform = tf;
                // Clearing uiPath and the flag makes Show run only once; later updates return
                // early until a guider sets both again.
                uiPath = string.Empty;
                enableUpdate = false;
                Show();
            }
        }
    }
}
