using System;
using System.Collections.Generic;
using UnityEngine;

namespace ComponentEngine
{
    /// <summary>
    /// 战斗预处理类: the fighting units, the loaded skills, the skill formulas and the combat
    /// callbacks. DomeSceneCore makes the one instance in its static constructor, so Instance and
    /// DomeSceneCore.fightManager are the same object.
    /// </summary>
    public class FightManager
    {
        private static FightManager instance;

        /// <summary>
        /// Units that take part in fights, in the order they were added; FindTarget and the bullets
        /// search this list.
        /// </summary>
        public LinkedList<DomeUnitCore> Actors = new LinkedList<DomeUnitCore>();

        /// <summary>
        /// Loaded skill assets keyed by skill id. The game adds each one when its bundle has loaded.
        /// </summary>
        private Dictionary<int, Skill> skills = new Dictionary<int, Skill>();

        public PlayActionDelegate OnPlayAction;
        public PlayActionEndDelegate OnPlayActionEnd;
        public PlayHitDelegate OnPlayHit;
        public PlaySkillDelegate OnPlaySkill;
        public EmitBulletDelegate OnEmitBullet;
        public ShiftEndDelegate OnShiftEnd;

        /// <summary>
        /// Damage formulas that the game supplies (its Utils); null until the game assigns them.
        /// CombatPartComponent calls them when it works out a hit.
        /// </summary>
        public CalcRecovery CalcRecovery;
        public CalcFinaDamage CalcFinalDamage;
        public CalcCritRate CalcCritRate;

        public FightManager()
        {
            instance = this;
        }

        public static FightManager Instance
        {
            get { return instance; }
        }

        public void AddSkill(int skill_id, Skill skill)
        {
            skills[skill_id] = skill;
        }

        /// <summary>
        /// Returns null while the skill's bundle has not been loaded.
        /// </summary>
        public Skill GetSkill(int skill_id)
        {
            Skill skill = null;
            skills.TryGetValue(skill_id, out skill);
            return skill;
        }

        /// <summary>
        /// max is the skill's max_attack_dis. min is the nearest distance its bullets can reach:
        /// a ring or fan collision leaves a hole of start_radius around the bullet, any other shape
        /// reaches 0. Both are left unchanged when the skill is not loaded.
        /// </summary>
        public void GetSkillRange(int id, ref float min, ref float max)
        {
            Skill skill = GetSkill(id);
            if (skill == null)
                return;
            max = skill.max_attack_dis;
            float nearest = -1;
            for (int i = 0; i < skill.actions.Count; ++i)
            {
                for (int j = 0; j < skill.actions[i].bullet_suits.Count; ++j)
                {
                    Bullet bullet = skill.actions[i].bullet_suits[j].bullet;
                    if (bullet == null)
                        continue;
                    float reach = 0;
                    if (bullet.collision.collide_shape == ComponentEngine.Extend.CollisionShape.Circular || bullet.collision.collide_shape == ComponentEngine.Extend.CollisionShape.Fan)
                    {
                        reach = Mathf.Max(0, bullet.collision.start_radius);
                    }
                    if (nearest < 0 || reach < nearest)
                        nearest = reach;
                }
            }
            min = Mathf.Max(0, nearest);
        }

        /// <summary>
        /// Works out a skill formula such as "atk*1.5+20" or "maxhp*0.1". Numbers, + - * /, unary
        /// minus and brackets are understood, and these names:
        /// atk (a roll between the attacker's min and max attack), minatk, maxatk, magic (the
        /// attacker's); hp, maxhp, energy, maxenergy, def, armor (the target's); extra (the extra
        /// argument). A missing attacker or target counts as 0. An empty formula is 0.
        /// </summary>
        public static double CalculatorValue(string formula, DomeUnitCore attacker, DomeUnitCore target, SkillHelper skill, Bullet bullet, int extra)
        {
            if (formula == null || formula.Trim().Length == 0)
                return 0;
            int pos = 0;
            double value = ParseSum(formula, ref pos, attacker, target, extra);
            SkipBlank(formula, ref pos);
            if (pos < formula.Length)
                throw new FormatException(string.Format("bad formula '{0}' at {1}", formula, pos));
            return value;
        }

        static double ParseSum(string s, ref int pos, DomeUnitCore attacker, DomeUnitCore target, int extra)
        {
            double value = ParseProduct(s, ref pos, attacker, target, extra);
            while (true)
            {
                SkipBlank(s, ref pos);
                if (pos >= s.Length)
                    return value;
                char op = s[pos];
                if (op != '+' && op != '-')
                    return value;
                ++pos;
                double right = ParseProduct(s, ref pos, attacker, target, extra);
                value = op == '+' ? value + right : value - right;
            }
        }

        static double ParseProduct(string s, ref int pos, DomeUnitCore attacker, DomeUnitCore target, int extra)
        {
            double value = ParseFactor(s, ref pos, attacker, target, extra);
            while (true)
            {
                SkipBlank(s, ref pos);
                if (pos >= s.Length)
                    return value;
                char op = s[pos];
                if (op != '*' && op != '/')
                    return value;
                ++pos;
                double right = ParseFactor(s, ref pos, attacker, target, extra);
                // A division by zero gives 0 rather than infinity, so a unit with 0 in a stat
                // still gets a usable number.
                value = op == '*' ? value * right : (right == 0 ? 0 : value / right);
            }
        }

        static double ParseFactor(string s, ref int pos, DomeUnitCore attacker, DomeUnitCore target, int extra)
        {
            SkipBlank(s, ref pos);
            if (pos >= s.Length)
                throw new FormatException(string.Format("bad formula '{0}': unexpected end", s));
            char c = s[pos];
            if (c == '-')
            {
                ++pos;
                return -ParseFactor(s, ref pos, attacker, target, extra);
            }
            if (c == '(')
            {
                ++pos;
                double inner = ParseSum(s, ref pos, attacker, target, extra);
                SkipBlank(s, ref pos);
                if (pos >= s.Length || s[pos] != ')')
                    throw new FormatException(string.Format("bad formula '{0}': missing )", s));
                ++pos;
                return inner;
            }
            int start = pos;
            if (char.IsDigit(c) || c == '.')
            {
                while (pos < s.Length && (char.IsDigit(s[pos]) || s[pos] == '.'))
                    ++pos;
                return double.Parse(s.Substring(start, pos - start), System.Globalization.CultureInfo.InvariantCulture);
            }
            while (pos < s.Length && (char.IsLetterOrDigit(s[pos]) || s[pos] == '_'))
                ++pos;
            if (pos == start)
                throw new FormatException(string.Format("bad formula '{0}' at {1}", s, pos));
            return Variable(s.Substring(start, pos - start), attacker, target, extra);
        }

        static double Variable(string name, DomeUnitCore attacker, DomeUnitCore target, int extra)
        {
            CombatPartComponent attackerPart = attacker != null ? attacker.CombatPart : null;
            CombatPartComponent targetPart = target != null ? target.CombatPart : null;
            switch (name.ToLower())
            {
                case "atk":
                    return attackerPart == null ? 0 : UnityEngine.Random.Range(attackerPart.iMinAttack, Mathf.Max(attackerPart.iMinAttack, attackerPart.iMaxAttack) + 1);
                case "minatk":
                    return attackerPart == null ? 0 : attackerPart.iMinAttack;
                case "maxatk":
                    return attackerPart == null ? 0 : attackerPart.iMaxAttack;
                case "magic":
                    return attackerPart == null ? 0 : attackerPart.iMagic;
                case "hp":
                    return targetPart == null ? 0 : targetPart.iCurrHp;
                case "maxhp":
                    return targetPart == null ? 0 : targetPart.iMaxHp;
                case "energy":
                    return targetPart == null ? 0 : targetPart.iCurrEnergy;
                case "maxenergy":
                    return targetPart == null ? 0 : targetPart.iMaxEnergy;
                case "def":
                    return targetPart == null ? 0 : targetPart.iDefense;
                case "armor":
                    return targetPart == null ? 0 : targetPart.iCurrArmor;
                case "extra":
                    return extra;
            }
            throw new FormatException(string.Format("unknown formula name '{0}'", name));
        }

        static void SkipBlank(string s, ref int pos)
        {
            while (pos < s.Length && char.IsWhiteSpace(s[pos]))
                ++pos;
        }
    }
}
