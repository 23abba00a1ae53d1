/*
 * Drives the forge screens (enchant, gild, reform, strengthen) and the mystery store through their
 * UI, as a player would, and checks the results in the game's statics. Each test starts from a
 * fresh town or the boss layer. It opens a screen either through the main screen's test panel or
 * by turning the town camera to the smithy menu. Props are moved by feeding one PointerEventData
 * through the screen's DragDropController at the screen positions of a bag cell and a slot.
 * Results are read back from the screen's Text components, the newest tip, and PlayerManager and
 * PropsManager.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class ForgeTests
{
    /// <summary>The main screen's test panel (shown with enable_assit): a number and its open button.</summary>
    static IGUI OpenWithTestPanel(int uiId)
    {
        Transform main = Control.mainGUI.GameObject.transform;
        main.FindChild("InputField").GetComponent<InputField>().text = uiId.ToString();
        // The open button reads the input field, so the number must be written before the click.
        main.FindChild("Btn_OpenUI").GetComponent<Button>().onClick.Invoke();
        // One frame lets the opened screen exist before FindGUI looks it up by its id.
        EngineHost.Frame();
        return Control.guiManager.FindGUI(uiId);
    }

    /// <summary>The player turns the town camera to the smithy, whose menu shows on the main screen, opens the menu
    /// and presses an entry (Btn_qianghua strengthen, Btn_xiulian reform).</summary>
    static IGUI OpenAtSmithy(string entry, int uiId)
    {
        // The smithy menu is shown only while the camera faces the smithy, which the next assert
        // checks before any press.
        Game.TurnCamera();
        Transform menu = Control.mainGUI.GameObject.transform.FindChild("SceneInfo/img_qianghua");
        Assert.True(menu.gameObject.activeSelf);
        // The down button opens the menu first; the entry button is pressed only after it.
        menu.FindChild("Btn_qianghuadown").GetComponent<Button>().onClick.Invoke();
        menu.FindChild(entry).GetComponent<Button>().onClick.Invoke();
        EngineHost.Frame();
        return Control.guiManager.FindGUI(uiId);
    }

    /// <summary>Where a screen object is on the screen (the canvases are overlays: world units are pixels).</summary>
    static Vector2 At(Transform t)
    {
        // The z coordinate is dropped because pointer events carry only a 2D position.
        return new Vector2(t.position.x, t.position.y);
    }

    /// <summary>A drag of a person: pressed on from, moved to to and released there.</summary>
    static void Drag(IGUI gui, Transform from, Vector2 to)
    {
        DragDropController ddc = gui.GameObject.GetComponent<DragDropController>();
        // The same event object is reused throughout: only its position changes, so OnBeginDrag
        // sees the source cell while OnDrag, OnDrop and OnEndDrag all see the target.
        PointerEventData e = new PointerEventData(null) { position = At(from) };
        ddc.OnBeginDrag(e);
        e.position = to;
        ddc.OnDrag(e);
        ddc.OnDrop(e);
        ddc.OnEndDrag(e);
        // The frame lets the screen refresh its texts and buttons before the caller asserts on
        // them.
        EngineHost.Frame();
    }

    /// <summary>The bag cell showing a prop: worn gear first (when the screen lists it), then the bag.</summary>
    static Transform Cell(IGUI gui, Props prop)
    {
        // Cell indexes rebuild the screen's list order. Worn pieces come first, except the one
        // equal to UIPackageItem.focusEquipment, then every bag prop. Example: with two worn
        // pieces, one of them focused, the bag's first prop is child 1.
        List<Props> shown = new List<Props>();
        foreach (Props p in PlayerManager.Equipment)
            if (p != null && p != UIPackageItem.focusEquipment)
                shown.Add(p);
        shown.AddRange(PropsManager.AllProps);
        // A prop that is in neither list gives IndexOf -1.
        return gui.GameObject.transform.FindChild("PackageItem/Bag_List").GetChild(shown.IndexOf(prop));
    }

    static Props InBag(int template)
    {
        // List.Find returns the first prop with the template, or null once none is left, which J8
        // relies on after both stones are used.
        return PropsManager.AllProps.Find(p => p.iTempleteId == template);
    }

    /// <summary>The text of the newest tip, or null.</summary>
    static string Tip()
    {
        IGUI tip = Control.guiManager.FindGUI(GUIDef.GUI_TipsInfoGUI);
        // Tests wait for this to become null before tapping a screen's outRect.
        return tip == null ? null : tip.GameObject.transform.FindChild("Btn_tishikuang/Txt_tishi").GetComponent<Text>().text;
    }

    static T Child<T>(IGUI gui, string path) where T : Component
    {
        return gui.GameObject.transform.FindChild(path).GetComponent<T>();
    }

    [Fact]
    public void J8_EnchantWithTwoStonesAlwaysTakes()
    {
        Game.ReachTown();
        // The enchant screen has no smithy entry here, so it is opened by number through the test
        // panel.
        IGUI gui = OpenWithTestPanel(GUIDef.GUI_EnchantGUI);
        Props sword = PlayerManager.Equipment[0];
        Transform area = gui.GameObject.transform.FindChild("EnchantMoudle/EnchantArea");
        Text des = Child<Text>(gui, "EnchantMoudle/Txt_fangrucailiao");
        Button enchant = Child<Button>(gui, "EnchantMoudle/Btn_dianshichengjin");

        // With only the main prop placed, the prompt asks for material and the enchant button
        // stays hidden.
        Drag(gui, Cell(gui, sword), At(area.FindChild("MainProp")));
        Assert.Equal("请放入附魔材料", des.text);
        Assert.False(enchant.gameObject.activeSelf);

        // Two stones (300+200 each) give 60% and 40%: every roll takes.
        Drag(gui, Cell(gui, InBag(3001)), At(area.FindChild("FirEnchant")));
        Drag(gui, Cell(gui, InBag(3001)), At(area.FindChild("SecEnchant")));
        Assert.Null(InBag(3001));
        Assert.Equal("20", Child<Text>(gui, "EnchantMoudle/Txt_xiaohao").text);
        Assert.Equal("60%", Child<Text>(gui, "EnchantMoudle/EnchantRate/Rate_0/Txt_rate").text);
        Assert.Equal("40%", Child<Text>(gui, "EnchantMoudle/EnchantRate/Rate_1/Txt_rate").text);
        Assert.True(enchant.gameObject.activeSelf);

        enchant.onClick.Invoke();
        Assert.Equal("附魔成功!!", Tip());
        Assert.Equal(80, PlayerManager.currPlayerFightAttr.iCurrEnergy);
        Assert.Equal(10, sword.enchantAttr.iValue);
        // After a success the slots are emptied, so the prompt asks for material again.
        Assert.Equal("请放入附魔材料", des.text);
    }

    [Fact]
    public void J9_AGildTableRaisesAPropToGoldOnce()
    {
        DungeonTests.EnterBossLayer();
        Vector3 behind = Camera.main.transform.position - PlayerManager.currPlayerPos.CurrPosition;
        // The way along the layer's edge passes the mystery store, which the player closes; the camera, turned to the
        // player's front while it was open, turns back to the layer's view.
        DungeonTests.Tap(0, 3);
        // Tapping outRect closes the store; 30 frames then give the camera time to turn back.
        Tap(Control.guiManager.FindGUI(GUIDef.GUI_MysteryStoreGUI).GameObject.transform.FindChild("outRect"));
        EngineHost.Frames(30);
        Assert.Equal(behind, Camera.main.transform.position - PlayerManager.currPlayerPos.CurrPosition);
        // Stepping to (1, 4) beside the table opens the gild screen.
        DungeonTests.Tap(1, 4);
        IGUI gui = Control.guiManager.FindGUI(GUIDef.GUI_GildGUI);
        Props sword = PlayerManager.Equipment[0];
        Button gild = Child<Button>(gui, "GildMoudle/Btn_dianshichengjin");
        Assert.False(gild.gameObject.activeSelf);

        Drag(gui, Cell(gui, sword), At(gui.GameObject.transform.FindChild("GildMoudle/GildArea/MainProp")));
        Assert.True(gild.gameObject.activeSelf);
        gild.onClick.Invoke();
        Assert.Equal("镀金成功!", Tip());
        Assert.Equal(Props.QUALITY_GOLD, sword.Quality);
        Assert.False(gild.gameObject.activeSelf);

        // One gild an opening: the next prop gets no button.
        Drag(gui, Cell(gui, PlayerManager.Equipment[2]), At(gui.GameObject.transform.FindChild("GildMoudle/GildArea/MainProp")));
        Assert.False(gild.gameObject.activeSelf);

        // Its glow put out, the used table opens nothing when the player comes beside it again.
        Assert.True(EngineHost.RunUntil(() => Tip() == null, 90));
        Tap(gui.GameObject.transform.FindChild("outRect"));
        Assert.Null(Control.guiManager.FindGUI(GUIDef.GUI_GildGUI));
        // Stepping away to (1, 3) and back to (1, 4) tests that coming beside the used table again
        // opens nothing.
        DungeonTests.Tap(1, 3);
        DungeonTests.Tap(1, 4);
        Assert.Null(Control.guiManager.FindGUI(GUIDef.GUI_GildGUI));
    }

    [Fact]
    public void J10_ReformRerollsThePickedAttributeForDiamonds()
    {
        Game.ReachTown();
        IGUI gui = OpenAtSmithy("Btn_xiulian", GUIDef.GUI_ReformGUI);
        Props cloth = PlayerManager.Equipment[2];
        // The second attribute's type is recorded before the reform so the test can check that
        // only the picked row changes.
        ComponentEngine.EnumAttrType other = cloth.assistAttr[1].Type;
        Drag(gui, Cell(gui, cloth), At(gui.GameObject.transform.FindChild("ReformMoudle/ReformArea/MainProp")));
        Assert.Equal("请选择一项属性进行洗炼", Child<Text>(gui, "ReformMoudle/Txt_miaoshuwenzi").text);
        Button reform = Child<Button>(gui, "ReformMoudle/Btn_gaizaoanniu");
        Assert.False(reform.gameObject.activeSelf);

        Transform rows = gui.GameObject.transform.FindChild("ReformMoudle/Attr_List");
        Assert.Equal(2, rows.childCount);
        // Picking row 0 shows the first reform's cost of 10 diamonds.
        rows.GetChild(0).FindChild("Btn_click").GetComponent<Button>().onClick.Invoke();
        Assert.Equal("10", Child<Text>(gui, "ReformMoudle/Txt_xiaohao").text);
        reform.onClick.Invoke();

        Assert.Equal("洗炼成功!", Tip());
        // 50 diamonds less the cost of 10 leaves 40.
        Assert.Equal(40, PlayerManager.currRecord.Diamond);
        Assert.NotEqual(other, cloth.assistAttr[0].Type);
        Assert.Equal(other, cloth.assistAttr[1].Type);
        // The reformed row's index is kept on the prop, and the next reform of this piece shows a
        // cost of 20.
        Assert.Equal(0, cloth.iRemouldAssistAttrIndex);
        Assert.Equal("20", Child<Text>(gui, "ReformMoudle/Txt_xiaohao").text);
    }

    [Fact]
    public void J11_StrengthenRaisesTheLevelAtTheTablesRate()
    {
        Game.ReachTown();
        IGUI gui = OpenAtSmithy("Btn_qianghua", GUIDef.GUI_StrengthenGUI);
        Props sword = PlayerManager.Equipment[0];
        Drag(gui, Cell(gui, sword), At(gui.GameObject.transform.FindChild("StrengthenMoudle/StrengthenArea/MainProp")));
        Assert.Equal("+0", Child<Text>(gui, "StrengthenMoudle/Txt_dengji").text);
        // ti_qianghua shows 95% and rolls 90% below its red level.
        Assert.Equal("95%", Child<Text>(gui, "StrengthenMoudle/Txt_chenggonglv").text);
        Assert.Equal("200", Child<Text>(gui, "StrengthenMoudle/Txt_xiaohao").text);

        // A failure costs the fee and leaves the level; the player tries again until it takes.
        Button strengthen = Child<Button>(gui, "StrengthenMoudle/Btn_qianghua");
        // Gold is tracked locally so that each attempt can be checked as costing exactly 200,
        // whether it fails or takes.
        int gold = PlayerManager.currRecord.Gold;
        while (sword.StrengthenLevel == 0 && gold >= 200)
        {
            strengthen.onClick.Invoke();
            gold -= 200;
            Assert.Equal(gold, PlayerManager.currRecord.Gold);
            Assert.Equal(sword.StrengthenLevel == 1 ? "强化成功!" : "强化失败!", Tip());
        }
        Assert.Equal(1, sword.StrengthenLevel);
        Assert.Equal("+1", Child<Text>(gui, "StrengthenMoudle/Txt_dengji").text);
        // The asserted costs fit 200 × (level + 1): 200 at +0, 400 at +1, 1600 at +7.
        Assert.Equal("400", Child<Text>(gui, "StrengthenMoudle/Txt_xiaohao").text);

        // Each level adds a tenth of the main attributes once the screen closes.
        int maxAttack = PlayerManager.currPlayerFightAttr.iMaxAttack;
        // The result is not asserted here; the close tap follows once the tip is gone or 100
        // frames have passed.
        EngineHost.RunUntil(() => Tip() == null, 100);
        Tap(gui.GameObject.transform.FindChild("outRect"));
        Assert.Null(Control.guiManager.FindGUI(GUIDef.GUI_StrengthenGUI));
        // Integer division: a main attribute of 55 would add 5 to the maximum attack.
        Assert.Equal(maxAttack + sword.mainAttr[1].iValue / 10, PlayerManager.currPlayerFightAttr.iMaxAttack);

        // The screen turned the camera to the player's front; closed, the camera turns back to the smithy, whose menu
        // the town shows, and one drag turns to the gate.
        Transform info = Control.mainGUI.GameObject.transform.FindChild("SceneInfo");
        EngineHost.Frames(30);
        // 30 frames let the camera finish turning back, so the angle is read after the turn.
        Assert.Equal(0f, Control.mySceneManager.mainCameraScript.AngleY);
        Assert.True(info.FindChild("img_qianghua").gameObject.activeSelf);
        Assert.False(info.FindChild("Btn_digongdown").gameObject.activeSelf);
        // One turn from the smithy brings the gate entry into view.
        Game.TurnCamera();
        Assert.True(info.FindChild("Btn_digongdown").gameObject.activeSelf);
    }

    [Fact]
    public void J12_MysteryStoreSellsForDiamondsAndGold()
    {
        DungeonTests.EnterBossLayer();
        // Tapping tile (0, 0) on the boss layer opens the mystery store.
        DungeonTests.Tap(0, 0);
        IGUI gui = Control.guiManager.FindGUI(GUIDef.GUI_MysteryStoreGUI);
        Transform strip = gui.GameObject.transform.FindChild("SteryMoudle/StorePropList");
        // Chapter 101 offers its one diamond ware and two of its three gold wares, diamonds first.
        Assert.Equal(3, MysteryStoreGUI.wareList.Count);
        Assert.Equal("10", strip.GetChild(0).FindChild("Txt_jiage").GetComponent<Text>().text);
        // The first ware is priced in diamonds and the second in gold, so the icon sprite tells
        // them apart.
        Assert.Equal("shuijinghuobi", strip.GetChild(0).FindChild("Img_jinbi").GetComponent<Image>().sprite.name);
        Assert.Equal("jinhuobi", strip.GetChild(1).FindChild("Img_jinbi").GetComponent<Image>().sprite.name);
        // A tap shows the ware with its price, not what it sells for.
        strip.GetChild(1).FindChild("Btn_click").GetComponent<Button>().onClick.Invoke();
        Assert.Equal(MysteryStoreGUI.wareList[1].Price.ToString(), Child<Text>(gui, "PropsInfoItem/Txt_maichujiage").text);
        Vector2 bag = At(gui.GameObject.transform.FindChild("PackageItem"));

        // Dropping the first ware on the bag buys it. It leaves the list, and the next ware
        // becomes Scroll_00.
        Drag(gui, strip.FindChild("Scroll_00"), bag);
        Assert.Equal(40, PlayerManager.currRecord.Diamond);
        Assert.Equal(1, InBag(2004).iCurrStack);
        Assert.Equal(2, MysteryStoreGUI.wareList.Count);

        // The ware is read before the second drag because the price asserted at 241 belongs to
        // whatever now sits first.
        Wares ware = MysteryStoreGUI.wareList[0];
        Drag(gui, strip.FindChild("Scroll_00"), bag);
        // Gold starts at 1000, so the gold ware's price is subtracted from that.
        Assert.Equal(1000 - ware.Price, PlayerManager.currRecord.Gold);
        Assert.NotNull(InBag(ware.prop.iTempleteId));
    }

    /// <summary>The main screen's test panel gives props ("id,count|…").</summary>
    static void GetWithTestPanel(string props)
    {
        Transform main = Control.mainGUI.GameObject.transform;
        main.FindChild("InputField").GetComponent<InputField>().text = props;
        // No frame is run; the calls that follow read the record and the bag directly.
        main.FindChild("Btn_GetProps").GetComponent<Button>().onClick.Invoke();
    }

    /// <summary>A tap (press and release) on a screen object.</summary>
    internal static void Tap(Transform t)
    {
        TownTests.Tap(At(t));
    }

    [Fact]
    public void Enchant_ShortEnergyIsRefusedAndClosingGivesTheStoneBack()
    {
        Game.ReachTown();
        // 5 energy is less than the enchant cost of 20 that J8 shows.
        PlayerManager.currPlayerFightAttr.iCurrEnergy = 5;
        IGUI gui = OpenWithTestPanel(GUIDef.GUI_EnchantGUI);
        Transform area = gui.GameObject.transform.FindChild("EnchantMoudle/EnchantArea");
        Assert.Equal("请放入装备", Child<Text>(gui, "EnchantMoudle/Txt_fangrucailiao").text);
        Drag(gui, Cell(gui, PlayerManager.Equipment[0]), At(area.FindChild("MainProp")));
        Drag(gui, Cell(gui, InBag(3001)), At(area.FindChild("FirEnchant")));

        Assert.Equal("魔法值不足!!", Tip());
        Assert.False(Child<Button>(gui, "EnchantMoudle/Btn_dianshichengjin").gameObject.activeSelf);
        // The refused stone stays in its slot: one of the two is left in the bag until the screen
        // closes and hands it back.
        Assert.Equal(1, InBag(3001).iCurrStack);

        EngineHost.RunUntil(() => Tip() == null, 100);
        Tap(gui.GameObject.transform.FindChild("outRect"));
        Assert.Null(Control.guiManager.FindGUI(GUIDef.GUI_EnchantGUI));
        Assert.Equal(2, InBag(3001).iCurrStack);
        // Closing after a refusal leaves the sword without an enchant.
        Assert.Null(PlayerManager.Equipment[0].enchantAttr);
    }

    [Fact]
    public void Reform_ShortDiamondsAsksToGoToTheStore()
    {
        Game.ReachTown();
        IGUI gui = OpenAtSmithy("Btn_xiulian", GUIDef.GUI_ReformGUI);
        Drag(gui, Cell(gui, PlayerManager.Equipment[0]), At(gui.GameObject.transform.FindChild("ReformMoudle/ReformArea/MainProp")));
        gui.GameObject.transform.FindChild("ReformMoudle/Attr_List").GetChild(0).FindChild("Btn_click").GetComponent<Button>().onClick.Invoke();
        Button reform = Child<Button>(gui, "ReformMoudle/Btn_gaizaoanniu");
        // Each reform of a piece costs ten diamonds more: 10 and 20 leave 20 of 50, short of 30.
        reform.onClick.Invoke();
        reform.onClick.Invoke();
        Assert.Equal(20, PlayerManager.currRecord.Diamond);
        // The third reform would cost 30 of the 20 diamonds left, so it is refused; nothing is
        // charged and the count stays at 2.
        reform.onClick.Invoke();

        Assert.Equal(20, PlayerManager.currRecord.Diamond);
        Assert.Equal(2, PlayerManager.Equipment[0].iRemouldTime);
        IGUI question = Control.guiManager.FindGUI(GUIDef.GUI_QuestionGUI);
        Assert.Equal("钻石不足,是否前往商城购买?", Child<Text>(question, "Txt_maizuanshitishi").text);
    }

    [Fact]
    public void Strengthen_RedLevelsRollBelowTheShownRateAndShortGoldIsRefused()
    {
        Game.ReachTown();
        Props sword = PlayerManager.Equipment[0];
        // The level is set before the screen opens, so the rate and cost shown are already those
        // for +7.
        sword.StrengthenLevel = 7;
        IGUI gui = OpenAtSmithy("Btn_qianghua", GUIDef.GUI_StrengthenGUI);
        Drag(gui, Cell(gui, sword), At(gui.GameObject.transform.FindChild("StrengthenMoudle/StrengthenArea/MainProp")));
        // Red from level 3: the shown rate falls 10% a level (35% at +7), the real one 15% (none at +7).
        Assert.Equal("35%", Child<Text>(gui, "StrengthenMoudle/Txt_chenggonglv").text);
        Assert.Equal("1600", Child<Text>(gui, "StrengthenMoudle/Txt_xiaohao").text);
        Button strengthen = Child<Button>(gui, "StrengthenMoudle/Btn_qianghua");

        strengthen.onClick.Invoke();
        Assert.Equal("黄金不足!", Tip());
        // The refusal charges nothing, and gold stays at its starting 1000.
        Assert.Equal(1000, PlayerManager.currRecord.Gold);

        // 1000 added to 1000 makes 2000; the failed try at 1600 leaves 400.
        GetWithTestPanel("2,1000");
        strengthen.onClick.Invoke();
        Assert.Equal("强化失败!", Tip());
        Assert.Equal(400, PlayerManager.currRecord.Gold);
        Assert.Equal(7, sword.StrengthenLevel);
    }

    [Fact]
    public void MysteryStore_RefusesAFullBagAndShortMoney()
    {
        Game.ReachTown();
        // The store is built directly, with 101 in the upper 32 bits of the key and 0 in the
        // lower.
        MysteryStoreGUI gui = new MysteryStoreGUI((101L << 32) + 0);
        Control.guiManager.OpenGUI(gui);
        Transform strip = gui.GameObject.transform.FindChild("SteryMoudle/StorePropList");
        Vector2 bag = At(gui.GameObject.transform.FindChild("PackageItem"));

        // 50 − 45 leaves 5 diamonds, under the 10 the diamond ware costs.
        PlayerManager.currRecord.ModifyDiamond(-45, "test");
        Drag(gui, strip.FindChild("Scroll_00"), bag);
        Assert.Equal("钻石不足,是否前往商城购买?", Child<Text>(Control.guiManager.FindGUI(GUIDef.GUI_QuestionGUI), "Txt_maizuanshitishi").text);
        Assert.Equal(5, PlayerManager.currRecord.Diamond);
        Assert.Equal(3, MysteryStoreGUI.wareList.Count);
        // Cancel dismisses the question screen so that the next drag reaches the store.
        Child<Button>(Control.guiManager.FindGUI(GUIDef.GUI_QuestionGUI), "Btn_quxiao").onClick.Invoke();

        // 16 of prop 1002 fill the bag, and PropsManager.IsFull then reports it full.
        GetWithTestPanel("1002,16");
        Assert.True(PropsManager.IsFull);
        Drag(gui, strip.FindChild("Scroll_01"), bag);
        Assert.Equal("背包已满!", Tip());
        // The refused gold ware costs nothing, so gold stays at 1000.
        Assert.Equal(1000, PlayerManager.currRecord.Gold);
    }
}
