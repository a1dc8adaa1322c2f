using System;
using System.IO;

/// <summary>
/// The start: plays the game in the console, one command a line from standard input.
/// Usage: Host [player-prefs file]
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        var prefs = args.Length > 0 ? args[0] : Path.Combine(Environment.CurrentDirectory, "playerprefs.txt");
        var host = new GameHost(Console.Out, prefs);
        host.Start();
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            host.Execute(line);
        }
    }
}
