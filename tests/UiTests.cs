/*
 * Checks the UI pieces: Escape quits and writes the prefs file, the UIRoot height follows the
 * screen shape, and the bar scale follows its gage.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class UiTests
{
    [Fact]
    public void EscapeQuitsAndSavesPlayerPrefs()
    {
        using (Play play = new Play())
        {
            EngineHost.Step();
            Assert.False(EngineHost.Quitting);
            EngineHost.HoldKey(KeyCode.Escape);
            EngineHost.Step();
            Assert.True(EngineHost.Quitting);
            // Play only names the prefs file, so the file exists only if quitting saved it.
            Assert.True(File.Exists(play.PrefsFile));
        }
    }

    [Fact]
    public void UiRootIs720HighInLandscapeAndScaledInPortrait()
    {
        using (Play play = new Play())
        {
            UIRoot root = play.Get<UIRoot>("UIRoot");
            // manualHeight is zeroed so the step has to set it. A 1000 × 1500 portrait screen
            // gives 720 × 1500 / 1000 = 1080.
            root.manualHeight = 0;
            EngineHost.Step();
            Assert.Equal(720, root.manualHeight);
            EngineHost.SetScreen(1000, 1500);
            EngineHost.Step();
            Assert.Equal(1080, root.manualHeight);
        }
    }

    [Fact]
    public void BarWidthFollowsGageAndInverseFillsFromFull()
    {
        using (Play play = new Play())
        {
            UIBarGage gage = play.Get<UIBarGage>("UIBarGage");
            gage.Gage = 0.25f;
            EngineHost.Step();
            Assert.Equal(0.25f, gage.mBar.transform.localScale.x);
            gage.bInverse = true;
            gage.Gage = 0.25f;
            EngineHost.Step();
            Assert.Equal(0.75f, gage.mBar.transform.localScale.x);
            gage.bInverse = false;
            gage.Gage = 0f;
            EngineHost.Step();
            // Inverse mode draws 1 − 0.25 = 0.75, and a zero gage leaves 0.00001 rather than 0.
            Assert.Equal(0.00001f, gage.mBar.transform.localScale.x);
        }
    }
}
