using System.Collections.Generic;
using UnityEngine;

namespace ComponentEngine
{
    /// <summary>
    /// 场景单位: a player, monster, pet or object of the scene, with its model, its data and its
    /// components. It turns FrameSyncs into actions, and runs its actions and affairs (stun,
    /// shock...) on a YarnFabric, where each lives from its begin to its expected end frame and
    /// blocks or cuts short the kinds its YarnMeta names.
    /// </summary>
    public class DomeUnitCore : DomeComponentManager
    {
        public int iBaseId;                 //模板id
        public int iIndexid;                //布局中的序号
        public int iMasterRefId;            //主人id
        public int iSmallType;              //小类型
        public long iTeamId;                //队伍id
        public short bCamp;                 //阵营
        public byte bProfession;            //职业
        public byte bProfessionCamp;        //职业阵营
        public byte bVipLevel;
        public int iLevel;

        public string strName;
        public string strAiScript;          //ai脚本
        public string strWeaponFlag = "-1"; //武器挂点, -1 = 无
        public string strCampDuty;
        public string strGuildName;
        public string strGuildDuty;
        public string strGuildFlagIcon;
        public string[] strTitleName;
        public string[] strTitleIcon;
        public string strIcon;
        public string strPhoto;
        public string strModel;
        public string strSkinTex;
        public Color skinColor;
        public Dictionary<string, AssetEngine.CharacterElement> elements;

        public bool isShowName = true;
        public bool isShowHp = true;
        public bool isShowTitles;
        public bool isShowGuildName = true;
        public bool isFreshman;
        public Color myNameColor = Color.white;
        public Color guildNameColor = Color.white;
        public Color titleNameColor = Color.white;
        public Color campNameColor = Color.white;
        public Color petTitleColor = Color.white;

        public Vector3[] patrols;           //巡逻点
        public Vector3 originPos;           //出生位置
        public Vector3 originFacing;        //出生朝向
        public float fBodyScale = 1f;       //体型缩放
        public float fAlbertRange;          //警戒半径
        public int iDropGold;
        public int iDropExp;
        public int iBornAction;

        public VisualEffect hitVisual;         //受击表现
        public VisualEffect normalDeathVisual; //死亡表现
        public VisualEffect critDeathVisual;   //暴击死亡表现
        public VisualEffect bornVisual;        //出生表现
        public VisualEffect blindVisual;       //绑定表现

        public bool IsDead;
        public bool IsInSafeZone;
        public int AttackNumber;            //攻击序号

        private GameObject baseGameObject;
        private CharacterController controller;
        private AroundPos aroundPos;
        private UnitStatus status;
        private List<SkillData> skillDatas = new List<SkillData>();

        private YarnFabric yarnFabric = new YarnFabric();
        private List<ActionBase> actions = new List<ActionBase>();
        private List<AffairBase> affairs = new List<AffairBase>();

        public DomeUnitCore(GameObject model)
        {
            baseGameObject = model;
            controller = model.GetComponentInChildren<CharacterController>();
            status = new UnitStatus(this);
        }

        #region 部件
        public GameObject BaseGameObject
        {
            get { return baseGameObject; }
        }

        public Transform Transform
        {
            get { return baseGameObject != null ? baseGameObject.transform : null; }
        }

        public CharacterController Controller
        {
            get { return controller; }
        }

        public AIComponent AI
        {
            get { return GetComponent<AIComponent>(); }
        }

        public DrawComponent Draw
        {
            get { return GetComponent<DrawComponent>(); }
        }

        public AroundPos AroundPos
        {
            get
            {
                if (aroundPos == null)
                    aroundPos = new AroundPos(Transform);
                return aroundPos;
            }
        }

        public UnitStatus Status
        {
            get { return status; }
        }

        public float RealScale
        {
            get { return fBodyScale; }
        }

        public bool HasMount
        {
            get { return Mount != null && Mount.model != null; }
        }

        public bool HasWing
        {
            get { return Wing != null && Wing.wing_node != null; }
        }

        public float SqrDisWithLocalPlayer
        {
            get { return Position != null ? Position.SqrDisWithLocalPlayer : float.MaxValue; }
        }

        public bool IsVisibleToCamera
        {
            get
            {
                if (Camera.main == null || Transform == null)
                    return false;
                Vector3 view = Camera.main.WorldToViewportPoint(CenterPos);
                return view.z > 0f && view.x > 0f && view.x < 1f && view.y > 0f && view.y < 1f;
            }
        }

        public bool isVisible
        {
            set
            {
                if (baseGameObject != null)
                    baseGameObject.SetActive(value);
            }
        }

        float Height
        {
            get { return controller != null ? controller.height : 2f; }
        }

        /// <summary>
        /// Just above the head, where the name is drawn.
        /// </summary>
        public Vector3 NamePos
        {
            get { return Transform.position + Vector3.up * (Height + 0.2f); }
        }

        public Vector3 CenterPos
        {
            get { return Transform.position + Vector3.up * (Height * 0.5f); }
        }

        /// <summary>
        /// Lets code write if (unit) as a null check.
        /// </summary>
        public static implicit operator bool(DomeUnitCore exists)
        {
            return !object.ReferenceEquals(exists, null);
        }
        #endregion

        #region 组件
        /// <summary>
        /// Gives a spawned unit its parts, once its data is set: position, actions, attack queue,
        /// fading, the label over its head (and a combat part when it has none). A monster joins
        /// the fighters (FightManager.Actors); the game adds players itself.
        /// </summary>
        public void InitComponent()
        {
            if (CombatPart == null)
                AddComponent<CombatPartComponent>();
            AddComponent<PositionComponent>().Init(this);
            AddComponent<ActionComponent>();
            AddComponent<AttackQueueComponent>();
            AddComponent<RoleTransparentComponent>().Init(Transform);
            AddComponent<DrawComponent>().Init(this);
            if (uType == EUnitType.EMonster && !FightManager.Instance.Actors.Contains(this))
                FightManager.Instance.Actors.AddLast(this);
        }

        /// <summary>
        /// After the unit's data was set again: the label shows the new name and colour.
        /// </summary>
        public void ModifyComponent()
        {
            if (Draw)
            {
                Draw.ModifyName(strName);
                Draw.ModifyNameColor(myNameColor);
            }
            if (Position)
                Position.SetLocalPlayerTrans();
        }

        public void AddSkillData(SkillData skill)
        {
            skillDatas.Add(skill);
        }

        public SkillData GetSkillData(int skill_id)
        {
            return skillDatas.Find(d => d.iBaseSkillId == skill_id);
        }

        /// <summary>
        /// The AI takes the unit over: in a local dungeon it notices enemies within
        /// ComponentConfig.ALERT_RADIUS_IN_FUBEN, elsewhere within its alert range.
        /// </summary>
        public void StartAiControl()
        {
            StartAiControl(DomeSceneCore.Instance.IsLocalFuben ? ComponentConfig.ALERT_RADIUS_IN_FUBEN : -1f);
        }

        public void StartAiControl(int alert_radius)
        {
            StartAiControl((float)alert_radius);
        }

        void StartAiControl(float alert_radius)
        {
            if (AI)
                EndAiControl();
            AIComponent ai = AddComponent<AIComponent>();
            ai.Init(this, skillDatas, alert_radius);
            ai.Start();
        }

        public void EndAiControl()
        {
            AIComponent ai = AI;
            if (!ai)
                return;
            ai.Deactivated();
            RemoveComponent(typeof(AIComponent));
        }

        public void TriggerAiPause(float time)
        {
            if (AI)
                AI.TriggerAiPause(time);
        }

        /// <summary>
        /// Back to standing: whatever the unit was doing ends and it plays its idle.
        /// </summary>
        public void StandBy()
        {
            if (!Action)
                return;
            Action.ResetStatus();
            Action.PlayIdle(true);
        }

        public void SetWingStatus(GameObject wing)
        {
            if (wing == null)
            {
                if (Wing)
                {
                    Wing.Deactivated();
                    RemoveComponent(typeof(WingComponent));
                }
            }
            else
            {
                AddComponent<WingComponent>().wing_node = wing;
            }
            if (Draw)
                Draw.SetWing(wing != null);
        }

        /// <summary>
        /// Puts the unit on the mount model (null: gets it off). speed is the mount's move speed,
        /// skinTex its skin.
        /// </summary>
        public void SetMountStatus(GameObject model, float speed, string skinTex)
        {
            if (model == null)
            {
                if (Mount)
                {
                    Mount.Deactivated();
                    RemoveComponent(typeof(MountComponent));
                }
            }
            else
            {
                MountComponent mount = AddComponent<MountComponent>();
                mount.model = model;
                mount.fSpeed = speed;
                mount.strSkinTex = skinTex;
                model.transform.parent = Transform;
                model.transform.localPosition = Vector3.zero;
                model.transform.localRotation = Quaternion.identity;
            }
            if (Draw)
                Draw.SetMount(model != null);
        }

        /// <summary>
        /// Fades the unit to alpha (level: priority of the request); with destroyAfter it leaves
        /// the scene once hidden. False when the unit cannot fade (no renderers).
        /// </summary>
        public bool Hide(bool fade, float alpha, int level, bool destroyAfter)
        {
            RoleTransparentComponent transparent = RoleTransparent;
            if (!transparent || transparent.Status == 0)
                return false;
            transparent.DestroyAfterHide = destroyAfter;
            transparent.Hide(fade, alpha, level);
            return true;
        }

        /// <summary>
        /// Takes the unit apart: every component is deactivated and removed, and the model is
        /// destroyed.
        /// </summary>
        public void Del()
        {
            foreach (DomeComponent c in GetAllComponents())
            {
                c.Deactivated();
                RemoveComponent(c.GetType());
            }
            if (baseGameObject != null)
                Object.Destroy(baseGameObject);
        }
        #endregion

        #region 位置
        public void TurnTo(Vector3 pos)
        {
            TurnToDir(pos - Transform.position);
        }

        public void TurnToDir(Vector3 dir)
        {
            dir.y = 0;
            if (dir != Vector3.zero)
                Transform.forward = dir;
        }

        public void SetPosition(Vector3 pos, Vector3 dir)
        {
            Transform.position = pos;
            TurnToDir(dir);
        }
        #endregion

        #region 帧同步
        /// <summary>
        /// Does what sync asks: an attack, a move or travel, a death, or its part of a hit. False
        /// when the unit cannot do it now (another action or an affair such as a stun is in the
        /// way, or the skill is not loaded).
        /// </summary>
        public bool DoAction(FrameSync sync, DomeSceneCore scene)
        {
            switch (sync.actionType)
            {
                case EFrameSyncType.EAttack:
                    return DoAttack((FrameAttackSync)sync);
                case EFrameSyncType.EMove:
                    return DoMove((FrameMoveSync)sync);
                case EFrameSyncType.ETravel:
                    return DoTravel((FrameTravelSync)sync);
                case EFrameSyncType.EDeath:
                    return DoDeath((FrameDeathSync)sync, scene);
                case EFrameSyncType.EHit:
                    return true;
                case EFrameSyncType.EHitEffect:
                    {
                        FrameHitEffectSync hit = (FrameHitEffectSync)sync;
                        if (!Action)
                            return false;
                        return Action.PlayHit(hit.skill_hit, hit.castUnit, hit.effect.iAttackNumber, 0, null, null, hit.effect.triger_shift) != null;
                    }
                case EFrameSyncType.EHitDamage:
                    {
                        FrameHitDamageSync hurt = (FrameHitDamageSync)sync;
                        if (!CombatPart)
                            return false;
                        CombatPart.ChangeAttribute(EnumAttrType.iCurrHp, -hurt.damage.iValue, hurt.damage.isCrit);
                        scene.AppendUnitPromptMsg(this, new CombatPromptMsg(hurt.damage.iValue, hurt.castUnit != null ? hurt.castUnit.uType : EUnitType.EUT_NONE, 0, hurt.damage.isCrit, true));
                        return true;
                    }
            }
            return false;
        }

        /// <summary>
        /// The attack becomes a CombatAction (an AgileCombatAction when its action lets the unit
        /// move) lasting its action's time. While the unit is still in another attack it waits in
        /// the attack queue instead. A skill of the unit's own that lacks the energy or is still
        /// cooling down is refused.
        /// </summary>
        bool DoAttack(FrameAttackSync attack)
        {
            if (IsDead || !Action)
                return false;
            SkillData skill = GetSkillData(attack.iSkillId);
            if (skill != null && (CombatPart.iCurrEnergy < skill.iCostEnergy || Time.time - skill.lastColdTime < skill.fCurrColdTime))
                return false;
            if (attack.skillData == null)
                attack.skillData = FightManager.Instance.GetSkill(attack.iSkillId);
            AttackData data = new AttackData(attack);
            if (!Action.PreCheckSkillAction(ref data))
                return false;
            CombatAction combat = data.canMove ? new AgileCombatAction(this, data) : new CombatAction(this, data);
            combat.canMove = data.canMove;
            combat.canRot = data.canRot;
            uint end = attack.iBeginFrameo + (uint)Mathf.Max(1, Mathf.CeilToInt(data.fTime * 10f));
            if (AttachAction(combat, attack.iBeginFrameo, end))
                return true;
            if (Action.current_status == ActorStatus.PlayAction && AttackQueue)
            {
                AddAttackCache(attack);
                return true;
            }
            return false;
        }

        /// <summary>
        /// EWalk walks straight to the goal at the sync's speed (the unit's own when 0), replacing
        /// the walk under way; EJump puts the unit there at once; ETell only sets where it stands.
        /// </summary>
        bool DoMove(FrameMoveSync move)
        {
            if (IsDead || !Position)
                return false;
            switch (move.iType)
            {
                case EMoveType.EJump:
                    {
                        // A jump takes no time: it starts and ends on this frame.
                        uint now = (uint)DomeSceneCore.Instance.iCurrSelfFrameNumber;
                        return AttachAction(new JumpAction(this, move), now, now);
                    }
                case EMoveType.ETell:
                    SetPosition(move.goalPos, move.dir);
                    return true;
            }
            if (move.fSpeed <= 0 && CombatPart)
                move.fSpeed = CombatPart.fMoveSpeed * 0.001f;
            if (move.fSpeed <= 0)
                return false;
            Vector3 way = move.goalPos - Position.CurrPosition;
            way.y = 0;
            // The walk's time in frames, plus one so that it ends by arriving rather than by time.
            uint end = move.iBeginFrameo + (uint)Mathf.CeilToInt(way.magnitude / move.fSpeed * 10f) + 1;
            ActionBase walking = actions.Find(delegate(ActionBase a) { return a is MoveAction; });
            if (walking != null)
                FinishAction(walking);
            return AttachAction(new MoveAction(this, move), move.iBeginFrameo, end);
        }

        /// <summary>
        /// The local player's travel goes along the nav path, arriving when its speed allows; a
        /// travel from the server arrives by its end frame.
        /// </summary>
        bool DoTravel(FrameTravelSync travel)
        {
            if (IsDead || !Position)
                return false;
            TravelAction action = new TravelAction(this, travel);
            if (action.fSpeed <= 0 && CombatPart)
                action.fSpeed = CombatPart.fMoveSpeed * 0.001f;
            if (action.fSpeed <= 0)
                return false;
            uint end = travel.iEndFameno;
            if (travel.isLocalPlayer)
            {
                action.CheckTravelTime();
                end = action.iExpectedFrameno;
            }
            return AttachAction(action, travel.iBeginFrameo, (uint)Mathf.Max(end, travel.iBeginFrameo + 1));
        }

        /// <summary>
        /// The unit dies: what it was doing stops, its AI ends and it plays its death. A kill
        /// (iBigType 1) is told to the scene (DomeSceneCore.UnitDeath) and to every listener of
        /// deaths.
        /// </summary>
        bool DoDeath(FrameDeathSync death, DomeSceneCore scene)
        {
            if (IsDead)
                return false;
            IsDead = true;
            uint now = (uint)scene.iCurrSelfFrameNumber;
            foreach (ActionBase action in actions.ToArray())
            {
                actions.Remove(action);
                yarnFabric.SqueezeAction(action.iBeginFrameno, now, action);
                action.Squeeze(scene, now, false);
            }
            scene.moveManager.RemoveUnit(iRealId);
            EndAiControl();
            if (Action)
                Action.PlayDie(death);
            if (death.iBigType == 1)
            {
                foreach (DomeComponent c in DomeComponentMeta.GetListenComponent(typeof(DomeSceneUnitDiedEvent)))
                {
                    ((DomeUnitDiedEvent)c).UnitDied(this, scene);
                }
                scene.UnitDeath(this, Transform.position, 0);
            }
            return true;
        }

        public void AddAttackCache(FrameAttackSync attack)
        {
            if (AttackQueue)
                AttackQueue.Enqueue(attack);
        }
        #endregion

        #region 行为与事务
        /// <summary>
        /// Runs action from logic frame begin to expectedEnd. False when something active is in
        /// its way (its respect masks) or it would already be over; what it cuts short (its
        /// squeeze masks) is squeezed. Actions whose end has come are finished first.
        /// </summary>
        public bool AttachAction(ActionBase action, uint begin, uint expectedEnd)
        {
            DomeSceneCore scene = DomeSceneCore.Instance;
            uint now = (uint)scene.iCurrSelfFrameNumber;
            UpdateYarn(now);
            List<KeyValuePair<Interval<uint>, YarnData>> squeezed = new List<KeyValuePair<Interval<uint>, YarnData>>();
            uint ret = yarnFabric.AttachAction(ref squeezed, now, new Interval<uint>(begin, expectedEnd), action.metainfo, action);
            if (ret == 0)
                return false;
            SqueezeYarns(squeezed, scene, now);
            yarnFabric.AttachSqueezedActions(squeezed, now);
            if ((ret & (uint)EYarnAttachStatus.kAttachSqueeze) != 0 || expectedEnd < now)
                return false;
            action.actor = this;
            action.iBeginFrameno = begin;
            action.iExpectedFrameno = expectedEnd;
            actions.Add(action);
            action.Start(scene, now);
            return true;
        }

        public void FinishAction(ActionBase action)
        {
            if (!actions.Remove(action))
                return;
            DomeSceneCore scene = DomeSceneCore.Instance;
            uint now = (uint)scene.iCurrSelfFrameNumber;
            yarnFabric.FinishAction(action.iBeginFrameno, action);
            action.iEndFrameno = now;
            action.Finish(scene, now, false);
        }

        public bool AttachAffair(AffairBase affair, uint begin, uint expectedEnd, int respect_group = 0, int squeeze_group = 0)
        {
            DomeSceneCore scene = DomeSceneCore.Instance;
            uint now = (uint)scene.iCurrSelfFrameNumber;
            UpdateYarn(now);
            List<KeyValuePair<Interval<uint>, YarnData>> squeezed_affairs = new List<KeyValuePair<Interval<uint>, YarnData>>();
            List<KeyValuePair<Interval<uint>, YarnData>> squeezed_actions = new List<KeyValuePair<Interval<uint>, YarnData>>();
            uint ret = yarnFabric.AttachAffair(ref squeezed_affairs, ref squeezed_actions, now, new Interval<uint>(begin, expectedEnd), affair.metainfo, respect_group, squeeze_group, affair);
            if (ret == 0)
                return false;
            SqueezeYarns(squeezed_affairs, scene, now);
            SqueezeYarns(squeezed_actions, scene, now);
            yarnFabric.AttachSqueezedAffairs(squeezed_affairs, now);
            yarnFabric.AttachSqueezedActions(squeezed_actions, now);
            if ((ret & (uint)EYarnAttachStatus.kAttachSqueeze) != 0 || expectedEnd < now)
                return false;
            affair.actor = this;
            affair.iBeginFrameno = begin;
            affair.iExpectedFrameno = expectedEnd;
            affairs.Add(affair);
            affair.Start(scene, now);
            return true;
        }

        public void FinishAffair(AffairBase affair)
        {
            if (!affairs.Remove(affair))
                return;
            DomeSceneCore scene = DomeSceneCore.Instance;
            uint now = (uint)scene.iCurrSelfFrameNumber;
            yarnFabric.FinishAffair(affair.iBeginFrameno, affair);
            affair.iEndFrameno = now;
            affair.Finish(scene, now, false);
        }

        /// <summary>
        /// The AffairEnum bits in buff of the affairs on the unit now (-1: all of them).
        /// </summary>
        public uint GetAffairState(int buff)
        {
            return yarnFabric.GetAffairStateBits((uint)DomeSceneCore.Instance.iCurrSelfFrameNumber) & (uint)buff;
        }

        /// <summary>
        /// Whether action is still running on this unit.
        /// </summary>
        internal bool IsRunning(ActionBase action)
        {
            return actions.Contains(action);
        }

        /// <summary>
        /// Finishes the actions and affairs whose expected end has come, then drops the finished
        /// entries that ended before now from the yarn.
        /// </summary>
        internal void UpdateYarn(uint now)
        {
            foreach (ActionBase action in actions.ToArray())
            {
                if (action.iExpectedFrameno <= now)
                    FinishAction(action);
            }
            foreach (AffairBase affair in affairs.ToArray())
            {
                if (affair.iExpectedFrameno <= now)
                    FinishAffair(affair);
            }
            if (now > 0)
            {
                DropFinished(yarnFabric.actions_, now);
                DropFinished(yarnFabric.affairs_, now);
            }
        }

        static void DropFinished(IntervalTree<uint, YarnData> tree, uint now)
        {
            foreach (KeyValuePair<Interval<uint>, YarnData> entry in tree.GetIntervalsOverlappingWith(new Interval<uint>(0, now - 1)))
            {
                if (!entry.Value.active && entry.Key.End < now)
                    tree.Delete(entry.Key);
            }
        }

        /// <summary>
        /// The owners of squeezed entries stop running and are told so.
        /// </summary>
        void SqueezeYarns(List<KeyValuePair<Interval<uint>, YarnData>> squeezed, DomeSceneCore scene, uint now)
        {
            foreach (KeyValuePair<Interval<uint>, YarnData> entry in squeezed)
            {
                ActionBase action = entry.Value.userdata as ActionBase;
                if (action != null && actions.Remove(action))
                {
                    action.iEndFrameno = now;
                    action.Squeeze(scene, now, false);
                }
                AffairBase affair = entry.Value.userdata as AffairBase;
                if (affair != null && affairs.Remove(affair))
                {
                    affair.iEndFrameno = now;
                    affair.Squeeze(scene, now, false);
                }
            }
        }
        #endregion
    }
}
