/*
 * Plays the whole game through EngineHost frames and made-up input, then checks the static state
 * of PlayerManager, ChapterManager, TempRecord and the GUI manager. The helpers click buttons
 * found by name under the GUI manager's object, and tap ground cells by turning a cell into a
 * world point and then into a screen point through the main camera. They also run frames until the
 * player stops walking. Most tests start with Game.ReachTown, go into chapter 101 with OpenChapter
 * and Arrive, and then walk to cells by Tap. Cell and Tap read MySceneManager.currSceneLayout, so
 * they hold only once a layer has loaded.
 */
using System.Collections.Generic;
using System.Linq;
using ComponentEngine;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class DungeonTests
{
    internal static Button Btn(string name)
    {
        // First throws when no active button has that name, so a misspelt or hidden button fails
        // the test here; the activeInHierarchy check picks the shown button when hidden ones share
        // its name.
        return Control.guiManagerGameObject.GetComponentsInChildren<Button>().First(b => b.name == name && b.gameObject.activeInHierarchy);
    }

    internal static void Click(string name)
    {
        // The handler is invoked directly rather than through pointer input, and the frame after
        // it lets the GUIs it opens or closes settle before the caller's next lookup or assertion.
        Btn(name).onClick.Invoke();
        EngineHost.Frame();
    }

    /// <summary>A dialog's button, with the finger lifting off it in the same frame, as the scene sees it.</summary>
    static void Press(string name)
    {
        // The release is raised before Click runs its frame, so that single frame sees both the
        // click and the finger going up.
        EngineHost.MouseUp(0, Vector2.zero);
        Click(name);
    }

    /// <summary>
    /// The town camera faces the dungeon's gate, whose entry shows on the main screen; the entry
    /// offers the ad award first, and going on from there starts chapter 101.
    /// </summary>
    static void OpenChapter()
    {
        Click("Btn_digongdown");
        // Btn_queren can be found only because the frame run by the first Click has shown it; Btn
        // skips buttons not active in the hierarchy.
        Click("Btn_queren");
    }

    /// <summary>Waits for the layer and follows its guide: a touch on the screen, then "I see".</summary>
    internal static void Arrive()
    {
        // Both conditions are needed: being in the dungeon alone does not mean the load has
        // reached the game loop. The wait gives up after 300 frames and fails the test.
        Assert.True(EngineHost.RunUntil(() => PlayerManager.IsInFuben && Control.gameStatus == Control.STATUS_GAMELOOP, 300));
        Vector2 here = Cell(PlayerManager.currPlayerPos.CurrPosition);
        // The player's own cell is cast to whole numbers and tapped, which is the touch the guide
        // asks for.
        Tap((int)here.x, (int)here.y);
        // The guide's button is pressed for as long as GUI_GuildGUI stays open, however many
        // presses that takes.
        while (Control.guiManager.FindGUI(GUIDef.GUI_GuildGUI) != null)
        {
            Press("Btn_tongguanjiangli");
        }
        // With no GUI left open, the taps made after this reach the ground rather than a dialog.
        Assert.False(Control.guiManager.IsHaveOpenGUI());
    }

    static SceneLayout Layout
    {
        get { return MySceneManager.currSceneLayout; }
    }

    static Vector2 Cell(Vector3 pos)
    {
        // Gives the grid point (x, y) of the nav node under a world position, the same numbering
        // Tap takes.
        return Layout.GetNavNodeInPos(pos).point;
    }

    /// <summary>Taps the ground at a cell of the layer and lets the player walk until it stands.</summary>
    internal static void Tap(int x, int y)
    {
        // Cell numbers times fTravelScale give world x and z with y at 0, so cell (2, 1) becomes
        // (2·s, 0, 1·s). The node found there supplies its exact world point, which the main
        // camera turns into screen pixels.
        Vector3 screen = Camera.main.WorldToScreenPoint(Layout.GetNavNodeInPos(new Vector3(x * Layout.fTravelScale, 0, y * Layout.fTravelScale)).pos);
        EngineHost.MouseDown(0, new Vector2(screen.x, screen.y));
        // Down and up are raised in separate frames, so the game sees a press followed by a
        // release.
        EngineHost.Frame();
        EngineHost.MouseUp(0, new Vector2(screen.x, screen.y));
        Settle();
    }

    /// <summary>Frames until the player has stood still for a while.</summary>
    static void Settle()
    {
        Vector3 last = PlayerManager.currPlayerPos.CurrPosition;
        int still = 0;
        // The loop stops after 10 frames in a row in which the player moved less than 0.001
        // (squared 1e-6), or after 600 frames, and it does not fail when the limit runs out. A
        // player who stops on frame 30 ends the loop at frame 40.
        for (int i = 0; i < 600 && still < 10; i++)
        {
            EngineHost.Frame();
            Vector3 now = PlayerManager.currPlayerPos.CurrPosition;
            still = (now - last).sqrMagnitude < 1e-6f ? still + 1 : 0;
            last = now;
        }
    }

    static List<DomeUnitCore> Units(EUnitType type)
    {
        // Dead units stay in the scene's list, so they are filtered out to count only living units
        // of the type.
        return MySceneManager.sceneCore.GetAllUnitsList().Where(u => u.uType == type && !u.IsDead).ToList();
    }

    internal static void EnterChapter()
    {
        Game.ReachTown();
        OpenChapter();
        Arrive();
    }

    /// <summary>A new player goes down chapter 101 to its boss layer, where the gild table and the mystery store stand.</summary>
    internal static void EnterBossLayer()
    {
        EnterChapter();
        // Goes straight to the next layer without walking to the way down.
        Control.chapterManager.GotoNextLayer();
        Arrive();
    }

    /// <summary>Stays in the battle under way until it ends.</summary>
    static void Fight()
    {
        // The Tap before this call must already have started the battle; the wait then allows up
        // to 3000 frames for it to end.
        Assert.True(MySceneManager.sceneCore.isInBattle);
        Assert.True(EngineHost.RunUntil(() => !MySceneManager.sceneCore.isInBattle, 3000));
        Settle();
    }

    [Fact]
    public void J19_EnteringAChapterLoadsItsFirstLayerWithUnitsAndTheDungeonScreen()
    {
        Game.ReachTown();
        string scene = null;
        // Subscribed before the entry is opened, so the dungeon scene's load is caught; the
        // variable keeps the name of the last scene loaded.
        SceneManager.sceneLoaded += (s, m) => scene = s.name;

        OpenChapter();

        // Checked straight after the clicks, before any further frames, and checked again below to
        // be hidden once the game loop is reached.
        Assert.True(Control.loadingGUI.GameObject.activeSelf);
        Assert.True(EngineHost.RunUntil(() => Control.gameStatus == Control.STATUS_GAMELOOP, 300));
        Assert.Equal("fuben", scene);
        Assert.False(Control.loadingGUI.GameObject.activeSelf);
        Assert.Equal(101, ChapterManager.currChapter.iChapterId);
        Assert.Equal(1, Layout.iId);
        // Each monster becomes "baseId x,y", and the list is sorted so the order of
        // GetAllUnitsList does not matter.
        Assert.Equal(new[] { "5001 3,1", "5001 5,2" }, Units(EUnitType.EMonster).Select(u => u.iBaseId + " " + Cell(u.Transform.position).x + "," + Cell(u.Transform.position).y).OrderBy(s => s));
        Assert.Equal(new[] { 5, 6, 7, 8, 11, 13 }, Units(EUnitType.ECollection).Select(u => u.iSmallType).OrderBy(t => t));
        // The player starts at cell 1,1, which the taps in the other tests count from.
        Assert.Equal(new Vector2(1, 1), Cell(PlayerManager.currPlayerPos.CurrPosition));
        Transform main = Control.mainGUI.GameObject.transform;
        Assert.True(main.FindChild("FubenInfo").gameObject.activeSelf);
        Assert.False(main.FindChild("SceneInfo").gameObject.activeSelf);
        Assert.Equal(ChapterManager.currChapter.CurrLayerDetails.strName, main.FindChild("FubenInfo/Txt_xaoiditumingcheng").GetComponent<Text>().text);
    }

    [Fact]
    public void J20_TheJoystickAndTapsMoveThePlayerTheCameraFollowsAndTheMapShowsTheLayer()
    {
        EnterChapter();
        List<string> errors = new List<string>();
        // Every error logged during the run is gathered, and the test ends by asserting that there
        // are none.
        Application.logMessageReceived += (text, stack, type) => { if (type == LogType.Error) errors.Add(text); };
        Vector3 start = PlayerManager.currPlayerPos.CurrPosition;
        // The camera's offset from the player, compared after each move: the same offset means the
        // camera followed exactly.
        Vector3 behind = Camera.main.transform.position - start;

        // A finger on the stick (bottom left) pulled down walks the player towards the camera.
        EngineHost.Touch(0, TouchPhase.Began, new Vector2(150, 160));
        EngineHost.Frame();
        // The finger moves 120 pixels straight down from where it began, and is held for 15
        // frames.
        EngineHost.Touch(0, TouchPhase.Moved, new Vector2(150, 40));
        EngineHost.Frames(15);
        Vector3 pushed = PlayerManager.currPlayerPos.CurrPosition;
        Assert.True(pushed.z < start.z - 0.5f);
        // x matches to two decimals, so the pull moved the player along z only.
        Assert.Equal(start.x, pushed.x, 2);
        // Vector3.Equals compares each part exactly here, so any lag in the camera would fail
        // this.
        Assert.Equal(behind, Camera.main.transform.position - pushed);
        EngineHost.Touch(0, TouchPhase.Ended, new Vector2(150, 40));
        Settle();

        // After the stick is let go, the tap at cell 0,0 must bring the player within 0.2 of that
        // node's point.
        Tap(0, 0);
        Vector3 at = PlayerManager.currPlayerPos.CurrPosition;
        Assert.True((at - Layout.GetNavNodeInPos(Vector3.zero).pos).magnitude < 0.2f);
        Assert.Equal(behind, Camera.main.transform.position - at);

        Transform miniMap = Control.mainGUI.GameObject.transform.FindChild("FubenInfo/MiniMap");
        // Clicking the minimap opens GUI_MapGUI and hides the minimap while the map is shown.
        Click("MiniMap");
        Assert.NotNull(Control.guiManager.FindGUI(GUIDef.GUI_MapGUI));
        Assert.False(miniMap.gameObject.activeSelf);
        // A press near the screen's corner at (5, 5) closes the map within one frame and shows the
        // minimap again.
        EngineHost.MouseDown(0, new Vector2(5, 5));
        EngineHost.Frame();
        Assert.Null(Control.guiManager.FindGUI(GUIDef.GUI_MapGUI));
        Assert.True(miniMap.gameObject.activeSelf);

        // A held stick key walks the player up to the layer's wall, half a cell beyond the edge, and no further.
        EngineHost.KeyDown(KeyCode.S);
        EngineHost.Frames(60);
        EngineHost.KeyUp(KeyCode.S);
        // The player was already at cell 0,0 after Tap(0, 0), so the walk on S ends without
        // reaching another cell.
        Assert.Equal(new Vector2(0, 0), Cell(PlayerManager.currPlayerPos.CurrPosition));
        Assert.Equal(-0.5f, PlayerManager.currPlayerPos.CurrPosition.z, 2);
        Assert.Empty(errors);
    }

    /// <summary>A finger held on a hurt monster opens its panel, which shows the health it has left of its most.</summary>
    [Fact]
    public void HoldingOnAHurtMonsterShowsTheHealthItHasLeft()
    {
        EnterChapter();
        DomeUnitCore unit = Units(EUnitType.EMonster).First();
        CombatPartComponent monster = unit.CombatPart;
        // Seven below full, so the panel's text differs from full health: a maximum of 100 should
        // read "93/100".
        monster.SetAttribute(EnumAttrType.iCurrHp, monster.iMaxHp - 7);
        Vector3 screen = Camera.main.WorldToScreenPoint(Layout.GetNavNodeInPos(unit.Position.CurrPosition).pos);
        EngineHost.MouseDown(0, new Vector2(screen.x, screen.y));
        // Held for 20 frames before the release, which makes it a hold rather than a tap.
        EngineHost.Frames(20);
        EngineHost.MouseUp(0, new Vector2(screen.x, screen.y));
        EngineHost.Frame();
        Transform info = Control.mainGUI.GameObject.transform.FindChild("FubenInfo/MonsterInfo");
        Assert.True(info.gameObject.activeSelf);
        Assert.Equal((monster.iMaxHp - 7) + "/" + monster.iMaxHp, info.FindChild("Txt_shengmingzhi").GetComponent<Text>().text);
    }

    [Fact]
    public void J24_AChestOpensForItsPriceTheTrapHurtsPickupsAreTakenAndTheWayDownLeadsOn()
    {
        EnterChapter();
        CombatPartComponent player = PlayerManager.currPlayerFightAttr;
        // Gold and the counts of props 3001 and 2001, taken before the chest so the changes can be
        // measured.
        int gold = PlayerManager.currRecord.Gold, gems = PropsManager.GetPropsCount(3001), potions = PropsManager.GetPropsCount(2001);

        Tap(1, 2);
        Assert.NotNull(Control.guiManager.FindGUI(GUIDef.GUI_QuestionGUI));
        Press("Btn_queren");
        // Paying at the dialog takes 50 gold and adds one of prop 3001 and two of prop 2001.
        Assert.Equal(gold - 50, PlayerManager.currRecord.Gold);
        Assert.Equal(gems + 1, PropsManager.GetPropsCount(3001));
        Assert.Equal(potions + 2, PropsManager.GetPropsCount(2001));
        // The hurt may come some frames after the dialog, so up to 150 frames are allowed for
        // health to drop.
        Assert.True(EngineHost.RunUntil(() => player.iCurrHp < player.iMaxHp, 150));

        Tap(2, 2);
        // Pickups go into TempRecord: 30 gold and rune 1 are held there rather than added to the
        // record.
        Assert.Equal(30, TempRecord.ToAddGold);
        Assert.Equal(new[] { 1 }, TempRecord.toAddRune.Keys);
        // Collections of small type 6 and 13 are gone from the living units once taken.
        Assert.DoesNotContain(Units(EUnitType.ECollection), u => u.iSmallType == 6 || u.iSmallType == 13);

        Tap(2, 1);
        Fight();
        Tap(3, 0);
        Tap(4, 0);
        // Walking on from cell 3,0 to cell 4,0 raises the dialog for the way down.
        Assert.NotNull(Control.guiManager.FindGUI(GUIDef.GUI_QuestionGUI));
        Press("Btn_queren");
        Assert.True(EngineHost.RunUntil(() => Control.gameStatus == Control.STATUS_GAMELOOP, 300));
        // Going on lands on layer index 11, whose layout id is 2, and the boss's base id is 5002.
        Assert.Equal(11, ChapterManager.currChapter.CurrLayerDetails.iLayerIndex);
        Assert.Equal(2, Layout.iId);
        Assert.Equal(5002, BossBornTrigger.boss.iBaseId);
    }

    /// <summary>
    /// The stick pushed right from cell 1,1 walks the player next to the first monster, and held
    /// up walks it on into the trap's reach: its auto-fight goes after the monster, not the trap it
    /// cannot hurt, and the battle ends with the monster dead.
    /// </summary>
    [Fact]
    public void ABattleEnteredWithTheStickIsFoughtToItsEndBesideTheTrap()
    {
        EnterChapter();
        // The monster nearest the player by squared distance, which the stick walk to the right
        // meets first.
        DomeUnitCore monster = Units(EUnitType.EMonster).OrderBy(u => (u.Position.CurrPosition - PlayerManager.currPlayerPos.CurrPosition).sqrMagnitude).First();
        EngineHost.Touch(0, TouchPhase.Began, new Vector2(150, 160));
        EngineHost.Frame();
        // The finger moves 120 pixels right, and the test waits up to 150 frames for the battle to
        // begin.
        EngineHost.Touch(0, TouchPhase.Moved, new Vector2(270, 160));
        Assert.True(EngineHost.RunUntil(() => MySceneManager.sceneCore.isInBattle, 150));
        // Still in battle, the finger is moved up and held for 20 frames before it lifts.
        EngineHost.Touch(0, TouchPhase.Moved, new Vector2(150, 280));
        EngineHost.Frames(20);
        EngineHost.Touch(0, TouchPhase.Ended, new Vector2(150, 280));

        Fight();
        Assert.True(monster.IsDead);
    }

    [Fact]
    public void J26_TheBossFallsTheFinishShowsTheHarvestAndTownKeepsTheGains()
    {
        EnterBossLayer();
        // Gold before the boss, so the final check can add what the run gained.
        int gold = PlayerManager.currRecord.Gold;
        DomeUnitCore boss = BossBornTrigger.boss;

        Tap(2, 1);
        Fight();
        Assert.True(boss.IsDead);
        // The dialog may come some frames after the boss dies, so up to 600 frames are allowed.
        Assert.True(EngineHost.RunUntil(() => Control.guiManager.FindGUI(GUIDef.GUI_QuestionGUI) != null, 600));
        Press("Btn_queren_center");
        Transform harvest = Control.guiManager.FindGUI(GUIDef.GUI_PackageGUI).GameObject.transform.FindChild("HarvestItem");
        // The harvest shows the gold and experience held in TempRecord, and the gold must be above
        // zero.
        Assert.True(TempRecord.ToAddGold > 0);
        Assert.Equal(TempRecord.ToAddGold.ToString(), harvest.FindChild("Txt_huangjinshuzhi").GetComponent<Text>().text);
        Assert.Equal(TempRecord.ToAddExp.ToString(), harvest.FindChild("Txt_jingyanshuzhi").GetComponent<Text>().text);
        // Kept before going back, so the town check can add it to the gold taken at the start.
        int gained = TempRecord.ToAddGold;

        Press("Btn_fanhui");
        Assert.True(EngineHost.RunUntil(() => Control.gameStatus == Control.STATUS_GAMELOOP, 300));
        Assert.False(PlayerManager.IsInFuben);
        // Back in town, the gold held during the run has been added to the record.
        Assert.Equal(gold + gained, PlayerManager.currRecord.Gold);
        Assert.Equal(EChapterState.EFinish, ChapterManager.GetChapterState(101));
        // Finishing chapter 101 marks it finished and opens chapter 102.
        Assert.Equal(EChapterState.EOpen, ChapterManager.GetChapterState(102));
        // The town's bar built again is the only one that follows the money.
        Assert.Single(Record.onMoneyChanged.GetInvocationList());
    }

    [Fact]
    public void J27_ARunLeftInADungeonIsOfferedOnTheNextStartAndGoesOnWhereItStood()
    {
        EnterChapter();
        Tap(1, 2);
        Press("Btn_queren");
        // Gold, health and position after paying for the chest, which the resumed run must bring
        // back.
        int gold = PlayerManager.currRecord.Gold, hp = PlayerManager.currPlayerFightAttr.iCurrHp;
        Vector3 at = PlayerManager.currPlayerPos.CurrPosition;
        // The game is quit in the dungeon, and the next start expects the dialog offering the run.
        EngineHost.Quit();

        Game.ReachTown(false);
        Assert.NotNull(Control.guiManager.FindGUI(GUIDef.GUI_QuestionGUI));
        Press("Btn_queren");
        Assert.True(EngineHost.RunUntil(() => PlayerManager.IsInFuben && Control.gameStatus == Control.STATUS_GAMELOOP, 300));
        Assert.Equal(1, Layout.iId);
        // The resumed player stands within 0.01 of where it stood before the quit.
        Assert.True((PlayerManager.currPlayerPos.CurrPosition - at).magnitude < 0.01f);
        Assert.Equal(hp, PlayerManager.currPlayerFightAttr.iCurrHp);
        Assert.Equal(gold, PlayerManager.currRecord.Gold);
        // The node at world (0, 0, 4), whose trigger the unpaid-chest test expects to stay
        // unfired, still counts as fired after the resume.
        Assert.True(Layout.GetNavNodeInPos(new Vector3(0, 0, 4)).Trigger.hadTrigger);
        // Both first-layer monsters are still alive.
        Assert.Equal(2, Units(EUnitType.EMonster).Count);
    }

    [Fact]
    public void AChestThatCannotBePaidStaysClosedAndATipSaysSo()
    {
        EnterChapter();
        // Adding the difference sets gold to exactly 40, which is below the 50 the chest took in
        // J24.
        PlayerManager.currRecord.ModifyGold(40 - PlayerManager.currRecord.Gold, "test");
        int gems = PropsManager.GetPropsCount(3001);

        Tap(1, 2);
        Press("Btn_queren");

        // The tip opens and nothing changes: gold stays at 40, prop 3001 stays the same and the
        // trigger stays unfired.
        Assert.NotNull(Control.guiManager.FindGUI(GUIDef.GUI_TipsInfoGUI));
        Assert.Equal(40, PlayerManager.currRecord.Gold);
        Assert.Equal(gems, PropsManager.GetPropsCount(3001));
        Assert.False(Layout.GetNavNodeInPos(new Vector3(0, 0, 4)).Trigger.hadTrigger);
    }

    [Fact]
    public void DecliningToContinueGivesTheRunUpAndItIsNotOfferedAgain()
    {
        EnterChapter();
        int gold = PlayerManager.currRecord.Gold;
        Tap(1, 2);
        // Declining the chest's dialog still brings the hurt that follows it.
        Press("Btn_quxiao");
        Assert.True(EngineHost.RunUntil(() => PlayerManager.currPlayerFightAttr.iCurrHp < PlayerManager.currPlayerFightAttr.iMaxHp, 150));
        Tap(2, 2);
        // The pickup's 30 gold is held in TempRecord at the time of the quit.
        Assert.Equal(30, TempRecord.ToAddGold);
        EngineHost.Quit();

        Game.ReachTown(false);
        // On the next start the offered run is declined with Btn_quxiao.
        Press("Btn_quxiao");
        Assert.False(Control.guiManager.IsHaveOpenGUI());
        Assert.False(PlayerManager.IsInFuben);
        // Gold is as it was before the run, so the 30 held in TempRecord was not kept.
        Assert.Equal(gold, PlayerManager.currRecord.Gold);
        EngineHost.Quit();

        // A third start opens no GUI, so a run that was declined is not offered again.
        Game.ReachTown(false);
        Assert.False(Control.guiManager.IsHaveOpenGUI());
    }

    [Fact]
    public void ComingBackFromTheBagBesideTheMysteryStoreOpensNothing()
    {
        EnterBossLayer();
        // Tapping cell 0,0 on the boss layer opens the mystery store.
        Tap(0, 0);
        // The player closes the store with a tap above it, then opens and closes the bag.
        ForgeTests.Tap(Control.guiManager.FindGUI(GUIDef.GUI_MysteryStoreGUI).GameObject.transform.FindChild("outRect"));
        Assert.False(Control.guiManager.IsHaveOpenGUI());
        Click("Btn_beibao");
        Click("Btn_guanbi");
        // An extra frame after the bag closes, so a store that opened again would show up in the
        // check below.
        EngineHost.Frame();
        Assert.Null(Control.guiManager.FindGUI(GUIDef.GUI_MysteryStoreGUI));
    }

    [Fact]
    public void ATapOrAHoldInTownMovesNobodyAndRaisesNothing()
    {
        Game.ReachTown();
        List<string> errors = new List<string>();
        Application.logMessageReceived += (text, stack, type) => { if (type == LogType.Error) errors.Add(text); };
        Vector3 at = PlayerManager.currPlayerPos.CurrPosition;

        // A press at screen (360, 500) held for 20 frames, then 30 frames after the release for
        // anything it set going.
        EngineHost.MouseDown(0, new Vector2(360, 500));
        EngineHost.Frames(20);
        EngineHost.MouseUp(0, new Vector2(360, 500));
        EngineHost.Frames(30);

        Assert.Empty(errors);
        // An exact comparison of the vectors: the town player did not move at all.
        Assert.Equal(at, PlayerManager.currPlayerPos.CurrPosition);
    }

    /// <summary>
    /// Letting go of the stick is also a tap (under the stick), so the player is still walking
    /// when the next tap comes: the new way replaces that walk and is walked to its end.
    /// </summary>
    [Fact]
    public void ATapWhileWalkingIsWalkedToItsEnd()
    {
        EnterChapter();
        EngineHost.Touch(0, TouchPhase.Began, new Vector2(150, 160));
        EngineHost.Frame();
        EngineHost.Touch(0, TouchPhase.Moved, new Vector2(150, 280));
        EngineHost.Frames(10);
        EngineHost.Touch(0, TouchPhase.Ended, new Vector2(150, 280));
        // Ten frames after the release, the player is still on the walk that the release started.
        EngineHost.Frames(10);

        Tap(0, 0);

        // The tap's way was walked to its end: the player is within 0.2 of the point of cell 0,0.
        Assert.True((PlayerManager.currPlayerPos.CurrPosition - Layout.GetNavNodeInPos(Vector3.zero).pos).magnitude < 0.2f);
    }
}
