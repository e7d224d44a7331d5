using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Net.Sockets;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;
using System.Runtime.Serialization.Formatters;
using System.Security.Principal;

namespace ValtaNix.Core
{
    // Factory methods and objects for getting an instance of an IDeviceController
    // matched to the process identity and active rights.
    public static class DeviceControllerFactory
    {
        // The device controller instance
        public static IDeviceController Instance
        {
            get
            {
                // Also throws after an Initialize call that returned false, since that leaves the
                // flag false.
                if (!successfulInit)
                    throw new InvalidOperationException("Instance should not be called before the Initialize method was successfully invoked.");

                lock (syncLock)
                {
                    return controller;
                }
            }
        }

        // Initializes the device controller instance
        public static bool Initialize()
        {
            // Repeated calls return true without rebuilding anything, so Initialize may be called
            // more than once.
            lock (syncLock)
            {
                // Check to see if the factory has already been initialized
                if (successfulInit)
                    return true;

                // Assume success at start
                bool initSucceeded = true;

                // Get remoting name for controller
                var everyoneSID = new SecurityIdentifier(WellKnownSidType.WorldSid, null);
                // The group name is looked up from its SID because the account name differs
                // between Windows languages.
                var everyone = everyoneSID.Translate(typeof(NTAccount)) as NTAccount;
                // A new port name on each call lets several client processes register callback
                // channels side by side.
                Guid uniqueId = Guid.NewGuid();
                string remoteControllerName = "DeviceControllerChannel." + uniqueId;

                // Create remoting channel properties
                var properties = new Dictionary<string, string>();
                // Lets the service's callbacks connect whatever account it runs under.
                properties.Add("authorizedGroup", everyone.Value);
                properties.Add("portName", remoteControllerName);
                properties.Add("name", "DeviceControllerEventsChannel");
                properties.Add("exclusiveAddressUse", "false");
                // Full filtering is needed so delegates and object references can cross the
                // channel in event subscriptions.
                properties.Add("typeFilterLevel", TypeFilterLevel.Full.ToString());

                // Create IPC channel to transfer remote objects
                var ipcServerSinkProvider = new BinaryServerFormatterSinkProvider();
                var ipcClientSinkProvider = new BinaryClientFormatterSinkProvider();
                // The server sink receives the service's callbacks and needs the same Full level.
                ipcServerSinkProvider.TypeFilterLevel = TypeFilterLevel.Full;

                // Skips registration when the channel survives from an earlier attempt; the name
                // must match the "name" property above.
                if (ChannelServices.GetChannel("DeviceControllerEventsChannel") == null)
                {
                    // Only a channel created here is stored, so Terminate unregisters nothing it
                    // did not register.
                    registeredChannel = new IpcChannel(properties, ipcClientSinkProvider, ipcServerSinkProvider);

                    try
                    {
                        ChannelServices.RegisterChannel(registeredChannel, false);
                    }
                    catch (RemotingException)
                    {
                        // Existing channel association could prevent this exception
                    }
                }

                // Quick check to see if device controller is already instantiated in a service
                string controllerManagerUri = "ipc://DeviceControllerChannel/DeviceController.rem";

                try
                {
                    // Attempt to bind to a device controller instance that may be running in a service
                    var remoteFactory = (IDeviceControllerRemoteFactory)Activator.GetObject(typeof(IDeviceControllerRemoteFactory), controllerManagerUri);
                    // GetObject does not connect; this first member access is what throws when no
                    // service is listening.
                    controllerInService = remoteFactory.ControllerInstance;
                }
                catch (RemotingException)
                {
                    // If binding attempt fails, make a note that we were not successful, and drop
                    // the controller of an earlier initialization
                    initSucceeded = false;
                    // Cleared so Terminate never detaches handlers from a controller left over
                    // from an earlier attempt.
                    controllerInService = null;
                }

                // If binding attempt succeeded, bind the remote device controller to the local proxy
                if (controllerInService != null)
                {
                    controller = new CoreDeviceController(controllerInService);

                    try
                    {
                        // Wire-up device controller event notification and forwarding
                        serverEvents.DeviceListChanged += controller.DeviceListChangedHandler;
                        // The local forwarding is wired before subscribing at the service, so
                        // events sent right away are not dropped.
                        controllerInService.DeviceListChanged += serverEvents.DeviceListChangedEventHandler;

                        serverEvents.DeviceChanged += controller.DeviceChangedHandler;
                        controllerInService.DeviceChanged += serverEvents.DeviceChangedEventHandler;

                        serverEvents.DeviceContactFailed += controller.DeviceContactFailedHandler;
                        controllerInService.DeviceContactFailed += serverEvents.DeviceContactFailedEventHandler;
                    }
                    catch (RemotingException)
                    {
                        // If event wiring attempts fail, make a note that we were not successful
                        initSucceeded = false;
                    }

                    // Create the list of devices from the remote controller
                    controller.PopulateDeviceList();
                }
                else
                {
                    // The service gave no controller: there is no instance to hand out
                    initSucceeded = false;
                }

                // Written only under the lock; Instance reads it without taking the lock.
                DeviceControllerFactory.successfulInit = initSucceeded;

                return initSucceeded;
            }
        }

        // Terminates the device controller instance
        public static bool Terminate()
        {
            lock (syncLock)
            {
                // Check to see if the factory has already been terminated
                if (!successfulInit)
                    return true;

                // Reference controller variable to get local instance initialized
                // if it hasn't been already - this at least makes sure we don't throw an
                // exception in the finalizer when reference to controller is null
                var device = controller;

                // Assume success at start
                bool successfulTerminate = true;

                try
                {
                    // Detach the event handlers from remote device controller instance
                    if (controllerInService != null)
                    {
                        // Removal matches because serverEvents is one shared instance, the same
                        // one that subscribed.
                        controllerInService.DeviceListChanged -= serverEvents.DeviceListChangedEventHandler;
                        controllerInService.DeviceChanged -= serverEvents.DeviceChangedEventHandler;
                        controllerInService.DeviceContactFailed -= serverEvents.DeviceContactFailedEventHandler;

                        // Detaches the device factory event handlers
                        if (controller != null)
                        {
                            serverEvents.DeviceListChanged -= controller.DeviceListChangedHandler;
                            serverEvents.DeviceChanged -= controller.DeviceChangedHandler;
                            serverEvents.DeviceContactFailed -= controller.DeviceContactFailedHandler;
                        }
                    }
                }
                catch (RemotingException)
                {
                    // If event wiring attempts fail, make a note that we were not successful
                    successfulTerminate = false;
                }

                // The channel is unregistered even when detaching the handlers failed.
                try
                {
                    if (registeredChannel != null)
                    {
                        ChannelServices.UnregisterChannel(registeredChannel);
                        registeredChannel = null;
                    }
                }
                catch (RemotingException)
                {
                    // If un-registration attempts fail, make a note that we were not successful
                    successfulTerminate = false;
                }

                // Designate factory as uninitialized...
                successfulInit = false;

                return successfulTerminate;
            }
        }

        // Declarations
        private static bool successfulInit = false;
        /// <summary>
        /// Set only by Initialize when it registered the channel itself.
        /// </summary>
        private static IChannel registeredChannel = null;
        private static IDeviceController controllerInService = null;
        /// <summary>
        /// Created once for the process, so every Initialize and Terminate cycle uses the same
        /// callback object.
        /// </summary>
        private static ClientRemoteEvents serverEvents = new ClientRemoteEvents();
        private static CoreDeviceController controller = null;
        /// <summary>
        /// Serializes Initialize and Terminate, and guards reads of controller.
        /// </summary>
        private static object syncLock = new object();
    }
}
