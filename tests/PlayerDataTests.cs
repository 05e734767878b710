/*
 * Checks that player data survives a restart. Each test writes through one Play, saves
 * PlayerPrefs, then opens a second Play on the same prefs file and reads the data back.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class PlayerDataTests
{
    [Fact]
    public void PlayerInfoKeepsBestScoreAndGoldThroughPlayerPrefs()
    {
        string prefsFile;
        using (Play play = new Play())
        {
            prefsFile = play.PrefsFile;
            PlayerInfo info = play.Get<PlayerInfo>("PlayerInfo");
            Assert.Same(info, PlayerInfo.Instance);
            // 300 beats the empty best and sets the record; 200 does not, so the best stays 300
            // while Score becomes 200.
            info.Score = 300;
            Assert.True(info.bNewRecord);
            info.Score = 200;
            Assert.False(info.bNewRecord);
            info.Gold = 50;
            // 60 is more than the 50 in hand, and using 20 leaves 30.
            Assert.False(info.IsHaveGold(60));
            info.UseGold(20);
            PlayerPrefs.Save();
        }
        using (Play play = new Play(prefsFile))
        {
            PlayerInfo info = play.Get<PlayerInfo>("PlayerInfo");
            info.LoadInfo();
            Assert.Equal(300, info.BestScore);
            Assert.Equal(200, info.Score);
            Assert.Equal(30, info.Gold);
        }
    }

    [Fact]
    public void RanksKeepHighestFirstWithEqualScoresCutToCountAndReload()
    {
        string prefsFile;
        using (Play play = new Play())
        {
            prefsFile = play.PrefsFile;
            RankSystem rank = play.Get<RankSystem>("RankSystem");
            play.Scene.Objects["RankSystem"].SendMessage("RegistryRankScore", 120);
            rank.RegistryRankScore(50);
            rank.RegistryRankScore(120);
            // One score arrives by SendMessage and two by direct call. Both 120s are kept, highest
            // first, with the ten slots padded by 0.
            Assert.Equal(new[] { 120, 120, 50, 0, 0, 0, 0, 0, 0, 0 }, rank.data.RankScoreList);
            rank.SaveRankScoreList();
            PlayerPrefs.Save();
        }
        using (Play play = new Play(prefsFile))
        {
            RankSystem rank = play.Get<RankSystem>("RankSystem");
            rank.LoadRankScoreList();
            Assert.Equal(new[] { 120, 120, 50, 0, 0, 0, 0, 0, 0, 0 }, rank.data.RankScoreList);
        }
    }

    [Fact]
    public void ToggledMusicIsKeptForTheNextStart()
    {
        string prefsFile;
        using (Play play = new Play())
        {
            prefsFile = play.PrefsFile;
            Assert.Contains("audio volume 1\n", play.Output);
            play.Scene.Objects["OptionSetting"].SendMessage("ToggleMusic");
            // Volume is printed as a float, so music off shows as 1E-09. No PlayerPrefs.Save call
            // is made here, so the toggle must reach the file itself for the second start to read
            // it.
            Assert.Contains("audio volume 1E-09", play.Output);
        }
        using (Play play = new Play(prefsFile))
        {
            Assert.False(play.Get<OptionSetting>("OptionSetting").bIsMusicable);
            Assert.Contains("audio volume 1E-09", play.Output);
        }
    }
}
