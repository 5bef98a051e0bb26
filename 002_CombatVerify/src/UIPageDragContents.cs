/*
 * Forwards NGUI press and drag messages on this object to the nearest UIPagePanel above it, which
 * is found at Start if not assigned.
 */
using UnityEngine;

public class UIPageDragContents : MonoBehaviour
{
    public UIPagePanel pagePanel;

    void Start()
    {
        if (pagePanel == null)
        {
            pagePanel = NGUITools.FindInParents<UIPagePanel>(gameObject);
        }
    }

    void OnPress(bool pressed)
    {
        // Without a panel in the parents, input is ignored.
        if (enabled && NGUITools.GetActive(gameObject) && pagePanel != null)
        {
            pagePanel.Press(pressed);
        }
    }

    void OnDrag(Vector2 delta)
    {
        if (enabled && NGUITools.GetActive(gameObject) && pagePanel != null)
        {
            pagePanel.Drag(delta);
        }
    }
}
