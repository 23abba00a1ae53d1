using System.Collections.Generic;
using UnityEngine;
using ComponentEngine.Extend;

namespace ComponentEngine
{
    /// <summary>
    /// 子弹管理器: runs the emitters that actions trigger and the bullets they fire. A bullet moves
    /// along its path, tests its collision against FightManager.Actors, and lands its hit on each
    /// unit it finds: the hit reaction through ActionComponent.PlayHit, then the hit's elems on
    /// the unit's CombatPartComponent. DomeSceneCore makes the one instance in its static
    /// constructor and runs it from its LateUpdate.
    /// </summary>
    public class BulletManager
    {
        private static BulletManager instance;

        private List<EmiterHelper> emiters = new List<EmiterHelper>();
        private List<BulletHelper> bullets = new List<BulletHelper>();

        public BulletManager()
        {
            instance = this;
        }

        public static BulletManager Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// Starts an emitter now. target (may be null) and targetPos are what it aims at; a static
        /// emitter takes its place here, a following one at each shot.
        /// </summary>
        public void TriggerEmiter(EmiterHelper emiter_helper, DomeUnitCore target, Vector3 targetPos)
        {
            emiter_helper.target = target;
            emiter_helper.target_pos = targetPos;
            emiter_helper.start_time = Time.time;
            emiter_helper.emitted = 0;
            if (!emiter_helper.has_origin && (emiter_helper.emiter.origin_rule == EmitOriginRule.BaseOnSelf_Static || emiter_helper.emiter.origin_rule == EmitOriginRule.BaseOnTarget_Static))
            {
                Origin(emiter_helper, out emiter_helper.origin_pos, out emiter_helper.origin_rot);
                emiter_helper.has_origin = true;
            }
            emiters.Add(emiter_helper);
        }

        /// <summary>
        /// Stops the emitters of unit's attack attack_id and takes away the bullets they fired.
        /// </summary>
        public void InterruptEmiter(DomeUnitCore unit, int attack_id)
        {
            emiters.RemoveAll(delegate(EmiterHelper item) { return item.master == unit && item.attack_id == attack_id; });
            for (int i = 0; i < bullets.Count; ++i)
            {
                if (bullets[i].master == unit && bullets[i].emiter_helper.attack_id == attack_id)
                {
                    EndBullet(bullets[i], false);
                }
            }
            // Ended bullets leave the list in LateUpdate, which may be what is running now (a hit
            // that interrupts its target's attack).
        }

        public void Free()
        {
            for (int i = 0; i < bullets.Count; ++i)
            {
                EndBullet(bullets[i], false);
            }
            bullets.Clear();
            emiters.Clear();
        }

        public void LateUpdate()
        {
            // Emitters first, so a bullet fired this frame moves and tests its collision at once.
            // Follow-up suits of bullets that end below add emitters that start next frame.
            for (int i = 0; i < emiters.Count; ++i)
            {
                EmiterHelper emiter_helper = emiters[i];
                if (!emiter_helper.master || !emiter_helper.master.Transform)
                {
                    emiter_helper.emitted = emiter_helper.emiter.emit_count;
                    continue;
                }
                float time_from_start = Time.time - emiter_helper.start_time;
                while (emiter_helper.emitted < emiter_helper.emiter.emit_count
                    && time_from_start >= emiter_helper.emiter.emit_time + emiter_helper.emitted * emiter_helper.emiter.emit_interval)
                {
                    Fire(emiter_helper, emiter_helper.emitted);
                    ++emiter_helper.emitted;
                }
            }
            emiters.RemoveAll(delegate(EmiterHelper item) { return item.emitted >= item.emiter.emit_count; });

            int count = bullets.Count;
            for (int i = 0; i < count; ++i)
            {
                UpdateBullet(bullets[i]);
            }
            bullets.RemoveAll(delegate(BulletHelper item) { return item.is_done; });
        }

        /// <summary>
        /// Where the emitter stands and how it faces: its bone on the master (or the target's
        /// place) moved by emiter_offset in the master's facing, turned by emiter_rot.
        /// </summary>
        void Origin(EmiterHelper emiter_helper, out Vector3 pos, out Quaternion rot)
        {
            if (emiter_helper.has_origin)
            {
                pos = emiter_helper.origin_pos;
                rot = emiter_helper.origin_rot;
                return;
            }
            Emiter emiter = emiter_helper.emiter;
            Transform master = emiter_helper.master.Transform;
            rot = master.rotation * Quaternion.Euler(emiter.emiter_rot);
            switch (emiter.origin_rule)
            {
                case EmitOriginRule.BaseOnTarget_Follow:
                case EmitOriginRule.BaseOnTarget_Static:
                    {
                        Vector3 target_pos = emiter_helper.target_pos;
                        if (emiter.origin_rule == EmitOriginRule.BaseOnTarget_Follow && emiter_helper.target && emiter_helper.target.Transform)
                        {
                            target_pos = emiter_helper.target.Transform.position;
                        }
                        pos = target_pos + master.rotation * emiter.emiter_offset;
                    }
                    break;
                default:
                    {
                        Transform bone = master;
                        if (emiter.emiter_binding != null && emiter_helper.master.Action != null && emiter_helper.master.Action.Bones.ContainsKey(emiter.emiter_binding))
                        {
                            bone = emiter_helper.master.Action.Bones[emiter.emiter_binding];
                        }
                        pos = bone.position + master.rotation * emiter.emiter_offset;
                    }
                    break;
            }
        }

        /// <summary>
        /// Fires bullet number index of the emitter. Spread places the emit_count bullets evenly
        /// across the shape (a lone bullet in the middle), Random anywhere in it. A Square shape is
        /// width across and length forward; a Circular one lies between start_radius and
        /// end_radius within fan_angle, each bullet heading outwards.
        /// </summary>
        void Fire(EmiterHelper emiter_helper, int index)
        {
            Emiter emiter = emiter_helper.emiter;
            Bullet bullet = emiter_helper.bullet;
            Vector3 origin;
            Quaternion rot;
            Origin(emiter_helper, out origin, out rot);

            float fraction = emiter.emit_count > 1 ? index / (emiter.emit_count - 1f) : 0.5f;
            float angle = 0;
            Vector3 local;
            if (emiter.shape == EmitShape.Circular)
            {
                float radius;
                if (emiter.mode == EmitMode.Spread)
                {
                    angle = (fraction - 0.5f) * emiter.fan_angle;
                    radius = (emiter.start_radius + emiter.end_radius) * 0.5f;
                }
                else
                {
                    angle = (Random.value - 0.5f) * emiter.fan_angle;
                    radius = emiter.start_radius + Random.value * (emiter.end_radius - emiter.start_radius);
                }
                local = Quaternion.Euler(0, angle, 0) * Vector3.forward * radius;
            }
            else
            {
                if (emiter.mode == EmitMode.Spread)
                {
                    local = new Vector3((fraction - 0.5f) * emiter.width, 0, 0);
                }
                else
                {
                    local = new Vector3((Random.value - 0.5f) * emiter.width, 0, (Random.value - 0.5f) * emiter.length);
                }
            }

            Vector3 emit_dir = emiter.emit_dir == Vector3.zero ? Vector3.forward : emiter.emit_dir.normalized;
            Quaternion bullet_rot = rot * Quaternion.Euler(0, angle, 0);
            Vector3 dir = bullet_rot * emit_dir;
            if (bullet.path.dir != Vector3.zero)
            {
                dir = bullet_rot * bullet.path.dir.normalized;
            }

            BulletHelper bullet_helper = new BulletHelper(bullet, emiter_helper, index);
            bullet_helper.gameObject = new GameObject(bullet.name);
            bullet_helper.transform.position = origin + rot * local;
            Vector3 flat_dir = new Vector3(dir.x, 0, dir.z);
            bullet_helper.transform.rotation = flat_dir.sqrMagnitude > 0.0001f ? Quaternion.LookRotation(flat_dir) : bullet_rot;
            bullet_helper.start_time = Time.time;
            bullet_helper.start_pos = bullet_helper.transform.position;
            bullet_helper.direction = dir.normalized;
            Transform master = emiter_helper.master.Transform;
            bullet_helper.master_offset = Quaternion.Inverse(master.rotation) * (bullet_helper.start_pos - master.position);
            bullet_helper.master_rot = Quaternion.Inverse(master.rotation) * bullet_helper.transform.rotation;
            bullets.Add(bullet_helper);

            VisualManager.Instance.PlayVisualEffect(emiter_helper.skill_helper, bullet_helper.transform, bullet.warn_effect, VisualType.EAction);
            VisualManager.Instance.PlayVisualEffect(emiter_helper.skill_helper, bullet_helper.transform, bullet.visual_effect, VisualType.EAction);
            VisualManager.Instance.PlaySoundEffect(bullet_helper.gameObject, bullet.sound);
            VisualManager.Instance.PlayShockEffect(bullet_helper.start_pos, bullet.shock);

            if (FightManager.Instance.OnEmitBullet != null)
            {
                FightManager.Instance.OnEmitBullet(bullet_helper);
            }
        }

        /// <summary>
        /// Moves the bullet, tests its collision and ends it. Collision tests start at the
        /// collision's start_time and repeat every frame until one finds somebody; after a test
        /// that hit, the next waits detecte_interval, up to max_detecte_count hitting tests (0 or
        /// less: no limit). A flying bullet (Line, AutoTrack) ends when its tests are used up;
        /// every bullet ends after valid_time and then fires its follow-up suit.
        /// </summary>
        void UpdateBullet(BulletHelper bullet_helper)
        {
            if (bullet_helper.is_done)
                return;
            if (!bullet_helper.gameObject)
            {
                bullet_helper.is_done = true;
                return;
            }
            Bullet bullet = bullet_helper.bullet;
            float time_from_start = Time.time - bullet_helper.start_time;
            Move(bullet_helper, time_from_start);

            Collision collision = bullet.collision;
            bool used_up = collision.max_detecte_count > 0 && bullet_helper.detect_count >= collision.max_detecte_count;
            if (!used_up && time_from_start >= collision.start_time
                && (bullet_helper.detect_count == 0 || Time.time - bullet_helper.last_detect_time >= collision.detecte_interval))
            {
                if (Detect(bullet_helper) > 0)
                {
                    ++bullet_helper.detect_count;
                    bullet_helper.last_detect_time = Time.time;
                    used_up = collision.max_detecte_count > 0 && bullet_helper.detect_count >= collision.max_detecte_count;
                }
            }

            bool flying = bullet.path.type == PathType.Line || bullet.path.type == PathType.AutoTrack;
            if (time_from_start >= bullet.valid_time || (used_up && flying))
            {
                EndBullet(bullet_helper, true);
            }
        }

        /// <summary>
        /// MasterBased keeps the bullet where it sat on its master; Static leaves it; Line flies
        /// straight at path.speed, arcing up to path.height over valid_time (a parabola); AutoTrack
        /// flies at path.speed turning at most turn_speed degrees a second towards the target (any
        /// amount when turn_speed is 0 or less).
        /// </summary>
        void Move(BulletHelper bullet_helper, float time_from_start)
        {
            Bullet bullet = bullet_helper.bullet;
            Transform trans = bullet_helper.transform;
            DomeUnitCore master = bullet_helper.master;
            switch (bullet.path.type)
            {
                case PathType.MasterBased:
                    if (master && master.Transform)
                    {
                        trans.position = master.Transform.position + master.Transform.rotation * bullet_helper.master_offset;
                        trans.rotation = master.Transform.rotation * bullet_helper.master_rot;
                    }
                    break;
                case PathType.Line:
                    {
                        Vector3 pos = bullet_helper.start_pos + bullet_helper.direction * bullet.path.speed * time_from_start;
                        if (bullet.path.height != 0 && bullet.valid_time > 0)
                        {
                            float progress = Mathf.Clamp01(time_from_start / bullet.valid_time);
                            pos.y += 4f * bullet.path.height * progress * (1f - progress);
                        }
                        trans.position = pos;
                    }
                    break;
                case PathType.AutoTrack:
                    {
                        DomeUnitCore target = bullet_helper.emiter_helper.target;
                        if (target && target.Transform && !target.IsDead)
                        {
                            Vector3 aim = target.Transform.position;
                            if (target.Controller)
                                aim.y += target.Controller.height * 0.5f;
                            Vector3 want = aim - trans.position;
                            if (want.sqrMagnitude > 0.0001f)
                            {
                                want.Normalize();
                                float angle = Vector3.Angle(bullet_helper.direction, want);
                                float max_turn = bullet.path.turn_speed * Time.deltaTime;
                                float step = (bullet.path.turn_speed <= 0 || angle <= max_turn) ? 1f : max_turn / angle;
                                bullet_helper.direction = (bullet_helper.direction + (want - bullet_helper.direction) * step).normalized;
                            }
                        }
                        trans.position = trans.position + bullet_helper.direction * bullet.path.speed * Time.deltaTime;
                        Vector3 flat_dir = new Vector3(bullet_helper.direction.x, 0, bullet_helper.direction.z);
                        if (flat_dir.sqrMagnitude > 0.0001f)
                            trans.rotation = Quaternion.LookRotation(flat_dir);
                    }
                    break;
            }
        }

        /// <summary>
        /// One collision test: lands the hit on every unit of the bullet's target kind that the
        /// collision finds, at most max_collide_count of them (-1: all). Returns how many it hit.
        /// </summary>
        int Detect(BulletHelper bullet_helper)
        {
            Bullet bullet = bullet_helper.bullet;
            DomeUnitCore master = bullet_helper.master;
            // A copy, because a hit can take units out of Actors (an elem hiding them, a death).
            List<DomeUnitCore> actors = new List<DomeUnitCore>(FightManager.Instance.Actors);
            int hits = 0;
            for (int i = 0; i < actors.Count; ++i)
            {
                if (bullet.collision.max_collide_count > 0 && hits >= bullet.collision.max_collide_count)
                    break;
                DomeUnitCore unit = actors[i];
                if (unit == null || unit.IsDead || unit.CombatPart == null || !unit.Controller)
                    continue;
                if (!unit.BaseGameObject || !unit.BaseGameObject.activeSelf)
                    continue;
                if (!IsTarget(bullet.target, master, unit))
                    continue;
                if (!Collision.Detect(bullet_helper.transform, bullet.collision, unit.Controller))
                    continue;
                HitUnit(bullet_helper, unit);
                ++hits;
            }
            return hits;
        }

        /// <summary>
        /// Units count as one side when they share a camp, or a positive team id. A master in a
        /// safe zone hits no players or pets as enemies, as in ActionComponent's aiming.
        /// </summary>
        bool IsTarget(BulletTarget target, DomeUnitCore master, DomeUnitCore unit)
        {
            bool same_side = unit.bCamp == master.bCamp || (master.iTeamId > 0 && master.iTeamId == unit.iTeamId);
            switch (target)
            {
                case BulletTarget.Self:
                    return unit == master;
                case BulletTarget.Team:
                    return unit == master || same_side;
                case BulletTarget.Mate:
                    return unit != master && same_side;
                default:
                    if (unit == master || same_side)
                        return false;
                    if (master.IsInSafeZone && (unit.uType == EUnitType.EPlayer || unit.uType == EUnitType.EPet))
                        return false;
                    return true;
            }
        }

        /// <summary>
        /// A unit that parries the bullet takes its parried hit instead. The hit pushes the unit
        /// only when DomeSceneCore.TrigerLocalShiftsElems allows (its armour is broken, or it is
        /// the master's own bullet); its elems land either way.
        /// </summary>
        void HitUnit(BulletHelper bullet_helper, DomeUnitCore unit)
        {
            EmiterHelper emiter_helper = bullet_helper.emiter_helper;
            DomeUnitCore master = bullet_helper.master;
            SkillHelper skill = emiter_helper.skill_helper;
            Hit hit = bullet_helper.bullet.hit;
            if (unit != master && ParryShieldElemImplement.Parry(unit, master, skill != null ? skill.skill_type : 0))
            {
                hit = bullet_helper.bullet.parried;
            }
            bool triger_shifts = DomeSceneCore.Instance.TrigerLocalShiftsElems(bullet_helper.bullet, master, unit);
            HitHelper hit_helper = unit.Action.PlayHit(hit, master, emiter_helper.attack_id, bullet_helper.bullet_index, bullet_helper.bullet, emiter_helper.emiter, triger_shifts);
            if (hit_helper == null)
                return;
            uint frame = (uint)DomeSceneCore.Instance.iCurrSelfFrameNumber;
            for (int i = 0; i < hit.elems.Count; ++i)
            {
                if (!hit.elems[i])
                    continue;
                ElemImplement implement = hit.elems[i].CreateImplemention(frame, master, unit, skill, bullet_helper.bullet);
                if (implement)
                {
                    unit.CombatPart.ElemModify(implement, true);
                }
            }
        }

        /// <summary>
        /// Takes the bullet away; with follow set, its follow-up suit is fired from where it ended.
        /// </summary>
        void EndBullet(BulletHelper bullet_helper, bool follow)
        {
            if (bullet_helper.is_done)
                return;
            bullet_helper.is_done = true;
            BulletSuit extra = bullet_helper.bullet.extra_bullet_suit;
            if (follow && extra != null && extra.bullet != null && bullet_helper.gameObject)
            {
                EmiterHelper emiter_helper = bullet_helper.emiter_helper;
                for (int i = 0; i < extra.emiters.Count; ++i)
                {
                    EmiterHelper extra_helper = new EmiterHelper(extra.emiters[i], emiter_helper.master, extra.bullet, emiter_helper.action_helper);
                    extra_helper.has_origin = true;
                    extra_helper.origin_pos = bullet_helper.transform.position;
                    extra_helper.origin_rot = bullet_helper.transform.rotation;
                    TriggerEmiter(extra_helper, emiter_helper.target, emiter_helper.target_pos);
                }
            }
            if (bullet_helper.gameObject)
            {
                Object.Destroy(bullet_helper.gameObject);
            }
        }
    }
}
