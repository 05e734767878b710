/*
 * Checks what follows a clear: columns refill, blocks that fall into a new line are cleared too,
 * and a board with no move is still redone. The long waits let cascades settle.
 */
using UnityEngine;
using Xunit;

public class FallTests
{
    // Swiping (2, 3) left lines up three 1s in column 1, rows 1-3.
    static readonly int[] VerticalLine = { 1, 1, 1, 1, 2, 1, 2, 3, 1 };

    [Fact]
    public void VerticalLineRefillsItsColumn()
    {
        using (Play play = new Play())
        {
            play.SetBoard(VerticalLine);
            play.Scene.Swipe(2, 3, -1, 0);
            EngineHost.Wait(1);
            play.AssertFull();
            // The score is at least 30, since the refill may cascade into more lines.
            Assert.True(play.Get<ScoreSystem>("GameInfo").nScore >= 30);
            for (int r = 1; r <= 8; r++)
                Assert.False(play.Table.Data.IsMark(1, r));
        }
    }

    [Fact]
    public void TileThatFallsIntoLineIsClearedToo()
    {
        using (Play play = new Play())
        {
            // After row 1's line goes, the 4 above (3, 2) falls beside the 4s at (4, 2) and (5, 2).
            play.SetBoard(1, 1, 2, 2, 1, 2, 3, 2, 2, 4, 2, 4);
            // Column 3 drops one, bringing the base 4 from (3, 3) down to (3, 2) beside the 4s, so
            // 60 is 30 for each of the two lines.
            play.Scene.Swipe(3, 2, 0, -1);
            EngineHost.Wait(1);
            Assert.Equal(60, play.Get<ScoreSystem>("GameInfo").nScore);
        }
    }

    [Fact]
    public void TileFromAnEarlierFallPassIsCheckedForLines()
    {
        using (Play play = new Play())
        {
            // The 4 from (1, 4) lands on (1, 1), beside the 4s at (2, 1) and (3, 1).
            play.SetBoard(1, 1, 1, 1, 2, 1, 2, 3, 1, 2, 1, 4, 3, 1, 4);
            play.Scene.Swipe(2, 3, -1, 0);
            EngineHost.Wait(6);
            int[,] board = play.Board();
            // Row 1 columns 1-3 must not all be 4 once the fallen 4 has been cleared with its
            // neighbours.
            Assert.False(board[1, 1] == 4 && board[2, 1] == 4 && board[3, 1] == 4);
        }
    }

    [Fact]
    public void BoardWithNoMoveIsStillRefilledAfterAVerticalLine()
    {
        using (Play play = new Play())
        {
            play.SetBoard(VerticalLine);
            play.Scene.Swipe(2, 3, -1, 0);
            EngineHost.Wait(6);
            play.SetBoard();
            play.Scene.Swipe(1, 1, 1, 0);
            EngineHost.Wait(6);
            Assert.Contains("DestoryBlockInTable", play.Output);
            play.AssertFull();
        }
    }
}
