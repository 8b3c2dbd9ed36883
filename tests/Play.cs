using System;
using System.Collections.Generic;
using System.IO;
using CodeStage.AntiCheat.ObscuredTypes;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test plays a fresh scene through the start's commands, with its own progress file, and
/// reads what the screen shows and what the stand-ins report.
/// </summary>
public abstract class Play : IDisposable
{
    readonly StringWriter output = new StringWriter();
    readonly TextWriter console = Console.Out;
    readonly string prefs = Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid() + ".txt");
    protected Player player;

    protected Play()
    {
        Environment.SetEnvironmentVariable("PREFS_FILE", prefs);
        Console.SetOut(output);
    }

    public void Dispose()
    {
        Console.SetOut(console);
        File.Delete(prefs);
    }

    protected GameManager gm
    {
        get { return player.scene.gameManager; }
    }

    protected List<BlockControl> Pool
    {
        get { return gm.modeValue[gm.gameMode].blockControlPool; }
    }

    /// <summary>
    /// Launches the game; with saved values given, as a later run that finds them saved.
    /// </summary>
    protected string Launch(params (string key, int value)[] saved)
    {
        foreach (var (key, value) in saved)
        {
            ObscuredPrefs.SetInt(key, value);
        }
        if (saved.Length > 0)
        {
            ObscuredPrefs.SetBool("FIRST_TIME", false);
        }
        output.GetStringBuilder().Clear();
        player = Player.Game();
        return Do();
    }

    /// <summary>
    /// Carries out the commands and returns what was printed since the last call.
    /// </summary>
    protected string Do(params string[] commands)
    {
        foreach (string command in commands)
        {
            player.Do(command);
        }
        string printed = output.ToString();
        output.GetStringBuilder().Clear();
        return printed;
    }

    /// <summary>
    /// Opens a level from the start menu: the board size, then the level button.
    /// </summary>
    protected string Open(int size, int level)
    {
        return Do("tap " + size + "x" + size, "wait 1", "tap level " + level, "wait 1.5");
    }

    /// <summary>
    /// Drags each given numbered block's answer, or every block's when none is given.
    /// </summary>
    protected string Solve(params int[] blocks)
    {
        var commands = new List<string>();
        int side = gm.gameMode + 5;
        for (int i = 0; i < Pool.Count; i++)
        {
            if (Pool[i].block == 1 && (blocks.Length == 0 || Array.IndexOf(blocks, i) >= 0))
            {
                int column = i % side + 1, row = i / side + 1;
                commands.Add("press " + column + " " + row);
                int[] answer = Pool[i].answerCount;
                if (answer[0] > 0) commands.Add("enter " + (column + answer[0]) + " " + row);
                if (answer[1] > 0) commands.Add("enter " + column + " " + (row + answer[1]));
                if (answer[2] > 0) commands.Add("enter " + (column - answer[2]) + " " + row);
                if (answer[3] > 0) commands.Add("enter " + column + " " + (row - answer[3]));
                commands.Add("release");
            }
        }
        return Do(commands.ToArray());
    }

    protected int FirstBlock()
    {
        return Pool.FindIndex(b => b.block == 1);
    }
}
