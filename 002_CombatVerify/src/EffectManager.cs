/*
 * Turns a skill's combat log into effect controllers and hands out effect instances from two
 * caches. CreateXftList finds the skill's XftInfo in a table that LoadDataFromLib fills from the
 * XftLib component. It then picks start and end transforms by the skill's behaviour, using avatar
 * attack and hit points where an AvatarController exists and board slots otherwise. GetEffectComp
 * serves effects by name. Seltenor prefabs become reusable ParticleSysComp instances under the
 * Cache child, while DynElement or SKMagic prefabs stay as inactive templates that are copied
 * under the Temp child on each request. Awake must run before any other call.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using System.Xml.Serialization;


public class EffectManager : MonoBehaviour
{
    /// <summary>
    /// Set by the Awake of whichever manager woke most recently, so a copy made by NewInstance
    /// takes over this reference.
    /// </summary>
    private static EffectManager instance;
    /// <summary>
    /// Parent of the Seltenor instances and the pool templates; GetEffectComp also looks here by
    /// name for an instance to clone.
    /// </summary>
    private Transform mCacheRoot;
    /// <summary>
    /// Parent of the copies made from mCompPool templates; ClearEffectCache destroys everything
    /// under it.
    /// </summary>
    private Transform mTempRoot;

    /// <summary>
    /// Skill ID to effect settings, refilled by LoadDataFromLib; skills missing from this table get
    /// no effects from CreateXftList, ShouldMergeLog or PlayEffect.
    /// </summary>
    private Dictionary<int, XftInfo> mXftMap = new Dictionary<int, XftInfo>();
    /// <summary>
    /// Each list holds every live instance of one Seltenor effect, including the first loaded one.
    /// All of them are named after the effect and are reused whenever inactive.
    /// </summary>
    private Dictionary<string, List<ParticleSysComp>> mEftCache = new Dictionary<string, List<ParticleSysComp>>();
    /// <summary>
    /// Effect name to one inactive template loaded from DynElement or SKMagic; templates are never
    /// handed out, only copied.
    /// </summary>
    private Dictionary<string, CompWrapper> mCompPool = new Dictionary<string, CompWrapper>();

    void Awake()
    {
        // Awake needs an XftLib on this GameObject for LoadDataFromLib, and children named Cache
        // and Temp for the two roots used by GetEffectComp and ClearEffectCache.
        instance = this;
        LoadDataFromLib();
        mCacheRoot = transform.FindChild("Cache");
        mTempRoot = transform.FindChild("Temp");
    }

    /// <summary>
    /// 获取单实例
    /// </summary>
    /// <returns></returns>
    public static EffectManager Instance()
    {
        return instance;
    }

    /// <summary>
    /// 重新读取特效数据，重新生成一个管理器对象
    /// </summary>
    public static void NewInstance()
    {
        // The new copy's own Awake, not this method, makes it the current instance and rereads its
        // XftLib; when the prefab is missing, nothing changes.
        Object go = Resources.Load("Effect/EffectCache");
        if (go != null)
        {
            Instantiate(go, Vector3.zero, Quaternion.identity);
        }
    }

    /// <summary>
    /// 生成显示特效逻辑对象
    /// </summary>
    /// <param name="log"></param>
    /// <param name="cstate"></param>
    /// <param name="skillType"></param>
    /// <returns></returns>
    public EffectCtrl[] CreateXftList(SkillLog log, CombatState cstate, int skillType)
    {
        // Stays null when the skill has no entry or its behaviour falls to the default case, so
        // callers must check the result.
        EffectCtrl[] ret = null;

        if (mXftMap.ContainsKey(log.SkillId))
        {
            XftInfo xftInfo = mXftMap[log.SkillId];

            AvatarController targetBody = null;
            // May be null; the missile, beam, bounce and chain cases then start from the caster's
            // slot transform instead of an attack point.
            AvatarController srcBody = cstate.GetAvatarCtrl(log.CasterIsPlayer, log.CasterPos);

            Transform casterObj = null;
            Transform targetObj = null;
            Transform[] aroundObjs = null;

            switch (xftInfo.Behaviour)
            {
                case EftBehaviour.AriseRow:
                    // Row effects cover both columns of the first target's row on a 3-row by
                    // 2-column grid, and Position takes the row first; a target at row 1 gives
                    // slots (1,0) and (1,1).
                    casterObj = cstate.GetSlotTransform(log.CasterIsPlayer, log.CasterPos);
                    aroundObjs = new Transform[2];
                    for (byte i = 0; i < 2; i++)
                    {
                        aroundObjs[i] = cstate.GetSlotTransform(
                            log.TargetInfos[0].TargetIsPlayer,
                            new Position(log.TargetInfos[0].TargetPos.row, i));
                    }
                    ret = new EffectCtrl[] { new EffectCtrl(xftInfo, casterObj, aroundObjs, log.TargetInfos) };
                    break;
                case EftBehaviour.AriseCol:
                    casterObj = cstate.GetSlotTransform(log.CasterIsPlayer, log.CasterPos);
                    // Column effects cover all three rows of the first target's column, so column
                    // 0 gives (0,0), (1,0) and (2,0); only TargetInfos[0] picks the area.
                    aroundObjs = new Transform[3];
                    for (byte i = 0; i < 3; i++)
                    {
                        aroundObjs[i] = cstate.GetSlotTransform(
                            log.TargetInfos[0].TargetIsPlayer,
                            new Position(i, log.TargetInfos[0].TargetPos.column));
                    }
                    ret = new EffectCtrl[] { new EffectCtrl(xftInfo, casterObj, aroundObjs, log.TargetInfos) };
                    break;
                case EftBehaviour.AriseAll:
                    casterObj = cstate.GetSlotTransform(log.CasterIsPlayer, log.CasterPos);
                    // All six slots of the target side, filled column by column: indexes 0 to 2
                    // are column 0 rows 0 to 2, and indexes 3 to 5 are column 1.
                    aroundObjs = new Transform[2 * 3];
                    for (byte pos = 0, index = 0; pos < 2; pos++)
                        for (byte row = 0; row < 3; row++)
                        {
                            aroundObjs[index++] = cstate.GetSlotTransform(
                                log.TargetInfos[0].TargetIsPlayer,
                                new Position(row, pos));
                        }
                    ret = new EffectCtrl[] { new EffectCtrl(xftInfo, casterObj, aroundObjs, log.TargetInfos) };
                    break;
                case EftBehaviour.MissileAvatar:
                case EftBehaviour.Beam:
                    // One controller per target. The caster's attack point is picked by the target
                    // index i, and each target is aimed at through its body hit point, or through
                    // its slot when no avatar stands there.
                    ret = new EffectCtrl[log.TargetInfos.Length];
                    for (int i = 0; i < log.TargetInfos.Length; i++)
                    {
                        casterObj = srcBody != null ? srcBody.GetAtkObj(i, skillType) : cstate.GetSlotTransform(log.CasterIsPlayer, log.CasterPos);

                        targetBody = cstate.GetAvatarCtrl(log.TargetInfos[i].TargetIsPlayer, log.TargetInfos[i].TargetPos);
                        targetObj = targetBody != null ? targetBody.HitObjBody : cstate.GetSlotTransform(log.TargetInfos[i].TargetIsPlayer, log.TargetInfos[i].TargetPos);

                        ret[i] = new EffectCtrl(xftInfo, casterObj, targetObj, log.TargetInfos[i]);
                    }
                    break;
                case EftBehaviour.MissileRow:
                    // The Missile row, column and all cases reach the same slot sets as their
                    // Arise counterparts but start from attack point 0.
                    casterObj = srcBody != null ? srcBody.GetAtkObj(0, skillType) : cstate.GetSlotTransform(log.CasterIsPlayer, log.CasterPos);

                    aroundObjs = new Transform[2];
                    for (byte i = 0; i < 2; i++)
                    {
                        aroundObjs[i] = cstate.GetSlotTransform(
                            log.TargetInfos[0].TargetIsPlayer,
                            new Position(log.TargetInfos[0].TargetPos.row, i));
                    }
                    ret = new EffectCtrl[] { new EffectCtrl(xftInfo, casterObj, aroundObjs, log.TargetInfos) };
                    break;
                case EftBehaviour.MissileCol:
                    casterObj = srcBody != null ? srcBody.GetAtkObj(0, skillType) : cstate.GetSlotTransform(log.CasterIsPlayer, log.CasterPos);

                    aroundObjs = new Transform[3];
                    for (byte i = 0; i < 3; i++)
                    {
                        aroundObjs[i] = cstate.GetSlotTransform(
                            log.TargetInfos[0].TargetIsPlayer,
                            new Position(i, log.TargetInfos[0].TargetPos.column));
                    }
                    ret = new EffectCtrl[] { new EffectCtrl(xftInfo, casterObj, aroundObjs, log.TargetInfos) };
                    break;
                case EftBehaviour.MissileAll:
                    casterObj = srcBody != null ? srcBody.GetAtkObj(0, skillType) : cstate.GetSlotTransform(log.CasterIsPlayer, log.CasterPos);

                    aroundObjs = new Transform[2 * 3];
                    for (byte pos = 0, index = 0; pos < 2; pos++)
                        for (byte row = 0; row < 3; row++)
                        {
                            aroundObjs[index++] = cstate.GetSlotTransform(
                                log.TargetInfos[0].TargetIsPlayer,
                                new Position(row, pos));
                        }
                    ret = new EffectCtrl[] { new EffectCtrl(xftInfo, casterObj, aroundObjs, log.TargetInfos) };
                    break;
                case EftBehaviour.AriseAOE:
                    casterObj = cstate.GetSlotTransform(log.CasterIsPlayer, log.CasterPos);
                    // AOE cases pass a single anchor at the first target, while the full
                    // TargetInfos still goes to the controller.
                    aroundObjs = new Transform[] { cstate.GetSlotTransform(log.TargetInfos[0].TargetIsPlayer, log.TargetInfos[0].TargetPos) };
                    ret = new EffectCtrl[] { new EffectCtrl(xftInfo, casterObj, aroundObjs, log.TargetInfos) };
                    break;
                case EftBehaviour.MissileAOE:
                    casterObj = srcBody != null ? srcBody.GetAtkObj(0, skillType) : cstate.GetSlotTransform(log.CasterIsPlayer, log.CasterPos);

                    AvatarController body = cstate.GetAvatarCtrl(log.TargetInfos[0].TargetIsPlayer, log.TargetInfos[0].TargetPos);
                    // The missile version aims at the first target's body hit point rather than
                    // its slot when an avatar exists.
                    aroundObjs = new Transform[] { body != null ? body.HitObjBody : cstate.GetSlotTransform(log.TargetInfos[0].TargetIsPlayer, log.TargetInfos[0].TargetPos) };
                    ret = new EffectCtrl[] { new EffectCtrl(xftInfo, casterObj, aroundObjs, log.TargetInfos) };
                    break;
                case EftBehaviour.AriseRepeat:
                    casterObj = cstate.GetSlotTransform(log.CasterIsPlayer, log.CasterPos);

                    // Repeat cases build one controller over all targets in log order;
                    // ShouldMergeLog reports these skills.
                    aroundObjs = new Transform[log.TargetInfos.Length];
                    for (int i = 0; i < aroundObjs.Length; i++)
                    {
                        aroundObjs[i] = cstate.GetSlotTransform(log.TargetInfos[i].TargetIsPlayer, log.TargetInfos[i].TargetPos);
                    }
                    ret = new EffectCtrl[] { new EffectCtrl(xftInfo, casterObj, aroundObjs, log.TargetInfos) };
                    break;
                case EftBehaviour.MissileRepeat:
                    casterObj = srcBody != null ? srcBody.GetAtkObj(0, skillType) : cstate.GetSlotTransform(log.CasterIsPlayer, log.CasterPos);

                    aroundObjs = new Transform[log.TargetInfos.Length];
                    for (int i = 0; i < log.TargetInfos.Length; i++)
                    {
                        targetBody = cstate.GetAvatarCtrl(log.TargetInfos[i].TargetIsPlayer, log.TargetInfos[i].TargetPos);
                        aroundObjs[i] = targetBody != null ? targetBody.HitObjBody : cstate.GetSlotTransform(log.TargetInfos[i].TargetIsPlayer, log.TargetInfos[i].TargetPos);
                    }

                    ret = new EffectCtrl[] { new EffectCtrl(xftInfo, casterObj, aroundObjs, log.TargetInfos) };

                    break;
                case EftBehaviour.Bounce:
                case EftBehaviour.Chain:
                    // Bounce and Chain collect every target's hit point in log order and send a
                    // single controller from attack point 0 through them.
                    Transform[] hitObjs = new Transform[log.TargetInfos.Length];
                    for (int i = 0; i < log.TargetInfos.Length; i++)
                    {
                        SkillTargetInfo info = log.TargetInfos[i];
                        AvatarController body0 = cstate.GetAvatarCtrl(info.TargetIsPlayer, info.TargetPos);
                        hitObjs[i] = body0 != null ? body0.HitObjBody : cstate.GetSlotTransform(info.TargetIsPlayer, info.TargetPos);
                    }

                    ret = new EffectCtrl[] { new EffectCtrl(xftInfo,
                        srcBody != null ? srcBody.GetAtkObj(0, skillType) : cstate.GetSlotTransform(log.CasterIsPlayer, log.CasterPos),
                        hitObjs, log.TargetInfos) };
                    break;
                case EftBehaviour.AriseHead:
                case EftBehaviour.AriseBody:
                case EftBehaviour.AriseFoot:
                    // Here each effect starts at the target's own slot, not at the caster. It ends
                    // at the matching head, body or foot hit point, or at the slot itself when no
                    // avatar is there.
                    ret = new EffectCtrl[log.TargetInfos.Length];
                    for (int i = 0; i < log.TargetInfos.Length; i++)
                    {
                        casterObj = cstate.GetSlotTransform(log.TargetInfos[i].TargetIsPlayer, log.TargetInfos[i].TargetPos);
                        AvatarController body1 = cstate.GetAvatarCtrl(log.TargetInfos[i].TargetIsPlayer, log.TargetInfos[i].TargetPos);

                        if (body1 != null)
                        {
                            if (xftInfo.Behaviour == EftBehaviour.AriseHead)
                            {
                                targetObj = body1.HitObjHead;
                            }
                            else if (xftInfo.Behaviour == EftBehaviour.AriseBody)
                            {
                                targetObj = body1.HitObjBody;
                            }
                            else if (xftInfo.Behaviour == EftBehaviour.AriseFoot)
                            {
                                targetObj = body1.HitObjFoot;
                            }
                        }
                        else
                        {
                            targetObj = casterObj;
                        }

                        ret[i] = new EffectCtrl(xftInfo, casterObj, targetObj, log.TargetInfos[i]);
                    }

                    break;
                default:
                    break;
            }

        }

        return ret;
    }

    /// <summary>
    /// 技能连续发射特效技能
    /// </summary>
    /// <param name="skillid"></param>
    /// <returns></returns>
    public bool ShouldMergeLog(int skillid)
    {
        if (mXftMap.ContainsKey(skillid))
        {
            // Only the two repeat behaviours, which CreateXftList builds as one controller over
            // all targets, return true.
            return mXftMap[skillid].Behaviour == EftBehaviour.MissileRepeat || mXftMap[skillid].Behaviour == EftBehaviour.AriseRepeat;
        }

        return false;
    }

    /// <summary>
    /// 技能是否需要做后退行为
    /// </summary>
    /// <param name="skillID"></param>
    /// <returns></returns>
    public bool IsSkillNeedMoveAvatar(int skillID)
    {
        // Skills without an entry never move the avatar.
        return mXftMap.ContainsKey(skillID) ? mXftMap[skillID].MoveAvatar : false;
    }

    /// <summary>
    /// 从对象池里取得特效对象组件
    /// </summary>
    /// <param name="eftName"></param>
    /// <returns></returns>
    public CompWrapper GetEffectComp(string eftName)
    {
        // Null or empty names return null before either cache is touched.
        if (string.IsNullOrEmpty(eftName))
        {
            return null;
        }

        //Cache检查
        if (!mEftCache.ContainsKey(eftName))
        {
            // Seltenor is tried first and wins over the pool folders whenever it has the name. A
            // miss is not recorded, so Resources.Load is tried again on every call for that name.
            Object obj = Resources.Load(string.Format("Effect/Prefab/Seltenor/{0}", eftName));
            if (obj != null)
            {
                GameObject go = Instantiate(obj, Vector3.zero, Quaternion.identity) as GameObject;
                if (go != null)
                {
                    go.name = eftName;
                    go.transform.parent = mCacheRoot;
                    go.SetActiveRecursively(false);
                    ParticleSysComp pc = go.GetComponent<ParticleSysComp>();
                    // The list starts with this first instance; the clone step below adds later
                    // ones.
                    mEftCache[eftName] = new List<ParticleSysComp>();
                    mEftCache[eftName].Add(pc);
                }
            }
        }

        //Pool检查
        if (!mCompPool.ContainsKey(eftName))
        {
            // Pool loading also runs when Seltenor already has the name, but the Seltenor branch
            // below returns first, so such a template is not used while that entry exists.
            Object obj = Resources.Load(string.Format("Effect/Prefab/DynElement/{0}", eftName));
            if (obj != null)
            {
                GameObject go = Instantiate(obj, Vector3.zero, Quaternion.identity) as GameObject;
                if (go != null)
                {
                    go.name = eftName;
                    go.transform.parent = mCacheRoot;
                    go.SetActiveRecursively(false);
                    mCompPool.Add(eftName, new CompWrapper(go));
                }
            }

            // SKMagic is tried after DynElement under the same name.
            obj = Resources.Load(string.Format("Effect/Prefab/SKMagic/{0}", eftName));
            if (obj != null)
            {
                GameObject go = Instantiate(obj, Vector3.zero, Quaternion.identity) as GameObject;
                if (go != null)
                {
                    go.name = eftName;
                    go.transform.parent = mCacheRoot;
                    go.SetActiveRecursively(false);
                    mCompPool.Add(eftName, new CompWrapper(go));
                }
            }
        }


        if (mEftCache.ContainsKey(eftName))
        {
            // The first inactive instance is reused. It only counts as taken once the caller
            // activates it, so two calls made before either activates get the same instance.
            foreach (ParticleSysComp comp in mEftCache[eftName])
            {
                if (!comp.IsActive())
                {
                    return new CompWrapper(comp);
                }
            }

            // With every instance busy, the first child of the cache root named eftName is cloned
            // and deactivated, and the clone joins the list; the list grows with peak use and
            // nothing here trims it.
            GameObject cached = mCacheRoot.FindChild(eftName).gameObject;
            GameObject go = Instantiate(cached, Vector3.zero, Quaternion.identity) as GameObject;
            go.SetActiveRecursively(false);
            go.name = eftName;
            go.transform.parent = mCacheRoot;
            ParticleSysComp pc = go.GetComponent<ParticleSysComp>();
            mEftCache[eftName].Add(pc);

            return new CompWrapper(pc);
        }

        if (mCompPool.ContainsKey(eftName))
        {
            // Pool effects get a fresh copy under Temp on every call; the template is inactive, so
            // the copy stays inactive until the caller activates it.
            GameObject tmpObj = Instantiate(mCompPool[eftName].gameObject, Vector3.zero, Quaternion.identity) as GameObject;
            tmpObj.name = eftName;
            tmpObj.transform.parent = mTempRoot;
            return new CompWrapper(tmpObj);
        }

        // Reached when no folder has the name; the Seltenor load is also tried again on the next
        // call.
        Debug.Log(string.Format("Effect {0} not found", eftName));
        return null;
    }

    public void BindEffectToAvatar(CompWrapper comp, int bufId, Transform avatarTrans)
    {
        if (comp == null)
        {
            return;
        }

        // Components without a ParticleSysComp skip the cache step and are only reparented.
        ParticleSysComp pc = comp.transform.GetComponent<ParticleSysComp>();
        if (pc != null)
        {
            if (mXftMap.ContainsKey(bufId))
            {
                // The list is found through the skill's XftName, not the object's name. Removing
                // the instance keeps GetEffectComp from handing it out while the avatar holds it.
                // An emptied list is dropped, so the next request loads the prefab from Resources
                // again.
                if (mEftCache.ContainsKey(mXftMap[bufId].XftName))
                {
                    string eftName = mXftMap[bufId].XftName;
                    List<ParticleSysComp> list = mEftCache[eftName];

                    if (list.Remove(pc))
                    {
                        if (list.Count == 0)
                        {
                            mEftCache.Remove(eftName);
                        }
                    }
                }
            }
        }
        comp.transform.parent = avatarTrans;
    }

    /// <summary>
    /// 播放特效
    /// </summary>
    /// <param name="eftName"></param>
    /// <param name="pos"></param>
    /// <param name="forwardDir"></param>
    public CompWrapper PlayEffect(string eftName, Vector3 pos, Vector3 forwardDir)
    {
        // Expects the name to resolve; the wrapper is placed and turned before Active, so it
        // starts in position.
        CompWrapper comp = GetEffectComp(eftName);
        comp.transform.position = pos;
        comp.transform.forward = forwardDir;
        comp.Active();

        return comp;
    }

    /// <summary>
    /// 非伤害性技能特效
    /// </summary>
    /// <param name="skillId"></param>
    /// <param name="target"></param>
    /// <returns></returns>
    public CompWrapper PlayEffect(int skillId, AvatarController target)
    {
        // The attach point follows the behaviour: area Arise effects go at the feet, missiles and
        // AriseBody at the body, and AriseHead at the head. Bounce, Chain, Beam and unknown skills
        // return null. The effect faces the target's forward direction.
        if (target != null && mXftMap.ContainsKey(skillId))
        {
            XftInfo info = mXftMap[skillId];
            switch (info.Behaviour)
            {
                case EftBehaviour.AriseRow:
                case EftBehaviour.AriseCol:
                case EftBehaviour.AriseAll:
                case EftBehaviour.AriseAOE:
                case EftBehaviour.AriseRepeat:
                    return PlayEffect(info.XftName, target.HitObjFoot.position, target != null ? target.transform.forward : Vector3.forward);
                case EftBehaviour.MissileAvatar:
                case EftBehaviour.MissileRow:
                case EftBehaviour.MissileCol:
                case EftBehaviour.MissileAll:
                case EftBehaviour.MissileAOE:
                case EftBehaviour.MissileRepeat:
                    return PlayEffect(info.XftName, target.HitObjBody.position, target != null ? target.transform.forward : Vector3.forward);
                case EftBehaviour.AriseHead:
                    return PlayEffect(info.XftName, target.HitObjHead.position, target != null ? target.transform.forward : Vector3.forward);
                case EftBehaviour.AriseBody:
                    return PlayEffect(info.XftName, target.HitObjBody.position, target != null ? target.transform.forward : Vector3.forward);
                case EftBehaviour.AriseFoot:
                    return PlayEffect(info.XftName, target.HitObjFoot.position, target != null ? target.transform.forward : Vector3.forward);
                case EftBehaviour.Bounce:
                case EftBehaviour.Chain:
                case EftBehaviour.Beam:
                    break;
                default:
                    break;
            }
        }

        return null;
    }

    /// <summary>
    /// 技能加载时预加载自己需要的资源
    /// </summary>
    /// <param name="skId"></param>
    public void PreloadEffectResource(int skId)
    {
        if (mXftMap.ContainsKey(skId))
        {
            XftInfo info = mXftMap[skId];
            // Calls GetEffectComp for the skill effect and then the hit effect, so their prefabs
            // are loaded into the caches now; the returned wrappers are not kept and go straight
            // to Destroy(true). An empty HitXftName returns null without loading.
            CompWrapper comp = GetEffectComp(info.XftName);
            if (comp != null)
            {
                comp.Destroy(true);
            }
            comp = GetEffectComp(info.HitXftName);
            if (comp != null)
            {
                comp.Destroy(true);
            }
        }
    }

    /// <summary>
    /// 播放技能特效
    /// </summary>
    /// <param name="xftCtrl"></param>
    /// <returns></returns>
    IEnumerator PlayXft(EffectCtrl xftCtrl)
    {
        // Fires once, then calls DoUpdate once per frame with that frame's delta time until it
        // reports Die; yield return null waits one frame.
        xftCtrl.Fire();
        while (xftCtrl.DoUpdate(Time.deltaTime) != EftUpdateRetCode.Die)
        {
            yield return null;
        }
    }

    public void DeActiveAllEffect()
    {
        // Only Seltenor cache instances are switched off; copies under Temp and effects bound to
        // avatars stay as they are.
        foreach (List<ParticleSysComp> pscomps in mEftCache.Values)
        {
            foreach (ParticleSysComp comp in pscomps)
            {
                if (comp.IsActive())
                {
                    comp.DeActive();
                }
            }
        }
    }

    public void ClearEffectCache()
    {
        foreach (List<ParticleSysComp> pscomps in mEftCache.Values)
        {
            for (int i = 0; i < pscomps.Count; i++)
            {
                // GameObject.Destroy is deferred to the end of the frame, so the lists and
                // children stay valid while these loops run.
                GameObject.Destroy(pscomps[i].gameObject);
            }

            pscomps.RemoveRange(0, pscomps.Count);
        }
        // After this, the next GetEffectComp call for any name loads its prefab from Resources
        // again.
        mEftCache.Clear();

        foreach (CompWrapper comp in mCompPool.Values)
        {
            GameObject.Destroy(comp.gameObject);
        }
        mCompPool.Clear();

        for (int i = 0; i < mTempRoot.childCount; i++)
        {
            GameObject.Destroy(mTempRoot.GetChild(i).gameObject);
        }
        // DetachChildren unparents the children now, so Temp reads as empty before the deferred
        // destroys happen.
        mTempRoot.DetachChildren();
    }


    public void LoadDataFromLib()
    {
        // Clearing first lets a reload replace the table; SkillIDs in XftList must be unique,
        // because Dictionary.Add throws on a duplicate.
        mXftMap.Clear();
        XftLib lib = GetComponent<XftLib>();
        foreach (XftInfo info in lib.XftList)
        {
            mXftMap.Add(info.SkillID, info);
        }
    }
}
