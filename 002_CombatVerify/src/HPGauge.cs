/*
 * Drives a floating HP bar with a shield overlay for one combatant. Awake builds the gauge and an
 * addition hint from prototypes under the shared hpGaugeNode, so neither is a child of this object
 * and Destroy removes both explicitly. InitValues sets current, shield and max values and snaps
 * the sliders. ChangeHp and AddShield tween them over 0.5 seconds, briefly show a hidden gauge and
 * spawn floating number text spread over up to three lines.
 */
using UnityEngine;
using System.Collections;


public class HPGauge : MonoBehaviour
{
    const int HPWidth = 60;
    const int MaxTextLine = 3;
    const int LineHeight = 30;
    GameObject hpGaugeGo;
    Vector3 position = Vector3.zero;
    int roleHeight = 80;
    AdditionHintControl additionHint;
    int mValue;
    /// <summary>
    /// The setter caps at mMaxValue, so MaxValue must be set first, as InitValues does.
    /// </summary>
    public int Value { get { return mValue; } set { mValue = value > mMaxValue ? mMaxValue : value; } }
    int mMaxValue;
    public int MaxValue { get { return mMaxValue; } set { mMaxValue = value; } }
    Transform mTranHp;
    UILabel hpLabel;
    /// <summary>
    /// Real time each text line was last used; a value below zero marks a line as free.
    /// </summary>
    float[] mTextStartTime = new float[MaxTextLine];
    SliderControl bloodSlider;
    SliderControl addedBloodSlider;
    private int addedValue;
    /// <summary>
    /// Any positive shield makes HP and shield share the bar's length.
    /// </summary>
    bool isProtected { get { return addedValue > 0; } }
    /// <summary>
    /// Static, so one flag turns position tracking on or off for every gauge at once.
    /// </summary>
    public static bool needUpdate = false;
    bool mHpVisible;

    public void SetHpVisible(bool visible)
    {
        NGUITools.SetActive(hpGaugeGo, visible);
        mHpVisible = visible;
    }

    public void SetType(int type)
    {
        additionHint.Type = type;
    }

    public void InitValues(int value, int addedValue, int maxValue, int roleHeight, int type)
    {
        if (maxValue == 0)
        {
            Debug.LogError("hp max value is 0");
        }
        mMaxValue = maxValue;
        Value = value;
        this.addedValue = addedValue;

        this.roleHeight = roleHeight;
        SetType(type);
        // The HP anchor must be found before UpdatePosition, which reads it.
        mTranHp = transform.FindChild("HP").transform;
        UpdatePosition();
        SetValues();
    }

    public void UpdatePosition()
    {
        var pos = UIUtil.GetRelativePositionInUICamera(mTranHp, hpGaugeGo.transform.parent);
        // Shifted left by 30, half of HPWidth; ShowText adds that half back so numbers line up
        // with the anchor.
        pos.x -= 30;
        hpGaugeGo.transform.localPosition = pos;
    }

    void Awake()
    {
        hpGaugeGo = UIPrototypeManager.Instance().GetGameObject(E_PrototypeType.Combat_HpGauge);
        hpGaugeGo.transform.parent = UIInfo.Instance().hpGaugeNode.transform;

        GameObject addi = UIPrototypeManager.Instance().GetGameObject(E_PrototypeType.Combat_AdditionHint);
        addi.transform.parent = UIInfo.Instance().hpGaugeNode.transform;
        additionHint = addi.GetComponent<AdditionHintControl>();
        // The gauge starts hidden; a tween or SetHpVisible shows it.
        NGUITools.SetActive(hpGaugeGo, false);

        bloodSlider = hpGaugeGo.transform.FindChild("blood").GetComponent<SliderControl>();
        addedBloodSlider = hpGaugeGo.transform.FindChild("addedBlood").GetComponent<SliderControl>();
        addedBloodSlider.sliderValue=0f;
    }

    void Update()
    {
        // While tracking is on, the gauge follows its anchor every frame and a visible addition
        // hint follows the gauge.
        if (needUpdate)
        {
            UpdatePosition();
            if(NGUITools.GetActive(additionHint.gameObject))
            {
                additionHint.poisition = hpGaugeGo.transform.localPosition;
            }
        }
    }

    /// <summary>
    /// Snaps both sliders with no tween. With a shield both share the denominator MaxValue plus
    /// shield: Value 60, Max 100, shield 20 give 80/120 = 0.67 for the shield and 60/120 = 0.5 for
    /// HP. Without a shield HP is 60/100 = 0.6 and the shield slider is 0.
    /// </summary>
    void SetValues()
    {
        float addedBloodValue;
        float bloodValue;
        if (isProtected)
        {
            addedBloodValue = (float)(addedValue + Value) / (MaxValue + addedValue);
            bloodValue = (float)Value / (MaxValue + addedValue);
        }
        else
        {
            addedBloodValue = 0.0f;
            bloodValue = (float)Value / MaxValue;
        }

        addedBloodSlider.sliderValue = addedBloodValue;
        bloodSlider.sliderValue = bloodValue;

    }

    void TweenValues()
    {
        float addedBloodValue;
        float bloodValue;
        if (isProtected)
        {
            addedBloodValue = (float)(addedValue + Value) / (MaxValue + addedValue);
            bloodValue = (float)Value / (MaxValue + addedValue);
        }
        else
        {
            addedBloodValue = 0.0f;
            bloodValue = (float)Value / MaxValue;
        }
        StopCoroutine("UpdateHp");
        StartCoroutine(UpdateHp(addedBloodValue, bloodValue));
    }

    IEnumerator UpdateHp(float targetAddedBloodValue, float targetBloodValue)
    {
        SliderControl.Begin(addedBloodSlider.gameObject, 0.5f, targetAddedBloodValue);
        SliderControl.Begin(bloodSlider.gameObject, 0.5f, targetBloodValue);

        NGUITools.SetActive(hpGaugeGo, true);


        // Keeps the gauge up for one second, past the 0.5 s tween, then hides it again unless
        // SetHpVisible(true) was called.
        yield return new WaitForSeconds(1f);

        if (!mHpVisible)
        {
            NGUITools.SetActive(hpGaugeGo, false);
        }
    }

    /// <summary>
    /// Delta may be negative; once the total shield is zero or below, isProtected turns false and
    /// the shield slider drops to 0.
    /// </summary>
    public void AddShield(int delta)
    {
        addedValue += delta;

        float addedBloodValue;
        float bloodValue;

        addedBloodValue = (float)(addedValue + Value) / (MaxValue + addedValue);
        bloodValue = (float)Value / (MaxValue + addedValue);
        SliderControl.Begin(addedBloodSlider.gameObject, 0.5f, addedBloodValue);
        SliderControl.Begin(bloodSlider.gameObject, 0.5f, bloodValue);

        TweenValues();

        if (delta > 0)
        {
            ShowText(delta, UITextAnimationType.ADD_SHIELD);
        }
        else if (delta < 0)
        {
            ShowText(delta, UITextAnimationType.DECREASE_SHIELD);
        }
    }

    /// <summary>
    /// Positive delta heals, negative damages, zero only re-tweens; the delta is returned
    /// unchanged.
    /// </summary>
    public int ChangeHp(int delta, bool isCritical)
    {
        if (delta > 0)
        {
            mValue += delta;
            ShowText(delta, UITextAnimationType.INCREANSE_BLOOD);
        }
        else if (delta < 0)
        {
            ShowText(delta, UITextAnimationType.DECREASE_BLOOD);
            mValue += delta;
        }

        TweenValues();

        return delta;
    }

    public void UpdateHint(bool isPlayer, bool show, int updatedValue)
    {
        additionHint.UpdateState(isPlayer, show, updatedValue);
    }

    public void Destroy()
    {
        Destroy(additionHint.gameObject);
        Destroy(hpGaugeGo);
    }

    public void ShowText(int value, UITextAnimationType type)
    {
        if (value == 0)
        {
            return; 
        }

        Vector3 pos = hpGaugeGo.transform.localPosition;
        pos.x += HPWidth / 2;
        // Frees at most one line whose last use is more than a second old.
        for (int i = 0; i < MaxTextLine; i++)
        {
             if (Time.realtimeSinceStartup - mTextStartTime[i] > 1f)
            {
                mTextStartTime[i] = -1f;
                break;
            }
        }

        bool text_fail_to_display = false;
        for (int j = 0; j < MaxTextLine; j++)
        {
            if (mTextStartTime[j] < 0)
            {
                mTextStartTime[j] = Time.realtimeSinceStartup;
                pos.y -= j * LineHeight;
                text_fail_to_display = true;
            }
        }
        if (!text_fail_to_display)
        {
            mTextStartTime[0] = Time.realtimeSinceStartup;
        }
        CombatHUDText hudText = new CombatHUDText();
        hudText.Init(type, value, pos);
        hudText.Play();
    }
}
