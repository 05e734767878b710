using System;
using System.IO;
using UnityEngine;

/// <summary>
/// Loads the example's scene with PlayerPrefs in a new temporary file and catches what it prints.
/// </summary>
public class Play : IDisposable
{
    public readonly Scene Scene;
    readonly StringWriter mOutput = new StringWriter();
    readonly TextWriter mConsole = Console.Out;

    public Play()
    {
        Environment.SetEnvironmentVariable("PLAYERPREFS_FILE", Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".json"));
        Console.SetOut(mOutput);
        Scene = Scene.Load();
    }

    public BlockTable Table { get { return Scene.Table; } }
    public string Output { get { return mOutput.ToString(); } }
    public T Get<T>(string name) where T : class { return Scene.Objects[name].GetComponent<T>(); }

    // Rows are given top first, as DataView prints them.
    public void SetBoard(params string[] rows)
    {
        for (int i = 0; i < rows.Length; i++)
            for (int c = 1; c <= rows[i].Length; c++)
                Table.SetData(c, rows.Length - i, rows[i][c - 1] - '0');
    }

    public int[,] Board()
    {
        int[,] board = new int[8, 9];
        for (int r = 1; r <= 8; r++)
            for (int c = 1; c <= 7; c++)
                board[c, r] = Table.Data.GetData(c, r);
        return board;
    }

    public void Dispose() { Console.SetOut(mConsole); }
}
