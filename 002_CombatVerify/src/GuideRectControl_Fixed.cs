/*
 * Shows a rectangle and text flag over a fixed area given as Bounds, using the same flag layout as
 * GuideRectControl but with no per-frame tracking. Init uses the bounds size as the rectangle's
 * local scale and the bounds centre as its local position, so the Bounds must already be in the
 * space of the rectangle's parent. The label, the background and the four direction cases follow
 * the same formulas. A Direction that matches no case leaves the arrow and flag in place.
 */
using UnityEngine;

//static rect
public class GuideRectControl_Fixed : GuideDisplayBaseControl
{
    public Transform rectTf;
    public UILabel flagLabel;
    public Transform flagArrowTf;
    public Transform arrowSpriteTf;
    public Transform flagBgTf;
    public Transform flagTf;
    public const int WidthAdjust = 90;
    GuideControlBase.Direction mDirection;

    public GuideRectControl_Fixed()
    {
        
    }
    public void Init(Bounds b,GuideControlBase.Direction direction, string text)
    {
        rectTf.localScale = new Vector3(b.size.x, b.size.y, 1);
        // The whole centre, z included, becomes the local position.
        rectTf.localPosition = b.center;
        

        flagLabel.text = text;
        typewriteControl.text = text;


        int width = Mathf.RoundToInt(flagLabel.relativeSize.x * flagLabel.gameObject.transform.localScale.x);
        int height = Mathf.RoundToInt(flagLabel.relativeSize.y * flagLabel.gameObject.transform.localScale.y);

        // A label 200 wide gives a background of 290 by 98.
        flagBgTf.localScale = new Vector3(width + WidthAdjust, 98);

        flagLabel.transform.localPosition = Vector3.zero;
        flagLabel.transform.Translate(-width / 2, height / 2, -50);

        mDirection = direction;
        //比较
        switch (direction)
        {
            // Example for Left: rectangle at x 10 and 60 wide, background 290, arrow sprite x
            // scale 20 gives x = 10 - (30 + 165) = -185, placed at -180.
            case GuideControlBase.Direction.Left:
                flagArrowTf.localPosition = new Vector3(flagBgTf.localScale.x / 2 - 5, 0);
                flagArrowTf.eulerAngles = new Vector3(0, 0, 180);
                int x = (int)rectTf.localPosition.x - ((int)(rectTf.localScale.x / 2) + Mathf.RoundToInt(flagBgTf.localScale.x / 2 + arrowSpriteTf.localScale.x));
                flagTf.transform.localPosition = new Vector3(x + 5, rectTf.localPosition.y, -160);
                break;
            case GuideControlBase.Direction.Right:
                flagArrowTf.localPosition = new Vector3(-flagBgTf.localScale.x / 2 + 5, 0);
                flagArrowTf.eulerAngles = Vector3.zero;
                x = (int)rectTf.localPosition.x + (int)(rectTf.localScale.x / 2) + Mathf.RoundToInt(flagBgTf.localScale.x / 2 + arrowSpriteTf.localScale.x);
                flagTf.transform.localPosition = new Vector3(x - 5, rectTf.localPosition.y, -160);
                break;
            // Top adds a gap of 30: rectangle at y 0 and 100 high, background 98, arrow sprite y
            // scale 20 gives 0 + 50 + 30 + 69 = 149.
            case GuideControlBase.Direction.Top:
                flagArrowTf.localPosition = new Vector3(0, -flagBgTf.localScale.y / 2 + 5);
                flagArrowTf.eulerAngles = new Vector3(0, 0, 90);
                int y = (int)rectTf.localPosition.y + (int)(rectTf.localScale.y / 2) + 30 + Mathf.RoundToInt(flagBgTf.localScale.y / 2 + arrowSpriteTf.localScale.y);
                flagTf.transform.localPosition = new Vector3(rectTf.localPosition.x, y, -160);
                break;
            case GuideControlBase.Direction.Down:
                flagArrowTf.localPosition = new Vector3(0, -(-flagBgTf.localScale.y / 2 + 5));
                flagArrowTf.eulerAngles = new Vector3(0, 0, -90);
                y = (int)rectTf.localPosition.y - (int)(rectTf.localScale.y / 2) - 30 - Mathf.RoundToInt(flagBgTf.localScale.y / 2 + arrowSpriteTf.localScale.y);
                flagTf.transform.localPosition = new Vector3(rectTf.localPosition.x, y, -160);
                break;

        }        
    }
}
