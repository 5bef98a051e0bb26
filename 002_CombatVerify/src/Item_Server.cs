/*
 * A pooled server-list row: clicking it reports its region id, URL and name through
 * callbackAction, pressing toggles a highlight sprite, and selected switches the name label
 * between two colors.
 */
using UnityEngine;

public class Item_Server : MonoBehaviour
{
    public UILabel nameLabel;
    public UISprite activeSprite;
    public string regionId;
    public string serverUrl;
    public string serverName
    {
        get { return mServerName;}
        set
        {
            mServerName = value;
            // nameLabel must be assigned before this setter runs, because the name is copied to
            // the label at once.
            nameLabel.text = value;
        }
    }
    private string mServerName;
    public System.Action<string, string, string> callbackAction;

    void OnClick()
    {
        if (callbackAction!=null)
            callbackAction(regionId, serverUrl, serverName);
    }

    void OnPress(bool pressed)
    {
        if (enabled && NGUITools.GetActive(gameObject))
        {
            activeSprite.enabled = pressed;
        }
    }

    void OnEnable()
    {
        // Clears any highlight left over from a press when a pooled row is reused.
        activeSprite.enabled = false;
    }

    public bool selected
    {
        set
        {
            if (value)
            {
                nameLabel.color = new Color32(138, 255, 0, 255);
            }
            else
            {
                nameLabel.color = new Color32(255, 245, 202, 255);
            }
        }
    }
}
