using System;
using UnityEngine;

/// <summary>
/// Starts the scene, as Unity does when it loads it, and runs one typed command a line.
/// --level N skips the menu and starts at level N.
/// </summary>
public static class Program {
    public static void Main(string[] args) {
        int? level = args.Length == 2 && args[0] == "--level" ? int.Parse(args[1]) : null;
        GameController gc = Host.Build(level);
        Console.WriteLine(Host.Status(gc));
        string line;
        while((line = Console.ReadLine()) != null) {
            if(line.Trim().Length > 0) {
                Console.WriteLine(Host.Run(gc, line));
            }
        }
    }
}
