// The Player plays the engine's part: `dotnet run --project Player [-- SCENE]` starts the game at the menu
// (or SCENE) and reads one command a line from standard input until its end, `quit`, or the game quits.
using System;
using UnityEngine;

namespace Player
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            Runner.Start(args.Length > 0 ? args[0] : Scenes.Menu);
            string line;
            while (!Application.HasQuit && (line = Console.ReadLine()) != null)
            {
                if (!Runner.Execute(line.Trim()))
                {
                    break;
                }
            }
        }
    }
}
