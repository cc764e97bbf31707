/*
 * Parses the arguments, starts the game and runs its first frame before the ready line, then
 * passes each input line to Commands.Run and prints any nonempty output with trailing whitespace
 * trimmed. A parse exception exits with 2; end of input or a trimmed "quit" exits with 0.
 */
using System;
using UnityEngine;

/// <summary>Starts the game from scene 0 and reads one command a line; one frame runs after each.</summary>
public static class Program
{
    public static int Main(string[] args)
    {
        HostSettings settings;
        try { settings = HostSettings.Parse(args); }
        catch (Exception e) { Console.Error.WriteLine(e.Message); return 2; }
        Debug.quiet = Environment.GetEnvironmentVariable("HOST_DEBUG") != "1";
        Game.Start(settings);
        Game.Frame();
        Console.WriteLine("backgammon host ready. " + Commands.Help);
        string line;
        while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
        {
            // A failing command prints "error:" and its message, and the loop goes on to the next
            // line.
            try
            {
                string output = Commands.Run(line);
                if (output.Length > 0) Console.WriteLine(output.TrimEnd());
            }
            catch (Exception e) { Console.WriteLine("error: " + e.Message); }
            Console.Out.Flush();
        }
        return 0;
    }
}
