// Starts the game: builds the scene, then runs frames paced to the clock while it reads commands
// from stdin, one a line (README.md lists them). Settings come as arguments.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Threading;
using UnityEngine;

public static class Program
{
    /// <summary>
    /// Next() advances the loop index past the value it consumes; a flag given without a value
    /// throws IndexOutOfRangeException.
    /// </summary>
    public static Settings Parse(string[] args)
    {
        var settings = new Settings();
        for (int i = 0; i < args.Length; i++)
        {
            string Next() => args[++i];
            switch (args[i])
            {
                case "--data": settings.DataFolder = Next(); break;
                case "--offline": settings.Online = false; break;
                case "--server": settings.ServerUrl = Next().TrimEnd('/') + "/"; break;
                case "--no-ads": settings.AdsAvailable = false; break;
                case "--fb-user": settings.FacebookUser = Next(); break;
                // Splits on commas without trimming, so "a, b" yields " b" with its leading space.
                case "--fb-friends": settings.FacebookFriends = Next().Split(',').ToList(); break;
                default: throw new ArgumentException("unknown setting " + args[i]);
            }
        }
        return settings;
    }

    public static void Main(string[] args)
    {
        // The scene is built before the reader thread starts, so no command can run against a
        // half-built scene.
        SceneBuilder.Build(Parse(args));
        var lines = new BlockingCollection<string>();
        // The reader runs as a background thread so it never keeps the process alive, and it
        // queues "quit" at end of input, so a piped script ends the game.
        new Thread(() =>
        {
            for (string line; (line = Console.ReadLine()) != null;) lines.Add(line);
            lines.Add("quit");
        }) { IsBackground = true }.Start();

        var clock = Stopwatch.StartNew();
        // next is the wall-clock second at which the next frame is due; waiting is the game time
        // still to run before another command is taken.
        double next = 0, waiting = 0;
        while (!Engine.QuitRequested)
        {
            // Commands are drained only while no wait is pending; a "wait X" stops draining, so
            // the lines after it run only once X seconds of frames have stepped.
            while (waiting <= 0 && lines.TryTake(out var line))
            {
                // Assigning rather than adding discards any negative drift built up while idle;
                // commands run without stepping, so "wait 1" then "show" shows the scene one
                // second later.
                if (line.StartsWith("wait ")) waiting = double.Parse(line.Substring(5), CultureInfo.InvariantCulture);
                else Console.Write(Commands.Run(line));
            }
            // Re-checks after the commands so that a "quit" does not step one more frame.
            if (Engine.QuitRequested) break;
            Engine.Step();
            waiting -= Engine.FrameTime;
            next += Engine.FrameTime;
            var ahead = next - clock.Elapsed.TotalSeconds;
            // Sleeps only when ahead of schedule; when behind, frames run back to back until the
            // clock catches up.
            if (ahead > 0) Thread.Sleep(TimeSpan.FromSeconds(ahead));
        }
    }
}
