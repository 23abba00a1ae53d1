/*
 * Defines the serializable data for a skill. An Action holds animation and movement settings plus
 * groups of bullets. Each Bullet carries effects, a BulletPath, a Collision shape and two Hit
 * outcomes, and each Hit holds lists of polymorphic effect elements and shift objects. Most data
 * classes have copy constructors that rebuild nested objects, so an edited copy leaves its source
 * alone. Hit turns its polymorphic lists into one-field-per-type wrappers for Unity serialization,
 * and BaseElem lists its derived types for XmlSerializer; a new element type needs both updated.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Xml.Serialization;

using ComponentEngine.Extend;
using System.Linq;
using ComponentEngine;

/// <summary>
/// A skill step: timing, animation, movement flags, effects and the bullet suits it fires. Its
/// effects and suits are reference objects, so duplicate an Action with the copy constructor rather
/// than by assignment.
/// </summary>
[Serializable]
public class Action
{
    public string name = string.Empty;
    public int baseid = 1;

    public string animation = string.Empty;

    public float animation_count = 1;

    public float animation_scale = 1;

    public float time = 0;

    public bool can_move;

    public bool can_rot;

    public ActionTriggerMode triger_mode;

    public float click_valid_time;

    public bool can_turn = false;

    public bool can_skip = false;

    public float offset_s = 0;

    public float offset_e = 0;

    public Vector3 offset = new Vector3();

    public float move_speed = 5;

    public float interrupt = -1;

    public List<VisualEffect> vfx = new List<VisualEffect>();

    public SoundEffect sfx = new SoundEffect();

    public ShockEffect shock = new ShockEffect();

    public bool ignore_collision = false;

    public List<BulletSuit> bullet_suits = new List<BulletSuit>();

    public string function;

    public string hide_bone = "无";

    public float hide_bone_start = 0;

    public float hide_bone_time = 0;

    public Action()
    {
        // action_counter is static and shared by every Action, so each default-built Action gets
        // the next number in its name, and the counter only grows. XmlSerializer also creates
        // objects through this constructor, so loading advances the counter before any stored name
        // replaces the default.
        name = string.Format("动作{0}", ++action_counter);
    }

    public Action(string name)
    {
        // Unlike the parameterless constructor, this one leaves action_counter untouched.
        this.name = name;
    }

    /// <summary>
    /// Deep copy: value fields and the offset struct are copied directly, while each VisualEffect,
    /// the sound and shock effects and every BulletSuit are rebuilt through their own copy
    /// constructors. The copy's lists therefore share no elements with the source, and the counter
    /// is not advanced.
    /// </summary>
    public Action(Action source)
    {
        name = source.name;
        baseid = source.baseid;
        animation = source.animation;
        animation_count = source.animation_count;
        animation_scale = source.animation_scale;

        time = source.time;
        can_move = source.can_move;
        can_rot = source.can_rot;
        triger_mode = source.triger_mode;
        click_valid_time = source.click_valid_time;
        can_turn = source.can_turn;
        can_skip = source.can_skip;
        ignore_collision = source.ignore_collision;

        move_speed = source.move_speed;
        interrupt = source.interrupt;

        for (int i = 0; i < source.vfx.Count; ++i)
        {
            vfx.Add(new VisualEffect(source.vfx[i]));
        }

        sfx = new SoundEffect(source.sfx);
        shock = new ShockEffect(source.shock);

        offset_s = source.offset_s;
        offset_e = source.offset_e;
        offset = source.offset;
        function = source.function;

        bullet_suits.Clear();
        for (int i = 0; i < source.bullet_suits.Count; ++i)
        {
            bullet_suits.Add(new BulletSuit(source.bullet_suits[i]));
        }
        hide_bone = source.hide_bone;
        hide_bone_start = source.hide_bone_start;
        hide_bone_time = source.hide_bone_time;
    }

    /// <summary>
    /// These two dictionaries are inverses: one turns a trigger mode into a display label and the
    /// other turns a label back into a mode. A new ActionTriggerMode must go into both, or indexing
    /// by it in one direction throws KeyNotFoundException.
    /// </summary>
    public static Dictionary<ActionTriggerMode, string> ActTrigerModeDic = new Dictionary<ActionTriggerMode, string>()
    {
        {ActionTriggerMode.Auto,  "自动"},
        {ActionTriggerMode.Click, "再次点击"},
    };
    public static Dictionary<string, ActionTriggerMode> ActTrigerModeMap = new Dictionary<string, ActionTriggerMode>()
    {
        {"自动",     ActionTriggerMode.Auto},
        {"再次点击", ActionTriggerMode.Click},
    };

    /// <summary>
    /// Write-only shortcut that puts the emitter list into the first bullet suit, creating that
    /// suit when the list is empty; later suits are never reached, and reading goes through
    /// bullet_suits. Setting emiters and then bullet on an empty Action fills one shared suit, not
    /// two.
    /// </summary>
    public List<Emiter> emiters
    {
        set
        {
            if (bullet_suits.Count < 1)
            {
                bullet_suits.Add(new BulletSuit());
            }
            bullet_suits[0].emiters = value;
        }
    }
    /// <summary>
    /// Same rule as emiters: the value lands in bullet_suits[0], which is created on demand.
    /// </summary>
    public Bullet bullet
    {
        set
        {
            if (bullet_suits.Count < 1)
            {
                bullet_suits.Add(new BulletSuit());
            }
            bullet_suits[0].bullet = value;
        }
    }

    public static int action_counter = 0;
}
/// <summary>
/// 发射器
/// </summary>
[Serializable]
public class Emiter
{
    /// <summary>
    /// Takes the next number from the static emiter_count for its default name, so every default
    /// construction advances the shared count, including one made by XmlSerializer.
    /// </summary>
    public Emiter()
    {
        name = string.Format("发射器{0}", ++emiter_count);
    }

    /// <summary>
    /// Field-by-field copy; every field is a value type, string or enum, so nothing is shared with
    /// the source, and emiter_count is not advanced.
    /// </summary>
    public Emiter(Emiter souce)
    {
        name = souce.name;
        emit_time = souce.emit_time;
        origin_rule = souce.origin_rule;
        emiter_binding = souce.emiter_binding;
        emiter_offset = souce.emiter_offset;
        emiter_rot = souce.emiter_rot;
        emit_dir = souce.emit_dir;
        emit_count = souce.emit_count;
        emit_interval = souce.emit_interval;
        shape = souce.shape;
        baseid = souce.baseid;
        width = souce.width;
        length = souce.length;
        start_radius = souce.start_radius;
        end_radius = souce.end_radius;
        fan_angle = souce.fan_angle;
        mode = souce.mode;
    }

    public string name = string.Empty;
    public float emit_time = 0;
    public EmitOriginRule origin_rule;
    public string emiter_binding;
    public Vector3 emiter_offset = new Vector3();
    public Vector3 emiter_rot = new Vector3();
    public Vector3 emit_dir = Vector3.forward;
    public int emit_count = 1;
    public float emit_interval = 1;
    public EmitShape shape;
    public int baseid = 1;

    public float width = 1;
    public float length = 1;
    public float start_radius = 1;
    public float end_radius = 2;
    public float fan_angle = 30;
    public EmitMode mode = EmitMode.Spread;

    /// <summary>
    /// Display labels for the enum values, in one direction only; unlike Action, this class has no
    /// reverse map from label to value.
    /// </summary>
    public static Dictionary<EmitOriginRule, string> EmiterRule = new Dictionary<EmitOriginRule, string>()
    {
        {EmitOriginRule.BaseOnSelf_Follow,   "基于玩家自身(跟随)"}, {EmitOriginRule.BaseOnSelf_Static,       "基于玩家自身(静止)"},
        {EmitOriginRule.BaseOnTarget_Follow, "基于校准目标(跟随)"}, {EmitOriginRule.BaseOnTarget_Static,     "基于校准目标(静止)"}
    };
    public static Dictionary<EmitShape, string> EmiterShape = new Dictionary<EmitShape, string>()
    {
        {EmitShape.Square,     "方形"}, {EmitShape.Circular, "圆形/环形"}
    };
    public static Dictionary<EmitMode, string> EmiterMode = new Dictionary<EmitMode, string>()
    {
        { EmitMode.Random,     "随机"}, {EmitMode.Spread, "扩散"}
    };
    public static int emiter_count = 0;
}
/// <summary>
/// 子弹轨道
/// </summary>
[Serializable]
public class BulletPath
{
    public BulletPath()
    {

    }

    public PathType type;

    public float speed;

    public Vector3 dir = new Vector3();

    public List<Vector3> postions = new List<Vector3>();

    public float turn_speed;

    /// <summary>
    /// PathTypeDIC and PathTypeMap must stay exact inverses so a label round-trips to the same
    /// PathType.
    /// </summary>
    public static Dictionary<PathType, string> PathTypeDIC = new Dictionary<PathType, string>()
    {
        {PathType.MasterBased,    "跟随发射者"},
        {PathType.Static,         "静止"},
        {PathType.Line,           "直线/抛物线"},
        {PathType.AutoTrack,      "自动追踪目标"},
    };
    public static Dictionary<string, PathType> PathTypeMap = new Dictionary<string, PathType>()
    {
        {"跟随发射者",   PathType.MasterBased},
        {"静止",         PathType.Static},
        {"直线/抛物线",  PathType.Line},
        {"自动追踪目标", PathType.AutoTrack}
    };

    public float height;
    /// <summary>
    /// Copies the value fields and puts the source's points into this object's own list, so adding
    /// a point to either path leaves the other unchanged.
    /// </summary>
    public BulletPath(BulletPath source)
    {
        type = source.type;
        speed = source.speed;
        dir = source.dir;
        postions.AddRange(source.postions.ToArray());
        turn_speed = source.turn_speed;
        height = source.height;
    }
}
/// <summary>
/// 子弹碰撞属性
/// </summary>
[Serializable]
public class Collision
{

    public Collision()
    {

    }

    /// <summary>
    /// Copies every shape parameter; the static lookup tables are shared and not touched.
    /// </summary>
    public Collision(Collision source)
    {
        collide_shape = source.collide_shape;
        start_time = source.start_time;
        width = source.width;
        length = source.length;
        start_radius = source.start_radius;
        end_radius = source.end_radius;
        fan_angle = source.fan_angle;
        radius = source.radius;
        max_detecte_count = source.max_detecte_count;
        max_collide_count = source.max_collide_count;
        detecte_interval = source.detecte_interval;
    }

    /// <summary>
    /// Chooses which dimension fields Detect reads: Sphere uses radius, Square uses width and
    /// length, Circular uses start_radius and end_radius, and Fan adds fan_angle.
    /// </summary>
    public CollisionShape collide_shape = CollisionShape.Circular;

    public float start_time;

    public float width = 1;

    public float length = 1;

    public float start_radius = 1;

    public float end_radius = 2;

    public float fan_angle = 30;

    public float radius = 1;

    public int max_detecte_count = 1;

    public int max_collide_count = -1;

    public float detecte_interval;

    public static Dictionary<CollisionShape, string> CollisionShapeDic = new Dictionary<CollisionShape, string>()
    {
        {CollisionShape.Sphere,   "球形"},
        {CollisionShape.Square,   "方形"},
        {CollisionShape.Circular, "圆形/环形"},
        {CollisionShape.Fan,      "扇形"},
    };
    /// <summary>
    /// Inverse of CollisionShapeDic; the two must list the same four shapes.
    /// </summary>
    public static Dictionary<string, CollisionShape> CollisionShapeMap = new Dictionary<string, CollisionShape>()
    {
        {"球形",     CollisionShape.Sphere  },
        {"方形",     CollisionShape.Square  },
        {"圆形/环形", CollisionShape.Circular},
        {"扇形",     CollisionShape.Fan     },
    };

 

    /// <summary>
    /// Returns false when either object is missing or destroyed, by Unity's object truth test. The
    /// target is treated as a circle or sphere whose radius is the controller radius scaled by its
    /// larger horizontal lossy scale. Each shape is grown by that radius so that only the target
    /// centre needs testing.
    /// </summary>
    public static bool Detect(Transform attacher, Collision collision, CharacterController target)
    {
        if (!attacher || !target)
        {
            return false;
        }
        // Example: radius 0.5 with lossyScale (2, 1, 3) gives 0.5 * 3 = 1.5; the vertical scale is
        // ignored.
        float target_radius = target.radius * Mathf.Max(target.transform.lossyScale.x, target.transform.lossyScale.z);
        switch (collision.collide_shape)
        {
            case CollisionShape.Sphere:
                // Full 3D test, the only shape that includes height. It compares squared distance
                // with (radius + target_radius) squared, which avoids a square root. With radius 2
                // and target_radius 1.5, a centre 3 units away gives 9 <= 12.25, a hit.
                return ((target.transform.position - attacher.position).sqrMagnitude <= (collision.radius + target_radius) * (collision.radius + target_radius));
            case CollisionShape.Square:
                {
                    // Rotates the offset into the attacher's local frame, so x runs sideways and z
                    // along its facing. The box is centred on the attacher and reaches length/2
                    // both ahead and behind it, and local y is never checked.
                    Vector3 offset = Quaternion.Inverse(attacher.rotation) * (target.transform.position - attacher.position);
                    return (Mathf.Abs(offset.x) <= target_radius + collision.width * 0.5f)
                        && Mathf.Abs(offset.z) <= collision.length * 0.5f + target_radius;
                }
            case CollisionShape.Circular:
                {
                    // Distance on the XZ plane only, so a height difference never affects the
                    // ring.
                    float sqr_dist = (new Vector2(target.transform.position.x - attacher.position.x, target.transform.position.z - attacher.position.z)).sqrMagnitude;
                    float start = collision.start_radius - target_radius;
                    float end = collision.end_radius + target_radius;
                    // Multiplying by the absolute value squares each bound but keeps its sign.
                    // Example: start_radius 1 and target_radius 1.5 give start -0.5 and bound
                    // -0.25, so the inner test passes at any distance and the ring acts as a full
                    // disc. With end_radius 2, the outer bound is 3.5 * 3.5 = 12.25.
                    return sqr_dist <= end * Mathf.Abs(end) && sqr_dist >= start * Mathf.Abs(start);
                }
            case CollisionShape.Fan:
                {
                    Vector2 self_2d = new Vector2(attacher.position.x, attacher.position.z);
                    Vector2 target_2d = new Vector2(target.transform.position.x, target.transform.position.z);
                    Vector2 target_offset = target_2d - self_2d;
                    float sqr_dist = target_offset.sqrMagnitude;
                    // Same signed ring bounds as Circular; anything outside the ring fails before
                    // the angle is considered.
                    float start = collision.start_radius - target_radius;
                    float end = collision.end_radius + target_radius;
                    if (sqr_dist > end * Mathf.Abs(end) || sqr_dist < start * Mathf.Abs(start))
                    {
                        return false;
                    }
                    float half_angle = collision.fan_angle * 0.5f;
                    Vector2 forward = new Vector2(attacher.forward.x, attacher.forward.z);
                    // Vector2.Angle gives an unsigned angle from 0 to 180 degrees, so one
                    // comparison covers both sides of the facing. Example: fan_angle 60 makes
                    // half_angle 30, and a centre 20 degrees off forward hits here. The test is
                    // strict, so exactly 30 falls through to the edge tests.
                    float angle = Vector2.Angle(forward, target_offset);
                    if (angle < half_angle)
                    {
                        return true;
                    }
                    Vector2 edge_dir = Vector2.up;
                    // A centre outside the angle can still overlap the fan when its circle crosses
                    // one of the two straight edges. Each edge is forward rotated by minus or plus
                    // half_angle with the 2D rotation (x cos - y sin, y cos + x sin). It runs from
                    // the attacher out to end_radius times the length of the flattened forward
                    // vector.
                    float half_rad = Mathf.Deg2Rad * half_angle;
                    float sin = Mathf.Sin(-half_rad);
                    float cos = Mathf.Cos(-half_rad);
                    edge_dir = new Vector2(cos * forward.x - sin * forward.y, cos * forward.y + sin * forward.x);
                    Vector2 left_start = new Vector2(attacher.position.x, attacher.position.z);
                    Vector2 left_end = left_start + edge_dir * collision.end_radius;
                    // This runs only after the ring test has passed, so a hit here needs the
                    // target both inside the radial band and touching an edge.
                    if (IsCircleIntersectLineSeg(target_2d, target_radius, left_start, left_end))
                    {
                        return true;
                    }
                    // Same construction mirrored to the other side, using +half_angle.
                    sin = Mathf.Sin(half_rad);
                    cos = Mathf.Cos(half_rad);
                    edge_dir = new Vector2(cos * forward.x - sin * forward.y, cos * forward.y + sin * forward.x);
                    Vector2 right_start = new Vector2(attacher.position.x, attacher.position.z);
                    Vector2 right_end = right_start + edge_dir * collision.end_radius;
                    if (IsCircleIntersectLineSeg(target_2d, target_radius, right_start, right_end))
                    {
                        return true;
                    }
                    return false;
                }
        }
        // Reached only for a CollisionShape value that has no case above.
        return false;
    }

    /// <summary>
    /// Finds the point on segment line_s to line_e nearest the circle centre by projecting onto the
    /// unit direction and clamping to the ends, then compares the squared distance with radius
    /// squared. Example: centre (1, 1), radius 1.2, segment (0, 0) to (2, 0) gives direction (1,
    /// 0), proj 1, nearest point (1, 0) and distance squared 1 &lt;= 1.44, so true.
    /// </summary>
    public static bool IsCircleIntersectLineSeg(Vector2 cicyle_pos, float radius, Vector2 line_s, Vector2 line_e)
    {
        float v1x = cicyle_pos.x - line_s.x;
        float v1y = cicyle_pos.y - line_s.y;
        float v2x = line_e.x - line_s.x;
        float v2y = line_e.y - line_s.y;
        float length = Mathf.Sqrt(v2x * v2x + v2y * v2y);
        v2x /= length;
        v2y /= length;
        float proj = v1x * v2x + v1y * v2y;
        float proj_x, proj_y;
        // A projection before the start or past the end clamps to that endpoint, so the hit zone
        // is a capsule around the segment rather than a band along an infinite line.
        if (proj <= 0)
        {
            proj_x = line_s.x;
            proj_y = line_s.y;
        }
        else if (proj >= length)
        {
            proj_x = line_e.x;
            proj_y = line_e.y;
        }
        else
        {
            proj_x = line_s.x + v2x * proj;
            proj_y = line_s.y + v2y * proj;
        }
        return ((cicyle_pos.x - proj_x) * (cicyle_pos.x - proj_x) + (cicyle_pos.y - proj_y) * (cicyle_pos.y - proj_y) <= radius * radius);
    }
}
/// <summary>
/// 技能子弹
/// </summary>
[Serializable]
public class Bullet
{
    /// <summary>
    /// Takes the next shared bullet_count for its default name and sets the binding label of both
    /// effects. The copy constructor does not set these bindings itself.
    /// </summary>
    public Bullet()
    {
        name = string.Format("子弹{0}", ++bullet_count);
        warn_effect.binding = "绑定子弹";
        visual_effect.binding = "绑定子弹";
    }

    /// <summary>
    /// Deep copy: effects, collision, path and both Hit outcomes are rebuilt through their copy
    /// constructors, and Hit in turn clones each element and shift. extra_bullet_suit stays null
    /// when the source has none, so a copy gains a nested suit only if the source had one.
    /// </summary>
    public Bullet(Bullet source)
    {
        target = source.target;
        name = source.name;
        valid_time = source.valid_time;
        warn_effect = new VisualEffect(source.warn_effect);
        visual_effect = new VisualEffect(source.visual_effect);
        sound = new SoundEffect(source.sound);
        shock = new ShockEffect(source.shock);
        ignore_collision = source.ignore_collision;
        collision = new Collision(source.collision);
        path = new BulletPath(source.path);
        hit = new Hit(source.hit);
        parried = new Hit(source.parried);
        if (source.extra_bullet_suit != null)
        {
            extra_bullet_suit = new BulletSuit(source.extra_bullet_suit);
        }
        function = source.function;
        baseid = source.baseid;
    }

    public BulletTarget target = BulletTarget.Enemy;

    public string name = string.Empty;

    public float valid_time = 1;

    /// <summary>
    /// Write-only: sets the warning effect's valid_time and the bullet effect's start_point to the
    /// same value in one step. Assigning those two fields separately can leave them different.
    /// </summary>
    public float warn_time
    {
        set
        {
            warn_effect.valid_time = value;
            visual_effect.start_point = value;
        }
    }
    /// <summary>
    /// Write-only setters such as this one, asset and vfx_time each forward one value into one of
    /// the two VisualEffect objects; values are read back through warn_effect and visual_effect.
    /// </summary>
    public string warn_vfx
    {
        set
        {
            warn_effect.asset = value;
        }
    }
    public VisualEffect warn_effect = new VisualEffect("预警特效");
    public string asset
    {
        set
        {
            visual_effect.asset = value;
        }
    }
    public float vfx_time
    {
        set
        {
            visual_effect.valid_time = value;
        }
    }
    public VisualEffect visual_effect = new VisualEffect("子弹特效");

    public SoundEffect sound = new SoundEffect();

    public ShockEffect shock = new ShockEffect();

    public bool ignore_collision = false;

    public Collision collision = new Collision();

    public BulletPath path = new BulletPath();

    /// <summary>
    /// Optional nested suit; null means no extra bullets. The two setters below create it on first
    /// use, so whichever is assigned first creates it and the second fills the same suit.
    /// </summary>
    public BulletSuit extra_bullet_suit = null;
    public List<Emiter> extra_emiters
    {
        set
        {
            if (extra_bullet_suit == null)
            {
                extra_bullet_suit = new BulletSuit();
            }
            extra_bullet_suit.emiters = value;
        }
    }
    public Bullet extra_bullet
    {
        set
        {
            if (extra_bullet_suit == null)
            {
                extra_bullet_suit = new BulletSuit();
            }
            extra_bullet_suit.bullet = value;
        }
    }
    /// <summary>
    /// hit and parried are separate outcomes with independent element and shift lists.
    /// </summary>
    public Hit hit = new Hit();

    public Hit parried = new Hit();

    public string function;

    public int baseid = 1;   

    /// <summary>
    /// One-way display map; there is no reverse lookup for BulletTarget in this class.
    /// </summary>
    public static Dictionary<BulletTarget, string> TargetDic = new Dictionary<BulletTarget, string>()
    {
        {BulletTarget.Self,  "玩家自身"}, {BulletTarget.Team, "队友"},
        {BulletTarget.Enemy, "敌人"},     {BulletTarget.Mate, "队友(除去自己)"}
    };
    public static int bullet_count = 0;
}
/// <summary>
/// Holds a single BaseElem in a field typed as its concrete class, so a serializer that writes
/// fields by declared type keeps the subclass data. Only the matching field is set, and class_name
/// records which field GetValue should return.
/// </summary>
[Serializable]
public class SerializedElem
{
    public HurtElem hurt_elem;
    public CureElem cure_elem;
    public HurtBuffElem hurt_buff_elem;
    public SlowDownElem slow_down_elem;
    public SpeedUpElem speed_up_elem;
    public CureBuffElem cure_buff_elem;
    public BuffElem buff_elem;
    public DebuffElem debuff_elem;

    /// <summary>
    /// Each type has its own field, paired only through SetValue and GetValue; for example,
    /// StunElem is stored in hold_elem.
    /// </summary>
    public StunElem hold_elem;
    public FreezeElem disarm_elem;
    public EnchainElem silence_elem;
    public SilenceElem immune_attack_elem;

    public SummonElem summon_elem;
    public ShieldElem shield_elem;
    public ParryShieldElem parry_shield_elem;

    public HurtDeepenElem hurt_deepen_elem;
    public BunshinElem bunshin_elem;
    public InvisableElem invisable_elem;
    public SpecialElem special_elem;

    public ContinuousHurtElem continuous_hurt_elem;
    public TriggerBuffElem trigger_buff_elem;



    public string class_name = string.Empty;
    public SerializedElem()
    {
    }

    /// <summary>
    /// Matches the exact runtime type, so a subclass of a listed type, or an unlisted type, sets no
    /// field while class_name is still recorded, and GetValue then returns null. A null value
    /// throws NullReferenceException at GetType. Calling this twice with different types leaves the
    /// first field set, but GetValue returns only the one named by class_name.
    /// </summary>
    public void SetValue(BaseElem value)
    {
        Type value_type = value.GetType();
        if (value_type == typeof(HurtElem))
        {
            hurt_elem = value as HurtElem;
        }
        else if (value_type == typeof(CureElem))
        {
            cure_elem = value as CureElem;
        }
        else if (value_type == typeof(HurtBuffElem))
        {
            hurt_buff_elem = value as HurtBuffElem;
        }
        else if (value_type == typeof(SlowDownElem))
        {
            slow_down_elem = value as SlowDownElem;
        }
        else if (value_type == typeof(SpeedUpElem))
        {
            speed_up_elem = value as SpeedUpElem;
        }
        else if (value_type == typeof(CureBuffElem))
        {
            cure_buff_elem = value as CureBuffElem;
        }
        else if (value_type == typeof(BuffElem))
        {
            buff_elem = value as BuffElem;
        }
        else if (value_type == typeof(DebuffElem))
        {
            debuff_elem = value as DebuffElem;
        }
        else if (value_type == typeof(StunElem))
        {
            hold_elem = value as StunElem;
        }
        else if (value_type == typeof(FreezeElem))
        {
            disarm_elem = value as FreezeElem;
        }
        else if (value_type == typeof(EnchainElem))
        {
            silence_elem = value as EnchainElem;
        }
        else if (value_type == typeof(SilenceElem))
        {
            immune_attack_elem = value as SilenceElem;
        }
        else if (value_type == typeof(SummonElem))
        {
            summon_elem = value as SummonElem;
        }
        else if (value_type == typeof(ShieldElem))
        {
            shield_elem = value as ShieldElem;
        }
        else if (value_type == typeof(ParryShieldElem))
        {
            parry_shield_elem = value as ParryShieldElem;
        }
        else if (value_type == typeof(HurtDeepenElem))
        {
            hurt_deepen_elem = value as HurtDeepenElem;
        }
        else if (value_type == typeof(BunshinElem))
        {
            bunshin_elem = value as BunshinElem;
        }
        else if (value_type == typeof(InvisableElem))
        {
            invisable_elem = value as InvisableElem;
        }
        else if (value_type == typeof(SpecialElem))
        {
            special_elem = value as SpecialElem;
        }
        else if (value_type == typeof(ContinuousHurtElem))
        {
            continuous_hurt_elem = value as ContinuousHurtElem;
        }
        else if (value_type == typeof(TriggerBuffElem))
        {
            trigger_buff_elem = value as TriggerBuffElem;
        }
        class_name = value_type.Name;
    }

    /// <summary>
    /// Compares the stored simple type name against each type in turn. An empty or unknown
    /// class_name, as in a default-constructed holder, returns null.
    /// </summary>
    public BaseElem GetValue()
    {
        if (typeof(HurtElem).Name == class_name)
        {
            return hurt_elem;
        }
        if (typeof(CureElem).Name == class_name)
        {
            return cure_elem;
        }
        if (typeof(HurtBuffElem).Name == class_name)
        {
            return hurt_buff_elem;
        }
        if (typeof(SlowDownElem).Name == class_name)
        {
            return slow_down_elem;
        }
        if (typeof(SpeedUpElem).Name == class_name)
        {
            return speed_up_elem;
        }
        if (typeof(CureBuffElem).Name == class_name)
        {
            return cure_buff_elem;
        }
        if (typeof(BuffElem).Name == class_name)
        {
            return buff_elem;
        }
        if (typeof(DebuffElem).Name == class_name)
        {
            return debuff_elem;
        }
        if (typeof(StunElem).Name == class_name)
        {
            return hold_elem;
        }
        if (typeof(FreezeElem).Name == class_name)
        {
            return disarm_elem;
        }
        if (typeof(EnchainElem).Name == class_name)
        {
            return silence_elem;
        }
        if (typeof(SilenceElem).Name == class_name)
        {
            return immune_attack_elem;
        }
        if (typeof(SummonElem).Name == class_name)
        {
            return summon_elem;
        }
        if (typeof(ShieldElem).Name == class_name)
        {
            return shield_elem;
        }
        if (typeof(ParryShieldElem).Name == class_name)
        {
            return parry_shield_elem;
        }
        if (typeof(HurtDeepenElem).Name == class_name)
        {
            return hurt_deepen_elem;
        }
        if (typeof(BunshinElem).Name == class_name)
        {
            return bunshin_elem;
        }
        if (typeof(InvisableElem).Name == class_name)
        {
            return invisable_elem;
        }
        if (typeof(SpecialElem).Name == class_name)
        {
            return special_elem;
        }
        if (typeof(ContinuousHurtElem).Name == class_name)
        {
            return continuous_hurt_elem;
        }
        if (typeof(TriggerBuffElem).Name == class_name)
        {
            return trigger_buff_elem;
        }
        return null;
    }
}
/// <summary>
/// Same one-field-per-type scheme as SerializedElem, for BaseShift subtypes, with the same rules
/// for exact type matching, null input and unknown names.
/// </summary>
[Serializable]
public class SerializedShift
{
    public FixedShift fixed_shift;
    public RecordPositionShift record_position_shift;
    public ReplayPositionShift replay_position_shift;
    public TelesportShift telesport_shift;
    public BeatShift beat_shift;
    public GrabShift grab_shift;
    public ShoveShift shove_shift;
    public CatchShift catch_shift;
    public BlackHoleShift black_hole_shift;

    public string class_name = string.Empty;
    public SerializedShift()
    {
    }

    public void SetValue(BaseShift value)
    {
        Type value_type = value.GetType();
        if (value_type == typeof(FixedShift))
        {
            fixed_shift = value as FixedShift;
        }
        else if (value_type == typeof(RecordPositionShift))
        {
            record_position_shift = value as RecordPositionShift;
        }
        else if (value_type == typeof(ReplayPositionShift))
        {
            replay_position_shift = value as ReplayPositionShift;
        }
        else if (value_type == typeof(TelesportShift))
        {
            telesport_shift = value as TelesportShift;
        }
        else if (value_type == typeof(BeatShift))
        {
            beat_shift = value as BeatShift;
        }
        else if (value_type == typeof(GrabShift))
        {
            grab_shift = value as GrabShift;
        }
        else if (value_type == typeof(ShoveShift))
        {
            shove_shift = value as ShoveShift;
        }
        else if (value_type == typeof(CatchShift))
        {
            catch_shift = value as CatchShift;
        }
        else if (value_type == typeof(BlackHoleShift))
        {
            black_hole_shift = value as BlackHoleShift;
        }
        class_name = value_type.Name;
    }
    public BaseShift GetValue()
    {
        if (typeof(FixedShift).Name == class_name)
        {
            return fixed_shift;
        }
        if (typeof(RecordPositionShift).Name == class_name)
        {
            return record_position_shift;
        }
        if (typeof(ReplayPositionShift).Name == class_name)
        {
            return replay_position_shift;
        }
        if (typeof(TelesportShift).Name == class_name)
        {
            return telesport_shift;
        }
        if (typeof(BeatShift).Name == class_name)
        {
            return beat_shift;
        }
        if (typeof(GrabShift).Name == class_name)
        {
            return grab_shift;
        }
        if (typeof(ShoveShift).Name == class_name)
        {
            return shove_shift;
        }
        if (typeof(CatchShift).Name == class_name)
        {
            return catch_shift;
        }
        if (typeof(BlackHoleShift).Name == class_name)
        {
            return black_hole_shift;
        }
        return null;
    }
}
/// <summary>
/// 子弹的不同命中情况
/// </summary>
[Serializable]
public class Hit : ISerializationCallbackReceiver
{
    /// <summary>
    /// serialized_elems and serialized_shifts are the persisted form, and elems and shifts are the
    /// working lists. Unity calls OnBeforeSerialize and OnAfterDeserialize to convert between them,
    /// because its serializer stores plain-class fields by declared type and would drop derived
    /// element data.
    /// </summary>
    [SerializeField]
    private List<SerializedElem> serialized_elems = new List<SerializedElem>();

    public List<BaseElem> elems = new List<BaseElem>();

    [SerializeField]
    private List<SerializedShift> serialized_shifts = new List<SerializedShift>();
    public List<BaseShift> shifts = new List<BaseShift>();

    public HitAnim anim;

    public bool is_shift_necessary = false;

    public float anim_scale = 1;

    public VisualEffect visual_effect = new VisualEffect();

    public ShockEffect shock_effect = new ShockEffect();

    public SoundEffect sound_effect = new SoundEffect();

    /// <summary>
    /// Default tint is light yellow with alpha 0.9; a copy takes the source's color.
    /// </summary>
    public Color hit_color = new Color(1.0f, 1.0f, 0.8f, 0.9f);

    public string animation = string.Empty;

    public Hit()
    {
    }

    /// <summary>
    /// Copies scalar settings, rebuilds the three effects and calls Clone on each element and shift
    /// so the copy owns its own instances. A BaseElem subclass without its own Clone override comes
    /// back as a plain BaseElem. The serialized lists stay empty until the next OnBeforeSerialize
    /// fills them.
    /// </summary>
    public Hit(Hit source)
    {
        anim = source.anim;
        anim_scale = source.anim_scale;
        visual_effect = new VisualEffect(source.visual_effect);
        shock_effect = new ShockEffect(source.shock_effect);
        sound_effect = new SoundEffect(source.sound_effect);
        hit_color = source.hit_color;
        animation = source.animation;
        for (int i = 0; i < source.elems.Count; ++i)
        {
            elems.Add(source.elems[i].Clone());
        }
        for (int i = 0; i < source.shifts.Count; ++i)
        {
            shifts.Add(source.shifts[i].Clone());
        }
        is_shift_necessary = source.is_shift_necessary;
    }
    public static Dictionary<HitAnim, string> HitAnimDic = new Dictionary<HitAnim, string>()
    {
        {HitAnim.None, "无"},   {HitAnim.Fly, "击飞/倒地"},
        {HitAnim.Stiff, "受击/硬直"},  {HitAnim.Anim, "自选动作"}
    };
    public static Dictionary<string, HitAnim> HitAnimMap = new Dictionary<string, HitAnim>()
    {
        {"无", HitAnim.None},   {"击飞/倒地", HitAnim.Fly},
        {"受击/硬直", HitAnim.Stiff},  {"自选动作", HitAnim.Anim}
    };
    /// <summary>
    /// Replaces whatever was read into elems and shifts with objects rebuilt from the wrappers,
    /// keeping their order. A wrapper whose class_name matches no known type yields a null entry
    /// rather than being dropped.
    /// </summary>
    public void OnAfterDeserialize()
    {
        elems.Clear();
        for (int i = 0; i < serialized_elems.Count; ++i)
        {
            elems.Add(serialized_elems[i].GetValue());
        }
        shifts.Clear();
        for (int i = 0; i < serialized_shifts.Count; ++i)
        {
            shifts.Add(serialized_shifts[i].GetValue());
        }
    }
    /// <summary>
    /// Rebuilds the wrapper lists from scratch on every save so removed entries do not linger. Each
    /// entry goes through SetValue, so a null in elems or shifts throws here.
    /// </summary>
    public void OnBeforeSerialize()
    {
        serialized_elems.Clear();
        for (int i = 0; i < elems.Count; ++i)
        {
            SerializedElem tmp = new SerializedElem();
            tmp.SetValue(elems[i]);
            serialized_elems.Add(tmp);
        }
        serialized_shifts.Clear();
        for (int i = 0; i < shifts.Count; ++i)
        {
            SerializedShift tmp = new SerializedShift();
            tmp.SetValue(shifts[i]);
            serialized_shifts.Add(tmp);
        }
    }
}

/// <summary>
/// Attaches a label and an integer order, default 0, to whatever it decorates. On BaseElem members
/// the orders used are -1, 0, 12 and 13.
/// </summary>
public class NameAttribute : Attribute
{
    public NameAttribute(string name, int order = 0)
    {
        this.name = name;
        this.order = order;
    }
    protected string name;
    protected int order;
    public string Name
    {
        get
        {
            return name;
        }
    }
    public int Order
    {
        get
        {
            return order;
        }
    }
}

/// <summary>
/// Root of the effect elements. XmlInclude names each derived type so XmlSerializer can read and
/// write it where a BaseElem is declared. This set matches the fields of SerializedElem, so a new
/// subclass has to be added in both places.
/// </summary>
[Serializable]
[NameAttribute("功能效果", 0)]
[XmlInclude(typeof(HurtElem)), XmlInclude(typeof(CureElem)), XmlInclude(typeof(HurtBuffElem)), XmlInclude(typeof(ContinuousHurtElem)), XmlInclude(typeof(SlowDownElem)), XmlInclude(typeof(SpeedUpElem)), XmlInclude(typeof(CureBuffElem)), XmlInclude(typeof(BuffElem)), XmlInclude(typeof(DebuffElem)), XmlInclude(typeof(TriggerBuffElem)), XmlInclude(typeof(StunElem)), XmlInclude(typeof(FreezeElem)), XmlInclude(typeof(EnchainElem)), XmlInclude(typeof(SilenceElem)), XmlInclude(typeof(SummonElem)), XmlInclude(typeof(ShieldElem)), XmlInclude(typeof(ParryShieldElem)), XmlInclude(typeof(HurtDeepenElem)), XmlInclude(typeof(BunshinElem)), XmlInclude(typeof(InvisableElem)), XmlInclude(typeof(SpecialElem))]
public class BaseElem
{
    /// <summary>
    /// Shared by every subclass, so default names are numbered across all element kinds together.
    /// </summary>
    private static int elem_count = 0;

    [NameAttribute("基础ID", -1)]
    public int baseid = 1;
    [NameAttribute("效果名称", 0)]
    public string name = string.Empty;

    [NameAttribute("覆盖分组", 12)]
    public int squeeze_group; // 覆盖分离组
    [NameAttribute("排斥分组", 13)]
    public int respect_group; // 相互免疫组

    public BaseElem()
    {
        name = string.Format("功能效果{0}", ++elem_count);
    }

    public BaseElem(BaseElem source)
    {
        // The copy gets a derived name, the source name plus a suffix, rather than a new counter
        // value. elem_count is not advanced.
        name = string.Format("{0}副本", source.name);
        baseid = source.baseid;
        squeeze_group = source.squeeze_group;
        respect_group = source.respect_group;
    }

    /// <summary>
    /// Each subclass overrides this to call its own copy constructor; Hit's copy constructor relies
    /// on that to keep the concrete type.
    /// </summary>
    public virtual BaseElem Clone()
    {
        return new BaseElem(this);
    }

    /// <summary>
    /// The base version returns null; HurtElem overrides it to build the object that applies its
    /// effect for the given attacker, target, skill and bullet.
    /// </summary>
    public virtual ComponentEngine.ElemImplement CreateImplemention(uint begin_frameo, ComponentEngine.DomeUnitCore attacker, ComponentEngine.DomeUnitCore target, ComponentEngine.SkillHelper skill, Bullet bullet)
    {
        return null;
    }

    /// <summary>
    /// Lets callers write if (elem) as a null test.
    /// </summary>
    public static implicit operator bool(BaseElem exists)
    {
        return exists != null;
    }
}
[Serializable]
[NameAttribute("伤害", 0)]
public sealed class HurtElem : BaseElem
{
    /// <summary>
    /// formula and impact_formula are stored as text; impact_formula starts as "0" while formula
    /// starts empty.
    /// </summary>
    [NameAttribute("伤害公式", 1)]
    public string formula = string.Empty;
    [NameAttribute("伤害类型", 2)]
    public int hurt_type;
    [NameAttribute("破甲公式", 3)]
    public string impact_formula = "0";

    public HurtElem() : base()
    {

    }

    /// <summary>
    /// Copies the three damage fields after the base constructor has copied the shared ones.
    /// </summary>
    public HurtElem(HurtElem source) : base(source)
    {
        formula = source.formula;
        hurt_type = source.hurt_type;
        impact_formula = source.impact_formula;
    }

    public override BaseElem Clone()
    {
        return new HurtElem(this);
    }

    /// <summary>
    /// Passes target before attacker to the implementation constructor, the reverse of this
    /// method's parameter order; keep that order when editing the call.
    /// </summary>
    public override ComponentEngine.ElemImplement CreateImplemention(uint begin_frameo, ComponentEngine.DomeUnitCore attacker, ComponentEngine.DomeUnitCore target, ComponentEngine.SkillHelper skill, Bullet bullet)
    {
        return new ComponentEngine.HurtElemImplement(this, target, attacker, skill, bullet);
    }
}
