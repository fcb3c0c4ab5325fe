using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Runs the game in the test as the start joins it: the same scene setup, the same typed commands,
/// a save folder of its own and a seeded random generator.
/// </summary>
public sealed class GameRunner : IDisposable
{
    public readonly string SaveFolder = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));

    public GameRunner(int seed = 7)
    {
        Engine.Reset();
        Engine.LogWriter = null;
        Directory.CreateDirectory(SaveFolder);
        Application.persistentDataPath = SaveFolder;
        UnityEngine.Random.InitState(seed);
        GameSetup.Start();
        Engine.Advance(Engine.FrameLength);
    }

    /// <summary>Runs typed commands, one a line, and returns what they print.</summary>
    public string Run(params string[] commands) =>
        string.Join("\n", commands.Select(Program.Run).Where(s => s.Length > 0));

    public string Show(string path = "") => Program.Show(path);

    public void Wait(float seconds) => Engine.Advance(seconds);

    /// <summary>From the start menu into a new game, past the fade-in and the first dialogue's start.</summary>
    public void NewGame()
    {
        Wait(5);
        Run("click Canvas/StartGame");
        Wait(5);
    }

    /// <summary>From the start menu, Continue from the save's text, past the fade-in.</summary>
    public void Continue(string save)
    {
        File.WriteAllText(Path.Combine(SaveFolder, "SaveData.json"), save);
        Wait(5);
        Run("click Canvas/Continue");
        Wait(5);
    }

    /// <summary>Clicks through the dialogue that is playing until the talk panel closes.</summary>
    public void FinishDialogue(int maxClicks = 60)
    {
        for (int i = 0; i < maxClicks && Talking; i++)
        {
            Run("mouse");
            Wait(0.6f);
        }
        Wait(0.6f);
    }

    public bool Talking => Engine.Lookup("Canvas/PlotTalk")?.activeInHierarchy == true;

    public GameData Data => GameManager.Instance.GameData;

    public T Get<T>(string path) where T : Component => Engine.Lookup(path).GetComponents<T>().First();

    public bool LogHas(string text) => Engine.Log.Any(l => l.Contains(text));

    public void Dispose()
    {
        Engine.Reset();
        try { Directory.Delete(SaveFolder, true); } catch (IOException) { }
    }
}
