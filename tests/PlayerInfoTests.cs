using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class PlayerInfoTests
{
    [Fact]
    public void SavedInfoLoadsBackThroughPlayerPrefs()
    {
        Environment.SetEnvironmentVariable("PLAYERPREFS_FILE", Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".json"));
        EngineHost.Reset();
        PlayerInfo info = PlayerInfo.Instance;
        info.Score = 300;
        info.Gold = 50;
        info.UseGold(20);
        PlayerPrefs.Save();

        EngineHost.Reset();
        PlayerInfo loaded = PlayerInfo.Instance;
        Assert.NotSame(info, loaded);
        loaded.LoadInfo();
        Assert.Equal(300, loaded.BestScore);
        Assert.Equal(30, loaded.Gold);
    }
}
