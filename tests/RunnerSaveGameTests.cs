/*
 * Checks RunnerSaveGame's static accessors against a fresh save from Play.Fresh. It covers coin
 * totals built from separate income and expense counters, revive clamping, level entries, records,
 * settings flags and the Changed event. Results are read back through the same static properties
 * the game uses.
 */
using System;
using Xunit;

public class RunnerSaveGameTests
{
    [Fact]
    public void CoinsAndRevivesFollowTheirCounters()
    {
        Play.Fresh();
        Assert.Equal(GameVars.StartRevives, RunnerSaveGame.Revives);
        RunnerSaveGame.AddCoinsStore(100);
        RunnerSaveGame.AddCoinsGame(50);
        RunnerSaveGame.SpendCoins(40);
        RunnerSaveGame.RefundCoins(10);
        // 100 of store income plus 50 of game income, minus 40 spent, plus 10 refunded, gives a
        // total of 120.
        Assert.Equal(120, RunnerSaveGame.TotalCoins);
        // ResetCoins sets the total to 5 and clears the store income and expense counters.
        RunnerSaveGame.ResetCoins(5);
        Assert.Equal((5, 0, 0), (RunnerSaveGame.TotalCoins, RunnerSaveGame.CoinsIncomeStore, RunnerSaveGame.CoinsExpenses));
        // Removing more revives than are held stops at zero rather than going negative.
        RunnerSaveGame.AddRevives(-10);
        Assert.Equal(0, RunnerSaveGame.Revives);
    }

    [Fact]
    public void MaxPlayableLevelStopsAtTheFirstLockedLevel()
    {
        Play.Fresh();
        // A stored level that is not valid JSON reads back as not playable, and a negative index
        // gives null.
        RunnerSaveGame.SetString("RunnerLevel[2]", "{broken");
        Assert.Null(RunnerSaveGame.GetLevel(-1));
        Assert.True(RunnerSaveGame.GetLevel(0).Playable);
        Assert.False(RunnerSaveGame.GetLevel(2).Playable);
        RunnerSaveGame.SaveLevel(new RunnerLevelSave { LevelIndex = 1, Playable = true });
        RunnerSaveGame.SaveLevel(new RunnerLevelSave { LevelIndex = 3, Playable = true });
        // Level 3 is playable but level 2 is not, so the maximum playable level stops at level 1.
        Assert.Equal(1, RunnerSaveGame.MaxPlayableLevel.LevelIndex);
        RunnerSaveGame.Clear();
        // After Clear, level 0 is the only playable level again.
        Assert.Equal(0, RunnerSaveGame.MaxPlayableLevel.LevelIndex);
    }

    [Fact]
    public void SettingsRecordsPowerUpsAndAdViewsAreKept()
    {
        Play.Fresh();
        int changes = 0;
        Action counted = () => changes++;
        RunnerSaveGame.Changed += counted;
        RunnerSaveGame.EnableMusic = false;
        RunnerSaveGame.EndlessTutorialComplete = true;
        // A stored value of 2 reads back as false for DisableRateUsView.
        RunnerSaveGame.SetInt("DisableRateUsView", 2);
        Assert.Equal((true, false, true, false), (RunnerSaveGame.EnableSound, RunnerSaveGame.EnableMusic, RunnerSaveGame.EndlessTutorialComplete, RunnerSaveGame.DisableRateUsView));
        Assert.Equal(40, RunnerSaveGame.UpdateLevelRecord("endlessCity.yaml", 40));
        // The endless record only rises: saving 30 after 40 keeps and returns 40.
        Assert.Equal(40, RunnerSaveGame.UpdateLevelRecord("endlessCity.yaml", 30));
        RunnerSaveGame.SetPowerUpOwned(StoreManager.CoinDoubler, true);
        Assert.True(RunnerSaveGame.HasCoinDoubler);
        // An untouched ad-view counter reports a day five days back and 1000 ads left.
        AdViewsInDay fresh = RunnerSaveGame.VideoViewsLeft;
        Assert.Equal((DateTime.Today.AddDays(-5), 1000), (fresh.Day, fresh.AdsLeft));
        RunnerSaveGame.VideoViewsLeft = new AdViewsInDay { Day = DateTime.Today, AdsLeft = 2 };
        Assert.Equal((DateTime.Today, 2), (RunnerSaveGame.VideoViewsLeft.Day, RunnerSaveGame.VideoViewsLeft.AdsLeft));
        RunnerSaveGame.AddCoinsGame(1);
        RunnerSaveGame.Changed -= counted;
        // Exactly one Changed event is raised across all the writes made while the handler was
        // subscribed.
        Assert.Equal(1, changes);
    }
}
