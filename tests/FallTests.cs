using UnityEngine;
using Xunit;

public class FallTests
{
    [Fact]
    public void VerticalLineRefillsItsColumn()
    {
        using (Play play = new Play())
        {
            play.SetBoard(1, 1, 1, 1, 2, 1, 2, 3, 1);
            play.Scene.Swipe(2, 3, -1, 0);
            EngineHost.Wait(6);
            Assert.True(play.Get<ScoreSystem>("GameInfo").nScore >= 30);
            for (int r = 1; r <= 8; r++)
            {
                Assert.InRange(play.Table.Data.GetData(1, r), 1, 6);
                Assert.False(play.Table.Data.IsMark(1, r));
            }
        }
    }
}
