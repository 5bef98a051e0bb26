/*
 * Draws a jagged laser chain that travels from a start point through each target in turn. A Head
 * child moves at constant speed while the LineRenderer's last vertex follows it. Every fixed
 * travel distance, a new vertex is pinned beside the head at a random sideways offset, so the line
 * zigzags and keeps growing across all legs. On reaching a target it fires one TriggerEvent and
 * waits out the hit delay, then Reset starts the next leg from the head's current position. After
 * the last target it returns Die.
 */
using UnityEngine;

/// <summary>
/// 腾波小队激光束行为
/// </summary>
internal class ChainBehaviour : EftBehaviourBase
{

    /// <summary>
    /// 线程片段长度
    /// </summary>
    private const float SegamentLength = 2.5f;

    /// <summary>
    /// 抖动震荡频率
    /// </summary>
    private const float ShakeDelta = 1.2f;

    /// <summary>
    /// 抖动逻辑更新间隔
    /// </summary>
    private float mShakeUpdateTime;

    /// <summary>
    /// 抖动更新监视变量缓存
    /// </summary>
    private float mShakeUpdateTimeMax;
    /// <summary>
    /// 头部Transform
    /// </summary>
    private Transform mHead;

    /// <summary>
    /// 顶点渲染器
    /// </summary>
    private LineRenderer mLineRder;

    /// <summary>
    /// 顶点计数器
    /// </summary>
    private int mVertexCount;

    /// <summary>
    /// 剩余生命
    /// </summary>
    private float mLife;

    /// <summary>
    /// 初始速度
    /// </summary>
    private float mSpeed;

    /// <summary>
    /// 命中滞后
    /// </summary>
    private float mHitDealy;

    /// <summary>
    /// 命中滞后缓存
    /// </summary>
    private float mHitDelayOrigin;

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
    /// <param name="delay">命中滞后</param>
    /// <param name="to">目标点列表</param>
    public ChainBehaviour(CompWrapper eft, Vector3 from, float spd, float delay, Vector3[] to)
        : base(eft)
    {
        CompTransfrom.position = from;
        mSpeed = spd;
        mHitDelayOrigin = delay;

        // With no targets, life is zero and the hit delay stays 0. The first update with a
        // positive step therefore counts the delay below zero, finds no target array and returns
        // Die without touching the head or line.
        if (to.Length <= 0)
        {
            mHasTriggered = true;
            mLife = 0.0f;
        }
        else
        {
            mTargetArray = to;
            mTargetIndex = 0;
            mHead = CompTransfrom.FindChild("Head");
            if(mHead == null)
            {
                GameObject headObj= new GameObject("Head");
                mHead = headObj.transform;
            }

            mHead.parent = CompTransfrom;
            mHead.localPosition = Vector3.zero;

            mLineRder = CompTransfrom.GetComponent<LineRenderer>();
            mVertexCount = 2;
            mLineRder.SetVertexCount(mVertexCount);
            mLineRder.SetPosition(0, from);
            mLineRder.SetPosition(1, from);

            // Sets the interval between new vertices as the time to travel 2.5 units, for example
            // 0.25 seconds at speed 10.
            mShakeUpdateTime = mShakeUpdateTimeMax = SegamentLength / mSpeed;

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
    /// 触发点对象组件当前位置
    /// </summary>
    public override int CurLogIndex
    {
        get { return mTargetIndex; }
    }

    /// <summary>
    /// 组件当前位置
    /// </summary>
    public override Vector3 CompPosition
    {
        get { return mHead.position; }
    }

    /// <summary>
    /// 状态重置
    /// </summary>
    /// <param name="from"></param>
    /// <param name="to"></param>
    private void Reset(Vector3 from, Vector3 to)
    {
        mElaspedTime = 0.0f;
        mHitDealy = mHitDelayOrigin;
        mHead.position = from;
        mLife = Vector3.Distance(from, to) / mSpeed;
        // When a target lies at the current point, the previous heading is kept instead of turning
        // toward a zero-length direction.
        if (!Mathf.Approximately(mLife, 0.0f))
        {
            mHead.forward = (to - from).normalized;
        }
    }

    public override EftUpdateRetCode Update(float deltaTime)
    {
        mElaspedTime += deltaTime;
        if (mElaspedTime > mLife)
        {
            if (mHasTriggered)
            {
                mHitDealy -= deltaTime;
                if (mHitDealy < 0.0f)
                {
                    if(mTargetArray == null || mTargetIndex == mTargetArray.Length - 1)
                    {
                        return EftUpdateRetCode.Die;
                    }

                    mHasTriggered = false;
                    ++mTargetIndex;
                    // The new leg starts where the head stopped and the line's vertices are kept,
                    // so the chain bends through every target reached.
                    Reset(mHead.position, CurTargetVec);
                    return EftUpdateRetCode.Continue;
                }
                return EftUpdateRetCode.Continue; 
            }

            mHasTriggered = true;
            return EftUpdateRetCode.TriggerEvent;
        }

     
        mShakeUpdateTime -= deltaTime;
        if (mShakeUpdateTime < 0.0f)
        {            
            mShakeUpdateTime = mShakeUpdateTimeMax;
            // Pins the vertex that was following the head at a point up to 1.2 units to the head's
            // left or right, then adds a new last vertex that keeps following the head.
            Vector3 point = mHead.position + mHead.right * Random.Range(-ShakeDelta, ShakeDelta);
            mLineRder.SetPosition(mVertexCount - 1, point);
            ++mVertexCount;
            mLineRder.SetVertexCount(mVertexCount);
        }

        mHead.position += mHead.forward * mSpeed * deltaTime;
        mLineRder.SetPosition(mVertexCount - 1, mHead.position);
        return EftUpdateRetCode.Continue;
    }

}
