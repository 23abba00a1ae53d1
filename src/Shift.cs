/*
 * Describes skill displacement settings: BaseShift holds a name, a duration and a collision flag,
 * and each subclass adds its own parameters such as an offset vector, a distance or a speed.
 * XmlInclude on BaseShift lists every subclass, so XmlSerializer can write and read them through a
 * BaseShift reference. Clone runs the copy constructor, and CreateImplemention builds a runtime
 * ShiftImplement through one overload for unit and attacker and one that adds a target position.
 * The base overloads return null, and TelesportShift, BeatShift, CatchShift and BlackHoleShift do
 * not override them, so callers get null for those kinds.
 */
using System;
using UnityEngine;
using ComponentEngine;

/// <summary>
/// 位移效果
/// </summary>
[Serializable, NameAttribute("位移类型", 0)]
[System.Xml.Serialization.XmlInclude(typeof(FixedShift)), System.Xml.Serialization.XmlInclude(typeof(RecordPositionShift)), System.Xml.Serialization.XmlInclude(typeof(ReplayPositionShift)), System.Xml.Serialization.XmlInclude(typeof(TelesportShift)), System.Xml.Serialization.XmlInclude(typeof(BeatShift)), System.Xml.Serialization.XmlInclude(typeof(GrabShift)), System.Xml.Serialization.XmlInclude(typeof(ShoveShift)), System.Xml.Serialization.XmlInclude(typeof(CatchShift)), System.Xml.Serialization.XmlInclude(typeof(BlackHoleShift))]
public class BaseShift
{
    /// <summary>
    /// Shared by every subclass and only ever incremented, it numbers default names across all
    /// shift kinds for the lifetime of the program.
    /// </summary>
    private static int shift_count = 0;

    /// <summary>
    /// 名称
    /// </summary>
    [NameAttribute("效果名称", 0)]
    public String name = String.Empty;
    /// <summary>
    /// 时间
    /// </summary>
    [NameAttribute("时长", 2)]
    public float time = 1;
    /// <summary>
    /// 碰撞设置
    /// </summary>
    [NameAttribute("忽略碰撞", 3)]
    public bool ignore_collision = false;

    public BaseShift()
    {
        // Pre-increment makes numbering start at 1: the first default-constructed shift of any
        // kind is named 位移效果1, the next 位移效果2. XmlSerializer also calls this constructor, so
        // loading shifts advances the counter before the stored name replaces the default.
        name = String.Format("位移效果{0}", ++shift_count);
    }
    public BaseShift(BaseShift source)
    {
        // A copy appends 副本 to the source name and leaves the counter alone: cloning 位移效果1 gives
        // 位移效果1副本, and cloning that gives 位移效果1副本副本.
        this.name = String.Format("{0}副本", source.name);
        this.time = source.time;
        this.ignore_collision = source.ignore_collision;
    }
    public virtual BaseShift Clone()
    {
        return new BaseShift(this);
    }


	public virtual ShiftImplement CreateImplemention(DomeUnitCore unit, DomeUnitCore attacker)
	{
		// Null is the result for any kind without an override, so callers must check for it before
		// using the implementation.
		return null;
	}

	/// <summary>
	/// Same null default for the overload that takes a target position.
	/// </summary>
	public virtual ShiftImplement CreateImplemention(DomeUnitCore unit, DomeUnitCore attacker, Vector3 target_pos)
	{
		return null;
	}
}

/// <summary>
/// 固定位移
/// </summary>
[Serializable, NameAttribute("固定位移", 0)]
public sealed class FixedShift : BaseShift
{
    /// <summary>
    /// 位移偏移量
    /// </summary>
    [NameAttribute("距离", 1)]
    public Vector3 distance = Vector3.zero;

    public FixedShift() : base() { }
    public FixedShift(FixedShift source) : base(source)
    {
        this.distance = source.distance;
    }
    public override BaseShift Clone()
    {
        return new FixedShift(this);
    }

    /// <summary>
    /// Both FixedShift overloads ignore attacker; the second also hands over target_pos.
    /// </summary>
    public override ShiftImplement CreateImplemention(DomeUnitCore unit, DomeUnitCore attacker)
    {
        return new FixedShiftImplement(this, unit);
    }

	public override ShiftImplement CreateImplemention(DomeUnitCore unit, DomeUnitCore attacker, Vector3 target_pos)
    {
        return new FixedShiftImplement(this, unit, target_pos);
    }

}

/// <summary>
/// 记忆位移
/// </summary>
[Serializable, NameAttribute("标记瞬移", 0)]
public sealed class RecordPositionShift : BaseShift
{
	/// <summary>
	/// 位移距离
	/// </summary>
	[NameAttribute("最大距离", 1)]
	public Vector3 distance = Vector3.zero;

	public RecordPositionShift() : base() { }
	public RecordPositionShift(RecordPositionShift source) : base(source)
	{
		this.distance = source.distance;
	}
	public override BaseShift Clone()
	{
		return new RecordPositionShift(this);
	}
	
	/// <summary>
	/// As with FixedShift, attacker is ignored in both overloads here and in ReplayPositionShift;
	/// only the second passes target_pos.
	/// </summary>
	public override ShiftImplement CreateImplemention(DomeUnitCore unit, DomeUnitCore attacker)
	{
		return new RecordPositionShiftImplement(this, unit);
	}

	public override ShiftImplement CreateImplemention(DomeUnitCore unit, DomeUnitCore attacker, Vector3 target_pos)
	{
		return new RecordPositionShiftImplement(this, unit, target_pos);
	}

}

/// <summary>
/// 偏移回归位移
/// </summary>
[Serializable, NameAttribute("回归标记", 0)]
public sealed class ReplayPositionShift : BaseShift
{
	public ReplayPositionShift() : base() { }
	/// <summary>
	/// Adds no fields, so the copy holds only BaseShift's renamed name, time and collision flag.
	/// </summary>
	public ReplayPositionShift(ReplayPositionShift source) : base(source)
	{
	}
	public override BaseShift Clone()
	{
		return new ReplayPositionShift(this);
	}

	public override ShiftImplement CreateImplemention(DomeUnitCore unit, DomeUnitCore attacker)
	{
		return new ReplayPositionShiftImplement(this, unit);
	}

	public override ShiftImplement CreateImplemention(DomeUnitCore unit, DomeUnitCore attacker, Vector3 target_pos)
	{
		return new ReplayPositionShiftImplement(this, unit , target_pos);
	}
}


/// <summary>
/// 瞬移
/// </summary>
[Serializable, NameAttribute("瞬移", 0)]
public sealed class TelesportShift : BaseShift
{
    /// <summary>
    /// 瞬移所到位置
    /// </summary>
    [NameAttribute("瞬移位置", 1)]
    public Vector3 distance = Vector3.zero;

    public TelesportShift() : base() { }
    public TelesportShift(TelesportShift source) : base(source)
    {
        this.distance = source.distance;
    }
    public override BaseShift Clone()
    {
        return new TelesportShift(this);
    }
}

/// <summary>
/// 击退
/// </summary>
[Serializable, NameAttribute("击退", 0)]
public sealed class BeatShift : BaseShift
{
    /// <summary>
    /// 击退距离
    /// </summary>
    [NameAttribute("击退距离", 1)]
    public float distance = 1;

    public BeatShift() : base() { }
    public BeatShift(BeatShift source) : base(source)
    {
        this.distance = source.distance;
    }
    public override BaseShift Clone()
    {
        return new BeatShift(this);
    }
}

/// <summary>
/// 拉取
/// </summary>
[Serializable, NameAttribute("拉取", 0)]
public sealed class GrabShift : BaseShift
{
    public GrabShift() : base() { }
    public GrabShift(GrabShift source) : base(source)
    {
    }
    public override BaseShift Clone()
    {
        return new GrabShift(this);
    }

	/// <summary>
	/// GrabShiftImplement receives the attacker here; the overload with target_pos passes the
	/// position instead and drops the attacker.
	/// </summary>
	public override ShiftImplement CreateImplemention(DomeUnitCore unit, DomeUnitCore attacker)
	{
		return new GrabShiftImplement(this, unit, attacker);
	}

	public override ShiftImplement CreateImplemention(DomeUnitCore unit, DomeUnitCore attacker, Vector3 target_pos)
	{
		return new GrabShiftImplement(this, unit, target_pos);
	}
}

/// <summary>
/// 平推
/// </summary>
[Serializable, NameAttribute("平推", 0)]
public sealed class ShoveShift : BaseShift
{
    public ShoveShift() : base() { }
    public ShoveShift(ShoveShift source) : base(source)
    {
    }
    public override BaseShift Clone()
    {
        return new ShoveShift(this);
    }

	public override ShiftImplement CreateImplemention(DomeUnitCore unit, DomeUnitCore attacker)
	{
		// Unlike GrabShift, both ShoveShift overloads pass the attacker, and the second one adds
		// target_pos.
		return new ShoveShiftImplement(this, unit, attacker);
	}

	public override ShiftImplement CreateImplemention(DomeUnitCore unit, DomeUnitCore attacker, Vector3 target_pos)
	{
		return new ShoveShiftImplement(this, unit, attacker, target_pos);
	}
}
/// <summary>
/// 牵引
/// </summary>
[Serializable, NameAttribute("牵引", 0)]
public sealed class CatchShift : BaseShift
{
    public CatchShift() : base() { }
    public CatchShift(CatchShift source) : base(source)
    {
    }
    public override BaseShift Clone()
    {
        return new CatchShift(this);
    }
}

/// <summary>
/// 黑洞
/// </summary>
[Serializable, NameAttribute("黑洞", 0)]
public sealed class BlackHoleShift : BaseShift
{
    /// <summary>
    /// 吸入速度
    /// </summary>
    [NameAttribute("吸入速度", 1)]
    public float speed = 1;

    public BlackHoleShift() : base() { }
    public BlackHoleShift(BlackHoleShift source) : base(source)
    {
        this.speed = source.speed;
    }
    public override BaseShift Clone()
    {
        return new BlackHoleShift(this);
    }
}
