using System;
using System.Collections.Generic;
using GameSparks.StandIn;
using UnityEngine;
using UnityEngine.Host;

namespace Game.Tests.Support
{
    /// <summary>
    /// Starts the game as the Player does: the scenes of the build, the bootstrap scene, frames. Each test
    /// runs in its own load context (see Isolated), with a data folder of its own: one device's, kept from
    /// one start of the test to the next.
    /// </summary>
    public static class Start
    {
        /// <summary>Every log line of the run, "[Type] text".</summary>
        public static readonly List<string> Log = new List<string>();

        public static void Boot()
        {
            Application.DataFolder = (string)AppContext.GetData(Isolated.DataFolderKey);
            Application.logMessageReceived += (condition, stack, type) =>
                Log.Add("[" + type + "] " + condition + (type == LogType.Exception ? "\n" + stack : string.Empty));
            Player.Scenes.Register();
            Engine.Boot();
        }

        /// <summary>
        /// Boots and runs until the locker room screen is shown with every service ready; setup first gives the
        /// stand-in server's player the state the test needs (before the game connects).
        /// </summary>
        public static void ToLockerRoom(Action<PlayerState> setup = null)
        {
            if (setup != null)
            {
                setup(StandInServer.Instance.Player);
            }
            Boot();
            Until(() => Backend.Services.ServicesReady && UIEvents.currScreen == UIEvents.UIScreen.LockerRoomScreen, 900);
        }

        /// <summary>
        /// A player who has played before, at the locker room: the intro seen (a new player is taken to it from the
        /// locker room), then the setup's own state. Returns the stand-in server's player.
        /// </summary>
        public static PlayerState ReturningPlayer(Action<PlayerState> setup = null)
        {
            PlayerState player = StandInServer.Instance.Player;
            ToLockerRoom(p =>
            {
                p.Flags["watchedIntro"] = true;
                setup?.Invoke(p);
            });
            return player;
        }

        /// <summary>Runs frames until the condition holds; fails the test if it does not within maxFrames.</summary>
        public static void Until(Func<bool> condition, int maxFrames = 600)
        {
            if (!Engine.RunUntil(condition, maxFrames))
            {
                List<string> lines = Log.FindAll(l => !l.Contains("could not find key"));
                throw new Xunit.Sdk.XunitException("Condition not reached within " + maxFrames + " frames. Last log lines:\n"
                    + string.Join("\n", lines.GetRange(Math.Max(0, lines.Count - 25), Math.Min(25, lines.Count))));
            }
        }

        public static void Frames(int frames)
        {
            Engine.RunFrames(frames);
        }

        /// <summary>Exceptions the game's scripts logged so far.</summary>
        public static List<string> Exceptions()
        {
            return Log.FindAll(l => l.StartsWith("[Exception]"));
        }
    }
}
