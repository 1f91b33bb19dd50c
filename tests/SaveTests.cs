/*
 * Checks how the running game keeps its save. It covers the local save file, read at startup and
 * rewritten on change, and the Google saved game and iCloud document, written with the same text.
 * It also covers the merges done when a cloud copy conflicts or changes. Play.Start seeds the save
 * file text before the menu loads, and SavedGameClient and JCloudDocument hold the cloud copies
 * that the tests feed and inspect.
 */
using System.IO;
using System.Text;
using GooglePlayGames.BasicApi.SavedGame;
using UnityEngine;
using Xunit;

public class SaveTests
{
    [Fact]
    public void SaveFileIsReadAtStartAndRewrittenWhileSavingIsOn()
    {
        // The save text is a raw coins line followed by a save with level 0 done.
        Play.Start("Menu", 0, "\"CoinsIncomeGame\": 250\n" + Play.SaveGame(Play.Done(0)));
        Assert.Contains("levels completed locked", Host.Show());
        Assert.Contains("Statue1 shows Part1\n", Host.Show());
        Assert.Contains("coins 250 revives 3", Host.Show());
        // While saving is off, changes stay in memory and the file lacks the key. Turning saving
        // back on writes the pending value.
        RunnerSaveGame.EnableSave = false;
        RunnerSaveGame.AddRevives(2);
        Assert.DoesNotContain("Revives", File.ReadAllText(Play.SaveFile));
        RunnerSaveGame.EnableSave = true;
        // The 3 revives shown at start plus the 2 added give 5.
        Assert.Contains("\"Revives\": 5", File.ReadAllText(Play.SaveFile));
    }

    [Fact]
    public void EverySaveWritesTheGoogleSavedGameAndTheICloudDocument()
    {
        Play.Start("Menu");
        RunnerSaveGame.AddCoinsGame(40);
        string text = RunnerSaveGame.Store.Save();
        Assert.Contains("\"CoinsIncomeGame\": 40", text);
        Assert.Equal(text, Encoding.UTF8.GetString(SavedGameClient.Data));
        Assert.Equal(text, File.ReadAllText(Path.Combine(Application.persistentDataPath, "iCloud", "SaveGame.yaml")));
    }

    [Fact]
    public void GoogleConflictMergesBothCopies()
    {
        Play.Start("Menu");
        RunnerSaveGame.AddCoinsGame(40);
        SaveGameStore other = new SaveGameStore();
        other.SetInt("CoinsIncomeGame", 25);
        other.SetInt("Revives", 9);
        // The queued conflict merges to the larger game income of 40 and takes Revives 9 from the
        // other copy.
        SavedGameClient.AddConflict(Encoding.UTF8.GetBytes(other.Save()));
        SaveGameBehaviour.Instance.GoogleCloudLoad();
        Assert.Equal((40, 9), (RunnerSaveGame.TotalCoins, RunnerSaveGame.Revives));
        // The merged text is written back to the Google save, and the updating flag is cleared.
        Assert.Equal(RunnerSaveGame.Store.Save(), Encoding.UTF8.GetString(SavedGameClient.Data));
        Assert.False(SaveGameBehaviour.Instance.Updating);
    }

    [Fact]
    public void ChosenGoogleSaveIsMerged()
    {
        Play.Start("Menu");
        SaveGameStore chosen = new SaveGameStore();
        chosen.SetInt("Revives", 7);
        // The save is committed straight to the client, and the select-saved-game flow then loads
        // it and merges it.
        SavedGameClient.CommitUpdate(null, Encoding.UTF8.GetBytes(chosen.Save()), delegate { });
        SaveGameBehaviour.Instance.GoogleCloudShowSelectSavedGame();
        Assert.Equal(7, RunnerSaveGame.Revives);
    }

    [Fact]
    public void ChangedICloudDocumentIsMergedWithEveryConflictVersion()
    {
        Play.Start("Menu");
        string document = Path.Combine(Application.persistentDataPath, "iCloud", "SaveGame.yaml");
        SaveGameStore otherDevice = new SaveGameStore();
        otherDevice.SetInt("CoinsIncomeStore", 300);
        SaveGameStore conflict = new SaveGameStore();
        conflict.SetInt("Revives", 8);
        JCloudDocument.AddConflictVersion("SaveGame.yaml", Encoding.UTF8.GetBytes(conflict.Save()));
        File.WriteAllText(document, otherDevice.Save());
        // Moving the write time a minute ahead marks the document as changed. The next frame then
        // merges it and its conflict version.
        File.SetLastWriteTimeUtc(document, System.DateTime.UtcNow.AddMinutes(1));
        Play.Do("frames 1");
        Assert.Equal((300, 8), (RunnerSaveGame.TotalCoins, RunnerSaveGame.Revives));
        // The merged result is written back over the document.
        Assert.Equal(RunnerSaveGame.Store.Save(), File.ReadAllText(document));
    }
}
