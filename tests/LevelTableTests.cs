/*
 * Checks the static level table built from the statue files: global indices and lookups, copies
 * returned by Load, loading a single level from a resource, and localized titles.
 */
using Xunit;

public class LevelTableTests
{
    [Fact]
    public void StatueFilesMakeOneTableWithGlobalIndices()
    {
        // Two statues give six levels. Index 4 is statue 1, part 1. Number is Index plus one,
        // while GetLevelNumber(1, 1) returns the index 4.
        Assert.Equal(2, RunnerLevels.Statues.Count);
        Assert.Equal(6, RunnerLevels.LevelCount);
        RunnerLevel level = RunnerLevels.GetLevel(4);
        Assert.Equal((1, 1, 4, 5), (level.Statue, level.Part, level.Index, level.Number));
        Assert.Equal(("Temple", 650, 1.4f), (level.Location, level.Distance, level.WallSpeedMultiplier));
        Assert.Same(level, RunnerLevels.GetLevelsForStatue(1)[1]);
        Assert.Equal(4, RunnerLevels.GetLevelNumber(1, 1));
        // Indices outside 0 to 5 on either side return null rather than throwing.
        Assert.Null(RunnerLevels.GetLevel(-1));
        Assert.Null(RunnerLevels.GetLevel(6));
        Assert.True(RunnerLevels.GetLevel(2).InvertCameraX);
        // Level 0 shows the defaults: InvertCameraX is false and the wall speed multiplier is 1.0.
        Assert.Equal((false, 1.0f), (RunnerLevels.GetLevel(0).InvertCameraX, RunnerLevels.GetLevel(0).WallSpeedMultiplier));
    }

    [Fact]
    public void LoadReturnsACopyWithTheLevelsBackground()
    {
        RunnerLevel copy = RunnerLevels.Load(1);
        RunnerScene scene = copy.Scenes[0];
        Assert.Equal(("RunnerCity", "dusk", 450), (scene.Name, scene.BackgroundOption, copy.Distance));
        Assert.Equal(new[] { "easy", "bouncer" }, scene.Subscenes[0].IncludeTags);
        Assert.Equal(new[] { "boss" }, scene.Subscenes[0].ExcludeTags);
        // Renaming a scene on the loaded copy leaves the table's level unchanged, and Load(6)
        // returns null just as GetLevel does.
        scene.Name = "Changed";
        Assert.Equal("RunnerCity", RunnerLevels.GetLevel(1).Scenes[0].Name);
        Assert.Null(RunnerLevels.Load(6));
    }

    [Fact]
    public void LoadFromResourceReadsOneLevelOutsideTheTable()
    {
        RunnerLevel endless = RunnerLevels.LoadFromResource("endlessCity.yaml");
        // A level loaded from a resource has Index -1 and records the resource it came from.
        Assert.Equal((-1, "endlessCity.yaml"), (endless.Index, endless.LoadResource));
        Assert.True(endless.Scenes[0].EndlessMode);
        Assert.False(RunnerLevels.GetLevel(0).Scenes[0].EndlessMode);
    }

    [Fact]
    public void PartNamesAreLocalizedTerms()
    {
        // Titles come from localized part names. A level with only Statue 2 set gets an empty
        // title.
        StatueMeshes.Instance.LocalizePartNames();
        Assert.Equal("Crown", RunnerLevels.GetLevel(5).Title);
        Assert.Equal("", new RunnerLevel { Statue = 2 }.Title);
    }
}
