/*
 * Checks that GameDataManager, added to a new GameObject in a fresh data path, writes its data
 * file at once, keeps the name and saying set before Save for the next instance, and does not load
 * a file whose key is not this device's.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

public class GameDataManagerTests
{
    [Fact]
    public void SettingsAreSavedAndLoadedForTheSameDevice()
    {
        string dir = Game.FreshDataPath();
        GameDataManager first = new GameObject("data").AddComponent<GameDataManager>();
        Assert.True(File.Exists(Path.Combine(dir, "tankyWarData.dat")));
        first.gameData.PlayerName = "Hero";
        first.gameData.Saying = "onward";
        first.gameData.Speed = 3;
        first.Save();

        // A second component reads back the file the first one saved.
        GameData again = new GameObject("data").AddComponent<GameDataManager>().gameData;
        Assert.Equal("Hero", again.PlayerName);
        Assert.Equal("onward", again.Saying);
        // Speed is expected back as 0, not the 3 that was saved.
        Assert.Equal(0, again.Speed);
    }

    [Fact]
    public void AFileOfAnotherDeviceIsIgnored()
    {
        string dir = Game.FreshDataPath();
        GameData other = new GameData { key = "another-device", PlayerName = "Stranger" };
        XmlSaver xs = new XmlSaver();
        // A file written with a foreign key stands in the data path before any manager exists.
        xs.CreateXML(Path.Combine(dir, "tankyWarData.dat"), xs.SerializeObject(other, typeof(GameData)));

        GameData loaded = new GameObject("data").AddComponent<GameDataManager>().gameData;
        // The foreign file is not loaded: the name is the default "Player" and the key is this
        // device's identifier.
        Assert.Equal("Player", loaded.PlayerName);
        Assert.Equal(SystemInfo.deviceUniqueIdentifier, loaded.key);
    }
}
