// GameSparks stand-in (client replacement): GameSparks.Platforms.DefaultPlatform, the component
// GameSparksUnity adds in Start. It starts the in-process stand-in server, connects, and in Update
// delivers queued answers and pushed messages on the main loop.
using GameSparks.Core;
using GameSparks.StandIn;
using UnityEngine;

namespace GameSparks.Platforms
{
    /// <summary>
    /// Starts the stand-in server (one per process; its state outlives this component), signs in the
    /// device player and raises GS.GameSparksAuthenticated and GS.GameSparksAvailable(true) on the
    /// main loop. Only one platform pumps the queue at a time.
    /// </summary>
    public class DefaultPlatform : MonoBehaviour
    {
        private static DefaultPlatform current;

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
