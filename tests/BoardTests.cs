using UnityEngine;
using Xunit;

public class BoardTests
{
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
                    if (r <= 7)
                        Assert.False(play.Table.Data.CheckPosition3X3(c, r));
                }
        }
    }
}
