/*
 * Sits between clients and a device service reached through .NET Remoting: it forwards device
 * operations and keeps a local cache of the device list. Each operation first runs local checks on
 * the device argument, and Apply also checks the settings. It then calls the remote
 * IDeviceController and turns a RemotingException into a RemotingFailed result instead of letting
 * it escape. The cache is filled by PopulateDeviceList and kept current by the three internal
 * handlers, which the service invokes; they update entries under locks and re-raise the public
 * events on thread-pool tasks. Callers receive deep clones of cached devices, never the cached
 * objects.
 */
namespace ValtaNix.Core
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Diagnostics.CodeAnalysis;
    using System.Diagnostics.Contracts;
    using System.Globalization;
    using System.Linq;
    using System.Net;
    using System.Runtime.Remoting;
    using System.Threading;
    using System.Threading.Tasks;

    /// <summary>
    /// Implements the same IDeviceController interface it wraps, so a client can hold it in place
    /// of the remote controller.
    /// </summary>
    internal class CoreDeviceController : IDeviceController
    {
        /// <summary>
        /// Guards the devicesBySerial map. DeviceList takes this lock before an entry's own lock.
        /// DeviceChangedHandler releases it before taking an entry lock, so the two locks are never
        /// requested in the opposite order.
        /// </summary>
        private readonly object devicesBySerialSyncLock = new object();
        /// <summary>
        /// Keyed by DeviceInfo.SerialNumber. Each value carries its own lock, so one device can be
        /// updated without holding the map lock.
        /// </summary>
        private readonly Dictionary<string, DeviceEntry> devicesBySerial = new Dictionary<string, DeviceEntry>();
        /// <summary>
        /// Guards only the lazy load of cachedFixedVideoParametersCollection, independently of the
        /// device map.
        /// </summary>
        private readonly object cachedFixedVideoParametersSyncLock = new object();
        /// <summary>
        /// May be null. GetPreCallValidateResult then reports OperationFailed, the wrappers skip
        /// the remote call, and the cached property returns null.
        /// </summary>
        private IDeviceController remoteController = null;
        /// <summary>
        /// Stays null until a remote fetch returns a non-null collection.
        /// </summary>
        private ReadOnlyCollection<VideoParameters> cachedFixedVideoParametersCollection = null;

        /// <summary>
        /// Stores the remote controller as given, null included. Nothing is contacted here, so the
        /// cache stays empty until PopulateDeviceList runs.
        /// </summary>
        public CoreDeviceController(IDeviceController serviceController)
        {
            this.remoteController = serviceController;
        }

        public event EventHandler<DeviceListChangedEventArgs> DeviceListChanged;
        public event EventHandler<DeviceChangedEventArgs> DeviceChanged;
        public event EventHandler<IPAddressEventArgs> DeviceContactFailed;

        /// <summary>
        /// Fetches from the service on first use and returns the cached collection after that. The
        /// lock makes concurrent first callers wait, so at most one remote fetch runs at a time.
        /// </summary>
        public ReadOnlyCollection<VideoParameters> FixedVideoParametersCollection
        {
            get
            {
                // Fetch the fixed parameters only once. Access is locked.
                lock (this.cachedFixedVideoParametersSyncLock)
                {
                    // Null here covers three cases: never fetched, an earlier RemotingException,
                    // or the service returning null. In each case the next get tries again, so
                    // remote calls stop only after a non-null fetch.
                    if (this.cachedFixedVideoParametersCollection == null)
                    {
                        try
                        {
                            if (this.remoteController != null)
                            {
                                // The same collection instance is then handed to every later
                                // caller.
                                this.cachedFixedVideoParametersCollection = this.remoteController.FixedVideoParametersCollection;
                            }
                        }
                        catch (RemotingException)
                        {
                            // Calls are still made but will again fail. Use this public API call to attempt recovery.
                        }
                    }
                }

                // OK to return null if still haven't been able to get collection.
                return this.cachedFixedVideoParametersCollection;
            }
        }

        /// <summary>
        /// Builds a snapshot while holding the map lock, deep-cloning each device under its entry
        /// lock. Edits made by callers never reach the cache, and the returned list does not change
        /// when the cache does. Order follows dictionary enumeration.
        /// </summary>
        public ICollection<Device> DeviceList
        {
            get
            {
                List<Device> list;
                lock (this.devicesBySerialSyncLock)
                {
                    list = new List<Device>(this.devicesBySerial.Count);
                    foreach (DeviceEntry entry in this.devicesBySerial.Values)
                    {
                        lock (entry.SyncLock)
                        {
                            list.Add(entry.Device.DeepClone() as Device);
                        }
                    }
                }

                return list;
            }
        }

        /// <summary>
        /// Copies the service's current list into the cache, skipping null entries. Entries keep
        /// the objects returned by the service rather than clones. Dictionary.Add throws
        /// ArgumentException on a serial already present, so none of these serials may be in the
        /// map yet. Holding the map lock for the whole loop keeps DeviceList and the list handler
        /// waiting until the copy is complete.
        /// </summary>
        public void PopulateDeviceList()
        {
            // Service will only fire 'added' events during the inital query. Core locks out able to read list while that is happening.
            // By the time any client can read the list the initial query will already be complete.
            lock (this.devicesBySerialSyncLock)
            {
                foreach (Device device in this.remoteController.DeviceList)
                {
                    if (device != null)
                    {
                        this.devicesBySerial.Add(device.DeviceInfo.SerialNumber, new DeviceEntry(device));
                    }
                }
            }
        }

        /// <summary>
        /// Forwards the request and returns nothing. A null remote controller or a
        /// RemotingException makes the call a silent no-op.
        /// </summary>
        public void TryContactDevice(IPAddress address)
        {
            try
            {
                if (this.remoteController != null)
                {
                    this.remoteController.TryContactDevice(address);
                }
            }
            catch (RemotingException)
            {
            }
        }

        /// <summary>
        /// Single-result wrapper used by several methods below. A non-null validation result is
        /// returned as is. Otherwise the service's result is returned, and a remoting failure
        /// becomes a RemotingFailed result from Core carrying the exception text.
        /// </summary>
        [SuppressMessage("Microsoft.Usage", "CA1806:DoNotIgnoreMethodResults", MessageId = "System.String.Format(System.IFormatProvider,System.String,System.Object[])", Justification = "Result is used in debug only.")]
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "Parameter is validated by a helper method")]
        public Result RemoveDevice(Device device)
        {
            // A non-null result means a local check failed; the remote call is then skipped.
            Result result = this.GetPreCallValidateResult(device);
            if (result == null)
            {
                try
                {
                    result = this.remoteController.RemoveDevice(device);
                }
                catch (RemotingException e)
                {
                    string.Format(System.Globalization.CultureInfo.InvariantCulture, "Core.DeviceController.RemoveDevice: remoting failed contacting windows service for device SN<{0}>", device.DeviceInfo.SerialNumber);
                    // e.ToString() includes the exception type, message and stack trace, so the
                    // result text keeps the full remoting failure.
                    result = new Result(ResultValue.RemotingFailed, ResultSource.Core, e.ToString());
                }
            }

            return result;
        }

        /// <summary>
        /// Gathers device checks, settings checks and remote results into one collection. The
        /// service is contacted only when the local checks leave the collection reporting complete
        /// success.
        /// </summary>
        [SuppressMessage("Microsoft.Usage", "CA1806:DoNotIgnoreMethodResults", MessageId = "System.String.Format(System.IFormatProvider,System.String,System.Object[])", Justification = "Result is used in debug only.")]
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "Parameter is validated by a helper method")]
        public ResultCollection Apply(Decoder decoder, DecoderSettingsData settings, string userName, char[] password)
        {
            ResultCollection results = new ResultCollection();
            // The returned Result is ignored because, with a collection passed in, the helper also
            // adds its failure to that collection.
            this.GetPreCallValidateResult(decoder, results);
            // Runs even when the device check failed. PreValidateSettings reports a null device
            // itself and returns, so one bad argument can add more than one entry.
            this.PreValidateSettings(decoder, settings, results);

            // if not completely successful yet see if things are still in a state where attemption the device is
            // warranted (e.g. pre validate settings floats upconvert warnings up to next level)
            if (results.IsCompleteSuccess())
            {
                try
                {
                    // Remote results are appended after any local entries, so the returned
                    // collection can hold both.
                    results.AddRange(this.remoteController.Apply(decoder, settings, userName, password));
                }
                catch (RemotingException e)
                {
                    string.Format(System.Globalization.CultureInfo.InvariantCulture, "Core.DeviceController.Apply: remoting failed contacting windows service for decoder SN<{0}>", decoder.DeviceInfo.SerialNumber);
                    results.Add(new Result(ResultValue.RemotingFailed, ResultSource.Core, e.ToString()));
                }
            }

            return results;
        }

        /// <summary>
        /// Convenience overload that passes a newly constructed DeviceSettingsExtraData to the full
        /// encoder Apply.
        /// </summary>
        public ResultCollection Apply(Encoder encoder, EncoderSettingsData settings, string userName, char[] password)
        {
            return this.Apply(encoder, settings, new DeviceSettingsExtraData(), userName, password);
        }

        /// <summary>
        /// Same checks as the decoder overload, with extraData forwarded to the service.
        /// </summary>
        [SuppressMessage("Microsoft.Usage", "CA1806:DoNotIgnoreMethodResults", MessageId = "System.String.Format(System.IFormatProvider,System.String,System.Object[])", Justification = "Result is used in debug only.")]
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "Parameter is validated by a helper method")]
        public ResultCollection Apply(Encoder encoder, EncoderSettingsData settings, DeviceSettingsExtraData extraData, string userName, char[] password)
        {
            ResultCollection results = new ResultCollection();
            this.GetPreCallValidateResult(encoder, results);
            this.PreValidateSettings(encoder, settings, results);

            // if not completely successful yet see if things are still in a state where attemption the device is
            // warranted (e.g. pre validate settings floats upconvert warnings up to next level)
            if (results.IsCompleteSuccess())
            {
                // make the call, add an error result if remoting fails
                try
                {
                    // The service's collection replaces the local one instead of being appended,
                    // so entries gathered above are not returned. On a RemotingException the
                    // assignment never happens, and the failure is added to the local collection.
                    results = this.remoteController.Apply(encoder, settings, extraData, userName, password);
                }
                catch (RemotingException e)
                {
                    string.Format(System.Globalization.CultureInfo.InvariantCulture, "Core.DeviceController.Apply: remoting failed contacting windows service for encoder SN<{0}>", encoder.DeviceInfo.SerialNumber);
                    results.Add(new Result(ResultValue.RemotingFailed, ResultSource.Core, e.ToString()));
                }
            }

            return results;
        }

        /// <summary>
        /// Single-result wrapper for a device reboot, with the same validation and remoting
        /// handling as RemoveDevice.
        /// </summary>
        [SuppressMessage("Microsoft.Usage", "CA1806:DoNotIgnoreMethodResults", MessageId = "System.String.Format(System.IFormatProvider,System.String,System.Object[])", Justification = "Result is used in debug only.")]
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "Parameter is validated by a helper method")]
        public Result Reboot(Device device, string userName, char[] password)
        {
            Result result = this.GetPreCallValidateResult(device);
            if (result == null) 
            {
                try
                {
                    result = this.remoteController.Reboot(device, userName, password);
                }
                catch (RemotingException e)
                {
                    string.Format(System.Globalization.CultureInfo.InvariantCulture, "Core.DeviceController.Reboot: remoting failed contacting windows service for device SN<{0}>", device.DeviceInfo.SerialNumber);
                    result = new Result(ResultValue.RemotingFailed, ResultSource.Core, e.ToString());
                }
            }

            return result;
        }

        /// <summary>
        /// Single-result wrapper; the time to set is not passed from here, only the device and
        /// credentials.
        /// </summary>
        [SuppressMessage("Microsoft.Usage", "CA1806:DoNotIgnoreMethodResults", MessageId = "System.String.Format(System.IFormatProvider,System.String,System.Object[])", Justification = "Result is used in debug only.")]
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "Parameter is validated by a helper method")]
        public Result SetCurrentDateTimeToDevice(Device device, string userName, char[] password)
        {
            Result result = this.GetPreCallValidateResult(device);
            if (result == null) 
            {
                try
                {
                    result = this.remoteController.SetCurrentDateTimeToDevice(device, userName, password);
                }
                catch (RemotingException e)
                {
                    string.Format(System.Globalization.CultureInfo.InvariantCulture, "Core.DeviceController.SetCurrentDateTimeToDevice: remoting failed for device SN<{0}>", device.DeviceInfo.SerialNumber);
                    result = new Result(ResultValue.RemotingFailed, ResultSource.Core, e.ToString());
                }
            }

            return result;
        }

        /// <summary>
        /// Single-result wrapper; time is forwarded without any local check.
        /// </summary>
        [SuppressMessage("Microsoft.Usage", "CA1806:DoNotIgnoreMethodResults", MessageId = "System.String.Format(System.IFormatProvider,System.String,System.Object[])", Justification = "Result is used in debug only.")]
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "Parameter is validated by a helper method")]
        public Result SetUserDefinedDateTime(Device device, SystemTime time, string userName, char[] password)
        {
            Result result = this.GetPreCallValidateResult(device);
            if (result == null) 
            {
                try
                {
                    // The SystemTime value is not validated here, so any range checks happen in
                    // the service.
                    result = this.remoteController.SetUserDefinedDateTime(device, time, userName, password);
                }
                catch (RemotingException e)
                {
                    string.Format(System.Globalization.CultureInfo.InvariantCulture, "Core.DeviceController.SetUserDefinedDateTime: remoting failed for device SN<{0}>", device.DeviceInfo.SerialNumber);
                    result = new Result(ResultValue.RemotingFailed, ResultSource.Core, e.ToString());
                }
            }

            return result;
        }

        /// <summary>
        /// Returns a collection. A validation failure becomes its only entry, and filePath is
        /// forwarded without a local check.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "Parameter is validated by a helper method")]
        [SuppressMessage("Microsoft.Usage", "CA1806:DoNotIgnoreMethodResults", MessageId = "System.String.Format(System.IFormatProvider,System.String,System.Object[])", Justification = "Result is used in debug only.")]
        public ResultCollection UploadFailsafeFile(Decoder decoder, string filePath, string userName, char[] password)
        {
            ResultCollection results = new ResultCollection();
            // The helper is called without the collection, so a failure is added exactly once, in
            // the else branch.
            Result prevalidationResult = this.GetPreCallValidateResult(decoder);
            if (prevalidationResult == null)
            {
                try
                {
                    // Service results are appended to the empty local collection.
                    results.AddRange(this.remoteController.UploadFailsafeFile(decoder, filePath, userName, password));
                }
                catch (RemotingException e)
                {
                    string.Format(System.Globalization.CultureInfo.InvariantCulture, "Core.DeviceController.UploadFailSafeFile: remoting failed contacting windows service for device SN<{0}>", decoder.DeviceInfo.SerialNumber);
                    results.Add(new Result(ResultValue.RemotingFailed, ResultSource.Core, e.ToString()));
                }
            }
            else
            {
                results.Add(prevalidationResult);
            }
            
            return results;
        }

        /// <summary>
        /// Same shape as UploadFailsafeFile; fileName is forwarded without a local check.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "Parameter is validated by a helper method")]
        [SuppressMessage("Microsoft.Usage", "CA1806:DoNotIgnoreMethodResults", MessageId = "System.String.Format(System.IFormatProvider,System.String,System.Object[])", Justification = "Result is used in debug only.")]
        public ResultCollection DeleteFailsafeFile(Decoder decoder, string fileName, string userName, char[] password)
        {
            ResultCollection results = new ResultCollection();
            Result prevalidationResult = this.GetPreCallValidateResult(decoder);
            if (prevalidationResult == null)
            {
                try
                {
                    results.AddRange(this.remoteController.DeleteFailsafeFile(decoder, fileName, userName, password));
                }
                catch (RemotingException e)
                {
                    string.Format(System.Globalization.CultureInfo.InvariantCulture, "Core.DeviceController.DeleteFailSafeFile: remoting failed contacting windows service for device SN<{0}>", decoder.DeviceInfo.SerialNumber);
                    results.Add(new Result(ResultValue.RemotingFailed, ResultSource.Core, e.ToString()));
                }
            }
            else
            {
                results.Add(prevalidationResult);
            }
            
            return results;
        }

        /// <summary>
        /// Same validation as the other failsafe methods. The success path differs: the service's
        /// collection is returned itself rather than copied in.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "Parameter is validated by a helper method")]
        [SuppressMessage("Microsoft.Usage", "CA1806:DoNotIgnoreMethodResults", MessageId = "System.String.Format(System.IFormatProvider,System.String,System.Object[])", Justification = "Result is used in debug only.")]
        public ResultCollection DeleteAllFailsafeFiles(Decoder decoder, string userName, char[] password)
        {
            ResultCollection results = new ResultCollection();
            Result prevalidationResult = this.GetPreCallValidateResult(decoder);
            if (prevalidationResult == null)
            {
                try
                {
                    // Replaces the local collection; on a RemotingException the assignment does
                    // not happen, and the failure goes into the empty local one.
                    results = this.remoteController.DeleteAllFailsafeFiles(decoder, userName, password);
                }
                catch (RemotingException e)
                {
                    string.Format(System.Globalization.CultureInfo.InvariantCulture, "Core.DeviceController.DeleteFailSafeFiles: remoting failed contacting windows service for device SN<{0}>", decoder.DeviceInfo.SerialNumber);
                    results.Add(new Result(ResultValue.RemotingFailed, ResultSource.Core, e.ToString()));
                }
            }
            else
            {
                results.Add(prevalidationResult);
            }

            return results;
        }

        /// <summary>
        /// Reads the caller's role on the device through the service.
        /// </summary>
        [SuppressMessage("Microsoft.Usage", "CA1806:DoNotIgnoreMethodResults", MessageId = "System.String.Format(System.IFormatProvider,System.String,System.Object[])", Justification = "Result is used in debug only.")]
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "Parameter is validated by a helper method")]
        public Result GetUserRoleOnDevice(Device device, string userName, char[] password, out UserRole role)
        {
            // Preset so the out parameter has a value on every path. It stays Undefined when
            // validation fails.
            role = UserRole.Undefined;
            Result result = this.GetPreCallValidateResult(device);
            if (result == null) 
            {
                try
                {
                    result = this.remoteController.GetUserRoleOnDevice(device, userName, password, out role);
                }
                catch (RemotingException e)
                {
                    string.Format(System.Globalization.CultureInfo.InvariantCulture, "Core.DeviceController.GetUserRoleOnDevice: remoting failed contacting windows service for device SN<{0}>", device.DeviceInfo.SerialNumber);
                    result = new Result(ResultValue.RemotingFailed, ResultSource.Core, e.ToString());
                }
            }

            return result;
        }

        /// <summary>
        /// Both password arrays are forwarded unchanged; this method neither copies nor clears
        /// them.
        /// </summary>
        [SuppressMessage("Microsoft.Usage", "CA1806:DoNotIgnoreMethodResults", MessageId = "System.String.Format(System.IFormatProvider,System.String,System.Object[])", Justification = "Result is used in debug only.")]
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "Parameter is validated by a helper method")]
        public Result ChangeDevicePassword(Device device, string userName, char[] currentPassword, char[] newPassword)
        {
            Result result = this.GetPreCallValidateResult(device);
            if (result == null) 
            {
                try
                {
                    result = this.remoteController.ChangeDevicePassword(device, userName, currentPassword, newPassword);
                }
                catch (RemotingException e)
                {
                    string.Format(System.Globalization.CultureInfo.InvariantCulture, "Core.DeviceController.ChangeDevicePassword: remoting failed contacting windows service for device SN<{0}>", device.DeviceInfo.SerialNumber);
                    result = new Result(ResultValue.RemotingFailed, ResultSource.Core, e.ToString());
                }
            }

            return result;
        }

        // Event handler called by the remote service
        internal void DeviceListChangedHandler(object sender, DeviceListChangedEventArgs e)
        {
            // An event whose device has no usable serial is dropped: the cache is not touched and
            // DeviceListChanged is not raised.
            string serial = GetSerial(e.Device);
            if (string.IsNullOrEmpty(serial))
            {
                return;
            }

            // Update the object and sent the event for clients on the background.
            lock (this.devicesBySerialSyncLock)
            {
                // Added inserts only when the serial is absent, so a repeated Added keeps the
                // first copy. Removed for an unknown serial does nothing, because
                // Dictionary.Remove just returns false.
                switch (e.Change)
                {
                    case DeviceListChange.Added:
                        if (!this.devicesBySerial.ContainsKey(serial))
                        {
                            // Cloned so later changes to the sender's object cannot alter the
                            // cache.
                            this.devicesBySerial.Add(serial, new DeviceEntry(e.Device.DeepClone() as Device));
                        }

                        break;
                    case DeviceListChange.Removed:
                        this.devicesBySerial.Remove(serial);
                        break;
                    default:
                        Contract.Requires(false, "DeviceController.DeviceListChangedHandler(): unrecognized change type");
                        break;
                }
            }

            // Reads the delegate once, atomically. The local copy stays valid between the null
            // test and the invocation even if a subscriber detaches concurrently.
            EventHandler<DeviceListChangedEventArgs> listChanged = Interlocked.CompareExchange(ref this.DeviceListChanged, null, null);
            if (listChanged != null)
            {
                // Handlers run on a thread-pool task, so the service's callback returns without
                // waiting on client code. An exception thrown by a handler stays in that task and
                // does not reach the service.
                Task.Factory.StartNew(() =>
                {
                    // The new args wrap e.Device, the sender's object, not the cached clone.
                    listChanged(this, new DeviceListChangedEventArgs(e.Device, e.Statistics, e.Change));
                }
                );
            }
        }

        // Event handler called by the remote service
        internal void DeviceChangedHandler(object sender, DeviceChangedEventArgs e)
        {
            // Same serial filter as the list handler. A change for a serial that is not cached is
            // also ignored, with no event raised.
            string serial = GetSerial(e.Device);
            if (string.IsNullOrEmpty(serial))
            {
                return;
            }

            DeviceEntry deviceEntry = null;
            // The map lock is held only for the lookup. The update below runs under the entry lock
            // alone, so other devices stay readable and updatable meanwhile.
            lock (this.devicesBySerialSyncLock)
            {
                this.devicesBySerial.TryGetValue(serial, out deviceEntry);
            }

            // Update the object and sent the event for clients
            if (deviceEntry != null)
            {
                Device deviceClone;
                lock (deviceEntry.SyncLock)
                {
                    // Example: Changes set to Settings with Statistics copies the new settings and
                    // appends the statistics, leaving address and accessibility as cached.
                    UpdateDevice(deviceEntry, e.Device, e.Statistics, e.Changes);
                    // The clone is taken inside the same lock, so the event carries the device
                    // exactly as it stood after this update.
                    deviceClone = deviceEntry.Device.DeepClone() as Device;
                }

                EventHandler<DeviceChangedEventArgs> deviceChanged = Interlocked.CompareExchange(ref this.DeviceChanged, null, null);
                if (deviceChanged != null)
                {
                    Task.Factory.StartNew(() =>
                    {
                        // Statistics, Changes, FileUpload and DeviceTime come straight from the
                        // service's args; only the device is replaced by the clone.
                        deviceChanged(this, new DeviceChangedEventArgs(deviceClone, e.Statistics, e.Changes, e.FileUpload, e.DeviceTime));
                    }
                    );
                }
            }
        }

        // Event handler called by the remote service
        internal void DeviceContactFailedHandler(object sender, IPAddressEventArgs e)
        {
            // Pure pass-through: no cache state changes, and the service's args object is handed
            // to clients as is.
            EventHandler<IPAddressEventArgs> contactFailed = Interlocked.CompareExchange(ref this.DeviceContactFailed, null, null);
            if (contactFailed != null)
            {
                Task.Factory.StartNew(() =>
                {
                    contactFailed(this, e);
                }
                );
            }
        }

        /// <summary>
        /// Returns null for a null device, a null DeviceInfo or an empty serial, so callers need a
        /// single IsNullOrEmpty test.
        /// </summary>
        private static string GetSerial(Device device)
        {
            string result = null;
            if ((device != null) &&
                (device.DeviceInfo != null) &&
                (!string.IsNullOrEmpty(device.DeviceInfo.SerialNumber)))
            {
                result = device.DeviceInfo.SerialNumber;
            }

            return result;
        }

        /// <summary>
        /// Merges only the parts flagged in changes into the cached device. It returns early for a
        /// null entry, a null cached device, null incoming data or DeviceChanges.None.
        /// </summary>
        private static void UpdateDevice(DeviceEntry deviceEntry, Device deviceWithChanges, IEnumerable<DeviceStatistics> newStatistics, DeviceChanges changes)
        {
            if (deviceEntry == null)
            {
                return;
            }

            // Monitor locks are reentrant, so taking this lock again while DeviceChangedHandler
            // already holds it does not block.
            lock (deviceEntry.SyncLock)
            {
                if (deviceEntry.Device == null)
                {
                    return;
                }

                if (deviceWithChanges == null)
                {
                    return;
                }

                if (changes == DeviceChanges.None)
                {
                    return;
                }

                Device device = deviceEntry.Device;
                string serial = GetSerial(deviceEntry.Device);
                if (string.IsNullOrEmpty(serial))
                {
                    serial = "(unknown device)";
                }

                // Update the local device by data encapsulated in deviceWithChanges based on the DeviceChanges flags in args.Changes.
                if (changes.HasFlag(DeviceChanges.Accessibility))
                {
                    // Address is copied together with Accessibility under the same flag.
                    device.Accessibility = deviceWithChanges.Accessibility;
                    device.Address = deviceWithChanges.Address;
                }

                if (changes.HasFlag(DeviceChanges.Information) &&
                    (deviceWithChanges.DeviceInfo != null))
                {
                    // A null DeviceInfo is skipped even when flagged, so the cached info is never
                    // cleared by an update.
                    device.DeviceInfo = deviceWithChanges.DeviceInfo;
                }

                if (changes.HasFlag(DeviceChanges.Settings) &&
                    (deviceWithChanges.DeviceSettings != null))
                {
                    // Likewise, null settings leave the cached settings in place.
                    device.DeviceSettings = deviceWithChanges.DeviceSettings;
                }

                if (changes.HasFlag(DeviceChanges.Statistics))
                {
                    // Statistics are appended to the device's entries, not replacing earlier ones.
                    device.AddStatsEntries(newStatistics);
                }
            }
        }

        /// <summary>
        /// Runs the checks in a fixed order and returns the first failure, or null when all pass;
        /// the failure is also added to results when one is given. Example: a device with
        /// DeviceInfo but an empty serial yields the serial-number InvalidParameters result, even
        /// if the remote controller is also null.
        /// </summary>
        private Result GetPreCallValidateResult(Device device, ResultCollection results = null)
        {
            if (device == null)
            {
                Result result = new Result(ResultValue.InvalidParameters, ResultSource.Core, "passed-in device is null");
                if (results != null)
                {
                    results.Add(result);
                }

                return result;
            }

            if (device.DeviceInfo == null)
            {
                Result result = new Result(ResultValue.InvalidParameters, ResultSource.Core, "passed-in device's DeviceInfo is null");
                if (results != null)
                {
                    results.Add(result);
                }

                return result;
            }

            if (string.IsNullOrEmpty(device.DeviceInfo.SerialNumber))
            {
                Result result = new Result(ResultValue.InvalidParameters, ResultSource.Core, "passed-in device's serial number is null or empty");
                if (results != null)
                {
                    results.Add(result);
                }

                return result;
            }

            // Checked last, so argument errors are reported ahead of an absent service connection.
            if (this.remoteController == null)
            {
                Result result = new Result(ResultValue.OperationFailed, ResultSource.Core, "DeviceController: remote DeviceController is null.");
                if (results != null)
                {
                    results.Add(result);
                }

                return result;
            }

            return null;
        }

        /// <summary>
        /// Adds failures to results and never throws for a null device or null settings. With
        /// results null, nothing is checked.
        /// </summary>
        private void PreValidateSettings(Device device, DeviceSettingsData settings, ResultCollection results)
        {
            // Hard coded sanity checks that could be done deep inside the service.
            // These are done instead in core as a convenience to provide more descriptive errors and to
            // save the remoting time when it can be determined easily up front that there is problem.
            if (results == null)
            {
                return;
            }

            if (device == null)
            {
                // Reported as InternalNullData rather than InvalidParameters; checking stops here.
                results.Add(new Result(ResultValue.InternalNullData, ResultSource.Core, "device is null"));
                return;
            }

            if (settings == null)
            {
                results.Add(new Result(ResultValue.InvalidParameters, ResultSource.Core, "settings are null"));
                return;
            }

            // At most one branch applies. Settings of any other type pass with no further checks.
            DecoderSettingsData decoderSettings = settings as DecoderSettingsData;
            EncoderSettingsData encoderSettings = settings as EncoderSettingsData;

            if (decoderSettings != null)
            {
                foreach (var setting in decoderSettings.ActionByStreamId)
                {
                    // Adds one error for each stream id other than StreamIdNone whose action is
                    // Start. The loop does not stop at the first error.
                    if ((setting.Key != DecodeStreamId.StreamIdNone) &&
                        (setting.Value == StreamAction.Start))
                    {
                        // Not supported yet at the firmware level, unlike encoders to not snap the stream action back to stop in the service.
                        results.Add(new DeviceResult(device.DeviceInfo.SerialNumber, ResultValue.InvalidParameters, ResultSource.Core, setting.Key + "'s StreamAction can't be Start"));
                    }
                }

                // Checked after the stream-action loop, so an empty Stream1 address is reported
                // along with any Start errors found above.
                if (string.IsNullOrWhiteSpace(decoderSettings.StreamDataByStreamId[DecodeStreamId.Stream1].StreamAddress))
                {
                    // Requirement of 'Manage Delay Start Recording'. Used to decide if the main stream for a delayed start recording is visible
                    results.Add(new DeviceResult(device.DeviceInfo.SerialNumber, ResultValue.InvalidParameters, ResultSource.Core, DecodeStreamId.Stream1 + "'s stream address cannot be empty"));
                    return;
                }
            }
            else if (encoderSettings != null)
            {
                if (encoderSettings.Recording.Enable == true)
                {
                    // Only durations from 1 to 86399 pass. For example, 3600 passes, while 0 or
                    // 86400 each add an error.
                    if ((encoderSettings.Recording.MaxFileDuration <= 0) || (encoderSettings.Recording.MaxFileDuration >= 86400))
                    {
                        results.Add(new DeviceResult(device.DeviceInfo.SerialNumber, ResultValue.InvalidParameters, ResultSource.Core, "Recording file duration must be > 0"));
                    }

                    if (encoderSettings.Recording.IsDelayed)
                    {
                        // The matching device is read from a DeviceList snapshot, so the decision
                        // uses the cached DelayedRecordingInProgress. Start is rejected while that
                        // flag is false, and Stop is never rejected. Only the first device with a
                        // matching serial is checked, and a device missing from the cache adds no
                        // error.
                        foreach (Device tempDev in this.DeviceList)
                        {
                            if (tempDev.DeviceInfo.SerialNumber == device.DeviceInfo.SerialNumber)
                            {
                                Encoder tempEnc = tempDev as Encoder;
                                if (encoderSettings.Action == StreamAction.Start &&
                                    tempEnc.EncoderInfo.DelayedRecordingInProgress == false)
                                {
                                    results.Add(new DeviceResult(device.DeviceInfo.SerialNumber, ResultValue.InvalidParameters, ResultSource.Core, "Action must be set to stop when delayed recording is enabled"));
                                }

                                break;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Pairs a cached device with its own lock object. Both are set once in the constructor,
        /// and the instance is only replaced when a serial is removed and added again.
        /// </summary>
        private class DeviceEntry
        {
            public DeviceEntry(Device device)
            {
                this.Device = device;
                this.SyncLock = new object();
            }

            public Device Device { get; private set; }
            public object SyncLock { get; private set; }
        }
    }
}
