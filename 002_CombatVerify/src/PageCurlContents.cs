/*
 * Passes NGUI press, drag and click messages from one side of a book to its PageCurlPanel, tagged
 * with that side, and fires a click callback once per enable.
 */
using UnityEngine;

public class PageCurlContents : MonoBehaviour {

    public UIEventListener.VoidDelegate callback;
    public bool right = true;
    public PageCurlPanel pageCurlPanel;
    private bool draging = false;
    public bool enableClickAction = false;

    void Awake()
    {
        if(pageCurlPanel == null)
        {
            pageCurlPanel = NGUITools.FindInParents<PageCurlPanel>(gameObject);
        }
    }

    public void OnPress(bool pressed)
    {
        if(enabled && NGUITools.GetActive(gameObject))
        {
            // A press always reaches the panel and clears the drag flag, but a release is passed
            // on only if a drag happened since that press.
            if(pressed)
            {
                pageCurlPanel.Press(pressed, right);
                draging = false;
            }
            else if(draging)
            {
                pageCurlPanel.Press(pressed, right);
            }
        }
    }

    public void OnDrag(Vector2 delta)
    {
        if(enabled && NGUITools.GetActive(gameObject))
        {
            draging = true;
            pageCurlPanel.Drag(delta, right);
        }
    }

    private void OnClick()
    {
        if(draging)
        {
            return;
        }
        if(enableClickAction && callback != null)
        {
            // The flag is cleared before the call so only one click is delivered; OnEnable sets it
            // again.
            enableClickAction = false;
            callback(gameObject);
        }
    }

    void OnEnable() 
    { 
        enableClickAction = true; 
    }
}
