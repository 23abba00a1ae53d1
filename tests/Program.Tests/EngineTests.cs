/*
 * Checks the scene core on its own, through the scene that EngineScene.Start builds. Each test
 * adds units with EngineScene.Unit, then feeds the core input, frame actions or elements built
 * directly. EngineHost frames drive it, and EngineScene turns them into whole 0.1 s fixed steps.
 * The tests then check health, defence, affair state bits, animation time and positions. Damage
 * follows Start's formula: the raw value less defence, at least 1, with no crits unless a test
 * replaces CalcCritRate.
 */
using System.Collections.Generic;
using ComponentEngine;
using UnityEngine;
using Xunit;

public class EngineTests
{
    [Fact]
    public void UnitsAreAddedAndAUnitWalksToItsGoal()
    {
        // A started core is freed first, and a second Start must give a fresh core that ticks.
        EngineScene.Start().FreeData();
        DomeSceneCore core = EngineScene.Start();
        // input before the local player is added is dropped and the scene ticks on
        core.ReceiveAttackInput(1001, 0);
        EngineHost.Frames(5);
        core.ReceiveMoveInput(Vector3.zero, new Vector3(0, 0, -5));
        EngineHost.Frames(5);
        // Ten host frames made three fixed steps, even though the attack and move input came
        // before any player existed.
        Assert.Equal(3, core.iCurrSelfFrameNumber);
        DomeUnitCore player = EngineScene.Unit(1, EUnitType.EPlayer, 0, Vector3.zero, 1000, 100, 10);
        DomeUnitCore monster = EngineScene.Unit(2, EUnitType.EMonster, 1, new Vector3(0, 0, 6), 500, 50, 10);
        // Unit 1 becomes the local player, matching the LocalPlayerId of 1 that Start uses by
        // default.
        Assert.Same(player, core.LocalPlayerUnit);
        Assert.Same(monster, core.GetUnitByRefid(2));

        core.ReceiveMoveInput(player.Position.CurrPosition, new Vector3(5, 0, 0));
        EngineHost.Frames(45);
        // After 45 frames the player stands at x 5, to one decimal, and has gone back to Free.
        Assert.Equal(5f, player.Position.CurrPosition.x, 1);
        Assert.Equal(ActorStatus.Free, player.Action.current_status);
    }

    [Fact]
    public void ASkillHitsTakesHpDebuffsKnocksBackAndItsEffectsEnd()
    {
        DomeSceneCore core = EngineScene.Start();
        DomeUnitCore player = EngineScene.Unit(1, EUnitType.EPlayer, 0, Vector3.zero, 1000, 100, 10);
        DomeUnitCore monster = EngineScene.Unit(2, EUnitType.EMonster, 1, new Vector3(0, 0, 2), 1000, 50, 10);

        core.ReceiveAttackInput(1001, 0);
        EngineHost.Frames(10);
        // skill 1001: hurt "atk" less the target's defence, defence -30 % on the target, +50 on the caster
        Assert.Equal(910, monster.CombatPart.iCurrHp);
        Assert.Equal(7, monster.CombatPart.iDefense);
        Assert.Equal(60, player.CombatPart.iDefense);
        EngineHost.Frames(10);
        // Ten frames later the knock-back has pushed the monster from z 2 to past 2.5.
        Assert.True(monster.Transform.position.z > 2.5f);

        EngineHost.Frames(75);
        Assert.Equal(10, monster.CombatPart.iDefense);
        Assert.Equal(10, player.CombatPart.iDefense);
        // After 75 more frames both defences are back to 10 and no affair state bit is set.
        Assert.Equal(0u, monster.GetAffairState(-1));
    }

    [Fact]
    public void AFanHitsAUnitBesideItsOpeningAsFarAsItReaches()
    {
        DomeSceneCore core = EngineScene.Start();
        // skill 1001's fan opens 120 degrees out to 3; its sphere radius stands at the default 1
        FightManager.Instance.GetSkill(1001).actions[0].bullet_suits[0].bullet.collision.radius = 1;
        EngineScene.Unit(1, EUnitType.EPlayer, 0, Vector3.zero, 1000, 100, 10);
        DomeUnitCore ahead = EngineScene.Unit(2, EUnitType.EMonster, 1, new Vector3(0, 0, 2), 1000, 50, 10);
        // 65 degrees off the front, 2.9 away: its body crosses the fan's edge
        DomeUnitCore beside = EngineScene.Unit(3, EUnitType.EMonster, 1, new Vector3(2.6f, 0, 1.2f), 1000, 50, 10);

        core.ReceiveAttackInput(1001, 0);
        EngineHost.Frames(10);
        Assert.Equal(910, ahead.CombatPart.iCurrHp);
        // Both monsters lose 100 - 10 = 90, so the one beside the fan's edge is hit like the one
        // ahead.
        Assert.Equal(910, beside.CombatPart.iCurrHp);
    }

    [Fact]
    public void AnAttackOnAnActionItsSkillLacksEndsAndTheNextMovePlays()
    {
        DomeSceneCore core = EngineScene.Start();
        DomeUnitCore monster = EngineScene.Unit(2, EUnitType.EMonster, 1, Vector3.zero, 500, 50, 10);
        // The attack names action 9 of skill 2001, and the jump to (5, 0, 0) is timed for frame 3.
        core.AppendFrameAction(new List<FrameSync> {
            new FrameAttackSync(2, 0) { iSkillId = 2001, iActionBaseId = 9 },
            new FrameMoveSync(2, 3, Vector3.zero, new Vector3(5, 0, 0), EMoveType.EJump) });
        EngineHost.Frames(15);
        Assert.Equal(ActorStatus.Free, monster.Action.current_status);
        // Exact equality: the jump lands on its goal once the failed attack has ended.
        Assert.Equal(new Vector3(5, 0, 0), monster.Position.CurrPosition);
    }

    [Fact]
    public void AMountedAttackPlaysTheMountClipOfTheWeaponAtTheLengthsRatio()
    {
        DomeSceneCore core = EngineScene.Start();
        DomeUnitCore player = EngineScene.Unit(1, EUnitType.EPlayer, 0, Vector3.zero, 1000, 100, 10,
            "m_u_daiji1_2:1,m_u_gongji1_2:0.6,m_u_zqgongji1_2:0.3");
        player.strWeaponFlag = "2";
        core.ModifyMountStatus(1, 0, new GameObject("mount"), null);
        core.ReceiveAttackInput(1001, 0);
        EngineHost.Frames(5);
        // 0.6 s clip, 0.3 s mount clip: three frames (0.1 s) play 0.05 s of it
        AnimationState state = player.BaseGameObject.GetComponent<Animation>()["m_u_zqgongji1_2"];
        // Read after five frames, when the mount clip is already playing; only the advance over
        // the next three frames is checked.
        float time = state.time;
        EngineHost.Frames(3);
        Assert.Equal(0.05f, state.time - time, 3);
    }

    [Fact]
    public void CritsAndElementsAddToTheDamage()
    {
        EngineScene.Start();
        // Both defences are 0, so the damage in the comments below counts attack and elements
        // only.
        DomeUnitCore player = EngineScene.Unit(1, EUnitType.EPlayer, 0, Vector3.zero, 1000, 100, 0);
        DomeUnitCore monster = EngineScene.Unit(2, EUnitType.EMonster, 1, new Vector3(0, 0, 6), 500, 50, 0);
        player.CombatPart.iFireAttack = 50;
        monster.CombatPart.iFireDefense = 10;
        monster.CombatPart.iWeakness = 2;
        monster.CombatPart.fWeaknessHurtRate = 2000;
        HurtElem hurt = new HurtElem { formula = "atk" };
        SkillHelper helper = new SkillHelper(new Skill(), player, 7, 0, 0, false, Vector3.zero);

        monster.CombatPart.ElemModify(hurt.CreateImplemention(0, player, monster, helper, null), true);
        // atk 100, fire 50 - 10 doubled by the weakness
        Assert.Equal(500 - 100 - 80, monster.CombatPart.iCurrHp);

        FightManager.Instance.CalcCritRate = (a, t) => 1000;
        monster.CombatPart.ElemModify(hurt.CreateImplemention(0, player, monster, helper, null), true);
        // With CalcCritRate at 1000 the hit is a crit: the atk part doubles to 200, the element
        // part stays 80, and 320 - 280 leaves 40.
        Assert.Equal(320 - 200 - 80, monster.CombatPart.iCurrHp);
    }

    [Fact]
    public void ATriggeredBuffWithANegativeValueStacksToItsLimit()
    {
        EngineScene.Start();
        DomeUnitCore player = EngineScene.Unit(1, EUnitType.EPlayer, 0, Vector3.zero, 1000, 10, 10);
        DomeUnitCore monster = EngineScene.Unit(2, EUnitType.EMonster, 1, new Vector3(0, 0, 6), 500, 50, 10);
        // Each hurt taken triggers a -3 defence buff on the monster itself, stacking at most
        // twice.
        TriggerBuffElem weaken = new TriggerBuffElem { formula = "-3", work_attr = EnumAttrType.iDefense, target = BulletTarget.Self, trigger = ElemTriggerType.EHurt, overlying_count = 2 };
        monster.CombatPart.ElemModify(weaken.CreateImplemention(0, monster, monster, null, null), true);
        HurtElem hurt = new HurtElem { formula = "atk" };
        SkillHelper helper = new SkillHelper(new Skill(), player, 7, 0, 0, false, Vector3.zero);
        for (int i = 0; i < 3; i++)
            monster.CombatPart.ElemModify(hurt.CreateImplemention(0, player, monster, helper, null), true);
        // Three hurts, but only two stacks: 10 - 3 - 3 = 4.
        Assert.Equal(10 - 3 - 3, monster.CombatPart.iDefense);
    }

    [Fact]
    public void AStunHoldsForItsTimeAndEnds()
    {
        DomeSceneCore core = EngineScene.Start();
        DomeUnitCore player = EngineScene.Unit(1, EUnitType.EPlayer, 0, Vector3.zero, 1000, 100, 10);
        StunElem stun = new StunElem { time = 0.5f };
        // The stun starts at the current fixed-step number and lasts 0.5 s.
        player.CombatPart.ElemModify(stun.CreateImplemention((uint)core.iCurrSelfFrameNumber, player, player, null, null), true);
        Assert.NotEqual(0u, player.GetAffairState(-1));
        EngineHost.Frames(25);
        // After 25 frames, which is more than 0.5 s of fixed steps, no affair state bit is left.
        Assert.Equal(0u, player.GetAffairState(-1));

        // a freeze of the stun's squeeze group takes its place
        stun.squeeze_group = 1;
        player.CombatPart.ElemModify(stun.CreateImplemention((uint)core.iCurrSelfFrameNumber, player, player, null, null), true);
        FreezeElem freeze = new FreezeElem { time = 0.5f, squeeze_group = 1 };
        player.CombatPart.ElemModify(freeze.CreateImplemention((uint)core.iCurrSelfFrameNumber, player, player, null, null), true);
        // The state is the single bit 1 << 14, so the stun in the same squeeze group no longer
        // shows.
        Assert.Equal((uint)1 << 14, player.GetAffairState(-1));
    }

    [Fact]
    public void AMonsterWithABehaviourTreeNoticesChasesAndAttacks()
    {
        EngineScene.Start();
        DomeUnitCore player = EngineScene.Unit(1, EUnitType.EPlayer, 0, Vector3.zero, 1000, 100, 10);
        DomeUnitCore monster = EngineScene.Unit(2, EUnitType.EMonster, 1, new Vector3(0, 0, 8), 1000, 60, 10);
        float min = 0, max = 0;
        FightManager.Instance.GetSkillRange(2001, ref min, ref max);
        // The skill's ranges come from skill 2001's own data through GetSkillRange, so the tree
        // attacks from the distance the skill reaches.
        monster.AddSkillData(new SkillData { iBaseSkillId = 2001, iRealSkillId = 2001, fMinAttackRange = min, fMaxAttackRange = max });
        monster.strAiScript = "guai_01.ai";
        monster.StartAiControl();

        EngineHost.Frames(150);
        // In 150 frames the monster comes from 8 away to within 3 and has hurt the player.
        Assert.True((monster.Transform.position - player.Transform.position).magnitude < 3f);
        Assert.True(player.CombatPart.iCurrHp < 1000);
    }

    [Fact]
    public void ATreePicksEachChildOfAWeightedOrRandomNode()
    {
        EngineScene.Start();
        EngineScene.Unit(1, EUnitType.EPlayer, 0, Vector3.zero, 1000, 100, 10);
        DomeUnitCore weighted = EngineScene.Unit(2, EUnitType.EMonster, 1, new Vector3(0, 0, 8), 1000, 60, 10);
        DomeUnitCore random = EngineScene.Unit(3, EUnitType.EMonster, 1, new Vector3(8, 0, 0), 1000, 60, 10);
        weighted.strAiScript = "test_weighted.ai";
        weighted.StartAiControl();
        random.strAiScript = "test_random.ai";
        random.StartAiControl();

        // test_weighted (a comment among its nodes): SetHp 0.25 or 0.5, weights 1 and 1; test_random: 0.25, 0.5 or 0.75 at random
        HashSet<int> weightedHp = new HashSet<int>(), randomHp = new HashSet<int>();
        for (int i = 0; i < 90; i++)
        {
            EngineHost.Frames(1);
            weightedHp.Add(weighted.CombatPart.iCurrHp);
            randomHp.Add(random.CombatPart.iCurrHp);
        }
        // 500 means the weighted node picked its second child at least once; 750 means the random
        // node picked its third.
        Assert.Contains(500, weightedHp);
        Assert.Contains(750, randomHp);
    }

    [Fact]
    public void AMonsterFleesFromAnArmouredTargetWandersWithoutOneAndFollowsItsMaster()
    {
        EngineScene.Start();
        DomeUnitCore player = EngineScene.Unit(1, EUnitType.EPlayer, 0, Vector3.zero, 1000, 100, 10);
        // Armour 10 lies in test_flee's 5 to 20 range.
        player.CombatPart.iCurrArmor = 10;
        DomeUnitCore flee = EngineScene.Unit(2, EUnitType.EMonster, 1, new Vector3(0, 0, 2), 1000, 60, 10);
        DomeUnitCore wander = EngineScene.Unit(3, EUnitType.EMonster, 1, new Vector3(20, 0, 0), 1000, 60, 10);
        DomeUnitCore follow = EngineScene.Unit(4, EUnitType.EMonster, 1, new Vector3(0, 0, -10), 1000, 60, 10);
        follow.iMasterRefId = 1;
        flee.strAiScript = "test_flee.ai";
        flee.StartAiControl();
        wander.strAiScript = "test_wander.ai";
        wander.StartAiControl();
        follow.strAiScript = "test_follow.ai";
        follow.StartAiControl();

        // test_flee flees to 5 from a target whose armour is 5 to 20; test_wander wanders within 3 of where it began;
        // test_follow comes up to 3 (and its scale) short of its master
        float fled = 0, wandered = 0;
        for (int i = 0; i < 60; i++)
        {
            EngineHost.Frames(1);
            fled = Mathf.Max(fled, flee.Transform.position.z);
            wandered = Mathf.Max(wandered, (wander.Transform.position - new Vector3(20, 0, 0)).magnitude);
        }
        // The fleeing monster went from z 2 to past 4; the wanderer moved at least 0.5 and at most
        // 3.01 from its start.
        Assert.True(fled > 4f);
        Assert.InRange(wandered, 0.5f, 3.01f);
        // The follower, from z -10, ends between 5 and 3 short of its master at z 0.
        Assert.InRange(follow.Transform.position.z, -5f, -3f);
    }

    [Fact]
    public void AKilledUnitDiesAndTheDeathDelegateIsCalled()
    {
        DomeSceneCore core = EngineScene.Start();
        List<DomeUnitCore> dead = new List<DomeUnitCore>();
        core.unitDeathDelegate += (u, p, cd) => dead.Add(u);
        DomeUnitCore player = EngineScene.Unit(1, EUnitType.EPlayer, 0, Vector3.zero, 1000, 100, 10);
        // Only 50 health, so one 90 hit kills it.
        DomeUnitCore monster = EngineScene.Unit(2, EUnitType.EMonster, 1, new Vector3(0, 0, 2), 50, 50, 10);

        core.ReceiveAttackInput(1001, 0);
        EngineHost.Frames(20);
        Assert.True(monster.IsDead);
        // The death delegate ran exactly once, for the monster.
        Assert.Equal(new[] { monster }, dead);
        Assert.Equal(ActorStatus.PlayDeath, monster.Action.current_status);
    }

    [Fact]
    public void AUnitHiddenAtOnceFadesBackInSeeThroughAndThenTakesItsOwnShaderAgain()
    {
        EngineScene.Start();
        DomeUnitCore player = EngineScene.Unit(1, EUnitType.EPlayer, 0, Vector3.zero, 1000, 100, 10);
        // Shader.Find gives back the same instance for a name, so the Assert.Same at the end can
        // check that the material's own shader object came back.
        Shader opaque = Shader.Find("Mobile/Diffuse");
        Material mat = new Material { shader = opaque };
        player.BaseGameObject.AddComponent<MeshRenderer>().materials = new[] { mat };
        player.RoleTransparent.Init(player.Transform);

        player.Hide(false, 0f, 1, false);
        player.RoleTransparent.Emerge(true);
        // Thirty frames into the fade-in, the material uses the see-through shader at about half
        // alpha.
        EngineHost.Frames(30);
        Assert.Equal("TalraLia/Unlit/Transparent(color)", mat.shader.name);
        Assert.Equal(0.5f, mat.GetColor("_Color").a, 1);
        EngineHost.Frames(40);
        // After 40 more frames the material has its own shader object back.
        Assert.Same(opaque, mat.shader);
    }

    [Fact]
    public void AGuildIconLetGoWhenThePlayerLeavesItsGuildIsNotLetGoAgain()
    {
        DomeSceneCore core = EngineScene.Start();
        List<string> freed = new List<string>();
        // The icon hook gives a new texture of the asked size, and the free hook records each icon
        // name it is given.
        ComponentResource.GetIcon = (id, w, h, m, t) => new Texture2D(w, h, TextureFormat.ARGB32, false, false);
        ComponentResource.FreeIcon = n => freed.Add(n);
        EngineScene.Unit(1, EUnitType.EPlayer, 0, Vector3.zero, 1000, 100, 10);
        DomeUnitCore other = EngineScene.Unit(2, EUnitType.EPlayer, 0, new Vector3(0, 0, 4), 1000, 100, 10);

        other.Draw.ModifyGuildInfo("Dawn", "Leader", "flag");
        // Clearing the guild info lets the "flag" icon go.
        other.Draw.ModifyGuildInfo(string.Empty, string.Empty, null);
        core.RemoveUnitImmediate(2);
        EngineHost.Frames(5);
        // "flag" was let go once, when the guild was left, and not again when the unit was
        // removed.
        Assert.Equal(new[] { "flag" }, freed);
    }
}
