/*
 * Counts whole seconds down from from to to on a label. The value is formatted inside format
 * either as plain seconds or through UIUtil.SecsToHHMMSS. Assigning the private remainTime redraws
 * the label, and once the value reaches to it stops the timer and calls Callback; remainTimeValue
 * only redraws.
 */
using UnityEngine;

// 倒数计时处理模块，设定使用模式
// 倒数进度进行判断，当小于to时
class CountDownControl : MonoBehaviour
{
    // Member

    public UIEventListener.VoidDelegate Callback { get; set; }

    public int from = 60;
    public int to = 0; // 距离结束时间
    public string format = "{0}";
    public UILabel mLabel;

    private int mRemainTime;

    public DisplayFormat displayFormat;
    public enum DisplayFormat
    {
        seconds,
        HHMMSS,
    }

    // some Debug use code
    public bool debugMode;

    // Method

    /// <summary>
    /// 开始倒数计时
    /// </summary>
    public void StartCounting()
    {
        // Assigning from redraws the label at once; if from is already at or below to, Callback
        // fires here.
        remainTime = from;

        // 停止该模块中的所有内容
        StopCounting();

        // Cancelling first keeps a repeated StartCounting from doubling the ticks. The first tick
        // comes one second after starting; e.g. from 60 to 0 shows 60, 59, ... and calls Callback
        // when 0 appears 60 seconds later.
        InvokeRepeating("UpdateRemainTime", 1, 1);
    }

    public void StopCounting()
    {
        CancelInvoke("UpdateRemainTime");
    }

    private void UpdateRemainTime()
    {
        // The count never goes below zero.
        if (remainTime > 0)
            remainTime--; // 更新剩余时间
    }

    // Property

    private int remainTime
    {
        get
        {
            return mRemainTime;
        }
        set
        {
            mRemainTime = value;
            switch (displayFormat)
            {
                case DisplayFormat.HHMMSS:
                    mLabel.text = string.Format(format, UIUtil.SecsToHHMMSS(mRemainTime)); // 更新倒数计时器LABEL数字（+格式)
                    break;
                case DisplayFormat.seconds:
                    mLabel.text = string.Format(format, mRemainTime); // 更新倒数计时器LABEL数字（+格式)
                    break;
            }
            if (mRemainTime <= to)
            {
                StopCounting();
                if (Callback != null)
                    Callback(gameObject);
            }
        }
    }

    /// <summary>
    /// This setter does not change mRemainTime or fire Callback, so a running count overwrites the
    /// label on its next tick.
    /// </summary>
    public int remainTimeValue
    {
        set
        {
            // 仅更新显示内容
            switch (displayFormat)
            {
                case DisplayFormat.HHMMSS:
                    mLabel.text = string.Format(format, UIUtil.SecsToHHMMSS(value)); // 更新倒数计时器LABEL数字（+格式)
                    break;
                case DisplayFormat.seconds:
                    mLabel.text = string.Format(format, value); // 更新倒数计时器LABEL数字（+格式)
                    break;
            }
        }
    }

    void OnGUI()
    {
        if (debugMode)
        {
            if (GUI.Button(new Rect(Screen.width - 50, Screen.height - 50, 50, 50), "Test"))
            {
                StartCounting();
            }
        }
    }
}
