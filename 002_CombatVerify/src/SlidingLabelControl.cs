/*
 * Sets up a horizontal scroll for a label clipped by a panel, so the text travels from beyond one
 * side of the clip area to beyond the other.
 */
using UnityEngine;

public class SlidingLabelControl : MonoBehaviour
{
    public UIPanel panel;
    public UILabel label;
    public PositionControl positionControl;

    public void Init(string text)
    {
        label.text = text;
        OnEnable();
    }


    void OnEnable()
    {
        // For example, a 300-wide label in a 200-wide clip range gives absWidth 250, so it slides
        // from x 250 to x -250. Init calls this after changing the text so the distances match the
        // new width.
        float labelWidth = label.relativeSize.x * label.transform.localScale.x;
        float panelWidth = panel.clipRange.z;
        float absWidth = Mathf.Abs(labelWidth + panelWidth) / 2;
        positionControl.to.x = -absWidth;
        positionControl.from.x = absWidth;
    }
}
