/*
 * Aligns a draggable NGUI content area inside its panel's visible region, either along one edge or
 * centered. When the grid, panel and draggable panel are unassigned, Awake finds them on the same
 * object. If Awake fetches the grid itself, it also reapplies the configured alignment each time
 * the grid finishes repositioning. Restrict first clamps the stored range size to the smaller of
 * content and panel, then moves the range center so that one range edge meets the matching panel
 * edge. RestrictWithinRange then shifts the content so its bounds edge matches that range edge,
 * with restrictRange as the state shared by both steps.
 */
using UnityEngine;

public class RestrictControl : MonoBehaviour
{
    /// <summary>
    /// Edge of the range that RestrictWithinRange lines the content bounds up against; it has no
    /// combined corner, so TopLeft is done as two passes.
    /// </summary>
    public enum AnchorType
    {
        Left,
        Right,
        Top,
        Down,
    }

    /// <summary>
    /// Center-prefixed values center content that is smaller than the panel on that axis, and
    /// otherwise align it to the named edge.
    /// </summary>
    public enum RestrictType
    {
        Left,
        Right,
        CenterAndLeft,
        CenterAndRight,
        Top,
        Down,
        CenterAndTop,
        CenterAndDown,
        TopLeft,
    }

    /// <summary>
    /// If left empty in the inspector, it is fetched in Awake and only then given the reposition
    /// callback; a grid assigned in the inspector gets no callback.
    /// </summary>
    public UISortGrid sortGrid;
    public UIRestrictDraggablePanel restrictDraggablePanel;
    public UIPanel panel;

    public RestrictType restrictType;

    void Awake()
    {
        if (sortGrid == null)
        {
            sortGrid = GetComponent<UISortGrid>();
            if (sortGrid != null)
            {
                sortGrid.onRepositionFinished = delegate()
                {
                    Restrict(restrictType);
                };
            }
        }

        if (panel == null)
        {
            panel = transform.GetComponent<UIPanel>();
        }

        if (restrictDraggablePanel == null)
        {
            restrictDraggablePanel = transform.GetComponent<UIRestrictDraggablePanel>();
        }
    }

    /// <summary>
    /// Reapplies restrictType on demand, for content changes that do not go through a grid
    /// reposition.
    /// </summary>
    public void ReCalRestrictRange()
    {
        Restrict(restrictType);
    }

    /// <summary>
    /// Vectors here use NGUI clip-range layout: x,y center, z width, w height. Width and height
    /// become the smaller of content and panel, so content 300 wide in a 400 panel gives z = 300,
    /// and content 500 wide gives z = 400. When the sizes are equal, neither branch runs and the
    /// previous value stays.
    /// </summary>
    void CalculateRestrictRange()
    {
        var panelArea = new Vector4();
        // Without clipping, clipRange does not describe the visible area, so the panel's screen
        // range under the 2D UI camera is used instead.
        if (panel.clipping == UIDrawCall.Clipping.None)
        {
            panelArea = NGUIToolsExt.GetRelativeScreenRange(UIInfo.Instance().D2UICamera, transform);
        }
        else
        {
            panelArea = panel.clipRange;
        }

        var gridArea = NGUIMath.CalculateRelativeWidgetBounds(restrictDraggablePanel.transform);

        if (gridArea.size.x < panelArea.z)
        {
            restrictDraggablePanel.restrictRange.z = gridArea.size.x;
        }

        if (gridArea.size.y < panelArea.w)
        {
            restrictDraggablePanel.restrictRange.w = gridArea.size.y;
        }

        if (gridArea.size.x > panelArea.z)
        {
            restrictDraggablePanel.restrictRange.z = panelArea.z;
        }

        if (gridArea.size.y > panelArea.w)
        {
            restrictDraggablePanel.restrictRange.w = panelArea.w;
        }
    }

    void Restrict(RestrictType type)
    {
        // The range size must be settled first, because the edge formulas below use
        // restrictRange.z and w.
        CalculateRestrictRange();

        var panelArea = new Vector4();
        // Unclipped panels get their screen range written into clipRange, so the later reads of
        // clipRange, including the Center checks, see real values.
        if (panel.clipping == UIDrawCall.Clipping.None)
        {
            panel.clipRange = NGUIToolsExt.GetRelativeScreenRange(UIInfo.Instance().D2UICamera, transform);
        }

        panelArea = panel.clipRange;
        // Vector4 is a struct, so this holds the range as it was before the case below changes it.
        var scrollViewTarget = restrictDraggablePanel.restrictRange;
        switch (type)
        {
            // The new center becomes panelArea.x + (panel width - range width) / 2, putting the
            // range's right edge on the panel's right edge; with panel center 0, width 400 and
            // range width 300, that gives center 50 and right edge 200.
            case RestrictType.Right:
                {
                    restrictDraggablePanel.restrictRange.x += (panelArea.z - scrollViewTarget.z) / 2.0f
                                                              - (scrollViewTarget.x - panelArea.x);
                    RestrictWithinRange(AnchorType.Right);
                }
                break;
            // Mirror of Right: the center becomes panelArea.x - (panel width - range width) / 2,
            // so the left edges meet, here at center -50 with left edge -200.
            case RestrictType.Left:
                {
                    restrictDraggablePanel.restrictRange.x -= (panelArea.z - scrollViewTarget.z) / 2.0f
                                                              + (scrollViewTarget.x - panelArea.x);
                    RestrictWithinRange(AnchorType.Left);
                }
                break;
            case RestrictType.CenterAndLeft:
                {
                    // Content narrower than the panel is centered: the range center goes on the
                    // panel center, and since the range width equals the content width, aligning
                    // the left edge afterwards centers the content.
                    if (restrictDraggablePanel.bounds.size.x < panel.clipRange.z)
                    {
                        restrictDraggablePanel.restrictRange.x = panelArea.x;
                    }
                    else
                    {
                        restrictDraggablePanel.restrictRange.x -= (panelArea.z - scrollViewTarget.z) / 2.0f
                                                                  + (scrollViewTarget.x - panelArea.x);
                    }
                    RestrictWithinRange(AnchorType.Left);
                }
                break;
            case RestrictType.CenterAndRight:
                {
                    // Same centering test as CenterAndLeft, falling back to right alignment.
                    if (restrictDraggablePanel.bounds.size.x < panel.clipRange.z)
                    {
                        restrictDraggablePanel.restrictRange.x = panelArea.x;
                    }
                    else
                    {
                        restrictDraggablePanel.restrictRange.x += (panelArea.z - scrollViewTarget.z) / 2.0f
                                                                  - (scrollViewTarget.x - panelArea.x);
                    }
                    RestrictWithinRange(AnchorType.Right);
                }
                break;
            // Vertical counterpart of Right using y and w, so the range's top edge meets the
            // panel's top.
            case RestrictType.Top:
                {
                    restrictDraggablePanel.restrictRange.y += (panelArea.w - scrollViewTarget.w) / 2.0f
                                                              - (scrollViewTarget.y - panelArea.y);
                    RestrictWithinRange(AnchorType.Top);
                }
                break;
            // Bottom edges meet, as Left does horizontally.
            case RestrictType.Down:
                {
                    restrictDraggablePanel.restrictRange.y -= (panelArea.w - scrollViewTarget.w) / 2.0f
                                                              + (scrollViewTarget.y - panelArea.y);
                    RestrictWithinRange(AnchorType.Down);
                }
                break;
            case RestrictType.CenterAndTop:
                {
                    // Same centering rule as CenterAndLeft, applied on the vertical axis.
                    if (restrictDraggablePanel.bounds.size.y < panel.clipRange.w)
                    {
                        restrictDraggablePanel.restrictRange.y = panelArea.y;
                    }
                    else
                    {
                        restrictDraggablePanel.restrictRange.y += (panelArea.w - scrollViewTarget.w) / 2.0f
                                                                  - (scrollViewTarget.y - panelArea.y);

                    }
                    RestrictWithinRange(AnchorType.Top);
                }
                break;
            case RestrictType.CenterAndDown:
                {
                    if (restrictDraggablePanel.bounds.size.y < panel.clipRange.w)
                    {
                        restrictDraggablePanel.restrictRange.y = panelArea.y;
                    }
                    else
                    {
                        restrictDraggablePanel.restrictRange.y -= (panelArea.w - scrollViewTarget.w) / 2.0f
                                                                  + (scrollViewTarget.y - panelArea.y);
                    }
                    RestrictWithinRange(AnchorType.Down);
                }
                break;
            // Each recursive call recomputes the range and moves the content, so the vertical move
            // finishes before the horizontal one starts.
            case RestrictType.TopLeft:
                {
                    Restrict(RestrictType.Top);
                    Restrict(RestrictType.Left);
                }
                break;
        }
    }

    /// <summary>
    /// Moves the content so one edge of its current bounds lands on the matching edge of
    /// restrictRange, changing only x for Left and Right and only y for Top and Down.
    /// </summary>
    public void RestrictWithinRange(AnchorType type)
    {
        restrictDraggablePanel.DisableSpring();
        var relative = new Vector3();

        // Despite the name, these are the content bounds relative to the draggable panel, not the
        // panel area.
        var panelArea = NGUIMath.CalculateRelativeWidgetBounds(restrictDraggablePanel.transform);

        switch (type)
        {
            case AnchorType.Left:
                {
                    // Left edge of the range; with range center -50 and width 300 it is -200, so
                    // bounds starting at -180 are moved by -20.
                    var offset = restrictDraggablePanel.restrictRange.x
                                 - restrictDraggablePanel.restrictRange.z / 2.0f;
                    relative.x = offset - panelArea.min.x;
                    restrictDraggablePanel.MoveRelative(relative);
                }
                break;
            case AnchorType.Right:
                {
                    var offset = restrictDraggablePanel.restrictRange.x +
                                 restrictDraggablePanel.restrictRange.z / 2.0f;
                    relative.x = offset - panelArea.max.x;
                    restrictDraggablePanel.MoveRelative(relative);
                }
                break;
            case AnchorType.Top:
                {
                    // Top edge of the range; the move puts the bounds' max.y there.
                    var offset = restrictDraggablePanel.restrictRange.y +
                                 restrictDraggablePanel.restrictRange.w / 2.0f;
                    relative.y = offset - panelArea.max.y;
                    restrictDraggablePanel.MoveRelative(relative);
                }
                break;
            case AnchorType.Down:
                {
                    var offset = restrictDraggablePanel.restrictRange.y -
                                 restrictDraggablePanel.restrictRange.w / 2.0f;
                    relative.y = offset - panelArea.min.y;
                    restrictDraggablePanel.MoveRelative(relative);
                }
                break;
        }
    }
}
