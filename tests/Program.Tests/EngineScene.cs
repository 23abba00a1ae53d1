/*
 * Runs the scene core without the game's managers. Start resets the host and swaps the engine's
 * hooks for fixed empty or false results, loads skills 1001 and 2001, fixes the crit and damage
 * formulas, and adds a GameObject whose component ticks the core each frame. Unit builds a unit
 * with set stats and adds it to that core, so Start has to come first.
 */
using System.Collections.Generic;
using ComponentEngine;
using UnityEngine;

/// <summary>
/// A scene core ticked the way MySceneManager ticks it (Update, whole 0.1 s fixed steps, LateUpdate,
/// DrawUI), with the engine's hooks bound and the skill and AI data of Assets/Resources.
/// </summary>
public class EngineScene : MonoBehaviour
{
    /// <summary>
    /// Replaced by each Start; Unit adds its units to whichever core was started last.
    /// </summary>
    public static DomeSceneCore core;
    float fix_duration;

    void Update() { core.Update(); }
    void LateUpdate() { core.LateUpdate(); }
    void OnGUI() { core.DrawUI(); }

    void FixedUpdate()
    {
        // Time.deltaTime is added up and the core gets one FixedUpdate for each whole 0.1 s, with
        // the rest carried over. Frames of 0.04 s give a step on the third frame (0.12), leaving
        // 0.02. The test is strictly greater, so a sum of exactly 0.1 waits for the next frame.
        fix_duration += Time.deltaTime;
        while (fix_duration > 0.1f)
        {
            fix_duration -= 0.1f;
            core.FixedUpdate();
            core.iCurrSelfFrameNumber++;
        }
    }

    public static DomeSceneCore Start(int localPlayerId = 1)
    {
        EngineHost.Reset();
        // The UI, node, rect, screen-point and asset hooks return nothing, empty or false, and the
        // debug logs drop their text, so the core loads no UI or assets and logs nothing.
        ComponentResource.LoadUI = (n, d) => null;
        ComponentUtils.EnumNode = (Transform t, ref Dictionary<string, Transform> nodes) => { };
        // Every ground position is flattened to height 0.
        ComponentUtils.GetTerrainPos = (ref Vector3 pos, float h) => { pos.y = 0; };
        ComponentUtils.GetStringRect = (s, cam, p, st) => new Rect();
        ComponentUtils.GetRect = (w, h, c, p) => new Rect();
        ComponentUtils.GetWorldToScreenPoint = (Vector3 p, ref Rect r) => false;
        ComponentUtils.LoadAsset = (a, d) => false;
        ComponentDebuger.Log = s => { };
        ComponentDebuger.LogWarning = s => { };
        ComponentDebuger.LogError = s => { };
        ComponentConfig.EXTERNAL_RES = false;
        ComponentResource.AI_DIR = "AllRes/bt/";
        core = new DomeSceneCore(true);
        core.LocalPlayerId = localPlayerId;
        foreach (string id in new[] { "1001", "2001" })
        {
            TextAsset bytes = (TextAsset)Resources.Load("AllRes/sk/" + id, typeof(TextAsset));
            // The skill is read from the resource's bytes through an asset bundle's main asset. A
            // missing resource makes bytes.bytes throw.
            FightManager.Instance.AddSkill(int.Parse(id), (Skill)AssetBundle.LoadFromMemoryAsync(bytes.bytes).assetBundle.mainAsset);
        }
        // FightManager.Instance outlives each test, so the actors that earlier tests added as
        // players are cleared.
        FightManager.Instance.Actors.Clear();
        FightManager.Instance.CalcCritRate = (a, t) => 0;
        // Damage is the raw value less the target's defence, but at least 1: 100 against 10 gives
        // 90, and 5 against 10 gives 1.
        FightManager.Instance.CalcFinalDamage = (a, t, d, k) => Mathf.Max(1, d - t.iDefense);
        new GameObject("scene").AddComponent<EngineScene>();
        return core;
    }

    public static DomeUnitCore Unit(int id, EUnitType type, short camp, Vector3 pos, int hp, int atk, int def,
        string clips = "m_u_daiji1:1,m_u_xingzou:1,m_u_gongji1:0.6,m_u_shouji1:0.3:Once,m_u_shouji2:0.3:Once,m_u_siwang1:0.6:Once")
    {
        GameObject go = new GameObject("u" + id);
        go.transform.position = pos;
        go.AddComponent<CharacterController>();
        Animation anim = go.AddComponent<Animation>();
        // The clip list is set on the Animation's private field. Each entry pairs a clip name with
        // a length in seconds and may add a wrap mode.
        typeof(Animation).GetField("clips", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(anim, clips);
        DomeUnitCore u = type == EUnitType.EMonster
            ? DomeUnitBuilder.BuildMonsterUnit(id, type, camp, go, 1)
            : DomeUnitBuilder.BuildUnit(id, id, type, camp, go);
        CombatPartComponent c = u.AddComponent<CombatPartComponent>();
        // Base, maximum and current health all start at the given value, so units begin unhurt.
        c.iBaseHp = c.iMaxHp = c.iCurrHp = hp;
        c.iMinAttack = c.iMaxAttack = c.iBaseMinAttack = c.iBaseMaxAttack = atk;
        c.iDefense = c.iBaseDefense = def;
        c.fMoveSpeed = c.fBaseMoveSpeed = 5000;
        c.fChaseRange = 30;
        // Components are set up before the unit joins the core.
        u.InitComponent();
        core.AddUnit(u);
        if (type == EUnitType.EPlayer)
            FightManager.Instance.Actors.AddLast(u);
        return u;
    }
}
