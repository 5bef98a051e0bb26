/*
 * Places an effect component at a point, optionally facing a given direction. Once the accumulated
 * time passes the trigger time, it reports a single TriggerEvent. After that it keeps returning
 * Continue and never returns Die itself.
 */
using UnityEngine;

/// <summary>
/// 在目标点延迟后出现的特效行为
/// </summary>
internal class AriseBehaviour : EftBehaviourBase
{

    private float mTriggerTime;

    /// <summary>
    /// 构造函数
    /// </summary>
    /// <param name="eft">特效组件</param>
    /// <param name="to">特效出现位置</param>
    /// <param name="trigger">触发时间</param>
    public AriseBehaviour(CompWrapper eft, Vector3 to, float trigger) : base(eft)
    {
        CompTransfrom.position = to;
        mTriggerTime = trigger;
    }

    public AriseBehaviour(CompWrapper eft, Vector3 to, Vector3 forwardDir,float trigger)
        : base(eft)
    {
        CompTransfrom.position = to;
        CompTransfrom.forward = forwardDir;
        mTriggerTime = trigger;
    }

    public override EftUpdateRetCode Update(float deltaTime)
    {
        mElaspedTime += deltaTime;

        // The flag keeps the event to one firing, even though the time check stays true on every
        // later update.
        if (mElaspedTime > mTriggerTime && !mHasTriggered)
        {
            mHasTriggered = true;
            return EftUpdateRetCode.TriggerEvent;
        }

        return EftUpdateRetCode.Continue;
    }
}
