/*
 * Draws an outline around an NGUI label by placing four copies of it one depth step behind. Each
 * copy is shifted by outLineWidth in one of the four directions and tinted with outlineColor. The
 * copies are created lazily: the text setter runs Init the first time it is called, and Start
 * pushes the label's current text through that setter. Assigning text is therefore the way to keep
 * the label and its outline in step, and the label field must be set before that first assignment.
 */
using UnityEngine;

[AddComponentMenu("NGUI/UI/LabelOutlineControl")]
public class LabelOutlineControl : MonoBehaviour {
    public UILabel label;

    UILabel labelOutline1;
    UILabel labelOutline2;
    UILabel labelOutline3;
    UILabel labelOutline4;

    public Color32 outlineColor;

    public int outLineWidth;

    void Start()
    {
        if (label != null)
        {
            text = label.text;
        }
    }
    public void Init()
    {
        if (label != null)
        {
            enabled = false;
            labelOutline1 = (Instantiate(label.gameObject) as GameObject).GetComponent<UILabel>();
            labelOutline1.transform.parent = label.transform.parent;
            labelOutline1.transform.localScale = label.transform.localScale;
            // The copy starts with the label's depth, so decrementing it draws the copy behind the
            // original.
            labelOutline1.depth--;

            labelOutline2 = (Instantiate(label.gameObject) as GameObject).GetComponent<UILabel>();
            labelOutline2.transform.parent = label.transform.parent;
            labelOutline2.transform.localScale = label.transform.localScale;
            labelOutline2.depth--;

            labelOutline3 = (Instantiate(label.gameObject) as GameObject).GetComponent<UILabel>();
            labelOutline3.transform.parent = label.transform.parent;
            labelOutline3.transform.localScale = label.transform.localScale;
            labelOutline3.depth--;

            labelOutline4 = (Instantiate(label.gameObject) as GameObject).GetComponent<UILabel>();
            labelOutline4.transform.parent = label.transform.parent;
            labelOutline4.transform.localScale = label.transform.localScale;
            labelOutline4.depth--;

            // Copies are placed around the label's current position; moving the label later needs
            // this setter again.
            localPosition = label.transform.localPosition;

            labelOutline1.color = outlineColor;
            labelOutline2.color = outlineColor;
            labelOutline3.color = outlineColor;
            labelOutline4.color = outlineColor;
            enabled = true;
        }
    }

    public string text
    {
        set
        {
            if (labelOutline1 == null)
            {
                Init();
            }
            label.text = value;
            // Copies get the text with its color info removed, so they show only in outlineColor.
            labelOutline1.text = UIUtil.RemoveColorInfo(value);
            labelOutline2.text = UIUtil.RemoveColorInfo(value);
            labelOutline3.text = UIUtil.RemoveColorInfo(value);
            labelOutline4.text = UIUtil.RemoveColorInfo(value);
        }
    }

    /// <summary>
    /// Only valid after Init. For example, width 2 and a label at (10, 5) put the copies at (12,
    /// 5), (10, 7), (8, 5) and (10, 3).
    /// </summary>
    public Vector3 localPosition
    {
        set
        {
            labelOutline1.transform.localPosition = new Vector3(value.x + outLineWidth, value.y, value.z);
            labelOutline2.transform.localPosition = new Vector3(value.x, value.y + outLineWidth, value.z);
            labelOutline3.transform.localPosition = new Vector3(value.x - outLineWidth, value.y, value.z);
            labelOutline4.transform.localPosition = new Vector3(value.x, value.y - outLineWidth, value.z);
        }
    }
}
