using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The engine stand-in is one static player, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>A game started through the host with its own PlayerPrefs file, and what it printed.</summary>
public sealed class Play : IDisposable
{
    readonly StringWriter output = new StringWriter();
    public readonly string PrefsPath;
    public GameHost Host;

    public Play(string prefsPath = null)
    {
        PrefsPath = prefsPath ?? Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid() + ".txt");
        Restart();
    }

    /// <summary>A new start of the host on the same PlayerPrefs file.</summary>
    public void Restart()
    {
        Host = new GameHost(output, PrefsPath);
        Host.Start();
    }

    public void Run(params string[] commands)
    {
        foreach (var command in commands)
        {
            Host.Execute(command);
        }
    }

    public string Output => output.ToString();

    /// <summary>What was printed since the last call.</summary>
    public string TakeOutput()
    {
        var text = output.ToString();
        output.GetStringBuilder().Clear();
        return text;
    }

    public static GameObject Find(string name) => GameObject.Find(name);

    public static float Alpha(string name) => Find(name).GetComponent<SpriteRenderer>().color.a;

    /// <summary>Taps the story's bottom text for that many lines.</summary>
    public void Tell(int lines, float wait)
    {
        for (int i = 0; i < lines; i++)
        {
            Run("tap BottomText", "wait " + wait.ToString(CultureInfo.InvariantCulture));
        }
    }

    /// <summary>Presses a tool, holds it over each target in turn and lets it go.</summary>
    public void Drag(string tool, float hold, params string[] targets)
    {
        Run("down " + tool);
        foreach (var target in targets)
        {
            Run("move " + target, "wait " + hold.ToString(CultureInfo.InvariantCulture));
        }
        Run("up");
    }

    public void Dispose()
    {
        Assert.Empty(Engine.exceptions.Select(e => e.ToString()));
        File.Delete(PrefsPath);
    }
}
