using System;

namespace ValtaNix.Core
{
    // An object that exposes remote events.
    // This object resides on the client and receives remote events from the DeviceController.
    public class ClientRemoteEvents : MarshalByRefObject
    {
        // The event that clients can use to be notified when the collection of known devices has changed
        public event EventHandler<DeviceListChangedEventArgs> DeviceListChanged;

        // The event that clients can use to be notified when existing device has changed
        public event EventHandler<DeviceChangedEventArgs> DeviceChanged;

        // The event that clients can use to be notified when the controller failed to contact a device
        public event EventHandler<IPAddressEventArgs> DeviceContactFailed;

        // Triggers the event that notifies clients the collection of devices has changed
        public void DeviceListChangedEventHandler(object sender, DeviceListChangedEventArgs e)
        {
            // Copying to a local first means a handler removed between the null check and the call
            // cannot cause a NullReferenceException.
            var deviceListChanged = DeviceListChanged;

            if (deviceListChanged != null)
                deviceListChanged(sender, e);
        }

        // Triggers the event that notifies clients an existing device has changed
        public void DeviceChangedEventHandler(object sender, DeviceChangedEventArgs e)
        {
            // Local copy for the same reason as in DeviceListChangedEventHandler.
            var deviceChanged = DeviceChanged;

            if (deviceChanged != null)
                deviceChanged(sender, e);
        }

        // Triggers the event that notifies clients the device controller could not contact a device
        public void DeviceContactFailedEventHandler(object sender, IPAddressEventArgs e)
        {
            var deviceContactFailed = DeviceContactFailed;

            if (deviceContactFailed != null)
                deviceContactFailed(sender, e);
        }

        // Releases the lifetime lease established for this object
        public override object InitializeLifetimeService()
        {
            // A null lease never expires, so the service's reference to this callback object stays
            // valid as long as the process lives.
            return null;
        }
    }
}
