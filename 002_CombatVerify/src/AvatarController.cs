/*
 * Drives the on-screen body of one combat unit. Awake caches animation clips and the original
 * renderer materials, Init binds the controller to a unit model, and PlayAnim then plays idle,
 * hit, attack, die and move clips together with their per-animation particle effects. Static
 * helpers turn skill-effect results into HP changes, text pop-ups, buff visuals, summons and
 * revives by calling into each target's controller. Buff visuals are kept in a list keyed by buff
 * id, and per-category counters of special buffs decide when the body is hidden, given the stone
 * shader or frozen. Death runs as the AfterDie coroutine, and Revive waits for it through IsDying.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AvatarController : MonoBehaviour
{
	/// <summary>
	/// Awake looks up each AvatarAnim value at its integer index, so the position of each name here
	/// is the mapping from enum state to the clip name in the model's Animation component.
	/// </summary>
	static readonly string[] AnimNameInFBX=new string[7] { "idle", "hited", "die", "attack", "sp_attack" ,"pas_attack","move"};
    /// <summary>
    /// Init picks the prefab by mData.CardType, so card types 0 to 3 map to these entries in order.
    /// </summary>
    static readonly string[] ClassAuraPrefab = new string[4] { "Effect/Misc/Prefab/AuraSword", "Effect/Misc/Prefab/AuraBow", "Effect/Misc/Prefab/AuraMagic", "Effect/Misc/Prefab/AuraBook" };
    public Transform PreviewCameraTransform;

    public Transform[] AtkObjList;
    /// <summary>
    /// Returns the idx-th (zero-based) entry of AtkObjList whose name matches the type: 2 matches
    /// "PasAtkObj", 1 matches "SpAtkObj" and any other value matches "AtkObj". For example, idx 1
    /// and type 0 over [AtkObj, SpAtkObj, AtkObj] returns the third entry.
    /// </summary>
    public Transform GetAtkObj(int idx,int atkObjType)
    {
        if(atkObjType==2)
        {
            foreach (Transform item in AtkObjList)
            {
                if (item.name.Equals("PasAtkObj"))
                {
                    // The post-decrement compares before counting down, so the entry is returned
                    // when idx reaches zero on a name match.
                    if (idx-- == 0)
                    {
                        return item;
                    }
                }
            }
        }
        else if (atkObjType == 1)
        {
            foreach (Transform item in AtkObjList)
            {
                if (item.name.Equals("SpAtkObj"))
                {
                    if (idx-- == 0)
                    {
                        return item;
                    }
                }
            }
        }
        else
        {
            foreach (Transform item in AtkObjList)
            {
                if (item.name.Equals("AtkObj"))
                {
                    if (idx-- == 0)
                    {
                        return item;
                    }
                }
            }
        }
        // Reached when there are fewer matching entries than idx + 1, or none at all.
        return AtkObjList[0];
    }
    public Transform HitObjHead;
    public Transform HitObjBody;
    public Transform HitObjFoot;

    public float DefAtkTriggerTime = 0.5f;
    public float ActAtkTriggerTime = 0.5f;
    public float PasAtkTriggerTime = 0.5f;

    /// <summary>
    /// Indexed by AvatarAnim and null slots are skipped. Slot 0 (IDLE) is reactivated whenever a
    /// timed animation effect ends.
    /// </summary>
    public ParticleSysComp[] AnimEftCompList = new ParticleSysComp[(int)AvatarAnim.STATE_SIZE];
    /// <summary>
    /// When this is not Normal, death swaps the materials to this shader, and Init and Revive
    /// switch them back to Normal.
    /// </summary>
    public ShaderType DieShaderType;
    public AvatarMoveAnim MoveAnim;
	
	UnitModel mData;
	HPGauge mHP;

    Transform mShadow;
    Transform mBossAura=null;
    Transform mActiveSkillAura=null;
    Transform mClassAura = null;
    bool mIsClassAuraActive = false;
    /// <summary>
    /// Set when the five freezing special-buff counters first total 1. Cleared when they drop back
    /// to 0, or on death.
    /// </summary>
    bool mFreezeAnim=false;

    /// <summary>
    /// DB_Buff.effect_type values matched by position to the SpBuffTypeName slots. For example,
    /// effect_type 8 sits at index 3 and so bumps the Shihua counter.
    /// </summary>
    static readonly int[] SpBuffEffectType=new int[6]{2,5,6,8,11 ,20};
	/// <summary>
	/// Slot indices into mSpBuffCounter. Total is the array size and must equal the length of
	/// SpBuffEffectType.
	/// </summary>
	enum SpBuffTypeName{Bingdong=0,Mabi=1,Xuanyun=2,Shihua=3,Shuimian=4,Fangzhu = 5 ,Total=6};
    /// <summary>
    /// Pairs of buff id and visual component. The same id can appear more than once; duplicates
    /// after the first store a null component.
    /// </summary>
    List<KeyValuePair<int,CompWrapper>> mBufEffectCompList = new List<KeyValuePair<int, CompWrapper>>();
	/// <summary>
	/// Counts overlapping buffs per special type, so visual changes fire only on the 0 to 1 and 1
	/// to 0 transitions rather than on every add or remove.
	/// </summary>
	int[] mSpBuffCounter=new int[(int)SpBuffTypeName.Total];


    /// <summary>
    /// A slot stays null when the model has no clip for that state, which makes PlayAnim return 0
    /// and play nothing.
    /// </summary>
    AnimationClip[] mAnimClips = new AnimationClip[(int)AvatarAnim.STATE_SIZE];
    /// <summary>
    /// Countdown in seconds until PlayPrevAnim starts the next random attack.
    /// </summary>
    float mPrevAnimInterval = 1.0f;

    /// <summary>
    /// The sharedMaterials of each renderer, captured in Awake before any swap. ChangeShader
    /// restores them for Normal and copies their main textures into effect materials.
    /// </summary>
    Material[][] mNormalMat;
    Renderer[] mMeshRenderer;
    /// <summary>
    /// ChangeShader ignores a request equal to this value, so repeating the same type does nothing
    /// and returns 0.
    /// </summary>
    ShaderType mCurShader;

    /// <summary>
    /// Static, so the flag is shared by every avatar. While it is false, each avatar's Update keeps
    /// playing random preview attacks.
    /// </summary>
    public static bool StopPrevAnim { get; set; }
    public bool IsMoving { get; private set; }
    /// <summary>
    /// True from the start of AfterDie until its cleanup finishes. Revive waits on this flag.
    /// </summary>
    public bool IsDying { get; private set; }

    void Awake()
    {
        // Per-animation effects start off; PlayAnim turns on the one for the current state.
        SetEftCompActive(false);

        List<Renderer> list = new List<Renderer>();
        foreach (var item in GetComponentsInChildren<Renderer>())
        {
            // Only mesh and skinned mesh renderers take part in shader swaps; particle and other
            // renderers are left alone.
            if (!(item is MeshRenderer||item is SkinnedMeshRenderer)) continue;
            list.Add(item);
        }
        mMeshRenderer = list.ToArray();
        mNormalMat = new Material[mMeshRenderer.Length][];
        for (int i = 0; i < mMeshRenderer.Length; ++i)
        {
            // Saved before ChangeShader ever assigns .materials, so these remain the original
            // shared materials.
            mNormalMat[i] = mMeshRenderer[i].sharedMaterials;
        }

        for (AvatarAnim i = AvatarAnim.IDLE; i < AvatarAnim.STATE_SIZE; ++i)
        {
			AnimationState state = animation[AnimNameInFBX[(int)i]];
			if(state!=null)
			{
	            // A state without a clip is logged, but null is still stored, so the state is
	            // treated as missing later on.
	            if (null == state.clip)Debug.LogError(state.name+"  "+name);
	            mAnimClips[(int)i] = state.clip;
			}
        }
        // Applies the battle speed to the idle and die states; attack and hit states get their
        // speed when queued in PlayAnim.
        AdjustAnimSpeed();

        GameObject obj = Instantiate(Resources.Load("Effect/Misc/Prefab/Prefab_CharShadow")) as GameObject;
        mShadow = obj.transform;
        // Parented to the foot anchor with zero offset and unit scale, so the shadow follows the
        // feet.
        mShadow.parent = HitObjFoot;
        mShadow.localPosition = Vector3.zero;
        mShadow.localScale = Vector3.one;

        obj = Instantiate(Resources.Load("Effect/Misc/Prefab/Prefab_ActiveSkillReady")) as GameObject;
        mActiveSkillAura = obj.transform;
        mActiveSkillAura.parent = HitObjFoot;
        mActiveSkillAura.localPosition = Vector3.zero;
        mActiveSkillAura.localScale = Vector3.one;
        // Hidden until ToggleActiveSkillHint shows it.
        mActiveSkillAura.gameObject.SetActiveRecursively(false);


    }
    public void Init(AvatarController ac)
    {
		// Moves this object under ac's parent and then rebinds ac's unit model to this controller
		// through Init, which overwrites the model's AvatarCrtl.
		transform.parent=ac.transform.parent;
        Init(ac.mData);
    }
    /// <summary>
    /// Resets the object to a fresh idle state for a unit. It can run again on the same object: the
    /// existing HP gauge, boss aura and class aura are reused, and leftover buffs are removed.
    /// </summary>
    public void Init(UnitModel unit)
    {
        // Reset first, because Init can run on an avatar that was moved or hidden by translation.
        transform.localPosition = Vector3.zero;
        transform.localRotation = Quaternion.identity;

        mData = unit;
        mData.AvatarCrtl = this;

        if (null == mHP)
        {
            mHP = gameObject.AddComponent<HPGauge>();
        }
        // The gauge starts from the model's current HP, its shield buff value, max HP and card
        // type.
        mHP.InitValues(mData.Hp, mData.GetUnitBuff().GetValBuff(BUFF_MEMBERS.shield), mData.MaxHp, 0, mData.CardType);
        // Chieftain and Boss units get the aura. Any other unit destroys an aura left over from an
        // earlier Init.
        if (unit.UType == UnitType.Chieftain||unit.UType==UnitType.Boss)
        {
            if (null == mBossAura)
            {
                GameObject obj = Instantiate(Resources.Load("Effect/Misc/Prefab/Prefab_ChieftainAura")) as GameObject;
                mBossAura = obj.transform;
            }
            mBossAura.parent = HitObjFoot;
            mBossAura.localPosition = Vector3.zero;
            mBossAura.localScale= Vector3.one;
        }
        else if (mBossAura != null)
        {
            Destroy(mBossAura.gameObject);
            mBossAura = null;
        }

        // The prefab is chosen only when no class aura exists yet; later calls reuse the existing
        // object.
        if (null == mClassAura)
        {
            GameObject obj = Instantiate(Resources.Load(ClassAuraPrefab[mData.CardType])) as GameObject;
            mClassAura = obj.transform;
        }
        mClassAura.parent = HitObjFoot;
        mClassAura.localScale = Vector3.one;
        mClassAura.localPosition = new Vector3(0, 0.05f, 0);
        mClassAura.gameObject.SetActiveRecursively(false);

        mActiveSkillAura.gameObject.SetActiveRecursively(false);
        
        // Each RemoveBuffEffect call removes one entry with that key, so the list shrinks on every
        // pass, and the counters and freeze state unwind with it.
        while (mBufEffectCompList.Count > 0)
        {
            RemoveBuffEffect(mBufEffectCompList[mBufEffectCompList.Count - 1].Key);
        }
        // ChangeShader returns at once when the current shader is already Normal.
        if (DieShaderType != ShaderType.Normal)
        {
            ChangeShader(ShaderType.Normal);
        }
        // Shows the shadow, aura and HP bar, and moves every child renderer to the "Avatar" layer.
        SetVisible(true, true);
        PlayAnim(AvatarAnim.IDLE);
    }

    void Update()
    {
        if (!StopPrevAnim)
        {
            // Random preview attacks run only while the static StopPrevAnim flag is off.
            PlayPrevAnim(Time.deltaTime);
        }
        if (mActiveSkillAura != null && mActiveSkillAura.gameObject.active)
        {
            // Spins the skill-ready aura at 360 degrees per second around Y.
            mActiveSkillAura.Rotate(0, 360 * Time.deltaTime, 0);
        }

        if (mClassAura != null && mClassAura.gameObject.active)
        {
            // Spins around local Z at 320 degrees per second when active and 24 when idle.
            mClassAura.Rotate(0, 0, mIsClassAuraActive ? 320 * Time.deltaTime : 24 * Time.deltaTime);
        }
    }

    /// <summary>
    /// Starts one coroutine per effect, all running in parallel, and returns the longest
    /// ApproximatelyLifeTime as the wait. Lifetimes of 0.8, 1.5 and 1.2 return 1.5. With no caster,
    /// the effects run on the EffectManager instance instead.
    /// </summary>
    public static float PlaySkillEffect(AvatarController caster, bool isTreSkill, EffectCtrl[] xftList)
    {
        float invokeDelay = 0;
        foreach (var xftCtrl in xftList)
        {
            if (null != caster)
            {
                caster.StartCoroutine(PlayXft(caster, isTreSkill, xftCtrl));
            }
            else
            {
                EffectManager.Instance().StartCoroutine(PlayXft(caster, isTreSkill, xftCtrl));
            }            
            if (invokeDelay < xftCtrl.ApproximatelyLifeTime)
            {
                invokeDelay = xftCtrl.ApproximatelyLifeTime;
            }
        }
        return invokeDelay;
    }
    /// <summary>
    /// Fires the effect, then steps DoUpdate once per frame. TriggerEvent applies battle logs and
    /// shakes the camera; Die ends the coroutine.
    /// </summary>
    static IEnumerator PlayXft(AvatarController caster, bool isTreSkill, EffectCtrl xftCtrl)
    {
        xftCtrl.Fire();
        for (; ; )
        {
            EftUpdateRetCode resultCode = xftCtrl.DoUpdate(Time.deltaTime);
            switch (resultCode)
            {
                case EftUpdateRetCode.Continue:
                    yield return null;
                    break;
                case EftUpdateRetCode.TriggerEvent:
                    // Row, column, all and AOE behaviours apply every target log at once; other
                    // behaviours apply only the current log.
                    switch (xftCtrl.EffectBehaviour)
                    {
                        case EftBehaviour.AriseRow:
                        case EftBehaviour.AriseCol:
                        case EftBehaviour.AriseAll:
                        case EftBehaviour.MissileRow:
                        case EftBehaviour.MissileCol:
                        case EftBehaviour.MissileAll:
                        case EftBehaviour.AriseAOE:
                        case EftBehaviour.MissileAOE:
                            DemoBattleLogs(caster, isTreSkill, xftCtrl.AllLogs);
                            break;
                        default:
                            DemoBattleLogs(caster, isTreSkill, xftCtrl.CurLog);
                            break;
                    }
                    CardGame.Instance().MainCamera.Shake(xftCtrl.CameraShakeValue);
                    yield return null;
                    break;
                case EftUpdateRetCode.Die:
                    yield break;
            }
        }
    }
    /// <summary>
    /// Sums the delay from each target. Two targets whose death clips last 1.2 and 0.8 seconds
    /// return 2.0.
    /// </summary>
    public static float DemoBattleLogs(AvatarController caster,bool isTreSkill, IEnumerable<SkillTargetInfo> logs)
    {
        float invokeDelay = 0;
        foreach (var targetInfo in logs)
        {
            invokeDelay+=DemoBattleLogs(caster,isTreSkill, targetInfo);
        }
        return invokeDelay;
    }
    /// <summary>
    /// Applies every result for one target and returns the length of the last death animation it
    /// started, or 0 if it started none.
    /// </summary>
    public static float DemoBattleLogs(AvatarController caster, bool isTreSkill, SkillTargetInfo targetInfo)
    {
        float invokeDelay = 0;
        if(targetInfo==null)return invokeDelay;
        
		CombatState combat=CombatState.Instance;
        // The target avatar is looked up by side and position, not carried in the log.
        AvatarController tgtAva= combat.GetAvatarCtrl(targetInfo.TargetIsPlayer,targetInfo.TargetPos);
        foreach (var affectAttr in targetInfo.AffectedAttributes)
        {
            switch (affectAttr.ResultType)
            {
                case SKILL_RESULT_TYPE.FAIL:
					// A failure is shown over the caster rather than the target.
					caster.ShowText(1,UITextAnimationType.FAIL);
                    break;
                case SKILL_RESULT_TYPE.MISS:
                case SKILL_RESULT_TYPE.AVOIDED:
                case SKILL_RESULT_TYPE.AOE_AVOIDED:
                    // Miss text is shown only on a living target.
                    if (!tgtAva.IsDead()) {
                        tgtAva.ShowText(1, UITextAnimationType.MISS);
                    }
                    break;
				case SKILL_RESULT_TYPE.BUFF_RESIST_SUC:
                    if (!tgtAva.IsDead()) {
                        tgtAva.ShowText(1, UITextAnimationType.RESIST);
                    }
					break;
                case SKILL_RESULT_TYPE.HP:
                case SKILL_RESULT_TYPE.BUFF_HP:
                case SKILL_RESULT_TYPE.CRITICAL_DAMAGE:
                case SKILL_RESULT_TYPE.SUCK_BLOOD:
                case SKILL_RESULT_TYPE.REMEDY_VAL:
                    if (null == tgtAva)
                    {
                        break;
                    }
                    // A critical result also shows the cast text over the caster.
                    bool isCritical = affectAttr.ResultType == SKILL_RESULT_TYPE.CRITICAL_DAMAGE;
                    if (isCritical && caster != null)
					{
						caster.ShowText(1,UITextAnimationType.CRITICALHIT_CAST);
					}
					// The sign of Param1 picks the case. +30 heals and adds 30 to TotalHeal for a
					// player unit; -50 on an enemy adds 50 to TotalDamage; 0 changes nothing.
					if (affectAttr.Param1 > 0)
					{
                        if (tgtAva.mData.IsPlayer) {
                            CombatStatistics.TotalHeal += affectAttr.Param1;
                        }
                        tgtAva.ChangeHp(affectAttr.Param1,isCritical);
					}
					else if (affectAttr.Param1 < 0)
					{
                        if (!tgtAva.mData.IsPlayer)
                        {
                            CombatStatistics.TotalDamage += -affectAttr.Param1;
                        }
                        tgtAva.ChangeHp(affectAttr.Param1, isCritical);
						// IsDead reads the gauge value after the change above.
						if (tgtAva.IsDead())
						{
                            // Player deaths count only for units that are not summoned, confused
                            // or controlled.
                            if (tgtAva.mData.IsPlayer && !tgtAva.mData.Summoned && !tgtAva.mData.Confused && !tgtAva.mData.Controled)
                            {
                                CombatStatistics.TotalDieNum++;
                            }
							invokeDelay = tgtAva.PlayAnim(AvatarAnim.DIE);
						}
                        else if (caster != null || isTreSkill)
						{
							tgtAva.PlayAnim(AvatarAnim.HITED);
						}
					}
                    break;
				case SKILL_RESULT_TYPE.ADD_SHIELD:
				case SKILL_RESULT_TYPE.LOST_SHIELD:
					tgtAva.ChangeShiled(affectAttr.Param1);
					break;
                case SKILL_RESULT_TYPE.BUFF_APPEND:
                    // Spawns the buff visual through EffectManager and registers it under the buff
                    // id.
                    tgtAva.AddBuffEffect(affectAttr.Param1,EffectManager.Instance().PlayEffect(affectAttr.Param1, tgtAva));
                    break;
                case SKILL_RESULT_TYPE.BUFF_REMOVE:
					tgtAva.RemoveBuffEffect(affectAttr.Param1);
                    break;
                case SKILL_RESULT_TYPE.SUMMON:
                    combat.SummonAvatar(targetInfo.TargetIsPlayer,affectAttr.Param1);
                    break;
                case SKILL_RESULT_TYPE.SUMMON_DISPEAR:
                    tgtAva.DestroyAvatar();
                    break;
                case SKILL_RESULT_TYPE.CONFUSE_CONTROL:
                case SKILL_RESULT_TYPE.CONFUSE_RECOVER:
                    combat.MoveAvatar(PlayerModel.Pos2IdxPlus1(targetInfo.TargetIsPlayer,targetInfo.TargetPos),affectAttr.Param1);
                    break;
                case SKILL_RESULT_TYPE.TRANSFORM:
                case SKILL_RESULT_TYPE.TRANSFORM_RECOVER:
                    combat.ChangeAvatar(PlayerModel.Pos2IdxPlus1(targetInfo.TargetIsPlayer, targetInfo.TargetPos), affectAttr.Param1);
                    break;
                case SKILL_RESULT_TYPE.REVIVE:
                    // Param1 1 or 3 starts the revive coroutine, 2 plays the death animation and
                    // returns its length, and any other value is ignored.
                    switch (affectAttr.Param1)
                    {
                        case 1:
                        case 3:  
                            tgtAva.StartCoroutine(tgtAva.Revive());
                            break;
                        case 2:
                            invokeDelay = tgtAva.PlayAnim(AvatarAnim.DIE);
                            break;
                        default: break;
                    }
                    break;
                default:
                    break;
            }
        }
        return invokeDelay;
    }

    public void OnAvatarMoved()
    {
        // After a move, the gauge position is refreshed and each buff visual is re-centred
        // horizontally on the avatar while keeping its own height.
        mHP.UpdatePosition();
        foreach (KeyValuePair<int, CompWrapper> item in mBufEffectCompList)
        {
            if (null == item.Value) { continue; }
            Vector3 pos = transform.position;
            pos.Set(pos.x, item.Value.transform.position.y, pos.z);
            item.Value.transform.position = pos;
        }
    }

	IEnumerator Revive()
	{
        // Waits for AfterDie to finish, so its hiding and buff clearing cannot run after the
        // revival.
        while (IsDying)
        {
            yield return null;
        }
        if (DieShaderType != ShaderType.Normal)
        {
            ChangeShader(ShaderType.Normal);
        }
        // Renderer layers are restored only when a death shader is set, matching what AfterDie
        // hid.
        SetVisible(true,DieShaderType!=ShaderType.Normal);
		
		PlayAnim(AvatarAnim.IDLE);
        // Also undoes any hide-by-translation offset.
        transform.localPosition=Vector3.zero;
        transform.localRotation=Quaternion.identity;
	}

	public void Kill()
	{
		// The gauge must read mData.Hp before it is zeroed. Hp 120 sends -120 marked critical.
		mHP.ChangeHp(-mData.Hp, true);
		mData.Hp = 0;
		PlayAnim(AvatarAnim.DIE);
	}
	
	void ChangeHp(int delta,bool isCritical)
	{
        // A zero delta never reaches the gauge.
        if (0 == delta) return;
        mHP.ChangeHp(delta,isCritical);
	}

	void ChangeShiled(int delta)
	{
		if(0==delta)return;
		mHP.AddShield(delta);
	}
	
	void ShowText(int value,UITextAnimationType type)
	{
		mHP.ShowText(value,type);
	}

    void AddBuffEffect(int bufId, CompWrapper comp)
    {        
        // If the buff id is already present, the new visual is destroyed and null is stored. The
        // duplicate still adds a list entry and bumps its counter.
        if (null != comp)
        {
            foreach (var kvp in mBufEffectCompList)
            {
                if (kvp.Key == bufId)
                {
                    comp.Destroy(true);
                    comp = null;
                    break;
                }
            }
        }
        EffectManager.Instance().BindEffectToAvatar(comp, bufId, transform);
        mBufEffectCompList.Add(new KeyValuePair<int, CompWrapper>(bufId, comp));
		
		DB_Buff dbBuff;
		if(DBManager.Instance().FindBuffData(bufId,out dbBuff))
		{
			// On a special buff, the counter at the matching slot goes up. A Fangzhu count of
			// exactly 1 hides the avatar by translation, and a Shihua count of exactly 1 switches
			// to the StoneSkin shader.
			for(int i=0;i<SpBuffEffectType.Length;i++)
			{
				if(dbBuff.effect_type==SpBuffEffectType[i])
				{
					mSpBuffCounter[i]++;
					if(mSpBuffCounter[(int)SpBuffTypeName.Fangzhu]==1)
					{
						SetVisibleByTranslation(false);
					}
					if(mSpBuffCounter[(int)SpBuffTypeName.Shihua]==1)
					{
						ChangeShader(ShaderType.StoneSkin);	
					}
				}
			}
		}
		
        // Fangzhu is not part of the freeze total. The first freezing buff stops all animation and
        // sets every state's speed to 0.
        if (!mFreezeAnim)
        {
            int total = mSpBuffCounter[(int)SpBuffTypeName.Bingdong] + mSpBuffCounter[(int)SpBuffTypeName.Xuanyun] +
                        mSpBuffCounter[(int)SpBuffTypeName.Mabi] + mSpBuffCounter[(int)SpBuffTypeName.Shuimian] +
                        mSpBuffCounter[(int)SpBuffTypeName.Shihua];
            if (total == 1)
            {
                animation.Stop();
                foreach (AnimationState s in animation)
                {
                    s.speed = 0f;
                }
                mFreezeAnim = true;
            }
        }        
    }

    /// <summary>
    /// Removes the first entry with this id and destroys its visual with the false flag. An unknown
    /// id does nothing.
    /// </summary>
    void RemoveBuffEffect(int bufId)
    {		
		int findIdx=mBufEffectCompList.FindIndex(item=>item.Key==bufId);
        if (findIdx >= 0)
        {
            KeyValuePair<int, CompWrapper> item = mBufEffectCompList[findIdx];
            if (null != item.Value)
            {
                item.Value.Destroy(false);                
            }

            mBufEffectCompList.RemoveAt(findIdx);
			
			DB_Buff dbBuff;
			if(DBManager.Instance().FindBuffData(bufId,out dbBuff))
			{
				for(int i=0;i<SpBuffEffectType.Length;i++)
				{
					if(dbBuff.effect_type==SpBuffEffectType[i])
					{
						mSpBuffCounter[i]--;
						// These checks run after any special-buff decrement. When the counts are
						// already 0, they just reset the position and call ChangeShader(Normal),
						// which returns early if nothing changed.
						if(mSpBuffCounter[(int)SpBuffTypeName.Fangzhu]==0)
						{
							SetVisibleByTranslation(true);
						}
						if(mSpBuffCounter[(int)SpBuffTypeName.Shihua]==0)
						{
							ChangeShader(ShaderType.Normal);	
						}
					}
				}
			}
			
            // Once no freezing buff remains, animation speed goes back to 1 and idle restarts.
            if (mFreezeAnim)
            {
                int total = mSpBuffCounter[(int)SpBuffTypeName.Bingdong] + mSpBuffCounter[(int)SpBuffTypeName.Xuanyun] +
                            mSpBuffCounter[(int)SpBuffTypeName.Mabi] + mSpBuffCounter[(int)SpBuffTypeName.Shuimian] +
                            mSpBuffCounter[(int)SpBuffTypeName.Shihua];
                if (total == 0)
                {
                    foreach (AnimationState s in animation)
                    {
                        s.speed = 1f;
                    }
                    mFreezeAnim = false;
					PlayAnim(AvatarAnim.IDLE);
                }
            }
        }
    }

	void SetVisibleByTranslation(bool visible)
	{
		// Hides by moving 9999 units up in local space rather than deactivating, so coroutines and
		// components keep running. Showing puts the object back at its local origin.
		transform.localPosition=new Vector3(0,visible?0:9999,0);
	}

    void SetVisible(bool visible,bool affectAvatar)
    {
        // The shadow, boss aura and HP bar follow the visible flag.
        mShadow.gameObject.SetActiveRecursively(visible);
        if (mBossAura != null)
        {
            mBossAura.gameObject.SetActiveRecursively(visible);
        }

        if (affectAvatar)
        {
            // Renderers are hidden by layer, and every child renderer is switched, not only mesh
            // renderers.
            LayerMask lm = LayerMask.NameToLayer(visible ? "Avatar" : "TransparentFX");
            foreach (var item in GetComponentsInChildren<Renderer>())
            {
                item.gameObject.layer = lm;
            }
        }
        mHP.SetHpVisible(visible);
    }

    public void SetPowerBonus(bool isPlayer, float value, bool visible)
    {
        // The hint is shown only when requested, the value is nonzero and the unit is alive. The
        // value is passed as a floored percent: 0.157 becomes 15.
        visible = visible && value != 0 && !mData.Dead;
        mHP.UpdateHint(isPlayer, visible, Mathf.FloorToInt(value * 100));
    }

	public void SetHpVisible(bool visible)
	{		
		mHP.SetHpVisible(visible);
	}

    public void DestroyAvatar()
    {
        if (mHP != null)
        {
            mHP.Destroy();
        }
        Destroy(gameObject);
    }
    public bool IsDead()
    {
        // Death is judged by the gauge value, not by mData.Hp.
        if (mHP.Value <= 0)
        {
            return true;
        }
        return false;
    }

    public void ToggleActiveSkillHint(bool show)
    {
        // A dead unit has its hint hidden, whatever show says.
        if (IsDead())
        {
            mActiveSkillAura.gameObject.SetActiveRecursively(false);
            return;
        }
        mActiveSkillAura.gameObject.SetActiveRecursively(show);
    }

    public void SetClassAuraState(bool visible,bool active)
    {
        if (IsDead())return;

        // The aura is toggled only when its state changes. Hiding it leaves mIsClassAuraActive
        // unchanged.
        if (mClassAura.gameObject.active != visible)
        {
            mClassAura.gameObject.SetActiveRecursively(visible);
        }
        if (visible)
        {
            mIsClassAuraActive = active;
            // An active aura is drawn 15 percent larger, and Update spins it faster.
            mClassAura.localScale = mIsClassAuraActive ? Vector3.one * 1.15f : Vector3.one;
        }      
    }
    void SetEftCompActive(bool active)
    {
        if (AnimEftCompList != null)
        {
            foreach (ParticleSysComp item in AnimEftCompList)
            {
                if (item == null) continue;
                if (active) item.Active(); else item.DeActive();
            }
        }
    }

    void PlayPrevAnim(float deltaTime)
    {
        // Counts down by frame time; nothing happens until the interval runs out.
        mPrevAnimInterval -= deltaTime;
        if (mPrevAnimInterval > 0.0f) return;

        // Random.Range with ints excludes its maximum, hence the + 1: the pick is ATTACK or
        // SP_ATTACK in enum order.
        AvatarAnim state = (AvatarAnim)Random.Range((int)AvatarAnim.ATTACK, (int)AvatarAnim.SP_ATTACK + 1);
        // The integer Range gives 1 or 2 seconds, and the clip length is added next. An attack
        // clip of 1.4 seconds with a roll of 2 schedules the next one in 3.4 seconds.
        mPrevAnimInterval = Random.Range(1, 3);
        if (IsAnimClipExist(state))
        {
            mPrevAnimInterval += GetAnimClipLength(state);
            animation.PlayQueued(GetAnimClipName(state), QueueMode.PlayNow);
        }
        // Idle is queued to follow, so the avatar settles back after the attack.
        animation.PlayQueued(GetAnimClipName(AvatarAnim.IDLE), QueueMode.CompleteOthers);
    }
	
	public IEnumerator MoveAndPlayAnim(Vector3 targetPos,AvatarAnim state,bool needMove)
	{
		// With no move needed, or no move style set, this only plays the animation.
		if(!needMove || MoveAnim==AvatarMoveAnim.None)
		{
			PlayAnim(state);
			yield break;
		}
		Vector3 oldpos=transform.position;
		// The caller's wait ends once the return trip starts, which is after arriving and starting
		// the animation. The trip back waits for the animation length first.
		yield return StartCoroutine(MoveTo(0,targetPos));
		StartCoroutine(MoveTo(PlayAnim(state),oldpos));
	}
	
    IEnumerator MoveTo(float delay,Vector3 targetPos)
    {
        // IsMoving stays true through the optional delay, but an avatar that is dead at that point
        // aborts without moving.
        IsMoving = true;
        if (delay > 0)
        {
            yield return new WaitForSeconds(delay);
        }
        if (IsDead())
        {
            IsMoving = false;
            yield break;
        }
        PlayAnim(AvatarAnim.MOVE);
        if (MoveAnim == AvatarMoveAnim.Blink)
        {
            SoundManager.Instance().PlaySound("Blink");
            EffectManager.Instance().PlayEffect("ty_blink", transform.position, transform.forward);

            // The blink effect shows for 0.1 seconds, the avatar hides for 0.4 seconds, then
            // reappears at the target.
            yield return new WaitForSeconds(0.1f);
            SetVisibleByTranslation(false);

            yield return new WaitForSeconds(0.4f);
            SetVisibleByTranslation(true);
            transform.position = targetPos;
        }
        else
        {
            // Moves horizontally at 35 units per second. For Jump, the vertical speed starts at 25
            // and falls by 50 / moveTime per second, ending at -25 for an arc that lands at the
            // starting height. A distance of 7 gives moveTime 0.2 and a fall rate of 250.
            float Speed = 35;
            float SpeedV = MoveAnim == AvatarMoveAnim.Jump ? 25 : 0;
            float moveTime = Vector3.Distance(targetPos, transform.position) / Speed;
            float VSpeedDelta = -SpeedV * 2f / moveTime;
            transform.LookAt(targetPos);
            Vector3 dir = (targetPos - transform.position);
            // Flattened so horizontal travel comes only from dir and height only from SpeedV.
            dir.y = 0f;
            dir.Normalize();

            switch (MoveAnim)
            {
                case AvatarMoveAnim.Jump:
                    SoundManager.Instance().PlaySound("Jump_Start");
                    break;
                case AvatarMoveAnim.Dash:
                    SoundManager.Instance().PlaySound("Dash");
                    break;
                case AvatarMoveAnim.Run_Humanoid:
                    SoundManager.Instance().PlayInSeconds("Run_Humanoid", 0, moveTime);
                    break;
                case AvatarMoveAnim.Run_Tetrapod:
                    SoundManager.Instance().PlayInSeconds("Run_Tetrapod", 0, moveTime);
                    break;
            }
            float startTime = Time.time;
            float deltaTime = 0;
            for (; ; )
            {
                yield return new WaitForEndOfFrame();
                deltaTime = Time.time - startTime;
                startTime = Time.time;
                // When less than 0.03 seconds remain, it waits the remaining moveTime and then
                // snaps to the target.
                if ((moveTime - deltaTime) < 0.03f)
                {
                    yield return new WaitForSeconds(moveTime); transform.position = targetPos;
                    break;
                }
                moveTime -= deltaTime;
                Vector3 dv = Speed * deltaTime * dir;
                dv.y += SpeedV * deltaTime;
                transform.position += dv;
                SpeedV += VSpeedDelta * deltaTime;
            }
            // Undoes the LookAt rotation.
            transform.localRotation = Quaternion.identity;

            if (MoveAnim == AvatarMoveAnim.Jump)
            {
                SoundManager.Instance().PlaySound("Jump_End");
            }
        }
        PlayAnim(AvatarAnim.IDLE);
        IsMoving = false;
    }

    /// <summary>
    /// Returns the clip length scaled by battle speed, or 0 when the clip is missing. The effect
    /// switch and the end timer still run while the avatar is frozen, but the clip itself does not
    /// play then.
    /// </summary>
    public float PlayAnim(AvatarAnim state)
    {
        if (!IsAnimClipExist(state))
        {
            return 0.0f;
        }
        OnAnimEftStart(state);
        float life = GetAnimClipLength(state);
        switch (state)
        {
            case AvatarAnim.IDLE:
                // Idle, die and move restart their clip at once. Hit and attack clips are queued
                // at battle speed with idle queued after them.
                animation.Stop(); animation.Play(GetAnimClipName(AvatarAnim.IDLE));
                break;
            case AvatarAnim.HITED:
            case AvatarAnim.ATTACK:
            case AvatarAnim.SP_ATTACK:
            case AvatarAnim.PAS_ATTACK:
                if (!mFreezeAnim)
                {
                    animation.Stop();
                    animation.PlayQueued(GetAnimClipName(state), QueueMode.PlayNow).speed = BattleController.Instance.BatSpeed;
                    animation.PlayQueued(GetAnimClipName(AvatarAnim.IDLE), QueueMode.CompleteOthers).speed = BattleController.Instance.BatSpeed;
                }
                // The effect slot for this state turns off once the clip length has passed.
                StartCoroutine(OnAnimEndTrigger(life, (int)state));
                break;
            case AvatarAnim.DIE:
                animation.Stop(); animation.Play(GetAnimClipName(AvatarAnim.DIE));
                // The death cleanup runs after the clip, or after the fade if that is longer.
                StartCoroutine(AfterDie(life));
                break;
            case AvatarAnim.MOVE:
                animation.Stop(); animation.Play(GetAnimClipName(state));
                break;
        }
        return life;
    }
    void OnAnimEftStart(AvatarAnim curState)
    {
        foreach (ParticleSysComp item in AnimEftCompList)
        {
            if (item == null) continue;
            item.DeActive();
        }
        // All effect slots are turned off and only the current state's slot is turned on.
        ParticleSysComp pcomp = AnimEftCompList[(int)curState];
        if (pcomp != null) pcomp.Active(); 
    }
    IEnumerator OnAnimEndTrigger(float delay, int state)
    {
        if (delay > 0.0f)
        {
            yield return new WaitForSeconds(delay);
        }
        OnAnimEftEnd(state);
    }
    void OnAnimEftEnd(int state)
    {
        ParticleSysComp pcomp = AnimEftCompList[(int)state];
        if (pcomp != null) pcomp.DeActive(); 
        // Slot 0 is the idle effect, restored when a timed animation ends.
        pcomp = AnimEftCompList[0];
        if (pcomp != null) pcomp.Active(); 
    }
    IEnumerator AfterDie(float delay)
    {
        // A death clip of 1.0 second with a fade of 1.5 waits 1.5 seconds before the cleanup
        // below.
        IsDying = true;
        float fadingTime = 0.0f;
        if (DieShaderType != ShaderType.Normal)
        {
            fadingTime=ChangeShader(DieShaderType);
        }
		if(delay<fadingTime)delay=fadingTime;
        if (delay > 0.0f)
        {
            yield return new WaitForSeconds(delay);
        }
        ToggleActiveSkillHint(false);
        SetVisible(false,DieShaderType!=ShaderType.Normal);
        foreach (var item in mBufEffectCompList)
        {
            if (item.Value != null)
            {
                // Buff visuals are deactivated rather than destroyed, then dropped from the list.
                item.Value.DeActive();
            }
        }
        mBufEffectCompList.Clear();
        // Counters are cleared directly, so no translation restore or shader reset happens here;
        // Revive and Init handle those.
        System.Array.Clear(mSpBuffCounter, 0, mSpBuffCounter.Length);
        if (mFreezeAnim)
        {
            foreach (AnimationState s in animation)
            {
                s.speed = 1f;
            }
            mFreezeAnim = false;
        }
        IsDying = false;
    }
    float ChangeShader(ShaderType st)
    {
        float lifeTime = 0.0f;
        // Returns 0 when there are no renderers or the shader type is unchanged.
        if (mMeshRenderer == null || mCurShader == st) return lifeTime;
         
        if (st == ShaderType.Normal)
        {
            for (int i = 0; i < mMeshRenderer.Length; ++i)
            {
                if (mMeshRenderer[i] != null)
                {
                    // Restores the saved original materials, returns a fixed 0.5 seconds, restarts
                    // child particle systems and deactivates the ParticleSysComps.
                    mMeshRenderer[i].materials = mNormalMat[i];
                }
            }
            lifeTime = 0.5f;
            foreach (ParticleSystem item in GetComponentsInChildren<ParticleSystem>())
            {
                item.Play();
            }
            foreach (ParticleSysComp item in GetComponentsInChildren<ParticleSysComp>())
            {
                item.DeActive();
            }
        }
        else
        {
            for (int i = 0; i < mMeshRenderer.Length; ++i)
            {
                if (mMeshRenderer[i] != null)
                {
                    // Builds a new material per slot from the effect template, keeping the
                    // original main texture. _StartTime is stamped with the current time, and the
                    // returned lifetime is the _FadingTime of the last material built.
                    Material[] mat = new Material[mNormalMat[i].Length];
                    for (int j = 0; j < mat.Length; ++j)
                    {
                        switch (st)
                        {
                            case ShaderType.AlphaFading:
                                mat[j] = new Material(Resources.Load("Effect/Misc/CharEffect/CharAlphaFading") as Material);
                                break;
                            case ShaderType.Dissovle:
                                mat[j] = new Material(Resources.Load("Effect/Misc/CharEffect/CharDissolve") as Material);
                                break;
                            case ShaderType.StoneSkin:
                                mat[j] = new Material(Resources.Load("Effect/Misc/CharEffect/CharStoneSkin") as Material);
                                break;
                        }
                        mat[j].mainTexture = mNormalMat[i][j].mainTexture;
                        mat[j].SetFloat("_StartTime", Time.time);
                        lifeTime = mat[j].GetFloat("_FadingTime");
                    }
                    mMeshRenderer[i].materials = mat;
                }
                // Child particle systems are stopped while the effect shader is applied. This runs
                // once per renderer.
                foreach (ParticleSystem item in GetComponentsInChildren<ParticleSystem>())
                {
                    item.Stop();
                }
            }
        }
        mCurShader = st;
        return lifeTime;
    }

    public void AdjustAnimSpeed()
    {
        // Only the idle and die states are set here; other states get their speed when queued.
        AnimationState animState = animation[GetAnimClipName(AvatarAnim.IDLE)];
        if (animState != null)
        {          
            animState.speed = BattleController.Instance.BatSpeed;
        }
        animState = animation[GetAnimClipName(AvatarAnim.DIE)];
        if (animState != null)
        {
            animState.speed = BattleController.Instance.BatSpeed;
        }
    }

    public bool IsAnimClipExist(AvatarAnim state)
    {
        // False whenever Awake found no clip for the state.
        return mAnimClips[(int)state] != null;
    }
    string GetAnimClipName(AvatarAnim state)
    {
        if (mAnimClips[(int)state] != null)
        {
            return mAnimClips[(int)state].name;
        }
        else
        {
            // A missing clip yields an empty name.
            return string.Empty;
        }
    }
    public float GetAnimClipLength(AvatarAnim state)
    {
        if (mAnimClips[(int)state] != null)
        {
            if (state == AvatarAnim.ATTACK || state == AvatarAnim.SP_ATTACK||state==AvatarAnim.PAS_ATTACK)
            {
                // Clip length divided by battle speed: a 2-second clip at speed 2 takes 1 second.
                return mAnimClips[(int)state].length / BattleController.Instance.BatSpeed;
            }
            return mAnimClips[(int)state].length / BattleController.Instance.BatSpeed;
        }
        else
        {
            // A missing clip falls back to the length of slot 0, the idle clip.
            return mAnimClips[0].length / BattleController.Instance.BatSpeed;
        }
    }

    public string UnitName { get { return mData.getUnitData().char_name; } }
    public int UnitBaseId { get { return mData.BaseCardId; } }
    public Position UnitPosition { get { return mData.Position; } }
    public string MoraleSkillName { get { return mData.ActiveSkill != null ? mData.ActiveSkill.GetSkillData().name : string.Empty; } }

    public bool IsBossAvatar
    {
        get
        {
            // Any unit type other than Normal counts, including Chieftain and Boss.
            return mData.UType != UnitType.Normal;
        }
    }
}
