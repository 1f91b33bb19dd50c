using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Plays the host program's scenes for a player whose save folder holds only the given save game.
/// </summary>
public static class Play
{
    public static string SaveFile
    {
        get { return Path.Combine(Application.persistentDataPath, "SaveGame.yaml"); }
    }

    /// <summary>
    /// A new save folder and an empty store, with no save object alive.
    /// </summary>
    public static void Fresh(string saveGame = null)
    {
        if (SaveGameBehaviour.Instance != null)
        {
            Object.DestroyImmediate(SaveGameBehaviour.Instance.gameObject);
        }
        Application.persistentDataPath = Directory.CreateTempSubdirectory().FullName;
        RunnerSaveGame.EnableSave = true;
        RunnerSaveGame.Clear();
        if (saveGame != null)
        {
            File.WriteAllText(SaveFile, saveGame);
        }
    }

    /// <summary>
    /// Loads "Menu" or the "Game" of a level and plays its first frames.
    /// </summary>
    public static void Start(string scene, int level = 0, string saveGame = null)
    {
        Fresh(saveGame);
        MainAudio.Playing.Clear();
        Runner.NextLoadLevel = level;
        Host.Load(scene);
        Do("frames 2");
    }

    public static string Do(params string[] actions)
    {
        return string.Concat(actions.Select(Host.Run));
    }

    /// <summary>
    /// A tap on the screen, which fires the hero from its cannon.
    /// </summary>
    public static void Tap()
    {
        Do("press", "frames 1", "release", "frames 1");
    }

    public static T Find<T>(string name) where T : Component
    {
        return GameObject.Find(name).GetComponent<T>();
    }

    public static RunnerLevelSave Done(int index)
    {
        return new RunnerLevelSave { LevelIndex = index, Playable = true, Completed = true, CompletedChecked = true, PieceGrabbed = true, PieceChecked = true };
    }

    public static string SaveGame(params RunnerLevelSave[] levels)
    {
        SaveGameStore store = new SaveGameStore();
        foreach (RunnerLevelSave level in levels)
        {
            store.SetString("RunnerLevel[" + level.LevelIndex + "]", level.ToJson());
        }
        return store.Save();
    }
}
