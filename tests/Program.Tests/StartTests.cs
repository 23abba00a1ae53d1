/*
 * Checks the first start on fresh data. After Game.Start, without a login, the status stays
 * STATUS_NOT_COA, the language is "zh", the managers exist and the login screen is shown. The
 * status is still unchanged thirty frames later.
 */
using System.Reflection;
using UnityEngine;
using Xunit;

public class StartTests
{
    [Fact]
    public void J1_TheStartOpensTheLoginScreenAndTheLicenceCheckRefuses()
    {
        Game.FreshDataPath();
        Game.Start();

        Assert.Equal(Control.STATUS_NOT_COA, Control.gameStatus);
        Assert.Equal("zh", Config.language);
        Assert.NotNull(Control.playerManager);
        Assert.NotNull(Control.guiManager);
        // loginGUI is a private static field of Control, so it is read through reflection.
        IGUI login = (IGUI)typeof(Control).GetField("loginGUI", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
        Assert.True(login.GameObject.activeSelf);
        Assert.NotNull(Control.mainGUI.GameObject);
        Assert.False(Control.loadingGUI.GameObject.activeSelf);
        Assert.NotNull(Control.propTipsGUI.GameObject);
        EngineHost.Frames(30);
        Assert.Equal(Control.STATUS_NOT_COA, Control.gameStatus);
    }
}
