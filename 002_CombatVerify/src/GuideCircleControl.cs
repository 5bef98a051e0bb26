/*
 * Places a circle over a target's local x and y and lays out a text bubble with an arrow beside
 * it. Init sets the label and typewriter text, measures the label, centres it and sizes the
 * background to the label width plus WidthAdjust. Targets with x at or below zero get the bubble
 * on their right, with the arrow at its left edge. Other targets get the mirror image.
 */
using UnityEngine;

public class GuideCircleControl : GuideDisplayBaseControl
{
    public Transform circleTf;
    public UILabel label;
    public Transform arrowTf;
    public Transform arrowSpriteTf;
    public Transform bgTf;
    public Transform flagTf;
    public const int WidthAdjust = 90;
    public GuideCircleControl()
    {
        
    }
    public void Init(Transform target, GuideControlBase.Direction direction, string text)
    {
        circleTf.localPosition = new Vector3(target.localPosition.x, target.localPosition.y, 0);
        
        label.text = text;
        typewriteControl.text = text;


        int width = Mathf.RoundToInt(label.relativeSize.x * label.gameObject.transform.localScale.x);
        int height = Mathf.RoundToInt(label.relativeSize.y * label.gameObject.transform.localScale.y);
        
        label.transform.localPosition = Vector3.zero;
        // Moves the label half its measured width left, half its height up and -50 in z. The
        // halves use integer division, so a width of 201 gives 100.
        label.transform.Translate(-width / 2, height / 2, -50);

        //比较
        if (target.localPosition.x <= 0)//如果在左侧
        {
            bgTf.localScale = new Vector3(width + WidthAdjust, 98);

            arrowTf.localPosition = new Vector3(-bgTf.localScale.x / 2 + 5, 0);
            arrowTf.eulerAngles = Vector3.zero;
            // Example: with a background 290 wide, an arrow sprite x scale of 20 and target x
            // -100, x = -100 + 160 + 5 + RoundToInt(145 + 20) = 230.
            int x = (int)target.localPosition.x+160+5+Mathf.RoundToInt(bgTf.localScale.x/2+arrowSpriteTf.localScale.x);
            flagTf.transform.localPosition = new Vector3(x, target.localPosition.y, -100);
        }
        else
        {
            bgTf.localScale = new Vector3(width + WidthAdjust, 98);

            arrowTf.localPosition = new Vector3(bgTf.localScale.x / 2 - 5, 0);
            arrowTf.eulerAngles = new Vector3(0, 0, 180);
            int x = (int)target.localPosition.x - (160+5+Mathf.RoundToInt(bgTf.localScale.x / 2 + arrowSpriteTf.localScale.x));
            flagTf.transform.localPosition = new Vector3(x, target.localPosition.y, -100);
        }
        
    }
}
