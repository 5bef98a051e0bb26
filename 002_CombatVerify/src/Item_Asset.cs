/*
 * Marks an input field as normal, in error or accepted by switching the border colour, warning
 * label and check sprite. Enabling the object resets it to normal.
 */
using UnityEngine;

class Item_Asset : MonoBehaviour {

    public UISprite rightSprite;
    public UISprite borderSprite;
    public UILabel warningLabel;

    void OnEnable()
    {
        state = State.Normal;

    }
    /// <summary>
    /// Write-only; Error turns the border red and shows the warning, Right shows the check sprite,
    /// and any other value changes nothing.
    /// </summary>
    public State state
    {
        set
        {
            switch (value)
            {
                case State.Normal:
                    borderSprite.color = Color.white;
                    warningLabel.enabled = false;
                    rightSprite.enabled = false;
                    break;
                case State.Error:
                    borderSprite.color = Color.red;
                    warningLabel.enabled = true;
                    rightSprite.enabled = false;
                    break;
                case State.Right:
                    borderSprite.color = Color.white;
                    warningLabel.enabled = false;
                    rightSprite.enabled = true;
                    break;
                default:
                    break;
            }

            
        }
    }

    /// <summary>
    /// Sets the warning text only; whether it shows depends on state.
    /// </summary>
    public string text
    {
        set
        {
            warningLabel.text = value;
        }
    }

    public enum State
    {
        Normal,
        Error,
        Right,

    }
}
