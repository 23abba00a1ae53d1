/*
 * Runs one unit's behaviour-tree AI. Init binds it to the unit, fetches the tree named by the
 * unit's AI script and derives alert and chase ranges. Start anchors the fight at the unit's
 * current position, fills the enemy (hatreds) and same-camp (friends) lists from the scene, and
 * creates two DisChecker objects whose enter and exit callbacks feed ModifyUnit. Each throttled
 * FixedUpdated asks the tree for a queue of nodes and runs them through BTInterface.CallFunction
 * in order. Movement commands share the is_move_end flag, which TravelMove clears and FinishMove
 * sets again.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ComponentEngine
{
  public sealed class AIComponent : DomeComponent, DomeInterface, DomeSceneUnitAddedEvent, DomeSceneUnitRemovedEvent, DomeSceneUnitDiedEvent, DomeSceneUnitReliveEvent, DomeSceneFixedUpdateEvent, DomeUnitAddedEvent, DomeUnitRemovedEvent, DomeUnitDiedEvent, DomeUnitReliveEvent
  {
    /// <summary>
    /// Sentinel put into curr_navigate_index once the last patrol point is reached; from then on
    /// Navigate returns false.
    /// </summary>
    private const int FINISH_NAVIGATE_FLAG = -100;
    /// <summary>
    /// Tree fetched by script name; while null, FixedUpdated does nothing.
    /// </summary>
    private BehaviorTree bt;
    /// <summary>
    /// Per node id, how many times a Decorate node has completed a full queue run; Counter reads it
    /// and CooldownNodeList increments it.
    /// </summary>
    private Dictionary<int, int> counterDict;
    /// <summary>
    /// Per node id, the Time.time at which a Cooldown node last completed a queue run; Cooldown
    /// compares it with node.cdTime and ResetCd clears it.
    /// </summary>
    private Dictionary<int, float> cdTimeDict;
    /// <summary>
    /// Realtime of the last tick that passed the throttle in FixedUpdated.
    /// </summary>
    private float fRunTime;
    /// <summary>
    /// Enemy entries, meaning units of another camp. friends holds units of the unit's own camp and
    /// is ranked with the same comparison.
    /// </summary>
    private List<Hatreder> hatreds;
    private List<Hatreder> friends;
    private DomeUnitCore currUnitCore;
    /// <summary>
    /// Unit chosen by SetTarget and read by most checks and moves; RemoveUnit clears it when that
    /// unit leaves.
    /// </summary>
    private DomeUnitCore currTargetUnit;
    private short bCamp;
    private float fAlertRange;
    /// <summary>
    /// The chase range is measured from enterBattlePos, while the alert range is measured from the
    /// unit's current position.
    /// </summary>
    private float fChaseRange;
    private DomeSceneCore scene;
    /// <summary>
    /// Decided once in Init from the scene type; BackToBorn reads it only for the local player's
    /// unit.
    /// </summary>
    private bool moveToMonsterBornPos;
    /// <summary>
    /// True when this AI drives the local player's own unit, which changes skill fallback, target
    /// sorting, BackToBorn and how TravelMove issues moves.
    /// </summary>
    private bool localPlayer;
    private DisChecker chaseChecker;
    private DisChecker alertChecker;
    private DomeUnitCore masterScript;
    /// <summary>
    /// Ranges of selectSkill, cached by SelectSkill and used by WithinAttackRadius and Pursue when
    /// no radius is given.
    /// </summary>
    private float fMaxSkillRange;
    private float fMinSkillRange;
    private SkillData selectSkill;
    private List<SkillData> skillDatas;
    private Vector3 enterBattlePos;
    private bool isCurrActionCanIntupt;
    private List<ConditionNode> currConditonList;
    private List<BTNode> currColdNode;
    /// <summary>
    /// Nodes produced by one tree run; new runs happen only after it drains, so a queued sequence
    /// finishes before the tree is evaluated again.
    /// </summary>
    private Queue<BTNode> nodesToDo;
    /// <summary>
    /// Remaining pause in seconds; -1 pauses indefinitely, because FixedUpdated only counts it down
    /// while it is not negative.
    /// </summary>
    private float AI_PAUSE;
    /// <summary>
    /// Kind of the last move started; FinishMove uses it to advance patrols or record BackToBorn
    /// arrivals.
    /// </summary>
    private AIMoveType move_type;
    private Vector3[] navigate_points;
    private int curr_navigate_index;
    private Vector3 curr_navigate_point;
    private Vector3 backToBornPos;
    private List<string> strFixedTarget = new List<string>();
    /// <summary>
    /// False while an AI-issued TravelAction is running; most move commands return true without
    /// issuing a new move until FinishMove sets it again.
    /// </summary>
    private bool is_move_end = true;
    /// <summary>
    /// Id of the event position BackToBorn last headed for; it stays -1 when no event lookup was
    /// made.
    /// </summary>
    private int event_id = -1;
    /// <summary>
    /// Event ids already reached; BackToBorn will not move toward these again.
    /// </summary>
    private List<int> hadArriveEventId = new List<int>();

    public AIComponent()
    {
    }

    /// <summary>
    /// FixedUpdated subtracts 0.1 per throttled tick, so the default 0.5 skips roughly five AI
    /// ticks.
    /// </summary>
    public void TriggerAiPause(float time = 0.5f)
    {
      this.AI_PAUSE = time;
    }

    /// <summary>
    /// Must run before Start and FixedUpdated, because it creates every collection they use. An
    /// alert_radius of -1 means "use the unit's own alert range". The chase range is raised to at
    /// least the alert range, so alert 8 with chase 5 gives chase 8, and anything detected can
    /// still be chased.
    /// </summary>
    public void Init(DomeUnitCore core, List<SkillData> skillData, float alert_radius = -1f)
    {
      this.hatreds = new List<Hatreder>();
      this.friends = new List<Hatreder>();
      this.strFixedTarget = new List<string>();
      this.nodesToDo = new Queue<BTNode>();
      this.currConditonList = new List<ConditionNode>();
      this.currColdNode = new List<BTNode>();
      this.skillDatas = skillData;
      this.currUnitCore = core;
      this.bt = DomeSceneCore.behaviorTreeManager.GetBT(this.currUnitCore.strAiScript);
      this.counterDict = new Dictionary<int, int>();
      this.cdTimeDict = new Dictionary<int, float>();
      this.scene = DomeSceneCore.Instance;
      this.localPlayer = this.currUnitCore.iRealId == this.scene.LocalPlayerId;
      this.moveToMonsterBornPos = (this.scene.eSceneType == ESceneType.ECheckpoint || this.scene.eSceneType == ESceneType.ETeamFuben || this.scene.eSceneType == ESceneType.ETrial || this.scene.eSceneType == ESceneType.EPrerogativeFuben || this.scene.eSceneType == ESceneType.EQiYuFuBen || this.scene.eSceneType == ESceneType.EDiChengFuBen || this.scene.eSceneType == ESceneType.EZuoQiFuBen);
      // Registers for the scene and unit events this class implements; Deactivated unregisters it.
      DomeComponentMeta.RegistryObject(this);
      this.bCamp = this.currUnitCore.bCamp;
      this.fChaseRange = this.currUnitCore.CombatPart.fChaseRange;
      this.fAlertRange = alert_radius;
      // Master unit by reference id; Follow and the master distance checks return early while it
      // is null.
      this.masterScript = DomeSceneCore.Instance.GetUnitByRefid(core.iMasterRefId);
      if (alert_radius == -1f)
      {
        this.fAlertRange = this.currUnitCore.CombatPart.fAlertRange;
      }
      if (this.fChaseRange < this.fAlertRange)
      {
        this.fChaseRange = this.fAlertRange;
      }
      this.navigate_points = core.patrols;
      this.curr_navigate_index = 0;
    }

    /// <summary>
    /// Called when a skill finishes. The head node is marked done only if the finished skill is the
    /// selected one and the head node's behaviorID is 52; CheckNodeQueue then dequeues it on the
    /// next tick. Cast keeps returning false, so the node waits for this call.
    /// </summary>
    public void FinisAttack(int skill_id)
    {
      if (this.selectSkill == null || this.selectSkill.iBaseSkillId != skill_id || this.nodesToDo.Count <= 0)
        return;
      BTNode node = this.nodesToDo.Peek();
      if (node.behaviorID == 52)
        node.isDone = true;
    }

    /// <summary>
    /// Drops the pending queue and its cooldown bookkeeping, so the next FixedUpdated runs the tree
    /// afresh.
    /// </summary>
    public void Reset()
    {
      this.nodesToDo.Clear();
      this.currConditonList.Clear();
      this.currColdNode.Clear();
    }

    /// <summary>
    /// Always re-enables movement commands. The patrol index and arrival ids move on only when
    /// to_end is true, so an interrupted move retries the same point.
    /// </summary>
    public void FinishMove(bool to_end)
    {
      this.is_move_end = true;
      if (!to_end)
        return;
      switch (this.move_type)
      {
        case AIMoveType.ENavigate:
          // With three patrol points, finishing point index 2 makes the index 3; that is past the
          // end, so the index becomes the sentinel and the escort-finished condition is checked
          // with the unit's base id.
          ++this.curr_navigate_index;
          if (this.curr_navigate_index < this.navigate_points.Length)
            break;
          this.curr_navigate_index = FINISH_NAVIGATE_FLAG;
          DomeSceneCore.Instance.CheckCondition(EConditionType.EFinishEscort, new double[1] { this.currUnitCore.iBaseId });
          break;
        case AIMoveType.EBackToBorn:
          ComponentDebuger.LogWarning.Invoke("arrive event_id " + this.event_id);
          // Marks this event position as reached so BackToBorn will not head for it again.
          this.hadArriveEventId.Add(this.event_id);
          break;
      }
    }

    public override void Deactivated()
    {
      base.Deactivated();
      if (this.chaseChecker != null)
        UnityEngine.Object.Destroy(this.chaseChecker.gameObject);
      if (this.alertChecker != null)
      {
        // The alert checker is a child of the unit's transform, so it is detached before it is
        // destroyed; the chase checker has no parent.
        this.alertChecker.transform.parent = null;
        UnityEngine.Object.Destroy(this.alertChecker.gameObject);
      }
      DomeComponentMeta.UnRegistryObject(this);
    }

    public void FixedUpdated(DomeSceneCore scene)
    {
      // The pause is counted down before the other checks, so it also runs out during the born
      // animation.
      if (this.AI_PAUSE >= 0f)
        this.AI_PAUSE -= 0.1f;
      if (this.Entity.Action.IsPlayBornAnimation)
        return;
      // Ticks are further limited to one per BehaviorTreeManager.LIMIT_TIME seconds of real time,
      // so the 0.1 pause decrement applies per call, not per AI tick.
      if (this.AI_PAUSE > 0f || this.AI_PAUSE == -1f || (this.bt == null || scene.GamePause || (double) Time.realtimeSinceStartup - (double) this.fRunTime <= (double) BehaviorTreeManager.LIMIT_TIME))
        return;
      this.fRunTime = Time.realtimeSinceStartup;
      // Run fills nodesToDo and currColdNode by reference; it is skipped while earlier nodes are
      // still pending.
      if (this.nodesToDo.Count <= 0)
        this.bt.Run(this, ref this.nodesToDo, ref this.currColdNode);
      this.CheckNodeQueue();
    }

    /// <summary>
    /// Finishes head nodes in order until one is not finished yet; that node stays at the head and
    /// is called again next tick. A node is finished when FinisAttack marked it done or its call
    /// returned true. Its flags are reset on removal because node objects may be queued again by
    /// later runs.
    /// </summary>
    private void CheckNodeQueue()
    {
      if (this.nodesToDo.Count <= 0)
        return;
      for (BTNode btNode = this.nodesToDo.Peek(); btNode != null; btNode = this.nodesToDo.Peek())
      {
        if (btNode.isDone || BTInterface.CallFunction(this, btNode))
        {
          btNode.isDone = false;
          btNode.isStart = false;
          this.nodesToDo.Dequeue();
          if (this.nodesToDo.Count > 0)
          {
            btNode = this.nodesToDo.Peek();
          }
          else
          {
            // Cooldowns and counters are applied only once the whole queue has drained, not as
            // each node finishes.
            this.CooldownNodeList();
            this.currConditonList.Clear();
            this.currColdNode.Clear();
            break;
          }
        }
        else
          break;
      }
    }

    /// <summary>
    /// Switching trees discards anything queued from the old tree, so the next tick evaluates the
    /// new one.
    /// </summary>
    public void ChangeAiControl(string ai)
    {
      this.bt = DomeSceneCore.behaviorTreeManager.GetBT(ai);
      this.currConditonList.Clear();
      this.currColdNode.Clear();
      this.nodesToDo.Clear();
    }

    /// <summary>
    /// Call after Init. enterBattlePos becomes the anchor for chase range, Wander's default centre,
    /// BackToBorn's default goal and the chase checker's position. A null or empty target list
    /// means any enemy may be hated; otherwise only units with those names.
    /// </summary>
    public void Start(List<string> target = null)
    {
      this.enterBattlePos = this.currUnitCore.Position.CurrPosition;
      this.strFixedTarget.Clear();
      this.friends.Clear();
      this.hatreds.Clear();
      if (target != null)
      {
        foreach (string current in target)
        {
          this.strFixedTarget.Add(current);
        }
      }

      // Seeds both lists from units already in the scene, through the overload that requires alert
      // and chase range.
      Dictionary<int, DomeComponentManager>.ValueCollection allUnits = this.scene.GetAllUnits();
      foreach (DomeComponentManager unitManager in allUnits)
      {
        if (unitManager != this.currUnitCore && unitManager is DomeUnitCore)
        {
          this.UnitAdded((DomeUnitCore)unitManager, DomeSceneCore.Instance);
        }
      }
      // The alert checker is parented at the unit's origin, so it follows the unit and reports
      // units entering fAlertRange.
      GameObject alertObject = new GameObject();
      alertObject.name = "AlertChecker";
      alertObject.transform.parent = this.currUnitCore.Transform;
      alertObject.transform.localPosition = Vector3.zero;
      this.alertChecker = alertObject.AddComponent<DisChecker>();
      this.alertChecker.Init(ECheckerModel.EEnter, this.fAlertRange, new Vector3(0f, this.currUnitCore.Controller.height, 0f), new DomeChangeEvent(this.ModifyUnit), -1);
      // The chase checker is left unparented at enterBattlePos, so it stays put and reports units
      // leaving fChaseRange. Both checkers report to ModifyUnit, offset upward by the controller
      // height.
      GameObject chaseObject = new GameObject();
      chaseObject.name = string.Format("{0}_ChaseChecker", this.currUnitCore.strName);
      chaseObject.transform.position = this.enterBattlePos;
      this.chaseChecker = chaseObject.AddComponent<DisChecker>();
      this.chaseChecker.Init(ECheckerModel.EExit, this.fChaseRange, new Vector3(0f, this.currUnitCore.Controller.height, 0f), new DomeChangeEvent(this.ModifyUnit), -1);
    }

    /// <summary>
    /// Adds hatred to an existing enemy entry regardless of range. A new entry is created only if
    /// the unit passes the fixed-target name filter and lies within chase range. Negative amounts,
    /// null units and same-camp units are ignored.
    /// </summary>
    public void ModifyHatred(DomeUnitCore unit, int hatre)
    {
      if (unit != null && hatre >= 0 && (int)unit.bCamp != (int)this.currUnitCore.bCamp)
      {
        bool found = false;
        foreach (Hatreder current in this.hatreds)
        {
          if (current.castUnit == unit)
          {
            current.iHaterd += hatre;
            found = true;
            break;
          }
        }

        if (!found)
        {
          if (this.strFixedTarget.Count <= 0 || this.strFixedTarget.Contains(unit.strName))
          {
            if (this.IsInChaseRange(unit))
            {
              this.hatreds.Add(new Hatreder(unit, hatre));
            }
          }
        }
      }
    }

    /// <summary>
    /// Type 1 zeroes every enemy's hatred; any other type zeroes only the current target's hatred.
    /// Entries stay in the list either way, and the method always returns true.
    /// </summary>
    public bool ClearHarted(byte type = 0)
    {
      if ((int)type == 1)
      {
        foreach (Hatreder current in this.hatreds)
        {
          current.iHaterd = 0;
        }
      }
      else if (this.currTargetUnit != null)
      {
        foreach (Hatreder hatreder in this.hatreds)
        {
          if (hatreder.castUnit == this.currTargetUnit)
          {
            hatreder.iHaterd = 0;
            break;
          }
        }
      }
      return true;
    }

    /// <summary>
    /// Ranks higher hatred first and breaks ties by squared distance to this unit. For two entries
    /// with hatred 10 at distances 3 and 5, the nearer one sorts first. A tie where either unit
    /// lacks a position compares as equal.
    /// </summary>
    private int HatrederSort(Hatreder curr, Hatreder target)
    {
      if (curr.iHaterd == target.iHaterd && curr.castUnit != null && curr.castUnit.Position != null && target.castUnit != null && target.castUnit.Position != null)
      {
        Vector3 currOffset = curr.castUnit.Position.CurrPosition - this.currUnitCore.Position.CurrPosition;
        Vector3 targetOffset = target.castUnit.Position.CurrPosition - this.currUnitCore.Position.CurrPosition;
        return currOffset.sqrMagnitude.CompareTo(targetOffset.sqrMagnitude);
      }
      return target.iHaterd.CompareTo(curr.iHaterd);
    }

    /// <summary>
    /// Camp 1 picks from enemies, 2 from friends and 3 picks the unit itself. It returns true only
    /// when a living target with a position was found. A dead unit may remain in currTargetUnit
    /// even when this returns false.
    /// </summary>
    public bool SetTarget(byte camp = 1, short utype = 0, short stype = -1)
    {
      this.currTargetUnit = null;
      switch (camp)
      {
        case 1:
          if (this.currUnitCore.iRealId == DomeSceneCore.Instance.LocalPlayerId)
          {
            // The local player's own unit uses Hatreder's default comparison instead of
            // HatrederSort.
            this.hatreds.Sort();
          }
          else
          {
            this.hatreds.Sort(new Comparison<Hatreder>(this.HatrederSort));
          }
          if (utype == 0)
          {
            if (this.hatreds.Count > 0)
            {
              this.currTargetUnit = this.hatreds[0].castUnit;
            }
          }
          else
          {
            if (stype == -1)
            {
              for (int i = 0; i < this.hatreds.Count; i++)
              {
                if ((int)(short)this.hatreds[i].castUnit.uType == (int)utype)
                {
                  this.currTargetUnit = this.hatreds[i].castUnit;
                  break;
                }
              }
            }
            else
            {
              // Prefers the first entry matching both uType and iSmallType. If none does, it takes
              // the first entry matching uType alone, so with [type 2 small 1, type 2 small 4] and
              // stype 4 the second entry wins.
              int firstTypeIndex = -1;
              bool found = false;
              for (int j = 0; j < this.hatreds.Count; j++)
              {
                if ((int)(short)this.hatreds[j].castUnit.uType == (int)utype)
                {
                  if ((int)(short)this.hatreds[j].castUnit.iSmallType == (int)stype)
                  {
                    this.currTargetUnit = this.hatreds[j].castUnit;
                    found = true;
                    break;
                  }
                  if (firstTypeIndex == -1)
                  {
                    firstTypeIndex = j;
                  }
                }
              }
              if (!found && firstTypeIndex != -1)
              {
                this.currTargetUnit = this.hatreds[firstTypeIndex].castUnit;
              }
            }
          }
          break;
        case 2:
          if (this.currUnitCore.iRealId == DomeSceneCore.Instance.LocalPlayerId)
          {
            this.friends.Sort();
          }
          else
          {
            this.friends.Sort(new Comparison<Hatreder>(this.HatrederSort));
          }
          if (utype == 0)
          {
            if (this.friends.Count > 0)
            {
              this.currTargetUnit = this.friends[0].castUnit;
            }
          }
          else
          {
            // For friends a non-zero utype filters on iSmallType only. The fallback index is set
            // on the first entry that does not match, so with no match the top-ranked friend is
            // chosen.
            int firstFriendIndex = -1;
            bool friendFound = false;
            for (int k = 0; k < this.friends.Count; k++)
            {
              if ((int)(short)this.friends[k].castUnit.iSmallType == (int)stype)
              {
                this.currTargetUnit = this.friends[k].castUnit;
                friendFound = true;
                break;
              }
              if (firstFriendIndex == -1)
              {
                firstFriendIndex = k;
              }
            }
            if (!friendFound && firstFriendIndex != -1)
            {
              this.currTargetUnit = this.friends[firstFriendIndex].castUnit;
            }
          }
          break;
        case 3:
          this.currTargetUnit = this.currUnitCore;
          break;
      }
      return this.currTargetUnit != null && this.currTargetUnit.Position != null && !this.currTargetUnit.IsDead;
    }

    /// <summary>
    /// Compares squared distances, so this means more than 5 units from where Start was called.
    /// </summary>
    public bool FarFormBorn()
    {
      return Vector3.SqrMagnitude(this.currUnitCore.Position.CurrPosition - this.enterBattlePos) > 25f;
    }

    /// <summary>
    /// Both bounds are inclusive ratios of maximum HP; with max 1000, 0.2 to 0.5 accepts 200 to 500
    /// HP.
    /// </summary>
    public bool CheckSelfHp(double min_ratio, double max_ratio)
    {
      int currHp = this.currUnitCore.CombatPart.iCurrHp;
      int maxHp = this.currUnitCore.CombatPart.iMaxHp;
      if (currHp <= maxHp * max_ratio)
        return currHp >= maxHp * min_ratio;
      return false;
    }

    public bool CheckTargetHp(double min_ratio, double max_ratio)
    {
      if (this.currTargetUnit == null)
        return false;
      int currHp = this.currTargetUnit.CombatPart.iCurrHp;
      int maxHp = this.currTargetUnit.CombatPart.iMaxHp;
      if (currHp <= maxHp * max_ratio)
        return currHp >= maxHp * min_ratio;
      return false;
    }

    public bool CheckSelfEnergy(double min_ratio, double max_ratio)
    {
      int currEnergy = this.currUnitCore.CombatPart.iCurrEnergy;
      int maxEnergy = this.currUnitCore.CombatPart.iMaxEnergy;
      if (currEnergy <= maxEnergy * max_ratio)
        return currEnergy >= maxEnergy * min_ratio;
      return false;
    }

    public bool CheckTargetEnergy(double min_ratio, double max_ratio)
    {
      if (this.currTargetUnit == null)
        return false;
      int currEnergy = this.currTargetUnit.CombatPart.iCurrEnergy;
      int maxEnergy = this.currTargetUnit.CombatPart.iMaxEnergy;
      if (currEnergy <= maxEnergy * max_ratio)
        return currEnergy >= maxEnergy * min_ratio;
      return false;
    }

    /// <summary>
    /// Unlike the HP and energy checks, min and max are absolute armor values, not ratios.
    /// </summary>
    public bool CheckTargetArmor(double min, double max)
    {
      if (this.currTargetUnit == null)
        return false;
      if (this.currTargetUnit.CombatPart.iCurrArmor >= min)
        return this.currTargetUnit.CombatPart.iCurrArmor <= max;
      return false;
    }

    /// <summary>
    /// Inclusive ring test on horizontal distance only; height differences are dropped.
    /// </summary>
    public bool CheckDistance(double min_dist, double max_dist)
    {
      if (this.currTargetUnit == null)
        return false;
      Vector3 offset = this.currUnitCore.Position.CurrPosition - this.currTargetUnit.Position.CurrPosition;
      offset.y = 0.0f;
      if (offset.sqrMagnitude >= min_dist * min_dist && offset.sqrMagnitude <= max_dist * max_dist)
        return true;
      return false;
    }

    public bool CheckMasterDistance(double min_dist, double max_dist)
    {
      if (this.masterScript == null)
        return false;
      Vector3 offset = this.currUnitCore.Position.CurrPosition - this.masterScript.Position.CurrPosition;
      offset.y = 0.0f;
      if (offset.sqrMagnitude >= min_dist * min_dist && offset.sqrMagnitude <= max_dist * max_dist)
        return true;
      return false;
    }

    public bool CheckMasterAndTargetDistance(double min_dist, double max_dist)
    {
      if (this.masterScript == null || this.currTargetUnit == null)
        return false;
      Vector3 offset = this.currTargetUnit.Position.CurrPosition - this.masterScript.Position.CurrPosition;
      offset.y = 0.0f;
      if (offset.sqrMagnitude >= min_dist * min_dist && offset.sqrMagnitude <= max_dist * max_dist)
        return true;
      return false;
    }

    /// <summary>
    /// Exact match on the target's profession; with the default -1 it only matches a profession of
    /// -1.
    /// </summary>
    public bool CheckTargetPlayerClass(int pro = -1)
    {
      if (this.currTargetUnit == null)
        return false;
      if (this.currTargetUnit.bProfession == pro)
        return true;
      return false;
    }

    public bool CheckTargetMonsterType(int small_type = -1)
    {
      if (this.currTargetUnit == null)
        return false;
      if (this.currTargetUnit.iSmallType == small_type)
        return true;
      return false;
    }

    /// <summary>
    /// True when the unit's affair state for the given buff id is anything but zero.
    /// </summary>
    public bool CheckStatus(int buff = -1)
    {
      if (this.currUnitCore.GetAffairState(buff) != 0)
        return true;
      return false;
    }

    /// <summary>
    /// Counts units within radius horizontally that are in another camp and not in the same team; a
    /// team id of 0 or less counts as no team. A utype of 0 accepts any unit type, and a count of 0
    /// always returns true.
    /// </summary>
    public bool CheckEnemyNear(float radius, int count, short utype = 0)
    {
      int enemyCount = 0;
      Dictionary<int, DomeComponentManager>.ValueCollection allUnits = this.scene.GetAllUnits();
      Vector3 offset = new Vector3();
      if (utype == 0)
      {
        foreach (DomeComponentManager current in allUnits)
        {
          if (current != null && current.Position != null && (current != this.currUnitCore && current is DomeUnitCore))
          {
            offset = current.Position.CurrPosition - this.currUnitCore.Position.CurrPosition;
            offset.y = 0.0f;
            if ((double) offset.sqrMagnitude <= (double) radius * (double) radius && (this.currUnitCore.iTeamId <= 0L || this.currUnitCore.iTeamId != ((DomeUnitCore) current).iTeamId) && ((DomeUnitCore) current).bCamp != this.bCamp)
              ++enemyCount;
          }
        }
      }
      else
      {
        foreach (DomeComponentManager current in allUnits)
        {
          if (current != null && current.Position != null && (current != this.currUnitCore && current is DomeUnitCore && (int) current.uType == (int) utype))
          {
            offset = current.Position.CurrPosition - this.currUnitCore.Position.CurrPosition;
            offset.y = 0.0f;
            if ((double) offset.sqrMagnitude <= (double) radius * (double) radius && (this.currUnitCore.iTeamId <= 0L || this.currUnitCore.iTeamId != ((DomeUnitCore) current).iTeamId) && ((DomeUnitCore) current).bCamp != this.bCamp)
              ++enemyCount;
          }
        }
      }
      if (enemyCount >= count)
        return true;
      return false;
    }

    /// <summary>
    /// Inclusive, and unlike most checks here it includes height in the distance.
    /// </summary>
    private bool InRange(Vector3 start, Vector3 target, float radius)
    {
      Vector3 offset = start - target;
      if ((double) offset.sqrMagnitude <= (double) radius * (double) radius)
        return true;
      return false;
    }

    /// <summary>
    /// A radius of 0 or less means "use the selected skill": its max range plus own scale must
    /// reach the target, and when the skill has a min range the target must also be outside that
    /// min range, which is not scaled. With max 3, scale 0.5 and min 1, targets between 1 and 3.5
    /// units away qualify.
    /// </summary>
    public bool WithinAttackRadius(float radius = -1f)
    {
      if (this.currTargetUnit == null)
        return false;
      bool checkMinRange = false;
      if (radius <= 0f)
      {
        radius = this.fMaxSkillRange;
        if (this.fMinSkillRange > 0f)
          checkMinRange = true;
      }
      float range = radius + this.currUnitCore.RealScale;
      // A range that is still 0 or less counts as always in reach.
      if (range <= 0f)
        return true;
      if (this.InRange(this.currUnitCore.Position.CurrPosition, this.currTargetUnit.Position.CurrPosition, range))
      {
        if (checkMinRange)
        {
          if (this.fMinSkillRange <= 0f)
            return true;
          if (this.InRange(this.currUnitCore.Position.CurrPosition, this.currTargetUnit.Position.CurrPosition, this.fMinSkillRange))
            return false;
        }
        return true;
      }
      return false;
    }

    /// <summary>
    /// Writes the truncated product, so a ratio of 0.1 with 1234 max HP sets 123 HP.
    /// </summary>
    public bool SetHp(float ratio = 0.1f)
    {
      this.currUnitCore.CombatPart.SetAttribute(EnumAttrType.iCurrHp, (int) ((double) this.currUnitCore.CombatPart.iMaxHp * (double) ratio));
      return true;
    }

    /// <summary>
    /// Returns true without a new move while a move is in flight, and false after the last patrol
    /// point or when there are no points. Otherwise it heads to the current point; FinishMove
    /// advances the index.
    /// </summary>
    public bool Navigate(float speed = -1f, float scale = 1f, int action_flag = 1)
    {
      if (this.curr_navigate_index == FINISH_NAVIGATE_FLAG)
        return false;
      if (!this.is_move_end)
        return true;
      if (this.navigate_points == null || this.navigate_points.Length < 1 || this.curr_navigate_index >= this.navigate_points.Length)
        return false;
      Vector3 goal = this.navigate_points[this.curr_navigate_index];
      this.move_type = AIMoveType.ENavigate;
      return this.TravelMove(goal, speed, scale, (byte) action_flag);
    }

    /// <summary>
    /// Returns true once the target is within reach (radius, at least own scale, plus the target's
    /// scale) and, when the skill has a min range, outside it. Otherwise it moves to a spot around
    /// the target; unlike the other moves, it does not wait for is_move_end.
    /// </summary>
    public bool Pursue(double radius = -1.0, float speed = -1f, float scale = 1f, int action_flag = 1)
    {
      if (this.currTargetUnit == null)
        return true;
      bool checkMinRange = false;
      if (radius == -1.0)
      {
        radius = this.fMaxSkillRange;
        if (this.fMinSkillRange > 0f)
          checkMinRange = true;
      }
      if (this.currTargetUnit.Position == null)
        return true;
      if (radius <= this.currUnitCore.RealScale)
        radius = this.currUnitCore.RealScale;
      double reachRadius = radius + this.currTargetUnit.RealScale;
      if (this.InRange(this.currUnitCore.Position.CurrPosition, this.currTargetUnit.Position.CurrPosition, (float) reachRadius))
      {
        if (!checkMinRange)
          return true;
        if (this.fMinSkillRange <= 0f || !this.InRange(this.currUnitCore.Position.CurrPosition, this.currTargetUnit.Position.CurrPosition, this.fMinSkillRange))
          return true;
      }
      // Without a min range the approach distance is reach minus the smaller of 20% and 1, so
      // reach 4 aims at 3.2 and reach 10 aims at 9. With a min range it aims just outside that
      // range plus the target's scale.
      Vector3 goal = this.currTargetUnit.AroundPos.GetPos(this.currUnitCore, checkMinRange ? this.fMinSkillRange + this.currTargetUnit.RealScale : (float) (reachRadius - Mathf.Min((float) reachRadius * 0.2f, 1f)));
      this.move_type = AIMoveType.EPurse;
      return this.TravelMove(goal, speed, scale, (byte) action_flag);
    }

    /// <summary>
    /// With radius 5 and own scale 1, a unit 10 away moves to the point 6 units from the master on
    /// the line toward itself. Inside 6 it returns true and stays put.
    /// </summary>
    public bool Follow(byte type, double radius = 5.0, float speed = -1f, float scale = 1f, int action_flag = 1)
    {
      if (!this.is_move_end)
        return true;
      if (this.masterScript == null)
        return true;
      if (this.masterScript.Position == null)
        return true;
      radius += this.currUnitCore.RealScale;
      Vector3 offset = this.currUnitCore.Position.CurrPosition - this.masterScript.Position.CurrPosition;
      if (offset.sqrMagnitude < radius * radius)
        return true;
      Vector3 goal = this.masterScript.Position.CurrPosition + offset.normalized * (float) radius;
      this.move_type = AIMoveType.EFollow;
      return this.TravelMove(goal, speed, scale, (byte) action_flag);
    }

    /// <summary>
    /// Does nothing and always returns true.
    /// </summary>
    public bool FollowOrder(double radius = 10.0)
    {
      return true;
    }

    /// <summary>
    /// The centre is enterBattlePos, or the target's position for type 0 when a target is set. The
    /// goal is a random heading at a random distance up to radius, pulled back by CheckPos if an
    /// obstacle is in the way.
    /// </summary>
    public bool Wander(int type = 0, double radius = 10.0, int time = 5, float speed = -1f, float scale = 1f, int action_flag = 1)
    {
      if (!this.is_move_end)
        return true;
      Vector3 center = this.enterBattlePos;
      if (type == 0 && (bool) this.currTargetUnit)
        center = this.currTargetUnit.Position.CurrPosition;
      Vector3 end = center + Quaternion.Euler(0.0f, UnityEngine.Random.value * 360f, 0.0f) * Vector3.forward * (UnityEngine.Random.value * (float) radius);
      this.move_type = AIMoveType.EWender;
      Vector3 pos = this.CheckPos(center, end, this.currUnitCore.RealScale);
      return this.TravelMove(pos, speed, scale, (byte) action_flag);
    }

    /// <summary>
    /// Null or empty text shows nothing, and the method still returns true.
    /// </summary>
    public bool Chat(string chat, float keep_time = 3f)
    {
      if (chat != null && chat != string.Empty)
        this.currUnitCore.Draw.UpdateMonsterChat(chat, keep_time);
      return true;
    }

    /// <summary>
    /// Runs only while the target is closer than radius. The goal lies on the line from the target
    /// through this unit, at radius plus the smaller of 10% and 1, so radius 8 aims at 8.8 and
    /// radius 20 aims at 21.
    /// </summary>
    public bool Flee(float radius = -1f, float speed = -1f, float scale = 1f, int action_flag = 1)
    {
      if (!this.is_move_end)
        return true;
      if (this.currTargetUnit == null)
        return true;
      if (this.currTargetUnit.Position == null)
        return true;
      Vector3 offset = this.currUnitCore.Position.CurrPosition - this.currTargetUnit.Position.CurrPosition;
      if ((double) offset.sqrMagnitude >= (double) radius * (double) radius)
        return true;
      Vector3 end = this.currTargetUnit.Position.CurrPosition + offset.normalized * (radius + Mathf.Min(0.1f * radius, 1f));
      this.move_type = AIMoveType.EFlee;
      Vector3 pos = this.CheckPos(this.currTargetUnit.Position.CurrPosition, end, this.currUnitCore.RealScale);
      return this.TravelMove(pos, speed, scale, (byte) action_flag);
    }

    /// <summary>
    /// Looks up the skill by base id first, then treats the value as a 1-based list position, so 2
    /// selects skillDatas[1]. For the local player's unit, a skill that lacks energy or is still
    /// cooling falls back to the first skill. With an empty list nothing changes.
    /// </summary>
    public bool SelectSkill(int skill)
    {
      if (this.skillDatas.Count > 0)
      {
        this.selectSkill = null;
        foreach (SkillData current in this.skillDatas)
        {
          if (current.iBaseSkillId == skill)
          {
            this.selectSkill = current;
            break;
          }
        }
        if (this.selectSkill == null && skill <= this.skillDatas.Count)
          this.selectSkill = this.skillDatas[skill - 1];
        if (this.selectSkill != null)
        {
          if (this.localPlayer && (this.currUnitCore.CombatPart.iCurrEnergy < this.selectSkill.iCostEnergy || (double) Time.time - (double) this.selectSkill.lastColdTime < (double) this.selectSkill.fCurrColdTime))
            this.selectSkill = this.skillDatas[0];
        }
        else
          this.selectSkill = this.skillDatas[0];
        // These ranges drive the default radius of WithinAttackRadius and Pursue.
        this.fMaxSkillRange = this.selectSkill.fMaxAttackRange;
        this.fMinSkillRange = this.selectSkill.fMinAttackRange;
      }
      return true;
    }

    /// <summary>
    /// Builds an attack sync for the current frame with the selected skill, aimed at the target's
    /// position when a target is set. On success it bumps AttackNumber and marks the node started.
    /// It returns false in every case, so the node stays at the head until FinisAttack marks it
    /// done.
    /// </summary>
    public bool Cast(ref BTNode node)
    {
      if (this.selectSkill == null)
        return true;
      FrameAttackSync frameAttackSync = new FrameAttackSync(this.currUnitCore.iRealId, (uint) DomeSceneCore.Instance.iCurrSelfFrameNumber);
      frameAttackSync.iSkillId = this.selectSkill.iBaseSkillId;
      frameAttackSync.iSkillType = (byte) this.selectSkill.skillType;
      frameAttackSync.iAttackNumber = this.currUnitCore.AttackNumber;
      frameAttackSync.iActionBaseId = -1;
      frameAttackSync.hadTargetPos = true;
      if (this.currTargetUnit != null)
        frameAttackSync.goalPos = this.currTargetUnit.Position.CurrPosition;
      if (this.currUnitCore.DoAction(frameAttackSync, DomeSceneCore.Instance))
      {
        ++this.currUnitCore.AttackNumber;
        node.isStart = true;
      }
      else
        node.isStart = false;
      return false;
    }

    public bool Forhelp(int number = 10)
    {
      return true;
    }

    public bool ForProtest(int count = 1, float speed = -1f, float scale = 1f, int action_flag = 1)
    {
      return true;
    }

    /// <summary>
    /// Raises the scene's monster-birth event with the summon id and flag; it always returns true.
    /// </summary>
    public bool Summon(int summonId, int flag = 0)
    {
      DomeSceneCore.Instance.EventTriggerDelegate(EEventType.EBornMonster, new object[2]
      {
        summonId,
        flag
      });
      return true;
    }

    public bool DeadSummon(float ratio, int summonId)
    {
      return true;
    }

    /// <summary>
    /// Like Flee, but the radius includes own scale and the obstacle check starts from this unit's
    /// position rather than the target's.
    /// </summary>
    public bool Dodge(float radius, float speed = -1f, float scale = 1f, int action_flag = 1)
    {
      if (!this.is_move_end)
        return true;
      if (this.currTargetUnit == null)
        return true;
      if (this.currTargetUnit.Position == null)
        return true;
      radius += this.currUnitCore.RealScale;
      Vector3 offset = this.currUnitCore.Position.CurrPosition - this.currTargetUnit.Position.CurrPosition;
      if ((double) offset.sqrMagnitude >= (double) radius * (double) radius)
        return true;
      Vector3 candidatePos = this.currTargetUnit.Position.CurrPosition + offset.normalized * (radius + Mathf.Min(0.1f * radius, 1f));
      Vector3 pos = this.CheckPos(this.currUnitCore.Position.CurrPosition, candidatePos, this.currUnitCore.RealScale);
      this.move_type = AIMoveType.EDodge;
      return this.TravelMove(pos, speed, scale, (byte) action_flag);
    }

    /// <summary>
    /// Issues a death sync with big type 5 for this unit on the current frame, and returns true
    /// whatever DoAction reports.
    /// </summary>
    public bool Dispper(int dtype = 0, int award = 0)
    {
      FrameDeathSync frameDeathSync = new FrameDeathSync(this.currUnitCore.iRealId, (uint) DomeSceneCore.Instance.iCurrSelfFrameNumber);
      frameDeathSync.iBigType = 5;
      this.currUnitCore.DoAction(frameDeathSync, DomeSceneCore.Instance);
      return true;
    }

    /// <summary>
    /// By default heads for enterBattlePos. For the local player's unit in the listed instance
    /// types, it heads for the nearest event position the scene reports instead, returning true if
    /// there is none. Reached ids are skipped, and being within about 0.32 units horizontally
    /// counts as arrival.
    /// </summary>
    public bool BackToBorn()
    {
      if (!this.is_move_end)
        return true;
      Vector3 currPosition = this.currUnitCore.Position.CurrPosition;
      this.backToBornPos = this.enterBattlePos;
      if (this.localPlayer && this.moveToMonsterBornPos && !this.scene.GetNearestEventPos(currPosition, ref this.backToBornPos, ref this.event_id))
        return true;
      // event_id stays -1 when no event lookup ran, so after one such arrival is recorded, later
      // calls return true at once.
      if (this.hadArriveEventId.Contains(this.event_id))
      {
        ComponentDebuger.LogWarning.Invoke("hadArriveEventId : " + this.event_id);
        return true;
      }
      Vector3 offset = this.backToBornPos - currPosition;
      offset.y = 0.0f;
      if (offset.sqrMagnitude < 0.1f)
      {
        this.hadArriveEventId.Add(this.event_id);
        ComponentDebuger.LogWarning.Invoke("ArriveEventId : " + this.event_id);
        return true;
      }
      this.move_type = AIMoveType.EBackToBorn;
      // Speed 0 makes TravelMove fall back to the unit's own move speed.
      return this.TravelMove(this.backToBornPos, 0.0f, 1f, (byte)ACTION_FLAG.BASIC);
    }

    public bool ResetCd()
    {
      this.cdTimeDict.Clear();
      return true;
    }

    /// <summary>
    /// Applies the bookkeeping of a drained queue. A Decorate node's counter starts at 1 and then
    /// increments; a Cooldown node is stamped with the current Time.time.
    /// </summary>
    private void CooldownNodeList()
    {
      if (this.currColdNode.Count <= 0)
        return;
      foreach (BTNode current in this.currColdNode)
      {
        switch (current.type)
        {
          case EBehaviorNodeType.Decorate:
            if (this.counterDict.ContainsKey(current.id))
            {
              ++this.counterDict[current.id];
              break;
            }
            else
            {
              this.counterDict.Add(current.id, 1);
              break;
            }
          case EBehaviorNodeType.Cooldown:
            if (this.cdTimeDict.ContainsKey(current.id))
            {
              this.cdTimeDict[current.id] = Time.time;
              break;
            }
            else
            {
              this.cdTimeDict.Add(current.id, Time.time);
              break;
            }
        }
      }
      this.currColdNode.Clear();
    }

    /// <summary>
    /// False while fewer than node.cdTime seconds have passed since the last stamp; with cdTime 5
    /// stamped at 10, it is false until 15. A node never stamped is ready.
    /// </summary>
    public bool Cooldown(BTNode node)
    {
      if (node == null)
        return false;
      if (this.cdTimeDict.ContainsKey(node.id) && (double) Time.time - (double) this.cdTimeDict[node.id] < (double) node.cdTime)
        return false;
      return true;
    }

    /// <summary>
    /// True until the node has completed time runs; with time 3 it passes at counts 0, 1 and 2 and
    /// fails at 3.
    /// </summary>
    public bool Counter(int nodeId, int time)
    {
      if (this.counterDict.ContainsKey(nodeId) && this.counterDict[nodeId] >= time)
        return false;
      return true;
    }

    /// <summary>
    /// Attaches a standby action starting at the current frame and reports whether the unit
    /// accepted it.
    /// </summary>
    public bool CombatStandBy(float time = 0.0f)
    {
      CombatStandbyAction combatStandbyAction = new CombatStandbyAction();
      combatStandbyAction.iBeginFrameno = (uint) DomeSceneCore.Instance.iCurrSelfFrameNumber;
      combatStandbyAction.Init(1);
      return this.currUnitCore.AttachAction(combatStandbyAction, combatStandbyAction.iBeginFrameno, combatStandbyAction.iExpectedFrameno);
    }

    public bool TrueNode()
    {
      return true;
    }

    /// <summary>
    /// For the local player's unit outside a local instance, the move is sent as waypoint input,
    /// and is_move_end is left unchanged. Otherwise a TravelAction is attached, and is_move_end is
    /// cleared only if the attach succeeds. It returns false in every case.
    /// </summary>
    private bool TravelMove(Vector3 goal, float speed, float scale, byte action_flag)
    {
      if (this.localPlayer && !DomeSceneCore.Instance.IsLocalFuben)
      {
        DomeSceneCore.Instance.ReceiveMoveInput(this.currUnitCore.Position.CurrPosition, goal, EMoveType.EWaypoint, true);
        return false;
      }
      TravelAction travelAction = new TravelAction(this.currUnitCore);
      travelAction.iBeginFrameno = (uint) DomeSceneCore.Instance.iCurrSelfFrameNumber;
      travelAction.fSpeed = speed;
      travelAction.fAnimationSpeed = scale;
      travelAction.actionFlag = action_flag;
      travelAction.isAiControl = true;
      // Speed 0 or less uses the unit's move speed scaled by 0.001, so 5000 becomes 5.
      if (travelAction.fSpeed <= 0f)
        travelAction.fSpeed = this.Entity.CombatPart.fMoveSpeed * 0.001f;
      travelAction.goalPos = goal;
      travelAction.CheckTravelTime();
      if (this.currUnitCore.AttachAction(travelAction, travelAction.iBeginFrameno, travelAction.iExpectedFrameno))
        this.is_move_end = false;
      return false;
    }

    public void UnitDied(DomeUnitCore unit, DomeSceneCore scene)
    {
      if (unit == null)
        return;
      this.RemoveUnit(unit);
    }

    /// <summary>
    /// Callback for both checkers. Entering only needs chase range, since the alert checker already
    /// applies the alert radius. Leaving removes the unit from both lists.
    /// </summary>
    public void ModifyUnit(bool enter, DomeUnitCore unit, int event_id)
    {
      if (unit == null || unit.Position == null)
        return;
      if (enter)
      {
        if (!this.IsInChaseRange(unit))
          return;
        this.UnitAdded(unit);
      }
      else
        this.UnitRemoved(unit, DomeSceneCore.Instance);
    }

    public void UnitRemoved(DomeUnitCore unit, DomeSceneCore scene)
    {
      if (unit == null)
        return;
      this.RemoveUnit(unit);
    }

    /// <summary>
    /// Removes the first matching entry from each list; each loop breaks straight after Remove,
    /// because the list cannot be modified while it is being enumerated. The current target is
    /// dropped if it is this unit.
    /// </summary>
    private void RemoveUnit(DomeUnitCore unit)
    {
      foreach (Hatreder hatreder in this.hatreds)
      {
        if (hatreder.castUnit == unit)
        {
          this.hatreds.Remove(hatreder);
          break;
        }
      }
      foreach (Hatreder friend in this.friends)
      {
        if (friend.castUnit == unit)
        {
          this.friends.Remove(friend);
          break;
        }
      }
      if (!(unit == this.currTargetUnit))
        return;
      this.currTargetUnit = null;
    }

    /// <summary>
    /// Units must be inside both the alert range around this unit and the chase range around
    /// enterBattlePos.
    /// </summary>
    public void UnitAdded(DomeUnitCore unit, DomeSceneCore scene)
    {
      if (!this.IsInAlertRange(unit))
        return;
      if (!this.IsInChaseRange(unit))
        return;
      this.UnitAdded(unit);
    }

    private bool IsInAlertRange(DomeUnitCore unit)
    {
      if (unit == null || unit.Position == null)
        return false;
      Vector3 offset = unit.Position.CurrPosition - this.currUnitCore.Position.CurrPosition;
      offset.y = 0.0f;
      if ((double) offset.sqrMagnitude <= (double) this.fAlertRange * (double) this.fAlertRange)
        return true;
      return false;
    }

    private bool IsInChaseRange(DomeUnitCore unit)
    {
      if (unit == null || unit.Position == null)
        return false;
      Vector3 offset = unit.Position.CurrPosition - this.enterBattlePos;
      offset.y = 0.0f;
      if ((double) offset.sqrMagnitude <= (double) this.fChaseRange * (double) this.fChaseRange)
        return true;
      return false;
    }

    /// <summary>
    /// Performs no range check, so callers do that first. Duplicates are ignored and new entries
    /// start at 0 hatred. Only enemies are filtered by the fixed-target names.
    /// </summary>
    public void UnitAdded(DomeUnitCore unit)
    {
      if (unit.bCamp != this.bCamp)
      {
        foreach (Hatreder hatreder in this.hatreds)
        {
          if (hatreder.castUnit == unit)
            return;
        }
        if (this.strFixedTarget.Count > 0 && !this.strFixedTarget.Contains(unit.strName))
          return;
        this.hatreds.Add(new Hatreder(unit, 0));
      }
      else
      {
        foreach (Hatreder friend in this.friends)
        {
          if (friend.castUnit == unit)
            return;
        }
        this.friends.Add(new Hatreder(unit, 0));
      }
    }

    /// <summary>
    /// A revived unit goes through the range-checked add, so it is listed again only if it is close
    /// enough.
    /// </summary>
    public void UnitRelive(DomeUnitCore unit, DomeSceneCore scene)
    {
      this.UnitAdded(unit, DomeSceneCore.Instance);
    }

    /// <summary>
    /// Extends end by radius away from start and linecasts between the unit's own position and that
    /// point in both directions, since a linecast does not hit a collider it starts inside. On a
    /// hit, the hit point is pulled back toward start by radius horizontally; with no hit, end is
    /// returned unchanged.
    /// </summary>
    public Vector3 CheckPos(Vector3 start, Vector3 end, float radius)
    {
      Vector3 candidatePos = end + (end - start).normalized * radius;
      int layerMask = 6;
      RaycastHit hitInfo;
      bool hit = false;
      if (Physics.Linecast(this.Entity.Position.CurrPosition, candidatePos, out hitInfo, layerMask))
      {
        end = hitInfo.point;
        hit = true;
      }
      else if (Physics.Linecast(candidatePos, this.Entity.Position.CurrPosition, out hitInfo, layerMask))
      {
        end = hitInfo.point;
        hit = true;
      }
      if (hit)
      {
        Vector3 back = start - end;
        back.y = 0.0f;
        end = end + back.normalized * radius;
      }
      return end;
    }
  }
}
