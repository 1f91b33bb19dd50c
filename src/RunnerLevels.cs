/*
 * Loads level definitions from numbered statue YAML files into a list of statues, each holding a
 * list of levels. Each level then gets its statue, part and global index. Lookup by global index
 * walks the statues in order. Load returns a fresh copy of a level's scene data. Reload(runner,
 * levelNumber) writes a level into a runner's existing scenes instead. The static constructor
 * performs the first load.
 */
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Statue, Part and Index do not come from the YAML. RunnerLevels.Reload sets them, and
/// LoadFromResource sets Index to -1.
/// </summary>
public class RunnerLevel
{
    public int Index;
    public int Statue, Part;
    public int Distance;
    public RunnerScene[] Scenes;
    public string BackgroundOption;
    public string LoadResource;
    public bool InvertCameraX;
    public float WallSpeedMultiplier = 1.0F;

    public string Location = string.Empty;

    public RunnerLevel() {}

    public RunnerLevel(YamlObject yaml) {
        Distance = yaml.get("distance").i();
        Location = yaml.get("location").s();
        BackgroundOption = yaml.get("backgroundOption").s();

        // The array is sized from the scene count, and the loop below fills it in enumeration
        // order using the counter i.
        Scenes = new RunnerScene[yaml.get("scenes").Count];
        // These keys are optional. They are read only when present with the expected numeric type;
        // otherwise the defaults of 1.0 and false stay.
        if (yaml.get("wallSpeedMultiplier").isDouble()) {
            WallSpeedMultiplier = (float)yaml.get("wallSpeedMultiplier").d();
        }
        if (yaml.get("invertCameraX").isInt()) {
            InvertCameraX = yaml.get("invertCameraX").i() > 0;
        }
        int i = 0;
        foreach (YamlObject sceneYaml in yaml.get("scenes")) {
            Scenes[i] = new RunnerScene(sceneYaml);
            ++i;
        }
    }

    public string Title
    {
        get { 
            // Returns an empty title when the statue or part index is outside the statue mesh
            // tables.
            if (Statue >= StatueMeshes.Instance.Statues.Length ||
                Part >= StatueMeshes.Instance.Statues[Statue].PartNames.Length) {
                return string.Empty;
            }

            return StatueMeshes.Instance.Statues[Statue].PartNames[Part];
        }
    }

    public int Number {
        get { return Index + 1; }
    }

    /// <summary>
    /// Builds new scene and subscene objects holding the names, distances, tags and overlay names,
    /// while the tag values themselves are shared references. Each scene's BackgroundOption is
    /// taken from the level. Only Index, Scenes and Distance are set on the copy.
    /// </summary>
    public RunnerLevel Clone() {
        RunnerLevel retval = new RunnerLevel();
        retval.Index = Index;
        retval.Scenes = new RunnerScene[Scenes.Length];
        for (int i = 0; i < retval.Scenes.Length; ++i) {
            retval.Scenes[i] = new RunnerScene ();
            retval.Scenes[i].Name = Scenes[i].Name;
            retval.Scenes[i].BackgroundOption = BackgroundOption;
            retval.Scenes[i].Subscenes = new RunnerSubscene[Scenes[i].Subscenes.Length];
            retval.Scenes[i].EndlessMode = Scenes[i].EndlessMode;
            for (int j = 0; j < retval.Scenes[i].Subscenes.Length; ++j) {
                retval.Scenes[i].Subscenes[j]
                    = new RunnerSubscene ();
                retval.Scenes[i].Subscenes[j].MinDistance = Scenes[i].Subscenes[j].MinDistance;
                retval.Scenes[i].Subscenes[j].MaxDistance = Scenes[i].Subscenes[j].MaxDistance;
                retval.Scenes[i].Subscenes[j].IncludeTags = Scenes[i].Subscenes[j].IncludeTags;
                retval.Scenes[i].Subscenes[j].ExcludeTags = Scenes[i].Subscenes[j].ExcludeTags;
                retval.Scenes[i].Subscenes[j].OverlaySectionName
                    = Scenes[i].Subscenes[j].OverlaySectionName;
            }
        }
        retval.Distance = Distance;

        return retval;
    }
}

public class RunnerLevels
{
    public static List<List<RunnerLevel>> Statues;
    public static int LevelCount = 0;

    static RunnerLevels() {
        Reload();
    }

    public static void Reload() {
        Statues = new List<List<RunnerLevel>>();
        // Reads statue1.yaml, statue2.yaml and so on until ConfigFile.Read returns null. A gap in
        // the numbering ends loading, so files after it are not read.
        for (int i = 1; ; ++i) {
            string full = ConfigFile.Read("statue" + i + ".yaml");
            if (full == null) {
                break;
            }
            YamlObject yaml = YamlObject.load(full);

            List<RunnerLevel> levels = new List<RunnerLevel>();
            Statues.Add(levels);

            foreach (YamlObject level in yaml) {
                levels.Add(new RunnerLevel(level));
            }
        }

        // Global indices run through statues in order, then parts. With 3 levels in statue 0,
        // statue 1 part 0 gets index 3.
        int levelIndex = 0;
        for (int statue = 0; statue < Statues.Count; ++statue) {
            for (int part = 0; part < Statues[statue].Count; ++part) {
                Statues[statue][part].Statue = statue;
                Statues[statue][part].Part = part;
                Statues[statue][part].Index = levelIndex;
                ++levelIndex;
            }
        }
        LevelCount = levelIndex;
    }

    public static List<RunnerLevel> GetLevelsForStatue(int statue) {
        return Statues[statue];
    }

    /// <summary>
    /// Gives the same zero-based global index as Reload assigns. For example, statue 1 part 2, with
    /// 3 levels in statue 0, gives 5.
    /// </summary>
    public static int GetLevelNumber(int statue, int part) {
        int levelNumber = 0;

        for (int i = 0; i < statue; ++i) {
            levelNumber += Statues[i].Count;
        }

        return levelNumber + part;
    }

    /// <summary>
    /// Subtracts each statue's level count until the index fits. For example, index 4 with counts 3
    /// and 5 returns statue 1, level 1. A negative index or one past the total returns null.
    /// </summary>
    public static RunnerLevel GetLevel(int levelIndex) {
        for (int i = 0; i < Statues.Count; ++i) {
            if (levelIndex < 0) break;
            if (levelIndex < Statues[i].Count) {
                return Statues[i][levelIndex];
            }
            levelIndex -= Statues[i].Count;
        }

        return null;
    }

    public static RunnerLevel Load(int levelIndex) {
        RunnerLevel level = GetLevel(levelIndex);
        if (level == null) {
            return null;
        }

        return level.Clone();
    }

    public static RunnerLevel LoadFromResource(string path) {
        string code = ConfigFile.Read(path);
        YamlObject yaml = YamlObject.load(code);

        // An Index of -1 marks a level that is not part of the statue lists.
        return new RunnerLevel (yaml) { Index = -1, LoadResource = path };
    }

    /// <summary>
    /// Overwrites the runner's scene and subscene data in place. It expects levelNumber to resolve
    /// to a level, and that level to have at least as many scenes and subscenes as the runner.
    /// </summary>
    public static void Reload(Runner runner, int levelNumber) {
        RunnerLevel level = GetLevel(levelNumber);

        for (int i = 0; i < runner.Scenes.Length; ++i) {
            runner.Scenes[i].Name = level.Scenes[i].Name;
            runner.Scenes[i].BackgroundOption = level.BackgroundOption;
            for (int j = 0; j < runner.Scenes[i].Subscenes.Length; ++j) {
                runner.Scenes[i].Subscenes[j].MinDistance = level.Scenes[i].Subscenes[j].MinDistance;
                runner.Scenes[i].Subscenes[j].MaxDistance = level.Scenes[i].Subscenes[j].MaxDistance;
                runner.Scenes[i].Subscenes[j].IncludeTags = level.Scenes[i].Subscenes[j].IncludeTags;
                runner.Scenes[i].Subscenes[j].ExcludeTags = level.Scenes[i].Subscenes[j].ExcludeTags;
                runner.Scenes[i].Subscenes[j].OverlaySectionName
                    = level.Scenes[i].Subscenes[j].OverlaySectionName;
            }
        }

        runner.RoundDistance = level.Distance;
    }
}
