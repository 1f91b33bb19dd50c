/*
 * Exercises SaveGameStore, the typed key-value store behind the save text. It covers a round trip
 * through Save and the text constructor, merging a second store into the first, and copying values
 * from PlayerPrefs. Values keep the type they were written in, so a string of digits does not read
 * back as an int.
 */
using UnityEngine;
using Xunit;

public class SaveGameStoreTests
{
    [Fact]
    public void SavedTextLoadsBackEveryValueInItsType()
    {
        SaveGameStore store = new SaveGameStore();
        store.SetInt("Revives", 7);
        store.SetFloat("Volume", 0.25f);
        // Quotes, a backslash, a newline and a tab check that strings are escaped in the saved
        // text and unescaped on load.
        store.SetString("PowerUpEquip", "say \"hi\"\\\nnext\tline");
        store.SetString("LevelVariation", "12");
        SaveGameStore loaded = new SaveGameStore(store.Save());
        Assert.Equal(7, loaded.GetInt("Revives"));
        Assert.Equal(0.25f, loaded.GetFloat("Volume"));
        Assert.Equal("say \"hi\"\\\nnext\tline", loaded.GetString("PowerUpEquip"));
        // A string of digits reads back as 0 through GetInt.
        Assert.Equal(("12", 0), (loaded.GetString("LevelVariation"), loaded.GetInt("LevelVariation")));
        // Text that does not parse gives an empty store, and an empty store saves as an empty
        // string.
        Assert.Equal("", new SaveGameStore("{ not: [yaml").Save());
        store.DeleteAll();
        Assert.Equal("", store.Save());
    }

    [Fact]
    public void MergeKeepsEarningsProgressAndTheLargerExpense()
    {
        SaveGameStore local = new SaveGameStore();
        local.SetInt("CoinsIncomeGame", 120);
        local.SetInt("CoinsExpenses", 30);
        local.SetInt("EndlessRecord[endlessCity.yaml]", 50);
        local.SetInt("PowerUpOwned[Dive]", 1);
        local.SetInt("Counter", 1);
        local.SetString("RunnerLevel[0]", new RunnerLevelSave { Completed = true }.ToJson());
        SaveGameStore cloud = new SaveGameStore();
        cloud.SetInt("CoinsIncomeGame", 80);
        cloud.SetInt("CoinsExpenses", 50);
        cloud.SetInt("EndlessRecord[endlessCity.yaml]", 70);
        cloud.SetInt("PowerUpOwned[Dive]", 0);
        cloud.SetInt("Counter", 0);
        cloud.SetFloat("Volume", 0.5f);
        cloud.SetString("RunnerLevel[0]", new RunnerLevelSave { PieceGrabbed = true }.ToJson());
        bool changed = false;
        local.Changed += () => changed = true;
        // The merge keeps the larger income, expense and endless-record values and keeps the owned
        // power-up. It takes the cloud's Counter value of 0 over the local 1, adds the key only
        // the cloud has, and combines the level flags from both sides.
        local.Merge(cloud);
        Assert.Equal((120, 50, 70, 1, 0), (local.GetInt("CoinsIncomeGame"), local.GetInt("CoinsExpenses"), local.GetInt("EndlessRecord[endlessCity.yaml]"), local.GetInt("PowerUpOwned[Dive]"), local.GetInt("Counter")));
        Assert.Equal(0.5f, local.GetFloat("Volume"));
        RunnerLevelSave level = RunnerLevelSave.FromJson(local.GetString("RunnerLevel[0]"));
        Assert.True(level.Completed && level.PieceGrabbed);
        // The merge altered the local store, so its Changed event fired.
        Assert.True(changed);
    }

    [Fact]
    public void PlayerPrefsMigrationCopiesKnownKeysInTheTypesTheyAreReadIn()
    {
        PlayerPrefs.SetString("RunnerLevel[0]", "{\"LevelIndex\":0}");
        PlayerPrefs.SetString("RunnerLevel[2]", "{\"LevelIndex\":2}");
        PlayerPrefs.SetInt("Revives", 9);
        PlayerPrefs.SetString("LevelVariation", "Hard");
        SaveGameStore store = new SaveGameStore();
        // Level 0 is copied, but level 2's entry is not and reads as an empty string.
        store.LoadFromPlayerPrefs();
        Assert.Equal("{\"LevelIndex\":0}", store.GetString("RunnerLevel[0]"));
        Assert.Equal("", store.GetString("RunnerLevel[2]"));
        Assert.Equal(9, store.GetInt("Revives"));
        // LevelVariation is copied as a string, the type it is read in.
        Assert.Equal("Hard", store.GetString("LevelVariation"));
    }
}
