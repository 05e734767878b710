/*
 * Checks press and drag handling on block slots. Touch points the UI camera and the current touch
 * at a spot offset from the slot's (column, row), then sends that slot the press or drag message.
 */
using UnityEngine;
using Xunit;

public class TouchTests
{
    static void Touch(Play play, int column, int row, float x, float y, string message, object value)
    {
        UICamera.currentCamera = play.Get<Camera>("Camera");
        UICamera.currentTouch.pos = new Vector2(column + x, row + y);
        play.Table.GetBlockSlot(column, row).gameObject.SendMessage(message, value);
    }

    [Fact]
    public void PressPicksAndDragPastThresholdSwapsOnceHorizontalFirst()
    {
        using (Play play = new Play())
        {
            play.SetBoard();
            DataTable data = play.Table.Data;
            Touch(play, 4, 4, 0f, 0f, "OnPress", true);
            Assert.True(play.Table.GetBlock(4, 4).SelectSprite.gameObject.activeSelf);
            Assert.Contains("audio Block Select", play.Output);
            Touch(play, 4, 4, 0.04f, -0.04f, "OnDrag", new Vector2());
            Assert.False(data.IsMark(5, 4) || data.IsMark(4, 3));
            // An offset of 0.04 on each axis is under the swap threshold and 0.06 is over it. When
            // both axes pass, the horizontal swap to (5, 4) wins, and a later drag in the same
            // press swaps nothing more.
            Touch(play, 4, 4, 0.06f, 0.06f, "OnDrag", new Vector2());
            Assert.True(data.IsMark(5, 4));
            Assert.False(data.IsMark(4, 5));
            Touch(play, 4, 4, 0f, 1f, "OnDrag", new Vector2());
            Assert.False(data.IsMark(4, 5));

            // Values come in groups of column, row, dx, dy: left from (2, 6), up from (6, 6), down
            // from (6, 2).
            int[] drags = { 2, 6, -1, 0, 6, 6, 0, 1, 6, 2, 0, -1 };
            for (int i = 0; i < drags.Length; i += 4)
            {
                int column = drags[i], row = drags[i + 1], dx = drags[i + 2], dy = drags[i + 3];
                Touch(play, column, row, 0f, 0f, "OnPress", true);
                Touch(play, column, row, dx * 0.06f, dy * 0.06f, "OnDrag", new Vector2());
                Assert.True(data.IsMark(column + dx, row + dy));
            }
        }
    }
}
