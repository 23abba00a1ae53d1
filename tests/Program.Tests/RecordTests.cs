/*
 * Tests that the player's record survives from one run of the game to the next. Each test changes
 * the record's gold, diamonds, bag, worn equipment, chapter states or purchases, ends the run by
 * quitting, pausing or pressing back, then logs in again and compares what was loaded with what
 * was there before. Show turns each prop into a string, so a whole bag can be compared as one
 * string. Tests that need a first run start from Game.FreshDataPath. The pay answer is set to 0
 * only around a single purchase and back to -1 right after it.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class RecordTests
{
    /// <summary>A prop as the package shows it: template, count, strengthen level and attributes.</summary>
    static string Show(Props p)
    {
        // Main attributes come before assist attributes, and a null array counts as empty. For
        // example, template 2001 with a stack of 5, level 0 and no attributes shows as "2001x5+0".
        Attr[] attrs = (p.mainAttr ?? new Attr[0]).Concat(p.assistAttr ?? new Attr[0]).ToArray();
        return p.iTempleteId + "x" + p.iCurrStack + "+" + p.StrengthenLevel + string.Concat(attrs.Select(a => " " + a.Type + "=" + a.iValue));
    }

    [Fact]
    public void J2_FirstRunCreatesTheRecordAndTheStoryLeadsToTown()
    {
        Game.FreshDataPath();
        Game.Login();

        Assert.True(PlayerPrefs.HasKey(RecordId.IS_EXIST_RECORD));
        Assert.Equal(1000, PlayerManager.currRecord.Gold);
        Assert.Equal(50, PlayerManager.currRecord.Diamond);
        // Empty equipment slots are null. Only filled slots are compared, in slot order, so the
        // new record wears 1001 and 1003.
        Assert.Equal(new[] { 1001, 1003 }, PlayerManager.Equipment.Where(p => p != null).Select(p => p.iTempleteId));
        // The starting bag, compared in bag order as template x stack.
        Assert.Equal("2001x5 2002x3 2003x1 3001x2", string.Join(" ", PropsManager.AllProps.Select(p => p.iTempleteId + "x" + p.iCurrStack)));
        Assert.Equal(EChapterState.EOpen, ChapterManager.GetChapterState(101));
        Assert.Equal(EChapterState.EClose, ChapterManager.GetChapterState(102));
        Assert.False(PlayerManager.IsInFuben);
        Assert.True(Control.mySceneManager.FinishLoadBaseScene);

        // A first run shows the story screen before the game loop. The loop below taps continue
        // until that screen is gone.
        DungeonTests.Click("Btn_jinruyouxi");
        Assert.NotNull(Control.guiManager.FindGUI(GUIDef.GUI_StoryGUI));
        Assert.NotEqual(Control.STATUS_GAMELOOP, Control.gameStatus);
        while (Control.guiManager.FindGUI(GUIDef.GUI_StoryGUI) != null)
            DungeonTests.Click("Btn_jixu");
        // The game loop starts only after the story has closed, within the RunUntil limit of 60.
        Assert.True(EngineHost.RunUntil(() => Control.gameStatus == Control.STATUS_GAMELOOP, 60));
        Assert.Null(Control.guiManager.FindGUI(GUIDef.GUI_StoryGUI));
        Assert.True(Control.mainGUI.isOpen);
    }

    [Fact]
    public void J3_LaterRunLoadsTheRecordAndEntersTown()
    {
        Game.ReachTown();
        Record record = PlayerManager.currRecord;
        record.ModifyGold(123, "test");
        record.ModifyDiamond(-20, "test");
        PropsManager.HandleGetProps(2004, 4);
        PropsManager.HandleGetProps(1002, 1);
        PropsManager.HandleGetProps(1004, 1);
        // Takes the last prop in the bag, which is the 1004 just added. It is worn, and is later
        // compared with the slot that its iSmallType indexes.
        Props ring = PropsManager.AllProps.Last();
        Control.playerManager.EquipEquipment(ring);
        Chapter chapter = ChapterManager.GetChapterList(0)[0];
        Control.chapterManager.ModifyChapterState(chapter.Refid, EChapterState.EFinish);
        GpDeviceInterface.SetPayAnswer(0);
        StoreManager.StartBuyStore(StoreManager.AllStore[0]);
        GpDeviceInterface.SetPayAnswer(-1);
        // The ad screen is opened for the chapter and its gift button pressed. The extra frame
        // lets the award be applied before the snapshot.
        Control.guiManager.OpenGUI(new AdGUI(chapter));
        DungeonTests.Click("Btn_libao");
        EngineHost.Frame();
        // Snapshot of gold, diamonds and the full bag, taken before the run ends and compared
        // after the next login.
        int gold = record.Gold, diamond = record.Diamond;
        string bag = string.Join("|", PropsManager.AllProps.Select(Show));
        EngineHost.Quit();

        Game.Login();

        Assert.Equal(gold, PlayerManager.currRecord.Gold);
        Assert.Equal(diamond, PlayerManager.currRecord.Diamond);
        Assert.Equal(bag, string.Join("|", PropsManager.AllProps.Select(Show)));
        Assert.Equal(Show(ring), Show(PlayerManager.Equipment[ring.iSmallType]));
        Assert.Equal(EChapterState.EFinish, ChapterManager.GetChapterState(chapter.iChapterId));
        Assert.Equal(1, StoreManager.AllStore[0].iHadBuyTime);
        Assert.True(PlayerManager.currRecord.hadGainFirChargeAward);
        // The chapter's ad award must be the pair that AdGUI holds, template id first and count
        // second.
        Assert.Equal(chapter.adAward, new[] { AdGUI.iTemplateId, AdGUI.iAwardCount });

        // A loaded record enters town without the story screen that the first run showed.
        DungeonTests.Click("Btn_jinruyouxi");
        Assert.Null(Control.guiManager.FindGUI(GUIDef.GUI_StoryGUI));
        Assert.True(EngineHost.RunUntil(() => Control.gameStatus == Control.STATUS_GAMELOOP, 60));
        Assert.True(Control.mainGUI.isOpen);
        Assert.False(PlayerManager.IsInFuben);
    }

    [Theory]
    [InlineData("pause")]
    [InlineData("quit")]
    [InlineData("back")]
    public void J4_PauseQuitOrBackSavesTheRecord(string way)
    {
        Game.ReachTown();
        PlayerManager.currRecord.ModifyGold(321, "test");
        PropsManager.HandleGetProps(2004, 2);

        // Every way of leaving must save the record. Back is the escape key plus one frame, so
        // that the key is handled.
        switch (way)
        {
            case "pause": EngineHost.Pause(true); break;
            case "quit": EngineHost.Quit(); break;
            case "back": EngineHost.KeyDown(KeyCode.Escape); EngineHost.Frame(); break;
        }

        Game.Login();
        // 1321 is the 1000 gold that a new record starts with (as in J2), plus the 321 added.
        Assert.Equal(1321, PlayerManager.currRecord.Gold);
        // 2 holds only if the starting bag has no 2004, as in J2's bag.
        Assert.Equal(2, PropsManager.GetPropsCount(2004));
    }

    /// <summary>
    /// The daily first-charge award comes back on a new day (LAST_EXIT_TIME another day); the
    /// first-charge award of all time does not.
    /// </summary>
    [Theory]
    [InlineData(0, true)]
    [InlineData(-1, false)]
    public void TheDailyFirstChargeIsKeptOnlyTheSameDay(int days, bool kept)
    {
        Game.FreshDataPath();
        Game.Login();
        GpDeviceInterface.SetPayAnswer(0);
        StoreManager.StartBuyStore(StoreManager.AllStore[0]);
        GpDeviceInterface.SetPayAnswer(-1);
        EngineHost.Quit();
        // Overwrites the saved exit time after the quit, in round-trip "o" format. With days 0 the
        // exit counts as today, so sameDay and the daily flag stay true. With -1 it was yesterday,
        // so both are false. The all-time first-charge flag stays true in both cases.
        PlayerPrefs.SetString(RecordId.LAST_EXIT_TIME, DateTime.Now.AddDays(days).ToString("o"));

        Game.Login();
        Assert.Equal(kept, Control.sameDay);
        Assert.Equal(kept, PlayerManager.currRecord.hadGainDailyFirChargeAward);
        Assert.True(PlayerManager.currRecord.hadGainFirChargeAward);
    }
}
