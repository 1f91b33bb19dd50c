/*
 * Drives the game from text commands, standing in for the engine. Load installs Scenes.Build as
 * the level loader, loads a scene and runs its first frame, so it must come before any Run. Each
 * Run call parses one command. It then steps frames, sets the mouse or a key, presses a GUI
 * control through Gui2, or sends trigger messages between colliders. Quit is shared by Load and
 * the "frames" command, and once it is set no further frames run. Show builds a text picture of
 * the visible views, the drawing cameras, the menu statues, the hero and the saved totals.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;

/// <summary>
/// Plays the engine's part: loads a scene, runs frames, feeds input and trigger contacts, and prints what the
/// screen shows.
/// </summary>
public static class Host
{
    /// <summary>
    /// Becomes true the first time Application.RunFrame returns false, and nothing here sets it
    /// back.
    /// </summary>
    public static bool Quit { get; private set; }

    /// <summary>
    /// Loads "Menu" or "Game" (which plays Runner.NextLoadLevel) on a first frame.
    /// </summary>
    public static void Load(string level)
    {
        // The loader has to be in place before LoadLevel, so that the level name reaches
        // Scenes.Build.
        Application.LevelLoader = Scenes.Build;
        Application.LoadLevel(level);
        Quit = !Application.RunFrame();
    }

    /// <summary>
    /// Runs one host action; returns what it prints.
    /// </summary>
    public static string Run(string line)
    {
        // Empty entries are dropped, so repeated spaces between words don't matter, and a blank
        // line prints nothing.
        string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0)
        {
            return "";
        }
        // Actions that need an argument parse this word below, so leaving it out makes that parse
        // fail.
        string argument = words.Length > 1 ? words[1] : "";
        switch (words[0])
        {
            case "frames":
                // For example, "frames 3" runs at most three frames and stops early once a frame
                // reports quit, then prints "quit".
                for (int i = int.Parse(argument); i > 0 && !Quit; i--)
                {
                    Quit = !Application.RunFrame();
                }
                return Quit ? "quit\n" : "";
            case "mouse":
                // Invariant culture makes "1.5" parse the same in every locale; this action needs
                // both an x word and a y word.
                Input.mousePosition = new Vector3(float.Parse(argument, CultureInfo.InvariantCulture), float.Parse(words[2], CultureInfo.InvariantCulture), 0);
                return "";
            case "press":
            case "release":
                // Only mouse button 0 is driven: "press" sets it down and "release" sets it up.
                Input.SetMouseButton(0, words[0] == "press");
                return "";
            case "key":
                // The key name must match a KeyCode member as written, for example "Escape".
                Input.SetKeyDown(Enum.Parse<KeyCode>(argument));
                return "";
            case "click":
                return Click(argument);
            case "touch":
            case "untouch":
                return Touch(argument, words[0] == "touch" ? "OnTriggerEnter" : "OnTriggerExit");
            case "show":
                return Show();
            default:
                return "unknown action: " + line + "\n";
        }
    }

    /// <summary>
    /// The target is "View.Button" or "LevelButtons.N", and it is split at the first dot only.
    /// </summary>
    private static string Click(string target)
    {
        string[] parts = target.Split('.', 2);
        Gui2 gui = Gui2.Instance;
        if (parts[0] == "LevelButtons")
        {
            // N is a zero-based index into the buttons array, so "LevelButtons.0" taps the button
            // Scenes names Level1.
            Gui2LevelButton levelButton = LevelButtons.Instance.Buttons[int.Parse(parts[1])];
            gui.Press(levelButton);
            // Press and then Release mimic a touch going down and up; the tap runs because the
            // grab is still held when Release runs.
            gui.Release(levelButton.Tap);
            return "";
        }
        // Buttons of a hidden view can't be clicked, just as on screen.
        if (!gui.Views.TryGetValue(parts[0], out Gui2View view) || !view.Visible)
        {
            return "no visible view " + parts[0] + "\n";
        }
        Gui2Button button = view.Buttons.Find(b => b.Name == parts[1]);
        if (button == null)
        {
            return "no button " + target + "\n";
        }
        gui.Press(button);
        gui.Release(button.Click);
        return "";
    }

    /// <summary>
    /// The hero's collider and the first collider of the named object tell each other of the contact.
    /// </summary>
    private static string Touch(string name, string message)
    {
        GameObject target = GameObject.Find(name);
        Collider other = target == null ? null : target.GetComponentInChildren<Collider>();
        if (other == null)
        {
            return "no collider " + name + "\n";
        }
        // This is the "Collider" child that Scenes.Body gives the hero; the hero gets the message
        // first, with the other collider as its argument.
        Collider hero = BulletBoy.Instance.FindChild("Collider").GetComponent<Collider>();
        hero.gameObject.SendMessage(message, other);
        other.gameObject.SendMessage(message, hero);
        return "";
    }

    private static bool Active(Transform transform)
    {
        // Walks up the parents: a transform counts as active only if it and every ancestor have
        // activeSelf set, and the null past the root ends the walk as true.
        return transform == null || transform.gameObject.activeSelf && Active(transform.parent);
    }

    public static string Show()
    {
        StringBuilder screen = new StringBuilder();
        if (Gui2.HasInstance())
        {
            foreach (KeyValuePair<string, Gui2View> view in Gui2.Instance.Views.Where(v => v.Value.Visible))
            {
                // Refreshing first makes the printed labels match this moment rather than the last
                // Update.
                view.Value.Refresh();
                screen.Append("view " + view.Key);
                foreach (Gui2Label label in view.Value.Labels)
                {
                    screen.Append(" " + label.Name + "=\"" + label.text + "\"");
                }
                screen.Append(" [" + string.Join(" ", view.Value.Buttons.Select(b => b.Name)) + "]\n");
            }
        }
        // Disabled pose cameras are left out, and so are cameras under an inactive object, such as
        // CompleteStatueCamera before it is switched on.
        foreach (Camera camera in Scenes.Cameras.Where(c => c != null && c.enabled && Active(c.transform)))
        {
            screen.AppendFormat(CultureInfo.InvariantCulture, "camera {0} at {1} fov {2:F1}\n", camera.name, camera.transform.position, camera.fieldOfView);
        }
        if (LevelButtons.HasInstance())
        {
            screen.Append("levels " + string.Join(" ", LevelButtons.Instance.Buttons.Select(b => b.State)) + "\n");
            // With no RunnerMenu in the scene, no statue lines are printed.
            foreach (RunnerStatue statue in UnityEngine.Object.FindObjectOfType(typeof(RunnerMenu)) is RunnerMenu menu ? menu.StatuesParent.GetComponentsInChildren<RunnerStatue>() : new RunnerStatue[0])
            {
                IEnumerable<string> parts = statue.GetComponentsInChildren<Renderer>().Where(r => r.enabled).Select(r => r.name);
                // TrimEnd removes the trailing space when no renderer is enabled, leaving a line
                // such as "Statue1 shows".
                screen.Append((statue.name + " shows " + string.Join(" ", parts)).TrimEnd() + "\n");
            }
        }
        if (BulletBoy.Instance != null)
        {
            screen.AppendFormat("hero {0} at {1}\n", BulletBoy.Instance.State, BulletBoy.Instance.transform.position);
        }
        screen.AppendFormat("coins {0} revives {1}\n", RunnerSaveGame.TotalCoins, RunnerSaveGame.Revives);
        screen.Append("save file " + Application.persistentDataPath + "/SaveGame.yaml\n");
        return screen.ToString();
    }
}
