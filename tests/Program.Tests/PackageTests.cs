/*
 * Drives the package screen opened from the main screen's button, always from a town reached fresh
 * through Game.ReachTown. The helpers find children by path from the screen's root, press a button
 * and then run one engine frame so the screen refreshes before any assertion, flip a tab toggle,
 * or replay a drag through DragDropController's handlers. The tests read what the screen shows and
 * compare it with PlayerManager and PropsManager state before and after each action. The last test
 * restarts on the same record to show that settings are kept.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class PackageTests
{
    /// <summary>
    /// The button is pressed and a frame is run so the screen exists before FindGUI looks it up;
    /// the cast gives null if no package screen is open.
    /// </summary>
    static PackageGUI OpenPackage()
    {
        GameTools.GetComponent<Button>(Control.mainGUI.GameObject.transform, "Btn_beibao").onClick.Invoke();
        EngineHost.Frame();
        return (PackageGUI)Control.guiManager.FindGUI(GUIDef.GUI_PackageGUI);
    }

    /// <summary>
    /// FindChild returns null for a wrong path, so the caller fails on its next call instead of
    /// here.
    /// </summary>
    static Transform Find(IGUI gui, string path)
    {
        return gui.GameObject.transform.FindChild(path);
    }

    static string Text(IGUI gui, string path)
    {
        return Find(gui, path).GetComponent<Text>().text;
    }

    /// <summary>
    /// The frame after the press lets the screen apply the change before anything is checked.
    /// </summary>
    static void Click(Transform t)
    {
        t.GetComponent<Button>().onClick.Invoke();
        EngineHost.Frame();
    }

    /// <summary>
    /// Tests pair this with PropsManager.AllProps.IndexOf, so they rely on the cell order following
    /// the bag list.
    /// </summary>
    static Transform BagCell(IGUI gui, int index)
    {
        return Find(gui, "EquipmentItem/PackageItem/Bag_List").GetChild(index);
    }

    /// <summary>
    /// Null when no question screen is open, which the tests use to check that it has closed.
    /// </summary>
    static IGUI Question()
    {
        return Control.guiManager.FindGUI(GUIDef.GUI_QuestionGUI);
    }

    /// <summary>A tap on a tab, as Toggle.OnPointerClick does.</summary>
    static void Tab(IGUI gui, string option)
    {
        Toggle tab = Find(gui, "ToggleGroup/" + option).GetComponent<Toggle>();
        // Inverting isOn fires the toggle's change event as a tap would; on a tab that is already
        // on it would switch it off.
        tab.isOn = !tab.isOn;
        EngineHost.Frame();
    }

    static bool Mark(IGUI gui, string name)
    {
        return Find(gui, "SettingItem/Img_gouxuan_" + name).GetComponent<Image>().enabled;
    }

    /// <summary>A drag from one cell to another, through the handlers Unity's EventSystem calls.</summary>
    static void Drag(PackageGUI gui, Transform from, Transform to)
    {
        // The pointer data starts at the source cell so OnBeginDrag picks that cell, then moves to
        // the target before OnDrag and OnDrop; the four handlers run in the order the EventSystem
        // calls them.
        DragDropController ddc = Find(gui, "EquipmentItem").GetComponent<DragDropController>();
        var data = new UnityEngine.EventSystems.PointerEventData(null) { position = from.position };
        ddc.OnBeginDrag(data);
        data.position = to.position;
        ddc.OnDrag(data);
        ddc.OnDrop(data);
        ddc.OnEndDrag(data);
        EngineHost.Frame();
    }

    /// <summary>
    /// The first equipment slot, which the tests match with PlayerManager.Equipment[0].
    /// </summary>
    const string SLOT0 = "EquipmentItem/EquipmentList/Img_wuqidikuang";
    const string ATTACK = "EquipmentItem/PlayerAttr/Txt_gongjizhi";

    [Fact]
    public void J5_TabsAndTakingOffAndPuttingOnEquipmentChangeTheAttributes()
    {
        Game.ReachTown();
        PackageGUI gui = OpenPackage();
        Assert.True(Find(gui, "EquipmentItem").gameObject.activeSelf);
        string[] tabs = { "OptionB", "OptionC", "OptionD", "OptionA" };
        string[] pages = { "SkillItem", "HarvestItem", "SettingItem", "EquipmentItem" };
        for (int i = 0; i < tabs.Length; i++)
        {
            Tab(gui, tabs[i]);
            Assert.True(Find(gui, pages[i]).gameObject.activeSelf);
            // (i + 1) % 4 wraps, so for i = 3 the equipment page is shown and the skill page is
            // checked as hidden.
            Assert.False(Find(gui, pages[(i + 1) % 4]).gameObject.activeSelf);
        }
        Props sword = PlayerManager.Equipment[0];
        string attack = Text(gui, ATTACK);

        // A double click on the worn sword takes it off into the bag.
        Transform slot = Find(gui, SLOT0).GetChild(0).FindChild("Btn_click");
        // The two presses run with no frame between them; Click adds a frame only after the
        // second.
        slot.GetComponent<Button>().onClick.Invoke();
        Click(slot);
        Assert.Null(PlayerManager.Equipment[0]);
        Assert.Contains(sword, PropsManager.AllProps);
        Assert.NotEqual(attack, Text(gui, ATTACK));

        // Dragged from the bag onto its slot, it is worn again.
        Drag(gui, BagCell(gui, PropsManager.AllProps.IndexOf(sword)), Find(gui, SLOT0));
        Assert.Same(sword, PlayerManager.Equipment[0]);
        // A worn prop is not in AllProps, so wearing removes it from the bag list.
        Assert.DoesNotContain(sword, PropsManager.AllProps);
        Assert.Equal(attack, Text(gui, ATTACK));

        // Dragged from its slot onto the bag, it is taken off.
        Drag(gui, Find(gui, SLOT0), BagCell(gui, 0));
        Assert.Null(PlayerManager.Equipment[0]);
        Assert.NotEqual(attack, Text(gui, ATTACK));

        // The close button removes the screen from the GUI manager.
        Click(Find(gui, "Btn_guanbi"));
        Assert.Null(Control.guiManager.FindGUI(GUIDef.GUI_PackageGUI));
    }

    [Fact]
    public void OneKeySellSellsTheBagButNotTheLockedOrWornProps()
    {
        Game.ReachTown();
        PackageGUI gui = OpenPackage();
        Props stone = PropsManager.AllProps.Find(q => q.iTempleteId == 3001);
        Click(BagCell(gui, PropsManager.AllProps.IndexOf(stone)).FindChild("Btn_click"));
        // With the stone's cell selected, this button locks it.
        Click(Find(gui, "EquipmentItem/PropsInfoItem/Btn_weishangsuo"));
        Assert.True(stone.Lock);
        int gold = PlayerManager.currRecord.Gold;
        int value = 0;
        // The expected total counts every bag prop except the locked stone; two props worth 5 × 3
        // and 10 × 1 give 25, shown as "+25". Worn equipment is not in AllProps, so it is never
        // counted.
        PropsManager.AllProps.ForEach(q => value += q == stone ? 0 : q.SellValue * q.iCurrStack);

        Click(Find(gui, "EquipmentItem/PackageItem/Btn_yijianchushou"));
        Assert.Equal("+" + value, Text(Question(), "Txt_huodejinbishu"));
        Click(Find(Question(), "Btn_queren"));
        Assert.Null(Question());
        // Only the locked stone stays in the bag.
        Assert.Equal(new[] { stone }, PropsManager.AllProps);
        Assert.Equal(gold + value, PlayerManager.currRecord.Gold);
        // The worn sword is not sold.
        Assert.NotNull(PlayerManager.Equipment[0]);

        // Nothing left to sell: a tip, no question.
        Click(Find(gui, "EquipmentItem/PackageItem/Btn_yijianchushou"));
        Assert.Null(Question());
        Assert.NotNull(Control.guiManager.FindGUI(GUIDef.GUI_TipsInfoGUI));
    }

    [Fact]
    public void UnlockingBagCellsCostsMoreEachTimeAndStopsAtTheLimit()
    {
        Game.ReachTown();
        PackageGUI gui = OpenPackage();
        // Too few diamonds: the unlock is refused and the store is offered.
        PlayerManager.currRecord.ModifyDiamond(PropsManager.UNLOCK_CONSUME - 1 - PlayerManager.currRecord.Diamond, "test");
        // INIT_PACKAGE_COUNT is the index of the first locked cell.
        Click(BagCell(gui, PropsManager.INIT_PACKAGE_COUNT).FindChild("Btn_click"));
        Click(Find(Question(), "Btn_queren"));
        Assert.Equal(PropsManager.INIT_PACKAGE_COUNT, PropsManager.UnlockPackageCount);
        Assert.Equal(PropsManager.UNLOCK_CONSUME - 1, PlayerManager.currRecord.Diamond);
        Assert.Equal("钻石不足,是否前往商城购买?", Text(Question(), "Txt_maizuanshitishi"));
        Click(Find(Question(), "Btn_quxiao"));
        Assert.Null(Question());

        // 200 diamonds must cover every unlock, whose costs add up to UNLOCK_CONSUME × (1 + 2 + …
        // + MAX_UNLOCK_COUNT).
        PlayerManager.currRecord.ModifyDiamond(200 - PlayerManager.currRecord.Diamond, "test");
        for (int n = 1; n <= PropsManager.MAX_UNLOCK_COUNT; n++)
        {
            int first = PropsManager.UnlockPackageCount;
            Assert.True(BagCell(gui, first).FindChild("Img_suoding").gameObject.activeSelf);
            Assert.False(BagCell(gui, first - 1).FindChild("Img_suoding").gameObject.activeSelf);
            int diamonds = PlayerManager.currRecord.Diamond;
            // A cell two past the first locked one is pressed, yet the unlock still starts at the
            // first locked cell and opens UNLOCK_PACKAGE_COUNT cells.
            Click(BagCell(gui, first + 2).FindChild("Btn_click"));
            // The nth unlock costs UNLOCK_CONSUME × n; with a cost of 10, the third unlock asks
            // 30.
            Assert.Equal("+" + PropsManager.UNLOCK_CONSUME * n, Text(Question(), "Txt_huodejinbishu"));
            Click(Find(Question(), "Btn_queren"));
            Assert.Null(Question());
            Assert.Equal(diamonds - PropsManager.UNLOCK_CONSUME * n, PlayerManager.currRecord.Diamond);
            Assert.Equal(first + PropsManager.UNLOCK_PACKAGE_COUNT, PropsManager.UnlockPackageCount);
        }
        // After the last unlock, every cell up to MaxPackageCount shows no lock.
        Assert.Equal(PropsManager.MaxPackageCount, PropsManager.UnlockPackageCount);
        for (int i = 0; i < PropsManager.MaxPackageCount; i++)
            Assert.False(BagCell(gui, i).FindChild("Img_suoding").gameObject.activeSelf);
    }

    [Fact]
    public void AFullBagRefusesTakingOffAndKeepsANewPropUntilRoomIsMade()
    {
        Game.ReachTown();
        // One 1003 prop per free unlocked cell fills the bag, as IsFull then confirms.
        PropsManager.HandleGetProps(1003, PropsManager.UnlockPackageCount - PropsManager.AllProps.Count);
        Assert.True(PropsManager.IsFull);
        Props sword = PlayerManager.Equipment[0];
        PackageGUI gui = OpenPackage();
        Drag(gui, Find(gui, SLOT0), BagCell(gui, 0));
        // The drag to the full bag is refused, the sword stays worn, and a tip opens.
        Assert.Same(sword, PlayerManager.Equipment[0]);
        Assert.Equal("背包已满", Text(Control.guiManager.FindGUI(GUIDef.GUI_TipsInfoGUI), "Btn_tishikuang/Txt_tishi"));
    }

    [Fact]
    public void PressingABagSwordPreviewsTheChangeThatWearingItMakes()
    {
        Game.ReachTown();
        Props sword = PropsManager.CreateProps(1001);
        PropsManager.HandleGetProps(sword, false);
        PackageGUI gui = OpenPackage();
        int min = PlayerManager.currPlayerFightAttr.iMinAttack, max = PlayerManager.currPlayerFightAttr.iMaxAttack;
        Transform cell = BagCell(gui, PropsManager.AllProps.IndexOf(sword));
        Click(cell.FindChild("Btn_click"));
        // The preview shows before the sword is worn and is compared with the real change
        // afterwards.
        string preview = Text(gui, "EquipmentItem/PlayerAttr/Txt_gongjibianhua");

        Drag(gui, cell, Find(gui, SLOT0));
        Assert.Same(sword, PlayerManager.Equipment[0]);
        int dMin = PlayerManager.currPlayerFightAttr.iMinAttack - min, dMax = PlayerManager.currPlayerFightAttr.iMaxAttack - max;
        Assert.True(dMin != 0 || dMax != 0);
        // The format sections give a plus sign to positive values, a minus sign to negative ones
        // and plain 0 to zero; a change of 5 and -2 reads "+5~-2".
        Assert.Equal(string.Format("{0:+0;-0;0}~{1:+0;-0;0}", dMin, dMax), preview);
    }

    [Fact]
    public void J6_TheSkillTabListsSkillsAndStatPointsAndSpendingOneRaisesTheAttribute()
    {
        Game.ReachTown();
        // Exactly the experience of the next level is added, so the level-up grants stat points.
        Control.playerManager.AddExperience(PlayerManager.currPlayer.UpdateExperience);
        int points = PlayerManager.currRecord.Statpoint;
        Assert.True(points > 0);
        PackageGUI gui = OpenPackage();
        string hp = Text(gui, "EquipmentItem/PlayerAttr/Txt_shengmingzhi");
        // The mark on the skill tab shows while points are unspent, and it goes away once that tab
        // is opened.
        Assert.True(Find(gui, "ToggleGroup/OptionB/Img_tanhao").GetComponent<Image>().enabled);

        Tab(gui, "OptionB");
        Assert.False(Find(gui, "ToggleGroup/OptionB/Img_tanhao").GetComponent<Image>().enabled);
        Assert.Equal(PlayerManager.CurrSkillList.Count, Find(gui, "SkillItem/Skill_List").childCount);
        Assert.Equal(points.ToString(), Text(gui, "SkillItem/Txt_tianfudian"));
        Transform row = Find(gui, "SkillItem/StatPoint_List").GetChild(0);
        StatPoint strong = PlayerManager.AllStatPoint[0];
        Assert.Equal(strong.strName, row.FindChild("Txt_mingcheng").GetComponent<Text>().text);
        int maxHp = PlayerManager.currPlayerFightAttr.iMaxHp;

        Click(row.FindChild("Btn_jiadian"));
        Assert.Equal((points - strong.iAddPoint).ToString(), Text(gui, "SkillItem/Txt_tianfudian"));
        Assert.Equal(1, strong.CurrLevel);
        // One press spends iAddPoint points, raises the talent to level 1 and adds CurrAffectValue
        // to max HP.
        Assert.Equal(maxHp + strong.CurrAffectValue, PlayerManager.currPlayerFightAttr.iMaxHp);

        Tab(gui, "OptionA");
        // The equipment page shows the new max HP when the tab comes back.
        Assert.Equal(PlayerManager.currPlayerFightAttr.iMaxHp.ToString(), Text(gui, "EquipmentItem/PlayerAttr/Txt_shengmingzhi"));
        Assert.NotEqual(hp, Text(gui, "EquipmentItem/PlayerAttr/Txt_shengmingzhi"));
    }

    [Fact]
    public void EachStatPointUpToTheTalentsLastLevelRaisesItsAttribute()
    {
        Game.ReachTown();
        Control.playerManager.AddExperience(100000);
        int points = PlayerManager.currRecord.Statpoint;
        StatPoint strong = PlayerManager.AllStatPoint[0];
        // The large experience gain gives more points than the talent has levels.
        Assert.True(points > strong.iMaxLevel);
        PackageGUI gui = OpenPackage();
        Tab(gui, "OptionB");
        for (int i = 1; i <= strong.iMaxLevel; i++)
        {
            int maxHp = PlayerManager.currPlayerFightAttr.iMaxHp;
            Click(Find(gui, "SkillItem/StatPoint_List").GetChild(0).FindChild("Btn_jiadian"));
            Assert.Equal(i, strong.CurrLevel);
            Assert.True(PlayerManager.currPlayerFightAttr.iMaxHp > maxHp);
        }
        // At the last level the first row's button hides, while the next talent's button is still
        // shown.
        Assert.False(Find(gui, "SkillItem/StatPoint_List").GetChild(0).FindChild("Btn_jiadian").gameObject.activeSelf);
        Assert.True(Find(gui, "SkillItem/StatPoint_List").GetChild(1).FindChild("Btn_jiadian").gameObject.activeSelf);
        // Points spent are iMaxLevel × iAddPoint.
        Assert.Equal(points - strong.iMaxLevel * strong.iAddPoint, PlayerManager.currRecord.Statpoint);
    }

    [Fact]
    public void J7_MusicSoundAndNextLayerQuestionSwitchOffAndStayOffAfterARestart()
    {
        Game.ReachTown();
        PackageGUI gui = OpenPackage();
        Tab(gui, "OptionD");
        // In town the settings page hides this button.
        Assert.False(Find(gui, "SettingItem/Btn_fanhui").gameObject.activeSelf);
        foreach (string name in new[] { "yinyue", "yinxiao", "xiaceng" })
        {
            Assert.True(Mark(gui, name));
            Click(Find(gui, "SettingItem/Btn_gouxuan_" + name));
            Assert.False(Mark(gui, name));
        }
        // Each switch acts at once: music and sound volumes drop to 0 and the next-layer question
        // flag turns off.
        Assert.Equal(0f, Control.audioManager.musicSource.volume);
        Assert.Equal(0f, Control.audioManager.soundVolume);
        Assert.False(Config.isShowQuestionWhenGoToNext);

        // The restart keeps the record, and Game resets the game's statics, so the settings that
        // stay off here come from storage.
        Game.ReachTown(false);
        Assert.Equal(0f, Control.audioManager.musicSource.volume);
        Assert.Equal(0f, Control.audioManager.soundVolume);
        gui = OpenPackage();
        Tab(gui, "OptionD");
        Assert.False(Mark(gui, "yinyue") || Mark(gui, "yinxiao") || Mark(gui, "xiaceng"));
        Click(Find(gui, "SettingItem/Btn_gouxuan_yinyue"));
        Assert.True(Mark(gui, "yinyue"));
        // Switching music back on brings its volume to 1.
        Assert.Equal(1f, Control.audioManager.musicVolume);
    }
}
