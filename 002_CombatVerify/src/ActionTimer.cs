/// <summary>
/// 此类用作控制战斗过程中的动作顺序。可以调度动作执行的先后时间间隔
/// </summary>
public class ActionTimer
{
    //当前时间
    private float mEndTime = 0f;

    protected ActionTimer()
    {
        mEndTime = UnityEngine.Time.time;
    }

    /// <summary>
    /// 在延迟基础上积累
    /// </summary>
    public void AppendDelay(float delay)
    {
        // Keeps the later end: at time 10 with end 15, delay 2 keeps 15, while delay 8 gives 18.
        mEndTime = UnityEngine.Time.time + delay > mEndTime ? UnityEngine.Time.time + delay : mEndTime;
    }

    public bool Completed()
    {
        // Uses a strict comparison, so the timer stays incomplete while the time equals the end.
        return UnityEngine.Time.time > mEndTime;
    }

    public float GetEndTime()
    {
        return mEndTime;
    }
}
