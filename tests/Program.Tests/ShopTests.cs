/*
 * UI-level tests of the diamond store, redeem codes, the free diamond video and ad screen, the
 * back-key exit question, a gain into a full bag, and the back-to-town question. The helpers find
 * a screen as an active "(Clone)" child of the GUI manager's object. They press a button by
 * invoking its onClick and then running one frame, and they read label texts by path. The redeem
 * tests start a separate award server process on a free loopback port, point the game at it, and
 * kill it in finally so that a failing test leaves no process running.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ShopTests
{
    /// <summary>The last opened screen with this layout, or null.</summary>
    static GameObject Screen(string layout)
    {
        GameObject found = null;
        // All children are walked and the last match is kept, so the newest copy of a screen wins.
        // Inactive copies are skipped, which makes a hidden screen count as closed.
        foreach (Transform t in Control.guiManagerGameObject.transform)
            if (t.name == layout + "(Clone)" && t.gameObject.activeSelf)
                found = t.gameObject;
        return found;
    }

    static void Click(GameObject root, string path)
    {
        // A missing path makes FindChild return null, and the test then fails with an exception.
        // The frame after the click lets handlers that act on the next frame run.
        root.transform.FindChild(path).GetComponent<Button>().onClick.Invoke();
        EngineHost.Frame();
    }

    static string Text(GameObject root, string path)
    {
        return root.transform.FindChild(path).GetComponent<Text>().text;
    }

    static string Tip()
    {
        GameObject tip = Screen("TipsInfoGUI");
        // Null when no tip screen is active, which lets tests wait for a tip to close.
        return tip == null ? null : Text(tip, "Btn_tishikuang/Txt_tishi");
    }

    static GameObject Main()
    {
        return Control.mainGUI.GameObject;
    }

    /// <summary>The numbers the gain screen shows, row by row.</summary>
    static string GainNumbers()
    {
        string numbers = "";
        // Every cell's number is joined with spaces, row by row, and trimmed. Rows "20" and "2"
        // give "20 2".
        foreach (Transform row in Screen("GainPropsGUI").transform.FindChild("PropsList"))
            foreach (Transform cell in row)
                numbers += Text(cell.gameObject, "Txt_number") + " ";
        return numbers.Trim();
    }

    [Fact]
    public void J13_TheStoreListsTheDiamondWaresAndAnUnpaidPurchaseGetsATip()
    {
        Game.ReachTown();
        int diamonds = PlayerManager.currRecord.Diamond;
        Click(Main(), "SceneInfo/Btn_zuanshijiahao");
        Transform list = Screen("StoreGUI").transform.FindChild("StoreList");
        Assert.Equal(2, list.childCount);
        Assert.Equal("60钻石", Text(list.GetChild(0).gameObject, "Txt_name"));
        Assert.Equal("4.99", Text(list.GetChild(1).gameObject, "Txt_jiage"));

        List<string> log = new List<string>();
        Application.logMessageReceived += (text, stack, type) => log.Add(text);
        Click(list.GetChild(1).gameObject, "Btn_goumai");
        // The 4.99 shown on the second ware is billed as 499 cents. The message is caught through
        // the log listener added above.
        Assert.Contains(log, l => l.StartsWith("GooglePay: ") && l.EndsWith(" for 499 cents"));
        // No pay answer has been set in this test, so the purchase fails and the diamonds stay as
        // they were.
        Assert.Equal("购买失败！", Tip());
        Assert.Equal(diamonds, PlayerManager.currRecord.Diamond);
        // The billing tip stays until it is tapped.
        EngineHost.Frames(150);
        // Only a tap on the tip closes it, after 150 frames in which it stayed open.
        Click(Screen("TipsInfoGUI"), "Btn_tishikuang");
        Assert.Null(Tip());
    }

    [Fact]
    public void APaidPurchaseGivesItsGoodsAndOnlyTheFirstOneTheFirstChargeAward()
    {
        Game.ReachTown();
        int diamonds = PlayerManager.currRecord.Diamond;
        GpDeviceInterface.SetPayAnswer(0);
        Click(Main(), "SceneInfo/Btn_zuanshijiahao");
        GameObject ware = Screen("StoreGUI").transform.FindChild("StoreList").GetChild(0).gameObject;
        Click(ware, "Btn_goumai");
        Assert.Equal("购买成功！", Tip());
        // The first purchase gives the ware's 60 diamonds plus 60 as the first-charge award. The
        // second purchase gives only its 60.
        Assert.Equal(diamonds + 60 + 60, PlayerManager.currRecord.Diamond);
        Click(ware, "Btn_goumai");
        Assert.Equal(diamonds + 60 + 60 + 60, PlayerManager.currRecord.Diamond);
    }

    /// <summary>
    /// The award server as its own process on a free port of this machine, with its own codes file; the game is
    /// pointed at it as config.txt's award_url would.
    /// </summary>
    static Process StartAwardServer(string codes)
    {
        // The codes file lives in the game's persistent data path and is overwritten on each
        // start.
        string file = Path.Combine(Application.persistentDataPath, "codes.txt");
        File.WriteAllText(file, codes);
        // Port 0 lets the system pick a free port. The listener is stopped at once so the server
        // process can bind that port.
        TcpListener free = new TcpListener(IPAddress.Loopback, 0);
        free.Start();
        int port = ((IPEndPoint)free.LocalEndpoint).Port;
        free.Stop();
        // The server's folder is found by swapping the test project's path for the stub's path
        // inside this test's base directory.
        string dir = AppContext.BaseDirectory.Replace(Path.Combine("tests", "Program.Tests"), Path.Combine("stubs", "AwardServer"));
        Process server = Process.Start(new ProcessStartInfo("dotnet") { ArgumentList = { Path.Combine(dir, "AwardServer.dll"), port.ToString(), file }, RedirectStandardOutput = true });
        // Blocks until the server writes its first line, so the game's request is only sent once
        // the server is running.
        server.StandardOutput.ReadLine();
        NetManager.SetAwardUrl("http://127.0.0.1:" + port + "/award");
        return server;
    }

    /// <summary>Frames, with real time between them, until the award server's answer has been applied.</summary>
    static bool AwaitAnswer(Func<bool> applied)
    {
        // At most 500 rounds of one frame and 10 ms, about five seconds of real time. The answer
        // arrives over the network whatever the frame count, so frames alone would not give it
        // time.
        for (int i = 0; i < 500 && !applied(); i++)
        {
            EngineHost.Frame();
            System.Threading.Thread.Sleep(10);
        }
        return applied();
    }

    static GameObject OpenExchange()
    {
        // Nothing in the game's code opens the exchange screen; it is opened as its opener would.
        Control.guiManager.OpenGUI(new ExchangeGUI());
        return Screen("ExchangeGUI");
    }

    static void Redeem(GameObject exchange, string code)
    {
        exchange.transform.FindChild("InputField_shurukuang").GetComponent<InputField>().text = code;
        Click(exchange, "Btn_duihuan");
    }

    [Fact]
    public void J14_ARedeemCodeGoesToTheAwardServerAndItsAwardReachesTheBag()
    {
        Game.ReachTown();
        // Each line of the codes file is a code, a tab, then id,count pairs split by "|". The test
        // expects template 1 with count 20 to add diamonds and 2001 with count 2 to add potions.
        Process server = StartAwardServer("SHOP14\t1,20|2001,2\n");
        try
        {
            int diamonds = PlayerManager.currRecord.Diamond;
            int potions = PropsManager.GetPropsCount(2001);
            Redeem(OpenExchange(), "SHOP14");
            Assert.True(AwaitAnswer(() => Screen("GainPropsGUI") != null));
            Assert.Equal(diamonds + 20, PlayerManager.currRecord.Diamond);
            Assert.Equal(potions + 2, PropsManager.GetPropsCount(2001));
            Assert.Equal("20 2", GainNumbers());
            Click(Screen("GainPropsGUI"), "Btn_queren");
            Assert.Null(Screen("GainPropsGUI"));
        }
        finally
        {
            // Killed in finally so that a failed assertion does not leave the server running.
            server.Kill();
        }
    }

    [Fact]
    public void AnEmptyUnknownOrUnsentCodeGetsATipAndGivesNothing()
    {
        Game.ReachTown();
        int diamonds = PlayerManager.currRecord.Diamond;
        GameObject exchange = OpenExchange();
        // An empty code is refused without sending anything, and the button stays usable.
        Redeem(exchange, "");
        Assert.Equal("请输入兑换码!!", Tip());
        Assert.True(exchange.transform.FindChild("Btn_duihuan").gameObject.activeSelf);
        // A timed tip closes itself.
        Assert.True(EngineHost.RunUntil(() => Tip() == null, 70));

        Process server = StartAwardServer("SHOP14\t1,20\n");
        try
        {
            // An unknown code is sent to the server. The button hides at once and comes back only
            // after its countdown.
            Redeem(exchange, "NOSUCHCODE");
            // The button waits out its countdown before another code can be sent.
            Assert.False(exchange.transform.FindChild("Btn_duihuan").gameObject.activeSelf);
            Assert.True(AwaitAnswer(() => Tip() != null));
            Assert.Equal("兑换码无效!", Tip());
            Assert.True(EngineHost.RunUntil(() => exchange.transform.FindChild("Btn_duihuan").gameObject.activeSelf, 160));
        }
        finally
        {
            server.Kill();
            // Waiting for the exit makes sure the port is closed, so the next redeem gets the
            // network-failure tip and no award.
            server.WaitForExit();
        }
        Redeem(exchange, "SHOP14");
        Assert.True(AwaitAnswer(() => Tip() == "网络连接失败,请稍后重试!"));
        Assert.Equal(diamonds, PlayerManager.currRecord.Diamond);
    }

    [Fact]
    public void J16_TheFreeDiamondVideoAndTheAdScreenGiveTheirAwardWhenTheAdReportsBack()
    {
        Game.ReachTown();
        int diamonds = PlayerManager.currRecord.Diamond;
        // The free diamond button gives 20 diamonds with no ad step in between.
        Click(Main(), "SceneInfo/Btn_mianfei_zhuanshi");
        Assert.Equal(diamonds + 20, PlayerManager.currRecord.Diamond);
        Assert.Equal("20", GainNumbers());
        Click(Screen("GainPropsGUI"), "Btn_queren");

        // The town camera faces the dungeon's entrance, whose building shows the chapter button.
        Click(Main(), "SceneInfo/Btn_digongdown");
        GameObject ad = Screen("AdGUI");
        Assert.False(ad.transform.FindChild("AwardProp").gameObject.activeSelf);
        // The award appears only after a further frame, and the gift button then hides, so the
        // award can be taken only once.
        Click(ad, "Btn_libao");
        EngineHost.Frame();
        Assert.True(ad.transform.FindChild("AwardProp").gameObject.activeSelf);
        Assert.Equal("3", Text(ad, "AwardProp/Txt_number"));
        Assert.False(ad.transform.FindChild("Btn_libao").gameObject.activeSelf);
        // The award joins the bag once the chapter has loaded.
        int potions = PropsManager.GetPropsCount(2001);
        Click(ad, "Btn_queren");
        Assert.True(EngineHost.RunUntil(() => PlayerManager.IsInFuben && Control.gameStatus == Control.STATUS_GAMELOOP, 300));
        Assert.Equal(potions + 3, PropsManager.GetPropsCount(2001));
    }

    static void PressBack()
    {
        // Escape is held for one frame and then released, so each press is a separate key-down.
        EngineHost.KeyDown(KeyCode.Escape);
        EngineHost.Frame();
        EngineHost.KeyUp(KeyCode.Escape);
    }

    [Fact]
    public void J17_TheExitQuestionQuitsOnlyWhenConfirmed()
    {
        Game.ReachTown();
        PressBack();
        Assert.Equal("确定离开游戏?", Text(Screen("QuestionGUI"), "Txt_maizuanshitishi"));
        Click(Screen("QuestionGUI"), "Btn_quxiao");
        Assert.Null(Screen("QuestionGUI"));
        // Cancel closes the question and no quit is requested.
        Assert.False(EngineHost.QuitRequested);

        PressBack();
        Click(Screen("QuestionGUI"), "Btn_queren");
        Assert.True(EngineHost.QuitRequested);
    }

    [Fact]
    public void AGainIntoAFullBagWaitsForRoomAndIsNoticedWhenThePackageCloses()
    {
        Game.ReachTown();
        InputField input = Main().transform.FindChild("InputField").GetComponent<InputField>();
        // Fills every free slot with 1002 in one "id,count" gain. For example, 30 unlocked slots
        // with 4 in use give "1002,26".
        input.text = "1002," + (PropsManager.UnlockPackageCount - PropsManager.AllProps.Count);
        Click(Main(), "Btn_GetProps");
        Assert.True(PropsManager.IsFull);
        input.text = "1003,1";
        Click(Main(), "Btn_GetProps");
        // Nothing is added while the bag is full. A question offers to open the bag instead.
        Assert.Equal(0, PropsManager.GetPropsCount(1003));
        Assert.Equal("背包已满,是否整理背包?", Text(Screen("QuestionGUI"), "Txt_maizuanshitishi"));

        Click(Screen("QuestionGUI"), "Btn_queren");
        Assert.Null(Screen("QuestionGUI"));
        GameObject package = Screen("PackageGUI");
        // Sell-all followed by its confirmation makes room, yet the waiting 1003 is added only
        // when the package closes.
        Click(package, "EquipmentItem/PackageItem/Btn_yijianchushou");
        Click(Screen("QuestionGUI"), "Btn_queren");
        Assert.Equal(0, PropsManager.GetPropsCount(1003));
        Click(package, "Btn_guanbi");
        Assert.Equal(1, PropsManager.GetPropsCount(1003));

        // The notice entry for the delayed gain removes itself within 150 frames.
        GameObject notice = Screen("GainGUI").transform.FindChild("PropInfo(Clone)").gameObject;
        Assert.Equal("布衣", Text(notice, "Txt_mingcheng"));
        Assert.Equal("x1", Text(notice, "Txt_number"));
        Assert.True(EngineHost.RunUntil(() => Screen("GainGUI").transform.FindChild("PropInfo(Clone)") == null, 150));
    }

    [Fact]
    public void TheBackToTownQuestionLeavesTheDungeonOnlyWhenConfirmed()
    {
        Game.ReachTown();
        Click(Main(), "SceneInfo/Btn_digongdown");
        Click(Screen("AdGUI"), "Btn_queren");
        Assert.True(EngineHost.RunUntil(() => PlayerManager.IsInFuben && Control.gameStatus == Control.STATUS_GAMELOOP, 300));
        // Screens left open after entering the dungeon are closed, so that the main screen's bag
        // button can be pressed.
        Control.guiManager.CloseAllGUI();
        Click(Main(), "Btn_beibao");
        GameObject package = Screen("PackageGUI");
        package.transform.FindChild("ToggleGroup/OptionD").GetComponent<Toggle>().isOn = true;
        EngineHost.Frame();

        Click(package, "SettingItem/Btn_fanhui");
        Assert.Equal("本次关卡进度将会丢失，是否确定返回主城？", Text(Screen("QuestionGUI"), "Txt_maizuanshitishi"));
        Click(Screen("QuestionGUI"), "Btn_quxiao");
        // Thirty frames give the cancelled question time to close before the checks.
        EngineHost.Frames(30);
        Assert.Null(Screen("QuestionGUI"));
        Assert.True(PlayerManager.IsInFuben);

        Click(package, "SettingItem/Btn_fanhui");
        Click(Screen("QuestionGUI"), "Btn_queren");
        Assert.True(EngineHost.RunUntil(() => !PlayerManager.IsInFuben && Control.gameStatus == Control.STATUS_GAMELOOP, 300));
    }
}
