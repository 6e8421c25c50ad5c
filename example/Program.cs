// The start: plays Unity's part for the game. It registers the scenes, loads Menu and then reads
// the player's commands on stdin, one a line (see Host.Help). Time only passes with "wait".
using System;
using UnityEngine.StandIn;

public static class Program
{
    public static void Main(string[] args)
    {
        if (Environment.GetEnvironmentVariable("GAME_LOG") == null)
            Engine.Log = null;
        Host.Start();
        Console.WriteLine("Game started. Commands: " + Host.Help);
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            if (line.Trim().Length == 0)
                continue;
            Console.Write(Host.Execute(line));
            if (Host.Quitted)
                return;
        }
        Console.Write(Host.Execute("quit"));
    }
}
