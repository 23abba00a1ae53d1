using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class TownTests
{
    static Transform Find(IGUI gui, string path)
    {
        return gui.GameObject.transform.FindChild(path);
    }

    static void Click(IGUI gui, string path)
    {
        Find(gui, path).GetComponent<Button>().onClick.Invoke();
        EngineHost.Frame();
    }

    /// <summary>A tap on the screen (press, then release a frame later).</summary>
    internal static void Tap(Vector2 at)
    {
        EngineHost.MouseDown(0, at);
        EngineHost.Frame();
        EngineHost.MouseUp(0, at);
        EngineHost.Frame();
    }

    /// <summary>The playing source (music or sound) that holds this clip, or null.</summary>
    static AudioSource Playing(string clip)
    {
        foreach (AudioSource s in Object.FindObjectsOfType<AudioSource>())
        {
            if (s.isPlaying && s.clip != null && s.clip.name == clip)
                return s;
        }
        return null;
    }

    /// <summary>The town camera faces the dungeon's gate, whose entry shows on the main screen; the player presses it.</summary>
    static void PressDungeonGate()
    {
        Click(Control.mainGUI, "SceneInfo/Btn_digongdown");
    }

    /// <summary>The ad screen's OK enters its chapter; runs until the dungeon's game loop.</summary>
    static void EnterFromAdScreen()
    {
        Click(Control.guiManager.FindGUI(GUIDef.GUI_AdGUI), "Btn_queren");
        Assert.True(EngineHost.RunUntil(() => PlayerManager.IsInFuben && Control.gameStatus == Control.STATUS_GAMELOOP, 900));
    }

    [Fact]
    public void J15_TheArchiveListsTheChaptersWithTheirStateAndAwardAndEntersOne()
    {
        Game.ReachTown();
        Chapter first = ChapterManager.FastChapter;
        Control.chapterManager.ModifyChapterState(first.Refid, EChapterState.EFinish);
        // Turned to the smithy, the town hides the chapter entry; turned back, it shows it again.
        GameObject gate = Find(Control.mainGUI, "SceneInfo/Btn_digongdown").gameObject;
        Game.TurnCamera();
        Assert.False(gate.activeSelf);
        Game.TurnCamera();
        Assert.True(gate.activeSelf);
        PressDungeonGate();
        IGUI archive = Control.guiManager.FindGUI(GUIDef.GUI_ArchiveGUI);
        Transform list = Find(archive, "ChapterList");
        Assert.Equal(2, list.childCount);
        Assert.Equal("幽暗森林", list.GetChild(0).FindChild("Txt_zhangjie").GetComponent<Text>().text);
        Assert.Equal("????", list.GetChild(1).FindChild("Txt_zhangjie").GetComponent<Text>().text);
        Assert.False(list.GetChild(1).FindChild("Btn_click").GetComponent<Button>().enabled);

        // The finished chapter's award is taken once; the next award names where it opens.
        int gold = PlayerManager.currRecord.Gold, stones = PropsManager.GetPropsCount(3001);
        Click(archive, "Btn_tongguanjiangli");
        Assert.Equal(gold + 500, PlayerManager.currRecord.Gold);
        Assert.Equal(stones + 2, PropsManager.GetPropsCount(3001));
        Assert.True(first.hadGetAward);
        Assert.NotNull(Control.guiManager.FindGUI(GUIDef.GUI_GainPropsGUI));
        Control.guiManager.CloseGUI(GUIDef.GUI_GainPropsGUI);
        Assert.Equal("到达熔岩洞窟开启", Find(archive, "Btn_tongguanjiangli").GetComponentInChildren<Text>().text);

        // A press inside the frame keeps the list; one outside closes it.
        Tap(new Vector2(360, 640));
        Assert.NotNull(Control.guiManager.FindGUI(GUIDef.GUI_ArchiveGUI));
        Tap(new Vector2(20, 20));
        Assert.Null(Control.guiManager.FindGUI(GUIDef.GUI_ArchiveGUI));
        PressDungeonGate();
        list = Find(Control.guiManager.FindGUI(GUIDef.GUI_ArchiveGUI), "ChapterList");
        list.GetChild(0).FindChild("Btn_click").GetComponent<Button>().onClick.Invoke();
        EngineHost.Frame();
        EnterFromAdScreen();
        Assert.Same(first, ChapterManager.currChapter);
        Assert.Equal(10101, MySceneManager.sceneCore.iBaseId);
    }

    [Fact]
    public void J18_GuidesStartOnEnteringALayerOrOpeningTheBagAndMoveOnAsTheirScreensClose()
    {
        Game.ReachTown();
        // Guide 2: the bag's first opening shows how to wear equipment; "I know" ends it.
        Click(Control.mainGUI, "Btn_beibao");
        IGUI guide = Control.guiManager.FindGUI(GUIDef.GUI_GuildGUI);
        Assert.Equal("拖动装备到身上即可穿戴", Find(guide, "Txt_yindaowenzi").GetComponent<Text>().text);
        Click(guide, "Btn_tongguanjiangli");
        Assert.False(Control.myGuideManager.IsGuiding);
        Click(Control.guiManager.FindGUI(GUIDef.GUI_PackageGUI), "Btn_guanbi");

        // Guide 1: the first layer shows how to move; a touch moves on to the next step's text.
        PressDungeonGate();
        EnterFromAdScreen();
        Assert.True(Control.myGuideManager.IsGuiding);
        Assert.NotNull(Control.guiManager.FindGUI(GUIDef.GUI_TouchMoveGUI));
        Tap(new Vector2(300, 300));
        Assert.Null(Control.guiManager.FindGUI(GUIDef.GUI_TouchMoveGUI));
        guide = Control.guiManager.FindGUI(GUIDef.GUI_GuildGUI);
        Assert.Equal("击败怪物,找到下一层的入口", Find(guide, "Txt_yindaowenzi").GetComponent<Text>().text);
        Click(guide, "Btn_tongguanjiangli");
        Assert.False(Control.myGuideManager.IsGuiding);
    }

    [Fact]
    public void J28_WornEquipmentMakesTheModelsPartsAndTheBagShowsTheModel()
    {
        Game.ReachTown();
        GameObject player = PlayerManager.currPlayerGameObject;
        Vector3 inTown = player.transform.position;
        SkinnedMeshRenderer body = player.GetComponent<SkinnedMeshRenderer>();
        Assert.Equal("zj_01_wq-02", PlayerManager.currPlayer.elements["wq"].strAssetBundleName);
        Assert.Equal(3, body.sharedMesh.subMeshCount);

        // The bag puts the player on its model view's stage, whose camera draws the picture the bag shows.
        Click(Control.mainGUI, "Btn_beibao");
        IGUI bag = Control.guiManager.FindGUI(GUIDef.GUI_PackageGUI);
        Assert.IsType<RenderTexture>(Find(bag, "EquipmentItem/Rimg_player").GetComponent<RawImage>().texture);
        Assert.Equal(-999f, player.transform.position.y);

        // Taking off the sword puts the bare hand's part back and the body is merged again.
        Mesh before = body.sharedMesh;
        Button sword = Find(bag, "EquipmentItem/EquipmentList/Img_wuqidikuang").GetChild(0).FindChild("Btn_click").GetComponent<Button>();
        sword.onClick.Invoke();
        sword.onClick.Invoke();
        Assert.Equal("zj_01_wq-01", PlayerManager.currPlayer.elements["wq"].strAssetBundleName);
        Assert.True(EngineHost.RunUntil(() => body.sharedMesh != before, 60));
        Assert.Equal(3, body.sharedMesh.subMeshCount);
        Assert.Contains(body.bones, b => b.name == "Bip01_R_Hand");

        Control.guiManager.CloseAllGUI();
        Assert.Equal(inTown, player.transform.position);
    }

    [Fact]
    public void J29_LoginTownUiStepAndFinishSoundsPlayThroughTheAudioManager()
    {
        Game.FreshDataPath();
        Game.Login();
        AudioSource music = Control.audioManager.musicSource;
        Assert.Same(music, Playing("msc_main3_56kb_42s"));
        Assert.True(music.loop);

        // The town's scene music counts its plays instead of looping; a button clicks.
        Game.EnterTown();
        EngineHost.Frames(5);
        Assert.Same(music, Playing("msc_main3_56kb_42s"));
        Assert.False(music.loop);
        Click(Control.mainGUI, "Btn_beibao");
        EngineHost.Frames(2);
        Assert.NotNull(Playing("ui/yx_anniu"));
        Control.guiManager.CloseAllGUI();

        // In the dungeon a walk steps; past the last layer the finish jingle plays, then the scene music again.
        PressDungeonGate();
        EnterFromAdScreen();
        Tap(new Vector2(300, 300)); // the move guide's touch, then its text's "I know"
        Click(Control.guiManager.FindGUI(GUIDef.GUI_GuildGUI), "Btn_tongguanjiangli");
        EngineHost.Frames(30);
        Assert.Null(Playing("yx_jiaobusheng"));
        // The guide's button keeps the next release for itself; the second tap on the ground walks.
        Vector3 ground = Camera.main.WorldToScreenPoint(MySceneManager.currSceneLayout.GetNavNodeInPos(new Vector3(8, 0, 0)).pos);
        Tap(ground);
        Tap(ground);
        Assert.True(EngineHost.RunUntil(() => Playing("yx_jiaobusheng") != null, 30));
        Button next = Find(Control.mainGUI, "Btn_GoToNext").GetComponent<Button>();
        next.onClick.Invoke();
        Assert.True(EngineHost.RunUntil(() => MySceneManager.sceneCore.iBaseId == 10111 && Control.gameStatus == Control.STATUS_GAMELOOP, 900));
        next.onClick.Invoke();
        Assert.True(EngineHost.RunUntil(() => Playing("ui/tongguan") == music, 300));
        Assert.True(EngineHost.RunUntil(() => Playing("msc_main3_56kb_42s") == music, 300));
    }

    [Fact]
    public void ASceneTrackThatFailsToLoadIsSkippedAndTheListPlaysOn()
    {
        Game.FreshDataPath();
        Game.Login();
        // The town's list names a track that is not there beside one that is.
        Control.mySceneManager.strBgMusic = "yx_missing|ui/yx_huicheng";
        Game.EnterTown();
        AudioSource music = Control.audioManager.musicSource;
        Assert.True(EngineHost.RunUntil(() => Playing("ui/yx_huicheng") == music, 300));
        Assert.True(EngineHost.RunUntil(() => !music.isPlaying, 600));
        Assert.True(EngineHost.RunUntil(() => Playing("ui/yx_huicheng") == music, 300));
    }

    [Fact]
    public void AGuideThatHasRunItsTimesStaysOffAfterARestart()
    {
        Game.ReachTown();
        Click(Control.mainGUI, "Btn_beibao");
        Assert.NotNull(Control.guiManager.FindGUI(GUIDef.GUI_GuildGUI));
        EngineHost.Pause(true);
        Game.ReachTown(false);
        Click(Control.mainGUI, "Btn_beibao");
        Assert.NotNull(Control.guiManager.FindGUI(GUIDef.GUI_PackageGUI));
        Assert.Null(Control.guiManager.FindGUI(GUIDef.GUI_GuildGUI));
    }
}
