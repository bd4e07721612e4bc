using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// A fresh start of the program for each test: its own working directory (so its own saved prefs),
/// the engine reset, and everything printed collected in Output.
/// </summary>
public abstract class Session : IDisposable
{
    private readonly TextWriter console = Console.Out;
    private readonly StringWriter output = new StringWriter();
    private readonly string directory = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
    private readonly string previous = Directory.GetCurrentDirectory();

    protected Session()
    {
        Directory.CreateDirectory(directory);
        Directory.SetCurrentDirectory(directory);
        Console.SetOut(output);
        Engine.Reset();
    }

    protected string Output => output.ToString();

    /// <summary>Types the commands into the Player, one a line; false once the Player has ended.</summary>
    protected bool Run(params string[] commands)
    {
        foreach (string command in commands)
        {
            if (!Player.Runner.Execute(command))
            {
                return false;
            }
        }
        return true;
    }

    protected static GameObject Named(string name)
    {
        return Engine.Find(name);
    }

    protected static T Get<T>(string name) where T : class
    {
        return Engine.Find(name).GetComponent<T>();
    }

    public void Dispose()
    {
        Console.SetOut(console);
        Directory.SetCurrentDirectory(previous);
        Directory.Delete(directory, true);
    }
}
