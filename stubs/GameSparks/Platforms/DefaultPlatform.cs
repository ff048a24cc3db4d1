// GameSparks stand-in (client replacement): GameSparks.Platforms.DefaultPlatform, the component
// GameSparksUnity adds in Start. It starts the in-process stand-in server, connects, and in Update
// delivers queued answers and pushed messages on the main loop. Tests drop and restore the connection here.
using GameSparks.Core;
using GameSparks.StandIn;
using UnityEngine;

namespace GameSparks.Platforms
{
    /// <summary>
    /// Starts the stand-in server (one per process; its state outlives this component), connects (resuming
    /// the session a device that signed in before kept) and raises GS.GameSparksAuthenticated and
    /// GS.GameSparksAvailable(true) on the main loop. Only one platform pumps the queue at a time.
    /// </summary>
    public class DefaultPlatform : MonoBehaviour
    {
        private static DefaultPlatform current;

        /// <summary>Drops the connection, as a lost network would: GS.GameSparksAvailable(false) is raised.</summary>
        public static void DropConnection()
        {
            GSTransport.SetOffline(true);
        }

        /// <summary>Brings the connection back: the SDK connects again and raises GS.GameSparksAvailable(true).</summary>
        public static void RestoreConnection()
        {
            GSTransport.SetOffline(false);
        }

        private void Awake()
        {
            StandInServer.EnsureStarted();
            if (current == null)
            {
                current = this;
            }
        }

        private void Start()
        {
            // A second platform while the first still pumps does not connect again.
            if (current == this || !GS.Available)
            {
                GSTransport.Connect();
            }
        }

        private void Update()
        {
            if (current == null)
            {
                current = this;
            }
            if (current == this)
            {
                GSTransport.Pump();
            }
        }

        private void OnDestroy()
        {
            if (current == this)
            {
                current = null;
                GS.Available = false;
            }
        }
    }
}
