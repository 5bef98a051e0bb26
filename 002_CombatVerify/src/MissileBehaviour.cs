/*
 * Moves an effect component from a start point toward a target along an arc. It keeps a constant
 * speed along its facing direction plus a vertical speed that falls linearly, so it ends level
 * with the straight-line path. It fires one TriggerEvent when the travel time ends and returns Die
 * on the next update.
 */
using UnityEngine;

/// <summary>
/// 导弹投落行为
/// </summary>
internal class MissileBehaviour : EftBehaviourBase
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
    /// 垂直方向加速度
    /// </summary>
    private float mSpeedVDelta;

    /// <summary>
    /// 构造函数
    /// </summary>
    /// <param name="eft">特效组件</param>
    /// <param name="from">导弹开始位置</param>
    /// <param name="to">导弹目标位置</param>
    /// <param name="spd">水平方向速度</param>
    /// <param name="spdV">垂直方向速度</param>
    public MissileBehaviour(CompWrapper eft, Vector3 from, Vector3 to, float spd, float spdV)
        : base(eft)
    {
        CompTransfrom.position = from;
        mSpeed = spd;

        mSpeedV = spdV;
        mLife = Vector3.Distance(from, to) / mSpeed;
        // Vertical speed falls from spdV to -spdV over the flight. For example, spdV 4 and life 2
        // give -4 per second, rising 2 units by the midpoint and returning to zero offset.
        mSpeedVDelta = -mSpeedV * 2.0f / mLife;

        if (!Mathf.Approximately(mLife, 0.0f))
        {
            CompTransfrom.forward = (to - from).normalized;
        }
    }

    public override EftUpdateRetCode Update(float deltaTime)
    {
        mElaspedTime += deltaTime;

        if (mElaspedTime > mLife)
        {
            if (mHasTriggered)
                return EftUpdateRetCode.Die;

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
