/*
 * Marks one sprite of a set as active: setting activeIndex gives every sprite normalName, then the
 * chosen one activeName, and makes all of them pixel-perfect.
 */
using UnityEngine;

public class IndicatorControl : MonoBehaviour {

    public string normalName;
    public string activeName;
    public UISprite[] sprites;

    public int activeIndex
    {
        set
        {
            foreach(UISprite sprite in sprites)
            {
                sprite.spriteName = normalName;
            }
            sprites[value].spriteName = activeName;

            foreach (UISprite sprite in sprites)
            {
                sprite.MakePixelPerfect();
            }
        }
    }
}
