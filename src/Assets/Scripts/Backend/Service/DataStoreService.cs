/*
 * Declares a service class that keeps a device-registration delegate field and offers a
 * registerDevice entry point taking such a callback.
 */
using GameSparks.Api.Messages;
using GameSparks.Core;


namespace Assets.Scripts.Backend.Service
{
    public class DataStoreService
    {
        private RegDeviceServiceDelegate OnDeviceRegEvent;

        public DataStoreService()
        {
        }

        public void registerDevice(RegDeviceServiceDelegate callback)
        {
            
        }
    }
}
