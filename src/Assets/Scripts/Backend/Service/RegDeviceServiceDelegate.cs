namespace Assets.Scripts.Backend.Service
{
    /// <summary>
    /// Callback of DataStoreService.registerDevice.
    /// </summary>
    public delegate void RegDeviceServiceDelegate();
}
