using System.Collections.Generic;
using ComponentEngine;
using UnityEngine;
using Xunit;

public class EngineTests
{
    [Fact]
    public void UnitsAreAddedAndAUnitWalksToItsGoal()
    {
        DomeSceneCore core = EngineScene.Start();
        DomeUnitCore player = EngineScene.Unit(1, EUnitType.EPlayer, 0, Vector3.zero, 1000, 100, 10);
        DomeUnitCore monster = EngineScene.Unit(2, EUnitType.EMonster, 1, new Vector3(0, 0, 6), 500, 50, 10);
        Assert.Same(player, core.LocalPlayerUnit);
        Assert.Same(monster, core.GetUnitByRefid(2));

        core.ReceiveMoveInput(player.Position.CurrPosition, new Vector3(5, 0, 0));
        EngineHost.Frames(45);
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
        Assert.True(monster.Transform.position.z > 2.5f);

        EngineHost.Frames(75);
        Assert.Equal(10, monster.CombatPart.iDefense);
        Assert.Equal(10, player.CombatPart.iDefense);
        Assert.Equal(0u, monster.GetAffairState(-1));
    }

    [Fact]
    public void CritsAndElementsAddToTheDamage()
    {
        EngineScene.Start();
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
        Assert.Equal(320 - 200 - 80, monster.CombatPart.iCurrHp);
    }

    [Fact]
    public void AStunHoldsForItsTimeAndEnds()
    {
        DomeSceneCore core = EngineScene.Start();
        DomeUnitCore player = EngineScene.Unit(1, EUnitType.EPlayer, 0, Vector3.zero, 1000, 100, 10);
        StunElem stun = new StunElem { time = 0.5f };
        player.CombatPart.ElemModify(stun.CreateImplemention((uint)core.iCurrSelfFrameNumber, player, player, null, null), true);
        Assert.NotEqual(0u, player.GetAffairState(-1));
        EngineHost.Frames(25);
        Assert.Equal(0u, player.GetAffairState(-1));
    }

    [Fact]
    public void AMonsterWithABehaviourTreeNoticesChasesAndAttacks()
    {
        EngineScene.Start();
        DomeUnitCore player = EngineScene.Unit(1, EUnitType.EPlayer, 0, Vector3.zero, 1000, 100, 10);
        DomeUnitCore monster = EngineScene.Unit(2, EUnitType.EMonster, 1, new Vector3(0, 0, 8), 1000, 60, 10);
        float min = 0, max = 0;
        FightManager.Instance.GetSkillRange(2001, ref min, ref max);
        monster.AddSkillData(new SkillData { iBaseSkillId = 2001, iRealSkillId = 2001, fMinAttackRange = min, fMaxAttackRange = max });
        monster.strAiScript = "guai_01.ai";
        monster.StartAiControl();

        EngineHost.Frames(150);
        Assert.True((monster.Transform.position - player.Transform.position).magnitude < 3f);
        Assert.True(player.CombatPart.iCurrHp < 1000);
    }

    [Fact]
    public void AKilledUnitDiesAndTheDeathDelegateIsCalled()
    {
        DomeSceneCore core = EngineScene.Start();
        List<DomeUnitCore> dead = new List<DomeUnitCore>();
        core.unitDeathDelegate += (u, p, cd) => dead.Add(u);
        DomeUnitCore player = EngineScene.Unit(1, EUnitType.EPlayer, 0, Vector3.zero, 1000, 100, 10);
        DomeUnitCore monster = EngineScene.Unit(2, EUnitType.EMonster, 1, new Vector3(0, 0, 2), 50, 50, 10);

        core.ReceiveAttackInput(1001, 0);
        EngineHost.Frames(20);
        Assert.True(monster.IsDead);
        Assert.Equal(new[] { monster }, dead);
        Assert.Equal(ActorStatus.PlayDeath, monster.Action.current_status);
    }

    [Fact]
    public void AUnitHiddenAtOnceFadesBackInSeeThroughAndThenTakesItsOwnShaderAgain()
    {
        EngineScene.Start();
        DomeUnitCore player = EngineScene.Unit(1, EUnitType.EPlayer, 0, Vector3.zero, 1000, 100, 10);
        Shader opaque = Shader.Find("Mobile/Diffuse");
        Material mat = new Material { shader = opaque };
        player.BaseGameObject.AddComponent<MeshRenderer>().materials = new[] { mat };
        player.RoleTransparent.Init(player.Transform);

        player.Hide(false, 0f, 1, false);
        player.RoleTransparent.Emerge(true);
        EngineHost.Frames(30);
        Assert.Equal("TalraLia/Unlit/Transparent(color)", mat.shader.name);
        Assert.Equal(0.5f, mat.GetColor("_Color").a, 1);
        EngineHost.Frames(40);
        Assert.Same(opaque, mat.shader);
    }

    [Fact]
    public void AGuildIconLetGoWhenThePlayerLeavesItsGuildIsNotLetGoAgain()
    {
        DomeSceneCore core = EngineScene.Start();
        List<string> freed = new List<string>();
        ComponentResource.GetIcon = (id, w, h, m, t) => new Texture2D(w, h, TextureFormat.ARGB32, false, false);
        ComponentResource.FreeIcon = n => freed.Add(n);
        EngineScene.Unit(1, EUnitType.EPlayer, 0, Vector3.zero, 1000, 100, 10);
        DomeUnitCore other = EngineScene.Unit(2, EUnitType.EPlayer, 0, new Vector3(0, 0, 4), 1000, 100, 10);

        other.Draw.ModifyGuildInfo("Dawn", "Leader", "flag");
        other.Draw.ModifyGuildInfo(string.Empty, string.Empty, null);
        core.RemoveUnitImmediate(2);
        EngineHost.Frames(5);
        Assert.Equal(new[] { "flag" }, freed);
    }
}
