using System;
using UnityEngine;

/// <summary>
/// The start: does the engine's part and no more. It builds the scene, activates it, then runs
/// frames and reads commands from standard input, one a line (README lists them).
/// </summary>
public static class Program
{
    public static int Main(string[] args)
    {
        Scene.Build();
        Engine.Load();
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            if (!Commands.Execute(line, Console.Out)) return 0;
        }
        Engine.Quit();
        return 0;
    }
}
