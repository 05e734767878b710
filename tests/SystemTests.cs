/*
 * Checks the timed game systems one at a time: combo and hidden-combo windows, hint points, the
 * round timer, the limit-time bar, score routing and result lookup. Each test calls component
 * methods directly, advances the clock with EngineHost, and reads fields, FSM variables and
 * printed FSM events.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using HutongGames.PlayMaker;
using UnityEngine;
using Xunit;

/// <summary>
/// Counts the TimeOver messages that LimitTime sends to its EventReciver.
/// </summary>
public class Receiver : MonoBehaviour
{
    public int nTimeOver;

    void TimeOver()
    {
        nTimeOver++;
    }
}

public class SystemTests
{
    [Fact]
    public void ComboBeginsCountsAndEndsWhenItsShrinkingWindowPasses()
    {
        using (Play play = new Play())
        {
            ComboSystem combo = play.Get<ComboSystem>("ComboSystem");
            combo.Combo();
            Assert.True(combo.bStartCombo);
            Assert.Equal(0, combo.GetCombo());
            combo.Combo();
            combo.Combo();
            Assert.Equal(2, play.Get<PlayMakerFSM>("ComboSystem").FsmVariables.GetFsmInt("Combo / Count").Value);
            Assert.Contains("fsm ComboSystem: Combo / Begin", play.Output);
            Assert.Contains("fsm ComboSystem: Combo / Combo", play.Output);
            // Two counted shrink the window from 1.0 to 0.9 seconds.
            EngineHost.Wait(0.87f);
            Assert.True(combo.bStartCombo);
            // At 600 frames per 20 seconds a step is 1/30 s, so two steps carry 0.87 s past the
            // 0.9 s window.
            EngineHost.Step(2);
            Assert.False(combo.bStartCombo);
            Assert.Equal(0, combo.GetCombo());
            Assert.Contains("fsm ComboSystem: Combo / End", play.Output);
        }
    }

    [Fact]
    public void HiddenComboCountsInsideItsWindowAndResetsAfter()
    {
        using (Play play = new Play())
        {
            HidenSystem hiden = play.Get<HidenSystem>("GameInfo");
            hiden.Combo();
            hiden.Combo();
            // The third call, 0.9 s in, still falls in the window, and the count reaches 2. After
            // 1.1 s more the count resets, and the next call only starts a new window with count
            // 0.
            EngineHost.Wait(0.9f);
            hiden.Combo();
            Assert.Equal(2, hiden.GetCombo());
            EngineHost.Wait(1.1f);
            Assert.Equal(0, hiden.GetCombo());
            hiden.Combo();
            Assert.Equal(0, hiden.GetCombo());
        }
    }

    [Fact]
    public void HintPointsCollectAtTheThresholdAndWaitForUse()
    {
        using (Play play = new Play())
        {
            HintSystem hint = play.Get<HintSystem>("HintSystem");
            FsmVariables variables = play.Get<PlayMakerFSM>("HintSystem").FsmVariables;
            hint.AddPoint(60);
            Assert.Contains("fsm HintSystem: Event / Update", play.Output);
            // 60 of the 100-point threshold gives a scalar of 0.6.
            Assert.Equal(0.6f, variables.GetFsmFloat("Data (Float) / Point Scalar").Value);
            hint.AddPoint(40);
            Assert.True(hint.bCollect);
            Assert.Equal(100, variables.GetFsmInt("Data (Int) / Point").Value);
            Assert.Contains("fsm HintSystem: Event / Collect", play.Output);
            // The 90 added while points are collected is not carried over: after UsePoint, adding
            // 30 brings the point to 30, short of collecting.
            hint.AddPoint(90);
            hint.UsePoint();
            hint.AddPoint(30);
            Assert.False(hint.bCollect);
            Assert.Equal(30, variables.GetFsmInt("Data (Int) / Point").Value);

            hint.bNeedList = true;
            hint.needPoints = new int[] { 20, 40 };
            hint.ResetSystem();
            hint.AddPoint(20);
            Assert.True(hint.bCollect);
            // With need list {20, 40}, the first collect needs 20 and each later one needs 40,
            // because the last entry stays in use once the list is passed.
            for (int i = 0; i < 2; i++)
            {
                hint.UsePoint();
                hint.AddPoint(39);
                Assert.False(hint.bCollect);
                Assert.Equal(40, hint.needPoint);
                hint.AddPoint(1);
                Assert.True(hint.bCollect);
            }

            // A hint system without an FSM still resets.
            new GameObject("Hint").AddComponent<HintSystem>().ResetSystem();
        }
    }

    [Fact]
    public void TimeTicksEndsOnceAndAddedTimeIsCapped()
    {
        using (Play play = new Play())
        {
            TimeSystem time = play.Get<TimeSystem>("TimeSystem");
            EngineHost.Wait(10);
            // 49.9-50 left after 10 s means the clock starts at 60, and adding 20 to the 50 left
            // is capped back at 60.
            Assert.InRange(time.mLeftTime, 49.9f, 50f);
            time.AddTime(20);
            Assert.Equal(60f, time.LeftTime, 3);
            EngineHost.Wait(59);
            Assert.True(time.enabled);
            Assert.Contains("fsm TimeSystem: TimeSystem / TimeTick", play.Output);
            // After 59 s, 1 s is left and the system still runs; 2 s later it stops at 0 with
            // TimeOver printed once.
            EngineHost.Wait(2);
            Assert.False(time.enabled);
            Assert.Equal(0f, time.mLeftTime);
            Assert.Single(Regex.Matches(play.Output, "TimeSystem / TimeOver"));
            time.ResetSystem();
            EngineHost.Wait(1);
            // ResetSystem restarts the clock from 60 and runs it again.
            Assert.InRange(time.mLeftTime, 58.9f, 59f);
        }
    }

    [Fact]
    public void LimitTimeShrinksItsBarAndTellsTimeOverOnce()
    {
        using (Play play = new Play())
        {
            LimitTime limit = play.Get<LimitTime>("LimitTime");
            Receiver receiver = new GameObject("Receiver").AddComponent<Receiver>();
            limit.EventReciver = receiver.gameObject;
            EngineHost.Wait(30);
            Assert.Equal(0.5f, limit.TimeBar.transform.localScale.x, 2);
            // Half the bar is left after 30 s. With 10 s added, the bar is still shown 65 s in and
            // gone 71 s in, with exactly one TimeOver sent to the receiver and one to the FSM.
            limit.AddTime(10);
            EngineHost.Wait(35);
            Assert.True(limit.TimeBar.gameObject.activeSelf);
            EngineHost.Wait(6);
            Assert.False(limit.TimeBar.gameObject.activeSelf);
            Assert.Equal(1, receiver.nTimeOver);
            Assert.Single(Regex.Matches(play.Output, "fsm LimitTime: TimeOver"));
        }
    }

    [Fact]
    public void ScoreReachesLabelGameInfoAndObjective()
    {
        using (Play play = new Play())
        {
            ScoreSystem score = play.Get<ScoreSystem>("GameInfo");
            GameInfo gameInfo = play.Get<GameInfo>("GameInfo");
            PlayerPrefs.SetString("ObjectiveScore", "50");
            // ResetGameInfo reads the objective of 50 from PlayerPrefs; a score of 30 falls short
            // and 60 clears it.
            gameInfo.ResetGameInfo();
            List<Block> blocks = new List<Block> { play.Table.GetBlock(1, 1), play.Table.GetBlock(2, 1), play.Table.GetBlock(3, 1) };
            score.ConvertBlockIntoScore(blocks);
            Assert.Equal("30", score.scoreLabel.text);
            Assert.Equal(30, gameInfo.Score);
            Assert.False(gameInfo.ClearObjective);
            score.ConvertBlockIntoScore(blocks);
            Assert.Contains("label Score: 60", play.Output);
            Assert.True(gameInfo.ClearObjective);

            // Without a combo table, or without a combo system, each block scores as at combo 0.
            score.ScoreOfCombo = new int[0];
            score.ConvertBlockIntoScore(blocks);
            score.comboSystem = null;
            score.ConvertBlockIntoScore(blocks);
            Assert.Equal(120, gameInfo.Score);
        }
    }

    [Fact]
    public void ResultTakesTheScoreOfTheGameInfoObject()
    {
        using (Play play = new Play())
        {
            play.Get<ScoreSystem>("GameInfo").nScore = 70;
            ResultInfo result = new GameObject("Result").AddComponent<ResultInfo>();
            EngineHost.Step();
            // The first ResultInfo started while GameInfo was tagged and took its 70. After the
            // tag is cleared, the second keeps its own 5.
            play.Scene.Objects["GameInfo"].tag = "Untagged";
            ResultInfo kept = new GameObject("Kept").AddComponent<ResultInfo>();
            kept.nScore = 5;
            EngineHost.Step();
            Assert.Equal(70, result.Score);
            Assert.Equal(5, kept.Score);
        }
    }
}
