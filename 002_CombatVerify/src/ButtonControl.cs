/*
 * Switches an NGUI button between a clickable state and a greyed, unclickable one. It also sizes
 * the label by text length and keeps a shared static list of the return buttons that are currently
 * enabled.
 */
using UnityEngine;
using System.Collections.Generic;

public class ButtonControl : MonoBehaviour
{
    public UILabel label;
    public UISprite bgSprite;
    public UIButton btnCom;
    public UIButtonScale btnScaleCom;

    public Color32 deactiveLabelColor = new Color32(122, 119, 109, 255);
    public Color32 activeLabelColor = new Color32(163, 141, 101, 255);

    public Color32 deactiveBgColor = new Color32(170, 170, 170, 255);
    public Color32 activeBgColor = new Color32(255, 255, 255, 255);

    /// <summary>
    /// This list is shared by all instances; buttons flagged isRetButton add themselves in OnEnable
    /// and remove themselves in OnDisable.
    /// </summary>
    public static List<GameObject> retButtonGo = new List<GameObject>();
    public bool isRetButton;

    public void Deactivate()
    {
        // Without the collider the button gets no clicks; the button and scale components are
        // turned off too, so no press effects play.
        collider.enabled = false;

        btnCom.enabled = false;
        btnScaleCom.enabled = false;

        label.color = deactiveLabelColor;

        bgSprite.color = deactiveBgColor;
    }

    public void Activate()
    {
        collider.enabled = true;

        btnCom.enabled = true;
        btnScaleCom.enabled = true;

        label.color = activeLabelColor;

        bgSprite.color = activeBgColor;
    }

    public bool IsActive()
    {
        // Returns true only while the object is active and its collider is on, which Deactivate
        // turns off.
        return gameObject.active && collider.enabled;
    }

    public string LabelText
    {
        get
        {
            return label.text;
        }

        set
        {
            label.text = value;

            // Labels longer than three characters are squeezed horizontally; e.g. a four-character
            // label gets an x scale of 30 instead of 38.
            if (value.Length > 3)
                label.transform.localScale = new Vector3(30, 38, 1);
            else
                label.transform.localScale = new Vector3(38, 38, 1);
        }
    }

    void OnEnable()
    {
        if (isRetButton)
            retButtonGo.Add(gameObject);
    }

    void OnDisable()
    {
        if (isRetButton)
            retButtonGo.Remove(gameObject);
    }
}
