// The start: a console program that does the engine's part. It registers the scenes, loads the bootstrap
// scene, runs frames and prints each log line, until the game quits or --frames N have run.
using System;
using UnityEngine;
using UnityEngine.Host;

namespace Player
{
    internal static class Program
    {
        private static int Main(string[] args)
        {
            int frames = 600;
            for (int i = 0; i < args.Length - 1; i++)
            {
                if (args[i] == "--frames" && !int.TryParse(args[i + 1], out frames))
                {
                    Console.Error.WriteLine("usage: Player [--frames N]");
                    return 2;
                }
            }

            Application.logMessageReceived += Print;
            Scenes.Register();
            Engine.Boot();
            Engine.RunFrames(frames);
            Console.WriteLine(Engine.QuitRequested
                ? "Application quit after " + Engine.FrameCount + " frames."
                : "Stopped after " + Engine.FrameCount + " frames.");
            return 0;
        }

        private static void Print(string condition, string stackTrace, LogType type)
        {
            switch (type)
            {
                case LogType.Log:
                    Console.WriteLine(condition);
                    break;
                case LogType.Exception:
                    Console.WriteLine("[" + type + "] " + condition + Environment.NewLine + stackTrace);
                    break;
                default:
                    Console.WriteLine("[" + type + "] " + condition);
                    break;
            }
        }
    }
}
