/*
 * Keeps one label per enabled endless level, in a fixed order, each joining the level file and its
 * saved record; Buttons changes only when Setup runs again, so later changes to switches or
 * records need another call.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The map's buttons of the endless levels that are unlocked, each with its record.
/// </summary>
public class EndlessButtonsView : MonoBehaviour
{
    public string[] Buttons = new string[0];

    public void Setup()
    {
        List<string> buttons = new List<string>();
        Add(buttons, GameVars.EndlessCityEnabled, "endlessCity.yaml");
        Add(buttons, GameVars.EndlessJunkEnabled, "endlessJunk.yaml");
        Add(buttons, GameVars.EndlessRuinsEnabled, "endlessRuins.yaml");
        Add(buttons, GameVars.EndlessMinesEnabled, "endlessMines.yaml");
        Buttons = buttons.ToArray();
    }

    private static void Add(List<string> buttons, bool enabled, string level)
    {
        if (enabled)
        {
            // With only the city level enabled and a record that prints as 12, Buttons holds
            // "endlessCity.yaml record 12".
            buttons.Add(level + " record " + RunnerSaveGame.GetLevelRecord(level));
        }
    }
}
