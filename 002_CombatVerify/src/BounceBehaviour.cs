using UnityEngine;

/// <summary>
/// 来回弹射行为
/// </summary>
internal class BounceBehaviour : EftBehaviourBase
{
    /// <summary>
    /// 剩余生命
    /// </summary>
    private float mLife;

    /// <summary>
    /// 初始速度
    /// </summary>
    private float mSpeed;

    /// <summary>
    /// 垂直方向速度
    /// </summary>
    private float mSpeedV;

    /// <summary>
    /// 初始垂直方向速度
    /// </summary>
    private float mSpeedVInit;

    /// <summary>
    /// 垂直方向加速度
    /// </summary>
    private float mSpeedVDelta;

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
    /// <param name="from">导弹开始位置</param>
    /// <param name="spd">水平方向速度</param>
    /// <param name="spdV">垂直方向速度</param>
    /// <param name="to">目标点列表</param>
    public BounceBehaviour(CompWrapper eft, Vector3 from, float spd, float spdV, Vector3[] to)
        : base(eft)
    {
        CompTransfrom.position = from;
        mSpeed = spd;
        mSpeedV = spdV;
        mSpeedVInit = spdV;

        // With no targets, the behaviour starts already triggered with zero life. The first update
        // past zero elapsed time then returns Die and never fires a hit.
        if(to.Length <= 0)
        {
            mHasTriggered = true;
            mLife = 0.0f;
        }
        else
        {
            mTargetArray = to;
            mTargetIndex = 0;

            Reset(from, CurTargetVec);
        }
    }

    /// <summary>
    /// 当前攻击目标点坐标
    /// </summary>
    private Vector3 CurTargetVec
    {
        get { return mTargetArray[mTargetIndex]; }
    }

    /// <summary>
    /// 当前位置指针
    /// </summary>
    public override int CurLogIndex
    {
        get { return mTargetIndex; }
    }

    /// <summary>
    /// 状态重置
    /// </summary>
    /// <param name="from"></param>
    /// <param name="to"></param>
    private void Reset(Vector3 from, Vector3 to)
    {
        mElaspedTime = 0.0f;
        // Each leg's duration is the straight-line distance divided by speed, recomputed from
        // wherever the previous leg ended.
        mLife = Vector3.Distance(from, to) / mSpeed;

        if (!Mathf.Approximately(mLife, 0.0f))
        {
            CompTransfrom.forward = (to - from).normalized;
        }

        // Each leg starts again from the initial vertical speed, and the vertical rate is rebuilt from it.
        mSpeedV = mSpeedVInit;
        mSpeedVDelta = -mSpeedV * 2.0f / mLife;
    }

    public override EftUpdateRetCode Update(float deltaTime)
    {
        mElaspedTime += deltaTime;
        if (mElaspedTime > mLife)
        {
            if (mHasTriggered)
            {
                // A hit on the last target ends the bounce. Otherwise the index advances and the
                // next leg starts from the current position.
                if(mTargetArray == null || mTargetIndex == mTargetArray.Length-1)
                {
                    return EftUpdateRetCode.Die;
                }
                ++mTargetIndex;

                Reset(CompTransfrom.position, CurTargetVec);
                // Cleared after Reset so the new leg can report its own hit.
                mHasTriggered = false;
                return EftUpdateRetCode.Continue;
            }

            mHasTriggered = true;
            return EftUpdateRetCode.TriggerEvent;
        }

        Vector3 offset = CompTransfrom.forward * mSpeed * deltaTime;
        offset.y += mSpeedV * deltaTime;

        mSpeedV += mSpeedVDelta * deltaTime;

        CompTransfrom.position += offset;
        return EftUpdateRetCode.Continue;
    }

}
