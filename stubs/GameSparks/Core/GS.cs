// GameSparks stand-in (client replacement): GameSparks.Core.GS, the SDK's static entry point,
// written from its callers in src (Services, AuthService, TournamentScreen).
using System;

namespace GameSparks.Core
{
    /// <summary>Connection state and the availability and authentication callbacks.</summary>
    public static class GS
    {
        /// <summary>Raised on the main loop with true once the stand-in server is reachable, with false when the connection drops.</summary>
        public static Action<bool> GameSparksAvailable { get; set; }

        /// <summary>Raised on the main loop with the player id once the session is signed in.</summary>
        public static Action<string> GameSparksAuthenticated { get; set; }

        /// <summary>True once the platform has connected to the stand-in server.</summary>
        public static bool Available { get; internal set; }

        /// <summary>True once a player session exists: the one an earlier sign-in on this device kept, or a new sign-in's.</summary>
        public static bool Authenticated { get; internal set; }

        /// <summary>Connects again; GameSparksAvailable(true) follows on the main loop.</summary>
        public static void Reconnect()
        {
            GSTransport.Connect();
        }
    }
}
