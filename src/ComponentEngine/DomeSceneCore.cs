/*
 * Runs one scene: it registers units under three lookups, applies server frame-sync actions to
 * them against a local frame counter, removes and destroys units in stages, drives scene events
 * and their walls, and turns local player input into frame-sync actions. Each FixedUpdate runs in
 * a fixed order: pending input, per-role frame events, fixed-update listeners, queued removals,
 * the destroy countdown, then scene event syncs. A unit leaves in two steps: it is hidden and
 * unlinked from the lookups, then its Del is called once its countdown in unitToDel expires. The
 * instance pointer, the local player id and unit, the event states and the fight, effect, bullet
 * and AI managers are static, so the scene constructed last owns them and receives the fight
 * manager callbacks.
 */
using UnityEngine;
using ComponentEngine;
using System.Collections.Generic;

namespace ComponentEngine
{
    //场景管理类
    public class DomeSceneCore : DomeComponentManager
    {
        public const float DEL_ROLE_DIS = 35.0f;    //角色超出场景此距离，从场景中删除
        private const float DIS_TO_JUMP = 10.0f;
        /// <summary>
        /// Seconds FixedUpdate waits after a unit's stored start time before calling its Del,
        /// checked as Time.time minus the stored value reaching this amount.
        /// </summary>
        private const float DIE_TO_DESTROY = 1.9f;	//角色死亡后在这个时间后摧毁
        /// <summary>
        /// Frame slack used when replaying moves and attacks: an action begun more than this many
        /// frames before the local frame has its speed recomputed, and an attack whose end frame
        /// plus this slack is behind the local frame is cached instead of played.
        /// </summary>
        private const int RECTIFY_FRAMEO = 2;
        public float fAbsoluteHeight = 200;	//战斗管理器的高度

        public static float UI_BOSS_DIS = 15;    //出现场景怪UI的距离
        public bool IsShowWarnEffect = true;	//是否提示死亡光效
        /// <summary>
        /// Set by every constructor, so Instance and the static fightManager callbacks refer to the
        /// scene built last.
        /// </summary>
        private static DomeSceneCore instance;		//场景管理器
        /// <summary>
        /// Static, so one flag is shared by all scenes; each constructor overwrites it with its
        /// argument.
        /// </summary>
        private static bool isLocalFuben = false;
        public bool isInBattle = false;

        /// <summary>
        /// Units already hidden, mapped to the Time.time their destroy countdown started, or to -1
        /// for deletion at the next FixedUpdate.
        /// </summary>
        private Dictionary<DomeUnitCore, float> unitToDel;
        /// <summary>
        /// Scratch list filled in FixedUpdate with due units, because unitToDel cannot be changed
        /// while it is being enumerated.
        /// </summary>
        private List<DomeUnitCore> toDel;//清空场景的单位
        /// <summary>
        /// Real ids queued by RemoveUnit(int); each id is queued once and the whole list is drained
        /// at the next FixedUpdate.
        /// </summary>
        private List<int> toRemove;

        /// <summary>
        /// The three listener lists are fetched again from DomeComponentMeta right before each use,
        /// so the values set in the constructor matter only until then.
        /// </summary>
        private List<DomeComponent> sceneUpdateEvents;
        private List<DomeComponent> sceneFixedUpdateEvents;
        private List<DomeComponent> sceneRenderUIEvents;

        public long uRefid;            //场景的唯一标志

        public uint uUnitRefidIncr = 0; //角色id生成器（改为客户端负责生成角色id）

        public int iBaseId;            //副本id

        public long fCreateTime;         //场景建立的时间

        /// <summary>
        /// Server frame at scene creation; ModifySelfFrameNumber adds the elapsed frames to it.
        /// </summary>
        public int iCreateServerFrameNumber; //服务器帧号
        /// <summary>
        /// Highest begin frame of any per-unit action seen so far; HandleRoleFrameSync raises it
        /// and never lowers it.
        /// </summary>
        public int iCurrServerFrameNumber;   //当前收到的位置离服务器帧号
        /// <summary>
        /// Local frame counter: queued actions and scene event syncs run once their frame is at or
        /// below this value, and new inputs and local actions are stamped with it.
        /// </summary>
        public int iCurrSelfFrameNumber;     //当前的帧号     

        public Colobj localcastColobj;       //角色的cast碰撞

        public float fUpdateTime;            //场景的更新时间

        public int iStartPartition;        //开始分区
        public int iEndPartition;            //结束分区
        public int iCurrBornPosIndex;        //当次角色出生点索引
        public int iCurrPartition;           //本次的分区
        public string strName;             //场景的名字
        public int iReliveCount;                   //角色当前的死亡次数
        public int iReliveConsume;			//每次死亡复活消耗元宝数量

        /// <summary>
        /// Static real id of the local player, reset to 0 by each constructor; AddUnit picks the
        /// local unit by comparing each new unit's real id with it, so it has to be set before that
        /// unit is added.
        /// </summary>
        private static int iLocalPlayerRefId = 0;  //局部角色id
        /// <summary>
        /// Static local unit, set by AddUnit and cleared by FreeData; ChangeLine leaves it in
        /// place.
        /// </summary>
        private static DomeUnitCore localPlayerUnit = null;	//局部角色
        /// <summary>
        /// When set, its transform stands in for the local unit's own transform in
        /// LocalPlayerTrans.
        /// </summary>
        private GameObject localPlayerAvatar = null;
        public ESceneType eSceneType;
        public byte bSmallType;

        public int iLine = 0;

        public string strResources;
        public string strScript;
        public string strBgMusic;
        public string strSpMusic;
        public byte bMusicMode;
        public float fMusicInterval;
        public float fCameraAngle;
        public float fCameraDis;
        public float fCameraHeight;

        public int iWidth;
        public int iHeight;
        public Vector3 bornPos;  //出生点位置
        public Vector3 bornDir;  //初始位置
        public InputCache previousInput;
        public InputCache currInput;

        //帧事件，一个单位对应一个action列表
        public Dictionary<int, List<FrameSync>> allFramEvents;
        /// <summary>
        /// Role ids whose action lists are empty or whose unit is missing; FixedUpdate drops them
        /// from allFramEvents after it has finished enumerating the keys.
        /// </summary>
        public List<int> toRemoveFrameEvent;
        /// <summary>
        /// Scratch list of one role's handled actions, cleared before each role and removed from
        /// that role's list afterwards.
        /// </summary>
        private List<FrameSync> toRemoveFrame = new List<FrameSync>();
        /// <summary>
        /// Hits dealt by the local player, grouped by the real id of the unit hit; this class only
        /// adds to it.
        /// </summary>
        public Dictionary<int, List<HitHelper>> hits = new Dictionary<int, List<HitHelper>>();

        //具体的类
        public static FightManager fightManager;			//战斗预处理类
        /// <summary>
        /// The fight, effect, bullet and AI managers are static and built once in the static
        /// constructor, so every scene shares them and FreeData empties them for all.
        /// </summary>
        public static VisualManager effectManager;			//特效管理器
        public static BulletManager bulletManager;			//子弹管理器
        public static BehaviorTreeManager behaviorTreeManager;			//ai管理器

        public LocalPlayerHitDelegate localPlayHitDelegate;			//本地玩家伤害输出
        public UnitDeathDelegate unitDeathDelegate;		//一个单位死亡点委托
        public LocalPlayerAttackDelegate localPlayAttackDelegate;	//用于本地角色攻击的委托
        public NotFoundRoleDelegate notFoundRoleDelegate;		//没有找到对应的角色
        public UnitRemoveDelegate unitRemoveDelegate;		//有单位被移除了
        public EnterBossAreaDelegate enterBossAreaDelegate;	//进入boss区域
        public SceneEventSyncDelegate eventSyncDelegate;		//玩家修改场景事件通知服务器
        public SceneUnitChat unitChatDelegate;		//角色聊天
        public SceneGuideTrigger guideTrigger;		//重要场景的引导
        public SceneEventTrigger eventTrigger;		//场景的事件
        public CaptureLog captureLog;		//日志捕捉
        public UnitPromptMsg unitPromptMsg;	//单位状态提示信息

        /// <summary>
        /// The four manager components are attached in the constructor; FreeData detaches every
        /// component.
        /// </summary>
        private CombatManagerComponent combatManager;       //战斗管理器
        public MoveManagerComponent moveManager;      //移动管理器
        private InputCacheComponent inputCacheManager;
        public UnitDisplayManagerComponent unitDisplayManager;    //单位显示管理器
        /// <summary>
        /// Tracked by ModifyNearestBoss and read through NearestBoss, which hides it once the unit
        /// is dead.
        /// </summary>
        private DomeUnitCore nearestBoss = null;

        public Vector2 JoystickMove;
        /// <summary>
        /// Last local move that was accepted or corrected, written by waypoint moves,
        /// HandleCurrInput, SyncWaypoint and ShiftEndDelegate.
        /// </summary>
        public InputCache localPlayerMove;
        /// <summary>
        /// Set by PlayActionDelgate, together with current_target, when the local player's skill
        /// reaches a qualifying action.
        /// </summary>
        public ActionHelper localPlayerAttack;
        public DomeUnitCore current_target;

        /// <summary>
        /// Each entry is reset by ResetCondition and checked by CheckCondition when its Type equals
        /// the reported type.
        /// </summary>
        public BaseCondition[] finishCondition;
        /// <summary>
        /// Checked in CheckCondition when its Type is exactly 100 above the reported type.
        /// </summary>
        public BaseCondition failedCondition;

        /// <summary>
        /// Walls keyed by event id; scene events switch each wall through its iEnableEvent and
        /// iFinishEvent ids.
        /// </summary>
        public Dictionary<int, SceneWall> sceneWallData;
        /// <summary>
        /// Scene event syncs keyed by the frame at which they apply; UpdateEventSync applies and
        /// drops every key at or below iCurrSelfFrameNumber.
        /// </summary>
        public Dictionary<int, List<EventSync>> eventSycns;
        /// <summary>
        /// Static state of each scene event by event id; replaced with an empty map by each
        /// constructor and emptied by FreeData after each EventCore is deleted.
        /// </summary>
        public static Dictionary<int, EventCore> sceneEventState;

        /// <summary>
        /// AddUnit writes hadUnits and gameObjectUnits for every unit and keyIdUnits only for
        /// players with a positive iBaseId; RemoveUnitLink, ChangeLine and FreeData remove from all
        /// three.
        /// </summary>
        private Dictionary<int, DomeComponentManager> hadUnits;      //存放场景中所有的单位
        private Dictionary<GameObject, DomeComponentManager> gameObjectUnits;      //存放场景中所有的单位
        /// <summary>
        /// Maps a player's iBaseId to its real id; a later player with the same iBaseId takes the
        /// entry over.
        /// </summary>
        private Dictionary<int, int> keyIdUnits;     //场景中配表id索引realid
        /// <summary>
        /// Both unit event lists are fetched again from DomeComponentMeta on every add or remove.
        /// </summary>
        private List<DomeComponent> unitRemovedEvent;//所有绑定了角色被移除的事件

        private List<DomeComponent> unitAddedEvent;//所有绑定了角色被添加的事件

        /// <summary>
        /// Time.time of the last listener sort in DrawUI, which sorts again only after 0.5 s have
        /// passed.
        /// </summary>
        private float last_sort_time;

        /// <summary>
        /// Runs once, before the class is first used, so the managers and the warning texture
        /// outlive any single scene.
        /// </summary>
        static DomeSceneCore()
        {
            fightManager = new FightManager();
            effectManager = new VisualManager();
            bulletManager = new BulletManager();
            behaviorTreeManager = new BehaviorTreeManager(ComponentConfig.EXTERNAL_RES);

            // Texture flashed over the whole screen by DrawUI while isCloseToDeath is set; DrawUI
            // skips it when the load gave null.
            deathWarning = ComponentResource.LoadUI("ui_fuben_jiaobao", string.Empty);
        }

        // 构造
        public DomeSceneCore(bool localFuben = false)
        {
            // Builds the lookups and components and makes this scene the static instance; since
            // several statics are reset here, constructing a second scene takes them over from the
            // first.
            isLocalFuben = localFuben;
            unitToDel = new Dictionary<DomeUnitCore, float>();
            toDel = new List<DomeUnitCore>();
            toRemove = new List<int>();

            sceneUpdateEvents = DomeComponentMeta.GetListenComponent(typeof(DomeSceneUpdateEvent));
            sceneFixedUpdateEvents = DomeComponentMeta.GetListenComponent(typeof(DomeSceneFixedUpdateEvent));
            sceneRenderUIEvents = DomeComponentMeta.GetListenComponent(typeof(DomeSceneRenderUIEvent));

            allFramEvents = new Dictionary<int, List<FrameSync>>();
            toRemoveFrameEvent = new List<int>();

            // fightManager is static, so this rebinding sends every later fight callback to this
            // scene instead of any earlier one.
            fightManager.OnPlayAction = PlayActionDelgate;
            fightManager.OnPlayHit = PlayHitDelegate;
            fightManager.OnPlaySkill = PlaySkillDelegate;
            fightManager.OnEmitBullet = EmitBulletDelegate;
            fightManager.OnShiftEnd = ShiftEndDelegate;

            // Resetting the static id means LocalPlayerId has to be assigned again before the
            // local unit is added.
            iLocalPlayerRefId = 0;
            combatManager = AddComponent<CombatManagerComponent>();
            moveManager = AddComponent<MoveManagerComponent>();
            inputCacheManager = AddComponent<InputCacheComponent>();
            unitDisplayManager = AddComponent<UnitDisplayManagerComponent>();
            instance = this;
            hadUnits = new Dictionary<int, DomeComponentManager>();
            keyIdUnits = new Dictionary<int, int>();
            gameObjectUnits = new Dictionary<GameObject, DomeComponentManager>();

            sceneWallData = new Dictionary<int, SceneWall>();
            eventSycns = new Dictionary<int, List<EventSync>>();
            sceneEventState = new Dictionary<int, EventCore>();
        }

        // 场景管理器实例
        public static DomeSceneCore Instance
        {
            get { return instance; }
        }

        // 是否本地副本
        public bool IsLocalFuben
        {
            get { return isLocalFuben; }
            set { isLocalFuben = value; }
        }

        /// <summary>
        /// Empties the unit registry and the pending frame, removal and event queues while keeping
        /// the scene's components and event states. The local player is neither hidden nor deleted,
        /// but hadUnits.Clear drops it from the lookups too, so GetUnitByRefid cannot find it until
        /// AddUnit registers it again.
        /// </summary>
        public void ChangeLine()
        {
            allFramEvents.Clear();
            toDel.Clear();
            toRemove.Clear();
            toRemoveFrameEvent.Clear();
            moveManager.FreeData(true);
            eventSycns.Clear();
            // Stops the flashing death overlay drawn by DrawUI.
            isCloseToDeath = false;

            // RemoveUnit only hides each unit and starts its countdown in unitToDel, leaving
            // hadUnits intact during the loop; the block below then calls Del on all of them at
            // once, so no countdown is waited out here.
            if (hadUnits.Count > 0)
            {
                foreach (KeyValuePair<int, DomeComponentManager> r in hadUnits)
                {
                    if (r.Key == LocalPlayerId)
                        continue;
                    RemoveUnit(r.Value);
                }
                hadUnits.Clear();
                keyIdUnits.Clear();
                gameObjectUnits.Clear();
            }
            if (unitToDel.Count > 0)
            {
                foreach (KeyValuePair<DomeUnitCore, float> r in unitToDel)
                {
                    r.Key.Del();
                }
                unitToDel.Clear();
            }
            //释放单位显示管理器的数据
            unitDisplayManager.Clear();
        }
        // 释放数据之前的处理
        public void FreeData()
        {
            // Tears the scene down: detaches every component, empties the shared static managers
            // and the listener lists, and deletes every registered unit, every pending unit and
            // every scene event at once, without the countdown. The local unit reference is
            // dropped while LocalPlayerId keeps its value.
            allFramEvents.Clear();

            // Each component is deactivated before it is removed by its type.
            List<DomeComponent> components = GetAllComponents();
            foreach (DomeComponent c in components)
            {
                c.Deactivated();
                RemoveComponent(c.GetType());
            }

            // These managers are static, so this empties them for every scene, not just this one.
            fightManager.Actors.Clear();
            bulletManager.Free();
            effectManager.Free();

            if (sceneUpdateEvents != null)
            { sceneUpdateEvents.Clear(); }
            if (sceneFixedUpdateEvents != null)
            { sceneFixedUpdateEvents.Clear(); }
            if (sceneRenderUIEvents != null)
            { sceneRenderUIEvents.Clear(); }

            // The foreach casts each registered value to DomeUnitCore; units still in unitToDel
            // are deleted by the next loop.
            foreach (DomeUnitCore unit in hadUnits.Values)
            {
                unit.Del();
            }

            foreach (DomeUnitCore unit in unitToDel.Keys)
            {
                unit.Del();
            }

            foreach (EventCore eventState in sceneEventState.Values)
            {
                eventState.Del();
            }

            sceneEventState.Clear();
            unitToDel.Clear();
            hadUnits.Clear();
            keyIdUnits.Clear();
            gameObjectUnits.Clear();
            localPlayerUnit = null;
            nearestBoss = null;

        }

        /// <summary>
        /// Derives the local frame from elapsed time: one frame per 100 units between currTime and
        /// fCreateTime, added to the server frame at creation. Example: fCreateTime 5000, currTime
        /// 5350 and iCreateServerFrameNumber 40 give 350 / 100 = 3 and a frame of 43; a currTime
        /// before fCreateTime clamps the elapsed frames to 0.
        /// </summary>
        public void ModifySelfFrameNumber(long currTime)
        {
            this.iCurrSelfFrameNumber = Mathf.Max(0, (int)(currTime - this.fCreateTime) / 100)
                + this.iCreateServerFrameNumber;
        }

        /// <summary>
        /// Setting the id also rewrites the current local unit's iRealId, but hadUnits and
        /// keyIdUnits keep the real id the unit was added under.
        /// </summary>
        public int LocalPlayerId
        {
            get { return iLocalPlayerRefId; }
            set
            {
                iLocalPlayerRefId = value;
                if (localPlayerUnit != null)
                {
                    localPlayerUnit.iRealId = value;
                }
            }
        }

        public DomeUnitCore LocalPlayerUnit
        {
            get { return localPlayerUnit; }
        }

        /// <summary>
        /// Prefers the avatar set by SetLocalPlayerAvatar over the unit's own transform, but
        /// returns null whenever no local unit exists, even if an avatar is set.
        /// </summary>
        public Transform LocalPlayerTrans
        {
            get
            {
                if (localPlayerUnit == null)
                    return null;
                if (localPlayerAvatar != null)
                    return localPlayerAvatar.transform;
                return localPlayerUnit.Transform;
            }
        }

        public bool GamePause { get; set; }

        /// <summary>
        /// Acts only when the avatar changes: each living unit with a Position component refreshes
        /// its local player transform, then the display manager's viewer is set to
        /// LocalPlayerTrans. Passing null returns the view to the local unit's own transform.
        /// </summary>
        public void SetLocalPlayerAvatar(GameObject avatar)
        {
            if (localPlayerAvatar != avatar)
            {
                localPlayerAvatar = avatar;
                foreach (DomeComponentManager r in hadUnits.Values)
                {
                    if(r == null || r.Position == null)
                        continue;
                    if (r is DomeUnitCore && (r as DomeUnitCore).IsDead)
                        continue;
                    r.Position.SetLocalPlayerTrans();
                }
                unitDisplayManager.SetViewer(LocalPlayerTrans);
            }
        }

        /// <summary>
        /// Returns null once the tracked boss is dead, without clearing the field;
        /// ModifyNearestBoss clears it when that boss leaves.
        /// </summary>
        public DomeUnitCore NearestBoss
        {
            get
            {
                if (nearestBoss != null && !nearestBoss.IsDead)
                    return nearestBoss;
                return null;
            }
        }

        /// <summary>
        /// Keeps nearestBoss on the closest boss-class monster around the local player. Leaving
        /// clears it only when the leaving unit is the tracked one. Entering ignores monsters whose
        /// iSmallType is below EBoss and keeps the current boss if the newcomer is farther.
        /// Example: a tracked boss at squared distance 400 and a newcomer at 225 make the newcomer
        /// tracked and fire the delegate with true; a newcomer at 900 changes nothing. A replaced
        /// boss gets no false notification.
        /// </summary>
        public void ModifyNearestBoss(DomeUnitCore unit, bool isOut)
        {
            if (unit.uType != EUnitType.EMonster)
                return;
            if (isOut)
            {
                if (nearestBoss == unit)
                {
                    nearestBoss = null;
                    if (enterBossAreaDelegate != null)
                        enterBossAreaDelegate(unit, false);
                }
            }
            else
            {
                if (unit.iSmallType < (int)EMonsterType.EBoss)
                    return;
                if (unit == nearestBoss)
                    return;

                if (nearestBoss == null)
                    nearestBoss = unit;
                else
                {
                    if (unit.SqrDisWithLocalPlayer> nearestBoss.SqrDisWithLocalPlayer)
                        return;
                    nearestBoss = unit;
                }
                if (enterBossAreaDelegate != null)
                    enterBossAreaDelegate(unit, true);
            }

        }


		/// <summary>
		/// The keyId argument is looked up as a real id through GetUnitByRefid, not through
		/// keyIdUnits; returns false when no unit has that id.
		/// </summary>
		public bool ModifyMountStatus(int keyId,float speed,GameObject model,string skinTex)
		{
			DomeUnitCore unit = this.GetUnitByRefid(keyId);
			if(unit != null)
			{
				unit.SetMountStatus(model,speed,skinTex);
				return true;
			}
			return false;
		}


        public void Fork(DomeTinyBacon bacon)
        {
        }

        public int ForkAfter(uint forward, DomeTinyBacon bacon)
        {
            return 1;
        }

        public void RemoveFork(int forkId)
        {
        }

        // 角色是否存在,只考虑keyid
        public bool HadExistKeyId(int keyId)
        {
            // Only players with a positive iBaseId are indexed by key id, so other units are never
            // found here.
            return keyIdUnits.ContainsKey(keyId);
        }

        public bool HadExistRealId(int realId)
        {
            return hadUnits.ContainsKey(realId);
        }

        public int GetUnitCount()
        {
            return hadUnits.Count;
        }

        public int GetKeyedCount()
        {
            return keyIdUnits.Count;
        }

        /// <summary>
        /// Registers a unit under its real id, its BaseGameObject and, for players with a positive
        /// iBaseId, its key id, then notifies the unit-added listeners. A real id already present
        /// makes the call do nothing and tells no listener. Each unit needs its own BaseGameObject,
        /// since Dictionary.Add throws on a repeated key after hadUnits already holds the unit.
        /// </summary>
        public void AddUnit(DomeUnitCore unit)
        {
            if (unit == null)
                return;
            if (hadUnits.ContainsKey(unit.iRealId))
                return;
            
            hadUnits.Add(unit.iRealId, unit);
            gameObjectUnits.Add(unit.BaseGameObject, unit);
            if (unit.uType == EUnitType.EPlayer)
            {
                int keyId = unit.iBaseId;
                if (keyId > 0)	//如果是其他玩家
                {
                    if (keyIdUnits.ContainsKey(keyId))
                    {
                        // A later player with the same key id replaces the earlier mapping; the
                        // earlier unit stays in hadUnits.
                        keyIdUnits[keyId] = unit.iRealId;
                    }
                    else
                    {
                        keyIdUnits.Add(keyId, unit.iRealId);
                    }
                }
            }

            // The local unit is recognised only here, by id, so LocalPlayerId must be set before
            // its unit is added.
            if (unit.iRealId == iLocalPlayerRefId)
            {
                localPlayerUnit = unit;
            }

            //增加了角色
            unitAddedEvent = DomeComponentMeta.GetListenComponent(typeof(DomeSceneUnitAddedEvent));
            if (unitAddedEvent == null)
                return;
            foreach (DomeComponent c in unitAddedEvent)
            {
                (c as DomeSceneUnitAddedEvent).UnitAdded(unit, this);
            }
        }

        /// <summary>
        /// Queues a real id for removal at the next FixedUpdate; unknown ids are ignored and
        /// repeats are queued once. The unit stays visible and findable until then.
        /// </summary>
        public void RemoveUnit(int realid)
        {
            if (!hadUnits.ContainsKey(realid))
                return;
            if (!toRemove.Contains(realid))
                toRemove.Add(realid);
        }

        /// <summary>
        /// Hides and unlinks a unit now instead of waiting for FixedUpdate; unless it was already
        /// pending, RemoveUnit stores -1 for it, so its Del runs at the next FixedUpdate.
        /// RemoveUnit runs before RemoveUnitLink because both read the unit out of hadUnits.
        /// </summary>
        public void RemoveUnitImmediate(int realid)
        {
            if (!hadUnits.ContainsKey(realid))
                return;
            RemoveUnit(hadUnits[realid], true);
            RemoveUnitLink(hadUnits[realid]);
        }

        /// <summary>
        /// Resolves the key id to a real id and queues it like RemoveUnit(int); an unknown key id
        /// does nothing.
        /// </summary>
        public void RemoveUnitByKeyId(int keyId)
        {
            if (!keyIdUnits.ContainsKey(keyId))//keyId无效
                return;
            RemoveUnit(keyIdUnits[keyId]);
        }

        /// <summary>
        /// Shared removal step for the deferred, immediate and line-change paths: hides the unit,
        /// marks its drawing as dead, starts its destroy countdown, fires the remove delegate and
        /// listeners, and drops it from the fight manager and boss tracking. It leaves the lookups
        /// alone; RemoveUnitLink does that. The explicit cast means every registered unit must be a
        /// DomeUnitCore.
        /// </summary>
        private void RemoveUnit(DomeComponentManager unit, bool immediate = false)
        {
            if (unit == null)
                return;
            DomeUnitCore unitCore = (DomeUnitCore)unit;
            if (unitCore == null)
                return;
            unitCore.BaseGameObject.SetActive(false);
            if (unitCore.Draw)
                unitCore.Draw.IsDeath = true;
            // Only the first removal of a unit stores its countdown and fires unitRemoveDelegate;
            // a repeat keeps the original start time.
            if (!unitToDel.ContainsKey(unitCore))
            {
                // Stores the time the destroy countdown starts. In ESceneType.EScene it is
                // backdated by DIE_TO_DESTROY, so the next FixedUpdate already finds it due. The
                // immediate path stores -1, which the next FixedUpdate takes as due at once.
                unitToDel.Add(unitCore, immediate ? -1 : Time.time + ((eSceneType == ESceneType.EScene) ? -DIE_TO_DESTROY : 0.0f));
                if (unitRemoveDelegate != null)
                {
                    unitRemoveDelegate(unitCore.iRealId);
                }
            }

            // Removed-unit listeners are notified on every call, including repeats for a unit
            // already pending deletion.
            unitRemovedEvent = DomeComponentMeta.GetListenComponent(typeof(DomeSceneUnitRemovedEvent));

            if (unitRemovedEvent != null && unitRemovedEvent.Count > 0)
            {
                foreach (DomeComponent c in unitRemovedEvent)
                {
                    (c as DomeUnitRemovedEvent).UnitRemoved(unitCore, this);
                }
            }
            // Passing isOut true clears nearestBoss if this unit was the tracked boss, firing the
            // leave notification.
            fightManager.Actors.Remove(unitCore);
            ModifyNearestBoss(unitCore, true);
        }

        /// <summary>
        /// Unlinks a unit from all three lookups. keyIdUnits is searched by value because it is
        /// keyed by key id; the break right after Remove is needed, since continuing to enumerate a
        /// Dictionary after changing it throws.
        /// </summary>
        private void RemoveUnitLink(DomeComponentManager unit)
        {
            hadUnits.Remove(unit.iRealId);
            gameObjectUnits.Remove(((DomeUnitCore)unit).BaseGameObject);
            foreach (KeyValuePair<int, int> k in keyIdUnits)
            {
                if (k.Value == unit.iRealId)
                {
                    keyIdUnits.Remove(k.Key);
                    break;
                }
            }
        }

        /// <summary>
        /// Forwards a prompt only for units whose head is visible to the camera, and drops it when
        /// no handler or no Draw exists.
        /// </summary>
        public void AppendUnitPromptMsg(DomeUnitCore unit, PromptMsg msg)
        {
            if (unitPromptMsg == null || unit.Draw == null)
                return;
            if(unit.Draw.HeadVisibleToCamera)
                unitPromptMsg(unit, msg);
        }

        public void AppendMessage(float recvTime, object msg)
        {
        }

        /// <summary>
        /// 增加帧同步事件到指定角色,这里是排序过后的，dic中的list按时间从后到大排序，头部小
        /// </summary>
        /// <param name="actions"></param>
        public void AppendFrameAction(List<FrameSync> actions)
        {
            // Appends each action to its role's list in the given order, creating the list on
            // first use; role -1 collects non-unit messages. FixedUpdate consumes the lists, and
            // HandleRoleFrameSync picks the newest moves and attacks by comparing begin frames.
            foreach (FrameSync a in actions)
            {
                if (!allFramEvents.ContainsKey(a.iRole))
                {
                    allFramEvents.Add(a.iRole, new List<FrameSync>());
                }
                allFramEvents[a.iRole].Add(a);
            }
        }

        /// <summary>
        /// 主要用于フ資源生成相关的信息
        /// </summary>
        /// <param name="list"></param>
        private void FrameUpdateResUnitsSync(List<int> list)
        {
            // Treats the list as the full set of real ids that should exist: ids with no unit are
            // reported through notFoundRoleDelegate, and each registered unit missing from the
            // list is removed at once, except the local player and negative ids. Example: list {5,
            // 7} with units 3 (local), 5 and 9 reports 7, removes 9 and keeps 3 and 5.
            if (list == null || list.Count == 0)
                return;
            foreach (int _v in list)
            {
                if (!hadUnits.ContainsKey(_v))
                {
                    //没有找到指定角色
                    if (notFoundRoleDelegate != null)
                        notFoundRoleDelegate(_v);
                }
            }
            // Ids are collected first because RemoveUnitImmediate removes from hadUnits, which
            // cannot change while it is being enumerated.
            List<int> toRemoveUnit = new List<int>();
            //这里是为了相对于服务器纠正客户端的角色
            foreach (KeyValuePair<int, DomeComponentManager> r in hadUnits)
            {
                if (!list.Contains(r.Key))
                {
                    if (r.Key == iLocalPlayerRefId)
                        continue;
                    toRemoveUnit.Add(r.Key);
                }
            }
            for (int _i = 0; _i < toRemoveUnit.Count; _i++)
            {
                if (toRemoveUnit[_i] < 0)
                    continue;
                RemoveUnitImmediate(toRemoveUnit[_i]);
            }
            toRemoveUnit.Clear();
            // Clears the caller's list, which is the unitList of the applied FrameRoleSync.
            list.Clear();
            toRemoveUnit = null;
        }

        /// <summary>
        /// 获取角色数据单位
        /// </summary>
        /// <param name="refid"></param>
        /// <returns></returns>
        public DomeUnitCore GetUnitByRefid(int refid)
        {
            if (hadUnits.ContainsKey(refid))
                return (DomeUnitCore)hadUnits[refid];
            return null;
        }

        /// <summary>
        /// model must not be null, as Dictionary.ContainsKey throws on a null key; units are found
        /// by the BaseGameObject they were added with.
        /// </summary>
        public DomeUnitCore GetUnitByGameObject(GameObject model)
        {
            if (gameObjectUnits.ContainsKey(model))
                return (DomeUnitCore)gameObjectUnits[model];
            return null;
        }

        /// <summary>
        /// 通过keyid来索引角色数据单位
        /// </summary>
        /// <param name="keyid"></param>
        /// <returns></returns>
        public DomeUnitCore GetUnitByKeyid(int keyId)
        {
            // Goes through two lookups, key id to real id and real id to unit, and returns null if
            // either step misses.
            if (keyIdUnits.ContainsKey(keyId))
            {
                int refid = keyIdUnits[keyId];
                return GetUnitByRefid(refid);
            }
            return null;
        }

        /// <summary>
        /// Linear scan for a monster whose iBaseId and iIndexid both match; the first match in
        /// dictionary enumeration order is returned.
        /// </summary>
        public DomeUnitCore FindMonsterByTemplete(int templete,int index)
        {
            DomeUnitCore monster = null;
            foreach (KeyValuePair<int, DomeComponentManager> r in hadUnits)
            {
                if (r.Value is DomeUnitCore && r.Value.uType == EUnitType.EMonster)
                {
                    monster = r.Value as DomeUnitCore;
                    if (monster.iBaseId == templete && monster.iIndexid == index)
                    {
                        return monster;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the live value collection, not a copy, so it changes as units are added or
        /// unlinked.
        /// </summary>
        public Dictionary<int, DomeComponentManager>.ValueCollection GetAllUnits()
        {
            return hadUnits.Values;
        }

        /// <summary>
        /// Builds a new list on each call, so callers can keep it while units are added or removed.
        /// </summary>
        public List<DomeUnitCore> GetAllUnitsList()
        {
            List<DomeUnitCore> list = new List<DomeUnitCore>();
            foreach (KeyValuePair<int, DomeComponentManager> r in hadUnits)
            {
                if (r.Value is DomeUnitCore)
                {
                    list.Add(r.Value as DomeUnitCore);
                }
            }
            return list;
        }

        /// <summary>
        /// Filters by uType into a new list, without casting, so every DomeComponentManager entry
        /// of that type is included.
        /// </summary>
        public List<DomeComponentManager> GetAllUnits(EUnitType type)
        {
            List<DomeComponentManager> result = new List<DomeComponentManager>();
            foreach (KeyValuePair<int, DomeComponentManager> r in hadUnits)
            {
                if (r.Value.uType == type)
                {
                    result.Add(r.Value);
                }
            }
            return result;
        }

        /// <summary>
        /// The foreach casts every value to DomeUnitCore; match is called once per unit and matches
        /// are returned in enumeration order.
        /// </summary>
        public List<DomeUnitCore> GetUnits(System.Predicate<DomeUnitCore> match)
        {
            List<DomeUnitCore> list = new List<DomeUnitCore>();
            foreach(DomeUnitCore r in hadUnits.Values)
            {
                if(match(r))
                {
                    list.Add(r);
                }
            }
            return list;
        }

        /// <summary>
        /// No distance is compared: among events that are not deleted, bear monsters and have a
        /// Transform, the one with the smallest event id wins, and only its position is computed
        /// from curr_pos. Example: qualifying events 12 and 7 yield 7. target_pos and eventid keep
        /// their values when nothing qualifies.
        /// </summary>
        public bool GetNearestEventPos(Vector3 curr_pos,ref Vector3 target_pos, ref int eventid)
        {
            if (sceneEventState.Count > 0)
            {
                int minid = int.MaxValue;
                bool hadFind = false;
                foreach (KeyValuePair<int, EventCore> r in sceneEventState)
                {
                    if (r.Value.iState == EEventStatus.EDel)
                        continue;
                    if (!r.Value.isBornMonster)
                        continue;
                    if (r.Value.Transform == null)
                        continue;
                    if (minid > r.Value.iEventId)
                    {
                        hadFind = true;
                        minid = r.Value.iEventId;
                    }
                }
                if (hadFind)
                {
                    eventid = minid;
                    target_pos = sceneEventState[minid].GetBornMonsterPos(curr_pos);
                }
                return hadFind;
            }
            return false;
        }

        // 每帧初开始做事
        public void UpdateAwake() { }

        // Update is called once per fixed frame and before remove state
        public void FixedUpdate()
        {
            // Local input is turned into actions before the queued server actions of this frame
            // are handled.
            HandleCurrInput();
            foreach (int iRole in allFramEvents.Keys)
            {
                toRemoveFrame.Clear();
                try
                {
                    // A failure in one role's actions empties that role's list, logs the trace and
                    // moves on to the next role; the emptied role is dropped from allFramEvents at
                    // the next FixedUpdate, once its list is seen empty.
                    HandleRoleFrameSync(iRole, allFramEvents[iRole], ref toRemoveFrame);
                }
                catch (System.Exception _e)
                {
                    //清空，防止不断触发
                    allFramEvents[iRole].Clear();
                    if (captureLog != null)
                        captureLog(_e.StackTrace);
                    ComponentDebuger.LogError(_e.ToString());
                    continue;
                }
                // Handled actions are removed only after the handler returns, because the handler
                // enumerates the same list.
                foreach (FrameSync c in toRemoveFrame)
                {
                    allFramEvents[iRole].Remove(c);
                }
                if (allFramEvents[iRole].Count <= 0)
                {
                    toRemoveFrameEvent.Add(iRole);
                }
            }
            // Roles are dropped after the key loop, since removing keys during it would throw.
            foreach (int r in toRemoveFrameEvent)
            {
                allFramEvents.Remove(r);
            }
            toRemoveFrameEvent.Clear();

            //场景的fixedupdate
            sceneFixedUpdateEvents = DomeComponentMeta.GetListenComponent(typeof(DomeSceneFixedUpdateEvent));
            if (sceneFixedUpdateEvents.Count > 0)
            {
                foreach (DomeSceneFixedUpdateEvent _v in sceneFixedUpdateEvents)
                {
                    _v.FixedUpdated(this);
                }
            }

            //将需要清除的单位清空
            if (toRemove.Count > 0)
            {
                foreach (int removeRealid in toRemove)
                {
                    if (!hadUnits.ContainsKey(removeRealid))
                        continue;
                    RemoveUnit(hadUnits[removeRealid]);
                    RemoveUnitLink(hadUnits[removeRealid]);
                }
                toRemove.Clear();
            }

            //将死亡目标清空
            if (unitToDel.Count > 0)
            {
                // A unit is due when it was stored with -1 or its countdown has run DIE_TO_DESTROY
                // seconds. Example outside ESceneType.EScene: a unit removed at Time.time 10.0 is
                // deleted at the first FixedUpdate at or after 11.9.
                foreach (KeyValuePair<DomeUnitCore, float> a in unitToDel)
                {
                    if (a.Value == -1 || Time.time - a.Value >= DIE_TO_DESTROY)
                    {
                        toDel.Add(a.Key);
                    }
                }
                for (int _i = 0; _i < toDel.Count; _i++)
                {
                    //死亡时间达到，销毁它
                    unitToDel.Remove(toDel[_i]);
                    toDel[_i].Del();
                    toDel[_i] = null;
                }
                toDel.Clear();
            }

            //场景事件同步信息
            UpdateEventSync();
        }

        #region "帧处理相关的"
        /// <summary>
        /// Applies one role's queued actions that have reached the local frame and collects the
        /// handled ones in toRemove. Moves and attacks are folded into at most one move and one
        /// attack for HandleRoleMoveAndAttackSync; other action types run at once in list order.
        /// </summary>
        void HandleRoleFrameSync(int role_id, List<FrameSync> frameSyncs, ref List<FrameSync> toRemove)
        {
            // Role -1 carries non-unit messages: every entry is consumed whatever its frame, each
            // star sync raises an event, and only the FrameRoleSync with the highest begin frame
            // is applied. A FrameRoleSync with begin frame 0 is never picked, since the comparison
            // with the starting value 0 is strict.
            if (role_id == -1)//不是角色，是物品等事件消息
            {
                uint currFrame = 0;
                FrameRoleSync one_frame = null;
                foreach (FrameSync frameOne in frameSyncs)
                {
                    toRemove.Add(frameOne);
                    if (frameOne is FrameRoleSync)
                    {
                        if (currFrame < frameOne.iBeginFrameo)
                        {
                            currFrame = frameOne.iBeginFrameo;
                            one_frame = (FrameRoleSync)frameOne;
                        }

                    }
                    else if (frameOne is FrameUpdateDungeonStarSync)
                    {
                        FrameUpdateDungeonStarSync starSync = frameOne as FrameUpdateDungeonStarSync;
                        if (eventTrigger != null)
                            eventTrigger(EEventType.EFubenConditionSync, new object[] { starSync.iIndex, starSync.state });
                    }
                }
                if (one_frame != null)
                {
                    FrameUpdateResUnitsSync(one_frame.unitList);
                }
                return;
            }
            // If the unit is missing, its whole list is dropped through toRemoveFrameEvent,
            // including actions not yet due.
            DomeUnitCore unitCore = GetUnitByRefid(role_id);//获取场景中的角色
            if (unitCore == null)
            {
                toRemoveFrameEvent.Add(role_id);
                if (notFoundRoleDelegate != null)
                    notFoundRoleDelegate(role_id);
                return;
            }
            FrameAttackSync last_attack = null;
            FrameTravelSync last_move = null;

            foreach (FrameSync frame_action in frameSyncs)
            {
                // Actions with a later begin frame stay in the list for a later FixedUpdate.
                if (frame_action.iBeginFrameo <= this.iCurrSelfFrameNumber)
                {
                    switch (frame_action.actionType)
                    {
                        case EFrameSyncType.EAttack:
                            // Only the newest due attack is kept for timing; an older one goes to
                            // the unit's attack cache when a later-frame attack replaces it, and
                            // an attack on the same or an earlier frame than the kept one is
                            // consumed unused.
                            if (last_attack == null)
                            {
                                last_attack = (FrameAttackSync)frame_action;
                            }
                            else if (last_attack.iBeginFrameo < frame_action.iBeginFrameo)
                            {
                                unitCore.AddAttackCache(last_attack);
                                last_attack = (FrameAttackSync)frame_action;
                            }
                            break;
                        case EFrameSyncType.EMove:
                            FrameMoveSync moveSync = (FrameMoveSync)frame_action;
                            // ETell moves are consumed without effect.
                            if (moveSync.iType == EMoveType.ETell)
                                break;
                            if (last_move == null)
                            {
                                // A jump runs at once; any other first move becomes a one-frame
                                // travel from startPos to goalPos with the move's speed and
                                // facing.
                                if (moveSync.iType == EMoveType.EJump)
                                {
                                    //执行瞬移
                                    unitCore.DoAction(moveSync, this);
                                }
                                else
                                {
                                    last_move = new FrameTravelSync(moveSync.iRole, moveSync.iBeginFrameo);
                                    last_move.iEndFameno = moveSync.iBeginFrameo + 1;
                                    last_move.goalPos = moveSync.goalPos;
                                    last_move.startPos = moveSync.startPos;
                                    last_move.fSpeed = moveSync.fSpeed;
                                    last_move.needToFace = true;
                                    last_move.faceDir = moveSync.dir;
                                }
                            }
                            else if (last_move.iBeginFrameo < moveSync.iBeginFrameo)
                            {
                                // A later jump runs at once and discards the travel built so far,
                                // so the next move starts a new one. Any other later move extends
                                // the travel to end one frame after it and retargets it, keeping
                                // the earlier speed.
                                if (moveSync.iType == EMoveType.EJump)
                                {
                                    unitCore.DoAction(moveSync, this);
                                    last_move = null;
                                    break;
                                }
                                last_move.iEndFameno = moveSync.iBeginFrameo + 1;
                                last_move.goalPos = moveSync.goalPos;
                                last_move.startPos = moveSync.startPos;
                                last_move.needToFace = true;
                                last_move.faceDir = moveSync.dir;
                                last_move.actionFlag = (byte)ACTION_FLAG.BASIC;
                                last_move.fAnimationSpeed = 1f;
                            }
                            break;
                        case EFrameSyncType.ETravel:
                            // The first travel is used as it is, without facing; a later travel
                            // overwrites its end frame, endpoints, speed, animation speed and
                            // flag.
                            if (last_move == null)
                            {
                                last_move = (FrameTravelSync)frame_action;
                                last_move.needToFace = false;
                            }
                            else if (last_move.iBeginFrameo < frame_action.iBeginFrameo)
                            {
                                FrameTravelSync move = (FrameTravelSync)frame_action;
                                last_move.iEndFameno = move.iEndFameno;
                                last_move.startPos = move.startPos;
                                last_move.goalPos = move.goalPos;
                                last_move.fSpeed = move.fSpeed;
                                last_move.needToFace = false;
                                last_move.fAnimationSpeed = move.fAnimationSpeed;
                                last_move.actionFlag = move.actionFlag;
                            }
                            break;
                        default:
                            // Other types, hits included, run immediately in list order.
                            HandleFrameSync(unitCore, frame_action);
                            break;
                    }
                    //handle item
                    toRemove.Add(frame_action);

                }
				// Every action, due or not, can raise iCurrServerFrameNumber.
				if (this.iCurrServerFrameNumber < frame_action.iBeginFrameo)
				{
                    this.iCurrServerFrameNumber = (int)frame_action.iBeginFrameo;
				}
            }
            //handle move and attack in timing
            HandleRoleMoveAndAttackSync(unitCore, last_move, last_attack);
        }

        /// <summary>
        /// Resolves one unit's newest move and attack into a single step. If the attack ends after
        /// the move, the unit is snapped to the move goal when it is 10 or more units away
        /// horizontally and the attack plays; otherwise the attack is cached and the move plays.
        /// Example: a move ending on frame 30 with an attack ending on 35 plays the attack; an
        /// attack ending on 28 is cached behind the move.
        /// </summary>
        void HandleRoleMoveAndAttackSync(DomeUnitCore unitCore, FrameTravelSync last_move, FrameAttackSync last_attack)
        {
            bool doMove = false;
            bool doAttack = false;
            if (last_attack != null)
            {
                last_attack.ComputeEndFrameo(unitCore);
                if (last_move != null)
                {
                    if (last_attack.iEndFameno > last_move.iEndFameno)
                    {
                        Vector3 ground = unitCore.Position.CurrPosition - last_move.goalPos;
                        ground.y = 0;
                        if (ground.sqrMagnitude >= 100f)
                        {
                            ComponentUtils.GetTerrainPos(ref last_move.goalPos, unitCore.RealScale);
                            unitCore.SetPosition(last_move.goalPos, last_move.faceDir);
                        }
                        doAttack = true;
                    }
                    else
                    {
                        unitCore.AddAttackCache(last_attack);
                        doMove = true;
                    }
                }
                else
                {
                    doAttack = true;
                }
            }
            else if (last_move != null)
            {
                doMove = true;
            }

            // A due move first snaps the unit to startPos when it is more than 10 units away
            // horizontally, and keeps its end frame at least one frame ahead of the local frame.
            if (doMove)
            {
                //当前位置
                Vector3 ground = last_move.startPos - unitCore.Position.CurrPosition;
                ground.y = 0;
                if (ground.sqrMagnitude > 100f)
                {
                    ComponentUtils.GetTerrainPos(ref last_move.startPos, unitCore.RealScale);
                    unitCore.SetPosition(last_move.startPos, last_move.faceDir);
                }
                if (last_move.iEndFameno <= iCurrSelfFrameNumber)
                {
                    last_move.iEndFameno = (uint)(iCurrSelfFrameNumber + 1);
                }

                ground = last_move.goalPos - unitCore.Position.CurrPosition;
                // A move begun more than RECTIFY_FRAMEO frames ago gets a speed that covers the
                // remaining horizontal distance by its end frame, counting each frame as 0.1.
                // Example: 6 units left, end frame 53 and local frame 50 give 6 / (3 × 0.1) = 20.
                if (iCurrSelfFrameNumber - last_move.iBeginFrameo > RECTIFY_FRAMEO)
                {
                    ground.y = 0;
                    last_move.fSpeed = ground.magnitude / ((last_move.iEndFameno - iCurrSelfFrameNumber) * 0.1f);
                }
                // The begin frame is rebased to the local frame before the move is handed to the
                // unit.
                last_move.iBeginFrameo = (uint)iCurrSelfFrameNumber;
                HandleFrameSync(unitCore, last_move);
            }
            else if (doAttack)
            {
                // An attack still plays while its end frame plus RECTIFY_FRAMEO has not fallen
                // behind the local frame; otherwise it goes to the attack cache. Example: end
                // frame 20 still plays at local frame 22 and is cached at 23.
                if ((last_attack.iEndFameno + RECTIFY_FRAMEO) >= iCurrSelfFrameNumber)
                {
                    if (iCurrSelfFrameNumber - last_attack.iBeginFrameo > RECTIFY_FRAMEO)
                    {
                        float e_frame = last_attack.iEndFameno - iCurrSelfFrameNumber;
                        float b_frame = last_attack.iEndFameno - last_attack.iBeginFrameo;
                        // A late attack is sped up to end on its end frame, with at least one frame
                        // left. For example, begin 10, end 20 and current frame 15 give 10 / 5 = 2.
                        last_attack.fSpeed = b_frame / Mathf.Max(1f, e_frame);
                    }
                    last_attack.iBeginFrameo = (uint)iCurrSelfFrameNumber;
                    HandleFrameSync(unitCore, last_attack);
                }
                else
                {
                    unitCore.AddAttackCache(last_attack);
                }
            }
        }

        /// <summary>
        /// Applies an action to its own unit; a hit action then fans out to the hit units by real
        /// id, effects first, then damages, then shifts. Effect and damage actions carry the hit's
        /// begin frame and the caster, and targets no longer in the scene are skipped.
        /// </summary>
        void HandleFrameSync(DomeUnitCore unit, FrameSync action)
        {
            unit.DoAction(action, this);

            if (action.actionType == EFrameSyncType.EHit)
            {
                FrameHitSync real_action = (FrameHitSync)action;
                if (real_action != null)
                {
                    foreach (FrameHitSync.HitEffect hitEffect in real_action.effects)
                    {
                        FrameHitEffectSync temp_action = new FrameHitEffectSync(hitEffect.iRole, action.iBeginFrameo, hitEffect, real_action.skill_hit);
                        temp_action.castUnit = unit;
                        DomeUnitCore behit_unit = GetUnitByRefid(temp_action.iRole);
                        if (behit_unit != null)
                        {
                            behit_unit.DoAction(temp_action, this);
                        }
                    }
                    foreach (FrameHitSync.HitDamage hitHurt in real_action.hurts.Values)
                    {
                        FrameHitDamageSync temp_action = new FrameHitDamageSync(hitHurt.iRole, action.iBeginFrameo, hitHurt, real_action.skill_hit);
                        temp_action.castUnit = unit;
                        DomeUnitCore behit_unit = GetUnitByRefid(temp_action.iRole);
                        if (behit_unit != null)
                        {
                            behit_unit.DoAction(temp_action, this);
                        }
                    }
                    if (real_action.shifts != null)
                    {
                        for (int _i = 0; _i < real_action.shifts.Count; _i++)
                        {
                            DomeUnitCore behit_unit = GetUnitByRefid(real_action.shifts[_i].iRole);
                            if (behit_unit != null)
                            {
                                behit_unit.DoAction(real_action.shifts[_i], this);
                            }
                        }
                    }
                }
            }
        }
        #endregion

        #region "场景事件信息"
        /// <summary>
        /// 更新事件同步信息
        /// </summary>
        void UpdateEventSync()
        {
            // Applies every batch whose frame has been reached, in dictionary enumeration order
            // rather than by frame, then drops those keys after the loop, since the dictionary
            // cannot change while enumerated.
            if (eventSycns.Count <= 0)
                return;
            List<int> removeEvent = new List<int>();
            foreach (KeyValuePair<int, List<EventSync>> e in eventSycns)
            {
                if (e.Key <= iCurrSelfFrameNumber)
                {
                    foreach (EventSync list_sync in e.Value)
                    {
                        ModifySceneEvent(list_sync);
                    }
                    removeEvent.Add(e.Key);
                }
            }
            foreach (int key in removeEvent)
            {
                eventSycns.Remove(key);
            }
            removeEvent.Clear();
        }

        /// <summary>
        /// 对场景中的事件进行修改
        /// </summary>
        void ModifySceneEvent(EventSync sync)
        {
            // The first sync for an event id creates its EventCore. With no usable model name
            // (empty, null, "-1" or "null") an empty GameObject at bornPos becomes its model;
            // otherwise an asset load is requested, and SetSceneEventModel attaches a model to the
            // EventCore by event id.
            if (sync == null)
                return;
            if (!sceneEventState.ContainsKey(sync.iEventId))
            {
                EventCore core = new EventCore(sync);
                sceneEventState.Add(sync.iEventId, core);
                if (sync.strModel == null || sync.strModel == string.Empty || sync.strModel == "-1" || sync.strModel == "null")
                {
                    GameObject ob = new GameObject(string.Format("SceneEvent:{0}", sync.iEventId));
                    ob.transform.position = sync.bornPos;
                    core.SetModel(ob.transform);
                }
                else
                {
                    EventAssetEvent eae = new EventAssetEvent(sync.strModel);
                    eae.iEventId = sync.iEventId;
                    eae.bornDir = sync.bornDir;
                    eae.bornPos = sync.bornPos;
                    eae.scale = sync.scale;
                    ComponentUtils.LoadAsset(eae, ComponentResource.ACTOR_DIR);
                }
            }

            // Every sync, new or not, sets the event's status and active frame and is reported to
            // eventSyncDelegate before the walls are updated.
            sceneEventState[sync.iEventId].SetStatus(sync.iState, sync.iActiveTime);
            if (eventSyncDelegate != null)
            {
                eventSyncDelegate(sync);
            }

            // Walls follow the event state: activation affects walls whose iEnableEvent is this
            // event, deletion affects walls whose iFinishEvent is this event and that already have
            // a model, and deactivation affects walls linked either way. A wall with no model gets
            // an asset load request carrying the state and frame, which SetSceneBlockModel applies
            // along with the model.
            switch (sync.iState)
            {
                case EEventStatus.EActive:
                    if (sync.isBossWarning)
                    {
                        EventTriggerDelegate(EEventType.EBossWarning, null);
                    }
                    foreach (SceneWall wall in sceneWallData.Values)
                    {
                        if (wall.iEnableEvent == sync.iEventId)
                        {
                            if (wall.model == null)
                            {
                                SceneWallAssetEvent eae = new SceneWallAssetEvent(wall.strModel);
                                eae.iEventId = wall.iEventId;
                                eae.iActiveFrame = sync.iActiveTime;
                                eae.state = sync.iState;
                                eae.bornDir = wall.dir;
                                eae.bornPos = wall.bornPos;
                                eae.scale = wall.scale;
                                eae.strModelName = wall.strModel;
                                ComponentUtils.LoadAsset(eae, ComponentResource.EFFECT_DIR);
                            }
                            else
                            {
                                wall.SetStatus(sync.iState, sync.iActiveTime);
                            }
                        }
                    }
                    break;
                case EEventStatus.EDel:
                    foreach (SceneWall wall in sceneWallData.Values)
                    {
                        if (wall.iFinishEvent == sync.iEventId && wall.model != null)
                        {
                            wall.SetStatus(sync.iState, sync.iActiveTime);
                        }
                    }
                    break;
                case EEventStatus.EUnActive:
                    foreach (SceneWall wall in sceneWallData.Values)
                    {
                        if (wall.iEnableEvent == sync.iEventId || wall.iFinishEvent == sync.iEventId)
                        {
                            if (wall.model == null)
                            {
                                SceneWallAssetEvent eae = new SceneWallAssetEvent(wall.strModel);
                                eae.iEventId = wall.iEventId;
                                eae.iActiveFrame = sync.iActiveTime;
                                eae.state = sync.iState;
                                eae.bornDir = wall.dir;
                                eae.bornPos = wall.bornPos;
                                eae.scale = wall.scale;
                                eae.strModelName = wall.strModel;
                                ComponentUtils.LoadAsset(eae, ComponentResource.EFFECT_DIR);
                            }
                            else
                            {
                                wall.SetStatus(sync.iState, sync.iActiveTime);
                            }
                        }
                    }
                    break;
            }

        }

        /// <summary>
        /// Attaches a wall model and applies the state it was requested with; unknown event ids are
        /// ignored.
        /// </summary>
        public void SetSceneBlockModel(int eventId, GameObject model, EEventStatus state, int activeFrame)
        {
            if (sceneWallData.ContainsKey(eventId))
            {
                sceneWallData[eventId].SetModel(model);
                sceneWallData[eventId].SetStatus(state, activeFrame);
            }
        }

        /// <summary>
        /// Attaches a model to an existing event state; unknown event ids are ignored, and model
        /// must not be null.
        /// </summary>
        public void SetSceneEventModel(int eventId, GameObject model)
        {
            if (sceneEventState.ContainsKey(eventId))
            {
                sceneEventState[eventId].SetModel(model.transform);
            }
        }

        #endregion

        // Update is called once per frame
        public void Update()
        {
            // Update listeners are fetched afresh each frame, then the shared effect manager
            // updates.
            sceneUpdateEvents = DomeComponentMeta.GetListenComponent(typeof(DomeSceneUpdateEvent));
            if (sceneUpdateEvents != null && sceneUpdateEvents.Count > 0)
            {
                foreach (DomeSceneUpdateEvent _v in sceneUpdateEvents)
                {
                    _v.Updated(this);
                }
            }
            effectManager.Update();
        }

        public void LateUpdate()
        {
            effectManager.LateUpdate();
            bulletManager.LateUpdate();
        }

        /// <summary>
        /// Draws listener UIs from farthest to nearest relative to the main camera, so nearer ones
        /// are drawn later. The stored order is re-sorted at most every 0.5 s and only when
        /// Camera.main exists; entries without a Position compare as equal.
        /// </summary>
        public void DrawUI()
        {
            sceneRenderUIEvents = DomeComponentMeta.GetListenComponent(typeof(DomeSceneRenderUIEvent));
            if (sceneRenderUIEvents != null && sceneRenderUIEvents.Count > 0)
            {
                if (Time.time - last_sort_time > 0.5f)
                {
                    if(Camera.main)
                    {
                        sceneRenderUIEvents.Sort(delegate(DomeComponent m1, DomeComponent m2)
                            {
                                if (m1.Entity.Position == null || m2.Entity.Position == null)
                                    return 0;
                                return (m2.Entity.Position.CurrPosition - Camera.main.transform.position).sqrMagnitude
                                    .CompareTo((m1.Entity.Position.CurrPosition - Camera.main.transform.position).sqrMagnitude);
                            });
                        last_sort_time = Time.time;
                    }
                }
                for (int _i = 0; _i < sceneRenderUIEvents.Count; _i++)
                {
                    (sceneRenderUIEvents[_i] as DomeSceneRenderUIEvent).OnGUI(this);
                }
            }
            // The warning flashes: it is drawn during the first 300 ms of each second, so at
            // Time.time 4.25 it shows and at 4.6 it does not.
            if(isCloseToDeath && deathWarning != null)
            {
                if ((int)(Time.time * 1000) % 1000 < 300)
                    GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), deathWarning);
            }
        }

        /// <summary>
        /// Static, so the one texture loaded in the static constructor serves all scenes.
        /// </summary>
        private static Texture2D deathWarning;
        /// <summary>
        /// Set by ModifyLocalPlayerHp and cleared by ChangeLine; DrawUI flashes deathWarning while
        /// it is true.
        /// </summary>
        private bool isCloseToDeath;

        /// <summary>
        /// HP fraction below which the near-death warning shows.
        /// </summary>
        public float fCloseToDeathRatio = 0.2f;

        /// <summary>
        /// Updates the near-death flag from the local player's HP; in ESceneType.EScene the flag
        /// keeps its value. Either HP value at or below 1 clears it. Example: 150 of 1000 is 0.15,
        /// below 0.2, and turns it on; 200 of 1000 is exactly 0.2 and turns it off.
        /// </summary>
        public void ModifyLocalPlayerHp(int currhp, int maxhp)
        {
			if(eSceneType == ESceneType.EScene)
				return;
            if (maxhp <= 1 || currhp <= 1)
            {
                this.isCloseToDeath = false;
                return;
            }
            if (((float)currhp / (float)maxhp) < fCloseToDeathRatio)
            {
                this.isCloseToDeath = true;
            }
            else
            {
                this.isCloseToDeath = false;
            }
        }

		#region "输入缓存相关的"
		//接受本地角色的攻击输入，模拟虚拟摇杆
		public void ReceiveAttackInput(int skillId,int skillType, bool ai_action = false)
		{
			// Overwrites any pending input, a move included, so an attack wins within a frame;
			// HandleCurrInput consumes it at the next FixedUpdate, and it is stamped with the
			// current local frame.
			if (currInput == null)
			{
				currInput = new InputCache();
			}
			currInput.Type = InputType.EAttack;
			currInput.iSkillId = skillId;
            currInput.skillType = (byte)skillType;
			currInput.isAiAction = ai_action;
            currInput.iCurrFrameNumber = this.iCurrSelfFrameNumber;
		}

		/// <summary>
		/// Stores the stick values in JoystickMove.
		/// </summary>
		public void JoystickInput(float x,float y)
		{
			JoystickMove.x = x;
			JoystickMove.y = y;
		}

        /// <summary>
        /// Waypoint moves bypass the pending input and run at once on the local unit with the goal
        /// flattened to y 0; they are recorded and enqueued only if the unit accepts them, and this
        /// path needs localPlayerUnit to be set. Other moves go into the pending input unless an
        /// attack is already pending there, which they leave untouched.
        /// </summary>
        public void ReceiveMoveInput(Vector3 start, Vector3 goal, EMoveType type = EMoveType.EWalk,bool ai_action=false)
        {
			if(type == EMoveType.EWaypoint)
			{
				FrameTravelSync travelSync = new FrameTravelSync(LocalPlayerId, (uint)this.iCurrSelfFrameNumber);
				travelSync.goalPos = new Vector3(goal.x, 0, goal.z);
				travelSync.isLocalPlayer = true;
				
				if(localPlayerUnit.DoAction(travelSync, this))
				{
					InputCache input = new InputCache();
					input.Type = InputType.EMove;
					input.startMovePos = start;
					input.iCurrFrameNumber = this.iCurrSelfFrameNumber;
					input.goalPos=goal;
					input.iMoveType = type;
					input.isAiAction = ai_action;
					localPlayerMove = input;
					InputCache.Enqueue(input);
				}
				return;
			}
            if (currInput != null && currInput.Type == InputType.EAttack)
            {
                return;
            }
			
            if (currInput == null)
            {
                currInput = new InputCache();
            }
            currInput.Type = InputType.EMove;
            currInput.startMovePos = start;
            currInput.iCurrFrameNumber = this.iCurrSelfFrameNumber;
            currInput.goalPos = goal;
            currInput.iMoveType = type;
            currInput.isAiAction = ai_action;
        }

        /// <summary>
        /// Turns the pending input into a frame action for the local unit at the current local
        /// frame. An accepted input is enqueued in the input cache and, unless it came from AI,
        /// pauses the unit's AI for 0.5 s. The pending input is dropped whether or not the unit
        /// accepted it.
        /// </summary>
        public void HandleCurrInput()
        {
            // Input that comes with no local player unit has nothing to act on and is dropped.
            if (currInput == null || localPlayerUnit == null)
            {
                currInput = null;
                return;
            }
            currInput.iRole = iLocalPlayerRefId;
            if (currInput.Type == InputType.EAttack)
            {
                FrameAttackSync attackSync = new FrameAttackSync(iLocalPlayerRefId, (uint)this.iCurrSelfFrameNumber);
                attackSync.iSkillId = currInput.iSkillId;
                attackSync.goalPos = Vector3.one;
                attackSync.iAttackNumber = localPlayerUnit.AttackNumber;
                attackSync.iSkillType = currInput.skillType;
                attackSync.hadTargetPos = false;
                if (localPlayerUnit.DoAction(attackSync, this))
                {
                    // AttackNumber advances only for accepted attacks, so the next attack carries
                    // the following number.
                    localPlayerUnit.AttackNumber++;
                    InputCache.Enqueue(currInput);
                    if (!currInput.isAiAction)
                    {
                        localPlayerUnit.TriggerAiPause(0.5f);
                    }
                }
            }
            else
            {

                if (localPlayerUnit != null)
                {
                    // A move clears the local unit's attack queue before it is tried, even if the
                    // move is then rejected.
                    localPlayerUnit.AttackQueue.Clear();
                }
                FrameMoveSync moveSync = new FrameMoveSync(LocalPlayerId, (uint)this.iCurrSelfFrameNumber, currInput.startMovePos, currInput.goalPos, currInput.iMoveType);
                if (localPlayerUnit.DoAction(moveSync, this))
                {
                    localPlayerMove = currInput;
                    InputCache.Enqueue(currInput);
                    if (!currInput.isAiAction)
                    {
                        localPlayerUnit.TriggerAiPause(0.5f);
                    }
                }
            }
            currInput = null;
        }

        /// <summary>
        /// Records the local unit's current horizontal position as the latest move; any other unit
        /// is ignored.
        /// </summary>
        public void SyncWaypoint(DomeUnitCore enity)
        {
			if(enity == null || enity.iRealId != iLocalPlayerRefId)
				return;
			InputCache input = new InputCache();
			input.iRole = iLocalPlayerRefId;
			input.iCurrFrameNumber = this.iCurrSelfFrameNumber;
			input.startMovePos = new Vector3(enity.Position.CurrPosition.x,0,enity.Position.CurrPosition.z);
			localPlayerMove = input;
        }

        /// <summary>
        /// Shares its name with the component type; the InputCache.Enqueue calls in this class go
        /// through this property, which attaches the component again if it has been removed, for
        /// example by FreeData.
        /// </summary>
        public InputCacheComponent InputCache
        {
            get
            {
                if (GetComponent<InputCacheComponent>() == null)
                    AddComponent<InputCacheComponent>();
                return GetComponent<InputCacheComponent>();
            }
        }

        #endregion


        /// <summary>
        /// Resets every condition; the finish or failed callback is attached only to conditions
        /// with EndFubenWhenDone set, and the others keep whatever callback they had.
        /// </summary>
        public void ResetCondition(ConditionDone finish, ConditionDone failed)
        {
            if (finishCondition != null)
            {
                for (int _i = 0; _i < finishCondition.Length; _i++)
                {
                    finishCondition[_i].Reset();
                    if(finishCondition[_i].EndFubenWhenDone)
                    {
                        finishCondition[_i].conditionDone = finish;
                    }
                }
            }
            if(failedCondition != null)
            {
                failedCondition.Reset();
                if(failedCondition.EndFubenWhenDone)
                {
                    failedCondition.conditionDone = failed;
                }
            }
        }



        /// <summary>
        /// Checks each finish condition of the same type and the failed condition whose type is 100
        /// above. Example: type 3 checks finish conditions of type 3 and a failed condition of type
        /// 103.
        /// </summary>
        public void CheckCondition(EConditionType type, double[] parm)
        {
            if (finishCondition != null)
            {
                for (int _i = 0; _i < finishCondition.Length; _i++)
                {
                    if (finishCondition[_i].Type == type)
                    {
                        finishCondition[_i].Check(parm);
                    }
                }
            }
            if (failedCondition != null)
            {
                if (((int)failedCondition.Type - (int)type) == 100)//探测是否相同的condition
                {
                    failedCondition.Check(parm);
                }
            }
        }

        // 单位死亡通知
        public void UnitDeath(DomeUnitCore unit, Vector3 pos, int reliveCd)
        {
            if (unitDeathDelegate != null)
                unitDeathDelegate(unit, pos, reliveCd);
        }

        #region "委托"
        /// <summary>
        /// Where this class invokes the delegate fields above, it checks them for null first, and
        /// it ignores the results of the bool delegates.
        /// </summary>
        public delegate bool SceneEventTrigger(EEventType type, object[] parms);			//场景中有事件发生委托
        public delegate bool SceneGuideTrigger(int guideId);//重要剧情的引导
        public delegate bool SceneSummonTrigger(int guideId,int flag);//召唤引导
        public delegate void SceneUnitChat(string role, string chat);		//场景中有聊天
        public delegate void LocalPlayerHitDelegate(int value);		//玩家伤害输出
        public delegate void UnitDeathDelegate(DomeUnitCore unit, Vector3 pos, int reliveCd);   //单位死亡
        public delegate void LocalPlayerAttackDelegate(int skill_id, float cold_time, int type = 0); //本地角色攻击事件
        public delegate void NotFoundRoleDelegate(int refid);   //没有找到对应的角色
        public delegate void UnitRemoveDelegate(int refid);     //有单位被移除
        public delegate void EnterBossAreaDelegate(DomeUnitCore unit, bool is_in); //玩家进入boss区域
        public delegate void SceneEventSyncDelegate(EventSync sync);//玩家修改场景事件通知服务器
        public delegate void CaptureLog(string log);
        public delegate void UnitPromptMsg(DomeUnitCore unit, PromptMsg msg);
        #endregion

        /// <summary>
        /// Records the local player's current action and target when the action is the skill's
        /// first one or has a non-default trigger mode; actions of other units are ignored.
        /// </summary>
        void PlayActionDelgate(ActionHelper action_helper,DomeUnitCore current_target)
        {
			if(action_helper == null || action_helper.skill_helper == null)
				return;
			if(action_helper.skill_helper.master == null)
				return;
			if(action_helper.skill_helper.master.iRealId != iLocalPlayerRefId)
			{
				return;
			}
			if(action_helper.action_index == 0 || action_helper.action.triger_mode != default(ActionTriggerMode))
			{
				localPlayerAttack = action_helper;
				this.current_target = current_target;
			}
        }

        void PlaySkillDelegate(SkillHelper skill_helper)
        {
            // A skill of the local player spends its energy, starts its cooldown (which DoAttack and
            // AIComponent.SelectSkill read) and reports the cooldown to the local attack delegate.
            if (skill_helper == null || skill_helper.master == null || skill_helper.master.iRealId != iLocalPlayerRefId)
                return;
            // No skill data means no energy is spent and no cooldown starts.
            SkillData data = skill_helper.master.GetSkillData(skill_helper.skill_id);
            if (data == null)
                return;
            skill_helper.master.CombatPart.ChangeAttribute(EnumAttrType.iCurEnergy, -data.iCostEnergy, false);
            data.lastColdTime = Time.time;
            data.fCurrColdTime = data.fColdTime;
            if (localPlayAttackDelegate != null)
                localPlayAttackDelegate(skill_helper.skill_id, data.fColdTime);
        }

        void EmitBulletDelegate(BulletHelper bullet_helper)
        {
        }

        /// <summary>
        /// Records each hit the local player lands, grouped by the hit unit's real id, and reports
        /// it to localPlayHitDelegate as a count of 1 rather than a damage value. Hits without a
        /// bullet, emitter or hit unit are ignored.
        /// </summary>
        void PlayHitDelegate(HitHelper hit_helper)
        {
            if (hit_helper == null || hit_helper.bullet == null || hit_helper.emiter == null)
                return;
            if (hit_helper.attacker.iRealId != iLocalPlayerRefId)
                return;
            if (hit_helper.unit == null)
                return;
            if (!hits.ContainsKey(hit_helper.unit.iRealId))
            {
                hits.Add(hit_helper.unit.iRealId, new List<HitHelper>());
            }
            hits[hit_helper.unit.iRealId].Add(hit_helper);
            if (localPlayHitDelegate != null)
            {
                localPlayHitDelegate(1);
            }
        }

        /// <summary>
        /// Records the shifted unit's horizontal position as an ETell move under the local player's
        /// id; the unit is not checked against the local player.
        /// </summary>
        void ShiftEndDelegate(DomeUnitCore unit)
        {
			if(unit == null)
				return;
			if(unit.Transform == null)
				return;

            InputCache input = new InputCache();
            input.iRole = iLocalPlayerRefId;
            input.iCurrFrameNumber = this.iCurrSelfFrameNumber;
            input.startMovePos = new Vector3(unit.Transform.position.x,0,unit.Transform.position.z);
            input.iMoveType = EMoveType.ETell;
            localPlayerMove = input;
        }

        public void EventTriggerDelegate(EEventType type, object[] parms)
        {
            if (eventTrigger != null)
                eventTrigger(type, parms);
        }

        public void GuideTriggerDelegate(int type)
        {
            if (guideTrigger != null)
                guideTrigger(type);
        }

        /// <summary>
        /// Decides whether shift elements apply between a bullet's master and a unit. For another
        /// unit, the unit's broken-armor state decides when IsLocalFuben is set, when the bullet
        /// does not target enemies or when the unit is an elite monster; otherwise false. For the
        /// master itself the result is true for the local player, when IsLocalFuben is set or for
        /// an elite monster; otherwise false.
        /// </summary>
        public bool TrigerLocalShiftsElems(Bullet bullet, DomeUnitCore master, DomeUnitCore unit)
        {
            if (unit.iRealId != master.iRealId)
            {
                if (Instance.IsLocalFuben)
                {
                    return unit.CombatPart.IsBrokenArmor;
                }
                // && binds tighter than ||, so this reads: the bullet does not target enemies, or
                // the unit is an elite monster.
                if (bullet.target != BulletTarget.Enemy || unit.uType == EUnitType.EMonster && unit.iSmallType == (int)EMonsterType.EElite)
                {
                    return unit.CombatPart.IsBrokenArmor;
                }
            }
            else
            {
                if (master.iRealId == instance.LocalPlayerId)
                    return true;
                if (Instance.IsLocalFuben)
                {
                    return true;
                }
                if (unit.uType == EUnitType.EMonster && unit.iSmallType == (int)EMonsterType.EElite)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
