/*
 * Switches a text field between a bitmap-font label and a system-font label, together with their
 * matching input components and colliders, choosing in Awake from mEnableSysFont. Text is written
 * to both labels so either can be shown. Empty text hides the object by scaling it close to zero.
 */
using UnityEngine;

class SysFontControl : MonoBehaviour
{
    public UILabel bmpFontLabel;
    public UISysFontLabel sysFontLabel;

    public UISysInput sysInput;
    public UIInput input;


    /// <summary>
    /// Nothing in this class changes this flag after initialization, so Awake takes the system-font
    /// branch.
    /// </summary>
    bool mEnableSysFont = true;

    void Awake()
    {
        if (!mEnableSysFont)
        {
            bmpFontLabel.enabled = true;
            sysFontLabel.enabled = false;

            if (input != null)
            {
                input.enabled = true;
                // Colliders are toggled together with the input components, so only the active
                // input receives touches.
                input.GetComponent<Collider>().enabled = true;
            }

            if (sysInput != null)
            {
                sysInput.enabled = false;
                sysInput.GetComponent<Collider>().enabled = false;
            }
        }
        else
        {
            bmpFontLabel.enabled = false;
            sysFontLabel.enabled = true;

            if (input != null)
            {
                input.enabled = false;
                input.GetComponent<Collider>().enabled = false;
            }

            if (sysInput != null)
            {
                sysInput.enabled = true;
                sysInput.GetComponent<Collider>().enabled = true;
            }
        }
    }

    public string text
    {
        get
        {
            if (!mEnableSysFont)
            {
                return bmpFontLabel.text;
            }
            else
            {
                return sysFontLabel.Text;
            }
        }

        set
        {
            // Both labels receive the text, keeping them in step whichever one is visible.
            bmpFontLabel.text = value;
            sysFontLabel.Text = value;

            if (string.IsNullOrEmpty(value))
            {
                // Null or empty text collapses the whole object rather than leaving an empty box.
                transform.localScale = UIInfo.closeToZero;
            }
            else
            {
                transform.localScale = Vector3.one;
            }
        }
    }

    public int textHeight
    {
        get
        {
            int height = 0;
            // The height always comes from the bitmap label's size times its scale, e.g. a
            // relative height of 1 at scale 24 gives 24, even while the system-font label is
            // shown.
            height = Mathf.RoundToInt(bmpFontLabel.relativeSize.y * bmpFontLabel.gameObject.transform.localScale.y);
            return height;
        }
    }
}
