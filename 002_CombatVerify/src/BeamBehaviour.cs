/*
 * Draws a beam whose head travels in a straight line from a start point toward a target at
 * constant speed, stretching a two-point LineRenderer from the start to the head. When the travel
 * time is used up it fires one TriggerEvent, then waits out the hit delay before returning Die.
 * CompPosition reports the head, not the component root.
 */
using UnityEngine;

/// <summary>
/// 波动光行为
/// </summary>
internal class BeamBehaviour : EftBehaviourBase
{
    /// <summary>
    /// 顶点渲染器
    /// </summary>
    private LineRenderer mLineRder;

    /// <summary>
    /// 头部Transform
    /// </summary>
    private Transform mHead;

    /// <summary>
    /// 剩余生命
    /// </summary>
    private float mLife;

    /// <summary>
    /// 命中滞后
    /// </summary>
    private float mHitDelay;

    /// <summary>
    /// 初始速度
    /// </summary>
    private float mSpeed;

    /// <summary>
    /// 目标点列表
    /// </summary>
    private Vector3 mTargetPos;

    /// <summary>
    /// 构造函数
    /// </summary>
    /// <param name="eft">特效组件</param>
    /// <param name="from">导弹开始位置</param>
    /// <param name="to">目标点列表</param>
    /// <param name="spd">水平方向速度</param>
    /// <param name="delay">命中滞后</param>
    public BeamBehaviour(CompWrapper eft, Vector3 from, Vector3 to, float spd, float delay)
        : base(eft)
    {
        CompTransfrom.position = from;
        mTargetPos = to;
        mSpeed = spd;
        // Travel time comes from distance and speed; for example, 10 units at speed 20 gives 0.5
        // seconds.
        mLife = Vector3.Distance(from, mTargetPos) / mSpeed;
        mHitDelay = delay;

        // Reuses an existing Head child or creates one, then parents it at the component origin so
        // it starts at the start point.
        mHead = CompTransfrom.FindChild("Head");
        if (mHead == null)
        {
            GameObject headObj = new GameObject("Head");
            mHead = headObj.transform;
        }

        mHead.parent = CompTransfrom;
        mHead.localPosition = Vector3.zero;
        mHead.forward = (to - from).normalized;

        mLineRder = CompTransfrom.GetComponent<LineRenderer>();
        mLineRder.SetVertexCount(2);
        mLineRder.SetPosition(0, from);
        mLineRder.SetPosition(1, from);
    }

    /// <summary>
    /// 组件当前位置
    /// </summary>
    public override Vector3 CompPosition
    {
        get { return mHead.position; }
    }

    public override EftUpdateRetCode Update(float deltaTime)
    {
        mElaspedTime += deltaTime;
        if (mElaspedTime > mLife)
        {
            if (mHasTriggered)
            {
                // The delay is checked before it is reduced, so Die comes on the first update
                // after it has dropped below zero.
                if (mHitDelay < 0.0f)
                {
                    return EftUpdateRetCode.Die;
                }
                mHitDelay -= deltaTime;
                return EftUpdateRetCode.Continue;
            }
            mHasTriggered = true;
            return EftUpdateRetCode.TriggerEvent;
        }

        mHead.position += mHead.forward * mSpeed * deltaTime;
        mLineRder.SetPosition(1, mHead.position);
        return EftUpdateRetCode.Continue;
    }
}
