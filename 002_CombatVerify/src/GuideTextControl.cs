/*
 * Shows plain guide text: Init sets the label and typewriter to the same string and centres the
 * label by its measured size.
 */
using UnityEngine;

public class GuideTextControl : GuideDisplayBaseControl
{ 
    public UILabel label;
    public GuideTextControl()
    {
        
    }
    public void Init(string text)
    {
        // Multi-line text gets a run of leading spaces before it is displayed.
        if (text.Contains("\n"))
        {
            text = "       " + text;
        }
        label.text = text;
        typewriteControl.text = text;
        int width = Mathf.RoundToInt(label.relativeSize.x * label.gameObject.transform.localScale.x);
        int height = Mathf.RoundToInt(label.relativeSize.y * label.gameObject.transform.localScale.y);
        
        label.transform.localPosition = Vector3.zero;
        label.transform.Translate(-width / 2, height / 2, -50);
    }
}
