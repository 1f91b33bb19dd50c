using I2.Loc;

/// <summary>
/// The statues of the map and the names of their parts, one part a level of the level table. Names are
/// localization terms until LocalizePartNames turns them into the language's text.
/// </summary>
public class StatueMeshes
{
    private static StatueMeshes instance;

    public StatueMesh[] Statues;

    public static StatueMeshes Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new StatueMeshes();
            }
            return instance;
        }
    }

    private StatueMeshes()
    {
        Statues = new StatueMesh[RunnerLevels.Statues.Count];
        for (int statue = 0; statue < Statues.Length; statue++)
        {
            Statues[statue] = new StatueMesh { PartNames = new string[RunnerLevels.Statues[statue].Count] };
            for (int part = 0; part < Statues[statue].PartNames.Length; part++)
            {
                Statues[statue].PartNames[part] = Term(statue, part);
            }
        }
    }

    private static string Term(int statue, int part)
    {
        return "Statue" + (statue + 1) + "Part" + (part + 1);
    }

    public void LocalizePartNames()
    {
        for (int statue = 0; statue < Statues.Length; statue++)
        {
            for (int part = 0; part < Statues[statue].PartNames.Length; part++)
            {
                Statues[statue].PartNames[part] = LocalizationManager.GetTranslation(Term(statue, part));
            }
        }
    }
}

public class StatueMesh
{
    public string[] PartNames;
}
