using System.Collections.Generic;
using System.Linq;
using ComponentEngine;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class FightTests
{
    /// <summary>
    /// A new player goes into town and, at the dungeon's gate, through the ad screen into the first layer of chapter
    /// 101; the layer's first monster.
    /// </summary>
    static DomeUnitCore EnterChapter()
    {
        Game.ReachTown();
        DungeonTests.Btn("Btn_digongdown").onClick.Invoke();
        EngineHost.Frame();
        DungeonTests.Btn("Btn_queren").onClick.Invoke();
        Assert.True(EngineHost.RunUntil(() => PlayerManager.IsInFuben && Control.gameStatus == Control.STATUS_GAMELOOP
            && MySceneManager.sceneCore.GetAllUnitsList().Any(u => u.uType == EUnitType.EMonster), 600));
        return MySceneManager.sceneCore.GetAllUnitsList().First(u => u.uType == EUnitType.EMonster);
    }

    /// <summary>The player, done with its swing, walks up to the monster: the fight starts, and it stands and fights.</summary>
    static void Engage(DomeUnitCore monster)
    {
        Assert.True(EngineHost.RunUntil(() => PlayerManager.currPlayerUnit.Action.current_status == ActorStatus.Free, 60));
        MySceneManager.currSceneLayout.WayToPoint(PlayerManager.currPlayerPos.CurrPosition, monster.Position.CurrPosition);
        Assert.True(EngineHost.RunUntil(() => MySceneManager.sceneCore.isInBattle, 300));
        // The player's own AI fights on its normal attack.
        Assert.True(EngineHost.RunUntil(() => PlayerManager.currPlayerUnit.Action.current_status == ActorStatus.PlayAction, 60));
    }

    static Transform FightInfo
    {
        get { return Control.mainGUI.GameObject.transform.FindChild("FubenInfo/FightInfo"); }
    }

    /// <summary>The floating numbers shown over the units now.</summary>
    static List<Text> Prompts()
    {
        return Control.mainGUI.GameObject.GetComponentsInChildren<Text>().Where(t => t.name.StartsWith("BattlePromptItem")).ToList();
    }

    [Fact]
    public void J21_ASkillButtonCastsItsSkillAndTheFightScreenShowsItsHitsAndEffects()
    {
        DomeUnitCore monster = EnterChapter();
        Engage(monster);
        DomeUnitCore player = PlayerManager.currPlayerUnit;
        CombatPartComponent attr = PlayerManager.currPlayerFightAttr;
        Assert.True(FightInfo.gameObject.activeInHierarchy);
        Assert.Equal(monster.strName, FightInfo.FindChild("Txt_guaiwumingcheng").GetComponent<Text>().text);
        Button skill = FightInfo.GetComponentsInChildren<Button>().Single(b => b.name == "Btn_click");
        Assert.Equal("30", skill.transform.parent.FindChild("Txt_xiaohao").GetComponent<Text>().text);

        // 旋风斩 (1002): twice the attack less the defence, the element attack above the element defence on top (here
        // 20 fire), a stun shown on the fight screen, and a knock back. Pressed while the monster reels from a hit, the
        // skill is out before the monster can strike back (a hit cuts an attack short).
        attr.iCrit = 0;
        attr.iFireAttack = 20;
        int element = monster.CombatPart.CalcExtraAbilityDamage(attr);
        Assert.True(EngineHost.RunUntil(() => monster.Action.current_status == ActorStatus.PlayHit, 90));
        float distance = (monster.Position.CurrPosition - player.Position.CurrPosition).magnitude;
        skill.onClick.Invoke();
        Assert.True(EngineHost.RunUntil(() => monster.GetAffairState(1 << 13) != 0, 30));
        EngineHost.Frames(8);
        string[] shown = Prompts().Select(t => t.text).ToArray();
        Assert.Contains("-" + element, shown);
        Assert.Contains(shown, t => int.Parse(t) <= -(2 * attr.iMinAttack - monster.CombatPart.iDefense));
        Assert.Single(FightInfo.FindChild("Elem_List").Cast<Transform>());
        Assert.True((monster.Position.CurrPosition - player.Position.CurrPosition).magnitude > distance + 1f);
        // Its button shows the cooldown.
        Assert.True(skill.transform.parent.FindChild("Img_cold").GetComponent<Image>().enabled);

        // A critical hit is shown half as large again.
        attr.iCrit = 1000;
        Assert.True(EngineHost.RunUntil(() => Prompts().Any(t => t.fontSize > 28), 150));
    }

    [Fact]
    public void ASkillSpendsItsEnergyAndIsRefusedWhileItCoolsOrLacksTheEnergy()
    {
        DomeUnitCore monster = EnterChapter();
        Engage(monster);
        // A monster that lasts the whole test.
        monster.CombatPart.SetAttribute(EnumAttrType.iMaxHp, 10000);
        monster.CombatPart.SetAttribute(EnumAttrType.iCurrHp, 10000);
        CombatPartComponent attr = PlayerManager.currPlayerFightAttr;
        Button skill = FightInfo.GetComponentsInChildren<Button>().Single(b => b.name == "Btn_click");
        Image cold = skill.transform.parent.FindChild("Img_cold").GetComponent<Image>();

        // 旋风斩 costs 30 and cools for 3 s: pressed again 1.4 s later, it is refused.
        skill.onClick.Invoke();
        Assert.True(EngineHost.RunUntil(() => attr.iCurrEnergy == 70, 10));
        EngineHost.Frames(42);
        skill.onClick.Invoke();
        EngineHost.Frames(10);
        Assert.True(attr.iCurrEnergy >= 70);

        // Cooled down, but with 20 energy, it is refused too, and a prompt says why.
        Assert.True(EngineHost.RunUntil(() => !cold.enabled, 60));
        attr.SetAttribute(EnumAttrType.iCurEnergy, 20);
        skill.onClick.Invoke();
        EngineHost.Frames(10);
        Assert.Equal(20, attr.iCurrEnergy);
        Assert.Contains(Prompts(), t => t.text == "能量不足");
    }

    [Fact]
    public void J22_AMonsterNoticesThePlayerNextToItChasesItAndStrikes()
    {
        DomeUnitCore monster = EnterChapter();
        DomeUnitCore player = PlayerManager.currPlayerUnit;
        EngineHost.Frames(30);
        Assert.Null(monster.AI);
        Engage(monster);
        Assert.NotNull(monster.AI);

        // Knocked back by the player's blows, it comes after the player again (guai_01.ai: target, skill, pursue,
        // cast) and strikes.
        int hp = player.CombatPart.iCurrHp;
        float last = float.MaxValue;
        Vector3 at = monster.Position.CurrPosition;
        bool chased = false;
        Assert.True(EngineHost.RunUntil(() =>
        {
            float distance = (monster.Position.CurrPosition - player.Position.CurrPosition).magnitude;
            chased |= monster.Action.current_status == ActorStatus.Free && distance < last - 0.05f && monster.Position.CurrPosition != at;
            last = distance;
            at = monster.Position.CurrPosition;
            return chased && player.CombatPart.iCurrHp < hp;
        }, 300));
    }

    [Fact]
    public void J23_AKilledMonsterGivesGoldAndExperienceAndLevelsThePlayerUp()
    {
        DomeUnitCore monster = EnterChapter();
        Player player = PlayerManager.currPlayer;
        int maxHp = PlayerManager.currPlayerFightAttr.iMaxHp;
        // 70 of the 100 experience of level 1.
        player.CurExperience = 70;
        int gold = TempRecord.ToAddGold;
        CombatPartComponent attr = PlayerManager.currPlayerFightAttr;
        int most = 0;
        Engage(monster);
        // Each swing of 斩击 gives 加防 (+50 for 2 s) again: it does not pile up.
        Assert.True(EngineHost.RunUntil(() => { most = Mathf.Max(most, attr.iDefense - attr.iBaseDefense); return monster.IsDead; }, 900));
        Assert.Equal(50, most);

        // 骷髅兵: 20 gold, kept for the end of the run, and 40 experience: level 2, which raises the player.
        Assert.Equal(gold + 20, TempRecord.ToAddGold);
        Assert.Equal(2, player.Level);
        Assert.Equal(10, player.CurExperience);
        Assert.True(PlayerManager.currPlayerFightAttr.iMaxHp > maxHp);
        // 加防, held through the level-up, takes off only what it gave as it ends.
        EngineHost.Frames(75);
        Assert.Equal(attr.iBaseDefense, attr.iDefense);
        Assert.True(PlayerManager.currRecord.toShowGetStatpoint);
        Assert.False(MySceneManager.sceneCore.isInBattle);
        Assert.False(FightInfo.gameObject.activeSelf);
        // The raised player fights the next one as before.
        Engage(MySceneManager.sceneCore.GetAllUnitsList().First(u => u.uType == EUnitType.EMonster && !u.IsDead));
    }

    [Fact]
    public void AKillGivesGoldAndExperienceRaisedPerMilleAndTheDropsLuckBringsAndLevelsCarryOver()
    {
        Game.FreshDataPath();
        Game.Login();
        Player player = PlayerManager.currPlayer;

        // 100 + 200 + 300 + 400 experience lead to level 5, the last of the table, which keeps the rest.
        Control.playerManager.AddExperience(1150);
        Assert.Equal(5, player.Level);
        Assert.Equal(150, player.CurExperience);

        // 骷髅王: 200 gold and 150 experience, half as much again and twice; 1002 at 1000 per mille and 3002 at 500,
        // which luck doubles.
        player.ExtraGold = 500;
        player.ExtraExp = 1000;
        player.Lucky = 1000;
        int gold = PlayerManager.currRecord.Gold;
        Control.monsterManager.ProduceAward(5002, Vector3.zero);
        Assert.Equal(gold + 300, PlayerManager.currRecord.Gold);
        Assert.Equal(450, player.CurExperience);
        Assert.Equal(1, PropsManager.GetPropsCount(1002));
        Assert.Equal(1, PropsManager.GetPropsCount(3002));
    }

    [Fact]
    public void AHitLosesTheDefenceLessPenetrationKeepsATenthAndLosesTheMitigationShare()
    {
        CombatPartComponent attacker = new CombatPartComponent { iPenetrate = 10, iCrit = 1500 };
        CombatPartComponent target = new CombatPartComponent { iDefense = 30, iMitigationRating = 250, iMaxHp = 300, fRecoveryHp = 4 };
        Assert.Equal(60, Utils.CalcFinaDamage(attacker, target, 100, 0));
        Assert.Equal(2, Utils.CalcFinaDamage(attacker, new CombatPartComponent { iDefense = 30 }, 21, 0));
        Assert.Equal(1, Utils.CalcFinaDamage(attacker, target, 5, 0));
        Assert.Equal(0, Utils.CalcFinaDamage(attacker, target, 0, 0));
        Assert.Equal(1000, Utils.CalcCritRate(attacker, target));
        Assert.Equal(7, Utils.CalcRecovery(target, EnumAttrType.iCurrHp));
    }

    /// <summary>
    /// The player, struck (it heals no more in the fight) down to its last HP, turns to flee and is struck down; the
    /// relive screen opens.
    /// </summary>
    static void Die()
    {
        CombatPartComponent attr = PlayerManager.currPlayerFightAttr;
        Assert.True(EngineHost.RunUntil(() => attr.iCurrHp < attr.iMaxHp, 300));
        attr.SetAttribute(EnumAttrType.iCurrHp, 1);
        DungeonTests.Btn("Btn_taopao").onClick.Invoke();
        Assert.True(EngineHost.RunUntil(() => PlayerManager.currPlayerUnit.IsDead, 300));
        Assert.True(EngineHost.RunUntil(() => Control.guiManager.FindGUI(GUIDef.GUI_ReliveGUI) != null, 200));
    }

    [Fact]
    public void J25_ADeadPlayerRelivesForDiamonds()
    {
        DomeUnitCore monster = EnterChapter();
        Engage(monster);
        Die();
        Assert.False(MySceneManager.sceneCore.isInBattle);
        Assert.Equal("10", DungeonTests.Btn("Btn_fuhuo").transform.FindChild("Txt_xiaohao").GetComponent<Text>().text);

        DungeonTests.Btn("Btn_fuhuo").onClick.Invoke();
        EngineHost.Frame();
        Assert.Null(Control.guiManager.FindGUI(GUIDef.GUI_ReliveGUI));
        Assert.Equal(40, PlayerManager.currRecord.Diamond);
        Assert.False(PlayerManager.currPlayerUnit.IsDead);
        Assert.Equal(PlayerManager.currPlayerFightAttr.iMaxHp, PlayerManager.currPlayerFightAttr.iCurrHp);
        // Back to where the fight began, and on with it.
        Vector3 back = SceneLayout.curr_enter_battle_pos;
        Assert.True(EngineHost.RunUntil(() => (PlayerManager.currPlayerPos.CurrPosition - back).magnitude < 0.5f, 300));
        Engage(monster);
    }

    [Fact]
    public void AfterAReliveTheTrapStrikesAgain()
    {
        EnterChapter();
        CombatPartComponent attr = PlayerManager.currPlayerFightAttr;
        Vector3 trap = MySceneManager.sceneCore.GetAllUnitsList().Single(u => u.iSmallType == 7).Position.CurrPosition;
        // On the trap's cell, struck down from its last HP.
        MySceneManager.currSceneLayout.WayToPoint(PlayerManager.currPlayerPos.CurrPosition, trap);
        Assert.True(EngineHost.RunUntil(() => attr.iCurrHp < attr.iMaxHp, 150));
        attr.SetAttribute(EnumAttrType.iCurrHp, 1);
        Assert.True(EngineHost.RunUntil(() => Control.guiManager.FindGUI(GUIDef.GUI_ReliveGUI) != null, 300));

        DungeonTests.Btn("Btn_fuhuo").onClick.Invoke();
        EngineHost.Frame();
        MySceneManager.currSceneLayout.WayToPoint(PlayerManager.currPlayerPos.CurrPosition, trap);
        Assert.True(EngineHost.RunUntil(() => attr.iCurrHp < attr.iMaxHp, 300));
    }

    [Fact]
    public void AFirstDeathRelivesByAnAdAndASecondGivenUpGoesBackToTownWithTheRunLost()
    {
        DomeUnitCore monster = EnterChapter();
        Engage(monster);
        Die();
        DungeonTests.Btn("Btn_mianfei_fuhuo").onClick.Invoke();
        EngineHost.Frame();
        Assert.False(PlayerManager.currPlayerUnit.IsDead);
        Assert.Equal(50, PlayerManager.currRecord.Diamond);

        // The ad is for the first relive only; the second one costs twice as much, or is given up.
        Vector3 back = SceneLayout.curr_enter_battle_pos;
        MySceneManager.currSceneLayout.WayToPoint(PlayerManager.currPlayerPos.CurrPosition, back);
        Assert.True(EngineHost.RunUntil(() => (PlayerManager.currPlayerPos.CurrPosition - back).magnitude < 0.5f, 300));
        Engage(monster);
        Die();
        Assert.DoesNotContain(Control.guiManagerGameObject.GetComponentsInChildren<Button>(), b => b.name == "Btn_mianfei_fuhuo");
        Assert.Equal("20", DungeonTests.Btn("Btn_fuhuo").transform.FindChild("Txt_xiaohao").GetComponent<Text>().text);
        DungeonTests.Btn("Btn_bufuhuo").onClick.Invoke();
        Text toTown = Control.guiManagerGameObject.GetComponentsInChildren<Text>().Single(t => t.name == "Txt_fanhuizhucheng");
        Assert.True(EngineHost.RunUntil(() => toTown.enabled, 60));
        EngineHost.MouseDown(0, toTown.rectTransform.position);
        EngineHost.Frame();
        EngineHost.MouseUp(0, toTown.rectTransform.position);
        Assert.True(EngineHost.RunUntil(() => !PlayerManager.IsInFuben && Control.gameStatus == Control.STATUS_GAMELOOP, 600));
        Assert.Equal(50, PlayerManager.currRecord.Diamond);
        Assert.Equal(0, TempRecord.ToAddGold);
    }
}
