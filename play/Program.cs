// The start: does Unity's part for this game. Builds the main scene in code, points the game at the
// server stand-in, runs the frame loop in real time and reads typed commands from standard input.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Threading;
using UnityEngine;

namespace Play
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string server = "http://127.0.0.1:8080";
            bool autoLogin = true;
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--server" && i + 1 < args.Length) server = args[++i].TrimEnd('/');
                else if (args[i] == "--prefs" && i + 1 < args.Length) PlayerPrefs.path = args[++i];
                else if (args[i] == "--manual-login") autoLogin = false;
                else
                {
                    Console.Error.WriteLine("usage: play [--server http://127.0.0.1:PORT] [--prefs FILE] [--manual-login]");
                    return 2;
                }
            }

            Scene.Build(server);
            DmRefs.ins_.loginActivity.m_AutoLoginFlag = autoLogin;

            var lines = new BlockingCollection<string>();
            new Thread(() =>
            {
                string line;
                while ((line = Console.ReadLine()) != null) lines.Add(line);
                lines.Add("quit");
            }) { IsBackground = true }.Start();

            // One command a frame, between frames; "wait" holds the next one back.
            var clock = Stopwatch.StartNew();
            double resume = 0;
            Engine.Run(() =>
            {
                if (clock.Elapsed.TotalSeconds >= resume && lines.TryTake(out var line))
                {
                    Commands.Execute(line, out float wait);
                    resume = clock.Elapsed.TotalSeconds + wait;
                }
                return true;
            });
            return 0;
        }
    }
}
