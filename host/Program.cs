// The engine player's part: starts the game at Cregit, runs its frames in real time and reads
// the typed commands from standard input, one a line.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Threading;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// Frames run on a fixed-step clock while a reader thread queues stdin lines. The main loop
    /// runs the queued lines between frames.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            Settings.Apply(args);
            BlockingCollection<string> lines = new BlockingCollection<string>();
            new Thread(() =>
            {
                string line;
                while ((line = Console.ReadLine()) != null) lines.Add(line);
                // End of input queues "quit", so the game stops when input runs out. IsBackground
                // keeps the reader from holding the process open.
                lines.Add("quit");
            }) { IsBackground = true }.Start();

            Game.Boot();
            Stopwatch clock = Stopwatch.StartNew();
            // next is when the next frame is due, and resume is when commands may run again after
            // a wait.
            double next = 0, resume = 0;
            while (!Player.QuitRequested)
            {
                // Commands run until one asks to wait. After that no command runs until the clock
                // passes resume, but frames keep stepping.
                while (clock.Elapsed.TotalSeconds >= resume && lines.TryTake(out string line))
                {
                    double wait = Game.Run(line);
                    if (wait > 0) { resume = clock.Elapsed.TotalSeconds + wait; break; }
                    if (Player.QuitRequested) return 0;
                }
                Player.Step();
                // Frames are scheduled at fixed steps. When the loop falls behind, no sleep
                // happens and frames run back to back to catch up.
                next += Time.fixedDeltaTime;
                double ahead = next - clock.Elapsed.TotalSeconds;
                if (ahead > 0) Thread.Sleep(TimeSpan.FromSeconds(ahead));
            }
            return 0;
        }
    }
}
