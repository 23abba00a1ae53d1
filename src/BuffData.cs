/*
 * Defines one serializable data class per skill effect kind, each derived from BaseElem: one-shot
 * and periodic healing and damage, slowing and speeding, attribute buffs and debuffs,
 * crowd-control states, shields, extra damage, clones, invisibility, summons and special effects.
 * NameAttribute tags each class and field with a label and a number. Every Clone builds a fresh
 * element through the class's copy constructor, which lets BaseElem copy its own state first, then
 * copies the subclass fields and gives each list its own storage. At use time CreateImplemention
 * turns the stored settings into a runtime ElemImplement bound to the target and, for some kinds,
 * the attacker, skill, bullet or start frame. SummonElem has no override and inherits BaseElem's
 * version.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using ComponentEngine;
using UnityEngine.UI;

/// <summary>
/// 治疗
/// </summary>
[Serializable, NameAttribute("治疗", 0)]
public sealed class CureElem : BaseElem
{
    /// <summary>
    /// 治疗公式
    /// </summary>
    [NameAttribute("治疗公式", 1)]
    public String formula = String.Empty;
    /// <summary>
    /// 能量公式
    /// </summary>
    [NameAttribute("能量公式", 2)]
    public String formula_energy = String.Empty;

    /// <summary>
    /// The parameterless constructor leaves every field at its initializer, so a new CureElem
    /// starts with two empty formulas; serializers that need a default constructor can use it as
    /// well.
    /// </summary>
    public CureElem() : base() { }
    /// <summary>
    /// Copies both formula strings after BaseElem has copied its own state. Clone relies on this
    /// constructor, so a field added to CureElem but not copied here would come back at its
    /// initializer value in every clone.
    /// </summary>
    public CureElem(CureElem source) : base(source)
    {
        this.formula = source.formula;
        this.formula_energy = source.formula_energy;
    }
    /// <summary>
    /// Returns the copy typed as BaseElem, so code holding any element can duplicate it without
    /// knowing the subclass; every element below repeats this pattern.
    /// </summary>
    public override BaseElem Clone()
    {
        return new CureElem(this);
    }
    public override ElemImplement CreateImplemention(
        uint begin_frameo,
        DomeUnitCore attacker,
        DomeUnitCore target,
		SkillHelper skill,
        Bullet bullet
        )
    {
        // CureElem is the only element in this file that forwards the bullet. begin_frameo is not
        // passed, and CureElemImplement takes target before attacker, the reverse of this method's
        // parameter order; both are DomeUnitCore, so swapping them would still compile while
        // exchanging the two units.
        return new CureElemImplement(this, target, attacker, skill, bullet);
    }
}

/// <summary>
/// 伤害,持续一段时间的伤害
/// </summary>
[Serializable, NameAttribute("伤害Buff", 0)]
public sealed class HurtBuffElem : BaseElem
{
	/// <summary>
	/// 图标
	/// </summary>
	[NameAttribute("Buff图标", 9)]
	public int _tex_id;

	/// <summary>
    /// 公式
    /// </summary>
    [NameAttribute("伤害公式", 1)]
    public String formula = String.Empty;
    /// <summary>
    /// 作用次数
    /// </summary>
    [NameAttribute("作用次数", 2)]
    public int work_times = 1;
    /// <summary>
    /// 作用间隔
    /// </summary>
    [NameAttribute("作用间隔", 3)]
    public float work_interval = 1;

	/// <summary>
	/// Buff特效
	/// </summary>
	[NameAttribute("Buff特效", 8)]
	public List<VisualEffect> _vfx = new List<VisualEffect>();

	public HurtBuffElem() : base() { }
    /// <summary>
    /// Copies formula, tick count, interval, icon and effects into the new element.
    /// </summary>
    public HurtBuffElem(HurtBuffElem source) : base(source)
    {
        this.formula = source.formula;
        this.work_times = source.work_times;
        this.work_interval = source.work_interval;
        this._tex_id = source._tex_id;
        // ConvertAll returns a new list filled with new VisualEffect objects made by its copy
        // constructor, so adding, removing or replacing effects on a clone leaves the source's
        // list unchanged; the other elements copy _vfx the same way.
        this._vfx = source._vfx.ConvertAll(v => new VisualEffect(v));
    }
    public override BaseElem Clone()
    {
        return new HurtBuffElem(this);
    }
    public override ElemImplement CreateImplemention(
        uint begin_frameo,
        DomeUnitCore attacker,
        DomeUnitCore target,
		SkillHelper skill,
        Bullet bullet
        )
    {
        // The timed damage keeps the attacker, again placed after target, together with
        // begin_frameo; the constructor's order is element, target, attacker, frame. Skill and
        // bullet are dropped.
        return new HurtBuffElemImplement(this, target, attacker, begin_frameo);
    }
}

/// <summary>
/// 伤害,持续一段时间的伤害
/// </summary>
[Serializable, NameAttribute("持续伤害Buff", 0)]
public sealed class ContinuousHurtElem : BaseElem
{
	/// <summary>
	/// 图标
	/// </summary>
	[NameAttribute("Buff图标", 9)]
	public int _tex_id;

	/// <summary>
	/// 公式
	/// </summary>
	[NameAttribute("伤害公式", 1)]
	public String formula = String.Empty;
	/// <summary>
	/// 作用次数
	/// </summary>
	[NameAttribute("作用次数", 2)]
	public int work_times = 1;
	/// <summary>
	/// 作用间隔
	/// </summary>
	[NameAttribute("作用间隔", 3)]
	public float work_interval = 1;
	/// <summary>
	/// 技能类型
	/// </summary>
	[NameAttribute("技能类型", 4)]
	public List<int> work_skills = new List<int>();
	/// <summary>
	/// 叠加次数
	/// </summary>
	[NameAttribute("叠加次数", 5)]
	public int overlying_count = 1;

	/// <summary>
	/// Buff特效
	/// </summary>
	[NameAttribute("Buff特效", 8)]
	public List<VisualEffect> _vfx = new List<VisualEffect>();

	public ContinuousHurtElem() : base() { }
	/// <summary>
	/// Copies formula, tick count, interval, skill filter, stack count, icon and effects into the
	/// new element.
	/// </summary>
	public ContinuousHurtElem(ContinuousHurtElem source) : base(source)
	{
		this.formula = source.formula;
		this.work_times = source.work_times;
		this.work_interval = source.work_interval;
		// work_skills gets its own List, so editing the clone's skill filter cannot change the
		// source, as it would if the reference were shared.
		this.work_skills = new List<int>(source.work_skills);
		this.overlying_count = source.overlying_count;
		this._tex_id = source._tex_id;
		this._vfx = source._vfx.ConvertAll(v => new VisualEffect(v));
	}
	public override BaseElem Clone()
	{
		return new ContinuousHurtElem(this);
	}
	public override ElemImplement CreateImplemention(
		uint begin_frameo,
		DomeUnitCore attacker,
		DomeUnitCore target,
		SkillHelper skill,
		Bullet bullet
		)
	{
		// Only the element, target and start frame reach ContinuousHurtElemImplement; unlike
		// HurtBuffElem, the attacker is not forwarded, and the skill filter and stack count travel
		// inside the element.
		return new ContinuousHurtElemImplement(this, target, begin_frameo);
	}
}

/// <summary>
/// 速度
/// </summary>
[Serializable, NameAttribute("减速Buff", 0)]
public sealed class SlowDownElem : BaseElem
{
	/// <summary>
	/// 图标
	/// </summary>
	[NameAttribute("Buff图标", 9)]
	public int _tex_id;

	/// <summary>
    /// 时间
    /// </summary>
    [NameAttribute("作用时长", 1)]
    public float time = 1;
    /// <summary>
    /// 比率
    /// </summary>
    [NameAttribute("减速比(‰)", 2)]
    public int rate_value = 200;

	/// <summary>
	/// Buff特效
	/// </summary>
	[NameAttribute("Buff特效", 8)]
	public List<VisualEffect> _vfx = new List<VisualEffect>();

	public SlowDownElem() : base() { }
    /// <summary>
    /// Copies duration and rate; rate_value is per mille, so the default 200 stands for 200/1000,
    /// i.e. 20%, and 1000 would be 100%.
    /// </summary>
    public SlowDownElem(SlowDownElem source) : base(source)
    {
        this.time = source.time;
        this.rate_value = source.rate_value;
        this._tex_id = source._tex_id;
        this._vfx = source._vfx.ConvertAll(v => new VisualEffect(v));
    }
    public override BaseElem Clone()
    {
        return new SlowDownElem(this);
    }
    public override ElemImplement CreateImplemention(
        uint begin_frameo, 
        DomeUnitCore attacker, 
        DomeUnitCore target,
		SkillHelper skill,
		Bullet bullet
        )
    {
        // Slowing and speeding up both build a SpeedElemImplement from the element and target
        // alone; the element object is the only argument that differs between the two, so the
        // implementation has to tell them apart through it.
        return new SpeedElemImplement(this, target);
    }
}

/// <summary>
/// 速度
/// </summary>
[Serializable, NameAttribute("加速Buff", 0)]
public sealed class SpeedUpElem : BaseElem
{
	/// <summary>
	/// 图标
	/// </summary>
	[NameAttribute("Buff图标", 9)]
	public int _tex_id;

	/// <summary>
	/// 时间
	/// </summary>
	[NameAttribute("作用时长", 1)]
    public float time = 1;
    /// <summary>
    /// 比率
    /// </summary>
    [NameAttribute("加速比(‰)", 2)]
    public int rate_value = 200;

	/// <summary>
	/// Buff特效
	/// </summary>
	[NameAttribute("Buff特效", 8)]
	public List<VisualEffect> _vfx = new List<VisualEffect>();

	public SpeedUpElem() : base() { }
    /// <summary>
    /// Same copy as SlowDownElem; the 200 default here also reads as 20% on the per-mille scale.
    /// </summary>
    public SpeedUpElem(SpeedUpElem source) : base(source)
    {
        this.time = source.time;
        this.rate_value = source.rate_value;
        this._tex_id = source._tex_id;
        this._vfx = source._vfx.ConvertAll(v => new VisualEffect(v));
    }
    public override BaseElem Clone()
    {
        return new SpeedUpElem(this);
    }
    public override ElemImplement CreateImplemention(
        uint begin_frameo, 
        DomeUnitCore attacker, 
        DomeUnitCore target,
		SkillHelper skill,
		Bullet bullet
        )
    {
        // Frame, attacker, skill and bullet are all discarded here, exactly as for SlowDownElem.
        return new SpeedElemImplement(this, target);
    }
}

/// <summary>
/// 治疗
/// </summary>
[Serializable, NameAttribute("治疗Buff", 0)]
public sealed class CureBuffElem : BaseElem
{
	/// <summary>
	/// 图标
	/// </summary>
	[NameAttribute("Buff图标", 9)]
	public int _tex_id;

    /// <summary>
    /// 公式
    /// </summary>
    [NameAttribute("治疗公式", 1)]
    public String formula = String.Empty;
    /// <summary>
    /// 作用次数
    /// </summary>
    [NameAttribute("作用次数", 2)]
    public int work_times = 1;
    /// <summary>
    /// 作用间隔
    /// </summary>
    [NameAttribute("作用间隔", 3)]
    public float work_interval = 1;

	/// <summary>
	/// Buff特效
	/// </summary>
	[NameAttribute("Buff特效", 8)]
	public List<VisualEffect> _vfx = new List<VisualEffect>();

	public CureBuffElem() : base() { }
    /// <summary>
    /// Copies formula, tick count, interval, icon and effects into the new element.
    /// </summary>
    public CureBuffElem(CureBuffElem source) : base(source)
    {
        this.formula = source.formula;
        this.work_times = source.work_times;
        this.work_interval = source.work_interval;
        this._tex_id = source._tex_id;
        this._vfx = source._vfx.ConvertAll(v => new VisualEffect(v));
    }
    public override BaseElem Clone()
    {
        return new CureBuffElem(this);
    }
    public override ElemImplement CreateImplemention(
        uint begin_frameo,
        DomeUnitCore attacker,
        DomeUnitCore target,
		SkillHelper skill,
        Bullet bullet
        )
    {
        // Periodic healing gets the target and start frame but not the attacker, whereas the
        // one-shot CureElem also passes attacker, skill and bullet.
        return new CureBuffElemImplement(this, target, begin_frameo);
    }
}

/// <summary>
/// 增益
/// </summary>
[Serializable, NameAttribute("增益Buff", 0)]
public sealed class BuffElem : BaseElem
{
	/// <summary>
	/// 图标
	/// </summary>
	[NameAttribute("Buff图标", 9)]
	public int _tex_id;

	/// <summary>
    /// 公式
    /// </summary>
    [NameAttribute("增益公式0", 1)]
    public String formula = "1";
    /// <summary>
    /// 作用属性
    /// </summary>
    [NameAttribute("作用属性0", 2)]
    public EnumAttrType work_attr = EnumAttrType.iCurrHp;
    /// <summary>
    /// 公式
    /// </summary>
    [NameAttribute("增益公式1", 3)]
    public String formula1 = String.Empty;
    /// <summary>
    /// 作用属性
    /// </summary>
    [NameAttribute("作用属性1", 4)]
    public EnumAttrType work_attr1 = EnumAttrType.iCurrHp;
    /// <summary>
    /// 公式
    /// </summary>
    [NameAttribute("增益公式2", 5)]
    public String formula2 = String.Empty;
    /// <summary>
    /// 作用属性
    /// </summary>
    [NameAttribute("作用属性2", 6)]
    public EnumAttrType work_attr2 = EnumAttrType.iCurrHp;
    /// <summary>
    /// 作用时长
    /// </summary>
    [NameAttribute("作用时长", 7)]
    public float time = 1;

	/// <summary>
	/// Buff特效
	/// </summary>
	[NameAttribute("Buff特效", 8)]
	public List<VisualEffect> _vfx = new List<VisualEffect>();

	/// <summary>
	/// Defaults give slot 0 the formula "1" on iCurrHp and a duration of 1; slots 1 and 2 start
	/// with empty formulas, also on iCurrHp.
	/// </summary>
	public BuffElem() : base() { }
    /// <summary>
    /// Copies all three formula/attribute pairs, the duration, icon and effects. Enums and strings
    /// are copied by value or are immutable.
    /// </summary>
    public BuffElem(BuffElem source) : base(source)
    {
        this.formula = source.formula;
        this.work_attr = source.work_attr;
        this.formula1 = source.formula1;
        this.work_attr1 = source.work_attr1;
        this.formula2 = source.formula2;
        this.work_attr2 = source.work_attr2;
        this.time = source.time;
        this._tex_id = source._tex_id;
        this._vfx = source._vfx.ConvertAll(v => new VisualEffect(v));
    }

    #region 解决兼容性问题
    /// <summary>
    /// The three properties below give BuffElem the work_times, work_interval and level member
    /// names used on the tick-based elements. work_times always reads 1 and drops any value written
    /// to it.
    /// </summary>
    public int work_times
    {
        get{ return 1;}
        set {}
    }
    /// <summary>
    /// Aliases time in both directions: setting work_interval to 5 stores 5 in time, and reading it
    /// returns time, so the two names cannot disagree.
    /// </summary>
    public float work_interval
    {
        get {return time;}
        set {time = value;}
    }
    /// <summary>
    /// Reads 0 whatever is assigned, because the setter discards its value.
    /// </summary>
    public byte level
    {
        get {return 0;}
        set {}
    }
    #endregion

    public override BaseElem Clone()
    {
        return new BuffElem(this);
    }
    public override ElemImplement CreateImplemention(
        uint begin_frameo, 
        DomeUnitCore attacker, 
        DomeUnitCore target,
		SkillHelper skill,
		Bullet bullet
        )
    {
        // The three formula/attribute pairs and the duration reach BuffElemImplement inside the
        // element; apart from it only the target and start frame are passed.
        return new BuffElemImplement(this,target, begin_frameo);
    }
}

/// <summary>
/// 减益
/// </summary>
[Serializable, NameAttribute("减益Buff", 0)]
public sealed class DebuffElem : BaseElem
{
    /// <summary>
    /// 比率
    /// </summary>
    [NameAttribute("减益比(‰)", 1)]
    public int rate_value = 200;
    /// <summary>
    /// 作用属性
    /// </summary>
    [NameAttribute("作用属性0", 2)]
    public EnumAttrType work_attr = EnumAttrType.iCurrHp;
    /// <summary>
    /// 比率
    /// </summary>
    [NameAttribute("减益比(‰)", 3)]
    public int rate_value1 = 0;
    /// <summary>
    /// 作用属性
    /// </summary>
    [NameAttribute("作用属性1", 4)]
    public EnumAttrType work_attr1 = EnumAttrType.iCurrHp;
    /// <summary>
    /// 比率
    /// </summary>
    [NameAttribute("减益比(‰)", 5)]
    public int rate_value2 = 0;
    /// <summary>
    /// 作用属性
    /// </summary>
    [NameAttribute("作用属性2", 6)]
    public EnumAttrType work_attr2 = EnumAttrType.iCurrHp;
    /// <summary>
    /// 作用时长
    /// </summary>
    [NameAttribute("作用时长", 7)]
    public float time = 1;

	/// <summary>
	/// 图标
	/// </summary>
	[NameAttribute("Buff图标", 9)]
	public int _tex_id;

	/// <summary>
	/// Buff特效
	/// </summary>
	[NameAttribute("Buff特效", 8)]
	public List<VisualEffect> _vfx = new List<VisualEffect>();

	public DebuffElem() : base() { }
    /// <summary>
    /// Copies all three rate/attribute pairs, the duration, icon and effects.
    /// </summary>
    public DebuffElem(DebuffElem source) : base(source)
    {
        // Only the first slot has a nonzero default rate, 200‰ (20%); slots 1 and 2 start at 0‰,
        // each paired with iCurrHp until edited.
        this.rate_value = source.rate_value;
        this.work_attr = source.work_attr;
        this.rate_value1 = source.rate_value1;
        this.work_attr1 = source.work_attr1;
        this.rate_value2 = source.rate_value2;
        this.work_attr2 = source.work_attr2;
        this.time = source.time;
        this._tex_id = source._tex_id;
        this._vfx = source._vfx.ConvertAll(v => new VisualEffect(v));
    }

	public void OnVfxChange(GameObject control, object obj)
	{
	}
	#region 解决兼容性问题
	/// <summary>
	/// Same adapters as in BuffElem: work_times is fixed at 1, work_interval reads and writes time,
	/// level is fixed at 0, and writes to the fixed ones are lost.
	/// </summary>
	public int work_times
    {
        get { return 1; }
        set { }
    }
    public float work_interval
    {
        get { return time; }
        set { time = value; }
    }
    public byte level
    {
        get { return 0; }
        set { }
    }
    #endregion

    public override BaseElem Clone()
    {
        return new DebuffElem(this);
    }
    public override ElemImplement CreateImplemention(
        uint begin_frameo, 
        DomeUnitCore attacker, 
        DomeUnitCore target,
		SkillHelper skill,
		Bullet bullet
        )
    {
        // DebuffElemImplement gets the element, target and start frame, the same inputs as
        // BuffElemImplement.
        return new DebuffElemImplement(this, target, begin_frameo);
    }
}

/// <summary>
/// 触发式Buff（减益）
/// </summary>
[Serializable, NameAttribute("触发式Buff", 0)]
public sealed class TriggerBuffElem : BaseElem
{
    /// <summary>
    /// 公式
    /// </summary>
    [NameAttribute("公式", 1)]
    public String formula = "1";
    /// <summary>
    /// 作用属性
    /// </summary>
    [NameAttribute("作用属性", 2)]
    public EnumAttrType work_attr = EnumAttrType.iCurrHp;
    /// <summary>
    /// 作用对象
    /// </summary>
    [NameAttribute("作用对象", 3)]
    public BulletTarget target;
    /// <summary>
    /// 触发条件
    /// </summary>
    [NameAttribute("触发条件", 4)]
    public ElemTriggerType trigger = ElemTriggerType.EDodge;
    /// <summary>
    /// 叠加次数
    /// </summary>
    [NameAttribute("叠加次数", 5)]
    public int overlying_count = 1;
    /// <summary>
    /// 持续时间
    /// </summary>
    [NameAttribute("持续时间", 6)]
    public float time = -1;

	/// <summary>
	/// 图标
	/// </summary>
	[NameAttribute("Buff图标", 9)]
	public int _tex_id;

	/// <summary>
	/// Buff特效
	/// </summary>
	[NameAttribute("Buff特效", 8)]
	public List<VisualEffect> _vfx = new List<VisualEffect>();
	/// <summary>
	/// A fresh trigger element starts with formula "1", iCurrHp, trigger ElemTriggerType.EDodge and
	/// a stack count of 1, while time starts at -1.
	/// </summary>
	public TriggerBuffElem() : base() { }
    /// <summary>
    /// Copies formula, attribute, target selector, trigger condition, stack count, duration, icon and
    /// effects.
    /// </summary>
    public TriggerBuffElem(TriggerBuffElem source) : base(source)
    {
        this.formula = source.formula;
        this.work_attr = source.work_attr;
        // This target is the BulletTarget setting stored in the element, not a unit; it is copied
        // along with the trigger condition and stack count.
        this.target = source.target;
        this.trigger = source.trigger;
        this.overlying_count = source.overlying_count;
        this.time = source.time;
        this._tex_id = source._tex_id;
        this._vfx = source._vfx.ConvertAll(v => new VisualEffect(v));
    }
    public override BaseElem Clone()
    {
        return new TriggerBuffElem(this);
    }
    public override ElemImplement CreateImplemention(
        uint begin_frameo, 
        DomeUnitCore attacker, 
        DomeUnitCore target,
		SkillHelper skill,
        Bullet bullet
        )
    {
        // Inside this method the parameter target hides the BulletTarget field of the same name,
        // so the implementation receives the DomeUnitCore passed in, and the configured
        // BulletTarget reaches it only as part of this.
        return new TriggerBuffElemImplement(this, target, begin_frameo);
    }
}

/// <summary>
/// 眩晕DEBUFF
/// </summary>
[Serializable, NameAttribute("眩晕DEBUFF", 0)]
public sealed class StunElem : BaseElem
{
    /// <summary>
    /// 作用时长
    /// </summary>
    [NameAttribute("持续时间", 1)]
    public float time = 1;

	/// <summary>
	/// 图标
	/// </summary>
	[NameAttribute("Buff图标", 9)]
	public int _tex_id;

	/// <summary>
	/// Buff特效
	/// </summary>
	[NameAttribute("Buff特效", 8)]
	public List<VisualEffect> _vfx = new List<VisualEffect>();

	public StunElem() : base() { }
    /// <summary>
    /// Duration, icon and effects are the only state StunElem adds to BaseElem, and all three are
    /// copied.
    /// </summary>
    public StunElem(StunElem source) : base(source)
    {
        this.time = source.time;
        this._tex_id = source._tex_id;
        this._vfx = source._vfx.ConvertAll(v => new VisualEffect(v));
    }
    public override BaseElem Clone()
    {
        return new StunElem(this);
    }
    public override ElemImplement CreateImplemention(
        uint begin_frameo, 
        DomeUnitCore attacker, 
        DomeUnitCore target,
		SkillHelper skill,
		Bullet bullet
        )
    {
        // The stun, freeze, enchain and silence elements pass begin_frameo first and the element
        // last, the reverse of most elements in this file; keep that order when editing these
        // calls.
        return new StunElemImplement(begin_frameo, target, this);
    }
}

/// <summary>
/// 冰冻DEBUFF
/// </summary>
[Serializable, NameAttribute("冰冻DEBUFF", 0)]
public sealed class FreezeElem : BaseElem
{
    /// <summary>
    /// 作用时长
    /// </summary>
    [NameAttribute("持续时间", 1)]
    public float time = 1;

	/// <summary>
	/// 图标
	/// </summary>
	[NameAttribute("Buff图标", 9)]
	public int _tex_id;

	/// <summary>
	/// Buff特效
	/// </summary>
	[NameAttribute("Buff特效", 8)]
	public List<VisualEffect> _vfx = new List<VisualEffect>();

	public FreezeElem() : base() { }
    public FreezeElem(FreezeElem source) : base(source)
    {
        // Same three fields as StunElem: duration, icon and a fresh effect list.
        this.time = source.time;
        this._tex_id = source._tex_id;
        this._vfx = source._vfx.ConvertAll(v => new VisualEffect(v));
    }
    public override BaseElem Clone()
    {
        return new FreezeElem(this);
    }
    public override ElemImplement CreateImplemention(
        uint begin_frameo, 
        DomeUnitCore attacker, 
        DomeUnitCore target,
		SkillHelper skill,
		Bullet bullet
        )
    {
        // Frame, target, element: the same argument order as StunElem.
        return new FreezeElemImplement(begin_frameo, target, this);
    }
}

/// <summary>
/// 束缚DEBUFF
/// </summary>
[Serializable, NameAttribute("束缚DEBUFF", 0)]
public sealed class EnchainElem : BaseElem
{
    /// <summary>
    /// 作用时长
    /// </summary>
    [NameAttribute("持续时间", 1)]
    public float time = 1;

	/// <summary>
	/// 图标
	/// </summary>
	[NameAttribute("Buff图标", 9)]
	public int _tex_id;

	/// <summary>
	/// Buff特效
	/// </summary>
	[NameAttribute("Buff特效", 8)]
	public List<VisualEffect> _vfx = new List<VisualEffect>();

	public EnchainElem() : base() { }
    public EnchainElem(EnchainElem source) : base(source)
    {
        this.time = source.time;
        this._tex_id = source._tex_id;
        this._vfx = source._vfx.ConvertAll(v => new VisualEffect(v));
    }
    public override BaseElem Clone()
    {
        return new EnchainElem(this);
    }
    public override ElemImplement CreateImplemention(
        uint begin_frameo, 
        DomeUnitCore attacker, 
        DomeUnitCore target,
		SkillHelper skill,
		Bullet bullet
        )
    {
        return new EnchainElemImplement(begin_frameo, target, this);
    }
}

/// <summary>
/// 沉默DEBUFF
/// </summary>
[Serializable, NameAttribute("沉默DEBUFF", 0)]
public sealed class SilenceElem : BaseElem
{
    /// <summary>
    /// 作用时长
    /// </summary>
    [NameAttribute("持续时间", 1)]
    public float time = 1;

	/// <summary>
	/// 图标
	/// </summary>
	[NameAttribute("Buff图标", 9)]
	public int _tex_id;

	/// <summary>
	/// Buff特效
	/// </summary>
	[NameAttribute("Buff特效", 8)]
	public List<VisualEffect> _vfx = new List<VisualEffect>();

	public SilenceElem() : base() { }
    public SilenceElem(SilenceElem source) : base(source)
    {
        this.time = source.time;
        this._tex_id = source._tex_id;
        this._vfx = source._vfx.ConvertAll(v => new VisualEffect(v));
    }
    public override BaseElem Clone()
    {
        return new SilenceElem(this);
    }
    public override ElemImplement CreateImplemention(
        uint begin_frameo, 
        DomeUnitCore attacker, 
        DomeUnitCore target,
		SkillHelper skill,
		Bullet bullet
        )
    {
        // Last of the four frame-first constructions; attacker, skill and bullet are ignored.
        return new SilenceElemImplement(begin_frameo, target, this);
    }
}

/// <summary>
/// 召唤效果
/// </summary>
[Serializable, NameAttribute("召唤", 0)]
public sealed class SummonElem : BaseElem
{
    /// <summary>
    /// 召唤事件id
    /// </summary>
    [NameAttribute("召唤事件", 1)]
    public int summon_event_id = -1;

	/// <summary>
	/// 图标
	/// </summary>
	[NameAttribute("Buff图标", 9)]
	public int _tex_id;

	/// <summary>
	/// Buff特效
	/// </summary>
	[NameAttribute("Buff特效", 8)]
	public List<VisualEffect> _vfx = new List<VisualEffect>();

	public SummonElem() : base() { }
    /// <summary>
    /// Copies the summon event id, icon and effects into the new element.
    /// </summary>
    public SummonElem(SummonElem source) : base(source)
    {
        // The summon event id, default -1, is copied as a plain int; the element stores only the
        // id, not the event it names.
        this.summon_event_id = source.summon_event_id;
        this._tex_id = source._tex_id;
        this._vfx = source._vfx.ConvertAll(v => new VisualEffect(v));
    }
    /// <summary>
    /// SummonElem overrides Clone but not CreateImplemention, so building its runtime object falls
    /// through to the inherited BaseElem version.
    /// </summary>
    public override BaseElem Clone()
    {
        return new SummonElem(this);
    }
}

/// <summary>
/// 护盾
/// </summary>
[Serializable, NameAttribute("减伤护盾", 0)]
public sealed class ShieldElem : BaseElem
{
    /// <summary>
    /// 公式
    /// </summary>
    [NameAttribute("减伤公式", 1)]
    public String formual = "1";
    /// <summary>
    /// 时间
    /// </summary>
    [NameAttribute("持续时间", 2)]
    public float time = 1;
    /// <summary>
    /// 目标类型
    /// </summary>
    [NameAttribute("目标类型", 3)]
    public List<int> work_target_type = new List<int>();
    /// <summary>
    /// 护盾类型
    /// </summary>
    [NameAttribute("护盾类型", 3)]
    public ShieldType type;

	/// <summary>
	/// 图标
	/// </summary>
	[NameAttribute("Buff图标", 9)]
	public int _tex_id;

	/// <summary>
	/// Buff特效
	/// </summary>
	[NameAttribute("Buff特效", 8)]
	public List<VisualEffect> _vfx = new List<VisualEffect>();

	/// <summary>
	/// A new shield starts with formula "1", duration 1, an empty target-type list and the default
	/// ShieldType value.
	/// </summary>
	public ShieldElem() : base() { }
    /// <summary>
    /// Copies type, formula, duration, icon and effects into the new element.
    /// </summary>
    public ShieldElem(ShieldElem source) : base(source)
    {
        this.type = source.type;
        this.formual = source.formual;
        this.time = source.time;
        // The target-type list is copied into a new List; the other fields are assigned directly.
        this.work_target_type = new List<int>(source.work_target_type);
        this._tex_id = source._tex_id;
        this._vfx = source._vfx.ConvertAll(v => new VisualEffect(v));
    }
    public override BaseElem Clone()
    {
        return new ShieldElem(this);
    }
    public override ElemImplement CreateImplemention(
        uint begin_frameo, 
        DomeUnitCore attacker, 
        DomeUnitCore target,
		SkillHelper skill,
		Bullet bullet)
    {
        // The shield is built for the target with the start frame; the unit passed as attacker is
        // not forwarded.
        return new ShieldElemImplement(this, target,begin_frameo);
    }
}

/// <summary>
/// 护盾
/// </summary>
[Serializable, NameAttribute("抵挡护盾", 0)]
public sealed class ParryShieldElem : BaseElem
{
    /// <summary>
    /// 抵挡次数
    /// </summary>
    [NameAttribute("抵挡次数", 1)]
    public int count = 1;
    /// <summary>
    /// 时间
    /// </summary>
    [NameAttribute("持续时间", 2)]
    public float time = 1;
    /// <summary>
    /// 抵挡时附加伤害
    /// </summary>
    [NameAttribute("伤害公式", 3)]
    public String formula = String.Empty;
    /// <summary>
    /// 概率
    /// </summary>
    [NameAttribute("成功率(‰)", 4)]
    public int rate = 1000;
    /// <summary>
    /// 技能类型
    /// </summary>
    [NameAttribute("技能类型", 5)]
    public List<int> work_skills = new List<int>();

	/// <summary>
	/// 图标
	/// </summary>
	[NameAttribute("Buff图标", 9)]
	public int _tex_id;
	
	/// <summary>
	/// Buff特效
	/// </summary>
	[NameAttribute("Buff特效", 8)]
	public List<VisualEffect> _vfx = new List<VisualEffect>();

	/// <summary>
	/// A new parry shield starts with a count of 1, duration 1, an empty formula, a 1000‰ rate and
	/// an empty skill list.
	/// </summary>
	public ParryShieldElem() : base() { }
    public ParryShieldElem(ParryShieldElem source) : base(source)
    {
        this.count = source.count;
        this.time = source.time;
        this.formula = source.formula;
        // rate is per mille: 1000 is 100% and 500 would be 50%. The skill list gets its own copy,
        // so clones can diverge.
        this.rate = source.rate;
        this.work_skills = new List<int>(source.work_skills);
        this._tex_id = source._tex_id;
        this._vfx = source._vfx.ConvertAll(v => new VisualEffect(v));
    }
    public override BaseElem Clone()
    {
        return new ParryShieldElem(this);
    }
    public override ElemImplement CreateImplemention(
        uint begin_frameo, 
        DomeUnitCore attacker, 
        DomeUnitCore target,
		SkillHelper skill,
		Bullet bullet)
    {
        // ParryShieldElemImplement gets the element, target and start frame; the count, rate,
        // formula and skill list reach it through the element.
        return new ParryShieldElemImplement(this, target, begin_frameo);
    }
}

/// <summary>
/// 额外伤害
/// </summary>
[Serializable, NameAttribute("额外伤害", 0)]
public sealed class HurtDeepenElem : BaseElem
{
    /// <summary>
    /// 概率
    /// </summary>
    [NameAttribute("触发机率(‰)", 1)]
    public int rate_value = 1000;
    /// <summary>
    /// 公式
    /// </summary>
    [NameAttribute("伤害公式", 2)]
    public String formula = "1";
    /// <summary>
    /// 技能类型
    /// </summary>
    [NameAttribute("技能类型", 3)]
    public List<int> work_skills_type = new List<int>();
    /// <summary>
    /// 目标类型
    /// </summary>
    [NameAttribute("目标类型", 4)]
    public List<int> work_target_type = new List<int>();
    /// <summary>
    /// 持续时间
    /// </summary>
    [NameAttribute("持续时间", 5)]
    public float time = -1;
    
    /// <summary>
	/// 图标
	/// </summary>
	[NameAttribute("Buff图标", 10)]
	public int _tex_id;
	
    /// <summary>
	/// Buff特效
	/// </summary>
	[NameAttribute("Buff特效", 9)]
	public List<VisualEffect> _vfx = new List<VisualEffect>();

	public HurtDeepenElem() : base() { }
    public HurtDeepenElem(HurtDeepenElem source) : base(source)
    {
        // rate_value uses the same per-mille scale and defaults to 1000 (100%), while time
        // defaults to -1 rather than the 1 used by most elements.
        this.rate_value = source.rate_value;
        this.formula = source.formula;
        // Both filter lists, target types and skill types, get new List copies, so each clone's
        // filters can be edited on their own.
        this.work_target_type = new List<int>(source.work_target_type);
        this.work_skills_type = new List<int>(source.work_skills_type);
        this.time = source.time;
        this._tex_id = source._tex_id;
        this._vfx = source._vfx.ConvertAll(v => new VisualEffect(v));
    }
    public override BaseElem Clone()
    {
        return new HurtDeepenElem(this);
    }
    public override ElemImplement CreateImplemention(
        uint begin_frameo, 
        DomeUnitCore attacker, 
        DomeUnitCore target,
		SkillHelper skill,
		Bullet bullet
        )
    {
        // HurtDeepenElemImplement gets only the element, target and start frame; the attacker is
        // not passed.
        return new HurtDeepenElemImplement(this, target, begin_frameo);
    }
}

/// <summary>
/// 分身
/// </summary>
[Serializable, NameAttribute("分身", 0)]
public sealed class BunshinElem : BaseElem
{
    /// <summary>
    /// 个数
    /// </summary>
    [NameAttribute("分身个数", 1)]
    public int num = 1;
    /// <summary>
    /// 时间
    /// </summary>
    [NameAttribute("持续时间", 2)]
    public float time = 1;
    /// <summary>
    /// 攻击率
    /// </summary>
    [NameAttribute("继承攻击率(‰)", 1)]
    public int attack_rate = 1000;
    /// <summary>
    /// 受伤率
    /// </summary>
    [NameAttribute("受伤率(‰)", 1)]
    public int hurt_rate = 1000;

	/// <summary>
	/// 图标
	/// </summary>
	[NameAttribute("Buff图标", 9)]
	public int _tex_id;

	/// <summary>
	/// Buff特效
	/// </summary>
	[NameAttribute("Buff特效", 8)]
	public List<VisualEffect> _vfx = new List<VisualEffect>();

	public BunshinElem() : base() { }
    /// <summary>
    /// Copies count, duration, both rates, icon and effects.
    /// </summary>
    public BunshinElem(BunshinElem source) : base(source)
    {
        // num, time and both rates are value copies; there is no list besides _vfx to duplicate.
        this.num = source.num;
        this.time = source.time;
        // Both rates are per mille like the others in this file, so the 1000 defaults are 100%
        // each.
        this.attack_rate = source.attack_rate;
        this.hurt_rate = source.hurt_rate;
        this._tex_id = source._tex_id;
        this._vfx = source._vfx.ConvertAll(v => new VisualEffect(v));
    }
    public override BaseElem Clone()
    {
        return new BunshinElem(this);
    }
    public override ElemImplement CreateImplemention(
        uint begin_frameo, 
        DomeUnitCore attacker, 
        DomeUnitCore target,
		SkillHelper skill,
        Bullet bullet
        )
    {
        // BunshinElemImplement receives the element, target and start frame; count, duration and
        // both rates come from the element.
        return new BunshinElemImplement(this, target, begin_frameo);
    }
}

/// <summary>
/// 隐身
/// </summary>
[Serializable, NameAttribute("隐身", 0)]
public sealed class InvisableElem : BaseElem
{
    /// <summary>
    /// 退出条件
    /// </summary>
    [NameAttribute("退出条件", 1)]
    public byte disable_req;
    /// <summary>
    /// 时间
    /// </summary>
    [NameAttribute("持续时间", 2)]
    public float time = 1;

	/// <summary>
	/// 图标
	/// </summary>
	[NameAttribute("Buff图标", 9)]
	public int _tex_id;

	/// <summary>
	/// Buff特效
	/// </summary>
	[NameAttribute("Buff特效", 8)]
	public List<VisualEffect> _vfx = new List<VisualEffect>();

	public InvisableElem() : base() { }
    /// <summary>
    /// Copies duration, exit condition, icon and effects.
    /// </summary>
    public InvisableElem(InvisableElem source) : base(source)
    {
        this.time = source.time;
        this.disable_req = source.disable_req;
        this._tex_id = source._tex_id;
        this._vfx = source._vfx.ConvertAll(v => new VisualEffect(v));
    }
    public override BaseElem Clone()
    {
        return new InvisableElem(this);
    }
    public override ElemImplement CreateImplemention(
        uint begin_frameo, 
        DomeUnitCore attacker, 
        DomeUnitCore target,
		SkillHelper skill,
        Bullet bullet
        )
    {
        // InvisableElemImplement receives the element, target and start frame; disable_req and
        // time travel inside the element.
        return new InvisableElemImplement(this, target, begin_frameo);
    }
}

/// <summary>
/// 特效效果
/// </summary>
[Serializable, NameAttribute("特殊效果", 0)]
public sealed class SpecialElem : BaseElem
{
	/// <summary>
	/// 效果ID
	/// </summary>
	[NameAttribute("效果ID", 1)]
	public int ID = -1;

	public SpecialElem() : base() { }
    public SpecialElem(SpecialElem source) : base(source)
    {
        // SpecialElem has no icon or effect list, so the ID is the only state the copy adds to
        // BaseElem's.
        ID = source.ID;
    }
    public override BaseElem Clone()
    {
        return new SpecialElem(this);
    }
    public override ElemImplement CreateImplemention(
        uint begin_frameo, 
        DomeUnitCore attacker, 
        DomeUnitCore target,
		SkillHelper skill,
        Bullet bullet
        )
    {
        // Attacker comes before target here, unlike CureElem and HurtBuffElem, and the skill is
        // passed too; begin_frameo and bullet are not forwarded.
        return new SpecialElemImplement(this, attacker, target, skill);
    }
}
