using System;
using System.IO;
using UnityEngine;

/// <summary>
/// Loads the example's scene, with PlayerPrefs in the given file or a new temporary one, and
/// catches what it prints.
/// </summary>
public class Play : IDisposable
{
    public readonly Scene Scene;
    readonly StringWriter mOutput = new StringWriter();
    readonly TextWriter mConsole = Console.Out;

    public readonly string PrefsFile;

    public Play(string prefsFile = null)
    {
        PrefsFile = prefsFile ?? Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".json");
        Environment.SetEnvironmentVariable("PLAYERPREFS_FILE", PrefsFile);
        Console.SetOut(mOutput);
        Scene = Scene.Load();
    }

    public BlockTable Table { get { return Scene.Table; } }
    public string Output { get { return mOutput.ToString(); } }
    public T Get<T>(string name) where T : class { return Scene.Objects[name].GetComponent<T>(); }

    /// <summary>
    /// Sets rows 1-8 to (column + 2 row) mod 6 + 1: no two neighbours alike, so no line and no
    /// move, then the cells given as column, row, shape.
    /// </summary>
    public void SetBoard(params int[] cells)
    {
        for (int r = 1; r <= 8; r++)
            for (int c = 1; c <= 7; c++)
                Table.SetData(c, r, (c + 2 * r) % 6 + 1);
        for (int i = 0; i < cells.Length; i += 3)
            Table.SetData(cells[i], cells[i + 1], cells[i + 2]);
    }

    public int[,] Board()
    {
        int[,] board = new int[8, 9];
        for (int r = 1; r <= 8; r++)
            for (int c = 1; c <= 7; c++)
                board[c, r] = Table.Data.GetData(c, r);
        return board;
    }

    /// <summary>
    /// Steps frames, for at most 20 seconds, until every cell holds a shape: each cascade, and
    /// each refill of a board with no move, starts another fall.
    /// </summary>
    public void AssertFull()
    {
        for (int frame = 0; frame < 600 && !IsFull(); frame++)
            EngineHost.Step();
        Xunit.Assert.True(IsFull());
    }

    bool IsFull()
    {
        int[,] board = Board();
        for (int r = 1; r <= 8; r++)
            for (int c = 1; c <= 7; c++)
                if (board[c, r] < 1 || board[c, r] > 6)
                    return false;
        return true;
    }

    public void Dispose() { Console.SetOut(mConsole); }
}
