/*
 * Shows one floating text bubble. Runs of digits can optionally be coloured green. A position and
 * alpha animation then plays over all child widgets, and after 1.5 seconds the bubble hides itself
 * and goes back to the prototype pool.
 */
using UnityEngine;
using System.Collections;

public class BubbleTextControl : MonoBehaviour
{
    public LabelOutlineControl labelOutlineCom;
    public UILabel label;
    public PositionControl positionControl;
    public MultiAlphaControl multiAlphaControl;

    public bool debugMode;

    public void Show(string text, bool alterNumColor)
    {
        // 将数字上色
        if (alterNumColor)
        {
            System.Text.RegularExpressions.Regex r = new System.Text.RegularExpressions.Regex("[0-9]+");
            var mc = r.Matches(text);
            int startIndex;
            for (int i = 0; i < mc.Count; i++)
            {
                // 由于这两个字符串不占内容，所以所引应该加上额外内容
                startIndex = mc[i].Index + (UIInfo.LabelColorGreen.Length + 3) * i;
                // The closing tag goes in first, so inserting the opening tag before it does not
                // shift its position.
                text = text.Insert(startIndex + mc[i].Length, "[-]");
                text = text.Insert(startIndex, UIInfo.LabelColorGreen);
            }
        }

        // Cancels a pending DelayHide from an earlier Show, so a reused bubble is not hidden or
        // pooled while it is displaying.
        StopAllCoroutines();

        label.text = text;
        labelOutlineCom.text = text;
        // Inactive children are included, because the bubble itself may still be inactive at this
        // point.
        multiAlphaControl.widgets = transform.GetComponentsInChildren<UIWidget>(true);

        // Stopping both animations first makes them restart from the beginning.
        positionControl.Stop();
        multiAlphaControl.Stop();

        NGUITools.SetActive(gameObject, true);
        positionControl.Play();
        multiAlphaControl.Play();

        StartCoroutine(DelayHide());
    }

    IEnumerator DelayHide()
    {
        yield return new WaitForSeconds(1.5f);
        NGUITools.SetActive(gameObject, false);

        UIPrototypeManager.Instance().ReturnGameObject(E_PrototypeType.BubbleText, gameObject);
    }

    void OnGUI()
    {
        if (debugMode)
        {
            if (GUI.Button(new Rect(Screen.width - 50, Screen.height - 50, 50, 50), "Test"))
            {
                Show("slsjd;askjd", true);
            }
        }
    }
}
