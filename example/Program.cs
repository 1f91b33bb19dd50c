using System;
using UnityEngine;

/// <summary>
/// The host: "menu" or "game [LEVEL]" builds that scene, then host actions are read from standard input,
/// one a line, until the input ends or the game quits.
/// </summary>
public static class Program
{
    public static int Main(string[] args)
    {
        string scene = args.Length > 0 ? args[0] : "menu";
        if (scene == "game")
        {
            Runner.NextLoadLevel = args.Length > 1 ? int.Parse(args[1]) : 0;
        }
        else if (scene != "menu")
        {
            Console.Error.WriteLine("usage: menu | game [LEVEL]");
            return 2;
        }
        Console.WriteLine("save data in " + Application.persistentDataPath);
        Host.Load(scene == "game" ? "Game" : "Menu");
        string line;
        while (!Host.Quit && (line = Console.ReadLine()) != null)
        {
            Console.Write(Host.Run(line));
        }
        return 0;
    }
}
