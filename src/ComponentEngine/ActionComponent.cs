/*
 * Drives one character unit's animation, skill combos, hit reactions, death and per-frame motion.
 * Activated indexes the unit's animation states under shortened clip keys and its bones by name,
 * and PlayAnimation is the shared step that turns a key into a playing clip. PlaySkill picks or
 * resumes a SkillHelper, either the current one or one parked in cached_skill_helper, and passes
 * its current action to PlayAction. Updated runs each scene update: it advances knockback shifts
 * and action displacement, then dispatches on current_status to UpdateAction, UpdateHit, UpdateDie
 * or UpdateSpecifiedAnimation. current_status is the state all these paths share: most entry
 * points check it first, and ResetStatus returns it to Free.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DomeShift;

namespace ComponentEngine
{
    /// <summary>
    /// Activated and Deactivated make up the DomeInterface part and Updated the
    /// DomeSceneUpdateEvent part. Every other public method is called from outside or from those
    /// three.
    /// </summary>
    public sealed class ActionComponent : DomeComponent, DomeInterface, DomeSceneUpdateEvent
    {
        /// <summary>
        /// PlayHitVisualEffect writes this color into each flashed material's _RimColor. Updated
        /// writes the cached originals back 0.2 s later.
        /// </summary>
        readonly public Color flash_color = new Color(1f, 0.8f, 0.4f, 0.93f);
        public const float joystick_brake = 0.7225f;
        /// <summary>
        /// Static, so it is shared by every instance and changing it affects all units. Updated
        /// adds gravity * deltaTime to gravity_volecity while a unit is airborne in a flat action.
        /// </summary>
        static public Vector3 gravity = new Vector3(0f, -98f, 0f);

        /// <summary>
        /// Shadow alpha while grounded. ModifyShadow fades below this value as the unit rises above
        /// the ground.
        /// </summary>
        private const float SHADOW_ALPHA=0.55f;

        /// <summary>
        /// Bone name to Transform. Activated refills it: two fixed keys point at the unit root,
        /// then ComponentUtils.EnumNode adds the rest. PlayAction, PlayHitVisualEffect and PlayDie
        /// look effect bindings up here by name.
        /// </summary>
        Dictionary<string, Transform> bones = new Dictionary<string, Transform>();
        public Dictionary<string, Transform> Bones
        {
            get { return bones; }
        }
        /// <summary>
        /// Keyed by clip name with everything up to the second underscore removed and the rest
        /// lower-cased, as built in Activated. Each animation lookup in this class goes through
        /// these keys rather than real clip names.
        /// </summary>
        Dictionary<string, AnimationState> animation_states = new Dictionary<string, AnimationState>();
        /// <summary>
        /// Returns the live dictionary itself, so callers see and change the same entries
        /// PlayAnimation uses.
        /// </summary>
        public Dictionary<string, AnimationState> Aniamtions
        {
            get { return animation_states; }
        }
        /// <summary>
        /// Material to its original rim color. It is created empty in Activated, so Updated's
        /// restore loop needs Activated to have run, and ResetRimColor fills it.
        /// </summary>
        Dictionary<Material, Color> rimLightMaterial;
        Animation animation;

        /// <summary>
        /// PlayHitVisualEffect sets flash_color on each material in this list.
        /// </summary>
        private List<Material> materials = new List<Material>();
        /// <summary>
        /// Lower-cased key as requested, before the weapon suffix. UpdateHit's state chain switches
        /// on this value.
        /// </summary>
        public string current_animation;
        /// <summary>
        /// Key after CorrectClipByWeapon. PlayAnimation compares against it to skip restarting the
        /// clip already playing.
        /// </summary>
        public string current_real_animation;
        /// <summary>
        /// The skill whose combo is in progress. It is moved into cached_skill_helper when set
        /// aside, so a later PlaySkill of the same skill can continue the combo.
        /// </summary>
        public SkillHelper current_skill_helper;
        /// <summary>
        /// The action currently playing. UpdateAction clears it once action.time has passed since
        /// its start_time, and that is what moves the combo on.
        /// </summary>
        public ActionHelper current_action;
        /// <summary>
        /// The hit that UpdateHit follows while current_status is PlayHit.
        /// </summary>
        public HitHelper current_hithelper;
        /// <summary>
        /// Displacement curve built by PlayAction from action.offset. UpdateMove consumes it only
        /// while no shift is active.
        /// </summary>
        public CurveHelper current_movehelper;
        public ActorStatus current_status;
        /// <summary>
        /// -1 means no flash is pending; otherwise it holds the Time.time of the last hit flash.
        /// </summary>
        float flash_time = -1;

        /// <summary>
        /// Skill helpers set aside by movement, by a different skill or by combo steps that wait
        /// for input. PlaySkill and PreCheckSkillAction search it for the same skill to continue a
        /// combo inside its click window.
        /// </summary>
        List<SkillHelper> cached_skill_helper = new List<SkillHelper>();
        /// <summary>
        /// Active knockback shifts. While the list is non-empty, UpdateMove runs them instead of
        /// current_movehelper, and UpdateHit waits for it to empty.
        /// </summary>
        public List<ShiftImplement> shift_implements = new List<ShiftImplement>();
        public Stack<Vector4> shift_stacked_positions = new Stack<Vector4>();

        /// <summary>
        /// Set by PlayDie and cleared by ResetStatus. PlayMove refuses to run while it is set, and
        /// UpdateHit ends the hit chain in the death animation instead of returning to idle.
        /// </summary>
        bool is_dying;
        /// <summary>
        /// Clip key chosen by PlayDie and played by PlayDieAnimation, possibly deferred until a hit
        /// reaction ends.
        /// </summary>
        string death_animation;
        /// <summary>
        /// Layer captured in Activated or ResetBaseLayer. ResetLayer restores it after actions or
        /// shifts that moved the unit to layer 25.
        /// </summary>
        int unit_base_layer = -1;

        float fSpecifiedAnimationTime = 0f;
        float fStartTime = 0f;
        /// <summary>
        /// Fall velocity accumulated by Updated while airborne. It is set back to zero whenever the
        /// gravity branch is not taken.
        /// </summary>
        Vector3 gravity_volecity = Vector3.zero;
        /// <summary>
        /// Affair attached to the unit for the length of a hit reaction. The old one is finished
        /// before a new one is attached, and ResetStatus finishes it.
        /// </summary>
        ShockAffair shockAffair;

        /// <summary>
        /// CombatAction for the skill action in progress. PlaySkill and UpdateAction set it, and
        /// FinishCurrCombatAction hands it back through unit.FinishAction.
        /// </summary>
        CombatAction combatAction;

        /// <summary>
        /// Attack id of the latest played action. UpdateAction copies it onto follow-up actions
        /// that are triggered by time rather than by input.
        /// </summary>
        public int last_attack_id;

        /// <summary>
        /// Plain cast each time it is read, so an Entity that is not a DomeUnitCore throws
        /// InvalidCastException.
        /// </summary>
        DomeUnitCore unit { get { return (DomeUnitCore)Entity; } }
        /// <summary>
        /// transform and gameObject resolve through the unit on every access.
        /// </summary>
        Transform transform { get { return unit.Transform; } }
        GameObject gameObject { get { return unit.BaseGameObject; } }
        /// <summary>
        /// ModifyShadow does nothing while this or shadowRender is null.
        /// </summary>
        GameObject shadow = null;

        /// <summary>
        /// Per-instance callbacks. Where FightManager.Instance has a matching delegate, the
        /// FightManager one is invoked first.
        /// </summary>
        public PlaySkillDelegate OnPlaySkill;
        public EmitBulletDelegate OnEmitBullet;
        public PlayMoveDelegate OnPlayMove;
        public PlayActionDelegate OnPlayAction;
        public PlayActionEndDelegate OnPlayActionEnd;
        public BulletHitDelegate OnBulletHit;
        public PlayHitDelegate OnPlayHit;
        public ShiftEndDelegate OnShiftEnd;
        public PlaySpecifiedAnimationEndDelegate OnPlaySpecifiedAnimationEnd;

        /// <summary>
        /// 0 means not frozen. FreezeAnimation sets 1, and each Updated call steps it to 2 and then
        /// 3. From then on every Updated calls animation.Stop until PlayAnimation resets it to 0.
        /// The sampled pose therefore holds for two updates before playback is stopped.
        /// </summary>
        int is_anim_freezing = 0;

        /// <summary>
        /// Set once UpdateDie has started hiding the unit, so later updates neither start Hide
        /// again nor remove the unit. PlayDie clears it.
        /// </summary>
        bool beginHide = false;
        /// <summary>
        /// Ray that ModifyShadow points straight down from the unit each time it needs the ground
        /// height.
        /// </summary>
        Ray ray;
        MeshRenderer shadowRender;

        #region DomeInterface
        public override void Activated()
        {
            base.Activated();
            // The Animation component may sit on the root or on a child. Without either, the
            // animation methods below return early.
            animation = gameObject.GetComponent<Animation>();
            if (!animation)
                animation = gameObject.GetComponentInChildren<Animation>();

            if (animation)
            {
                // Each state is stored under a shortened key. For example "ab_cd_attack1" gives
                // first underscore 2, second 5, and Remove(0, 6) leaves "attack1". With fewer than
                // two underscores the second index is -1 and the whole name is kept, lower-cased.
                // Dictionary.Add throws ArgumentException if two clips reduce to the same key.
                foreach (AnimationState item in animation)
                {
                    string clip_name = item.name;
                    int second_underline_index = clip_name.IndexOf('_', clip_name.IndexOf('_') + 1);
                    clip_name = clip_name.Remove(0, second_underline_index + 1).ToLower();
                    animation_states.Add(clip_name, item);
                }
            }

            // Makes sure a child named MagicWeapon exists under the unit, with identity local
            // transform and unit scale.
            if (!((DomeUnitCore)Entity).Transform.FindChild("MagicWeapon"))
            {
                var weapon = new GameObject("MagicWeapon");
                weapon.transform.parent = ((DomeUnitCore)Entity).Transform;
                weapon.transform.localScale = Vector3.one;
                weapon.transform.localRotation = Quaternion.identity;
                weapon.transform.localPosition = Vector3.zero;
            }

            // Both fixed keys map to the root transform before EnumNode adds descendants.
            // PlayAction falls back to "Root" for bindings containing "Clone".
            bones.Clear();
            bones.Add("不绑定", transform);
            bones.Add("Root", transform);
            ComponentUtils.EnumNode(transform, ref bones);
            // Turns off shadow casting and receiving on every skinned mesh. If there are none, it
            // does this for every Renderer in the hierarchy instead.
            SkinnedMeshRenderer[] meshes = gameObject.GetComponentsInChildren<SkinnedMeshRenderer>();
            rimLightMaterial = new Dictionary<Material, Color>();
            if (meshes != null && meshes.Length > 0)
            {
                foreach (SkinnedMeshRenderer it in meshes)
                {
                    it.receiveShadows = false;
                    it.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
                }
            }
            else
            {
                Renderer[] meshRenders = gameObject.GetComponentsInChildren<Renderer>();
                if (meshRenders != null && meshRenders.Length > 0)
                {
                    foreach (Renderer iter in meshRenders)
                    {
                        iter.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
                        iter.receiveShadows = false;
                    }
                }
            }
            
            // Adds a speaker with maxDistance 25 when none exists; PlaySoundEffect is later given
            // this gameObject.
            if (!gameObject.GetComponent<AudioSource>())
            {
                AudioSource speaker = gameObject.AddComponent<AudioSource>();
                speaker.maxDistance = 25;
            }
            // Moves the CharacterController up by 0.1 units through its collision-aware Move.
            unit.Controller.Move(Vector3.up * 0.1f);
            // Captures the starting layer before any action or shift can switch the unit to layer
            // 25.
            unit_base_layer = unit.BaseGameObject.layer;
            DomeComponentMeta.RegistryObject(this);
        }

        public void ResetBaseLayer()
        {
            unit_base_layer = unit.BaseGameObject.layer;
        }
        public void ResetLayer()
        {
            unit.BaseGameObject.layer = unit_base_layer;
        }
        /// <summary>
        /// For player units, the shared mesh of the root SkinnedMeshRenderer is destroyed with
        /// allowDestroyingAssets set, before base.Deactivated runs.
        /// </summary>
        public override void Deactivated()
        {
            DomeComponentMeta.UnRegistryObject(this);
            if (Entity.uType == EUnitType.EPlayer)
            {
                var itMesh = gameObject.GetComponent<SkinnedMeshRenderer>();
                if (itMesh != null)
                {
                    UnityEngine.Object.DestroyImmediate(itMesh.sharedMesh, true);
                }
            }
            base.Deactivated();
        }
        #endregion
        
        /// <summary>
        /// Free always allows movement and leaves actionMove untouched. During PlayAction, both the
        /// result and actionMove come from the current combo action's can_move. Every other status
        /// returns false.
        /// </summary>
        public bool CanMoveInCurrState(ref bool actionMove)
        {
            if (current_status == ActorStatus.Free) return true;

            //For modify actionid during current action
            if (current_status == ActorStatus.PlayAction && current_skill_helper != null && current_skill_helper.current_action_pointer != null)
            {
                actionMove = current_skill_helper.current_action_pointer.action.can_move;
                return actionMove;
            }
            return false;
        }

        /// <summary>
        /// A mount takes precedence over a wing, and the mount or wing plays its own idle too. The
        /// first IDLE argument is true outside battle. The duration -1 is not 0, so PlayAnimation
        /// gives the clip WrapMode.Once.
        /// </summary>
        public void PlayIdle(bool replay = false, float scale = 1)
        {
            string animation = string.Empty;
            if (((DomeUnitCore)Entity).HasMount)
            {
                Entity.Mount.PlayIdle();
                animation = AnimationName.IDLE(!DomeSceneCore.Instance.isInBattle, true, false, Entity.uType == EUnitType.EMonster);
            }
            else if (((DomeUnitCore)Entity).HasWing)
            {
                Entity.Wing.PlayIdle();
                animation = AnimationName.IDLE(!DomeSceneCore.Instance.isInBattle, false, true, Entity.uType == EUnitType.EMonster);
            }
            else
            {
                animation = AnimationName.IDLE(!DomeSceneCore.Instance.isInBattle, false, false, Entity.uType == EUnitType.EMonster);
            }
            PlayAnimation(animation, -1, replay, scale);
        }

        /// <summary>
        /// Ignored while dying or dead, and during an action backed by a combatAction. Otherwise
        /// any current skill is parked in cached_skill_helper, so a later PlaySkill can continue
        /// its combo within the click window.
        /// </summary>
        public void PlayMove(int actionflag, float time = 0, bool replay = false, float scale = 1, bool refresh_animation = false)
        {
            if (current_status == ActorStatus.PlayDeath || is_dying)
            {
                return;
            }
            if (current_status == ActorStatus.PlayAction && combatAction != null)
            {
                return;
            }

            if (current_skill_helper != null)
            {
                cached_skill_helper.Add(current_skill_helper);
                current_skill_helper = null;
            }

            bool in_peacemode = !DomeSceneCore.Instance.isInBattle;
            string animation = string.Empty;
            if (((DomeUnitCore)Entity).HasMount)
            {
                Entity.Mount.PlayMove(scale);
                animation = AnimationName.MOVE(in_peacemode, true, false, gameObject.tag == "Player");
                // actionflag 2 replaces the computed move clip with a fixed key, both mounted and
                // on foot; the wing branch has no such override.
                if (actionflag == 2)
                {
                    animation = "zqxz";
                }
            }
            else if (((DomeUnitCore)Entity).HasWing)
            {
                Entity.Wing.PlayMove(scale);
                animation = AnimationName.MOVE(in_peacemode, false, true, gameObject.tag == "Player");
            }
            else
            {
                animation = AnimationName.MOVE(in_peacemode, false, false, gameObject.tag == "Player");
                if (actionflag == 2)
                {
                    animation = "xingzou";
                }
            }

            PlayAnimation(animation, time, replay, scale);
            // refresh_animation lets callers restart the move clip without raising OnPlayMove.
            // Status becomes Free even if the clip was not found.
            if (OnPlayMove != null && !refresh_animation)
            {
                OnPlayMove();
            }
            current_status = ActorStatus.Free;
        }

        public bool IsPlayBornAnimation
        {
            get
            {
                // True only while a specified animation with the key "chusheng" is playing.
                if (current_status == ActorStatus.PlaySpecifiedAnimation && current_animation == "chusheng")
                {
                    return true;
                }
                else
                {
                    return false;
                } 
            }
        }

        /// <summary>
        /// Allowed only from Free or from another specified animation. On success it replaces the
        /// end callback, and any earlier callback is dropped without being invoked.
        /// UpdateSpecifiedAnimation ends the state when animation.isPlaying turns false. A non-zero
        /// time gives WrapMode.Once; a time of 0 sets WrapMode.Loop.
        /// </summary>
        public bool PlaySpecifiedAnimation(string name, float time = 0, bool replay = false, float scale = 1, PlaySpecifiedAnimationEndDelegate endDelegate = null)
        {
            if (current_status != ActorStatus.Free && current_status != ActorStatus.PlaySpecifiedAnimation)
            {
                return false;
            }
            if (PlayAnimation(name, time, replay, scale))
            {
                current_status = ActorStatus.PlaySpecifiedAnimation;
                fStartTime = Time.time;
                fSpecifiedAnimationTime = time;
                OnPlaySpecifiedAnimationEnd = endDelegate;
                return true;
            }
            else
            {
                return false;
            }

        }

        /// <summary>
        /// Uses the same lower-casing and weapon suffix as PlayAnimation, so it measures the clip
        /// that would actually play. It returns 0 when the key is missing.
        /// </summary>
        float AnimationLength(string name)
        {
            string clip = name.ToLower();
            CorrectClipByWeapon(ref clip);
            if (animation_states.ContainsKey(clip))
            {
                return animation_states[clip].length;
            }
            return 0;
        }


        /// <summary>
        /// Appends "_" and the weapon flag unless the flag is "-1" or already occurs anywhere in
        /// the name. With flag "3", "run" becomes "run_3", while "attack3" stays unchanged because
        /// Contains matches the digit.
        /// </summary>
        public void CorrectClipByWeapon(ref string name)
        {
            if (unit == null)
                return;
            if (unit.strWeaponFlag == "-1")
                return;
            if (name.Contains(unit.strWeaponFlag))
                return;
            name = string.Format("{0}_{1}", name, unit.strWeaponFlag);
        }

        /// <summary>
        /// Returns false without an Animation component or with an empty name.
        /// </summary>
        public bool PlayAnimation(string name, float time = 0, bool replay = false, float scale = 1)
        {
            if (!animation || name == null || name.Length < 1) return false;

            // Playback speed is 1/scale, so scale 2 plays at half speed. A scale of 0 becomes
            // 0.01, which means 100x speed, to avoid dividing by zero.
            if (scale == 0) scale = 0.01f;

            // Any new clip cancels a freeze started by FreezeAnimation.
            is_anim_freezing = 0;

            string real_clip_name = null;
            string clip = name.ToLower();
            // current_animation is updated even when the call returns early below, so UpdateHit
            // sees the requested key.
            current_animation = clip;
            CorrectClipByWeapon(ref clip);
            // Without replay, asking for the clip already playing returns true and does not
            // restart it. UpdateHit relies on this when it calls PlayAnimation on every update.
            if (!replay && clip == current_real_animation) return true;
            current_real_animation = clip;
            // A key with no state stops all playback and returns false, but current_real_animation
            // has already been updated.
            if (animation_states.ContainsKey(clip))
            {
                real_clip_name = animation_states[clip].clip.name;
            }
            else
            {
                animation.Stop();
            }

            if (real_clip_name != null)
            {
                animation[real_clip_name].speed = 1.0f / scale;
                // time 0 loops. Any other value, including -1, plays once. The mode is set on the
                // Animation component.
                if (time == 0)
                {
                    animation.wrapMode = WrapMode.Loop;
                }
                else
                {
                    animation.wrapMode = WrapMode.Once;
                }

                if (replay)
                    animation.Rewind();
                animation.clip = animation[real_clip_name].clip;
                animation.Play();

                return true;
            }
            return false;
        }

        /// <summary>
        /// Freezes the wing as well. Without a name, only the freeze counter is set.
        /// </summary>
        public void FreezeAnimation(string name = null, float percent = 0)
        {
            if (!animation) return;
            WingComponent wing_component = Entity.GetComponent<WingComponent>();
            if ((DomeComponent)wing_component && wing_component.wing_node)
                wing_component.FreezeAnimation();

            if (name != null)
            {
                string real_clip_name = null;
                // Unlike PlayAnimation, no weapon suffix is added here. A missing key falls back
                // to "daiji1" when that state exists.
                string clip = name.ToLower();
                current_animation = clip;
                if (animation_states.ContainsKey(clip))
                {
                    real_clip_name = animation_states[clip].clip.name;
                }
                else if (animation_states.ContainsKey("daiji1"))
                {
                    real_clip_name = animation_states["daiji1"].clip.name;
                }

                if (real_clip_name != null)
                {
                    animation.clip = animation[real_clip_name].clip;
                    animation.Play();
                    // Samples the pose at the given fraction of the clip. For example, a 2 s clip
                    // at percent 0.25 is sampled at 0.5 s. Enabling the state, sampling and
                    // disabling it again pins that pose.
                    animation[real_clip_name].time = animation.clip.length * Mathf.Clamp01(percent);
                    animation[real_clip_name].enabled = true;
                    animation.Sample();
                    animation[real_clip_name].enabled = false;
                }
            }

            is_anim_freezing = 1;
        }

        
        /// <summary>
        /// Scores enemies on the XZ plane, with R = skill.max_attack_dis. Within R and inside the
        /// correction angle the weight is the squared distance. Elsewhere within 2R it is 100 plus
        /// that value. Beyond 2R but within 3R and in angle it is 200 plus. Anything else keeps
        /// 500. The best score starts at 400, so 500 and any weight above 400 are never chosen.
        /// With R = 3: in front at d² 4 scores 4, d² 20 scores 120, in angle at d² 50 scores 250.
        /// </summary>
        DomeUnitCore FindTarget(Skill skill)
        {
            DomeUnitCore targetUnit = null;
            var node = FightManager.Instance.Actors.First;
            float minWeight = 400f;
            while (node != null)
            {
                DomeUnitCore actor = node.Value;
                if (!actor.IsDead && actor.CombatPart != null)
                {
                    // In a safe zone, players and pets are never chosen as targets.
                    if (unit.IsInSafeZone && (actor.uType == EUnitType.EPlayer || actor.uType == EUnitType.EPet))
                    {
                        node = node.Next;
                        continue;
                    }
                    // A team id of 0 or below counts as no team, so same-team filtering applies
                    // only to positive ids.
                    if (unit.iTeamId > 0 && unit.iTeamId == actor.iTeamId)
                    {
                        node = node.Next;
                        continue;
                    }
                    if (actor.bCamp != unit.bCamp)
                    {
                        Vector2 dis = new Vector2(actor.Transform.position.x - transform.position.x, actor.Transform.position.z - transform.position.z);
                        float sqrDis = dis.sqrMagnitude;
                        // Skips actors farther than three times the attack range; comparing
                        // against 9R² avoids a square root.
                        if (sqrDis > skill.max_attack_dis * skill.max_attack_dis * 9f)
                        {
                            node = node.Next;
                            continue;
                        }
                        float weight = 500f;
                        float angle = AngleWithTarget(actor.Transform.position);
                        if (sqrDis <= skill.max_attack_dis * skill.max_attack_dis * 4f)
                        {
                            if (sqrDis < skill.max_attack_dis * skill.max_attack_dis && angle < ComponentConfig.CLOSE_ATTACK_CORRECTION_ANGLE)
                            {
                                weight = sqrDis;
                            }
                            else
                            {
                                weight = 100f + sqrDis;
                            }
                        }
                        else if (angle < ComponentConfig.CLOSE_ATTACK_CORRECTION_ANGLE)
                        {
                            weight = 200f + sqrDis;
                        }
                        // The >= comparison lets a later actor with an equal weight replace an
                        // earlier one.
                        if (minWeight >= weight)
                        {
                            targetUnit = actor;
                            minWeight = weight;
                        }
                    }
                }
                node = node.Next;
            }

            return targetUnit;
        }

        /// <summary>
        /// Angle in degrees, 0 to 180, between the horizontal facing and the horizontal direction
        /// to goalPos.
        /// </summary>
        float AngleWithTarget(Vector3 goalPos)
        {
            Vector3 tarDir = goalPos - transform.position;
            Vector3 forward = transform.forward;
            forward.y = 0f;
            tarDir.y = 0f;
            return Vector3.Angle(forward, tarDir.normalized);
        }
        /// <summary>
        /// check skill action precondition, result in attack_data
        /// </summary>
        /// <param name="attack_data"></param>
        /// <returns></returns>
        public bool PreCheckSkillAction(ref AttackData attack_data)
        {
            Skill skill = attack_data.skillData;
            if (skill==null)
                return false;

            LinkedListNode<ActionHelper> nextActionNode = null;
            // Continuing the same skill: the first non-skippable action after the current one is
            // the answer.
            if (current_skill_helper != null && current_skill_helper.skill == skill && current_skill_helper.current_action_pointer != null)
            {
                nextActionNode = current_skill_helper.NextActionNode;
                while (nextActionNode!=null)
                {
                    if (nextActionNode.Value.action.can_skip)
                    {
                        nextActionNode = nextActionNode.Next;
                    }
                    else
                    {
                        attack_data.fTime = nextActionNode.Value.action.time;
                        attack_data.canMove = nextActionNode.Value.action.can_move;
                        attack_data.canRot = nextActionNode.Value.action.can_rot;
                        return true;
                    }
                }
            }

            // Stackable skills use the newest cached helper of the same skill. Other skills use
            // only the last cached helper, and only if it has the same skill.
            if (cached_skill_helper.Count > 0)
            {
                SkillHelper helper = null;
                if (skill.can_stack)
                {
                    helper = cached_skill_helper.FindLast(delegate(SkillHelper item) { return item.skill == skill; });
                }
                else
                {
                    helper = cached_skill_helper[cached_skill_helper.Count - 1];
                    if (helper.skill != skill)
                        helper = null;
                }

                if (helper && helper.current_action_pointer)
                {
                    ActionHelper cached_current_action = helper.current_action_pointer;
                    Action cached_action = cached_current_action.action;

                    nextActionNode = helper.NextActionNode;

                    // The combo window closes once the time since the cached action started
                    // exceeds next.click_valid_time + current.time. For example, a start of 10.0
                    // with time 0.8 and a click window of 0.5 stays open until 11.3. A closed
                    // window or a missing next action restarts from the skill's first
                    // non-skippable action.
                    if (nextActionNode == null || Time.time - cached_current_action.start_time > nextActionNode.Value.action.click_valid_time + cached_action.time)
                    {
                        for (int i = 0; i < skill.actions.Count; ++i)
                        {
                            if (!skill.actions[i].can_skip)
                            {
                                attack_data.fTime = skill.actions[i].time;
                                attack_data.canMove = skill.actions[i].can_move;
                                attack_data.canRot = skill.actions[i].can_rot;
                                return true;
                            }
                        }
                    }
                    else
                    {
                        while (nextActionNode!=null)
                        {
                            if (nextActionNode.Value.action.can_skip)
                            {
                                nextActionNode = nextActionNode.Next;
                            }
                            else
                            {
                                attack_data.fTime = nextActionNode.Value.action.time;
                                attack_data.canMove = nextActionNode.Value.action.can_move;
                                attack_data.canRot = nextActionNode.Value.action.can_rot;
                                return true;
                            }
                        }
                    }
                }
                else
                {
                    for (int i = 0; i < skill.actions.Count; ++i)
                    {
                        if (!skill.actions[i].can_skip)
                        {
                            attack_data.fTime = skill.actions[i].time;
                            attack_data.canMove = skill.actions[i].can_move;
                            attack_data.canRot = skill.actions[i].can_rot;
                            return true;
                        }
                    }
                }
            }

            // Final fallback, also reached when the searches above find no non-skippable action.
            if (skill.actions!=null)
            {
                for (int i = 0; i < skill.actions.Count; ++i)
                {
                    if (!skill.actions[i].can_skip)
                    {
                        attack_data.fTime = skill.actions[i].time;
                        attack_data.canMove = skill.actions[i].can_move;
                        attack_data.canRot = skill.actions[i].can_rot;
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Three routes lead to the action to play. A given action_baseid jumps to that action. A
        /// skippable current action of the same skill advances the combo. Otherwise a new or cached
        /// helper is chosen. The end of the method plays the chosen action, or resets status when
        /// none remains.
        /// </summary>
        public void PlaySkill(CombatAction combatAction)
        {
            //首先是判断是否能够进行连击
            if (current_status == ActorStatus.PlayDeath)
            {
                return;
            }
            // Assigned before any of the returns below, so later reads of combatAction see this
            // request.
            this.combatAction = combatAction;
            if (combatAction.action_baseid != -1)
            {
                // Advances the current helper forward only when the requested base id lies ahead
                // of the current action; any other case builds a fresh helper positioned at that
                // id.
                if (current_skill_helper != null && current_skill_helper.skill == combatAction.skill && current_skill_helper.current_action_pointer != null && current_skill_helper.current_action_pointer.action.baseid < combatAction.action_baseid)
                {
                    while (current_skill_helper.current_action_pointer != null && current_skill_helper.current_action_pointer.action.baseid != combatAction.action_baseid)
                    {
                        current_skill_helper.SwitchToNextAction();
                    }
                }
                else
                {
                    // _NewSkillAndAction sets current_skill_helper to null when the base id is not
                    // in the skill. In that case the status is reset below.
                    _NewSkillAndAction(combatAction.skill, combatAction.skill_id, combatAction.iSkillType, combatAction.attack_id, combatAction.action_baseid, combatAction.has_target_pos, combatAction.target_pos);
                }
            }
            else if (current_skill_helper != null && current_skill_helper.skill == combatAction.skill && current_skill_helper.current_action_pointer != null && current_skill_helper.current_action_pointer.action.can_skip)//如果当前正在进行连击
            {
                // The skippable action is ended early, so both action-end callbacks are raised
                // here before the combo moves on.
                if (FightManager.Instance.OnPlayActionEnd != null)
                {
                    FightManager.Instance.OnPlayActionEnd(current_skill_helper.current_action_pointer, current_skill_helper.NextAction);
                }
                if (OnPlayActionEnd != null)
                {
                    OnPlayActionEnd(current_skill_helper.current_action_pointer, current_skill_helper.NextAction);
                }
                current_skill_helper.attack_id = combatAction.attack_id;
                current_skill_helper.SwitchToNextAction();
            }
            else
            {
                // A busy non-free unit with an action in progress ignores the request.
                if(current_status !=ActorStatus.Free && current_action != null)
                {
                    return;
                }

                //根据不同的技能进行处理
                if (current_skill_helper != null && current_skill_helper.skill != combatAction.skill)
                {
                    // A different skill replaces the current one. Stackable skills stay in the
                    // cache for later resumption, and the others are dropped.
                    if (current_skill_helper.skill.can_stack)
                        cached_skill_helper.Add(current_skill_helper);
                    current_skill_helper = null;
                }

                if (cached_skill_helper.Count > 0)
                {
                    SkillHelper helper = null;
                    if (combatAction.skill.can_stack)
                    {
                        helper = cached_skill_helper.FindLast(delegate(SkillHelper item) { return item.skill == combatAction.skill; });
                    }
                    else
                    {
                        helper = cached_skill_helper[cached_skill_helper.Count - 1];
                        if (helper.skill != combatAction.skill)
                            helper = null;
                    }
                    if (helper)
                    {
                        ActionHelper cached_current_action = helper.current_action_pointer;
                        ActionHelper cached_next_action = helper.NextAction;
                        // Same window test as in PreCheckSkillAction. Expired, or with nothing
                        // left, starts the skill anew; otherwise it continues with the cached
                        // helper's next action.
                        if (!cached_current_action || cached_next_action == null || Time.time - cached_current_action.start_time > cached_next_action.action.click_valid_time + cached_current_action.action.time)
                        {
                            //new
                            _NewSkill(combatAction.skill, combatAction.skill_id, combatAction.iSkillType, combatAction.attack_id, combatAction.has_target_pos, combatAction.target_pos);
                        }
                        else
                        {
                            //next
                            current_skill_helper = helper;
                            current_skill_helper.attack_id = combatAction.attack_id;
                            current_skill_helper.SwitchToNextAction();
                        }
                        // The cached helper leaves the cache whether it was resumed or replaced.
                        cached_skill_helper.Remove(helper);
                    }
                    else
                    {
                        //new
                        _NewSkill(combatAction.skill, combatAction.skill_id, combatAction.iSkillType, combatAction.attack_id, combatAction.has_target_pos, combatAction.target_pos);
                    }
                }
                else
                {
                    //new
                    _NewSkill(combatAction.skill, combatAction.skill_id, combatAction.iSkillType, combatAction.attack_id, combatAction.has_target_pos, combatAction.target_pos);
                }
            }

            //Play the action
            if (current_skill_helper != null && current_skill_helper.current_action_pointer != null)
            {
                last_attack_id = combatAction.attack_id;
                current_skill_helper.current_action_pointer.iAttackNumber = combatAction.attack_id;
                PlayAction(current_skill_helper.current_action_pointer);
            }
            else
            {
                ResetStatus();
            }
        }

        /// <summary>
        /// The FightManager callback runs before the local OnPlaySkill, and both receive the new
        /// helper.
        /// </summary>
        SkillHelper _NewSkill(Skill skill, int id, int type, int attack_id, bool has_target_pos, Vector3 target_pos)
        {
            current_skill_helper = new SkillHelper(skill, unit, id, type, attack_id, has_target_pos, target_pos);
            if (FightManager.Instance.OnPlaySkill != null)
            {
                FightManager.Instance.OnPlaySkill(current_skill_helper);
            }

            if (OnPlaySkill != null)
            {
                OnPlaySkill(current_skill_helper);
            }

            return current_skill_helper;
        }

        /// <summary>
        /// The new helper's first action pointer must be non-null, because the loop reads it before
        /// advancing. Running out of actions yields null. OnPlaySkill callbacks are not raised on
        /// this path.
        /// </summary>
        SkillHelper _NewSkillAndAction(Skill skill, int id, int type, int attack_id , int action_baseid, bool has_target_pos, Vector3 target_pos)
        {
            current_skill_helper = new SkillHelper(skill, unit, id, type, attack_id,has_target_pos,target_pos);
            while (current_skill_helper.current_action_pointer.action.baseid != action_baseid)
            {
                current_skill_helper.SwitchToNextAction();
                if (current_skill_helper.current_action_pointer == null)
                {
                    current_skill_helper = null;
                    break;
                }
            }
            return current_skill_helper;
        }

        /// <summary>
        /// Ignored once the death state is reached.
        /// </summary>
        public void PlayDie(FrameDeathSync death)
        {
            if (current_status == ActorStatus.PlayDeath)
            {
                return;
            }

            is_dying = true;
            beginHide = false;
            // iSmallType 1 plays the crit death effect. A non-player with such an effect is
            // removed from the scene at once and plays no death animation. Otherwise "siwang2" is
            // preferred when that state exists.
            if (death.iSmallType == 1)
            {
                if (unit.critDeathVisual != null)
                {
                    VisualManager.Instance.PlayEffectBundle(transform, bones, unit.critDeathVisual, VisualType.EAction,unit.RealScale);
                    if (unit.uType != EUnitType.EPlayer)
                    {
                        DomeSceneCore.Instance.RemoveUnitImmediate(Entity.iRealId);
                        return;
                    }
                }

                death_animation = "siwang2";
                if (!Aniamtions.ContainsKey(death_animation))
                {
                    death_animation = "siwang1";
                }
            }
            else
            {
                if (unit.normalDeathVisual != null)
                {
                    VisualManager.Instance.PlayEffectBundle(transform, bones, unit.normalDeathVisual, VisualType.EAction,unit.RealScale);
                }
                death_animation = "siwang1";
            }

            // During a hit reaction the death clip waits. UpdateHit calls PlayDieAnimation when
            // the reaction chain finishes, because is_dying is set.
            if (current_status != ActorStatus.PlayHit)
            {
                PlayDieAnimation();
            }
        }

        /// <summary>
        /// Status becomes PlayDeath first, even when the clip is skipped or missing. UpdateHit
        /// passes false after the fall clip so that pose stays on screen.
        /// </summary>
        void PlayDieAnimation(bool play_animation = true)
        {
            current_status = ActorStatus.PlayDeath;
            if (play_animation)
            {
                if (!animation || death_animation == null || death_animation.Length < 1) return;
                if (death_animation == current_animation) return;

                string real_clip_name = null;
                // No weapon suffix is added, and current_real_animation receives the unsuffixed
                // key.
                string clip = death_animation.ToLower();
                current_animation = clip;
                current_real_animation = clip;
                if (animation_states.ContainsKey(clip))
                {
                    real_clip_name = animation_states[clip].clip.name;
                }
                else
                {
                    animation.Stop();
                }

                if (real_clip_name != null)
                {
                    // At normal time scale the speed is 1. Otherwise the speed becomes timeScale*5
                    // divided by the clip length. For example, a 2 s clip at timeScale 0.5 gives
                    // length 0.8 and speed 1.25.
                    float length = 1f;
                    if (Time.timeScale != 1f)
                    {
                        length = animation[real_clip_name].length / (Time.timeScale * 5f);
                    }
                    animation[real_clip_name].speed = 1.0f / length;
                    animation.wrapMode = WrapMode.Loop;
                    animation.clip = animation[real_clip_name].clip;
                    animation.Play();
                }
            }
        }

        /// <summary>
        /// Starts one combo action: it faces the target, plays the clip, sets up displacement,
        /// effects and bullet emitters, switches status to PlayAction, then raises callbacks. The
        /// target-position step below reads action_helper.skill_helper without a null check, so it
        /// needs a helper that belongs to a skill.
        /// </summary>
        public void PlayAction(ActionHelper action_helper)
        {
            current_action = action_helper;
            Action action = current_action.action;
            DomeUnitCore target = null;

            if (current_action.skill_helper != null)
            {
                // The first action of a skill, actions not triggered by time, and time-triggered
                // actions with can_turn re-aim at an enforced position or at the best FindTarget
                // result. Other time-triggered follow-ups reuse last_target without turning.
                if (current_action.action_index == 0 || action.triger_mode != ActionTriggerMode.OnTime || (action.triger_mode == ActionTriggerMode.OnTime && action.can_turn))
                {
                    if (current_action.skill_helper.enforce_target_pos)
                    {
                        unit.TurnTo(current_action.skill_helper.target_pos);
                    }
                    else
                    {
                        target = FindTarget(current_action.skill_helper.skill);
                        if (target != null)
                        {
                            current_action.skill_helper.last_target = target;
                            unit.TurnTo(target.Transform.position);
                        }
                    }
                }
                else if (action.triger_mode == ActionTriggerMode.OnTime && current_action.skill_helper.last_target != null)
                {
                    target = current_action.skill_helper.last_target;
                }
            }

            if (combatAction != null)
            {
                combatAction.currForward = Entity.Position.Forward;
                last_attack_id = combatAction.attack_id;
            }

            // An action with no clip lasts at least until its displacement ends at offset_e.
            if (action.animation == null || action.animation.Length < 1)
            {
                action.time = Mathf.Max(action.offset_e, action.time);
            }

            string animation = action.animation;
            float animation_scale = action.animation_scale;
            if (((DomeUnitCore)Entity).HasMount)
            {
                var originLength = AnimationLength(animation);
                animation = AnimationName.MOUNT_ANIMATION_NAME(animation);
                var adjustLength = AnimationLength(animation);
                // Mount clips can have a different length, so the scale is multiplied by the
                // length ratio to keep timing; both lengths are of the clips with the weapon
                // suffix that PlayAnimation plays. For example, an original of 1.2 s and a mount
                // clip of 0.8 s gives ×1.5. If the mount clip is not found, adjustLength is 0 and
                // the ratio is infinite.
                animation_scale *= originLength / adjustLength;
            }

            //播放动作
            PlayAnimation(animation, action.animation_count == 1 ? 0 : action.time, true, animation_scale);

            //播放位移动画
            if (action.offset != Vector3.zero && action.offset_e > action.offset_s)
            {
                Vector3 start_pos = transform.position;
                Vector3 dest_pos = transform.rotation * new Vector3(action.offset.x, 0, action.offset.z) + transform.position;
                RaycastHit hit;
                // An arcing move (y > 0) first casts a horizontal ray at the raised height,
                // ignoring dynamic layers. A hit shortens the destination by the controller radius
                // so the unit stops before the obstacle.
                if (action.offset.y > 0)
                {
                    Vector3 ray_end = new Vector3(dest_pos.x, transform.position.y + action.offset.y, dest_pos.z);
                    Vector3 ray_start = new Vector3(transform.position.x, ray_end.y, transform.position.z);
                    Vector3 normal = (ray_end - ray_start).normalized;
                    if (Physics.Raycast(ray_start, normal, out hit, new Vector3(action.offset.x, 0, action.offset.z).magnitude, ~Layers.LAYER_MASK_DYNAMIC))
                    {
                        dest_pos = hit.point - normal * unit.Controller.radius;
                    }
                }
                // Snaps the destination onto whatever lies below within 100 units, ignoring
                // dynamic layers.
                if (Physics.Raycast(dest_pos, Vector3.down, out hit, 100, ~Layers.LAYER_MASK_DYNAMIC))
                {
                    dest_pos = hit.point;
                }
                // The curve starts offset_s after now and lasts offset_e - offset_s, with arc
                // height offset.y.
                current_movehelper = new CurveHelper(Time.time + action.offset_s, action.offset_e - action.offset_s, start_pos, dest_pos, action.offset.y);
            }

            //播放表现
            if (ComponentConfig.ShowOtherPlayerVisualEffect || unit.uType != EUnitType.EPlayer || DomeSceneCore.Instance.LocalPlayerId == unit.iRealId)
            {
                for (int vfx_index = 0; vfx_index < action.vfx.Count; ++vfx_index)
                {
                    // A known bone name binds to that bone, a binding containing "Clone" uses
                    // "Root", and anything else uses the unit root.
                    Transform vfx_bone = transform;
                    if (bones.ContainsKey(action.vfx[vfx_index].binding))
                    {
                        vfx_bone = bones[action.vfx[vfx_index].binding];
                    }
                    else if (action.vfx[vfx_index].binding.Contains("Clone"))
                    {
                        vfx_bone = bones["Root"];
                    }
                    VisualManager.Instance.PlayVisualEffect(action_helper.skill_helper, vfx_bone, action.vfx[vfx_index], VisualType.EAction);
                }
            }

            //播放震屏表现
            VisualManager.Instance.PlayShockEffect(gameObject.transform.position, action.shock);

            //播放声音表现
            VisualManager.Instance.PlaySoundEffect(gameObject, action.sfx);

            //隐藏某个骨骼
            if (action.hide_bone != "无")
            {
                VisualManager.Instance.PlayHideEffect(gameObject, action);
            }

            // Emitters aim at the enforced position snapped to terrain, else at the target, else
            // at a point max_attack_dis ahead.
            Vector3 target_pos = Vector3.zero;
            if (current_action.skill_helper.enforce_target_pos)
            {
                target_pos = current_action.skill_helper.target_pos;
                ComponentUtils.GetTerrainPos(ref target_pos, 0f);
            }
            else if (target && target.Transform)
            {
                target_pos = target.Transform.position;
            }
            else
            {
                target_pos = current_action.skill_helper.skill.max_attack_dis * transform.forward + transform.position;
            }
            //推进
            for (int i = 0; i < action.bullet_suits.Count; ++i)
            {
                for (int j = 0; j < action.bullet_suits[i].emiters.Count; ++j)
                {
                    // Emitters with the BaseOnTarget_Follow origin rule are not triggered here.
                    if (action.bullet_suits[i].emiters[j].origin_rule == EmitOriginRule.BaseOnTarget_Follow)
                        continue;
                    BulletManager.Instance.TriggerEmiter(new EmiterHelper(action.bullet_suits[i].emiters[j], unit, action.bullet_suits[i].bullet, current_action), target, target_pos);
                }
            }

            //切换别的层
            if (action.ignore_collision)
            {
                // Layer 25 stays until ResetLayer runs, either from ResetStatus or from UpdateMove
                // once no remaining shift ignores collision.
                unit.BaseGameObject.layer = 25;
            }

            current_status = ActorStatus.PlayAction;
            if (FightManager.Instance.OnPlayAction != null)
            {
                FightManager.Instance.OnPlayAction(current_action, target);
            }
            if (Entity.AttackQueue != null)
            {
                Entity.AttackQueue.OnPlayAction(current_action);
            }
            if (OnPlayAction != null)
            {
                OnPlayAction(current_action, target);
            }
            // start_time is stamped after the callbacks, and UpdateAction measures the action's
            // time from this moment.
            current_action.start_time = Time.time;
        }

        /// <summary>
        /// Active shifts take priority over the action displacement curve.
        /// </summary>
        public void UpdateMove()
        {
            if (shift_implements.Count > 0)
            {
                bool is_any_shift_updated = false;
                for (int i = 0; i < shift_implements.Count; ++i)
                {
                    if (shift_implements[i].doUpdate(Time.deltaTime))
                    {
                        is_any_shift_updated = true;
                    }
                }
                // Finished shifts are pruned only in updates where some shift reported progress.
                // The layer returns to base when no remaining shift ignores collision.
                if (is_any_shift_updated)
                {
                    shift_implements.RemoveAll(delegate(ShiftImplement item) { return item.isDone; });
                    if (!shift_implements.Exists(delegate(ShiftImplement item){return item.shift.ignore_collision;}))
                    {
                        ResetLayer();
                    }
                }
            }
            else
            {
                if (current_movehelper != null)
                {
                    if (unit.BaseGameObject && unit.BaseGameObject.activeSelf)
                    {
                        // Velocity is passed to CharacterController.Move as this update's
                        // displacement, and only while the unit's object is active.
                        unit.Controller.Move(current_movehelper.Velocity);
                    }
                    if (current_movehelper.IsDone)
                    {
                        // The shift-end callbacks fire only if the curve finishes during a hit
                        // reaction.
                        if (current_status == ActorStatus.PlayHit)
                        {
                            if (OnShiftEnd != null)
                            {
                                OnShiftEnd(unit);
                            }
                            if (FightManager.Instance.OnShiftEnd != null)
                            {
                                FightManager.Instance.OnShiftEnd(unit);
                            }
                        }
                        current_movehelper = null;
                    }
                }
            }
        }

        /// <summary>
        /// Returns 0 unless the combat action is an AgileCombatAction. Rotate-only gives 1.
        /// Move-only gives 2 and writes the forward captured in PlayAction into dir. Both or
        /// neither give 0. dir is untouched except in the move-only case.
        /// </summary>
        public int GetCombatActionState(ref Vector3 dir)
        {
            if (combatAction == null)
            {
                return 0;
            }
            AgileCombatAction agileCombatAction = combatAction as AgileCombatAction;
            if (agileCombatAction != null)
            {
                if (combatAction.canRot)
                {
                    if (combatAction.canMove)
                        return 0;
                    else
                        return 1;
                }
                else
                {
                    if (combatAction.canMove)
                    {
                        dir = combatAction.currForward;
                        return 2;
                    }
                    else
                        return 0;
                }
            }
            return 0;
        }

        /// <summary>
        /// Each time an action's time runs out, the combo is decided: a time-triggered next action
        /// plays at once, an input-triggered one waits on the attack queue, and the end of the
        /// skill resets status.
        /// </summary>
        public void UpdateAction()
        {
            if (current_action != null)
            {
                float time_from_start = Time.time - current_action.start_time;
                if (time_from_start > current_action.action.time)
                {
                    current_action = null;
                }
            }

            if (current_action == null)
            {
                if (current_skill_helper != null)
                {
                    ActionHelper next_action = current_skill_helper.NextAction;
                    if (FightManager.Instance.OnPlayActionEnd != null)
                    {
                        FightManager.Instance.OnPlayActionEnd(current_skill_helper.current_action_pointer, next_action);
                    }
                    if (OnPlayActionEnd != null)
                    {
                        OnPlayActionEnd(current_skill_helper.current_action_pointer, next_action);
                    }
                    if (next_action != null)
                    {
                        if (next_action.action.triger_mode == ActionTriggerMode.OnTime)
                        {
                            FinishCurrCombatAction();
                            // A skippable follow-up defers to the attack queue. When the queue
                            // takes over, this method returns; when it reports nothing queued, the
                            // queue is cleared and the follow-up plays.
                            if (next_action.action.can_skip)
                            {
                                //Check attackQueue
                                if (!CheckAttackQueue(current_skill_helper.skill_id, true))
                                    return;
                            }
                            else
                            {
                                if (next_action.action.can_move)
                                {
                                    combatAction = new AgileCombatAction(unit, current_skill_helper);
                                }
                                else
                                {
                                    combatAction = new CombatAction(unit, current_skill_helper);
                                }
                                combatAction.canMove = next_action.action.can_move;
                                combatAction.canRot = next_action.action.can_rot;
                                // The combat action spans from the current frame to that frame
                                // plus action.time * 10, rounded up. For example, 0.75 s gives 8
                                // frames.
                                uint new_task_end_frame_number = (uint)(DomeSceneCore.Instance.iCurrSelfFrameNumber + Mathf.CeilToInt(next_action.action.time * 10f));
                                //计算动作的完成帧号
                                //因为该接口调用时间就是动作开始时间.所以beginframe就传DomeSceneCore.Instance.iCurrSelfFrameNumber，
                                //该接口比较麻烦略不是很方便维护。
                                unit.AttachAction(combatAction, (uint)DomeSceneCore.Instance.iCurrSelfFrameNumber, new_task_end_frame_number);
                            }
                            current_skill_helper.SwitchToNextAction();
                            current_skill_helper.current_action_pointer.iAttackNumber = last_attack_id;
                            PlayAction(current_skill_helper.current_action_pointer);
                        }
                        else 
                        {
                            // 0 parks and drops the helper before the queued attack runs. 1 parks
                            // it but keeps it current. -1 parks it and resets. Any other result
                            // changes nothing, so the end callbacks and this check repeat on the
                            // next update.
                            int next_attack_result = Entity.AttackQueue.ExistNextAttack(current_skill_helper.skill_id);
                            switch (next_attack_result)
                            {
                                case 0:
                                    {
                                        FinishCurrCombatAction();
                                        cached_skill_helper.Add(current_skill_helper);
                                        current_skill_helper = null;
                                        Entity.AttackQueue.DoNextAttack();
                                    }
                                    break;
                                case 1:
                                    {
                                        FinishCurrCombatAction();
                                        cached_skill_helper.Add(current_skill_helper);
                                        Entity.AttackQueue.DoNextAttack();
                                    }
                                    break;
                                case -1:
                                    {
                                        cached_skill_helper.Add(current_skill_helper);
                                        current_skill_helper = null;
                                        ResetStatus();
                                    }
                                    break;
                            }
                        }
                    }
                    else
                    {
                        FinishCurrCombatAction();
                        // A queued attack takes over here and this method returns. With nothing
                        // queued, the queue is cleared, the AI is told the skill finished, and the
                        // helper is dropped from the cache.
                        if (!CheckAttackQueue(current_skill_helper.skill_id))
                        {
                            return;
                        }
                        if(unit.AI != null)
                        {
                            unit.AI.FinisAttack(current_skill_helper.skill_id);
                        }
                        cached_skill_helper.Remove(current_skill_helper);
                        current_skill_helper = null;
                        ResetStatus();
                    }
                }
                else
                {
                    ResetStatus();
                }
            }
        }
        void FinishCurrCombatAction()
        {
            if (combatAction != null)
            {
                unit.FinishAction(combatAction);
                combatAction = null;
            }
        }
        /// <summary>
        /// Returns true only when no queued attack follows, after clearing the queue. 0 and 1 run
        /// the queued attack and return false; with skip_action, result 1 first steps past the next
        /// action.
        /// </summary>
        bool CheckAttackQueue(int skill_id,bool skip_action = false)
        {
            int next_attack_result = Entity.AttackQueue.ExistNextAttack(skill_id);
            switch (next_attack_result)
            {
                case 0:
                    {
                        cached_skill_helper.Add(current_skill_helper);
                        current_skill_helper = null;
                        Entity.AttackQueue.DoNextAttack();
                        return false;
                    }
                case 1:
                    {
                        if(skip_action)
                            current_skill_helper.SwitchToNextAction();
                        Entity.AttackQueue.DoNextAttack();
                        return false;
                    }
                case -1:
                default:
                    Entity.AttackQueue.Clear();
                    return true;
            }
        }

        /// <summary>
        /// cache the rim color of rim light materials
        /// </summary>
        public void ResetRimColor()
        {
            SkinnedMeshRenderer[] meshes = gameObject.GetComponentsInChildren<SkinnedMeshRenderer>();
            foreach (SkinnedMeshRenderer mesh in meshes)
            {
                foreach (Material material in mesh.materials)
                {
                    if (!material.shader.name.ToLower().Contains("rimlight"))
                        continue;
                    if (rimLightMaterial.ContainsKey(material))
                        rimLightMaterial[material] = material.GetColor("_RimColor");
                    else
                        rimLightMaterial.Add(material, material.GetColor("_RimColor"));
                }
            }
        }

        /// <summary>
        /// Ends the combat action, the shock affair and the queued attacks. It plays idle only if
        /// the status was not Free, then restores the base layer.
        /// </summary>
        public void ResetStatus()
        {
            is_dying = false;
            FinishCurrCombatAction();

            if (shockAffair != null)
            {
                unit.FinishAffair(shockAffair);
                shockAffair = null;
            }

            if (Entity.AttackQueue != null)
            {
                Entity.AttackQueue.Clear();
            }
            if (current_status != ActorStatus.Free)
            {
                PlayIdle();
                current_status = ActorStatus.Free;
            }
            ResetLayer();
        }

        public void PlayHitVisualEffect(Hit hit)
        {
            for (int i = 0; i < materials.Count; ++i)
            {
                // The rim colors are put back by Updated from rimLightMaterial 0.2 s after
                // flash_time.
                materials[i].SetColor("_RimColor", flash_color);
            }
            flash_time = Time.time;
            if (unit.hitVisual != null)
            {
                VisualManager.Instance.PlayEffectBundle(transform, bones, unit.hitVisual, VisualType.EHit, unit.RealScale);
            }
            // The unit's own hit bundle plays even for a null hit, but nothing after this point
            // does.
            if (hit == null) return;

            if (hit.visual_effect.asset != null && hit.visual_effect.asset != null && hit.visual_effect.asset.Length > 0)
            {
                Transform hit_binding = transform;
                // The two fixed binding strings and "(Clone)" bindings use the root. A named bone
                // wins next, then the spine bones. The effect is sized by twice the controller
                // radius.
                if (hit.visual_effect.binding == "无" || hit.visual_effect.binding == "不绑定")
                {
                    hit_binding = transform;
                }
                else if (bones.ContainsKey(hit.visual_effect.binding))
                {
                    hit_binding = bones[hit.visual_effect.binding];
                }
                else if (hit.visual_effect.binding.Contains("(Clone)"))
                {
                    hit_binding = transform;
                }
                else if (bones.ContainsKey("Bip001 Spine1"))
                {
                    hit_binding = bones["Bip001 Spine1"];
                }
                else if (bones.ContainsKey("Bip001 Spine"))
                {
                    hit_binding = bones["Bip001 Spine"];
                }
                VisualManager.Instance.PlayVisualEffect(null, hit_binding, hit.visual_effect, VisualType.EHit, unit.Controller.radius*2f);
            }
            VisualManager.Instance.PlaySoundEffect(gameObject, hit.sound_effect);
            VisualManager.Instance.PlayShockEffect(gameObject.transform.position, hit.shock_effect);
        }

        /// <summary>
        /// Like PlayHit, but the shifts head to dst_pos and the unit faces along hit_pos - dst_pos
        /// unless it is acting or playing a specified animation. It returns whatever displacement
        /// curve PlayAction last set, not the hit helper.
        /// </summary>
        public CurveHelper PlayShift(Hit hit, Vector3 hit_pos, Vector3 dst_pos, DomeUnitCore attacker)
        {
            if (current_status == ActorStatus.PlayDeath) return null;
            PlayHitVisualEffect(hit);
            HitHelper hit_helper = new HitHelper(hit, Time.time);
            hit_helper.unit = unit;
            if(current_status != ActorStatus.PlayAction && current_status != ActorStatus.PlaySpecifiedAnimation)
            {
                unit.TurnToDir(hit_pos - dst_pos);

            }
            float shift_time_len = 0;
            // Towers, collections, safe zones, statues and inactive objects receive only the
            // effects and callbacks.
            if (unit.uType != EUnitType.ETower && unit.uType != EUnitType.ECollection
            && unit.uType != EUnitType.ESafeZone && unit.uType != EUnitType.EStatue
            && unit.BaseGameObject && unit.BaseGameObject.activeSelf)
            {
                for (int i = 0; i < hit.shifts.Count; ++i)
                {
                    // The reaction length is the longest shift plus the follow-up clips. For
                    // example, a 0.4 s shift with a 0.6 s fall and a 0.5 s rise gives 1.5 s, so
                    // the affair spans 15 frames.
                    shift_time_len = Mathf.Max(shift_time_len, hit.shifts[i].time);
                    if (hit.shifts[i].ignore_collision)
                    {
                        unit.BaseGameObject.layer = 25;
                    }
                    ShiftImplement implement = hit.shifts[i].CreateImplemention(unit, attacker,dst_pos);
                    implement.start();
                    shift_implements.Add(implement);
                }

                if(hit.anim != HitAnim.None)
                {
                    switch (hit.anim)
                    {
                        case HitAnim.Fly:
                            {
                                PlayAnimation("fukong", 0, true, hit.anim_scale);
                                if (animation_states.ContainsKey("daodi"))
                                {
                                    shift_time_len += animation_states["daodi"].clip.length;
                                }
                                if (animation_states.ContainsKey("qishen"))
                                {
                                    shift_time_len += animation_states["qishen"].clip.length;
                                }
                                current_hithelper = hit_helper;
                                current_action = null;
                                current_status = ActorStatus.PlayHit;
                            }
                            break;
                        case HitAnim.Stiff:
                            {
                                if (!PlayAnimation("shouji2", 0, true, hit.anim_scale))
                                {
                                    PlayAnimation("shouji1", 0, true, hit.anim_scale);
                                }
                                string winbackAnimation = current_animation + "_hui";
                                if (animation_states.ContainsKey(winbackAnimation))
                                {
                                    shift_time_len += animation_states[winbackAnimation].clip.length;
                                }
                                current_hithelper = hit_helper;
                                current_action = null;
                                current_status = ActorStatus.PlayHit;
                            }
                            break;
                    }

                    Entity.AttackQueue.Clear();
                    if (shockAffair != null)
                    {
                        unit.FinishAffair(shockAffair);
                    }
                    shockAffair = new ShockAffair();
                    uint affair_begin_frame_number = (uint)DomeSceneCore.Instance.iCurrSelfFrameNumber;
                    uint affair_end_frame_number = (uint)(affair_begin_frame_number + Mathf.CeilToInt(shift_time_len * 10f));
                    unit.AttachAffair(shockAffair, affair_begin_frame_number, affair_end_frame_number);
                }
            }

            if (FightManager.Instance.OnPlayHit != null)
            {
                FightManager.Instance.OnPlayHit(hit_helper);
            }

            if (OnPlayHit != null)
            {
                OnPlayHit(hit_helper);
            }

            return current_movehelper;
        }

        /// <summary>
        /// Builds the hit record, and when triger_shifts is set and the unit type allows it, starts
        /// knockback shifts and a reaction animation with a shock affair covering its length.
        /// </summary>
        public HitHelper PlayHit(Hit hit, DomeUnitCore attacker,int attack_number, int bullet_index, Bullet bullet, Emiter emiter, bool triger_shifts = false)
        {
            if (current_status == ActorStatus.PlayDeath) return null;
            PlayHitVisualEffect(hit);
            HitHelper hit_helper = new HitHelper(hit, Time.time);
            hit_helper.unit = unit;
            hit_helper.attacker = attacker;
            hit_helper.attack_number = attack_number;
            hit_helper.bullet = bullet;
            hit_helper.emiter = emiter;
            hit_helper.bullet_index = bullet_index;
            if (!triger_shifts || unit.uType == EUnitType.ETower || unit.uType == EUnitType.ECollection || unit.uType == EUnitType.EMechansiam || unit.uType == EUnitType.ESafeZone || unit.uType == EUnitType.EStatue)
            {
                //不触发击退,防止ai状态对于大量不规则效果的怪物影响
            }
            else
            {
                // A hit landing on an airborne unit that is already reacting, with shifts still
                // running, is copied and forced to Fly so the unit stays in the air; the copy
                // leaves the shared Hit unchanged.
                HitHelper previous_hit = null;
                if (current_status == ActorStatus.PlayHit && current_hithelper != null)
                {
                    previous_hit = current_hithelper;
                }

                // With no attacker transform the turn direction defaults to Vector3.one; acting
                // units keep their facing.
                Vector3 fromDir = Vector3.one;
                if(attacker && attacker.Transform != null)
                {
                    fromDir = new Vector3(attacker.Transform.position.x - transform.position.x, 0, attacker.Transform.position.z - transform.position.z);
                }

                switch (current_status)
                {
                    case ActorStatus.Free:
                        unit.TurnToDir(fromDir);
                        break;
                    case ActorStatus.PlayAction:
                        break;
                    case ActorStatus.PlayDeath:
                        return null;
                    case ActorStatus.PlayHit:
                        if (previous_hit != null && !unit.Controller.isGrounded && shift_implements.Count > 0)
                        {
                            hit_helper.hit = new Hit(hit_helper.hit);
                            hit_helper.hit.anim = HitAnim.Fly;
                        }
                        else
                        {
                            unit.TurnToDir(fromDir);
                        }
                        break;
                }

                hit_helper.triger_shift = true;
                hit_helper.shift_start = transform.position;
                float shift_time_len = 0;
                for (int i = 0; i < hit.shifts.Count; ++i)
                {
                    shift_time_len = Mathf.Max(shift_time_len, hit.shifts[i].time);
                    if (hit.shifts[i].ignore_collision)
                    {
                        unit.BaseGameObject.layer = 25;
                    }
                    ShiftImplement implement = hit.shifts[i].CreateImplemention(unit, hit_helper.attacker);
                    implement.start();
                    // shift_end holds the target of the last shift created.
                    hit_helper.shift_end = implement.target;
                    shift_implements.Add(implement);
                }

                // This test reads the original hit, so a None hit converted to Fly above still
                // plays no reaction animation.
                if (hit.anim != HitAnim.None)
                {
                    switch (hit_helper.hit.anim)
                    {
                        case HitAnim.Fly:
                            {
                                PlayAnimation("fukong", 0, true, hit_helper.hit.anim_scale);
                                if (animation_states.ContainsKey("daodi"))
                                {
                                    shift_time_len += animation_states["daodi"].clip.length;
                                }
                                if (animation_states.ContainsKey("qishen"))
                                {
                                    shift_time_len += animation_states["qishen"].clip.length;
                                }
                                current_hithelper = hit_helper;
                                current_action = null;
                                current_status = ActorStatus.PlayHit;
                            }
                            break;
                        case HitAnim.Stiff:
                            {
                                if (!PlayAnimation("shouji2", 0, true, hit_helper.hit.anim_scale))
                                {
                                    PlayAnimation("shouji1", 0, true, hit_helper.hit.anim_scale);
                                }
                                string winback = current_animation + "_hui";
                                if (animation_states.ContainsKey(winback))
                                {
                                    shift_time_len += animation_states[winback].clip.length;
                                }
                                current_hithelper = hit_helper;
                                current_action = null;
                                current_status = ActorStatus.PlayHit;
                            }
                            break;
                    }

                    unit.AttackQueue.Clear();
                    if (shockAffair != null)
                    {
                        unit.FinishAffair(shockAffair);
                    }
                    shockAffair = new ShockAffair();
                    uint affair_begin_frame_number = (uint)DomeSceneCore.Instance.iCurrSelfFrameNumber;
                    uint affair_end_frame_number = (uint)(affair_begin_frame_number + Mathf.CeilToInt(shift_time_len * 10f));
                    unit.AttachAffair(shockAffair, affair_begin_frame_number, affair_end_frame_number);
                }
            }

            if (FightManager.Instance.OnPlayHit != null)
            {
                FightManager.Instance.OnPlayHit(hit_helper);
            }

            if (OnPlayHit != null)
            {
                OnPlayHit(hit_helper);
            }

            return hit_helper;
        }
        /// <summary>
        /// Moves through the reaction clips. Fly goes from "fukong" to "daodi" to "qishen". Stiff
        /// goes from "shouji*" to its "_hui" clip. Each chain ends in ResetStatus, or in the death
        /// clip when is_dying is set.
        /// </summary>
        public void UpdateHit()
        {
            if (current_hithelper == null || !animation) return;
            switch (current_hithelper.hit.anim)
            {
                case HitAnim.Fly:
                    // While shifts run, landing switches to "daodi". Repeat calls do not restart
                    // it, because PlayAnimation skips the clip already playing. In the air, a
                    // finished "fukong" becomes "xialuo" played once.
                    if (shift_implements.Count < 1)
                    {
                        switch (current_animation)
                        {
                            case "fukong":
                                if (!animation.isPlaying)
                                {
                                    PlayAnimation("daodi");
                                }
                                break;
                            case "daodi":
                                if (!animation.isPlaying)
                                {
                                    // A dying unit keeps the fall pose: PlayDieAnimation(false)
                                    // sets the death status without changing the clip.
                                    if (is_dying)
                                    {
                                        PlayDieAnimation(false);
                                    }
                                    else
                                    {
                                        PlayAnimation("qishen");
                                    }
                                }
                                break;
                            case "xialuo":
                                PlayAnimation("daodi");
                                break;
                            case "qishen":
                                {
                                    if (!animation.isPlaying)
                                    {
                                        ResetStatus();
                                    }
                                }
                                break;
                            default:
                                if (is_dying)
                                {
                                    PlayDieAnimation(false);
                                }
                                else
                                {
                                    ResetStatus();
                                }
                                break;
                        }
                    }
                    else if (unit.Controller.isGrounded)
                    {
                        PlayAnimation("daodi");
                    }
                    else
                    {
                        if(!animation.isPlaying)
                        {
                            switch (current_animation)
                            {
                                case "fukong":
                                    PlayAnimation("xialuo",-1);
                                    break;
                            }
                        }
                    }
                    break;
                case HitAnim.Stiff:
                    if (shift_implements.Count < 1)
                    {
                        // "shouji2" is followed by "shouji2_hui" when that state exists. A missing
                        // follow-up or a finished one resets status.
                        if (current_animation.Contains("shouji"))
                        {
                            if (!animation.isPlaying)
                            {
                                if (is_dying)
                                {
                                    PlayDieAnimation();
                                    return;
                                }
                                if (!current_animation.Contains("hui"))
                                {
                                    if (!PlayAnimation(current_animation + "_hui"))
                                        ResetStatus(); ;
                                }
                                else
                                {
                                    ResetStatus();
                                }
                            }
                        }
                        else
                        {
                            if (is_dying)
                            {
                                PlayDieAnimation();
                            }
                            else
                            {
                                ResetStatus();
                            }
                        }
                    }
                    break;
                case HitAnim.None:
                    if (shift_implements.Count < 1)
                    {
                        if (is_dying)
                        {
                            PlayDieAnimation();
                        }
                        else
                        {
                            ResetStatus();
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Waits until playback stops. Players stay in the scene. Other units start Hide once and
        /// wait; if Hide returns false they are removed at once. Nothing more happens here after
        /// beginHide is set.
        /// </summary>
        public void UpdateDie(DomeSceneCore scene)
        {
            if (animation == null || !animation.isPlaying)
            {
                if (unit.uType == EUnitType.EPlayer) return;
                if (!beginHide)
                {
                    if (Entity is DomeUnitCore && unit.Hide(true, 0f, 1, true))
                    {
                        beginHide = true;
                        return;
                    }
                    DomeSceneCore.Instance.RemoveUnit(Entity.iRealId);
                }
            }
        }

        #region DomeSceneUpdateEvent
        /// <summary>
        /// Order each update: freeze counter, flash restore, shift or displacement motion, then the
        /// status handler.
        /// </summary>
        public void Updated(DomeSceneCore scene)
        {
            if (!unit.Controller) return;
            switch (is_anim_freezing)
            {
                case 0:
                    break;
                case 3:
                    animation.Stop();
                    break;
                default:
                    ++is_anim_freezing;
                    break;
            }

            if (flash_time != -1 && Time.time - flash_time > 0.2f)
            {
                foreach (KeyValuePair<Material, Color> item in rimLightMaterial)
                {
                    item.Key.SetColor("_RimColor", item.Value);
                }
                flash_time = -1;
            }
            UpdateMove();
            switch (current_status)
            {
                case ActorStatus.PlayAction:
                    UpdateAction();
                    // Gravity applies only in PlayAction with a current action whose offset has no
                    // height; arcing actions leave vertical motion to their curve. Every other
                    // status returns without gravity.
                    if ((current_action) && current_action.action != null && current_action.action.offset.y == 0)
                        break;
                    else
                        return;
                case ActorStatus.PlayHit:
                    UpdateHit();
                    return;
                case ActorStatus.PlayDeath:
                    UpdateDie(scene);
                    return;
                case ActorStatus.PlaySpecifiedAnimation:
                    UpdateSpecifiedAnimation();
                    return;
                default:
                    ModifyShadow();
                    return;
            }

            if (unit.uType != EUnitType.ETower && unit.uType != EUnitType.ECollection
                 && unit.uType != EUnitType.ESafeZone && unit.uType != EUnitType.EStatue
                 && unit.BaseGameObject && unit.BaseGameObject.activeSelf && !unit.Controller.isGrounded)
            {
                // Velocity grows by g*dt and moves by v*dt. For example, at dt 0.02 the first step
                // gives v = -1.96 and a move of -0.0392.
                gravity_volecity = gravity_volecity + gravity * Time.deltaTime;
                unit.Controller.Move(gravity_volecity * Time.deltaTime);
                ModifyShadow();
            }
            else
            {
                gravity_volecity = Vector3.zero;
                
            }
            
        }
		
		#endregion
        
        /// <summary>
        /// The end callback runs once and is cleared before ResetStatus plays idle. Without an
        /// Animation component the state never ends here.
        /// </summary>
        public void UpdateSpecifiedAnimation()
        {
            if (animation)
            {
                if (!animation.isPlaying)
                {
                    if (OnPlaySpecifiedAnimationEnd != null)
                    {
                        OnPlaySpecifiedAnimationEnd();
                        OnPlaySpecifiedAnimationEnd = null;
                    }
                    ResetStatus();
                }
            }
        }

        public void ModifyShadow()
        {
            if (shadow == null || shadowRender == null)
                return;

            // Skipped while a role transparency transition is still running.
            if (Entity.RoleTransparent != null && Entity.RoleTransparent.Status != RoleTransparentStatus.Finish)
                return;

            // Grounded units, or an inactive shadow, get the fixed height 0.056 and full alpha.
            if (unit.Controller.isGrounded || !shadow.activeSelf)
            {
                shadow.transform.localPosition = new Vector3(0, 0.056f, 0);
                Color c = shadowRender.material.GetColor("_TintColor");
                c.a = SHADOW_ALPHA;
                shadowRender.material.SetColor("_TintColor", c);
            }
            else
            {
                float groundOffset = 0;
                ray.origin = transform.position;
                ray.direction = -Vector3.up;
                RaycastHit hitInfo;
                // groundOffset is negative when ground lies below. A miss leaves 0, giving full
                // alpha at the feet.
                if (Physics.Raycast(ray, out hitInfo))
                {
                    groundOffset = hitInfo.point.y - transform.position.y;
                }
                shadow.transform.localPosition = new Vector3(0, 0.056f + groundOffset, 0);
                Color c = shadowRender.material.GetColor("_TintColor");
                // Alpha drops by 0.2 per unit of height, clamped to [0, SHADOW_ALPHA]: 1 unit up
                // gives 0.35, and 2.75 units or more gives 0.
                c.a = SHADOW_ALPHA - Mathf.Abs(groundOffset) / 5;
                c.a = Mathf.Clamp(c.a, 0, SHADOW_ALPHA);
                shadowRender.material.SetColor("_TintColor", c);
            }
        }
    }
}
