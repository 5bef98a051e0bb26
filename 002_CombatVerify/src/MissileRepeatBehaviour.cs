/*
 * Fires a salvo of arcing missiles, one per target, launched from the same start point about every
 * REPEAT_DELAY seconds. Each missile is a MissileBehaviour driven from this Update. When one fires
 * its event, the salvo reports TriggerEvent with that missile's index and position through
 * CurLogIndex and CompPosition. Dead missiles have their components deactivated, and the salvo
 * returns Die once all targets have been launched and no live missile remains.
 */
using UnityEngine;

/// <summary>
/// 激光炮投落行为
/// </summary>
internal class MissileRepeatBehaviour : EftBehaviourBase
{
    public const float REPEAT_DELAY = 0.1f;

    private float mSpeed;

    private float mSpeedV;

    private int mTargetIndex;

    private Vector3[] mTargetArray;

    private Vector3 mFromVec;

    private Vector3 mCurTriggerPosition;

    private MissileBehaviour[] mMissileArray;

    private bool[] mIsMissileAlived;

    private float mDelay;

    private string mEftName;

    private int mCurTriggerTargetIndex;
    /// <summary>
    /// 构造函数
    /// </summary>
    /// <param name="eft">特效组件</param>
    /// <param name="eftName">特效名称</param>
    /// <param name="from">导弹开始位置</param>
    /// <param name="spd">水平方向速度</param>
    /// <param name="spdV">垂直方向速度</param>
    /// <param name="to">目标点列表</param>
    public MissileRepeatBehaviour(CompWrapper eft, string eftName,Vector3 from, float spd, float spdV, Vector3[] to)
        : base(eft)
    {
        mFromVec = from;
        mTargetArray = to;
       
        mSpeed = spd;
        mSpeedV = spdV;
        mEftName = eftName;
        mMissileArray = new MissileBehaviour[mTargetArray.Length];
        mIsMissileAlived = new bool[mTargetArray.Length];
        for (int i = 0; i < mIsMissileAlived.Length;++i )
        {
            mIsMissileAlived[i] = true;
        }
        // The first missile uses this behaviour's own component and is launched at once for target
        // 0. Later missiles take components from EffectManager by effect name.
        mMissileArray[mTargetIndex] = new MissileBehaviour(eft, mFromVec, CurTargetVec,mSpeed,mSpeedV);
        ++mTargetIndex;
    }

    /// <summary>
    /// 当前攻击目标点坐标
    /// </summary>
    private Vector3 CurTargetVec
    {
        get { return mTargetArray[mTargetIndex]; }
    }

    /// <summary>
    /// 触发点对象组件当前位置
    /// </summary>
    public override Vector3 CompPosition
    {
        get { return mCurTriggerPosition; }
    }


    /// <summary>
    /// 触发点对象组件当前位置
    /// </summary>
    public override int CurLogIndex
    {
        get { return mCurTriggerTargetIndex; }
    }

    public override EftUpdateRetCode Update(float deltaTime)
    {
        UpdateRepeat(deltaTime);
        bool isAllFinished = true;
        for(int i=0;i<mIsMissileAlived.Length;++i)
        {
            if (mIsMissileAlived[i] && mMissileArray[i] != null)
            {
                isAllFinished = false;
                switch (mMissileArray[i].Update(deltaTime))
                {
                    case EftUpdateRetCode.TriggerEvent:
                        mCurTriggerTargetIndex = i;
                        mCurTriggerPosition = mMissileArray[i].CompPosition;
                        // Returning here means missiles later in the array skip their update for
                        // this frame, so at most one event is reported per frame.
                        return EftUpdateRetCode.TriggerEvent;
                    case EftUpdateRetCode.Die:
                        mMissileArray[i].EffectComp.DeActive();
                        mIsMissileAlived[i] = false;
                        break;
                    default:
                        break;
                }
            }
        }
        // A missile that dies in this frame still counts as unfinished, so Die comes at the
        // earliest on the following update.
        if (isAllFinished && mTargetIndex >= mTargetArray.Length)
        {
            return EftUpdateRetCode.Die;
        }

        return EftUpdateRetCode.Continue;
    }

    private void UpdateRepeat(float deltaTime)
    {
        mDelay += deltaTime;
        if (mDelay>REPEAT_DELAY)
        {
            // Resetting to zero rather than subtracting drops the overshoot, so launches are
            // spaced slightly more than 0.1 seconds apart.
            mDelay = 0.0f;
            if (mTargetIndex < mMissileArray.Length)
            {
                CompWrapper comp = EffectManager.Instance().GetEffectComp(mEftName);
                comp.Active();
                mMissileArray[mTargetIndex] = new MissileBehaviour(comp, mFromVec, CurTargetVec, mSpeed, mSpeedV);
                ++mTargetIndex;
            }
        }
    }

}
