// Engine stand-in: UnityEngine.Network (the old built-in multiplayer networking), written from its callers in src.
namespace UnityEngine
{
    /// <summary>The old built-in networking. The game never connects through it, so there is nothing to disconnect.</summary>
    public static class Network
    {
        /// <summary>Closes all connections (none) and shuts the network interface down.</summary>
        public static void Disconnect(int timeout)
        {
        }
    }
}
