using System.Collections.Generic;

/// <summary>
/// One scene of a level: its data from the level table and, in the level scene, its sections in play order
/// and its camera path.
/// </summary>
public class RunnerScene
{
    public string Name;
    public string BackgroundOption;
    public RunnerSubscene[] Subscenes = new RunnerSubscene[0];
    public bool EndlessMode;
    public RunnerSectionSequenceItem[] SectionSequence = new RunnerSectionSequenceItem[0];
    public CameraPathBezier Path;

    public RunnerScene()
    {
    }

    /// <summary>
    /// Reads name, backgroundOption, endlessMode (an int, on when above zero) and subscenes.
    /// </summary>
    public RunnerScene(YamlObject yaml)
    {
        Name = yaml.get("name").s();
        BackgroundOption = yaml.get("backgroundOption").s();
        EndlessMode = yaml.get("endlessMode").isInt() && yaml.get("endlessMode").i() > 0;
        Subscenes = new RunnerSubscene[yaml.get("subscenes").Count];
        int i = 0;
        foreach (YamlObject subscene in yaml.get("subscenes"))
        {
            Subscenes[i] = new RunnerSubscene
            {
                MinDistance = (float)subscene.get("minDistance").d(),
                MaxDistance = (float)subscene.get("maxDistance").d(),
                IncludeTags = Tags(subscene.get("includeTags")),
                ExcludeTags = Tags(subscene.get("excludeTags")),
                OverlaySectionName = subscene.get("overlaySectionName").s()
            };
            ++i;
        }
    }

    private static string[] Tags(YamlObject yaml)
    {
        List<string> tags = new List<string>();
        foreach (YamlObject tag in yaml)
        {
            tags.Add(tag.s());
        }
        return tags.ToArray();
    }
}

/// <summary>
/// A stretch of a scene, between two distances, whose sections carry the included tags and none of the
/// excluded ones.
/// </summary>
public class RunnerSubscene
{
    public float MinDistance;
    public float MaxDistance;
    public string[] IncludeTags;
    public string[] ExcludeTags;
    public string OverlaySectionName;
}

public class RunnerSectionSequenceItem
{
    public RunnerSection Section;
}
