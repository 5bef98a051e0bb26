/*
 * A UITweener that animates a UISlider's value from the from value to the to value, as used by
 * SlideButton for its snap.
 */
using UnityEngine;

[RequireComponent(typeof(UISlider))]
public class SliderControl : UITweener
{
    UISlider slider;
	
	public float from;
	public float to = 1f;
	
	public UISlider Slider { get { if(slider == null) slider = GetComponent<UISlider>(); return slider; } }

    /// <summary>
    /// Linear blend of the two values, e.g. from 0 and to 1 at factor 0.25 gives 0.25.
    /// </summary>
    protected override void OnUpdate(float factor, bool isFinished) { Slider.sliderValue = from * (1 - factor) + to * factor; }

    static public SliderControl Begin(GameObject go, float duration, float targetValue)
    {
        SliderControl comp = UITweener.Begin<SliderControl>(go, duration);
        // Starts from the slider's current value, so a tween begun mid-drag continues from where
        // the thumb is.
        comp.from = comp.sliderValue;
		comp.to = targetValue;
		return comp;
	}
    
    public float sliderValue
    {
		get { return Slider.sliderValue; }
        // Setting the value also moves to, so a tween still running heads for the new value.
        set { Slider.sliderValue = value; to = value; }
	}
}
