/*
 * Swaps a sprite between its normal and pressed names as NGUI reports press and release on this
 * object.
 */
using UnityEngine;

public class ButtonPressControl : MonoBehaviour {
    public string normalSpriteName;
    public string pressSpriteName;

    public UISprite sprite;

    void OnPress(bool isPress)
    {
        if (isPress)
            sprite.spriteName = pressSpriteName;
        else
            sprite.spriteName = normalSpriteName;
    }
}
