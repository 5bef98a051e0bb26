/*
 * Turns a UISlider into an on/off switch. Releasing the thumb snaps the slider to the nearer end
 * over 0.2 s through SliderControl, swaps the background sprite, and reports the new state to
 * Callback.
 */
using UnityEngine;

public class SlideButton : MonoBehaviour
{
    public UISprite bgSprite;
    public UISlider slider;
    public SliderControl sliderCom;
    public GameObject slideThumbGo;
  
    public UIEventListener.BoolDelegate Callback;

    /// <summary>
    /// Setting State moves the slider and background at once, with no animation and no call to
    /// Callback.
    /// </summary>
    public bool State
    {
        set
        {
            if (value == true)
            {
                slider.sliderValue = 1;
                bgSprite.spriteName = "bg_btn_config3";
            }
            else
            {
                slider.sliderValue = 0;
                bgSprite.spriteName = "bg_btn_config2";
            }
        }
    }

    void Awake()
    {
        UIEventListener.Get(slideThumbGo).onPress = delegate(GameObject go, bool state)
        {
            // Only the release (state false) is handled; pressing down does nothing.
            if (!state)
            {
                // A release at exactly half counts as on: e.g. 0.5 snaps to 1, while 0.49 snaps to
                // 0.
                if (slider.sliderValue >= 0.5f)
                {
                    SliderControl.Begin(sliderCom.gameObject, 0.2f, 1);
                    bgSprite.spriteName = "bg_btn_config3";
                    if (Callback != null)
                    {
                        Callback(gameObject, true);
                    }
                   
                }
                else
                {
                    SliderControl.Begin(sliderCom.gameObject, 0.2f, 0);
                    bgSprite.spriteName = "bg_btn_config2";
                    if (Callback != null)
                    {
                        Callback(gameObject, false);
                    }
                }
            }
        };
    }
}
