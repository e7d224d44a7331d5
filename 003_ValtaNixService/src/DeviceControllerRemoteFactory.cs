using System;
using ValtaNix.Core;

namespace ValtaNix.Service
{
    /// <summary>
    /// Implements the well known service to create new instances on demand.
    /// </summary>
    public class DeviceControllerRemoteFactory : MarshalByRefObject, IDeviceControllerRemoteFactory
    {
        /// <summary>
        /// Remote clients must use these same channel and object names to reach the factory.
        /// </summary>
        public const string ChannelName = "DeviceControllerChannel";
        public const string Uri = "DeviceController.rem";

        public DeviceControllerRemoteFactory()
        {
        }


        /// <summary>
        /// Linked to the singleton instance
        /// </summary>
        /// <remarks>
        /// We can send the <see cref="WinService"/> itself,
        /// but Service singleton could get rebuilt in the future, so let the actual instance
        /// be retrieved at runtime.
        /// </remarks>
        public IDeviceController ControllerInstance
        {
            // Read on every access, so remote clients always reach the current WinService
            // controller.
            get { return WinService.DeviceController; }
        }


        /// <summary>
        /// A null lease keeps this remote object alive for the process lifetime instead of expiring
        /// after the default lease time.
        /// </summary>
        public override object InitializeLifetimeService()
        {
            return null;
        }
    }
}
