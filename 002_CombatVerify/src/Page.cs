/*
 * Manages the fading widgets on one side of a page-turn view. It sets or replays the alpha of
 * every MultiAlphaControl under controlledTransform. It also captures its widget's screen area
 * into a texture that the page keeps, and destroys that texture on the next capture or when the
 * page is disabled.
 */
using UnityEngine;

public class Page : MonoBehaviour
{
    public bool right;

    public UIWidget widget;

    public Transform controlledTransform;

    public void SetAlpha(float value)
    {
        // Passing true also collects controls on inactive children. A value of exactly 1 restores
        // each control's own to value instead of forcing full opacity.
        MultiAlphaControl[] ass= controlledTransform.GetComponentsInChildren<MultiAlphaControl>(true);
        foreach (MultiAlphaControl ma in ass)
        {
            if (value == 1.0)
            {
                ma.alpha = ma.to;
            }
            else
            {
                ma.alpha = value;
            }
        }
    }

    public void TweenShowControlledWidgets()
    {
        MultiAlphaControl[] ass = controlledTransform.GetComponentsInChildren<MultiAlphaControl>(true);
        foreach (MultiAlphaControl ma in ass)
        {
            ma.ReInitWidgets();
            ma.Play(true);
        }
    }

    private Texture2D mScreenShotImage;

    public Texture2D ScreenShot()
    {
        GC();
        Rect rect = NGUIToolsExt.CalWidgetScreenRect(UICamera.currentCamera, widget);
        mScreenShotImage = new Texture2D((int)rect.width, (int)rect.height, TextureFormat.RGB24, false);
        // ReadPixels copies from the current render target, so this must run after the frame is
        // drawn; PageCurlPanel calls it after WaitForEndOfFrame.
        mScreenShotImage.ReadPixels(rect, 0, 0);
        mScreenShotImage.Apply();

        return mScreenShotImage;
    }
    private void OnEnable()
    {
        TweenShowControlledWidgets();
    }
    private void OnDisable()
    {
        GC();
    }

    private void GC()
    {
        if (mScreenShotImage != null)
        {
            Destroy(mScreenShotImage);
            mScreenShotImage = null;
        }
    }
}
