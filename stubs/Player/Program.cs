// The start: runs the servers' stand-in and the game, frames at 30 a second, and reads a tap a line from
// standard input once the game is waiting for the player ("screen", "pause", "resume", "quit" besides).
using System;
using System.Collections.Concurrent;
using System.Threading;
using UnityEngine;

namespace UnityPlayer
{
    /// <summary>
    /// Starts the game server and steps frames Engine.FrameTime apart; a background thread queues
    /// stdin lines, each handled only after ten settled frames in a row; quit or input's end resets
    /// the engine.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            var settings = GameServer.Settings.Load();
            using var server = new GameServer.GameServer(settings.HttpPort, settings.TcpPort);
            server.Start();

            var lines = new BlockingCollection<string>();
            new Thread(() =>
            {
                string line;
                while ((line = Console.ReadLine()) != null) lines.Add(line);
                lines.CompleteAdding();
            }) { IsBackground = true }.Start();

            var runner = new GameRunner();
            int quietFrames = 0;
            while (true)
            {
                runner.Frame();
                Thread.Sleep((int)(Engine.FrameTime * 1000));
                quietFrames = runner.Settled() ? quietFrames + 1 : 0;
                if (quietFrames < 10) continue;
                if (!lines.TryTake(out var line))
                {
                    if (lines.IsCompleted) break;
                    continue;
                }
                line = line.Trim();
                quietFrames = 0;
                if (line.Length == 0) continue;
                if (line == "quit") break;
                try
                {
                    if (line == "screen") Console.Write(runner.Screen());
                    else if (line == "pause") Engine.SendApplicationPause(true);
                    else if (line == "resume") Engine.SendApplicationPause(false);
                    else runner.Tap(line);
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine("tap failed: " + (e.InnerException ?? e).Message);
                }
            }
            Engine.Reset(typeof(GameManager).Assembly);
            return 0;
        }
    }
}
