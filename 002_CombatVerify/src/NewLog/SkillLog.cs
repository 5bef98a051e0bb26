/*
 * Builds the log for one skill cast and everything it caused: per-target hit, dodge, crit and
 * damage results, buffs applied to each target, and buffs removed. Each child kind follows one
 * pattern. New* stores the previous current child in its private list and starts another; End*
 * stores the current child and clears it. Calling End after the last New therefore keeps every
 * child exactly once. PackLog copies the three lists into public arrays, and PrintLog reads only
 * those arrays. BuffAffectLog repeats the same pattern one level down for buff targets.
 */
using System.Collections.Generic;
using System.Text;
using System.Linq;

namespace NewLog
{
    public class SkillLog : LogBase
    {
        public int CasterIdx;
        public int CasterBaseId;
        public bool CasterIsPlayer;
        public int SkillId;
        public SpecialBuffType SpType;
        /// <summary>
        /// CardBonus, Succ and SuccRnd are set by the caller after construction; PrintLog skips the
        /// cast-success line when Succ is 0.
        /// </summary>
        public float CardBonus;
        public int Succ;
        public int SuccRnd;
        public TargetLog[] TargetLogs;
        public BuffAffectLog[] BuffAffectLogs;
        public RemoveBuffLog[] RemoveBuffLogs;

        public SkillLog(LogActionType type, int caster, int casterBaseId, bool casterIsPlayer, int sid, SpecialBuffType spType) : base(type)
        {
            CasterIdx = caster;
            CasterBaseId = casterBaseId;
            CasterIsPlayer = casterIsPlayer;
            SkillId = sid;
            SpType = spType;
        }

        #region 目标日志创建
        /// <summary>
        /// A second NewTargetLog without EndTargetLog still keeps the first target, because it is
        /// pushed here before being replaced.
        /// </summary>
        public void NewTargetLog(int targetId, int targetBaseId)
        {
            if (CurTargetLog != null)
            {
                targetLogList.Add(CurTargetLog);
            }
            CurTargetLog = new TargetLog(targetId, targetBaseId);
        }

        /// <summary>
        /// Must follow a NewTargetLog for the last target, since it adds CurTargetLog as it is.
        /// </summary>
        public void EndTargetLog()
        {
            targetLogList.Add(CurTargetLog);
            CurTargetLog = null;
        }

        public TargetLog CurTargetLog;
        #endregion

        #region buff日志创建
        public void NewBuffLog(int buffId, int buffTurn)
        {
            if(CurBuffLog != null)
            {
                BuffLogList.Add(CurBuffLog);
            }
            CurBuffLog = new BuffAffectLog(buffId, buffTurn);
        }

        public void EndBuffLog()
        {
            // Buff targets are packed here, so every NewBuffTarget/EndBuffTarget pair for this
            // buff must come before this call.
            CurBuffLog.PackLog();
            BuffLogList.Add(CurBuffLog);
            CurBuffLog = null;
        }
        public BuffAffectLog CurBuffLog;
       
        #endregion

        #region removeBuffLog
        public void newRemoveBuffLog(int targetId, int targetBaseId, int buffId)
        {
            if(curRemoveBuffLog != null)
            {
                removeBuffLogList.Add(curRemoveBuffLog);
            }
            // These child entries are created directly rather than through
            // NewLogManager.CreateNewLog, so they exist only inside this skill log.
            curRemoveBuffLog = new RemoveBuffLog(LogActionType.BuffRemove, targetId, targetBaseId, buffId);
        }

        public void endRemoveBuffLog()
        {
            removeBuffLogList.Add(curRemoveBuffLog);
            curRemoveBuffLog = null;
        }
        public RemoveBuffLog curRemoveBuffLog;
        #endregion

        /// <summary>
        /// Per-target result of the cast. Each chance field pairs with a roll field, and PrintLog
        /// compares the two to report the outcome.
        /// </summary>
        public class TargetLog
        {
            public int TargetIdx;
            public int TargetBaseId;
            public int Succ;        //技能是否命中
            public int SuccRnd;
            public int Dodge;
            public int DodgeRnd;
            public int Crit;
            public int CritRnd;
            public int OriginAttackPower;
            public int DamagePhysics;
            public int DamageMagic;
            public int ShieldLost;  //目标shield的损失
            public int HpChange;    //本回合内hp的总变化
            public int MoraleAdd;
            public int HpSteal;
            public int BounceHp;
            public int BounceShield;
            public int BounceMorale;
            public TargetLog(int targetId, int targetBaseId)
            {
                TargetIdx = targetId;
                TargetBaseId = targetBaseId;
            }
        }

        /// <summary>
        /// A buff applied by this skill, with its duration. Targets stays null until PackLog runs,
        /// which EndBuffLog does.
        /// </summary>
        public class BuffAffectLog
        {
            public int BuffId;
            public BuffTarget[] Targets;
            public int BuffTurn;
            public BuffAffectLog(int buffId, int buffTurn)
            {
                BuffId = buffId;
                BuffTurn = buffTurn;
            }

            public void NewBuffTarget(int targetIdx, int targetBaseId)
            {
                if(CurTarget != null)
                {
                    BuffTargetList.Add(CurTarget);
                }
                CurTarget = new BuffTarget(targetIdx, targetBaseId);
            }

            public void EndBuffTarget()
            {
                BuffTargetList.Add(CurTarget);
                CurTarget = null;
            }

            public void PackLog()
            {
                Targets = BuffTargetList.ToArray();
            }

            public BuffTarget CurTarget;
            private List<BuffTarget> BuffTargetList = new List<BuffTarget>();
            /// <summary>
            /// One unit the buff was tried on, with apply and resist chance/roll pairs and the
            /// attribute changes the buff caused.
            /// </summary>
            public class BuffTarget
            {
                public int TargetIdx;
                public int TargetBaseId;
                public int Succ;  
                public int SuccRnd;
                public int Resist;
                public int ResistRnd;
                public AttributeChanged[] AttriChanged;
                public BuffTarget(int targetIdx, int targetBaseId)
                {
                    TargetIdx = targetIdx;
                    TargetBaseId = targetBaseId;
                }
            }
        }

        private List<TargetLog> targetLogList = new List<TargetLog>();
        private List<BuffAffectLog> BuffLogList = new List<BuffAffectLog>();
        private List<RemoveBuffLog> removeBuffLogList = new List<RemoveBuffLog>();

        /// <summary>
        /// Called by NewLogManager.EndCurLog. Children still open are not in the lists yet, so they
        /// are left out.
        /// </summary>
        public override void PackLog()
        {
            TargetLogs = targetLogList.ToArray();
            BuffAffectLogs = BuffLogList.ToArray();
            RemoveBuffLogs = removeBuffLogList.ToArray();
        }

        public override string PrintLog()
        {
            StringBuilder log = new StringBuilder();
            DB_Skill dbSkill;
            if(!DBManager.Instance().FindSkillData(SkillId, out dbSkill))
            {

            }
            // Treasure skills print without the caster's name or index.
            if(SpType == SpecialBuffType.Treasure)
            {
                log.AppendFormat("\t释放宝物技能：{0}", dbSkill.name);
            }
            else
            {
                log.AppendFormat("\t{0}:{1}释放了技能{2}:\r\n", NewLogManager.BaseId2CharName(CasterBaseId), CasterIdx, dbSkill.name);
            }
            
            // Succ 0 skips this line. Otherwise the roll must be below the chance: Succ 60 with
            // SuccRnd 45 prints success, while Succ 45 with SuccRnd 45 prints failure.
            if(Succ > 0) 
            {
                if(Succ <= SuccRnd)
                {
                    log.AppendFormat("\t技能释放失败, {0}, {1}\r\n", Succ, SuccRnd);
                }
                else
                {
                    log.AppendFormat("\t技能释放成功, {0}, {1}\r\n", Succ, SuccRnd);
                }
            }
            log.AppendFormat("\t出牌加成值:{0}\r\n", CardBonus);
            if(TargetLogs != null)
            {
                foreach(TargetLog tl in TargetLogs)
                {
                    log.AppendFormat("\t\t角色：{0}:\r\n", NewLogManager.BaseId2CharName(tl.TargetBaseId));
                    // Unlike the cast line there is no Succ > 0 guard here, so a target with both
                    // values at 0 prints as a failed hit.
                    if(tl.Succ <= tl.SuccRnd)
                    {
                        log.AppendFormat("\t\t\t技能释放失败, {0}, {1}\r\n", tl.Succ, tl.SuccRnd);
                    }
                    else
                    {
                        log.AppendFormat("\t\t\t技能释放成功, {0}, {1}\r\n", tl.Succ, tl.SuccRnd);
                    }
                    // Dodge and crit use the same rule: a value above its roll means it happened,
                    // e.g. Dodge 30 with DodgeRnd 12 reports a successful dodge.
                    if(tl.Dodge > tl.DodgeRnd)
                    {
                        log.AppendFormat("\t\t\t闪避成功, {0}, {1}\r\n", tl.Dodge, tl.DodgeRnd);
                    }
                    else
                    {
                        log.AppendFormat("\t\t\t闪避失败, {0}, {1}\r\n", tl.Dodge, tl.DodgeRnd);
                    }
                    if(tl.Crit > tl.CritRnd)
                    {
                        log.AppendFormat("\t\t\t暴击成功, {0}, {1}\r\n", tl.Crit, tl.CritRnd);
                    }
                    else
                    {
                        log.AppendFormat("\t\t\t暴击失败, {0}, {1}\r\n", tl.Crit, tl.CritRnd);
                    }
                    log.Append("\t\t\t原始攻击力：" + tl.OriginAttackPower + "\r\n");
                    log.AppendFormat("\t\t\t物攻：{0}, 法攻：{1}\r\n", tl.DamagePhysics, tl.DamageMagic);
                    log.AppendFormat("\t\t\t护盾减少：{0}\r\n", tl.ShieldLost);
                    log.AppendFormat("\t\t\t血量变化：{0}\r\n", tl.HpChange);
                    log.AppendFormat("\t\t\t士气增加：{0}\r\n", tl.MoraleAdd);

                    // These lines report effects on the caster rather than on the target.
                    log.AppendFormat("\t\t\t攻击者吸血：{0}\r\n", tl.HpSteal);
                    log.AppendFormat("\t\t\t攻击者被反弹：{0}\r\n", tl.BounceHp);
                    log.AppendFormat("\t\t\t攻击者被反弹士气增加：{0}\r\n", tl.BounceMorale);
                }
            }
            if(BuffAffectLogs != null)
            {
                foreach(BuffAffectLog bafl in BuffAffectLogs)
                {
                    DB_Buff db;
                    // A buff missing from the table is skipped along with all its targets.
                    if (!DBManager.Instance().FindBuffData(bafl.BuffId, out db))
                    {
                        continue;
                    }
                    log.AppendFormat("\t\t技能附带buffId：{0}, 回合数：{1}\r\n", db.name, bafl.BuffTurn);
                    if(bafl.Targets != null)
                    {
                        foreach(BuffAffectLog.BuffTarget bft in bafl.Targets)
                        {
                            log.AppendFormat("\t\t\t角色：{0}:\r\n", NewLogManager.BaseId2CharName(bft.TargetBaseId));
                            // Here a zero Succ counts as applied: only 0 < Succ <= SuccRnd reports
                            // failure, so Succ 0, or Succ 70 with SuccRnd 40, both print success.
                            if (bft.Succ > 0 && bft.Succ <= bft.SuccRnd)
                            {
                                log.AppendFormat("\t\t\tbuff附加失败, {0}, {1}\r\n", bft.Succ, bft.SuccRnd);
                            }
                            else
                            {
                                log.AppendFormat("\t\t\tbuff附加成功, {0}, {1}\r\n", bft.Succ, bft.SuccRnd);
                            }
                            // Resist above its roll means the target resisted, e.g. Resist 25 with
                            // ResistRnd 10.
                            if (bft.Resist > bft.ResistRnd)
                            {
                                log.AppendFormat("\t\t\tBuff附加抵抗成功, {0}, {1}\r\n", bft.Resist, bft.ResistRnd);
                            }
                            else
                            {
                                log.AppendFormat("\t\t\tBuff附加抵抗失败, {0}, {1}\r\n", bft.Resist, bft.ResistRnd);
                            }
                            if(bft.AttriChanged != null)
                            {
                                foreach(AttributeChanged ac in bft.AttriChanged)
                                {
                                    log.Append("\t\t\t\t" + ac.PrintLog() + "\r\n");
                                }
                            }
                        }
                    }
                }
            }

            if(RemoveBuffLogs != null)
            {
                foreach(RemoveBuffLog rbl in RemoveBuffLogs)
                {
                    DB_Buff db;
                    // Same layout as RemoveBuffLog.PrintLog, indented one level deeper so it sits
                    // under the skill.
                    if (!DBManager.Instance().FindBuffData(rbl.BuffId, out db))
                    {
                        continue;
                    }
                    log.AppendFormat("\t\t\t角色：{0}:\r\n", NewLogManager.BaseId2CharName(rbl.TargetBaseId));
                    log.AppendFormat("\t\t\t移除buff：{0}", db.name);
                    if(rbl.AttriChanged != null)
                    {
                        foreach(AttributeChanged ac in rbl.AttriChanged)
                        {
                            log.Append("\t\t\t\t" + ac.PrintLog() + "\r\n");
                        }
                    }
                }
            }
            return log.ToString();
        }
    }
}
