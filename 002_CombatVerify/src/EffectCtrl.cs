/*
 * Drives one skill visual from a caster to one or more targets. The caller builds it with effect
 * info, a source transform, target transforms and optional per-target skill logs, then calls Fire
 * once. Fire fetches the effect component from EffectManager, builds a behaviour object for the
 * info's Behaviour kind, activates the component and plays the cast sound. DoUpdate is then called
 * each frame and forwards to that behaviour. It plays hit effects and the hit sound when the
 * behaviour reports a trigger, and deactivates the component when it reports Die. mXftBehaviour is
 * unset until Fire, so DoUpdate and CurLog rely on Fire having run first.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class EffectCtrl
{
    private XftInfo            mXftInfo;
    private EftBehaviourBase   mXftBehaviour;
    private Transform          mFrom;
    private Transform[]        mTo;
    /// <summary>
    /// Stays null when no log is passed, which turns off the final hit-effect branch in DoUpdate
    /// because that branch reads AllLogs.
    /// </summary>
    private List<SkillTargetInfo> mTargetLogs;

    public EffectCtrl(XftInfo info, Transform from, Transform to, SkillTargetInfo log)
    {
        mXftInfo = info;
        mFrom = from;
        // A single target is wrapped in a one-element array so every behaviour path can index mTo
        // the same way.
        mTo = new Transform[] { to };
        if (log != null)
        {
            mTargetLogs = new List<SkillTargetInfo>();
            mTargetLogs.Add(log);
        }
    }

    public EffectCtrl(XftInfo info, Transform from, Transform[] to, SkillTargetInfo[] logs)
    {
        mXftInfo = info;
        mFrom = from;
        mTo = to;
        if (logs != null)
        {
            // The list copies the array's element references, so later changes to the caller's
            // array do not change these logs.
            mTargetLogs = new List<SkillTargetInfo>(logs);
        }
    }

    public EftUpdateRetCode DoUpdate(float deltaTime)
    {
        // The behaviour's result is mapped: TriggerEvent and Die act and pass the code on, and any
        // other value returns Continue.
        switch (mXftBehaviour.Update(deltaTime))
        {
            case EftUpdateRetCode.TriggerEvent:
                if (mXftInfo.Behaviour == EftBehaviour.MissileRow 
                    || mXftInfo.Behaviour == EftBehaviour.MissileCol
                    || mXftInfo.Behaviour == EftBehaviour.MissileAll)
                {
                    // For row, column and all-target missiles, one hit effect plays at each
                    // target's current position, not at the missile.
                    if (!string.IsNullOrEmpty(mXftInfo.HitXftName))
                    {
                        // 弓箭类型命中弹坑特效需要在命中做击发                
                        for (int i = 0; i < mTo.Length; i++)
                        {
                            EffectManager.Instance().PlayEffect(mXftInfo.HitXftName, mTo[i].position, Vector3.forward);
                        }
                    }
                }
                else if (mXftInfo.Behaviour == EftBehaviour.AriseRepeat)
                {
                    (mXftBehaviour as AriseRepeatBehaviour).OnTriggerRepeat(EffectManager.Instance().GetEffectComp(mXftInfo.XftName));
                }
                else if (mXftInfo.Behaviour == EftBehaviour.MissileRepeat)
                {
                    // 弓箭类型命中弹坑特效需要在命中做击发                
                    EffectManager.Instance().PlayEffect(mXftInfo.HitXftName, mXftBehaviour.CompPosition, Vector3.forward);
                }
                else if (!string.IsNullOrEmpty(mXftInfo.HitXftName) && AllLogs != null)
                {
                    // Only the first log decides. The hit effect plays at the component's position
                    // unless every attribute is FAIL, or every one is AVOIDED, or every one is
                    // MISS. A mix such as one MISS and one AVOIDED still plays it. An empty list
                    // makes TrueForAll true, so nothing plays.
                    List<AffectedAttribute> attributes = AllLogs[0].AffectedAttributes;
                    if (attributes != null)
                    {
                        if (!attributes.TrueForAll(attr => attr.ResultType == SKILL_RESULT_TYPE.FAIL) 
                            && !attributes.TrueForAll(attr => attr.ResultType == SKILL_RESULT_TYPE.AVOIDED) 
                            && !attributes.TrueForAll(attr => attr.ResultType == SKILL_RESULT_TYPE.MISS))
                        {
                            EffectManager.Instance().PlayEffect(mXftInfo.HitXftName, mXftBehaviour.CompPosition, Vector3.forward);
                        }
                    }
                }
                // The hit sound plays on every TriggerEvent, whichever branch ran. PlaySkillSE
                // returns early on a null or empty name.
                SoundManager.Instance().PlaySkillSE(mXftInfo.HitXftSound);
                return EftUpdateRetCode.TriggerEvent;
            case EftUpdateRetCode.Die:
                // On Die only the component is deactivated; dropping this controller is left to
                // the caller.
                mXftBehaviour.EffectComp.DeActive();
                return EftUpdateRetCode.Die;
            case EftUpdateRetCode.Continue:
            default:
                return EftUpdateRetCode.Continue;
        }
    }

    public void Fire()
    {
        // The component is fetched before the switch so the behaviour and the final Active call
        // share one wrapper. A Behaviour not listed below leaves mXftBehaviour as it was, yet the
        // component is still activated.
        CompWrapper comp = EffectManager.Instance().GetEffectComp(mXftInfo.XftName);
        switch (mXftInfo.Behaviour)
        {
            case EftBehaviour.AriseAOE:
                mXftBehaviour = new AriseBehaviour(comp, mTo[0].position, mXftInfo.ParamVal);
                break;
            case EftBehaviour.AriseRow:
            case EftBehaviour.AriseCol:
                // Row and column effects rise at the average of the target positions; for example,
                // targets at x=0 and x=4 give a center at x=2.
                Vector3 center = Vector3.zero;
                foreach (Transform target in mTo)
                {
                    center += target.position;
                }
                mXftBehaviour = new AriseBehaviour(comp, center / mTo.Length, mXftInfo.ParamVal);
                break;
            case EftBehaviour.MissileAvatar:
            case EftBehaviour.MissileAOE:
                mXftBehaviour = new MissileBehaviour(comp, mFrom.position, mTo[0].position, mXftInfo.Speed, mXftInfo.ParamVal);
                break;
            case EftBehaviour.MissileRow:
                // The missile flies from the caster to a point 5 units past the last target, along
                // the first-to-last direction and lifted 2 units. For example, first (0,0,0) and
                // last (4,0,0) give an end of (9,2,0).
                Vector3 dirRow = (mTo[mTo.Length - 1].position - mTo[0].position).normalized * 5f;
                mXftBehaviour = new MissileBehaviour(comp, mFrom.position, new Vector3(0, 2, 0) + mTo[mTo.Length - 1].position + dirRow, mXftInfo.Speed, mXftInfo.ParamVal);
                break;
            case EftBehaviour.MissileCol:
                // This path does not start at the caster. It starts 5 units beyond the last target
                // and ends 5 units beyond the first, both 2 units up, so it sweeps the column from
                // last to first.
                Vector3 dirCol = (mTo[0].position - mTo[mTo.Length - 1].position).normalized * 5f;
                mXftBehaviour = new MissileBehaviour(comp, new Vector3(0, 2, 0) + mTo[mTo.Length - 1].position - dirCol, new Vector3(0, 2, 0) + mTo[0].position + dirCol, mXftInfo.Speed, mXftInfo.ParamVal);
                break;
            case EftBehaviour.MissileAll:
                // At least five targets are needed, since indices 0, 1, 3 and 4 are read. The
                // direction runs from target 0 to target 3. The missile runs from 5 units before
                // target 1 to 5 units past target 4, 2 units up.
                Vector3 dirAll = (mTo[3].position - mTo[0].position).normalized * 5f;
                mXftBehaviour = new MissileBehaviour(comp, new Vector3(0, 2, 0) + mTo[1].position - dirAll, new Vector3(0, 2, 0) + mTo[4].position + dirAll, mXftInfo.Speed, mXftInfo.ParamVal);
                break;
            case EftBehaviour.AriseAll:
                Vector3 allCenter = Vector3.zero;
                foreach (Transform target in mTo)
                {
                    allCenter += target.position;
                }
                mXftBehaviour = new AriseBehaviour(comp, allCenter / mTo.Length, mXftInfo.ParamVal);
                break;
            case EftBehaviour.AriseRepeat:
                // Repeat, bounce and chain kinds get a copy of each target's position taken now,
                // so later target movement does not reach them.
                mXftBehaviour = new AriseRepeatBehaviour(comp, mXftInfo.ParamVal, Array.ConvertAll(mTo, trans => trans.position));  
                break;
            case EftBehaviour.MissileRepeat:
                mXftBehaviour = new MissileRepeatBehaviour(comp, mXftInfo.XftName, mFrom.position, mXftInfo.Speed, mXftInfo.ParamVal, Array.ConvertAll(mTo, trans => trans.position));
                break;
            case EftBehaviour.Bounce:
                mXftBehaviour = new BounceBehaviour(comp, mFrom.position, mXftInfo.Speed, mXftInfo.ParamVal, Array.ConvertAll(mTo, trans => trans.position));  
                break;
            case EftBehaviour.Chain:
                mXftBehaviour = new ChainBehaviour(comp, mFrom.position, mXftInfo.Speed, mXftInfo.ParamVal, Array.ConvertAll(mTo, trans => trans.position));  
                break;
            case EftBehaviour.Beam:
                mXftBehaviour = new BeamBehaviour(comp, mFrom.position, mTo[0].position, mXftInfo.Speed, mXftInfo.ParamVal);
                break;
            case EftBehaviour.AriseHead:
            case EftBehaviour.AriseBody:
            case EftBehaviour.AriseFoot:
                // Head, body and foot kinds appear at the first target and face along the caster's
                // forward.
                mXftBehaviour = new AriseBehaviour(comp, mTo[0].position, mFrom.forward, mXftInfo.ParamVal);
                break;
        }

        // The component is activated and the cast sound played only after the behaviour is built.
        comp.Active();
        SoundManager.Instance().PlaySkillSE(mXftInfo.XftSound);
    }

    public EftBehaviour EffectBehaviour
    {
        get
        {
            return mXftInfo.Behaviour;
        }
    }

    public List<SkillTargetInfo> AllLogs
    {
        get
        {
            return mTargetLogs;
        }
    }

    public SkillTargetInfo CurLog
    {
        get
        {
            // Indexes the logs by the behaviour's current position, so it needs Fire to have run
            // and logs to have been given.
            return mTargetLogs[mXftBehaviour.CurLogIndex];
        }
    }

    public float ApproximatelyLifeTime
    {
        get
        {
            // An estimate in seconds, worked out from current transform positions and
            // straight-line distances rather than from the running behaviour.
            switch (mXftInfo.Behaviour)
            {
                // 在脚下做来发，参数为下buff剩余时间
                case EftBehaviour.AriseHead:
                case EftBehaviour.AriseBody:
                case EftBehaviour.AriseFoot:
                case EftBehaviour.AriseRow:
                case EftBehaviour.AriseCol:
                case EftBehaviour.AriseAll:
                case EftBehaviour.AriseAOE:
                    return mXftInfo.ParamVal;
                // 弓箭类招都是计算一共飞多长时间
                case EftBehaviour.MissileAvatar:
                case EftBehaviour.MissileRow:
                case EftBehaviour.MissileCol:
                case EftBehaviour.MissileAll:
                case EftBehaviour.MissileAOE:
                case EftBehaviour.Beam:
                    // For example, 12 units at speed 6 gives 2 seconds.
                    return Vector3.Distance(mFrom.position, mTo[0].position) / mXftInfo.Speed;
                case EftBehaviour.AriseRepeat:
                    // For example, 3 targets with ParamVal 0.5 give 1.5 seconds.
                    return mTo.Length * mXftInfo.ParamVal;
                case EftBehaviour.Bounce:
                case EftBehaviour.Chain:
                    // Sums each leg: caster to the first target, then each target to the next. For
                    // example, legs of 6 and 3 units at speed 3 give 3 seconds.
                    float sum = Vector3.Distance(mFrom.position, mTo[0].position) / mXftInfo.Speed;
                    for (int i = 1; i < mTo.Length; i++)
                    {
                        sum += Vector3.Distance(mTo[i].position, mTo[i - 1].position) / mXftInfo.Speed;
                    }
                    return sum;
                case EftBehaviour.MissileRepeat:
                    // For example, 5 targets and 10 units at speed 5 give 0.5 - 1 + 2 = 1.5
                    // seconds.
                    return 0.1f * mTo.Length - 1f + Vector3.Distance(mFrom.position, mTo[mTo.Length - 1].position) / mXftInfo.Speed;
                default:
                    // Any kind not listed reports zero.
                    return 0;
            }
        }
    }

    public int CameraShakeValue
    {
        get { return mXftInfo.ShakeVal; }
    }
}
