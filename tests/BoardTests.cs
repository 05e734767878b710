/*
 * Drives the match board of the loaded scene and checks what each action leaves behind. Each test
 * opens a Play, lays shapes over its no-line base pattern with SetBoard, then acts by swipe,
 * button click or sent message. It advances the engine clock with EngineHost and reads the data
 * table, block objects, score components and printed output. Play swaps Console.Out and sets the
 * prefs file through an environment variable, both process-wide, so the assembly attribute runs
 * tests one at a time.
 */
using System.Reflection;
using HutongGames.PlayMaker;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class BoardTests
{
    // Row 1 reads 2 2 6 and slot (3, 2) holds a 2: swiping it down lines up three 2s.
    static readonly int[] LineBelow = { 1, 1, 2, 2, 1, 2, 3, 2, 2 };

    [Fact]
    public void BoardStartsFullWithNoLineAndEveryBlockShowingItsCell()
    {
        using (Play play = new Play())
        {
            int[,] board = play.Board();
            for (int r = 1; r <= 8; r++)
                for (int c = 1; c <= 7; c++)
                {
                    Assert.InRange(board[c, r], 1, 6);
                    Block block = play.Table.GetBlock(c, r);
                    Assert.Equal(board[c, r], block.Shape);
                    Assert.True(block.gameObject.activeSelf);
                    // Lines are checked only in rows 1-7, while shapes and visible blocks are
                    // checked in all eight rows.
                    if (r <= 7)
                        Assert.False(play.Table.Data.CheckPosition3X3(c, r));
                }
        }
    }

    [Fact]
    public void SwapIntoLineClearsScoresWithComboAndRefills()
    {
        using (Play play = new Play())
        {
            play.SetBoard(LineBelow);
            ComboSystem combo = play.Get<ComboSystem>("ComboSystem");
            // The two Combo calls beforehand make the clear a combo: 3 blocks × 10 points × 2 =
            // 60. At 0.5 s the row-1 cells still read 0 because the refill has not landed yet.
            combo.Combo();
            combo.Combo();
            play.Scene.Swipe(3, 2, 0, -1);
            EngineHost.Wait(0.5f);
            Assert.Equal(10 * 3 * 2, play.Get<ScoreSystem>("GameInfo").nScore);
            Assert.Contains("label Score: 60", play.Output);
            Assert.Contains("audio Block Pang", play.Output);
            for (int c = 1; c <= 3; c++)
                Assert.Equal(0, play.Table.Data.GetData(c, 1));
            play.AssertFull();
        }
    }

    [Fact]
    public void SwapIntoNoLineGoesBack()
    {
        using (Play play = new Play())
        {
            play.SetBoard(LineBelow);
            int[,] before = play.Board();
            // This swipe trades base shapes 4 at (5, 5) and 5 at (6, 5), which line up with
            // nothing, so the swap must undo itself with no marks, score or clear sound.
            play.Scene.Swipe(5, 5, 1, 0);
            EngineHost.Wait(2);
            Assert.Equal(before, play.Board());
            Assert.False(play.Table.Data.IsMark(5, 5) || play.Table.Data.IsMark(6, 5));
            Assert.Equal(0, play.Get<ScoreSystem>("GameInfo").nScore);
            Assert.DoesNotContain("Block Pang", play.Output);
        }
    }

    [Fact]
    public void SwapsOffTheBoardIntoTheSpawnRowOrOnLockedSlotsAreRefused()
    {
        using (Play play = new Play())
        {
            play.SetBoard(LineBelow);
            int[,] before = play.Board();
            // Each swipe is refused for its own reason: leaving column 7, leaving row 1, entering
            // spawn row 8, a locked source (3, 2), then a locked target (3, 1). The last two would
            // complete LineBelow, so an unchanged board shows they were refused. (3, 2) is
            // unlocked first, so each of those swipes meets one lock.
            play.Scene.Swipe(7, 1, 1, 0);
            play.Scene.Swipe(1, 1, 0, -1);
            play.Scene.Swipe(4, 7, 0, 1);
            play.Table.GetBlockSlot(3, 2).Lock();
            play.Scene.Swipe(3, 2, 0, -1);
            play.Table.GetBlockSlot(3, 2).UnLock();
            play.Table.GetBlockSlot(3, 1).Lock();
            play.Scene.Swipe(3, 2, 0, -1);
            EngineHost.Wait(2);
            Assert.Equal(before, play.Board());
            Assert.DoesNotContain("Check Finished", play.Output);
        }
    }

    [Fact]
    public void MatchOfFourGivesJewelAndVoice()
    {
        using (Play play = new Play())
        {
            // (5, 1) is set to 3 because its base 2 would stretch the line to five. Row 1 becomes
            // 2 2 2 2 3, and the four blocks score 40.
            play.SetBoard(1, 1, 2, 2, 1, 2, 4, 1, 2, 5, 1, 3, 3, 2, 2);
            play.Scene.Swipe(3, 2, 0, -1);
            EngineHost.Wait(0.5f);
            Assert.Equal(40, play.Get<ScoreSystem>("GameInfo").nScore);
            Assert.Equal(1, play.Get<GameInfo>("GameInfo").Jewel);
            Assert.Contains("audio Women", play.Output);
        }
    }

    [Fact]
    public void HiddenComboBlastsTheSwappedBlocksNeighbours()
    {
        using (Play play = new Play())
        {
            play.SetBoard(LineBelow);
            HidenSystem hiden = play.Get<HidenSystem>("GameInfo");
            for (int i = 0; i < 5; i++)
                hiden.Combo();
            play.Scene.Swipe(3, 2, 0, -1);
            EngineHost.Wait(0.5f);
            // The emptied square, columns 2-4 by rows 1-3, is the 3 × 3 around (3, 2). Even so,
            // only the line's three blocks score, for 30.
            for (int r = 1; r <= 3; r++)
                for (int c = 2; c <= 4; c++)
                    Assert.Equal(0, play.Table.Data.GetData(c, r));
            Assert.Equal(30, play.Get<ScoreSystem>("GameInfo").nScore);
        }
    }

    /// <summary>
    /// Each named block completes a line in one move: (3, 2) down into row 1; (2, 2) down between
    /// the 1s at (1, 1) and (3, 1); (1, 4) down onto the 1s in column 1; (4, 2) left beside the 3s
    /// at (1, 2) and (2, 2).
    /// </summary>
    [Theory]
    [InlineData(3, 2, new[] { 1, 1, 2, 2, 1, 2, 3, 2, 2 })]
    [InlineData(2, 2, new[] { 2, 2, 1, 3, 1, 1, 1, 1, 1 })]
    [InlineData(1, 4, new[] { 1, 4, 1, 1, 2, 1, 1, 1, 1 })]
    [InlineData(4, 2, new[] { 4, 2, 3, 2, 2, 3, 1, 2, 3 })]
    public void HintPicksTheBlockThatOneMoveLinesUp(int column, int row, int[] cells)
    {
        using (Play play = new Play())
        {
            play.SetBoard(cells);
            EngineHost.Click("Hint");
            EngineHost.Step();
            Block block = play.Table.GetBlock(column, row);
            Assert.True(block.HintEffect.activeSelf);
            Assert.Contains("audio Hint", play.Output);
            Assert.Contains("fsm Block Table: Event / Hint", play.Output);
            Assert.Same(block.gameObject, play.Table.mPlayMakerFSM.FsmVariables.GetFsmGameObject("Data (GameObject) / Hint Block").Value);
        }
    }

    [Fact]
    public void BoardWithNoMoveIsClearedAndRefilledAfterAMove()
    {
        using (Play play = new Play())
        {
            // The base pattern has no move, so Hint prints Not Found. The swipe that follows makes
            // no line, yet the whole board is destroyed, as the empty (4, 4) shows, and is then
            // refilled.
            play.SetBoard();
            EngineHost.Click("Hint");
            EngineHost.Step();
            Assert.Contains("Not Found", play.Output);
            play.Scene.Swipe(1, 1, 1, 0);
            EngineHost.Wait(1.2f);
            Assert.Contains("DestoryBlockInTable", play.Output);
            Assert.Equal(0, play.Table.Data.GetData(4, 4));
            play.AssertFull();
        }
    }

    [Fact]
    public void DebugButtonsShowTheBoardAndExplodeIt()
    {
        using (Play play = new Play())
        {
            play.SetBoard();
            play.Table.Data.Mark(2, 7);
            EngineHost.Click("DataView");
            EngineHost.Step();
            // Base rows 7 and 4 read 4 5 6 1 2 3 4, and rows 6 and 3 read 2 3 4 5 6 1 2, so the
            // dump lists each row before the one below it. The flags line shows the mark at (2,
            // 7).
            Assert.Contains("4, 5, 6, 1, 2, 3, 4, \n2, 3, 4, 5, 6, 1, 2, ", play.Output);
            Assert.Contains("False, True, False, False, False, False, False, \n", play.Output);
            play.Table.Data.UnMark(2, 7);
            EngineHost.Click("Explode");
            EngineHost.Wait(0.4f);
            for (int r = 1; r <= 7; r++)
                for (int c = 1; c <= 7; c++)
                    Assert.Equal(0, play.Table.Data.GetData(c, r));
            play.AssertFull();
            // Once the refill and its cascades are over, no fall is left counted.
            EngineHost.Wait(10);
            Assert.Equal(0, typeof(BlockTable).GetField("mArrangeCount", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(play.Table));
        }
    }

    [Fact]
    public void TwinkleSentToTheTableMarksEveryBlockOfThatShape()
    {
        using (Play play = new Play())
        {
            play.SetBoard();
            // A block whose twinkle effect is null counts as not twinkling.
            play.Table.gameObject.SendMessage("PlayTwinkleBlock", 3);
            FieldInfo twinkle = typeof(Block).GetField("TwinkleEffectGo", BindingFlags.Instance | BindingFlags.NonPublic);
            for (int r = 1; r <= 8; r++)
                for (int c = 1; c <= 7; c++)
                {
                    GameObject effect = (GameObject)twinkle.GetValue(play.Table.GetBlock(c, r));
                    Assert.Equal(play.Table.Data.GetData(c, r) == 3, effect != null && effect.activeSelf);
                }
        }
    }

    [Fact]
    public void DataTableAndBlockTableKeepToTheirBounds()
    {
        using (Play play = new Play())
        {
            play.SetBoard();
            DataTable data = play.Table.Data;
            Assert.Equal(-1, data.GetData(0, 1));
            Assert.Equal(-1, data.GetData(8, 1));
            Assert.Equal(-1, data.GetData(1, 9));
            Assert.True(data.IsMark(1, 0));
            // (1, 2) must keep its base 6 = (1 + 4) % 6 + 1, so the write to column 8 of row 1
            // cannot spill into row 2's first cell.
            data.SetData(8, 1, 5);
            play.Table.SetData(1, 9, 5);
            Assert.Null(play.Table.GetBlockSlot(8, 1));
            Assert.Null(play.Table.GetBlock(1, 0));
            Assert.Equal(6, data.GetData(1, 2));
        }
    }
}
