namespace Backend
{
    /// <summary>
    /// The state of the connection to the backend, as Services.ConnectionStatus reports it.
    /// </summary>
    public enum ConnectionStatusType
    {
        None,
        Connecting,
        Connected,
        Disconnected,
        Unavailable
    }
}
