/*
 * A chain step plays a slideshow in which each slide takes its sprite name, sprite scale and
 * typewriter text from three lists at the same index. Show turns on the collider and panel and
 * plays slide 0. Each click while the typewriter is idle plays the next slide. A click after the
 * last slide closes the control and shows nextGuideControl. Example: with three slides, Show plays
 * slide 0, two clicks play slides 1 and 2, and the third click closes it.
 */
using UnityEngine;

class PlayPPTGuideControl : GuideChainControl
{
    public UISprite sprite;

    public UIPanel panel;

    public TypewriteControl typewriteControl;

    public System.Collections.Generic.List<string> spriteNames;

    public System.Collections.Generic.List<string> texts;

    public System.Collections.Generic.List<Vector3> spriteSizes;

    public int width = 850;
    public int height = 500;

    /// <summary>
    /// The collider and panel stay off until Show, so the slideshow neither shows nor takes clicks
    /// before then.
    /// </summary>
    void Awake()
    {
        collider.enabled = false;
        panel.enabled = false;
    }

    public int index;
    /// <summary>
    /// This is a new private method, not an override of the virtual OnClick, so the router check in
    /// GuideChainControl does not apply here.
    /// </summary>
    void OnClick()
    {
        // Clicks while text is still typing are ignored, so a slide cannot be skipped mid-line.
        if (typewriteControl.isPlaying)
            return;
        // index always points at the next slide, so it equals the count only after the last slide
        // has played; texts and spriteSizes must be at least as long as spriteNames.
        if (index == spriteNames.Count)
        {
            if (nextGuideControl != null)
            {
                nextGuideControl.Show();
            }
            collider.enabled = false;
            panel.enabled = false;
            NGUITools.SetActive(gameObject, false);
        }
        else
        {
            sprite.spriteName = spriteNames[index];
            sprite.transform.localScale = spriteSizes[index];
            typewriteControl.text = texts[index];
            typewriteControl.SetCenter();
            typewriteControl.Play();
            index++;
        }
    }

    public override void Show()
    {
        collider.enabled = true;
        panel.enabled = true;
        index = 0;
        sprite.spriteName = spriteNames[index];
        sprite.transform.localScale = spriteSizes[index];
        typewriteControl.text = texts[index];
        typewriteControl.SetCenter();
        typewriteControl.Play();
        index++;
    }

    public override void Test()
    {
        Show();
    }
}
