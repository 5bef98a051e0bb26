using UnityEngine;

/// <summary>
/// 特效行为基类
/// </summary>
abstract internal class EftBehaviourBase
{
    /// <summary>
    /// Wrapped component this behaviour moves. Subclasses that spawn several components can swap it
    /// at runtime.
    /// </summary>
    protected CompWrapper mEftComp;

    /// <summary>
    /// Seconds accumulated from Update deltas. Subclasses that run several legs reset it at the
    /// start of each leg.
    /// </summary>
    protected float mElaspedTime;

    /// <summary>
    /// Marks that the hit event for the current leg was already reported. Update then moves on to
    /// Die or the next leg instead of firing again.
    /// </summary>
    protected bool mHasTriggered;

    /// <summary>
    /// 更新状态
    /// </summary>
    /// <returns>下一次Update更新状态</returns>
    public abstract EftUpdateRetCode Update(float deltaTime);

    /// <summary>
    /// 构造函数
    /// </summary>
    /// <param name="eft"></param>
    protected EftBehaviourBase(CompWrapper eft)
    {
        mEftComp = eft;
        mElaspedTime = 0.0f;
        mHasTriggered = false;
    }

    /// <summary>
    /// 组件逻辑位置
    /// </summary>
    protected Transform CompTransfrom
    {
        get { return mEftComp.transform; }
    }

    /// <summary>
    /// 组件封装接口
    /// </summary>
    public CompWrapper EffectComp
    {
        get { return mEftComp; }
    }

    /// <summary>
    /// 组件当前逻辑位置
    /// </summary>
    public virtual Vector3 CompPosition
    {
        get { return CompTransfrom.position; }
    }

    /// <summary>
    /// 组件当前Log标号
    /// </summary>
    public virtual int CurLogIndex 
    {
        // Base behaviours have a single target, so the index is always 0. Multi-target subclasses
        // override this.
        get { return 0; }
    }

}
