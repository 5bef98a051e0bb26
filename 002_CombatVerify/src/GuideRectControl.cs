/*
 * Highlights a live UI target with a rectangle scaled to the target's size, plus a text flag with
 * an arrow on a chosen side, and follows the target each frame. Init stores the target and
 * direction, sizes the rectangle, fills the label and typewriter, sizes the flag background, and
 * places the arrow and flag. LateUpdate moves the rectangle onto the target's projected position
 * and then calls UpdateFlagTfPosition, which repeats Init's flag formulas for the stored
 * direction. Rectangle and flag are hidden while the target is inactive or off screen.
 */
using UnityEngine;

public class GuideRectControl : GuideDisplayBaseControl
{
    public Transform rectTf;
    public UILabel flagLabel;
    public Transform flagArrowTf;
    public Transform arrowSpriteTf;
    public Transform flagBgTf;
    public Transform flagTf;
    public const int WidthAdjust = 90;
    /// <summary>
    /// Side from the last Init call, reused by UpdateFlagTfPosition so the per-frame moves keep the
    /// flag on that side.
    /// </summary>
    GuideControlBase.Direction mDirection;

    /// <summary>
    /// Tracked by LateUpdate; once it is null, the whole popup deactivates itself.
    /// </summary>
    public Transform target;
    public GuideRectControl()
    {
        
    }

    void Start()
    {
        // When the text finishes typing the collider turns off, so this popup takes no clicks
        // until Show enables the collider again.
        typewriteControl.completionAction = () =>
            {
                this.GetComponent<Collider>().enabled=false;
            };
    }
    public void Init(Transform target, GuideControlBase.Direction direction, string text)
    {
        this.target = target;
        // The target's size in this object's space, used directly as the rectangle's scale.
        Vector2 size = target.GetRelativeSize(this.transform);
       
        rectTf.localScale = new Vector3(size.x, size.y,1);

        flagLabel.text = text;
        typewriteControl.text = text;


        int width = Mathf.RoundToInt(flagLabel.relativeSize.x * flagLabel.gameObject.transform.localScale.x);
        int height = Mathf.RoundToInt(flagLabel.relativeSize.y * flagLabel.gameObject.transform.localScale.y);

        // The background is the label width plus WidthAdjust, by a fixed height of 98, so a label
        // 200 wide gives 290.
        flagBgTf.localScale = new Vector3(width + WidthAdjust, 98);
        
        flagLabel.transform.localPosition = Vector3.zero;
        flagLabel.transform.Translate(-width / 2, height / 2, -50);

        mDirection = direction;
        //比较
        switch (direction)
        {
            // Puts the flag left of the rectangle, with the arrow 5 inside the background's right
            // edge and turned 180. Example: rectangle at x 0 and 100 wide, background 290, arrow
            // sprite x scale 20 gives x = 0 - (50 + RoundToInt(145 + 20)) = -215, placed at -210.
            case GuideControlBase.Direction.Left:
                flagArrowTf.localPosition = new Vector3(flagBgTf.localScale.x / 2 - 5, 0);
                flagArrowTf.eulerAngles = new Vector3(0, 0, 180);
                int x = (int)rectTf.localPosition.x - ((int)(rectTf.localScale.x / 2) + Mathf.RoundToInt(flagBgTf.localScale.x / 2 + arrowSpriteTf.localScale.x));
                flagTf.transform.localPosition = new Vector3(x+5, rectTf.localPosition.y, -160);
                break;
            // Mirror of Left. Here x is the variable declared in the Left case, because case
            // blocks share one scope. The same numbers give 215, placed at 210.
            case GuideControlBase.Direction.Right:
                flagArrowTf.localPosition = new Vector3(-flagBgTf.localScale.x / 2 + 5, 0);
                flagArrowTf.eulerAngles = Vector3.zero;
                x = (int)rectTf.localPosition.x + (int)(rectTf.localScale.x / 2) + Mathf.RoundToInt(flagBgTf.localScale.x / 2 + arrowSpriteTf.localScale.x);
                flagTf.transform.localPosition = new Vector3(x - 5, rectTf.localPosition.y,-160);
                break;
            // Puts the flag above with an extra gap of 30, and the arrow on the background's
            // bottom edge turned 90. Example: rectangle at y 0 and 100 high, background 98, arrow
            // sprite y scale 20 gives y = 0 + 50 + 30 + RoundToInt(49 + 20) = 149.
            case GuideControlBase.Direction.Top:
                flagArrowTf.localPosition = new Vector3(0, -flagBgTf.localScale.y / 2 + 5);
                flagArrowTf.eulerAngles = new Vector3(0, 0, 90);
                int y = (int)rectTf.localPosition.y + (int)(rectTf.localScale.y / 2) + 30 + Mathf.RoundToInt(flagBgTf.localScale.y / 2 + arrowSpriteTf.localScale.y);
                flagTf.transform.localPosition = new Vector3(rectTf.localPosition.x, y, -160);
                break;
            // Mirror of Top, with the arrow on the top edge turned -90; the same numbers give y =
            // -149. A Direction that matches no case leaves the arrow and flag where they were.
            case GuideControlBase.Direction.Down:
                flagArrowTf.localPosition = new Vector3(0, -(-flagBgTf.localScale.y / 2 + 5));
                flagArrowTf.eulerAngles = new Vector3(0, 0, -90);
                y = (int)rectTf.localPosition.y - (int)(rectTf.localScale.y / 2) - 30 - Mathf.RoundToInt(flagBgTf.localScale.y / 2 + arrowSpriteTf.localScale.y);
                flagTf.transform.localPosition = new Vector3(rectTf.localPosition.x, y, -160);
                break;

        }        
    }
    /// <summary>
    /// Repeats Init's flag positions without touching the arrow. These formulas must match Init's,
    /// or the flag jumps after the first frame.
    /// </summary>
    void UpdateFlagTfPosition()
    {
        switch (mDirection)
        {
            case GuideControlBase.Direction.Left:
                int x = (int)rectTf.localPosition.x - ((int)(rectTf.localScale.x / 2) + Mathf.RoundToInt(flagBgTf.localScale.x / 2 + arrowSpriteTf.localScale.x));
                flagTf.transform.localPosition = new Vector3(x+5, rectTf.localPosition.y, -160);
                break;
            case GuideControlBase.Direction.Right:
                x = (int)rectTf.localPosition.x + (int)(rectTf.localScale.x / 2) + Mathf.RoundToInt(flagBgTf.localScale.x / 2 + arrowSpriteTf.localScale.x);
                flagTf.transform.localPosition = new Vector3(x - 5, rectTf.localPosition.y, -160);
                break;
            case GuideControlBase.Direction.Top:
                int y = (int)rectTf.localPosition.y + (int)(rectTf.localScale.y / 2) + 30 + Mathf.RoundToInt(flagBgTf.localScale.y / 2 + arrowSpriteTf.localScale.y);
                flagTf.transform.localPosition = new Vector3(rectTf.localPosition.x, y, -160);
                break;
            case GuideControlBase.Direction.Down:
                y = (int)rectTf.localPosition.y - (int)(rectTf.localScale.y / 2) - 30 - Mathf.RoundToInt(flagBgTf.localScale.y / 2 + arrowSpriteTf.localScale.y);
                flagTf.transform.localPosition = new Vector3(rectTf.localPosition.x, y, -160);
                break;

        }
    }
    void LateUpdate()
    {
        if (this.enabled)
        {
            if (target != null)
            {
                if (target.active)
                {
                    // Viewport coordinates must lie strictly between 0 and 1 on both axes, so a
                    // target exactly on the screen edge counts as off screen.
                    Vector3 point = UIInfo.Instance().D2UICamera.WorldToViewportPoint(target.position);
                    if (point.x > 0 && point.x < 1 && point.y > 0 && point.y < 1)
                    {
                        if (!NGUITools.GetActive(flagTf.gameObject))
                        {
                            NGUITools.SetActive(flagTf.gameObject, true);
                        }
                        if (!NGUITools.GetActive(rectTf.gameObject))
                        {
                            NGUITools.SetActive(rectTf.gameObject, true);
                        }
                        // Zeroes this object's own offset, then converts the target's position
                        // into the space of the rectangle's parent.
                        transform.localPosition = Vector3.zero;
                        rectTf.localPosition = NGUIToolsExt.GetRelativeTargetPosition(UIInfo.Instance().D2UICamera, target, rectTf.parent);
                        UpdateFlagTfPosition();
                    }
                    else
                    {
                        NGUITools.SetActive(flagTf.gameObject, false);
                        NGUITools.SetActive(rectTf.gameObject, false);

                    }

                }
                else
                {
                    NGUITools.SetActive(flagTf.gameObject, false);
                    NGUITools.SetActive(rectTf.gameObject, false);
                }
            }
            else
            {
                NGUITools.SetActive(this.gameObject, false);
            }
        }
    }
    protected override void OnClick()
    {
        if (typewriteControl.isPlaying)
        {
            // A click while the text is still typing turns the collider off instead of reaching
            // clickAction.
            this.GetComponent<Collider>().enabled = false;
        }
        else
        {
            if (clickAction != null)
            {
                clickAction();
            }
        }
    }
}
