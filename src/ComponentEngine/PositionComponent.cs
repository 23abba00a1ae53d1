/*
 * Moves a unit's CharacterController toward a goal, either in a straight line or along NavMesh
 * path corners, and reports when it gets there. HandleMove loads a MoveAction or TravelAction into
 * the move state and starts the move animation. MoveToGoal then advances one step per call and
 * returns true on arrival. After that, FinishMoveToGoal either re-attaches an unfinished travel
 * action or ends the move and plays idle. FixedUpdated plays a deferred idle after a recorded end
 * frame, syncs the local player's waypoints, and tracks the squared distance to the local player
 * for the nearest-boss UI.
 */
using UnityEngine;
using System.Runtime.CompilerServices;
using System.Collections.Generic;

namespace ComponentEngine
{
    public sealed class PositionComponent : DomeComponent, DomeSceneFixedUpdateEvent
    {
		public enum MoveMode
		{
			None,
			Nav,
			Straight,
		}

		public delegate int OnFinishMoveToGoalDelegate();
		public delegate int OnInterruptMoveDelegate();
		
		private float fRotateSpeed = 15.0f;
		private float fSqrDisWithLocalPlayer = 500f;

		private Transform trans;
        private CharacterController controller;

		MoveMode moving_mode = MoveMode.None;
		Queue<Vector3> nav_path_points = null;

		private Vector3 moveDirection = Vector3.zero;
		private Vector3 targetPos;
		private Vector3 startPos;
		private Vector3 stopDir;

		private Quaternion startQuaternion;
		private Quaternion targetQuaternion;

		private float fAnimationSpeed = 0;
		public byte bActionFlag;

		private bool isActionMove = false;
        private float fMoveSpeed = 0f;
		private bool isTravelMove = false;
		private bool needToFace = false;

        private uint iMoveFrameo = 0;
		/// <summary>
		/// Frame number after which FixedUpdated plays idle; -1 means no idle is pending.
		/// </summary>
		int iMoveFrameEnd = -1;
		/// <summary>
		/// Combat state read from the Action component: 1 only rotates, 2 moves along agileDir,
		/// anything else heads for targetPos.
		/// </summary>
		int iAgileAffect = 0;
		Vector3 agileDir;

		TravelAction moveAction = null;
		
		public OnFinishMoveToGoalDelegate OnFinishMoveToGoal = null;
		public OnInterruptMoveDelegate OnInterruptMove = null;
		
		public EUnitType unitType = EUnitType.EUT_NONE;
		Transform localPlayerTrans = null;

        public PositionComponent()
            :base()
        {
        }

		public void Init(DomeUnitCore unit)
		{
			if (unit == null)
				return;

			SetController(unit.BaseGameObject);
			unitType = unit.uType;
			SetLocalPlayerTrans();

			DomeComponentMeta.RegistryObject(this);
		} 

		public void SetController(GameObject control)
		{
			trans = control.transform;
			controller = control.GetComponentInChildren<CharacterController>();

		}

		public void SetLocalPlayerTrans()
		{
			localPlayerTrans = DomeSceneCore.Instance.LocalPlayerTrans;
		}

		public Transform Transform
		{
			get { return trans; }
		}

        public Vector3 CurrPosition 
		{ 
			get{ return trans.position; } 
			set{ trans.position = value; }
		}
		 
		public Vector3 Forward
		{
			get { return trans.forward; }
			set {
				if(value != Vector3.zero)
					trans.forward = value;
			}
		}
		
		public float SqrDisWithLocalPlayer
		{
			get { return fSqrDisWithLocalPlayer; }
		}
		
		public Queue<Vector3> NavPathPoint
		{
			get { return nav_path_points; }
		}
		 
		public Vector3 ToLookFace() 
		{
			return trans.position + Vector3.up * controller.height * 0.7f; 
		}
		 
		override public void Deactivated()
		{
			base.Deactivated();
			DomeComponentMeta.UnRegistryObject(this);
		}
		
	    /// <summary>
	    /// Estimates travel time as the sum of horizontal segment lengths divided by velocity,
	    /// starting with the stretch from the current position to the first corner. Example: one
	    /// corner 3 across and 4 forward at velocity 5 gives 1. Returns 0, with points null, when
	    /// no path is found.
	    /// </summary>
	    public float CheckWaypointToGoal(float velocity, Vector3 pos, ref Vector3[] points)
		{
			float time = 0f;
			if (FindNavPath(trans.position, pos, out points))
			{
				Vector3 disvec = points[0] - CurrPosition;
				disvec.y = 0;
				time = disvec.magnitude / velocity;
				for (int i = 1; i < points.Length; ++i)
				{
					disvec = points[i] - points[i - 1];
					disvec.y = 0;
					time += disvec.magnitude / velocity;
				}
			}
			
			return time;
		}
		
		bool RunNav()
		{
			// A missing path or a fully consumed one counts as arrival; the empty case also zeroes
			// the speed and drops the queue.
			if (nav_path_points == null)
				return true;
			if (nav_path_points.Count == 0)
			{
				fMoveSpeed = 0;
				nav_path_points = null;
				return true;
			}
			
			Vector3 direction = nav_path_points.Peek() - trans.position;
			Vector3 flatDirection = new Vector3(direction.x, 0, direction.z);
			
			float magnitude = flatDirection.magnitude;
			float speed = fMoveSpeed * Time.deltaTime;
			
			// Zero horizontal distance means the unit already stands on the corner, so the corner
			// is dropped without moving.
			if (0 != magnitude)
			{
				flatDirection /= magnitude;
				trans.rotation = Quaternion.LookRotation(flatDirection);
				// The gravity term is set after normalizing, so the speed multiplier applies to it
				// along with x and z.
				flatDirection.y = ActionComponent.gravity.y * Time.deltaTime;
				controller.Move(flatDirection * speed);
				flatDirection.y = 0;
				// A corner counts as passed once the remaining vector no longer points along the
				// heading, so an overshoot still dequeues it.
				if (Vector3.Dot(flatDirection, nav_path_points.Peek() - trans.position) <= 0)
					nav_path_points.Dequeue();
			}
			else
			{
				nav_path_points.Dequeue();
			}
			
			return false;
		}
		
		bool RunStraight()
		{
			// State 1 only turns toward the target, a share of the rest each step, and never moves
			// or finishes.
			if(iAgileAffect == 1)
			{
				trans.rotation = startQuaternion = Quaternion.Lerp(startQuaternion, targetQuaternion, Time.deltaTime * fRotateSpeed);
				
				return false;
			}
			
			if(iAgileAffect == 2)
			{
				moveDirection = agileDir;
			}else{
				moveDirection = targetPos - trans.position;
				moveDirection.y = 0;
			}
			
			// Within 0.1 units horizontally counts as arrival.
			if(moveDirection.sqrMagnitude <= 0.01f)
			   return true;
			
			// Travel moves also end once the unit has passed the goal along the start-to-goal
			// line, which catches overshoot on large steps.
			if(isTravelMove)
			{
				Vector3 vec = targetPos - startPos;
				vec.y = moveDirection.y;
				
				if(Vector3.Dot(moveDirection, vec) <= 0)
				   return true;
			}
			 
			moveDirection = moveDirection.normalized;
			
			if(moveDirection != Vector3.zero)
				trans.forward = moveDirection;
			
			// Only x and z scale with speed here; y is replaced by one frame of gravity.
			moveDirection *= fMoveSpeed * Time.deltaTime;
			moveDirection.y = ActionComponent.gravity.y * Time.deltaTime;
			
			controller.Move(moveDirection);
			
			return false;
		}
		
		public void SetMoveSpeed(float fSpeed)
		{
			// Takes effect only during a nav move; the value is scaled by 0.001, so 5000 becomes
			// 5.
			if (nav_path_points != null)
			{
				fMoveSpeed = fSpeed * 0.001f;
			}
		}
		
		/// <summary>
		/// Always returns -1. Because moveAction is reset and the mode defaults to Straight, a
		/// travel action for a unit that is neither the local player nor AI-controlled moves
		/// straight and is never re-attached by FinishMoveToGoal.
		/// </summary>
		public float HandleMove(ActionBase action)
		{
			float fTime = -1;
			moving_mode = MoveMode.Straight;
			needToFace = false;
			moveAction = null;
			bool refresh_time = false;
			
			if(action is MoveAction)
			{
				MoveAction move_action = (MoveAction)action;
				
				startPos = trans.position;
				targetPos = move_action.goalPos;
				fMoveSpeed = move_action.fSpeed;
				bActionFlag = (int)ACTION_FLAG.BASIC;
				fAnimationSpeed = 1;
				isTravelMove = false;
				iMoveFrameo = move_action.iExpectedFrameno;
				
				iAgileAffect = Entity.Action.GetCombatActionState(ref agileDir);

				startQuaternion = trans.rotation;
				targetQuaternion = Quaternion.LookRotation(targetPos - trans.position);
			}
			else if(action is TravelAction)
			{
				TravelAction trave_action = (TravelAction)action;
				
				startPos = trans.position;
				targetPos = trave_action.goalPos;
				fMoveSpeed = trave_action.fSpeed;
				bActionFlag = trave_action.actionFlag;
				fAnimationSpeed = trave_action.fAnimationSpeed;
				isTravelMove = true;
				needToFace = trave_action.needToFace;
				stopDir = trave_action.faceDir;

				refresh_time = trave_action.refresh_time;

				if(trave_action.isLocalPlayer || trave_action.isAiControl)
				{
					moveAction = trave_action;
					if (trave_action.point_list != null)
					{
						nav_path_points = new Queue<Vector3>(trave_action.point_list);
						moving_mode = MoveMode.Nav;
					}
					else
					{
						moving_mode = MoveMode.Straight;
					}
				}
			}
			else
			{
				return fTime;
			}
			
			Entity.Action.PlayMove(bActionFlag, -1f, false, fAnimationSpeed, refresh_time);
			
			// Cancels any idle that FixedUpdated was due to play from an earlier end frame.
			iMoveFrameEnd = -1;
			
			return fTime;
		}
		 
		public void EnforceRemove()
		{
			// With the mode set to None, MoveToGoal returns false until the next HandleMove.
			iMoveFrameo = uint.MaxValue;
			moving_mode = MoveMode.None;
		}
		
		public void InterruptTravelMove()
		{
			// Records this frame so that FixedUpdated plays idle on a later fixed step if the unit
			// is then free.
			iMoveFrameEnd = DomeSceneCore.Instance.iCurrSelfFrameNumber;
			moveAction = null;
			nav_path_points = null;
			
			if(OnInterruptMove != null)
				OnInterruptMove();
		}
		
		public bool FinishMoveToGoal(bool moveFrame = false)
		{
			if(needToFace)
				Forward = stopDir;

			if(moveAction != null)
			{
				if(moveAction.isLocalPlayer || moveAction.isAiControl)
				{
					Vector3 disVec = moveAction.goalPos - CurrPosition;
					disVec.y = 0;
					// When the goal is still more than 0.1 away and lies ahead of the unit's
					// facing, the action is re-queued instead of finishing. Frames count at ten
					// per second: 3 units at speed 2 take 1.5 seconds, so the expected frame is
					// the begin frame plus 15.
					if(disVec.sqrMagnitude > 0.01f && Vector3.Dot(disVec, trans.forward) > 0)
					{
						float fTime = disVec.magnitude / moveAction.fSpeed;
						
						moveAction.refresh_time = true;
						moveAction.iBeginFrameno = (uint)DomeSceneCore.Instance.iCurrSelfFrameNumber;
						moveAction.iExpectedFrameno = moveAction.iBeginFrameno + (uint)Mathf.CeilToInt(fTime * 10f);
						
						// A successful attach returns false so the move keeps running.
						if((Entity as DomeUnitCore).AttachAction(moveAction, moveAction.iBeginFrameno, moveAction.iExpectedFrameno))
							return false;
					}
				}
				
				moveAction = null;
			}
			
			moving_mode = MoveMode.None;
			nav_path_points = null;
			
			int iNextActionFlag = -1;
			if(OnFinishMoveToGoal != null)
				iNextActionFlag = OnFinishMoveToGoal();
			
			// With moveFrame set, idle is left to FixedUpdated. Otherwise idle plays now, unless
			// the finish callback returned a flag other than -1.
			if(moveFrame)
			{
				iMoveFrameEnd = DomeSceneCore.Instance.iCurrSelfFrameNumber;
			}else if(iNextActionFlag == -1){
				Entity.Action.PlayIdle();
			}
			
			return true;
		}
		
		public bool MoveToGoal()
		{
			if(null == trans)
			{
				return true;
			}

			switch (moving_mode)
			{
				case MoveMode.Nav:
					return RunNav();
				case MoveMode.Straight:
					return RunStraight();
				// None mode never reports completion.
				default:
					return false;
			}

		}

		public void FixedUpdated(DomeSceneCore scene)
		{
			// The strict comparison makes idle play on the first fixed step after the end frame,
			// and only if the unit is free then.
			if(iMoveFrameEnd != -1 && iMoveFrameEnd < scene.iCurrSelfFrameNumber)
			{
				if(Entity.Action.current_status == ActorStatus.Free)
				{
					Entity.Action.PlayIdle();
				}

				iMoveFrameEnd = -1;
			}

			// The local player with an active travel action only syncs waypoints and skips the
			// distance and boss updates.
			if(Entity == DomeSceneCore.Instance.LocalPlayerUnit && moveAction != null)
			{
				scene.SyncWaypoint(Entity as DomeUnitCore);
				
				return;
			}
			
			if(localPlayerTrans == null)
				return;
			
			Vector3 del = trans .position - localPlayerTrans.position; 
			
			fSqrDisWithLocalPlayer = del.sqrMagnitude;
			
			if(!(Entity is DomeUnitCore) || (Entity as DomeUnitCore).IsDead == true)
				return;

			// Both sides are squared, so no square root is needed; the second argument is false
			// inside the range and true outside it.
			if(fSqrDisWithLocalPlayer < DomeSceneCore.UI_BOSS_DIS * DomeSceneCore.UI_BOSS_DIS)
			{
				scene.ModifyNearestBoss(Entity as DomeUnitCore, false);
			}
			else
			{
				scene.ModifyNearestBoss(Entity as DomeUnitCore, true);
			}
		}
		
		/// <summary>
		/// Snaps both ends to the terrain, then onto the NavMesh within 5 units for the start and
		/// 10 for the target, falling back to the closest edge. Any sampled position with an
		/// infinite coordinate is rejected before CalculatePath. On success, points holds the path
		/// corners.
		/// </summary>
		public static bool FindNavPath(Vector3 start, Vector3 target, out Vector3[] points)
		{
			Vector3 groundPos = start;
			ComponentUtils.GetTerrainPos(ref groundPos);
			NavMeshHit startH;
			if(!NavMesh.SamplePosition(groundPos, out startH, 5f, NavMesh.AllAreas))
			    NavMesh.FindClosestEdge(groundPos, out startH, NavMesh.AllAreas);
			
			groundPos = target;
			ComponentUtils.GetTerrainPos(ref groundPos);
			NavMeshHit targetH;
			if(!NavMesh.SamplePosition(groundPos, out targetH, 10f, NavMesh.AllAreas))
			    NavMesh.FindClosestEdge(groundPos, out targetH, NavMesh.AllAreas);
			
			NavMeshPath path = new NavMeshPath();
			if(!float.IsInfinity(targetH.position.x) && !float.IsInfinity(targetH.position.y)
		   				&& !float.IsInfinity(targetH.position.z) && !float.IsInfinity(startH.position.x)
		   				&& !float.IsInfinity(startH.position.y)  && !float.IsInfinity(startH.position.z)
		   				&& NavMesh.CalculatePath(startH.position, targetH.position, NavMesh.AllAreas, path))
			{
				points = path.corners;
				return true;
			}
			
			points = null; 
			return false;
		}
    }
}
