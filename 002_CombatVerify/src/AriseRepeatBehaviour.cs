/*
 * Shows an effect at a sequence of target points. Update fires TriggerEvent each time the trigger
 * interval elapses, and OnTriggerRepeat moves a supplied component to the next point and activates
 * it. Once OnTriggerRepeat has reached the last point, the next elapsed interval returns Die
 * instead of another event.
 */
using UnityEngine;

/// <summary>
/// 重复眼位置触发
/// </summary>
internal class AriseRepeatBehaviour : EftBehaviourBase
{
    private float mTriggerTime;

    /// <summary>
    /// 当前目标点序号
    /// </summary>
    private int mTargetIndex;

    /// <summary>
    /// 目标点列表
    /// </summary>
    private Vector3[] mTargetArray;

    /// <summary>
    /// 构造函数
    /// </summary>
    /// <param name="eft">特效组件</param>
    /// <param name="trigger">触发时间</param>
    /// <param name="to">特效出现位置</param>
    public AriseRepeatBehaviour(CompWrapper eft, float trigger,Vector3[] to)
        : base(eft)
    {
        mTargetArray = to;
        // mTargetIndex still holds its default 0 here, so the component starts at the first point.
        // Setting it to -1 afterwards lets the first OnTriggerRepeat advance to index 0.
        CompTransfrom.position = CurTargetVec;
        mTriggerTime = trigger;
        mTargetIndex = -1;
    }

    /// <summary>
    /// 当前攻击目标点坐标
    /// </summary>
    private Vector3 CurTargetVec
    {
        get { return mTargetArray[mTargetIndex]; }
    }

    /// <summary>
    /// 当前位置点序号
    /// </summary>
    public override int CurLogIndex
    {
        get { return mTargetIndex; }
    }

    public override EftUpdateRetCode Update(float deltaTime)
    {
        mElaspedTime += deltaTime;
        if (mElaspedTime > mTriggerTime)
        {
            if (mHasTriggered)
            {
                return EftUpdateRetCode.Die;
            }            
            // Restarting the clock makes the events periodic rather than a single firing.
            mElaspedTime = 0.0f;
            return EftUpdateRetCode.TriggerEvent;
        }

        return EftUpdateRetCode.Continue;
    }

    /// <summary>
    /// 重复触发时调用
    /// </summary>
    public void OnTriggerRepeat(CompWrapper comp)
    {
        if (mTargetIndex < mTargetArray.Length)
        {
            ++mTargetIndex;
            mEftComp = comp;
            mEftComp.transform.position = CurTargetVec;
            mEftComp.Active();
            if(mTargetIndex == mTargetArray.Length-1)
            {
                mHasTriggered = true;
            }
        }
    }
}
