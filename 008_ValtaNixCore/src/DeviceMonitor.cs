/*
 * Keeps a process-wide model of every encoder and decoder that a separate Windows service reports,
 * and sends commands and parameter changes to those devices through that service over an IPC
 * remoting channel. The singleton constructor first registers the channel and subscribes to the
 * service's events, then loads the service's current device list on background tasks. From then
 * on, discovery events add, update or remove device models, and audit and statistics events update
 * cached device values. Each change is passed on to local subscribers through the public events. A
 * per-serial queued lock keeps the startup tasks and the discovery handler from working on the
 * same device at once.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;
using System.Runtime.Serialization.Formatters;
using System.Security.Principal;
using System.Threading;
using System.Threading.Tasks;
using log4net;
using Matrox.AuditEntry;
using Matrox.Utilities;
using ValtaNix.Service;
using System.Net.NetworkInformation;
using MediaFile = Garvevik.Common.GarvevikTypes.MediaFile;
using Result = Garvevik.Common.Result;
using Results = Garvevik.Common.Results;
using DeviceType = Garvevik.Common.DeviceType;
namespace ValtaNix.Core
{
	// DeviceMonitor is the central class of the Core component of ValtaNix.  It maintains an internal list of all
	// known devices on the network.  The device list as viewed by the Web UI (also part of Core) is slaved off of the
	// internal device list.  The internal device list is updated in response to devices being discovered and lost on
	// the network.  Furthermore, the DeviceMonitor class can also be used to instruct all known devices to stream,
	// decode, etc.  
	public class DeviceMonitor : IDeviceMonitor, IDisposable
	{
		// Logger for this class
		private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        
        // Static fields for singleton pattern; with lock used for synchronization when creating the singleton
        private static DeviceMonitor uniqueInstance = null;
        /// <summary>
        /// Guards creation of the singleton and is taken again in Dispose, so a caller of
        /// UniqueInstance cannot receive an instance while it is being unregistered and cleared.
        /// </summary>
        private static object instanceSyncLock = new object();

		// Data and locks that must be accessed via the synchronized access functions located below. Specifically, the
		// devices list is accessed from internal background threads (as well as from external callers).
		private List<IGarvevikDevice> devices = new List<IGarvevikDevice>();
		/// <summary>
		/// Guards every read and write of the devices list. The list is changed from startup tasks
		/// and from discovery events that arrive on remoting threads, and it is read by callers on
		/// any thread. Monitor locks are re-entrant, so code already holding this lock can still
		/// call FindDeviceFromSerial, which takes it again.
		/// </summary>
		private object devicesSyncLock = new object();

		// Setting this flag to true indicates a successful registration with the Windows service hosting the C++ part
		// of ValtaNix.  Setting this flag to false signifies that our references to the C++ part of ValtaNix is
		// now invalid.
		private bool successfulInit = false;

		// This object is used to access remote .NET service methods in the ValtaNix Windows service.  All .NET
		// calls (besides event handling) to the Windows service are done through this remoting interface.
		private IDeviceSupervisor remoteSupervisor = null;
		/// <summary>
		/// Local relay for the service's events. The service raises its events on this object's
		/// handler methods, and this object re-raises them to the private handlers of this class.
		/// RegisterWithService and UnregisterWithService wire both halves together.
		/// </summary>
		private ClientRemoteEvents serverEvents = new ClientRemoteEvents();

        /// <summary>
        /// Set only when this instance creates the events channel itself. UnregisterWithService
        /// then removes exactly that channel. It stays null when a channel with the same name was
        /// already registered in the process.
        /// </summary>
        private IChannel registeredChannel = null;

		/// <summary>
		/// Number of devices the startup load expects to finish. It starts at Int32.MaxValue so a
		/// progress count cannot equal it before PopulateDeviceList stores the real count.
		/// </summary>
		private int numDevicesToPopulate = Int32.MaxValue;
		/// <summary>
		/// Incremented once by each startup task, whichever order the tasks finish in. The task
		/// that makes it equal numDevicesToPopulate raises InitialDeviceListCompleted.
		/// </summary>
		private int numDevicesPopulated; // access via Interlocked operations only
        
		#region Events
        // An event is fired when the encoder's state changes.  The event member and the method below declare the syntax
        // used for subscribing and receiving notifications for this event.
        public event EventHandler<EncoderStateChangedEventArgs>  EncoderStateChanged;

        // An event is fired when the decoder's state changes.  The event member and the method below declare the syntax
        // used for subscribing and receiving notifications for this event.
        public event EventHandler<DecoderStateChangedEventArgs> DecoderStateChanged;
        
        // An event is fired when the accessibility of the device changes. The accessibility may become lost or
        // inaccessible due to UPnP advertisements of the device ceasing, or due to failed HTTP interaction with the
        // appliance, or due to its HTTP-provided DCS being unable to communicate with its DCS peer. When the
        // accessibility changes but the device remains accessible, then other appropriate events (EncoderStateChanged,
        // etc) will also fire to notify the Web UI of changes to the device, in case the device has rebooted and its
        // configuration will need to be reinitialized.
        public event EventHandler<DeviceAccessibilityChangedEventArgs> DeviceAccessibilityChanged;
	
        /// <summary>
        /// Raised from the discovery handler when an event has no serial number and its state is
        /// AccessDenied. This is how a failed TryAddDevice shows up for callers.
        /// </summary>
        public event EventHandler<IPAddressEventArgs> DeviceAddFailed;

        /// <summary>
        /// The parameter-change events here are raised only while applying audit entries from the
        /// service. Apply and LegacyApply update the cached values silently.
        /// </summary>
        public event EventHandler<AudioCaptureParametersChangedEventArgs> AudioCaptureParametersChanged;
        public event EventHandler<AudioPlaybackParametersChangedEventArgs> AudioPlaybackParametersChanged;
        public event EventHandler<DecodingParametersChangedEventArgs> DecodingParametersChanged;
        public event EventHandler<DisplayParametersChangedEventArgs> DisplayParametersChanged;
        public event EventHandler<EncodingParametersChangedEventArgs> EncodingParametersChanged;
        public event EventHandler<VideoCaptureParametersChangedEventArgs> VideoCaptureParametersChanged;

        /// <summary>
        /// The statistics events carry the device's running average after each new sample has been
        /// added, not the raw sample.
        /// </summary>
        public event EventHandler<EncodingStatisticsChangedEventArgs> EncodingStatisticsChanged;
        public event EventHandler<DecodingStatisticsChangedEventArgs> DecodingStatisticsChanged;

        /// <summary>
        /// Raised after a firmware revision has been read into the model, either from the combined
        /// info query or from the per-item fallback queries.
        /// </summary>
        public event EventHandler<DeviceEventArgs> DeviceFirmwareRevisionRetrieved;
        public event EventHandler<FriendlyNameEventArgs> DeviceFriendlyNameChanged;
        public event EventHandler<VideoInputInfoChangedEventArgs> VideoInputInfoChanged;

        /// <summary>
        /// Raised only after the new device's model has been filled from the network. Subscribers
        /// therefore see its queried state, not an empty model.
        /// </summary>
        public event EventHandler<DeviceEventArgs> DeviceAdded;

        /// <summary>
        /// Raised after the device has been taken out of the list, so Devices and
        /// FindDeviceFromSerial no longer return it inside the handler.
        /// </summary>
        public event EventHandler<DeviceEventArgs> DeviceRemoved;

		// An event fired when the devices list is initially populated.
        public event EventHandler<EventArgs> InitialDeviceListCompleted;
        /// <summary>
        /// Raised once per startup task with that task's completion count and the total. For
        /// example, with three devices the handlers receive 1/3, 2/3 and 3/3, possibly from
        /// different threads.
        /// </summary>
        public event EventHandler<InitialDeviceListProgressEventArgs> InitialDeviceListProgressed;

		
		#endregion

		#region Static members
		/// <summary>
		/// Returns the unique instance of the DeviceMonitor class.  If it does not yet exist, then it is created by
		/// this call.  The implementation is thread-safe.
		/// </summary>
		public static DeviceMonitor UniqueInstance
		{
			// The whole check-and-create runs under the lock, so two threads cannot both see null
			// and build two instances. The first access also pays for service registration and for
			// queuing the startup device load.
			get
			{
                lock (instanceSyncLock)
                {
                    // Lazy instantiation of the singleton
                    if (uniqueInstance == null)
                    {
                        // Construction runs while the lock is held, so other callers wait until
                        // registration is finished. The background device-load tasks may still be
                        // running when this returns.
                        uniqueInstance = new DeviceMonitor();
                    }
                    // Return the singleton
                    return uniqueInstance;
                }
			}
		}
		#endregion 

		#region Constructor and destructors

		/// <summary>
		/// The order matters: command-line flags are read before anything is logged or queried, and
		/// the device list is loaded only when a service connection exists. Loading it without one
		/// would dereference a null remoteSupervisor.
		/// </summary>
		private DeviceMonitor()
		{
			// Process the command line for command flags of interest
			ProcessCommandLine();

			// When registration fails, the instance stays empty and Initialized returns false. No
			// device list is loaded and no events will arrive.
			if (RegisterWithService())
				PopulateDeviceList();
		}
		#endregion

		#region Public methods and properties
		/// <summary>
		/// True only between a successful RegisterWithService and the next UnregisterWithService.
		/// Callers can use it to tell whether remote calls have any chance of working.
		/// </summary>
		public bool Initialized 
		{ 
			// The flag is read without a lock. It is written only during construction and
			// disposal.
			get { return successfulInit; }
		}

		// A snapshot of the devices list is returned so as to not expose to the consumers of this method internal
		// details that should be hidden.  The consumers of this method probably/should not persist references to
		// devices held in the array that is returned.  Rather, the consumers should use the device's serial number as a
		// persistant identifier (e.g., for subsequent calls to FindDeviceFromSerial).
		public IGarvevikDevice[] Devices
		{
			// The lock is held only while the list is copied into a new array. Callers can
			// enumerate the result while background threads add or remove entries. The array holds
			// the same device objects as the live list.
			get 
			{
				lock (devicesSyncLock)
				{
					return devices.ToArray();
				}
			}
		}

        /// <summary>
        /// Returns nothing. The discovery handler treats a later event with no serial number and
        /// state AccessDenied as a failed add and raises DeviceAddFailed.
        /// </summary>
        public void TryAddDevice(IPAddress deviceAddress)
        {
            try
            {
                // Only RemotingException is caught. Other exceptions from the proxy, and a null
                // remoteSupervisor after a failed registration, reach the caller.
                remoteSupervisor.PingDevice(deviceAddress);
            }
            catch (RemotingException ex)
            {
                // Remote communication failure which should not propagate up
                Log.Warn("TryAddDevice: remoting exception occurred", ex);
            }
        }

		/// <summary>
		/// Only asks the service to drop the device. The local list is not changed here; entries
		/// leave it in the Removed branch of the discovery handler.
		/// </summary>
		public void RemoveLostDevice(IGarvevikDevice device)
		{
			try
			{
				remoteSupervisor.RemoveLostDevice(device.SerialNumber);
			}
			catch (RemotingException ex)
			{
				// Remote communication failure which should not propagate up
				Log.Warn("RemoveLostDevice: remoting exception occurred", ex);
			}
		}

		/// <summary>
		/// Linear search under the list lock that returns the first entry whose serial matches by
		/// ordinal string equality, or null. A null or empty serial matches only a device whose own
		/// serial is the same value.
		/// </summary>
		public IGarvevikDevice FindDeviceFromSerial(string serial)
		{
			lock (devicesSyncLock)
			{
				foreach (var device in devices)
				{
					// Serials are treated as unique keys. The add paths check for an existing
					// serial before inserting, so at most one entry should match.
					if (device.SerialNumber == serial)
					{
						return device;
					}
				}
			}

			return null;
		}

		/// <summary>
		/// There is no finalizer, so disposal happens only when this method is called explicitly.
		/// It unregisters from the service and clears the singleton so the next UniqueInstance
		/// builds a fresh one.
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
		}

        /// <summary>
        /// Notifies whether the user password is known or not, it is set when the OEM asks for a change/creation.
        /// </summary>
        /// <returns>True if the password was configured</returns>
        public bool IsUserPasswordKnown()
        {
            // A remoting failure produces false, the same answer as "not known". Callers cannot
            // tell the two cases apart from the return value.
            try
            {
                return remoteSupervisor.IsDeviceSupervisorInfoPresent();
            }
            catch (RemotingException ex)
            {
                // Remote communication failure which should not propagate up
                Log.Warn("IsUserPasswordKnown: remoting exception occurred", ex);
            }
            return false;
        }

        /// <summary>
        /// Will change/create a password on all live devices
        /// </summary>
        /// <param name="oldPassword">Old password</param>
        /// <param name="newPassword">New password</param>
        /// <returns>The result of the change password operation</returns>
        public PasswordChangeResult ChangePasswordOnAllAccessibleDevices(ref byte[] oldPassword, ref byte[] newPassword)
        {
            try
            {
                // The byte arrays are passed by reference through the proxy, so the service can
                // replace what the caller's variables refer to.
                return remoteSupervisor.ChangePasswordOnAllAccessibleDevices(ref oldPassword, ref newPassword);
            }
            catch (RemotingException ex)
            {
                // Remote communication failure which should not propagate up
                Log.Warn("ChangePasswordOnAllAccessibleDevices: remoting exception occurred", ex);
            }
            // Reached only after a RemotingException. The generic failure code is reported instead
            // of propagating the exception.
            return PasswordChangeResult.FailedChangingDevicePasswordWithUnspecifiedError;
        }

        /// <summary>
        /// Will update the stored password for a specific device serial number (generally useful for devices with OEM passwords)
        /// </summary>
        /// <param name="serialNumber">Device Serial Number</param>
        /// <param name="oldPassword">Old password</param>
        /// <returns>The result of the change password operation</returns>
        public PasswordChangeResult UpdatePasswordOnDevice(string serialNumber, ref byte[] oldPassword)
        {
            try
            {
                // Returns the service's result code directly. Only a RemotingException is turned
                // into the generic failure below.
                return remoteSupervisor.UpdateDevicePassword(serialNumber, ref oldPassword);
            }
            catch (RemotingException ex)
            {
                // Remote communication failure which should not propagate up
                Log.Warn("UpdatePasswordOnDevice: remoting exception occurred", ex);
            }
            return PasswordChangeResult.FailedChangingDevicePasswordWithUnspecifiedError;
        }

        /// <summary>
        /// Overload chosen by the argument's static type: this one starts an encoder's stream by
        /// serial number. The two catch clauses map transport failures to different codes. Apply
        /// relies on SoapError in particular to switch to its fallback path.
        /// </summary>
        internal Result Start(GarvevikEncoder encoder)
		{
			// Assume success unless otherwise noted
			Result result = Results.Success;

			try
			{
                // The service's own Result is passed through unchanged. The initial Success is
                // returned only if this assignment completes.
                result = remoteSupervisor.StartStreaming(encoder.SerialNumber);
			}
            catch (System.Web.Services.Protocols.SoapException ex)
            {
                // Remote communication issue related to .NET web service call
                Log.Warn("Encoder start: soap exception occurred", ex);
                result = Results.SoapError;
            }
			catch (RemotingException ex)
			{
				// Remote communication issue related to IPC
				Log.Warn("Encoder start: remoting exception occurred", ex);
				result = Results.RemotingFailed;
			}

			return result;		
		}

		/// <summary>
		/// Mirrors the encoder Start. LegacyApply calls it before changing parameters on a
		/// streaming encoder and only continues when it succeeds.
		/// </summary>
		internal Result Stop(GarvevikEncoder encoder)
		{
			// Assume success unless otherwise noted
			Result result = Results.Success;

			try 
			{
                result = remoteSupervisor.StopStreaming(encoder.SerialNumber);
			}
            catch (System.Web.Services.Protocols.SoapException ex)
            {
                // Remote communication issue related to .NET web service call
                Log.Warn("Encoder stop: soap exception occurred", ex);
                result = Results.SoapError;
            }
			catch (RemotingException ex)
			{
				// Remote communication issue related to IPC
				Log.Warn("Encoder stop: remoting exception occurred", ex);
				result = Results.RemotingFailed;
			}
            
			return result;
		}

        /// <summary>
        /// Decoder overload of Start, with the same error mapping. LegacyApply uses it to resume
        /// decoding after parameters have been applied.
        /// </summary>
        internal Result Start(GarvevikDecoder decoder)
		{
			// Assume success unless otherwise noted
			Result result = Results.Success;

			try
			{
				result = remoteSupervisor.StartDecoding(decoder.SerialNumber);
			}
            catch (System.Web.Services.Protocols.SoapException ex)
            {
                // Remote communication issue related to .NET web service call
                Log.Warn("Decoder start: soap exception occurred", ex);
                result = Results.SoapError;
            }
			catch (RemotingException ex)
			{
				// Remote communication issue related to IPC
				Log.Warn("Decoder start: remoting exception occurred", ex);
				result = Results.RemotingFailed;
			}
            
			return result;
		}

		/// <summary>
		/// Decoder overload of Stop. LegacyApply calls it while the decoder is Decoding or
		/// Connecting, before sending parameters.
		/// </summary>
		internal Result Stop(GarvevikDecoder decoder)
		{
			// Assume success unless otherwise noted
			Result result = Results.Success;

			try 
			{
				result = remoteSupervisor.StopDecoding(decoder.SerialNumber);
			}
            catch (System.Web.Services.Protocols.SoapException ex)
            {
                // Remote communication issue related to .NET web service call
                Log.Warn("Decoder stop: soap exception occurred", ex);
                result = Results.SoapError;
            }
			catch (RemotingException ex)
			{
				// Remote communication issue related to IPC
				Log.Warn("Decoder stop: remoting exception occurred", ex);
				result = Results.RemotingFailed;
			}
            
			return result;
		}

        /// <summary>
        /// Sends every parameter group to the device in a single remote call. On success it clears
        /// the dirty and presence markers and copies the new values into the cached model. When the
        /// call returns SoapError, it falls back to LegacyApply, which stops the stream, sends only
        /// the changed groups one at a time, and restarts. No change events are raised here.
        /// </summary>
        internal Result Apply(GarvevikDevice device, AllDeviceParameters deviceParameters)
        {
            if (device == null || deviceParameters == null)
            {
                return Results.InvalidParameters;
            }

            // Stays InvalidParameters if the device is neither an encoder nor a decoder, or if a
            // decoder is paired with a parameter object that is not decoder parameters.
            var result = Results.InvalidParameters;
            GarvevikDecoder decoder = device as GarvevikDecoder;
            GarvevikEncoder encoder = device as GarvevikEncoder;

            if (decoder != null)
            {
                var decoderParameters = deviceParameters as AllDecoderParameters;
                if (decoderParameters != null)
                {
                    var decodingParameters = decoderParameters.DecodingParameters;
                    var analogAudioPlaybackParameters = decoderParameters.AnalogAudioPlaybackParameters;
                    var hdmiAudioPlaybackParameters = decoderParameters.HdmiAudioPlaybackParameters;
                    var friendlyNameParam = decoderParameters.FriendlyNameParameter;
                    var hdmiDisplayParam = decoderParameters.HdmiDisplayParameters;

                    var allParams = new Garvevik.Decoder.Common.AllParameters();
                    allParams.DecodingParameters = decodingParameters;
                    allParams.AnalogAudioPlayback = analogAudioPlaybackParameters;
                    allParams.HdmiAudioPlayback = hdmiAudioPlaybackParameters;
                    allParams.FriendlyName = friendlyNameParam.FriendlyName;
                    allParams.HdmiDisplayParam = hdmiDisplayParam;

                    // Flattens the interface dictionary into an array in the dictionary's
                    // enumeration order. For example, two entries produce indices 0 and 1. The
                    // keys are not sent in this call.
                    allParams.NetworkInterfaces = new Garvevik.Common.NetworkInfoData[decoderParameters.NetworkInterfacesParameters.Count];
                    int counter = 0;
                    foreach (var netInfo in decoderParameters.NetworkInterfacesParameters)
                    {
                        allParams.NetworkInterfaces[counter] = netInfo.Value;
                        ++counter;
                    }

                    // Exceptions from this call are not caught here and reach the caller. Only a
                    // returned SoapError result triggers the fallback below.
                    result = remoteSupervisor.SetDecodingAllParameters(device.SerialNumber, allParams);

                    // Markers are cleared only after the device accepted everything. After a
                    // failure they remain set, so a retry, or the LegacyApply fallback, still
                    // knows which groups changed.
                    if (result.IsSuccess)
                    {
                        // Cleanup dirty tracking
                        decodingParameters.ParametersPresents = Garvevik.Decoder.Common.PresentDecodingParameters.None;
                        hdmiAudioPlaybackParameters.ParametersPresents = Garvevik.Common.AudioPlaybackParameterPresence.None;
                        analogAudioPlaybackParameters.ParametersPresents = Garvevik.Common.AudioPlaybackParameterPresence.None;
                        hdmiDisplayParam.ParametersPresents = Garvevik.Common.PresentDisplayParameters.None;
                        friendlyNameParam.IsDirty = false;
                        foreach (var netInfo in decoderParameters.NetworkInterfacesParameters)
                        {
                            netInfo.Value.IsDirty = false;
                        }

                        // Update the cached decoder info reference
                        decoder.SetDecodingParameters(decodingParameters);

                        // Update the cached device info reference
                        device.SetAudioPlaybackParameters(hdmiAudioPlaybackParameters);
                        // The two audio objects go through the same setter one after the other,
                        // and the cached model tells them apart by port. The same holds for the
                        // two display setters in the encoder branch.
                        device.SetAudioPlaybackParameters(analogAudioPlaybackParameters);
                        device.SetDisplayParameters(hdmiDisplayParam);
                        device.SetFriendlyName(friendlyNameParam);
                        device.SetNetworkInterfacesParameters(decoderParameters.NetworkInterfacesParameters);
                    }
                }
            }
            else if (encoder != null)
            {
                // The result of this cast is used directly, so an encoder must always be given
                // encoder parameters.
                var encoderParameters = deviceParameters as AllEncoderParameters;

                var encodingParameters = encoderParameters.EncodingParameters;
                var audioCaptureParameters = encoderParameters.AudioCaptureParameters;
                var videoCaptureParameters = encoderParameters.VideoCaptureParameters;
                var passThroughParameter = encoderParameters.PassThroughModeParameter;
                var analogAudioPlaybackParameters = encoderParameters.AnalogAudioPlaybackParameters;
                var hdmiAudioPlaybackParameters = encoderParameters.HdmiAudioPlaybackParameters;
                var friendlyNameParam = encoderParameters.FriendlyNameParameter;
                var hdmiDisplayParam = encoderParameters.HdmiDisplayParameters;
                var vgaDisplayParam = encoderParameters.VgaDisplayParameters;

                var allParams = new Garvevik.Encoder.Common.AllParameters();
                allParams.EncodingParameters = encodingParameters;
                allParams.AudioCaptureParameters = audioCaptureParameters;
                allParams.VideoCaptureParameters = videoCaptureParameters;
                // Pass-through is sent as a plain flag, unlike the other groups, which are sent as
                // whole parameter objects.
                allParams.PassThroughModeEnabled = passThroughParameter.PassThroughEnabled;
                allParams.AnalogAudioPlayback = analogAudioPlaybackParameters;
                allParams.HdmiAudioPlayback = hdmiAudioPlaybackParameters;
                allParams.FriendlyName = friendlyNameParam.FriendlyName;
                allParams.HdmiDisplayParam = hdmiDisplayParam;
                allParams.VgaDisplayParam = vgaDisplayParam;

                allParams.NetworkInterfaces = new Garvevik.Common.NetworkInfoData[encoderParameters.NetworkInterfacesParameters.Count];
                int counter = 0;
                foreach (var netInfo in encoderParameters.NetworkInterfacesParameters)
                {
                    allParams.NetworkInterfaces[counter] = netInfo.Value;
                    ++counter;
                }

                // Same single-call approach as the decoder branch, with the encoder-only groups
                // added: encoding, audio capture, video capture, pass-through and VGA display.
                result = remoteSupervisor.SetEncodingAllParameters(device.SerialNumber, allParams);
                
                if (result.IsSuccess)
                {
                    // Cleanup dirty tracking
                    hdmiAudioPlaybackParameters.ParametersPresents = Garvevik.Common.AudioPlaybackParameterPresence.None;
                    analogAudioPlaybackParameters.ParametersPresents = Garvevik.Common.AudioPlaybackParameterPresence.None;
                    hdmiDisplayParam.ParametersPresents = Garvevik.Common.PresentDisplayParameters.None;
                    vgaDisplayParam.ParametersPresents = Garvevik.Common.PresentDisplayParameters.None;
                    friendlyNameParam.IsDirty = false;
                    passThroughParameter.IsDirty = false;
                    encodingParameters.ParametersPresents = Garvevik.Encoder.Common.PresentEncodingParameters.None;
                    audioCaptureParameters.ParametersPresents = Garvevik.Encoder.Common.PresentAudioCaptureParameters.None;
                    videoCaptureParameters.ParametersPresents = Garvevik.Encoder.Common.PresentVideoCaptureParameters.None;
                    
                    // Update the cached encoder info reference
                    encoder.SetEncodingParameters(encodingParameters);
                    encoder.SetAudioCaptureParameters(audioCaptureParameters);
                    encoder.SetVideoCaptureParameters(videoCaptureParameters);
                    encoder.SetPassThroughModeParameter(passThroughParameter);

                    // Update the cached device info reference
                    device.SetAudioPlaybackParameters(hdmiAudioPlaybackParameters);
                    device.SetAudioPlaybackParameters(analogAudioPlaybackParameters);
                    device.SetDisplayParameters(hdmiDisplayParam);
                    device.SetDisplayParameters(vgaDisplayParam);
                    device.SetFriendlyName(friendlyNameParam);
                    device.SetNetworkInterfacesParameters(encoderParameters.NetworkInterfacesParameters);
                }
            }

            // An older device that does not support the combined call is expected to answer with
            // SoapError. The per-group path then gets a chance to apply the same parameter object,
            // whose markers are still set because nothing was cleared.
            if (result == Results.SoapError)
            {
                result = LegacyApply(device, deviceParameters);
            }

            return result;
        }

        /// <summary>
        /// Applies parameters group by group. It stops the stream first if the device is streaming,
        /// sends only the groups whose presence flags or dirty bits are set, and then restarts the
        /// stream. Failures in one group do not stop the others. The last failure recorded is the
        /// one returned.
        /// </summary>
        internal Result LegacyApply(GarvevikDevice device, AllDeviceParameters deviceParameters)
        {
            if (device == null || deviceParameters == null)
            {
                return Results.InvalidParameters;
            }

            GarvevikDecoder decoder = device as GarvevikDecoder;
            GarvevikEncoder encoder = device as GarvevikEncoder;
            // stopActionResult gates all parameter writes. remoteCallResult keeps the most recent
            // failure from any later step and is overwritten each time a new one occurs.
            var stopActionResult = Results.Success;
            var remoteCallResult = Results.Success;
            // Set when new network settings were accepted. In that case the stream is not
            // restarted at the end of this method.
            bool restartStreaming = false;
            bool wasStreaming = false;

            if (decoder != null)
            {
                // Only these two states count as streaming for a decoder. In any other state the
                // parameters are sent without a stop or a restart.
                if (decoder.State == DecoderState.Decoding || decoder.State == DecoderState.Connecting)
                {
                    wasStreaming = true;
                    // If the stop fails, no decoder-specific or common parameters are sent, and
                    // the stop failure is what the method returns.
                    stopActionResult = Stop(decoder);
                }
                if (stopActionResult.IsSuccess)
                {
                    var decoderParameters = deviceParameters as AllDecoderParameters;
                    if (decoderParameters != null)
                    {
                        var decodingParameters = decoderParameters.DecodingParameters;

                        // Presence flags mark which fields of the group changed. A group whose
                        // flags are None is skipped entirely and makes no remote call.
                        if (!decodingParameters.ParametersPresents.Equals(Garvevik.Decoder.Common.PresentDecodingParameters.None))
                        {
                            try
                            {
                                var result = remoteSupervisor.SetDecodingParameters(device.SerialNumber, decodingParameters);
                                // The flags are cleared before the cache is updated, so the cached
                                // copy does not look dirty. On failure the flags stay set for a
                                // later retry.
                                if (result.IsSuccess)
                                {
                                    // Update the cached decoder info reference
                                    decodingParameters.ParametersPresents = Garvevik.Decoder.Common.PresentDecodingParameters.None;
                                    decoder.SetDecodingParameters(decodingParameters);
                                }
                                else
                                {
                                    remoteCallResult = result;
                                }
                            }
                            catch (System.Web.Services.Protocols.SoapException ex)
                            {
                                // Remote communication issue related to .NET web service call
                                Log.Warn("Decoder set decoding parameters: soap exception occurred", ex);
                                remoteCallResult = Results.SoapError;
                            }
                            catch (RemotingException ex)
                            {
                                // Remote communication issue related to IPC
                                Log.Warn("Decoder set decoding parameters: remoting exception occurred", ex);
                                remoteCallResult = Results.RemotingFailed;
                            }
                        }
                    }

                }
            }
            else if (encoder != null)
            {
                // Encoding or AwaitingConnection counts as streaming for an encoder. Both trigger
                // a stop before parameters change and a Start afterwards.
                if (encoder.State == EncoderState.Encoding || encoder.State == EncoderState.AwaitingConnection)
                {
                    wasStreaming = true;
                    stopActionResult = Stop(encoder);
                }
                if (stopActionResult.IsSuccess)
                {
                    var encoderParameters = deviceParameters as AllEncoderParameters;
                    if (encoderParameters != null)
                    {
                        var encodingParameters = encoderParameters.EncodingParameters;
                        var audioCaptureParameters = encoderParameters.AudioCaptureParameters;
                        var videoCaptureParameters = encoderParameters.VideoCaptureParameters;
                        var passThroughParameter = encoderParameters.PassThroughModeParameter;

                        // Each of the following encoder groups is tried independently. A failure
                        // in encoding parameters still lets audio capture, video capture and
                        // pass-through be attempted.
                        if (!encodingParameters.ParametersPresents.Equals(Garvevik.Encoder.Common.PresentEncodingParameters.None))
                        {
                            try
                            {
                                var result = remoteSupervisor.SetEncodingParameters(device.SerialNumber, encodingParameters);
                                if (result.IsSuccess)
                                {
                                    // Update the cached encoder info reference
                                    encodingParameters.ParametersPresents = Garvevik.Encoder.Common.PresentEncodingParameters.None;
                                    encoder.SetEncodingParameters(encodingParameters);
                                }
                                else
                                {
                                    remoteCallResult = result;
                                }
                            }
                            catch (System.Web.Services.Protocols.SoapException ex)
                            {
                                // Remote communication issue related to .NET web service call
                                Log.Warn("Encoder set encoding parameters: soap exception occurred", ex);
                                remoteCallResult = Results.SoapError;
                            }
                            catch (RemotingException ex)
                            {
                                // Remote communication issue related to IPC
                                Log.Warn("Encoder set encoding parameters: remoting exception occurred", ex);
                                remoteCallResult = Results.RemotingFailed;
                            }
                        }

                        if (!audioCaptureParameters.ParametersPresents.Equals(Garvevik.Encoder.Common.PresentAudioCaptureParameters.None))
                        {
                            try
                            {
                                var result = remoteSupervisor.SetAudioCaptureParameters(device.SerialNumber, audioCaptureParameters);
                                if (result.IsSuccess)
                                {
                                    // Update the cached encoder info reference
                                    audioCaptureParameters.ParametersPresents = Garvevik.Encoder.Common.PresentAudioCaptureParameters.None;
                                    encoder.SetAudioCaptureParameters(audioCaptureParameters);
                                }
                                else
                                {
                                    remoteCallResult = result;
                                }
                            }
                            catch (System.Web.Services.Protocols.SoapException ex)
                            {
                                // Remote communication issue related to .NET web service call
                                Log.Warn("Encoder set audio capture parameters: soap exception occurred", ex);
                                remoteCallResult = Results.SoapError;
                            }
                            catch (RemotingException ex)
                            {
                                // Remote communication issue related to IPC
                                Log.Warn("Encoder set audio capture parameters: remoting exception occurred", ex);
                                remoteCallResult = Results.RemotingFailed;
                            }
                        }

                        if (!videoCaptureParameters.ParametersPresents.Equals(Garvevik.Encoder.Common.PresentVideoCaptureParameters.None))
                        {
                            try
                            {
                                var result = remoteSupervisor.SetVideoCaptureParameters(device.SerialNumber, videoCaptureParameters);
                                if (result.IsSuccess)
                                {
                                    // Update the cached encoder info reference
                                    videoCaptureParameters.ParametersPresents = Garvevik.Encoder.Common.PresentVideoCaptureParameters.None;
                                    encoder.SetVideoCaptureParameters(videoCaptureParameters);
                                }
                                else
                                {
                                    remoteCallResult = result;
                                }
                            }
                            catch (System.Web.Services.Protocols.SoapException ex)
                            {
                                // Remote communication issue related to .NET web service call
                                Log.Warn("Encoder set video capture parameters: soap exception occurred", ex);
                                remoteCallResult = Results.SoapError;
                            }
                            catch (RemotingException ex)
                            {
                                // Remote communication issue related to IPC
                                Log.Warn("Encoder set video capture parameters: remoting exception occurred", ex);
                                remoteCallResult = Results.RemotingFailed;
                            }
                        }

                        // Pass-through uses a single dirty bit instead of presence flags, because
                        // it holds just one boolean.
                        if (passThroughParameter.IsDirty)
                        {
                            try
                            {
                                var result = remoteSupervisor.SetPassThroughMode(device.SerialNumber, passThroughParameter.PassThroughEnabled);
                                if (result.IsSuccess)
                                {
                                    passThroughParameter.IsDirty = false;
                                }
                                else
                                {
                                    remoteCallResult = result;
                                }
                                // Update the cached device info reference
                                encoder.SetPassThroughModeParameter(passThroughParameter);
                            }
                            catch (System.Web.Services.Protocols.SoapException ex)
                            {
                                // Remote communication issue related to .NET web service call
                                Log.Warn("Set pass-through mode parameter: soap exception occurred", ex);
                                remoteCallResult = Results.SoapError;
                            }
                            catch (RemotingException ex)
                            {
                                // Remote communication issue related to IPC
                                Log.Warn("Set the pass-through mode parameter: remoting exception occurred", ex);
                                remoteCallResult = Results.RemotingFailed;
                            }
                        }
                    }
                }
            }

            // The common groups (audio playback, display, friendly name, network) apply to both
            // device kinds. They are skipped only when the earlier stop failed.
            if (stopActionResult.IsSuccess)
            {
                var hdmiAudioPlaybackParameters = deviceParameters.HdmiAudioPlaybackParameters;
                var analogAudioPlaybackParameters = deviceParameters.AnalogAudioPlaybackParameters;
                var hdmiDisplayParameters = deviceParameters.HdmiDisplayParameters;
                var vgaDisplayParameters = deviceParameters.VgaDisplayParameters;
                var netInfoDict = deviceParameters.NetworkInterfacesParameters;
                var friendlyNameParams = deviceParameters.FriendlyNameParameter;

                if (!hdmiAudioPlaybackParameters.ParametersPresents.Equals(Garvevik.Common.AudioPlaybackParameterPresence.None))
                {
                    try
                    {
                        var result = remoteSupervisor.SetAudioPlaybackParameters(device.SerialNumber, hdmiAudioPlaybackParameters);
                        if (result.IsSuccess)
                        {
                            // Update the cached device info reference
                            hdmiAudioPlaybackParameters.ParametersPresents = Garvevik.Common.AudioPlaybackParameterPresence.None;
                            device.SetAudioPlaybackParameters(hdmiAudioPlaybackParameters);
                        }
                        else
                        {
                            remoteCallResult = result;
                        }
                    }
                    catch (System.Web.Services.Protocols.SoapException ex)
                    {
                        // Remote communication issue related to .NET web service call
                        Log.Warn("Device set audio playback parameters: soap exception occurred", ex);
                        remoteCallResult = Results.SoapError;
                    }
                    catch (RemotingException ex)
                    {
                        // Remote communication issue related to IPC
                        Log.Warn("Device set audio playback parameters: remoting exception occurred", ex);
                        remoteCallResult = Results.RemotingFailed;
                    }
                }

                if (!analogAudioPlaybackParameters.ParametersPresents.Equals(Garvevik.Common.AudioPlaybackParameterPresence.None))
                {
                    try
                    {
                        var result = remoteSupervisor.SetAudioPlaybackParameters(device.SerialNumber, analogAudioPlaybackParameters);
                        if (result.IsSuccess)
                        {
                            // Update the cached device info reference
                            analogAudioPlaybackParameters.ParametersPresents = Garvevik.Common.AudioPlaybackParameterPresence.None;
                            device.SetAudioPlaybackParameters(analogAudioPlaybackParameters);
                        }
                        else
                        {
                            remoteCallResult = result;
                        }
                    }
                    catch (System.Web.Services.Protocols.SoapException ex)
                    {
                        // Remote communication issue related to .NET web service call
                        Log.Warn("Device set audio playback parameters: soap exception occurred", ex);
                        remoteCallResult = Results.SoapError;
                    }
                    catch (RemotingException ex)
                    {
                        // Remote communication issue related to IPC
                        Log.Warn("Device set audio playback parameters: remoting exception occurred", ex);
                        remoteCallResult = Results.RemotingFailed;
                    }
                }

                if (!hdmiDisplayParameters.ParametersPresents.Equals(Garvevik.Common.PresentDisplayParameters.None))
                {
                    try
                    {
                        // NbPort marks a display parameter set that belongs to no real output. Its
                        // flags are cleared without contacting the device, so it does not stay
                        // dirty forever.
                        if (hdmiDisplayParameters.Port != Garvevik.Common.GarvevikTypes.VideoOutPort.NbPort)
                        {
                            var result = remoteSupervisor.SetDisplayParameters(device.SerialNumber, hdmiDisplayParameters);
                            if (result.IsSuccess)
                            {
                                hdmiDisplayParameters.ParametersPresents = Garvevik.Common.PresentDisplayParameters.None;
                            }
                            else
                            {
                                remoteCallResult = result;
                            }
                            // Update the cached device info reference
                            device.SetDisplayParameters(hdmiDisplayParameters);
                        }
                        else
                        {
                            // Clear unused port parameters from dirty list.
                            hdmiDisplayParameters.ParametersPresents = Garvevik.Common.PresentDisplayParameters.None;
                        }
                    }
                    catch (System.Web.Services.Protocols.SoapException ex)
                    {
                        // Remote communication issue related to .NET web service call
                        Log.Warn("Device display parameters: soap exception occurred", ex);
                        remoteCallResult = Results.SoapError;
                    }
                    catch (RemotingException ex)
                    {
                        // Remote communication issue related to IPC
                        Log.Warn("Device display parameters: remoting exception occurred", ex);
                        remoteCallResult = Results.RemotingFailed;
                    }
                }

                if (!vgaDisplayParameters.ParametersPresents.Equals(Garvevik.Common.PresentDisplayParameters.None))
                {
                    try
                    {
                        // Same port check for the VGA group. A decoder's parameter object may
                        // carry a VGA group that refers to no port.
                        if (vgaDisplayParameters.Port != Garvevik.Common.GarvevikTypes.VideoOutPort.NbPort)
                        {
                            var result = remoteSupervisor.SetDisplayParameters(device.SerialNumber, vgaDisplayParameters);
                            if (result.IsSuccess)
                            {
                                vgaDisplayParameters.ParametersPresents = Garvevik.Common.PresentDisplayParameters.None;
                            }
                            else
                            {
                                remoteCallResult = result;
                            }
                            // Update the cached device info reference
                            device.SetDisplayParameters(vgaDisplayParameters);
                        }
                        else
                        {
                            // Clear unused port parameters from dirty list.
                            vgaDisplayParameters.ParametersPresents = Garvevik.Common.PresentDisplayParameters.None;
                        }
                    }
                    catch (System.Web.Services.Protocols.SoapException ex)
                    {
                        // Remote communication issue related to .NET web service call
                        Log.Warn("Device display parameters: soap exception occurred", ex);
                        remoteCallResult = Results.SoapError;
                    }
                    catch (RemotingException ex)
                    {
                        // Remote communication issue related to IPC
                        Log.Warn("Device display parameters: remoting exception occurred", ex);
                        remoteCallResult = Results.RemotingFailed;
                    }
                }

                // The friendly name is a single value with a dirty bit. It is sent whole whenever
                // the bit is set.
                if (friendlyNameParams.IsDirty)
                {
                    try
                    {
                        var result = remoteSupervisor.SetFriendlyName(device.SerialNumber, friendlyNameParams.FriendlyName);
                        if (result.IsSuccess)
                        {
                            friendlyNameParams.IsDirty = false;
                        }
                        else
                        {
                            remoteCallResult = result;
                        }
                        // Update the cached device info reference
                        device.SetFriendlyName(friendlyNameParams);
                    }
                    catch (System.Web.Services.Protocols.SoapException ex)
                    {
                        // Remote communication issue related to .NET web service call
                        Log.Warn("Set friendly name parameters: soap exception occurred", ex);
                        remoteCallResult = Results.SoapError;
                    }
                    catch (RemotingException ex)
                    {
                        // Remote communication issue related to IPC
                        Log.Warn("Set friendly name parameters: remoting exception occurred", ex);
                        remoteCallResult = Results.RemotingFailed;
                    }
                }

                // The whole dictionary is sent as soon as any entry is dirty, and the loop then
                // ends through the break, whether or not the call succeeded. If the call throws,
                // the loop goes on and sends the whole dictionary again for the next dirty entry.
                foreach (var netInfo in netInfoDict)
                {
                    if (netInfo.Value.IsDirty)
                    {
                        try
                        {
                            var result = remoteSupervisor.SetNetworkInfo(device.SerialNumber, netInfoDict);
                            if (result.IsSuccess)
                            {
                                // Update the cached device info reference
                                device.SetNetworkInterfacesParameters(netInfoDict);

                                // Accepted network settings suppress the stream restart below.
                                restartStreaming = true;
                            }
                            else
                            {
                                remoteCallResult = result;
                            }
                            break;
                        }
                        catch (System.Web.Services.Protocols.SoapException ex)
                        {
                            // Remote communication issue related to .NET web service call
                            Log.Warn("Network info data parameters: soap exception occurred", ex);
                            remoteCallResult = Results.SoapError;
                        }
                        catch (RemotingException ex)
                        {
                            // Remote communication issue related to IPC
                            Log.Warn("Network info data parameters: remoting exception occurred", ex);
                            remoteCallResult = Results.RemotingFailed;
                        }
                    }
                }
            }

            // Restarts only a device that was streaming before and whose network settings did not
            // change. Example: an encoder that was Encoding, with only its friendly name changed,
            // is stopped, renamed and started again.
            if (wasStreaming && !restartStreaming)
            {
                Result restartActionResult;
                    
                if (decoder != null)
                {
                    restartActionResult = Start(decoder);
                    if (!restartActionResult.IsSuccess)
                    {
                        remoteCallResult = restartActionResult;
                    }
                }
                if (encoder != null)
                {
                    restartActionResult = Start(encoder);
                    if (!restartActionResult.IsSuccess)
                    {
                        remoteCallResult = restartActionResult;
                    }
                }
            }

            // Worked example: an encoder is streaming and its encoding parameters and friendly
            // name are dirty. Stop succeeds, SetEncodingParameters returns failure X,
            // SetFriendlyName and Start succeed, so X is returned. If Start had also failed, its
            // failure would be returned instead. If Stop had failed, Stop's result would be
            // returned.
            return stopActionResult.IsSuccess ? remoteCallResult : stopActionResult;
        }

        internal Result Reboot(GarvevikDevice device)
        {
            // Unlike the other commands, this call catches nothing. Remoting or SOAP exceptions
            // reach the caller, and a failed registration leaves remoteSupervisor null.
            return remoteSupervisor.Reboot(device.SerialNumber);
        }
		#endregion

		#region Private members
		// This code utilizes a Timer to asynchronously process the exception that was thrown on a
		// background thread (which did not originate in Core's code, but rather in the Windows service).
		
		// See: http://stackoverflow.com/questions/4686166/rethrow-exception-on-ui-thread-in-endinvoke
		private static void DeferredRethrow(object exceptionToRethrow)
		{
			// Runs as a one-shot Timer callback, so the exception is thrown on a thread-pool
			// thread of this process as an unhandled exception. It does not return to the service
			// call that delivered the event. The state object is cast back to Exception before
			// being wrapped.
			throw new DeferredException(exceptionToRethrow as Exception);
		}

		// For encoders, a discovery state of UpnpOnly means (to Core) that the device can neither be accessed via
		// HTTP and nor via DCS-IP.  If the encoder isn't online on the network at all, then the encoder will be
		// removed from Service's device discovery list so that Core does not know about it at all.
		private static DeviceAccessibility GetAccessibilityFromDiscoveryState(DeviceDiscoveryState state)
		{
			// Maps each discovery state onto the accessibility shown to callers. For example,
			// Online becomes Accessible, while TimedOut, and any state not listed here such as
			// Removed, become Lost.
			switch (state)
			{
				case DeviceDiscoveryState.Online:
					return DeviceAccessibility.Accessible;
				case DeviceDiscoveryState.AccessDenied:
					return DeviceAccessibility.AccessDenied;
				case DeviceDiscoveryState.UpnpOnly:
					return DeviceAccessibility.UpnpOnly;
				default:
					// Any other state (e.g. TimedOut) is treated as lost
					return DeviceAccessibility.Lost;
			}
		}

		/// <summary>
		/// Runs only for explicit disposal. Unregistering and clearing the static reference both
		/// happen under the singleton lock, so the next UniqueInstance access creates a new,
		/// freshly registered instance.
		/// </summary>
		private void Dispose(bool disposing)
		{
			if (disposing)
			{
				lock (instanceSyncLock)
				{
					UnregisterWithService();
					uniqueInstance = null;
				}
			}
		}

		// Object performs the required initialization necessary to communicate with the Web service.  This involves
		// two operations: (1) establishing a remote connection between this process and the Windows service, and (2)
		// registering our event handlers to receive notifications from events raised in the Windows service.  
		private bool RegisterWithService()
		{
			// See: http://msdn.microsoft.com/en-us/library/bb397899.aspx

			if (remoteSupervisor != null) return true;
			// Cleared before any step can fail, so every early return leaves Initialized false.
			successfulInit = false;

			///////////////////////////////////////////
			// Registration for server-side events
			///////////////////////////////////////////
			
			SecurityIdentifier clientsSID = new SecurityIdentifier(WellKnownSidType.WorldSid, null); 
			// The world SID is translated into the local account name that the channel's
			// authorizedGroup property expects. The resulting name depends on the Windows display
			// language.
			NTAccount workgroupEveryone = clientsSID.Translate(typeof(NTAccount)) as NTAccount;

			// NOTE: To be used in the LAN, the Remoting system must use some form of IP-based (TCP or HTTPS) transport.
			 
			Guid uniqueId = Guid.NewGuid();
			// Fixed address of the service's own IPC server channel and published object. This
			// process's listening port is separate and is named below.
			string targetUri = "ipc://DeviceSupervisorChannel/DeviceSupervisor.rem";
			// A new GUID per registration gives each client process its own listening port name,
			// so several processes, or a re-created instance, do not collide on the same pipe.
			string portName = "DeviceSupervisorChannel." + uniqueId.ToString(); //Dynamic port name for ConnectionRequest

			//http://stackoverflow.com/questions/499564/create-an-ipc-channel-in-c-sharp-and-make-it-secure
			//http://stackoverflow.com/questions/825220/how-to-access-ipcchannel-by-a-client

            Dictionary<string, string> properties = new Dictionary<string, string>();

            properties.Add("authorizedGroup", workgroupEveryone.Value);
            properties.Add("portName", portName);
            properties.Add("name", "DeviceSupervisorEventsChannel");
            properties.Add("exclusiveAddressUse", "false");
            // Full deserialization is required for .NET remoting callbacks: the service has to
            // send delegate and object references back to this process to raise its events here.
            properties.Add("typeFilterLevel", TypeFilterLevel.Full.ToString());
            
            var serverProvider = new BinaryServerFormatterSinkProvider();
            var clientProvider = new BinaryClientFormatterSinkProvider();
            // The explicit server sink provider handles the incoming callback messages on this
            // channel, so it is given the same Full level as the property.
            serverProvider.TypeFilterLevel = System.Runtime.Serialization.Formatters.TypeFilterLevel.Full;

            // The channel name is fixed, so this check keeps a second registration in the same
            // process from failing. When the channel already exists, registeredChannel stays null
            // and this instance will not unregister it.
            if (ChannelServices.GetChannel("DeviceSupervisorEventsChannel") == null)
            {
                registeredChannel = new IpcChannel(properties, clientProvider, serverProvider);

                try
                {
                    ChannelServices.RegisterChannel(registeredChannel, false);
                }
                catch (RemotingException)
                {
                    // Core instance already exists, so skip registration.
                }
            }

            // GetObject only builds a proxy for the URI and does not contact the service yet. A
            // missing service first shows up when Instance is read below.
            IDeviceSupervisorFactory factory = (IDeviceSupervisorFactory)Activator.GetObject(
                typeof(IDeviceSupervisorFactory), targetUri);
            if (factory != null)
            {
                try
                {
                    // We have requested a singleton instance for remote access by clients.  The underlying
                    // .NET remoting service is responsible for creating the object if it does not exist and
                    // keeping a lease on it.  Remote clients need only ask for it.
                    remoteSupervisor = factory.Instance;

                }
                catch (RemotingException ex)
                {
                    Log.Warn("RegisterWithService: remoting exception occurred", ex);
                    // Returning here leaves successfulInit false and remoteSupervisor null, so the
                    // constructor skips loading the device list.
                    return false;
                }
            }

            try
            {
                if (remoteSupervisor != null)
                {
                    // In each pair, the local relay handler is attached before the remote
                    // subscription is made. An event the service raises right after subscribing
                    // then already has a handler to reach in this class.
                    serverEvents.DeviceDiscoveryChanged += new EventHandler<DeviceDiscoveryStateEventArgs>(DeviceDiscoveryChangedHandler);
                    remoteSupervisor.DeviceDiscoveryChanged += new EventHandler<DeviceDiscoveryStateEventArgs>(serverEvents.DeviceDiscoveryChangedEventHandler);

                    serverEvents.AuditEntriesReceived += new EventHandler<AuditEntriesEventArgs>(AuditEntriesReceivedHandler);
                    remoteSupervisor.AuditEntryReceived += new EventHandler<AuditEntriesEventArgs>(serverEvents.AuditEntriesReceivedEventHandler);

                    serverEvents.StatEntriesReceived += new EventHandler<AuditEntriesEventArgs>(StatEntriesReceivedHandler);
                    remoteSupervisor.StatEntryReceived += new EventHandler<AuditEntriesEventArgs>(serverEvents.StatEntriesReceivedEventHandler); 

                    Log.Info("Connection to ValtaNix service established.");
                    // Set only after all three event pairs were subscribed. A RemotingException
                    // part-way through leaves it false even though remoteSupervisor is already
                    // set.
                    successfulInit = true;
                }
            }
            catch (RemotingException ex)
            {
                Log.Error("Core failed to connect to the Windows service", ex);
            }

			// Returns false both when the factory call failed and when subscribing to events
			// failed.
			return successfulInit;
		}

		private void UnregisterWithService()
		{
            // Let's dispose of the event handlers so clients of them (in this process) don't leak.
            try
            {
                // Each handler is removed with a new delegate instance, which matches the one
                // added because delegate equality compares target and method.
                if (remoteSupervisor != null && serverEvents != null)
                {
                    remoteSupervisor.DeviceDiscoveryChanged -= new EventHandler<DeviceDiscoveryStateEventArgs>(serverEvents.DeviceDiscoveryChangedEventHandler);
                    serverEvents.DeviceDiscoveryChanged -= new EventHandler<DeviceDiscoveryStateEventArgs>(DeviceDiscoveryChangedHandler);

                    remoteSupervisor.AuditEntryReceived -= new EventHandler<AuditEntriesEventArgs>(serverEvents.AuditEntriesReceivedEventHandler);
                    serverEvents.AuditEntriesReceived -= new EventHandler<AuditEntriesEventArgs>(AuditEntriesReceivedHandler);

                    remoteSupervisor.StatEntryReceived -= new EventHandler<AuditEntriesEventArgs>(serverEvents.StatEntriesReceivedEventHandler);
                    serverEvents.StatEntriesReceived -= new EventHandler<AuditEntriesEventArgs>(StatEntriesReceivedHandler);

                    if (registeredChannel != null)
                    {
                        // The channel is removed only when the service proxy and relay exist and
                        // this instance created the channel itself.
                        ChannelServices.UnregisterChannel(registeredChannel);
                    }
                }
            }
            catch (RemotingException ex)
            {
                Log.Error("Core shutdown failed to unregister all windows service handlers.", ex);
            }

            // Cleared even after a failure, so Initialized reports false once disposal has been
            // attempted.
            successfulInit = false;
		}

		/// <summary>
		/// Asks the service once for every device it knows and starts one background task per
		/// device. Each task adds the model to the list and queries the device over the network.
		/// This method does not wait for the tasks. Completion is reported through the progress and
		/// completion events as the tasks finish.
		/// </summary>
		private void PopulateDeviceList()
		{
			DateTime startPopulateDeviceLisT = DateTime.Now;
			// This remote call is not wrapped in a catch, so a failure here propagates out of the
			// constructor.
			var discoveredDevices = remoteSupervisor.Devices;

			// Fixed before any task starts, so every task compares against the final total. With
			// an empty list no task is queued, and neither event is raised from here.
			numDevicesToPopulate = discoveredDevices.Count;
			numDevicesPopulated = 0;

			foreach (var localInfo in discoveredDevices)
			{
				// The loop variable is captured by the lambda. A foreach variable is a fresh
				// variable on each iteration in C# 5 and later, so each task sees its own device
				// info.
				Task.Factory.StartNew(() =>
				{
					GarvevikDevice device = null;

					try
					{
						// The per-serial lock is taken before the existence check, so a discovery
						// event for the same device waits until this task has added and queried
						// it, or the reverse.
						queuedLocksBySerial.Enter(localInfo.SerialNumber);

						lock (devicesSyncLock)
						{
							// A discovery event may already have added this serial before the task
							// ran. The task then skips it and does not raise DeviceAdded a second
							// time.
							bool alreadyFoundDevice = devices.Exists(d => d.SerialNumber == localInfo.SerialNumber);
							if (!alreadyFoundDevice)
							{
								device = CreateNewDevice(localInfo);
								if (device != null)
								{
									Log.DebugFormat("PopulateDeviceList: Adding device {0} to the Core device list as {1}", device.SerialNumber,  device.Accessibility);
									devices.Add(device);
								}
							}
						}

						if (device != null)
						{
							Log.InfoFormat("[Discovery] Device known at Core startup: {0} ({1}) - beginning queries...", localInfo.SerialNumber, localInfo.DiscoveryState);
							DateTime now = DateTime.Now;

							// We need to refresh the device's accessibility here since this code
							// occurs on a background thread - and we need to load info from the device over the network.
							UpdateModelFromDevice(device, localInfo);

							Log.InfoFormat("[Discovery] Device known at Core startup: {0} - queries completed in {1} seconds", localInfo.SerialNumber, (DateTime.Now - now).TotalSeconds);
						}
					}
					finally
					{
						// The serial lock is released in finally, so an exception during the
						// queries still lets later events for this device proceed.
						queuedLocksBySerial.Exit(localInfo.SerialNumber);
					}

					// Device being null means the device already exists in the device list, so no DeviceAdded event is needed.
					// Also, do not attempt to invoke the DeviceAdded event until the call to our local UpdateModelFromDevice is complete above.
					if (device != null)
					{
						OnDeviceAdded(device);
					}

					// Counted whether or not the device was newly added. Example: with four
					// devices, one of them already present, the tasks still report progress counts
					// 1 through 4 and the fourth raises completion.
					int progressCount = Interlocked.Increment(ref numDevicesPopulated);
					OnInitialDeviceListProgressed(progressCount, numDevicesToPopulate);
						
					if (progressCount == numDevicesToPopulate)
					{
						OnInitialDeviceListCompleted();
					}
				});
			}

			// Measures only the time to fetch the list and queue the tasks, not the per-device
			// queries, which continue in the background.
			Log.InfoFormat("[Discovery] Core device list populated in {0} seconds.", (DateTime.Now - startPopulateDeviceLisT).TotalSeconds);
		}

		/// <summary>
		/// Chooses the model class from the reported type and stamps it with accessibility and
		/// address. Any other type is logged and yields null, which every caller treats as "do not
		/// add".
		/// </summary>
		private GarvevikDevice CreateNewDevice(BasicDeviceInfo info)
		{
			GarvevikDevice result = null;

			switch (info.DeviceType)
			{
				case DeviceType.Encoder:
					// The model receives this monitor so its own start and stop requests can come
					// back through the internal Start, Stop and Apply methods.
					result = new GarvevikEncoder(info.SerialNumber, this);
					break;

				case DeviceType.Decoder:
					result = new GarvevikDecoder(info.SerialNumber, this);
					break;

				default:
					Log.Error("Unsupported device type: " + info.DeviceType);
					break;
			}

			if (result != null)
			{
				UpdateModelFromBasicInfo(result, info);
			}

			return result;
		}

		private void UpdateModelFromBasicInfo(GarvevikDevice device, BasicDeviceInfo basicInfo)
		{
			// Accessibility is derived from the discovery state. For example, an UpnpOnly state
			// produces UpnpOnly accessibility, and a TimedOut state produces Lost.
			var deviceAccessibility = GetAccessibilityFromDiscoveryState(basicInfo.DiscoveryState);
			device.SetAccessibility(deviceAccessibility);

			device.SetIPAddress(basicInfo.Address);
		}

		/// <summary>
		/// Refreshes a model from the network in two stages. First, one combined query returns info
		/// and parameters. If that does not succeed, PopulateDeviceInfo falls back to individual
		/// queries. Devices that are not reachable through their web service get only the basic
		/// info update and the accessibility event.
		/// </summary>
		private void UpdateModelFromDevice(GarvevikDevice device, BasicDeviceInfo basicInfo)
		{
			UpdateModelFromBasicInfo(device, basicInfo);
			// The accessibility event is raised before any network query, so subscribers learn of
			// the new state even when the later queries fail.
			OnDeviceAccessibilityChanged(device);

			if (basicInfo.IsWebServiceAccessible)
			{
				// Starts as a failure so that a caught exception, which never assigns a result,
				// still leads to the fallback below.
				Result result = Results.OperationFailed;
                try
				{
					if (basicInfo.DeviceType == DeviceType.Decoder)
					{
						// Did we discover a decoder or an encoder?
						Garvevik.Decoder.Common.AllInfo decoderInfo;
						Garvevik.Decoder.Common.AllParameters decoderParam;

						result = remoteSupervisor.GetDecodingInfoAndParameters(basicInfo.SerialNumber, out decoderInfo, out decoderParam);
						if (result.IsSuccess)
						{
							var decoder = device as GarvevikDecoder;

							device.SetFirmwareRevision(decoderInfo.GeneralInfo.FirmwareRevision);
							OnDeviceFirmwareRevisionRetrieved(device);

							decoder.SetState(CoreTypeConverter.FromServiceDecoderState(decoderInfo.DecodingInfo.State));
							// Events for firmware, state and friendly name are raised as they are
							// set. The display, audio, network and decoding parameters that follow
							// are cached without events.
							OnDecoderStateChanged(decoder, decoder.State);

							var friendlyNameParameters = new FriendlyNameParameter(decoderParam.FriendlyName);
							device.SetFriendlyName(friendlyNameParameters);
							OnFriendlyNameChanged(device, friendlyNameParameters);

							device.SetDisplayParameters(decoderParam.HdmiDisplayParam);
							device.SetAudioPlaybackParameters(decoderParam.HdmiAudioPlayback);
							device.SetAudioPlaybackParameters(decoderParam.AnalogAudioPlayback);
							device.SetNetworkInterfacesParameters(decoderParam.ConvertNetworkInterfacesToDictionary());
							decoder.SetDecodingParameters(decoderParam.DecodingParameters);
						}
					}
					else if (basicInfo.DeviceType == DeviceType.Encoder)
					{
						Garvevik.Encoder.Common.AllInfo encoderInfo;
						Garvevik.Encoder.Common.AllParameters encoderParam;

						result = remoteSupervisor.GetEncodingInfoAndParameters(basicInfo.SerialNumber, out encoderInfo, out encoderParam);
						if (result.IsSuccess)
						{
							var encoder = device as GarvevikEncoder;

							device.SetFirmwareRevision(encoderInfo.GeneralInfo.FirmwareRevision);
							OnDeviceFirmwareRevisionRetrieved(device);

							encoder.SetState(CoreTypeConverter.FromServiceEncoderState(encoderInfo.EncodingInfo.State));
							encoder.SetStreamAddress(encoderInfo.EncodingInfo.StreamAddress);
							// The stream address is set before the state event, so handlers that
							// read the encoder see both new values together.
							OnEncoderStateChanged(encoder, encoder.State);						   

							// Frame sizes and rates are cast to int. If the source rate carries a
							// fraction, the cast drops it, so 59.94 becomes 59.
							var videoMode = new VideoMode(
								new Size((int)encoderInfo.VideoInputMode.FrameSize.Width, (int)encoderInfo.VideoInputMode.FrameSize.Height),
								(int)encoderInfo.VideoInputMode.FrameRate,
								encoderInfo.VideoInputMode.Interlaced);
							var videoInputInfo = new VideoInputInfo(encoderInfo.VideoInputDetected, videoMode);
							encoder.SetVideoInputInfo(videoInputInfo);
							OnVideoInputInfoChanged(encoder, videoInputInfo);

							var friendlyNameParameters = new FriendlyNameParameter(encoderParam.FriendlyName);
							device.SetFriendlyName(friendlyNameParameters);
							OnFriendlyNameChanged(device, friendlyNameParameters);

							device.SetDisplayParameters(encoderParam.HdmiDisplayParam);
							device.SetDisplayParameters(encoderParam.VgaDisplayParam);
							device.SetAudioPlaybackParameters(encoderParam.HdmiAudioPlayback);
							device.SetAudioPlaybackParameters(encoderParam.AnalogAudioPlayback);
							device.SetNetworkInterfacesParameters(encoderParam.ConvertNetworkInterfacesToDictionary());
							encoder.SetEncodingParameters(encoderParam.EncodingParameters);
							encoder.SetAudioCaptureParameters(encoderParam.AudioCaptureParameters);
							encoder.SetVideoCaptureParameters(encoderParam.VideoCaptureParameters);
							encoder.SetPassThroughModeParameter(new PassThroughModeParameter(encoderParam.PassThroughModeEnabled));
						}
					}
				}
				catch (System.Web.Services.Protocols.SoapException ex)
				{
					// Remote communication issue related to .NET web service call
					Log.Warn("UpdateDeviceAccessInfo: soap exception occurred", ex);
				}
				catch (RemotingException ex)
				{
					// Remote communication issue related to IPC
					Log.Warn("UpdateDeviceAccessInfo: remoting exception occurred", ex);
				}
				catch (System.Net.WebException ex)
				{
					// The network was down, or the device was not found.
					Log.Warn("UpdateDeviceAccessInfo: web exception occurred", ex);
				}

				if (!result.IsSuccess)
				{
					// Any non-success, including one left by a caught SOAP, remoting or web
					// exception, triggers the slower per-item queries.
					PopulateDeviceInfo(device, basicInfo);
				}
			}
		}

		/// <summary>
		/// Fallback when the combined query fails. It asks for general info, the state, the
		/// encoder's capture info and the friendly name one at a time, then loads the parameter
		/// groups. Each step that fails is skipped without stopping the others, except that an
		/// exception ends the whole method.
		/// </summary>
		private void PopulateDeviceInfo(GarvevikDevice device, BasicDeviceInfo basicInfo)
		{
			Garvevik.Common.GeneralInfo generalInfo = new Garvevik.Common.GeneralInfo();
			try
			{
				if (remoteSupervisor.GetDeviceInfo(basicInfo.SerialNumber, out generalInfo).IsSuccess)
				{
					device.SetFirmwareRevision(generalInfo.FirmwareRevision);
					OnDeviceFirmwareRevisionRetrieved(device);
					
					// The branch follows the type the device reports about itself. The model is
					// still checked with a cast, so a mismatch between that type and the model
					// class skips the state query.
					switch (generalInfo.DeviceType)
					{
						case Garvevik.Common.DeviceType.Decoder:
							GarvevikDecoder decoder = device as GarvevikDecoder;
							Garvevik.Decoder.Common.DecodingInfo decodingInfo;
							if (decoder != null && remoteSupervisor.GetDecodingInfo(basicInfo.SerialNumber, out decodingInfo).IsSuccess)
							{
								decoder.SetState(CoreTypeConverter.FromServiceDecoderState(decodingInfo.State));
								OnDecoderStateChanged(decoder, decoder.State);
							}
							break;

						case Garvevik.Common.DeviceType.Encoder:
							GarvevikEncoder encoder = device as GarvevikEncoder;
							if (encoder != null)
							{
								Garvevik.Encoder.Common.EncodingInfo encodingInfo;
								if (remoteSupervisor.GetEncodingInfo(basicInfo.SerialNumber, out encodingInfo).IsSuccess)
								{
									// Guards against the service reporting success with no data.
									// The state and address are then left unchanged.
									if (encodingInfo != null)
									{
										encoder.SetState(CoreTypeConverter.FromServiceEncoderState(encodingInfo.State));
										encoder.SetStreamAddress(encodingInfo.StreamAddress);
										OnEncoderStateChanged(encoder, encoder.State);
									}
								}

								bool signalPresent = false;
								bool interlaced = false;
								Garvevik.Common.GarvevikTypes.VideoMode inputVideoMode = new Garvevik.Common.GarvevikTypes.VideoMode();
								Garvevik.Common.GarvevikTypes.AudioCaptureParam audioParam = new Garvevik.Common.GarvevikTypes.AudioCaptureParam();
								if (remoteSupervisor.GetCaptureInfo(basicInfo.SerialNumber, out signalPresent, out inputVideoMode, out interlaced, out audioParam).IsSuccess)
								{
									var videoMode = new VideoMode(
										new Size((int)inputVideoMode.FrameSize.Width, (int)inputVideoMode.FrameSize.Height),
										(int)inputVideoMode.FrameRate,
										inputVideoMode.Interlaced);
									var videoInputInfo = new VideoInputInfo(signalPresent, videoMode);
									encoder.SetVideoInputInfo(videoInputInfo);
									OnVideoInputInfoChanged(encoder, videoInputInfo);
								}
							}
							break;

						default:
							Log.Error("Unsupported device type: " + generalInfo.DeviceType);
							break;
					}
				}

			    string friendlyName;
				// Queried whether or not the general info call succeeded, so a device that fails
				// that call can still get its friendly name.
				if (remoteSupervisor.GetFriendlyName(basicInfo.SerialNumber, out friendlyName).IsSuccess)
				{
					var friendlyNameParameters = new FriendlyNameParameter(friendlyName);
					device.SetFriendlyName(friendlyNameParameters);
					OnFriendlyNameChanged(device, friendlyNameParameters);
				}

                // Runs after the info queries. A WebException thrown inside it is not caught there
                // and ends up in the WebException clause of this method.
                PopulateDeviceParameters(device, basicInfo);
			}
			catch (System.Web.Services.Protocols.SoapException ex)
			{
				// Remote communication issue related to .NET web service call
				Log.Warn("UpdateDeviceAccessInfo: soap exception occurred", ex);
			}
			catch (RemotingException ex)
			{
				// Remote communication issue related to IPC
				Log.Warn("UpdateDeviceAccessInfo: remoting exception occurred", ex);
			}
			catch (System.Net.WebException ex)
			{
				// The network was down, or the device was not found.
				Log.Warn("UpdateDeviceAccessInfo: web exception occurred", ex);
			}
		}

        private void PopulateDeviceParameters(GarvevikDevice device, BasicDeviceInfo basicInfo)
        {
            // Loads each parameter group with its own call and caches only those that succeed. No
            // change events are raised, unlike the info queries in the caller.
            if (basicInfo.IsWebServiceAccessible)
            {
                try
                {
                    var hdmiDisplayParameters = new Garvevik.Common.DisplayParameters();
                    if (remoteSupervisor.GetDisplayParameters(basicInfo.SerialNumber, Garvevik.Common.GarvevikTypes.VideoOutPort.Hdmi, ref hdmiDisplayParameters).IsSuccess)
                    {
                        device.SetDisplayParameters(hdmiDisplayParameters);
                    }

                    // VGA output is queried only for encoders. Decoders have just the HDMI display
                    // parameters.
                    if (device is GarvevikEncoder)
                    {
                        var vgaDisplayParameters = new Garvevik.Common.DisplayParameters();
                        if (remoteSupervisor.GetDisplayParameters(basicInfo.SerialNumber, Garvevik.Common.GarvevikTypes.VideoOutPort.Vga, ref vgaDisplayParameters).IsSuccess)
                        {
                            device.SetDisplayParameters(vgaDisplayParameters);
                        }
                    }
                

                    var hdmiAudio = new Garvevik.Common.AudioPlaybackParameters();
				    if (remoteSupervisor.GetAudioPlaybackParameters(basicInfo.SerialNumber, Garvevik.Common.GarvevikTypes.AudioOutPort.AudioHdmi, ref hdmiAudio).IsSuccess)
				    {
                        device.SetAudioPlaybackParameters(hdmiAudio);
				    }
                    var analogAudio = new Garvevik.Common.AudioPlaybackParameters();
				    if (remoteSupervisor.GetAudioPlaybackParameters(basicInfo.SerialNumber, Garvevik.Common.GarvevikTypes.AudioOutPort.AudioAnalog, ref analogAudio).IsSuccess)
				    {
                        device.SetAudioPlaybackParameters(analogAudio);
				    }

				    Dictionary<string, Garvevik.Common.NetworkInfoData> networkInfo;
				    if (remoteSupervisor.GetNetworkInfo(basicInfo.SerialNumber, out networkInfo).IsSuccess)
				    {
                        device.SetNetworkInterfacesParameters(networkInfo);
				    }

					Garvevik.Common.GeneralInfo generalInfo = new Garvevik.Common.GeneralInfo();
					
					// General info is requested again here, because the type switch below depends
					// on it and this method does not receive the caller's copy.
					if (remoteSupervisor.GetDeviceInfo(basicInfo.SerialNumber, out generalInfo).IsSuccess)
					{
						switch (generalInfo.DeviceType)
						{
							case Garvevik.Common.DeviceType.Decoder:
								GarvevikDecoder decoder = device as GarvevikDecoder;
                                Garvevik.Decoder.Common.DecodingParameters decodingParameters;
								if (decoder != null && remoteSupervisor.GetDecodingParameters(basicInfo.SerialNumber, out decodingParameters).IsSuccess)
								{
                                    decoder.SetDecodingParameters(decodingParameters);
								}
								break;

							case Garvevik.Common.DeviceType.Encoder:
								GarvevikEncoder encoder = device as GarvevikEncoder;
								if (encoder != null)
								{
                                    Garvevik.Encoder.Common.EncodingParameters encodingParameters;
                                    if (remoteSupervisor.GetEncodingParameters(basicInfo.SerialNumber, out encodingParameters).IsSuccess)
                                    {
                                        encoder.SetEncodingParameters(encodingParameters);
                                    }

                                    Garvevik.Encoder.Common.AudioCaptureParameters audioCapture = new Garvevik.Encoder.Common.AudioCaptureParameters();
                                    if (remoteSupervisor.GetAudioCaptureParameters(basicInfo.SerialNumber, ref audioCapture).IsSuccess)
                                    {
                                        encoder.SetAudioCaptureParameters(audioCapture);
                                    }

                                    Garvevik.Encoder.Common.VideoCaptureParameters videoCapture = new Garvevik.Encoder.Common.VideoCaptureParameters();
                                    if (remoteSupervisor.GetVideoCaptureParameters(basicInfo.SerialNumber, ref videoCapture).IsSuccess)
                                    {
                                        encoder.SetVideoCaptureParameters(videoCapture);
                                    }

									bool passThroughModeEnabled = false;
									if (remoteSupervisor.GetPassThroughMode(basicInfo.SerialNumber, out passThroughModeEnabled).IsSuccess)
									{
										var passThroughModeParameter = new PassThroughModeParameter(passThroughModeEnabled);
                                        encoder.SetPassThroughModeParameter(passThroughModeParameter);
									}
								}
								break;

							default:
								Log.Error("Unsupported device type: " + generalInfo.DeviceType);
								break;
						}
					}
                }
				catch (System.Web.Services.Protocols.SoapException ex)
				{
					// Remote communication issue related to .NET web service call
					Log.Warn("PopulateDeviceParameters: soap exception occurred", ex);
				}
				catch (RemotingException ex)
				{
					// Remote communication issue related to IPC
					Log.Warn("PopulateDeviceParameters: remoting exception occurred", ex);
				}
            }
        }

		//
		// ------------- HANDLERS -------------
		//

        private void AuditEntriesReceivedHandler(object sender, AuditEntriesEventArgs e)
        {
            try
            {
                // An empty batch is dropped. A non-empty batch is assumed to concern a single
                // device, identified by the serial in the first entry's header.
                if (e.EntryPairs.Count <= 0) // an empty audit entry indicates a Windows service termination and should be ignored
                {
                    return;
                }
            
                var unmanagedDevice = FindDeviceFromSerial(e.EntryPairs[0].Header.DeviceSerialNumber);
                // FindDeviceFromSerial returns the interface, and the dispatcher needs the
                // concrete model, so this cast also rejects entries of any other implementation.
                var device = unmanagedDevice as GarvevikDevice;
                if (device != null)
                {
                    DispatchAuditEntry(device, e.EntryPairs);
                }
                else
                {
                    Log.Warn("Receiving audit entries from a device not part of our known devices: " + e.EntryPairs[0].Header.DeviceSerialNumber);
                }
            }
            catch (Exception ex)
            {
                Log.Error("Exception thrown during processing of ValtaNix service's AuditEntriesReceived event - will be re-thrown outside the service's context.", ex);
                // Any exception is logged and then thrown again one second later on a timer
                // thread, instead of being thrown back into the remoting call that delivered the
                // event.
                new Timer(DeferredRethrow, ex, 1000, -1);
            }
        }

        /// <summary>
        /// Same flow as the audit handler, for the statistics stream. An unknown serial is ignored
        /// without a warning.
        /// </summary>
        private void StatEntriesReceivedHandler(object sender, AuditEntriesEventArgs e)
        {
            try
            {
                if (e.EntryPairs.Count <= 0) // an empty audit entry indicates a Windows service termination and should be ignored
                {
                    return;
                }

                var unmanagedDevice = FindDeviceFromSerial(e.EntryPairs[0].Header.DeviceSerialNumber);
                var device = unmanagedDevice as GarvevikDevice;
                if (device == null) return;

                DispatchAuditEntry(device, e.EntryPairs);
            }
            catch (Exception ex)
            {
                Log.Error("Exception thrown during processing of ValtaNix service's StatEntriesReceived event - will be re-thrown outside the service's context.", ex);
                new Timer(DeferredRethrow, ex, 1000, -1);
            }
        }
        
        /// <summary>
        /// Applies a batch of audit entries to one device in arrival order. Each entry's event id
        /// selects the payload type, the model setter and the event to raise. Entries whose payload
        /// has a different type, and encoder- or decoder-only entries sent for the other kind of
        /// device, are skipped. A later entry for the same setting overwrites an earlier one in the
        /// same batch.
        /// </summary>
        private void DispatchAuditEntry(GarvevikDevice device, ReadOnlyCollection<AuditEntryPair> pairs)
        {
            if (device == null || pairs.Count == 0) return;

            GarvevikEncoder encoderDevice = device as GarvevikEncoder;
            GarvevikDecoder decoderDevice = device as GarvevikDecoder;

            foreach (var pair in pairs)
            {
                switch (pair.Header.EventId)
                {
                    case Garvevik.Common.EventId.FriendlyName:
                        {
                            var audit = pair.EventData as Garvevik.Common.FriendlyNameAuditEntry;
                            if (audit != null)
                            {
                                var friendlyNameParameters = new FriendlyNameParameter(audit.NewFriendlyName);
                                device.SetFriendlyName(friendlyNameParameters);
                                OnFriendlyNameChanged(device, friendlyNameParameters);
                            }
                            break;
                        }

                    case Garvevik.Common.EventId.NetworkName:
                        {
                            var audit = pair.EventData as Garvevik.Common.NetworkNameAuditEntry;
                            if (audit != null)
                            {
                            }
                            break;
                        }

                    case Garvevik.Common.EventId.AuditEntryWatchdog:
                        {
                            var audit = pair.EventData as Garvevik.Common.WatchdogAuditEntry;
                            if (audit != null)
                            {
                            }
                            break;
                        }

                    case Garvevik.Common.EventId.MediaFileChanged:
                        {
                            var audit = pair.EventData as Garvevik.Common.MediaFileAuditEntry;
                            if (audit != null)
                            {
                            }
                            break;
                        }

                    case Garvevik.Common.EventId.Brightness:
                        {
                            var audit = pair.EventData as Garvevik.Common.BrightnessAuditEntry;
                            if (audit != null)
                            {
                            }
                            break;
                        }

                    case Garvevik.Common.EventId.Contrast:
                        {
                            var audit = pair.EventData as Garvevik.Common.ContrastAuditEntry;
                            if (audit != null)
                            {
                            }
                            break;
                        }

                    case Garvevik.Common.EventId.Hue:
                        {
                            var audit = pair.EventData as Garvevik.Common.HueAuditEntry;
                            if (audit != null)
                            {
                            }
                            break;
                        }

                    case Garvevik.Common.EventId.Saturation:
                        {
                            var audit = pair.EventData as Garvevik.Common.SaturationAuditEntry;
                            if (audit != null)
                            {
                            }
                            break;
                        }

                    case Garvevik.Common.EventId.AudioPlaybackParameters:
                        {
                            var audit = pair.EventData as Garvevik.Common.AudioPlaybackParametersAuditEntry;
                            if (audit != null)
                            {
                                // The playback parameters carry their own port, so the same setter
                                // and event handle both HDMI and analog output.
                                device.SetAudioPlaybackParameters(audit.Parameters);
                                OnAudioPlaybackParametersChanged(device, audit.Parameters);
                            }
                            break;
                        }

                    case Garvevik.Common.EventId.VideoOutput:
                        {
                            var audit = pair.EventData as Garvevik.Common.VideoOutputAuditEntry;
                            if (audit != null)
                            {
                            }
                            break;
                        }

                    case Garvevik.Common.EventId.DisplayParameters:
                        {
                            var audit = pair.EventData as Garvevik.Common.DisplayParametersAuditEntry;
                            if (audit != null)
                            {
                                device.SetDisplayParameters(audit.Parameters);
                                OnDisplayParametersChanged(device, audit.Parameters);
                            }
                            break;
                        }

                    case Garvevik.Common.EventId.EncodingState:
                        {
                            if (encoderDevice != null)
                            {
                                var audit = pair.EventData as Garvevik.Encoder.Common.EncodingStateAuditEntry;
                                if (audit != null)
                                {
                                    encoderDevice.SetState(CoreTypeConverter.FromServiceEncoderState(audit.State));
                                    // The state and stream address are both updated before the
                                    // event, so subscribers never see a new state paired with an
                                    // old address.
                                    encoderDevice.SetStreamAddress(audit.Address);

                                    OnEncoderStateChanged(encoderDevice, encoderDevice.State);
                                }
                            }
                            break;
                        }

                    case Garvevik.Common.EventId.AudioCaptureParameters:
                        {
                            if (encoderDevice != null)
                            {
                                var audit = pair.EventData as Garvevik.Encoder.Common.AudioCaptureParametersAuditEntry;
                                if (audit != null)
                                {
                                    encoderDevice.SetAudioCaptureParameters(audit.Parameters);
                                    OnAudioCaptureParametersChanged(encoderDevice, audit.Parameters);
                                }
                            }
                            break;
                        }

                    case Garvevik.Common.EventId.EncodingParameters:
                        {
                            if (encoderDevice != null)
                            {
                                var audit = pair.EventData as Garvevik.Encoder.Common.EncodingParametersAuditEntry;
                                if (audit != null)
                                {
                                    encoderDevice.SetEncodingParameters(audit.Parameters);
                                    OnEncodingParametersChanged(encoderDevice, audit.Parameters);
                                }
                            }
                            break;
                        }

                    case Garvevik.Common.EventId.VideoCaptureParameters:
                        {
                            if (encoderDevice != null)
                            {
                                var audit = pair.EventData as Garvevik.Encoder.Common.VideoCaptureParametersAuditEntry;
                                if (audit != null)
                                {
                                    encoderDevice.SetVideoCaptureParameters(audit.Parameters);
                                    OnVideoCaptureParametersChanged(encoderDevice, audit.Parameters);
                                }
                            }
                            break;
                        }

                    case Garvevik.Common.EventId.EncodingStatistics:
                        {
                            if (encoderDevice != null)
                            {
                                var audit = pair.EventData as Garvevik.Encoder.Common.EncodingStatisticsEntry;
                                if (audit != null)
                                {
                                    var encodingStatistics = new EncodingStatistics(audit.EncodingStats);
                                    // Each sample is added to the model, and the event carries the
                                    // recomputed average instead of the sample itself.
                                    encoderDevice.AddEncodingStatistics(encodingStatistics);
                                    OnEncodingStatisticsChanged(encoderDevice, encoderDevice.AverageEncodingStatistics);
                                }
                            }
                            break;
                        }

                    case Garvevik.Common.EventId.PassThroughMode:
                        {
                            if (encoderDevice != null)
                            {
                                var audit = pair.EventData as Garvevik.Encoder.Common.PassThroughModeAuditEntry;
                                if (audit != null)
                                {
                                    // Pass-through changes update the cache but raise no event,
                                    // since this class has no pass-through change event.
                                    var passThroughModeParameter = new PassThroughModeParameter(audit.NewPassThroughModeEnabled);
                                    encoderDevice.SetPassThroughModeParameter(passThroughModeParameter);
                                }
                            }
                            break;
                        }

                    case Garvevik.Common.EventId.InputVideoMode:
                        {
                            if (encoderDevice != null)
                            {
                                var audit = pair.EventData as Garvevik.Encoder.Common.InputVideoModeAuditEntry;
                                if (audit != null)
                                {
                                    // Same conversion as at startup: width, height and rate are
                                    // cast to int before building the video mode.
                                    var videoMode = new VideoMode(
                                        new Size((int)audit.InputVideoMode.FrameSize.Width, (int)audit.InputVideoMode.FrameSize.Height),
                                        (int)audit.InputVideoMode.FrameRate,
                                        audit.InputVideoMode.Interlaced);
                                    var videoInputInfo = new VideoInputInfo(audit.SignalPresent, videoMode);
                                    encoderDevice.SetVideoInputInfo(videoInputInfo);

                                    OnVideoInputInfoChanged(encoderDevice, videoInputInfo);
                                }
                            }
                            break;
                        }
                    
                    case Garvevik.Common.EventId.DecodingStatistics:
                        {
                            if (decoderDevice != null)
                            {
                                var audit = pair.EventData as Garvevik.Decoder.Common.DecodingStatisticsEntry;
                                if (audit != null)
                                {
                                    var decodingStatistics = new DecodingStatistics(audit.DecodingStats);
                                    // Decoder counterpart of the encoding statistics: the sample
                                    // is added and the running average is published.
                                    decoderDevice.AddDecodingStatistics(decodingStatistics);
                                    OnDecodingStatisticsChanged(decoderDevice, decoderDevice.AverageDecodingStatistics);
                                }
                            }
                            break;
                        }

                    case Garvevik.Common.EventId.DecodingState:
                        {
                            if (decoderDevice != null)
                            {
                                var audit = pair.EventData as Garvevik.Decoder.Common.DecodingStateAuditEntry;
                                if (audit != null)
                                {
                                    decoderDevice.SetState(CoreTypeConverter.FromServiceDecoderState(audit.State));
                                    OnDecoderStateChanged(decoderDevice, decoderDevice.State);
                                }
                            }
                            break;
                        }

                    case Garvevik.Common.EventId.DecodingParameters:
                        {
                            if (decoderDevice != null)
                            {
                                var audit = pair.EventData as Garvevik.Decoder.Common.DecodingParametersAuditEntry;
                                if (audit != null)
                                {
                                    decoderDevice.SetDecodingParameters(audit.Parameters);
                                    OnDecodingParametersChanged(decoderDevice, audit.Parameters);
                                }
                            }
                            break;
                        }

                    default:
                        break;
                }
            }
        }

		// Discovery event handler for the two cases of encoder and decoder devices, registered in
		// RegisterWithService().
		private void DeviceDiscoveryChangedHandler(object sender, DeviceDiscoveryStateEventArgs e)
		{
			try
			{
				// A discovery event without a serial number cannot be matched to a model. It is
				// used only to report a failed add, and is otherwise dropped.
				if (string.IsNullOrEmpty(e.Device.SerialNumber))
				{
					// This could be a failed PingDevice attempt, let's check...
					if (e.Device.DiscoveryState == DeviceDiscoveryState.AccessDenied)
					{
						OnDeviceAddFailed(e.Device.Address);
					}

					return;
				}

				try
				{
					Log.InfoFormat("[Discovery] Device discovery changed: {0} reports it state is now {1}.", e.Device.SerialNumber, e.State);
					// Serializes all discovery work for one serial with the startup tasks and with
					// other events for the same device. Events for different devices still run in
					// parallel.
					queuedLocksBySerial.Enter(e.Device.SerialNumber);
					Log.DebugFormat("[Discovery] Device discovery changed: {0} change to {1} is now being processed.", e.Device.SerialNumber, e.State);

					// Update our internal device list
					switch (e.State)
					{
						case DeviceDiscoveryState.AccessDenied:
						case DeviceDiscoveryState.Online:
						case DeviceDiscoveryState.UpnpOnly:
						{
							bool fireAddEvent = false;
							GarvevikDevice device = null;
							// The lookup and the insert happen under one lock hold, so two threads
							// cannot both miss the serial and add duplicates. FindDeviceFromSerial
							// takes the same lock again, which Monitor allows.
							lock (devicesSyncLock)
							{
								device = FindDeviceFromSerial(e.Device.SerialNumber) as GarvevikDevice;
								if (device == null)
								{
									device = CreateNewDevice(e.Device);
									if (device != null)
									{
										Log.DebugFormat("DeviceDiscoveryChangedHandler: Adding device {0} to the Core device list as {1}", device.SerialNumber, device.Accessibility);
										devices.Add(device);
										fireAddEvent = true;
									}
								}
							}

							if (device != null)
							{
								// Runs for both new and already-known devices, so a device that
								// comes back Online is queried again and its accessibility event
								// fires.
								UpdateModelFromDevice(device, e.Device);

								// Update database, possibly, with new device information -
								// Do not fire DeviceAdded event until AFTER the update above.
								if (fireAddEvent)
								{
									// Raised only for a newly created model and only after the
									// query above, so DeviceAdded handlers see loaded values.
									OnDeviceAdded(device);
								}
							}
							}

							break;

						// A timed-out device stays in the list, marked Lost, and its state is
						// reset to Initializing. A later Online event for the same serial then
						// refreshes it without raising DeviceAdded again.
						case DeviceDiscoveryState.TimedOut:
						{
							GarvevikDevice device = FindDeviceFromSerial(e.Device.SerialNumber) as GarvevikDevice;
							if (device != null)
							{
								device.SetAccessibility(DeviceAccessibility.Lost);
								OnDeviceAccessibilityChanged(device);

								var decoder = device as GarvevikDecoder;
								var encoder = device as GarvevikEncoder;
								// Only the matching kind's state is reset and announced. A model
								// of any other class gets only the accessibility change.
								if (decoder != null)
								{
									decoder.SetState(DecoderState.Initializing);
									OnDecoderStateChanged(decoder, decoder.State);
								}
								else if (encoder != null)
								{
									encoder.SetState(EncoderState.Initializing);
									OnEncoderStateChanged(encoder, encoder.State);
								}
							}
						}
							break;

						// Only a Removed event takes a model out of the list. DeviceRemoved is
						// raised after the lock is released, so handlers can read Devices without
						// blocking.
						case DeviceDiscoveryState.Removed:
						{
							GarvevikDevice device = FindDeviceFromSerial(e.Device.SerialNumber) as GarvevikDevice;
							if (device != null)
							{
								lock (devicesSyncLock)
								{
									devices.Remove(device);
								}
								OnDeviceRemoved(device);
							}
						}
							break;

						default:
							break;
					}

				}
				finally
				{
					Log.DebugFormat("[Discovery] Device discovery changed: {0} change to {1} processing complete.", e.Device.SerialNumber, e.State);
					// Released in finally so that an exception in any branch does not leave later
					// events for this serial waiting.
					queuedLocksBySerial.Exit(e.Device.SerialNumber);
				}
			}
			catch (Exception ex)
			{
				Log.Error("Exception thrown during processing of ValtaNix service's DeviceDiscoveryChanged event - will be re-thrown outside the service's context.", ex);
				// Same deferred rethrow as the audit handlers: the exception is thrown again one
				// second later on a timer thread rather than inside the service's event call.
				new Timer(DeferredRethrow, ex, 1000, -1);
            }
		}

        /// <summary>
        /// Holds one lock per serial number through Enter and Exit calls. Every Enter in this class
        /// is paired with an Exit in a finally block.
        /// </summary>
        QueuedLockDictionary<string> queuedLocksBySerial = new QueuedLockDictionary<string>();
		#endregion

		#region Event invokation helper methods
		private void OnDeviceAccessibilityChanged(GarvevikDevice device)
		{
			// The delegate is copied to a local variable before the null check, so a subscriber
			// removed on another thread between the check and the call cannot cause a null
			// invocation.
			EventHandler<DeviceAccessibilityChangedEventArgs> handler = DeviceAccessibilityChanged;
			if (handler != null)
			{
				// The event carries the accessibility read at the moment it is raised. Subscribers
				// run on the calling thread, which may be a startup task or a remoting thread.
				handler(this, new DeviceAccessibilityChangedEventArgs(device, device.Accessibility));
			}
		}
		
		private void OnDeviceAddFailed(IPAddress address)
		{
			EventHandler<IPAddressEventArgs> handler = DeviceAddFailed;
			if (handler != null)
			{
				// The address comes from the discovery event, because a failed add has no serial
				// number to identify the device.
				handler(this, new IPAddressEventArgs(address));
			}
		}

		private void OnDeviceAdded(IGarvevikDevice device)
		{
			EventHandler<DeviceEventArgs> handler = DeviceAdded;
			if (handler != null)
			{
				// Handlers run synchronously on the discovery or startup-task thread while the
				// per-serial lock is still held by the discovery handler, though not by the
				// startup tasks.
				handler(this, new DeviceEventArgs(device));
			}
		}

		private void OnDeviceRemoved(IGarvevikDevice device)
		{
			EventHandler<DeviceEventArgs> handler = DeviceRemoved;
			if (handler != null)
			{
				handler(this, new DeviceEventArgs(device));
			}
		}

		private void OnInitialDeviceListCompleted()
		{
			EventHandler<EventArgs> handler = InitialDeviceListCompleted;
			if (handler != null)
			{
				// Raised once, by the startup task whose increment reaches the total. The handler
				// may run on any thread-pool thread.
				handler(this, EventArgs.Empty);
			}
		}

		private void OnInitialDeviceListProgressed(int currentCount, int totalCount)
		{
			EventHandler<InitialDeviceListProgressEventArgs> handler = InitialDeviceListProgressed;
			if (handler != null)
			{
				// Counts arrive in increasing order per increment, but handlers on different
				// threads may see them out of order. For example, 3/5 can be delivered before 2/5.
				handler(this, new InitialDeviceListProgressEventArgs(currentCount, totalCount));
			}
		}

        private void OnAudioPlaybackParametersChanged(GarvevikDevice device, Garvevik.Common.AudioPlaybackParameters audioPlaybackParameters)
		{
			EventHandler<AudioPlaybackParametersChangedEventArgs> handler = AudioPlaybackParametersChanged;
			if (handler != null)
			{
				// The same event covers both playback ports. Handlers can tell HDMI from analog by
				// the port carried inside the parameters.
				handler(this, new AudioPlaybackParametersChangedEventArgs(device, audioPlaybackParameters));
			}
		}

        private void OnDisplayParametersChanged(GarvevikDevice device, Garvevik.Common.DisplayParameters displayParameters)
		{
			EventHandler<DisplayParametersChangedEventArgs> handler = DisplayParametersChanged;
			if (handler != null)
			{
				// Raised only from audit dispatch. HDMI and VGA changes are told apart by the port
				// inside the parameters.
				handler(this, new DisplayParametersChangedEventArgs(device, displayParameters));
			}
		}


		private void OnDecoderStateChanged(GarvevikDecoder decoder, DecoderState state)
		{
			EventHandler<DecoderStateChangedEventArgs> handler = DecoderStateChanged;
			if (handler != null)
			{
				// The state is passed explicitly. Callers always pass the value they have just set
				// on the decoder.
				handler(this, new DecoderStateChangedEventArgs(decoder, state));
			}
		}

        private void OnDecodingParametersChanged(GarvevikDecoder decoder, Garvevik.Decoder.Common.DecodingParameters decodingParameters)
		{
			EventHandler<DecodingParametersChangedEventArgs> handler = DecodingParametersChanged;
			if (handler != null)
			{
				// Carries the parameter object taken from the audit entry, which is the same
				// object the decoder model has just stored.
				handler(this, new DecodingParametersChangedEventArgs(decoder, decodingParameters));
			}
		}


		private void OnEncoderStateChanged(GarvevikEncoder encoder, EncoderState state)
		{
			EventHandler<EncoderStateChangedEventArgs> handler = EncoderStateChanged;
			if (handler != null)
			{
				// Called right after the encoder's state, and where present its stream address,
				// has been updated. Handlers can read both from the encoder.
				handler(this, new EncoderStateChangedEventArgs(encoder, state));
			}
		}

        private void OnAudioCaptureParametersChanged(GarvevikEncoder encoder, Garvevik.Encoder.Common.AudioCaptureParameters audioCaptureParameters)
		{
			EventHandler<AudioCaptureParametersChangedEventArgs> handler = AudioCaptureParametersChanged;
			if (handler != null)
			{
				// Raised only from audit dispatch, after the encoder model has stored the new
				// capture parameters.
				handler(this, new AudioCaptureParametersChangedEventArgs(encoder, audioCaptureParameters));
			}
		}

        private void OnEncodingParametersChanged(GarvevikEncoder encoder, Garvevik.Encoder.Common.EncodingParameters encodingParameters)
		{
			EventHandler<EncodingParametersChangedEventArgs> handler = EncodingParametersChanged;
			if (handler != null)
			{
				// Raised only from audit dispatch. The object passed is the one just stored on the
				// encoder.
				handler(this, new EncodingParametersChangedEventArgs(encoder, encodingParameters));
			}
		}

        private void OnVideoCaptureParametersChanged(GarvevikEncoder encoder, Garvevik.Encoder.Common.VideoCaptureParameters videoCaptureParameters)
		{
			EventHandler<VideoCaptureParametersChangedEventArgs> handler = VideoCaptureParametersChanged;
			if (handler != null)
			{
				// Raised only from audit dispatch, with the video capture parameters the encoder
				// model has just stored.
				handler(this, new VideoCaptureParametersChangedEventArgs(encoder, videoCaptureParameters));
			}
		}

		private void OnEncodingStatisticsChanged(GarvevikEncoder encoder, IEncodingStatistics encodingStatistics)
		{
			EventHandler<EncodingStatisticsChangedEventArgs> handler = EncodingStatisticsChanged;
			if (handler != null)
			{
				// The statistics passed are the encoder's running average after the newest sample,
				// not the sample itself.
				handler(this, new EncodingStatisticsChangedEventArgs(encoder, encodingStatistics));
			}
		}

        private void OnDecodingStatisticsChanged(GarvevikDecoder decoder, IDecodingStatistics decodingStatistics)
		{
			EventHandler<DecodingStatisticsChangedEventArgs> handler = DecodingStatisticsChanged;
			if (handler != null)
			{
				// Carries the decoder's running average after the newest decoding sample has been
				// added.
				handler(this, new DecodingStatisticsChangedEventArgs(decoder, decodingStatistics));
			}
		}

		private void OnDeviceFirmwareRevisionRetrieved(GarvevikDevice device)
		{
			EventHandler<DeviceEventArgs> handler = DeviceFirmwareRevisionRetrieved;
			if (handler != null)
			{
				// Carries only the device. Handlers read the revision from it, since it was set
				// just before this call.
				handler(this, new DeviceEventArgs(device));
			}
		}

		private void OnFriendlyNameChanged(GarvevikDevice device, FriendlyNameParameter friendlyName)
		{
			EventHandler<FriendlyNameEventArgs> handler = DeviceFriendlyNameChanged;
			if (handler != null)
			{
				// The parameter object passed is the same one just stored on the device.
				handler(this, new FriendlyNameEventArgs(device, friendlyName));
			}
		}

		private void OnVideoInputInfoChanged(GarvevikEncoder encoder, VideoInputInfo info)
		{
			EventHandler<VideoInputInfoChangedEventArgs> handler = VideoInputInfoChanged;
			if (handler != null)
			{
				// The input info carries signal presence together with the converted video mode.
				handler(this, new VideoInputInfoChangedEventArgs(encoder, info));
			}
		}
		#endregion

		/// <summary>
		/// Reads the process command line once, during construction. Each flag is matched
		/// case-insensitively against the whole argument, so "/CORE-STATS" matches but
		/// "/core-stats=1" does not.
		/// </summary>
		private void ProcessCommandLine()
		{
			string[] args = Environment.GetCommandLineArgs();

			// Display console tracing?
			if (args.Any(arg => arg.ToLowerInvariant() == "/core-console"))
			{
				// Opens a console window so that console logging, presumably the purpose of this
				// flag, becomes visible when the host has none.
				ConsoleManager.Show();
			}

			// Display periodic stats prints?
			if (args.Any(arg => arg.ToLowerInvariant() == "/core-stats"))
			{
				// Static switches on the device class. They affect every device model in the
				// process, including ones created later.
				GarvevikDevice.LogStatsEnabled = true;
			}

			if (args.Any(arg => arg.ToLowerInvariant() == "/core-stats-error"))
			{
				GarvevikDevice.LogStatsErrorsEnabled = true;
			}
		}
	}
}
