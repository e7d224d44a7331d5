/*
 * Keeps a UI-side model of the encoders and decoders that a device controller reports, and keeps
 * it current as the controller raises events. The constructor subscribes to the controller's list,
 * change and contact-failure events, loads two serial-number order files, adds every known device,
 * and then builds the decoding-source list and the RS-232 decoder-target list from devices that
 * are accessible and active. Each controller event is passed synchronously to the dispatcher
 * thread, where a monitor method updates the matching UI object by serial number. Lock objects
 * guard the device, encoder and decoder collections. User-role lookups and password changes run on
 * worker tasks, and role results are applied on the dispatcher thread.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using DevExpress.Xpf.Docking;
using log4net;
using Matrox.Utilities;
using ValtaNix.Core;

namespace ValtaNix.UI
{
    /// <summary>
    /// Works as a DependencyObject bound to the dispatcher it is given; the monitor methods refuse
    /// to run on any other thread, so state driven by events changes only on that thread.
    /// </summary>
    internal class UIModel : DependencyObject
    {
        #region Fields and static readonly

        /// <summary>
        /// Logs when a monitor is called off the dispatcher thread and when an order file cannot be
        /// read.
        /// </summary>
        private static readonly ILog Log = LogManager.GetLogger(typeof(UIModel));

        /// <summary>
        /// Possible device settings differences list
        /// </summary>
        public enum PossibleDeviceSettings
        {
            /// <summary>Nothing</summary>
            None = 0x00000000,
            /// <summary>Device Friendly Name</summary>
            FriendlyName = 0x00000001,
            /// <summary>HDMI Audio Out</summary>
            HdmiAudioOut = 0x00000002,
            /// <summary>HDMI Scaling</summary>
            HdmiDisplay = 0x00000004,
            /// <summary>Network data</summary>
            Network = 0x00000008,

            /// <summary>Decoder stream data changed</summary>
            Decoder_Streams = 0x00000010,
            /// <summary>Decoder video out data changed</summary>
            Decoder_VideoOut = 0x00000020,
            /// <summary>Decoder Failsafe state changed</summary>
            Decoder_Failsafe = 0x00000040,

            /// <summary>At least one of video/audio capture data changed</summary>
            Encoder_Capture = 0x00000080,
            /// <summary>Encoder HDMI In EDID changed</summary>
            Encoder_HdmiInEdid = 0x00000100,
            /// <summary>Encoder Default Bitmap Path</summary>
            Encoder_DefaultBitmapPath = 0x00000200,
            /// <summary>Encoder video out data changed</summary>
            Encoder_VideoOut = 0x00000400,
            /// <summary>Encoder Multicast settings</summary>
            Encoder_Multicast = 0x00000800,
            /// <summary>Encoder Encoding settings</summary>
            Encoder_Encoding = 0x00001000,
            /// <summary>Encoder Rtsp setting</summary>
            Encoder_Rtsp = 0x00002000,
            /// <summary>Encoder Recording setting</summary>
            Encoder_Recording = 0x00004000,
            /// <summary>Encoder Action settings</summary>
            Encoder_Action = 0x00008000,
            /// <summary>Decoder Action settings</summary>
            Decoder_Action = 0x00010000,
        }

        /// <summary>
        /// The thread that owns the UI collections; each Monitor_* handler checks that it is
        /// running on this dispatcher's thread before it touches anything.
        /// </summary>
        private Dispatcher dispatcher;

        #endregion Fields and static readonly

        #region Constructor(s)

        /// <summary>
        /// Steps run in a fixed order: subscribe, load the order lists, add the current devices,
        /// then fill the derived lists. The order lists must be loaded before the AddDevice loop
        /// because AddEncoderOrdered and AddDecoderOrdered read them; with empty lists, devices are
        /// appended in the order the controller lists them.
        /// </summary>
        public UIModel(Dispatcher dispatcher, IDeviceController deviceController)
        {
            this.dispatcher = dispatcher;

            this.DeviceController = deviceController;

            // Subscribing before the DeviceList loop means an Added event may arrive for a device
            // the loop also adds; AddEncoder and AddDecoder skip any serial already present, so
            // such a device is not added twice.
            this.DeviceController.DeviceListChanged += this.Monitor_DeviceListChangedWorker;
            this.DeviceController.DeviceChanged += this.Monitor_DeviceChangedWorker;
            this.DeviceController.DeviceContactFailed += this.Monitor_DeviceContactFailedWorker;

            // Fills masterOrderListEncoders and masterOrderListDecoders; the boolean result is not
            // used here.
            this.LoadDevicesOrderedLists();

            foreach (ValtaNix.Core.Device device in this.DeviceController.DeviceList)
            {
                this.AddDevice(device);
            }
            // Both fills read the encoder and decoder collections built by the loop above. The
            // decoding-source list ends with a user-defined entry, and AddDecodingSource later
            // inserts in front of that entry.
            FillDecodingSources();
            FillAvailableDecoderTargets();

            // Help counts as available when at least one .chm file sits in the folder of the
            // running assembly; zero matches give false. The check runs once, so a file added
            // later is not seen by this instance.
            string executingAssemblyPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            DirectoryInfo directory = new DirectoryInfo(executingAssemblyPath);
            this.isHelpAvailable = directory.GetFiles("*.chm").Length > 0;
        }

        #endregion Constructor(s)

        #region Event(s) : DecoderFileUpload

        /// <summary>
        /// Static, so handlers see uploads from every UIModel instance. Monitor_DeviceChanged
        /// raises it on the dispatcher thread, with the model as sender, whenever a change carries
        /// the UploadProgress flag.
        /// </summary>
        public static event EventHandler<DecoderFileUploadEventArgs> DecoderFileUploadUpdated;

        #endregion Event(s) : DecoderFileUpload

        #region Properties

        /// <summary>
        /// Gets DeviceController.
        /// </summary>
        public IDeviceController DeviceController { get; private set; }

        /// <summary>
        /// Holds every UI device, encoders and decoders together, with each serial number at most
        /// once because AddEncoder and AddDecoder check for it first.
        /// </summary>
        private UIDeviceCollection devices = new UIDeviceCollection();
        /// <summary>
        /// Gets Devices.
        /// </summary>
        public UIDeviceCollection Devices
        {
            get { return this.devices; }
        }

        /// <summary>
        /// Lock taken around lookups and edits of devices; it is public so other code can guard its
        /// own access to the same collection.
        /// </summary>
        private object syncLockDevices = new object();
        /// <summary>
        /// Gets SyncLockDevices.
        /// </summary>
        public object SyncLockDevices
        {
            get { return this.syncLockDevices; }
        }

        /// <summary>
        /// Encoders only, in the order set by the encoder order file (see AddEncoderOrdered); each
        /// serial appears at most once.
        /// </summary>
        private UIEncoderCollection encoders = new UIEncoderCollection();
        /// <summary>
        /// Gets Encoders.
        /// </summary>
        public UIEncoderCollection Encoders
        {
            get { return this.encoders; }
        }

        /// <summary>
        /// Guards encoders; AddEncoder takes it before syncLockDevices, and AddDecoder takes the
        /// decoder lock in the same order.
        /// </summary>
        private object syncLockEncoders = new object();
        /// <summary>
        /// Gets SyncLockEncoders.
        /// </summary>
        public object SyncLockEncoders
        {
            get { return this.syncLockEncoders; }
        }

        /// <summary>
        /// Decoders only, in the order set by the decoder order file (see AddDecoderOrdered); each
        /// serial appears at most once.
        /// </summary>
        private UIDecoderCollection decoders = new UIDecoderCollection();
        /// <summary>
        /// Gets Decoders.
        /// </summary>
        public UIDecoderCollection Decoders
        {
            get { return this.decoders; }
        }

        /// <summary>
        /// Guards decoders in AddDecoder, RemoveDevice and the decoder lookups in the monitors.
        /// </summary>
        private object syncLockDecoders = new object();
        /// <summary>
        /// Gets SyncLockDecoders.
        /// </summary>
        public object SyncLockDecoders
        {
            get { return this.syncLockDecoders; }
        }

        /// <summary>
        /// Exposes the dispatcher whose thread the monitors require.
        /// </summary>
        public Dispatcher ThreadDispatcher
        {
            get { return this.dispatcher; }
        }

        /// <summary>
        /// Encoders offered as decoding sources, plus one user-defined entry kept last; the
        /// constructor and the dispatcher-thread monitors change it without taking a lock.
        /// </summary>
        private UIDecodingSourceCollection uiDecodingSources = new UIDecodingSourceCollection();
        public UIDecodingSourceCollection UIDecodingSources
        {
            get { return this.uiDecodingSources; }
        }

        /// <summary>
        /// Decoders offered as RS-232 targets; entries are added only for decoders that are
        /// accessible and not Idle.
        /// </summary>
        private UIRS232DecoderTargetCollection uiRS232DecoderTargets = new UIRS232DecoderTargetCollection();

        public UIRS232DecoderTargetCollection UIRS232Targets
        {
            get { return this.uiRS232DecoderTargets; }
        }

        /// <summary>
        /// Set once in the constructor from the .chm file check.
        /// </summary>
        private bool isHelpAvailable;

        public bool IsHelpAvailable
        {
            get { return this.isHelpAvailable; }
        }

        #endregion Properties

        #region               Method(s)

        /// <summary>
        /// Matches core devices to the UI device by serial number and starts one background task
        /// per match to remove it from the controller, so the call returns before the removal has
        /// run.
        /// </summary>
        public void RemoveLostDevice(UIDevice lostDevice)
        {
            foreach (ValtaNix.Core.Device device in this.DeviceController.DeviceList)
            {
                if (device.DeviceInfo.SerialNumber == lostDevice.SerialNumber)
                {
                    Task.Factory.StartNew(() => { this.DeviceController.RemoveDevice(device); });
                }
            }
        }

        #region ChangePasswordOnDevices

        /// <summary>
        /// Changes the admin password on the given devices.
        /// </summary>
        /// <param name="devices"></param>
        /// <param name="currentPassword">The current password; it is copied and the copy is cleared when done.</param>
        /// <param name="newPassword">The new password; it is copied and the copy is cleared when done.</param>
        /// <param name="tryDefaultPassword"></param>
        /// <param name="tryNewPasswordFirst"></param>
        public PasswordChangeResults ChangePasswordOnDevices(IEnumerable<UIDevice> devices, ref char[] currentPassword, ref char[] newPassword, bool tryDefaultPassword, bool tryNewPasswordFirst)
        {
            // Combined as bit flags: each device's outcome is OR-ed in, so devices that give
            // Succeeded and Unavailable yield both flags in the one returned value.
            PasswordChangeResults resultsForAllDevices = 0;
            // Filled by the worker tasks, keyed by serial number, and read only after every task
            // has finished.
            Dictionary<string, Tuple<PasswordChangeResults, UserRole>> resultAndRoleBySerial = new Dictionary<string, Tuple<PasswordChangeResults, UserRole>>();
            List<Task> asyncDeviceUpdates = new List<Task>();

            // The tasks read private copies of both passwords; the caller's arrays are only read
            // here, and the copies are zeroed once every task has finished.
            char[] localCurrentPassword = new char[currentPassword.Length];
            char[] localNewPassword = new char[newPassword.Length];
            currentPassword.CopyTo(localCurrentPassword, 0);
            newPassword.CopyTo(localNewPassword, 0);

            // Only Accessible devices get a task. FoundByUpnp and Lost devices add Unavailable
            // directly, and any other accessibility value adds nothing for that device.
            foreach (var device in devices)
            {
                switch (device.Accessibility)
                {
                    case DeviceAccessibility.Accessible:
                        // Core device and serial are read on the calling thread, before the task
                        // starts, and each task captures its own copies of them.
                        ValtaNix.Core.Device coreDevice = device.CoreDevice;
                        string serial = coreDevice.DeviceInfo.SerialNumber;
                        asyncDeviceUpdates.Add(Task.Factory.StartNew(() =>
                        {
                            // Starts from NoActionTaken and Observer; a device whose lookups never
                            // grant Administrator or Installator rights ends with these values or
                            // the last role read.
                            PasswordChangeResults changeResult = PasswordChangeResults.NoActionTaken;
                            UserRole roleOnDevice = UserRole.Observer;
                            // The credential passed as the old password in the change; it switches
                            // to the default password only if that password grants Administrator
                            // or Installator rights.
                            char[] passwordToCheck = localCurrentPassword;

                            // If the new password already gives Administrator or Installator
                            // rights, nothing is changed on the device and the result is
                            // SucceededPasswordWasAlreadyValid, with roleOnDevice taken from that
                            // lookup.
                            if (tryNewPasswordFirst)
                            {
                                if (this.DeviceController.GetUserRoleOnDevice(coreDevice, "admin", localNewPassword, out roleOnDevice).IsSuccess)
                                {
                                    if (roleOnDevice == UserRole.Administrator || roleOnDevice == UserRole.Installator)
                                    {
                                        changeResult = PasswordChangeResults.SucceededPasswordWasAlreadyValid;
                                    }
                                }
                            }

                            if (changeResult == PasswordChangeResults.NoActionTaken)
                            {
                                // The default password is tried only when the current password is
                                // empty, is rejected, or gives just Observer or Guest rights.
                                if (localCurrentPassword.Length == 0 ||
                                    !this.DeviceController.GetUserRoleOnDevice(coreDevice, "admin", localCurrentPassword, out roleOnDevice).IsSuccess ||
                                    roleOnDevice == UserRole.Observer || roleOnDevice == UserRole.Guest)
                                {
                                    // The default password is tried only when the caller allows
                                    // it; if it fails or grants lower rights, passwordToCheck
                                    // stays the current password.
                                    if (tryDefaultPassword)
                                    {
                                        // GetUserRoleOnDevice takes a char array, so the literal
                                        // is converted to one here.
                                        char[] defaultPassword = "DEFAULT_DEVICE_PASSWORD".ToCharArray();
                                        if (this.DeviceController.GetUserRoleOnDevice(coreDevice, "admin", defaultPassword, out roleOnDevice).IsSuccess)
                                        {
                                            if (roleOnDevice == UserRole.Administrator || roleOnDevice == UserRole.Installator)
                                            {
                                                passwordToCheck = defaultPassword;
                                            }
                                        }
                                    }
                                }
                                // The role here is the one from the last successful lookup; a
                                // device that gave only Observer or Guest rights keeps
                                // NoActionTaken.
                                if (roleOnDevice == UserRole.Installator || roleOnDevice == UserRole.Administrator)
                                {
                                    // The change is made with the "admin" account, using either
                                    // the current or the default password as the old one, and
                                    // always the new password as the new one.
                                    var changePasswordResult = this.DeviceController.ChangeDevicePassword(coreDevice, "admin", passwordToCheck, localNewPassword);
                                    // Maps the device's result to a per-device outcome; see
                                    // GetPasswordChangeResultFromDeviceResult.
                                    changeResult = GetPasswordChangeResultFromDeviceResult(changePasswordResult);
                                }
                            }

                            // Tasks add results concurrently, and Dictionary is not thread-safe,
                            // so each add is made under the dictionary's own lock.
                            lock (resultAndRoleBySerial)
                            {
                                resultAndRoleBySerial.Add(serial, new Tuple<PasswordChangeResults, UserRole>(changeResult, roleOnDevice));
                            }
                        }));
                        break;
                    case DeviceAccessibility.FoundByUpnp:
                    case DeviceAccessibility.Lost:
                        // Devices that cannot be reached get no task; only the Unavailable flag
                        // records them.
                        resultsForAllDevices |= PasswordChangeResults.Unavailable;
                        break;
                }
            }


            if (asyncDeviceUpdates.Count > 0)
            {
                // Blocks the caller until every device task has finished; an exception thrown
                // inside a task comes back here as an AggregateException.
                Task.WaitAll(asyncDeviceUpdates.ToArray());
            }

            // Zeroed only after WaitAll, because the tasks read these copies until they end.
            Array.Clear(localCurrentPassword, 0, localCurrentPassword.Length);
            Array.Clear(localNewPassword, 0, localNewPassword.Length);

            // Runs on the caller's thread after all tasks: each device's role is written back to
            // the matching UIDevice and its outcome is OR-ed in. For example, Succeeded from one
            // device and FailedNoPermission from another return both flags.
            foreach (var item in resultAndRoleBySerial)
            {
                // Matches by serial number among the devices passed in; a result with no match
                // still adds its outcome flag but sets no role.
                var dev = devices.FirstOrDefault(thumb => thumb.SerialNumber == item.Key);
                if (null != dev)
                {
                    dev.UserRole = item.Value.Item2;
                }
                resultsForAllDevices |= item.Value.Item1;
            }

            return resultsForAllDevices;
        }

        /// <summary>
        /// Success gives Succeeded; too many failed attempts gives NoActionTaken; connection, send,
        /// receive, request and response errors, invalid password and account-in-use give
        /// FailedNoPermission; any other value gives FailedUnknownError.
        /// </summary>
        private static PasswordChangeResults GetPasswordChangeResultFromDeviceResult(ValtaNix.Core.Result result)
        {
            switch (result.Value)
            {
                case ResultValue.Success:
                    return PasswordChangeResults.Succeeded;
                case ResultValue.PasswordHasTooManyFailedAttempts:
                    return PasswordChangeResults.NoActionTaken;
                case ResultValue.UnknownHost:
                case ResultValue.ServerNotSupported:
                case ResultValue.ConnectFailed:
                case ResultValue.SendFailed:
                case ResultValue.SendTimeout:
                case ResultValue.PasswordInvalid:
                case ResultValue.ResponseNotValid:
                case ResultValue.ReceiveFailed:
                case ResultValue.RequestNotValid:
                case ResultValue.ErrorAccountInUse:
                    return PasswordChangeResults.FailedNoPermission;
                default:
                    return PasswordChangeResults.FailedUnknownError;
            }
        }

        #endregion ChangePasswordOnDevices

        #endregion Method(s)

        #region EventHandler(s)

        /// <summary>
        /// Runs on whatever thread the controller raises the event on. Invoke is synchronous, so
        /// that thread waits until the handler has finished on the dispatcher thread, and events
        /// are handled in the order they were raised.
        /// </summary>
        private void Monitor_DeviceListChangedWorker(object sender, DeviceListChangedEventArgs e)
        {
            this.dispatcher.Invoke(new Action<object, DeviceListChangedEventArgs>(this.Monitor_DeviceListChanged), sender, e);
        }

        /// <summary>
        /// Passes device changes to Monitor_DeviceChanged on the dispatcher thread, waiting for it
        /// to finish.
        /// </summary>
        private void Monitor_DeviceChangedWorker(object sender, DeviceChangedEventArgs e)
        {
            this.dispatcher.Invoke(new Action<object, DeviceChangedEventArgs>(this.Monitor_DeviceChanged), sender, e);
        }

        /// <summary>
        /// Passes contact failures to Monitor_DeviceContactFailed on the dispatcher thread, waiting
        /// for it to finish.
        /// </summary>
        private void Monitor_DeviceContactFailedWorker(object sender, IPAddressEventArgs e)
        {
            this.dispatcher.Invoke(new Action<object, IPAddressEventArgs>(this.Monitor_DeviceContactFailed), sender, e);
        }

        #endregion EventHandler(s)

        #region UI Thread Monitors

        private void Monitor_DeviceListChanged(object sender, DeviceListChangedEventArgs e)
        {
            // Guard for calls that did not come through the dispatcher; they are logged and
            // ignored, since the collections are changed only on its thread.
            if (Thread.CurrentThread != dispatcher.Thread)
            {
                Log.Error("Monitor_DeviceListChanged is called on a non-UI thread!");
                return;
            }

            // Events without a device carry nothing to add or remove.
            if (e.Device == null)
            {
                return;
            }

            // After AddDevice, the UI encoder or decoder with the new serial is looked up again,
            // because AddDevice may have kept an existing object. Each add checks accessibility
            // and state itself, so a device that is not yet ready is skipped here and added later
            // from Monitor_DeviceChanged.
            if (e.Change == DeviceListChange.Added)
            {
                this.AddDevice(e.Device);

                UIEncoder encoderToAddWhenAccessible = null;
                lock (this.syncLockEncoders)
                {
                    encoderToAddWhenAccessible = this.encoders.FirstOrDefault(enc => enc.SerialNumber == e.Device.DeviceInfo.SerialNumber);
                }
                if (encoderToAddWhenAccessible != null)
                {
                    this.AddDecodingSource(encoderToAddWhenAccessible);
                }

                UIDecoder decoderToAddWhenAccessible;
                lock (syncLockDecoders)
                {
                    decoderToAddWhenAccessible = this.decoders.FirstOrDefault(dec => dec.SerialNumber == e.Device.DeviceInfo.SerialNumber);
                }
                if (decoderToAddWhenAccessible != null)
                {
                    this.AddAvailableDecoderTarget(decoderToAddWhenAccessible);
                }

            }
            else if (e.Change == DeviceListChange.Removed)
            {
                // Removes the device from devices and from encoders or decoders; its
                // decoding-source or RS-232 entry is not touched by this call.
                this.RemoveDevice(e.Device);
            }
        }

        /// <summary>
        /// Monitor_DeviceChanged
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Monitor_DeviceChanged(object sender, DeviceChangedEventArgs e)
        {
            // Same dispatcher-thread guard as the list monitor; off-thread calls are logged and
            // dropped.
            if (Thread.CurrentThread != this.dispatcher.Thread)
            {
                Log.Error("Monitor_DeviceChanged is called on a non-UI thread!");
                return;
            }
            if (e.Device == null)
            {
                return;
            }

            // A flag set, so one event can update access, info, settings, statistics and upload
            // state together; each region below tests its own flag.
            var changes = e.Changes;
            UIDevice device;

            // Events for a serial with no UI device are ignored.
            lock (this.syncLockDevices)
            {
                device = this.devices.FirstOrDefault(dev => dev.SerialNumber == e.Device.DeviceInfo.SerialNumber);
            }
            if (device == null)
            {
                return;
            }

            #region Access

            if (changes.HasFlag(DeviceChanges.Accessibility))
            {
                // Only FoundByUpnp and Accessible update the shown address; an unreachable
                // device keeps its last known address.
                device.Accessibility = e.Device.Accessibility;

                // Lost and any other value fall through the switch without changing the address.
                switch (device.Accessibility)
                {
                    case DeviceAccessibility.FoundByUpnp:
                        device.IPAddress = e.Device.Address;
                        break;
                    case DeviceAccessibility.Accessible:
                        device.IPAddress = e.Device.Address;

                        // When the same event also carries the UserAccount flag, the refresh below
                        // handles it, so the role is refreshed only once.
                        if ((changes & DeviceChanges.UserAccount) == 0)
                        {
                            Task.Factory.StartNew(() => { this.UpdateUserRoleForDevice(device); });
                        }
                        break;
                }

                // Lost removes the encoder from the decoding sources and Accessible adds it (if
                // not Idle); FoundByUpnp changes neither list. Decoders follow the same rule for
                // RS-232 targets.
                UIEncoder encoder = device as UIEncoder;
                if (encoder != null)
                {
                    if (encoder.Accessibility == DeviceAccessibility.Lost)
                    {
                        this.RemoveDecodingSource(encoder);
                    }
                    else if (encoder.Accessibility == DeviceAccessibility.Accessible)
                    {
                        this.AddDecodingSource(encoder);
                    }
                }
                else
                {
                    // Every UI device that is not a UIEncoder is handled as a UIDecoder.
                    var decoder = device as UIDecoder;
                    if (decoder.Accessibility == DeviceAccessibility.Lost)
                    {
                        this.RemoveAvailableDecoderTarget(decoder);
                    }
                    else if (decoder.Accessibility == DeviceAccessibility.Accessible)
                    {
                        this.AddAvailableDecoderTarget(decoder);
                    }
                }
            }

            // The role lookup contacts the device, so it runs on a worker task;
            // UpdateUserRoleForDevice posts the result back to the dispatcher.
            if (changes.HasFlag(DeviceChanges.UserAccount))
            {
                Task.Factory.StartNew(() => { this.UpdateUserRoleForDevice(device); });
            }

            if (changes.HasFlag(DeviceChanges.DeviceTime))
            {
                device.DeviceTime = e.DeviceTime;
            }

            #endregion

            #region Info

            if (changes.HasFlag(DeviceChanges.Information))
            {
                // Works on a deep copy of the controller's info, so the values copied into the UI
                // come from one snapshot.
                var deviceInfo = e.Device.DeviceInfo.DeepClone() as DeviceInfoData;

                device.UiDeviceInfo.FirmwareRevision = deviceInfo.FirmwareRevision;
                device.UiDeviceInfo.HdmiOutEdid = deviceInfo.HdmiOutEdid;

                if (deviceInfo is DecoderInfoData)
                {
                    var garvevikDecoderData = deviceInfo as DecoderInfoData;
                    var decoder = device as UIDecoder;
                    // Taken before State is overwritten: Idle to Waiting gives true, Waiting to
                    // Decoding gives false, so the target list is offered the decoder only when it
                    // first leaves Idle.
                    bool decoderBecameReady = decoder.UiDecoderInfo.State == DecoderState.Idle && garvevikDecoderData.State != DecoderState.Idle;
                    decoder.UiDecoderInfo.State = garvevikDecoderData.State;
                    decoder.UiDecoderInfo.FailsafeFileName = garvevikDecoderData.FailsafeInfo.FileName;
                    decoder.UiDecoderInfo.FailsafeFileSize = garvevikDecoderData.FailsafeInfo.FileSize;
                    decoder.UiDecoderInfo.FailsafeFreeSpaceSize = garvevikDecoderData.FailsafeInfo.FreeSpaceSize;
                    decoder.UiDecoderInfo.FailsafeTotalSize = garvevikDecoderData.FailsafeInfo.TotalSize;

                    // Port statuses are copied only when exactly two entries exist; port 1 and 2
                    // follow the collection's enumeration order, and any other count leaves the
                    // old statuses in place.
                    if (garvevikDecoderData.NetworkStatusByPort.Count == 2)
                    {
                        try
                        {
                            var portPair1 = garvevikDecoderData.NetworkStatusByPort.ElementAt(0);
                            var portPair2 = garvevikDecoderData.NetworkStatusByPort.ElementAt(1);
                            decoder.UiDecoderInfo.NetworkPort1Status = portPair1.Value;
                            decoder.UiDecoderInfo.NetworkPort2Status = portPair2.Value;
                        }
                        catch (ArgumentNullException)
                        {
                            // NetworkStatus for Port 1 or 2 was null
                        }
                        catch (ArgumentOutOfRangeException)
                        {
                            // This should never happen
                        }
                    }

                    // Called after State was updated, because AddAvailableDecoderTarget rejects
                    // decoders still in Idle.
                    if (decoderBecameReady)
                    {
                        AddAvailableDecoderTarget(decoder);
                    }
                    // Only while decoding is the video mode of stream Stream1 shown; in any other
                    // state it is reset to the default mode.
                    if (decoder.UiDecoderInfo.State == DecoderState.Decoding)
                    {
                        // Requires Stream1 info to be present while Decoding; the frame size and
                        // rate of Stream1 become the shown mode.
                        decoder.UiDecoderInfo.DecodingStreamVideoMode = new VideoMode(garvevikDecoderData.InfoByStreamId[DecodeStreamId.Stream1].Information.FrameSize,
                            garvevikDecoderData.InfoByStreamId[DecodeStreamId.Stream1].Information.FrameRate, false);
                    }
                    else
                    {
                        decoder.UiDecoderInfo.DecodingStreamVideoMode = new VideoMode();
                    }
                }
                else
                {
                    if (deviceInfo is EncoderInfoData)
                    {
                        var garvevikEncoderData = deviceInfo as EncoderInfoData;
                        var encoder = device as UIEncoder;
                        // Same Idle-exit test as the decoder, taken before State is overwritten,
                        // so the encoder is offered as a decoding source only when it first leaves
                        // Idle.
                        bool encoderBecameReady = encoder.UiEncoderInfo.State == EncoderState.Idle && garvevikEncoderData.State != EncoderState.Idle;
                        encoder.UiEncoderInfo.State = garvevikEncoderData.State;
                        encoder.UiEncoderInfo.StreamAddress = garvevikEncoderData.StreamAddress;
                        encoder.UiEncoderInfo.HdmiInVideoPresent = garvevikEncoderData.HdmiInVideoPresent;
                        encoder.UiEncoderInfo.HdmiInVideoMode = garvevikEncoderData.HdmiInVideoMode;
                        encoder.UiEncoderInfo.AnalogInAudioPresent = garvevikEncoderData.AnalogInAudioPresent;
                        encoder.UiEncoderInfo.HdmiInAudioPresent = garvevikEncoderData.HdmiInAudioPresent;
                        encoder.UiEncoderInfo.DelayedRecordingInProgress = garvevikEncoderData.DelayedRecordingInProgress;
                        // The encoder's result is turned into a UI notification by
                        // UIDeviceInfo.NotificationFromResult.
                        encoder.UiEncoderInfo.Notification = UIDeviceInfo.NotificationFromResult(garvevikEncoderData.Result);

                        // The single port status is copied only when exactly one entry exists;
                        // otherwise the old status stays.
                        if (garvevikEncoderData.NetworkStatusByPort.Count == 1)
                        {
                            try
                            {
                                var portPair = garvevikEncoderData.NetworkStatusByPort.ElementAt(0);
                                encoder.UiEncoderInfo.NetworkPortStatus = portPair.Value;
                            }
                            catch (ArgumentNullException)
                            {
                                // NetworkStatus for Port 1 is null
                            }
                            catch (ArgumentOutOfRangeException)
                            {
                                // This should never happen
                            }
                        }

                        // Called after State was updated, because AddDecodingSource rejects
                        // encoders still in Idle.
                        if (encoderBecameReady)
                        {
                            AddDecodingSource(encoder);
                        }
                    }
                }
            }

            #endregion

            #region Settings

            if (changes.HasFlag(DeviceChanges.Settings))
            {
                // The differences are computed against the UI's current core settings before those
                // are replaced below; doing it after the assignment would compare the new settings
                // with themselves.
                var settingsDiffs = GetModifiedSettings(e.Device.DeviceSettings.DeepClone() as DeviceSettingsData, device.UiDeviceSettings.CoreDeviceSettings.DeepClone() as DeviceSettingsData);
                // A separate deep copy is the one stored on the core object and passed to the UI,
                // distinct from the copies used for the comparison.
                var deviceSettings = e.Device.DeviceSettings.DeepClone() as DeviceSettingsData;

                // Decoder settings go to the decoder branch; anything else is handled as encoder
                // settings.
                var garvevikDecoderSettings = deviceSettings as DecoderSettingsData;
                if (garvevikDecoderSettings != null)
                {
                    var decoder = device as UIDecoder;
                    UIDecoder.SyncSettingsWithCore(garvevikDecoderSettings, decoder.UiDecoderSettings);
                    decoder.CoreDecoder.DecoderSettings = garvevikDecoderSettings;

                    // When an editable copy exists, it receives the new master settings and the
                    // flags saying which groups changed, so it can tell which values moved
                    // underneath it.
                    if (decoder.EditableSettings != null)
                    {
                        decoder.EditableSettings.UpdateMasterSettings(garvevikDecoderSettings, settingsDiffs);
                    }
                }
                else
                {
                    var garvevikEncoderSettings = deviceSettings as EncoderSettingsData;
                    var encoder = device as UIEncoder;

                    UIEncoder.SyncSettingsWithCore(garvevikEncoderSettings, encoder.UiEncoderSettings);
                    encoder.CoreEncoder.EncoderSettings = garvevikEncoderSettings;

                    if (encoder.EditableSettings != null)
                    {
                        encoder.EditableSettings.UpdateMasterSettings(garvevikEncoderSettings, settingsDiffs);
                    }

                    // Refreshes the encoder's decoding-source name from its possibly changed
                    // friendly name.
                    this.UpdateDecodingSources(encoder);
                }
            }

            #endregion

            #region Statistics

            if (changes.HasFlag(DeviceChanges.Statistics))
            {
                var decoder = device as UIDecoder;
                if (decoder != null)
                {
                    // Only samples for stream Stream1 taken while it was decoding are added to the
                    // decoder's statistics.
                    foreach (var stat in e.Statistics)
                    {
                        // Items that are not DecoderStatistics are skipped.
                        var garvevikDecoderStat = stat as DecoderStatistics;

                        if (garvevikDecoderStat != null && 
                            garvevikDecoderStat.StatisticsByStreamId != null &&
                            garvevikDecoderStat.StatisticsByStreamId.ContainsKey(DecodeStreamId.Stream1) &&
                            garvevikDecoderStat.StatisticsByStreamId[DecodeStreamId.Stream1].CurrentState == DecoderState.Decoding)
                        {
                            decoder.UiDecoderStatistics.AddStatistics(garvevikDecoderStat.StatisticsByStreamId);
                        }
                    }
                }

                // Both casts are tried, and a device is at most one of the two types, so only one
                // loop does work.
                var encoder = device as UIEncoder;
                if (encoder != null)
                {
                    foreach (var stat in e.Statistics)
                    {
                        var garvevikEncoderStat = stat as EncoderStatistics;

                        if (garvevikEncoderStat != null && garvevikEncoderStat.StreamStatistics != null)
                        {
                            // Encoder samples count only while the stream is Encoding or
                            // Recording; samples from other states are dropped.
                            if (garvevikEncoderStat.StreamStatistics.CurrentState == EncoderState.Encoding ||
                                garvevikEncoderStat.StreamStatistics.CurrentState == EncoderState.Recording)
                            {
                                encoder.UiEncoderStatistics.AddStatistics(garvevikEncoderStat.StreamStatistics);
                            }
                        }
                    }
                }
            }

            #endregion

            #region File upload

            if (changes.HasFlag(DeviceChanges.UploadProgress))
            {
                if (DecoderFileUploadUpdated != null)
                {
                    // CompareExchange with null for both values only reads the delegate
                    // atomically, so the null check and the call below use the same handler list
                    // even if handlers unsubscribe meanwhile.
                    EventHandler<DecoderFileUploadEventArgs> toDispachIfNotNull =
                        Interlocked.CompareExchange(ref DecoderFileUploadUpdated, null, null);

                    if (null != toDispachIfNotNull)
                    {
                        toDispachIfNotNull(this, new DecoderFileUploadEventArgs(e.Device, e.FileUpload));
                    }
                }
            }

            #endregion
        }

        /// <summary>
        /// A slow or disconnected device's address changed or an valid ip was assigned.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Monitor_DeviceContactFailed(object sender, IPAddressEventArgs e)
        {
            // Same dispatcher-thread guard as the other monitors; this handler changes no
            // collection.
            if (Thread.CurrentThread != this.dispatcher.Thread)
            {
                Log.Error("Monitor_DeviceContactFailed is called on a non-UI thread!");
                return;
            }
            string address = e.Address.ToString();
        }

        /// <summary>
        /// Adds a core device to the UI collections and refreshes its user role when it is accessible.
        /// </summary>
        /// <param name="device">The core device to add</param>
        private void AddDevice(ValtaNix.Core.Device device)
        {
            // Anything that is not a core Encoder is passed on as a Decoder.
            ValtaNix.Core.Encoder encoder = device as ValtaNix.Core.Encoder;
            if (encoder != null)
            {
                this.AddEncoder(encoder);
            }
            else
            {
                this.AddDecoder(device as ValtaNix.Core.Decoder);
            }

            // Only accessible devices get a role refresh. The UI object is looked up by serial
            // because AddEncoder or AddDecoder may have kept an existing one instead of the new
            // one.
            if (device.Accessibility == DeviceAccessibility.Accessible)
            {
                UIDevice deviceInContainer;
                lock (this.syncLockDevices)
                {
                    deviceInContainer = this.devices.FirstOrDefault(dev => dev.SerialNumber == device.DeviceInfo.SerialNumber);
                }

                if (deviceInContainer != null)
                {
                    Task.Factory.StartNew(() => { this.UpdateUserRoleForDevice(deviceInContainer); });
                }
            }
        }

        private void AddEncoder(ValtaNix.Core.Encoder garvevikEncoder)
        {
            // A new UIEncoder is built before the check; when the serial is already listed, this
            // new object is added to neither collection.
            UIEncoder encoder = new UIEncoder(garvevikEncoder, this);
            lock (this.syncLockEncoders)
            {
                if (!this.encoders.Any(enc => enc.SerialNumber == encoder.SerialNumber))
                {
                    // Inserted under the encoder lock, at the place chosen by the order file.
                    this.AddEncoderOrdered(encoder);
                }
            }

            // Taken after the encoder lock has been released; devices gets the same object as
            // encoders, appended at the end.
            lock (this.syncLockDevices)
            {
                if (!this.devices.Any(enc => enc.SerialNumber == encoder.SerialNumber))
                {
                    this.devices.Add(encoder);
                }
            }
        }

        private void AddDecoder(ValtaNix.Core.Decoder garvevikDecoder)
        {
            // As in AddEncoder, the new UIDecoder is discarded when its serial is already present.
            UIDecoder decoder = new UIDecoder(garvevikDecoder, this);
            lock (this.syncLockDecoders)
            {
                if (!this.decoders.Any(dec => dec.SerialNumber == decoder.SerialNumber))
                {
                    // Inserted under the decoder lock, at the place chosen by the decoder order
                    // file.
                    this.AddDecoderOrdered(decoder);
                }
                

            }
            lock (this.syncLockDevices)
            {
                if (!this.devices.Any(dec => dec.SerialNumber == decoder.SerialNumber))
                {
                    this.devices.Add(decoder);
                }
            }
        }

        /// <summary>
        /// Remove a UIDevice from the DeviceCollection in the UI. Most of the time, this
        /// is because the DeviceController stopped communicating with the
        /// device (IP Changed, network cable unplugged, powered down, etc.)
        /// </summary>
        /// <param name="device">The device to be removed.</param>
        private void RemoveDevice(ValtaNix.Core.Device device)
        {
            // Finds the UI object by serial and removes it from devices under that collection's
            // lock.
            if (device != null)
            {
                UIDevice deviceInContainer;
                lock (this.syncLockDevices)
                {
                    deviceInContainer = this.devices.FirstOrDefault(dev => dev.SerialNumber == device.DeviceInfo.SerialNumber);
                    if (deviceInContainer != null)
                    {
                        this.devices.Remove(deviceInContainer);
                    }
                }
            }

            // The type of the core device decides which of the two lists is searched next.
            ValtaNix.Core.Decoder decoder = device as ValtaNix.Core.Decoder;
            if (decoder != null)
            {
                UIDecoder uiDecoder;
                lock (this.syncLockDecoders)
                {
                    // Looked up and removed inside one lock, so no other thread holding the lock
                    // can change the list between the two steps.
                    uiDecoder = this.decoders.FirstOrDefault(dec => dec.SerialNumber == device.DeviceInfo.SerialNumber);
                    this.decoders.Remove(uiDecoder);
                }
            }
            else
            {
                ValtaNix.Core.Encoder encoder = device as ValtaNix.Core.Encoder;
                if (encoder != null)
                {
                    UIEncoder uiEncoder;
                    lock (this.syncLockEncoders)
                    {
                        // Same lookup-and-remove as for decoders, under the encoder lock.
                        uiEncoder = this.encoders.FirstOrDefault(enc => enc.SerialNumber == device.DeviceInfo.SerialNumber);
                        this.encoders.Remove(uiEncoder);
                    }
                }
            }
        }

        private void FillDecodingSources()
        {
            if (this.uiDecodingSources != null)
            {
                IEnumerable<UIEncoder> readyEncoders;
                lock (this.syncLockEncoders)
                {
                    // Encoders count as ready when accessible and in Ready, Encoding, Recording or
                    // Recovering; Idle and any other states are left out.
                    readyEncoders = from e in this.Encoders
                                    where (e.Accessibility == DeviceAccessibility.Accessible &&
                                    (e.UiEncoderInfo.State == EncoderState.Ready ||
                                     e.UiEncoderInfo.State == EncoderState.Encoding ||
                                     e.UiEncoderInfo.State == EncoderState.Recording ||
                                     e.UiEncoderInfo.State == EncoderState.Recovering))
                                    select e;
                }

                foreach (UIEncoder e in readyEncoders)
                {
                    this.uiDecodingSources.Add(new UIDecodingSource(e, UIDecodingSourceType.Encoder));
                }
                // The user-defined entry, with no encoder, is appended last; AddDecodingSource
                // inserts in front of it, so it stays at the end.
                this.uiDecodingSources.Add(new UIDecodingSource((UIEncoder)null, UIDecodingSourceType.UserDefined));
            }
        }

        private void AddDecodingSource(UIEncoder newEncoder)
        {
            // IndexOf and Contains below are given new instances, so whether they match existing
            // entries depends on how UIDecodingSource defines equality.
            UIDecodingSource userDefinedSource = new UIDecodingSource((UIEncoder)null, UIDecodingSourceType.UserDefined);
            int indexToInsertAt = this.UIDecodingSources.IndexOf(userDefinedSource);

            // If no user-defined entry is found, nothing is inserted.
            if (indexToInsertAt >= 0)
            {
                UIDecodingSource encoderSource = new UIDecodingSource(newEncoder, UIDecodingSourceType.Encoder);
                if (encoderSource != null && !this.UIDecodingSources.Contains(encoderSource))
                {
                    // An accessible encoder that is not Idle goes just before the user-defined
                    // entry, so sources appear in the order they became ready.
                    if (newEncoder.Accessibility == DeviceAccessibility.Accessible && newEncoder.UiEncoderInfo.State != EncoderState.Idle)
                    {
                        this.uiDecodingSources.Insert(indexToInsertAt, encoderSource);
                    }
                }
            }
        }

        private void RemoveDecodingSource(UIEncoder encoder)
        {
            // Matches by encoder serial; the user-defined entry has no encoder and is never
            // matched.
            UIDecodingSource removedSource = this.uiDecodingSources.FirstOrDefault(src => src.Encoder != null && src.Encoder.SerialNumber == encoder.SerialNumber);
            if (removedSource != null)
            {
                this.uiDecodingSources.Remove(removedSource);
            }
        }

        private void UpdateDecodingSources(UIEncoder encoder)
        {
            // Only an encoder already listed as a source gets its name refreshed.
            UIDecodingSource encoderSource = this.UIDecodingSources.FirstOrDefault(src => src.Encoder != null && src.Encoder.SerialNumber == encoder.SerialNumber);
            if (encoderSource != null)
            {
                encoderSource.DisplayName = encoder.UiEncoderSettings.FriendlyName;
            }
        }

        private void FillAvailableDecoderTargets()
        {
            if (this.UIRS232Targets != null)
            {
                IEnumerable<UIDecoder> readyDecoders;
                lock (this.syncLockDecoders)
                {
                    // Decoders count as ready when accessible and in Failsafe, Waiting, Decoding,
                    // Recovering or Error.
                    readyDecoders = from e in this.Decoders
                                    where (e.Accessibility == DeviceAccessibility.Accessible &&
                                    (e.UiDecoderInfo.State == DecoderState.Failsafe ||
                                     e.UiDecoderInfo.State == DecoderState.Waiting ||
                                     e.UiDecoderInfo.State == DecoderState.Decoding ||
                                     e.UiDecoderInfo.State == DecoderState.Recovering ||
                                     e.UiDecoderInfo.State == DecoderState.Error))
                                    select e;
                }

                foreach (UIDecoder e in readyDecoders)
                {
                    this.UIRS232Targets.Add(new UIRS232DecoderTarget(e));
                }
            }
        }

        private void AddAvailableDecoderTarget(UIDecoder newDecoder)
        {
            // Existing targets are matched by address string. If one shares the decoder's address,
            // its decoder is replaced instead of a second target being added.
            UIRS232DecoderTarget rs232Target = this.UIRS232Targets.FirstOrDefault(src => src.Address == newDecoder.IPAddress.ToString());
            // Only accessible decoders that are not Idle are added or attached.
            if (newDecoder.Accessibility == DeviceAccessibility.Accessible && newDecoder.UiDecoderInfo.State != DecoderState.Idle)
            {
                if (rs232Target == null)
                {
                    this.UIRS232Targets.Add(new UIRS232DecoderTarget(newDecoder));
                }
                else
                {
                    rs232Target.Decoder = newDecoder;
                }
            }
        }

        private void RemoveAvailableDecoderTarget(UIDecoder decoderToRemove)
        {
            // Removal matches by the target decoder's serial, whereas adding matches by address.
            UIRS232DecoderTarget rs232Target = this.UIRS232Targets.FirstOrDefault(src => src.Decoder.SerialNumber == decoderToRemove.SerialNumber);
            if (rs232Target != null)
            {
                this.UIRS232Targets.Remove(rs232Target);
            }
        }

        /// <summary>
        /// Returns the setting groups that differ, as flags. For example, a new friendly name plus
        /// a different EDID give FriendlyName | Encoder_HdmiInEdid, which is 0x101.
        /// </summary>
        private static PossibleDeviceSettings GetModifiedSettings(DeviceSettingsData newDeviceSettings, DeviceSettingsData currentDeviceSettings)
        {
            PossibleDeviceSettings modifiedSettings = PossibleDeviceSettings.None;

            // The common fields are compared only when both sides are present; otherwise the
            // result is None.
            if (newDeviceSettings != null && currentDeviceSettings != null)
            {
                if (newDeviceSettings.FriendlyName != currentDeviceSettings.FriendlyName)
                {
                    modifiedSettings |= PossibleDeviceSettings.FriendlyName;
                }
                if (newDeviceSettings.HdmiAudioOut != currentDeviceSettings.HdmiAudioOut)
                {
                    modifiedSettings |= PossibleDeviceSettings.HdmiAudioOut;
                }
                if (newDeviceSettings.HdmiDisplay != currentDeviceSettings.HdmiDisplay)
                {
                    modifiedSettings |= PossibleDeviceSettings.HdmiDisplay;
                }
                if (!DeviceSettingsData.IsAllNetworkDataEqual(newDeviceSettings.AllNetworkData, currentDeviceSettings.AllNetworkData))
                {
                    modifiedSettings |= PossibleDeviceSettings.Network;
                }
            }

            // Decoder groups are compared when both sides are decoder settings; otherwise the
            // encoder groups are tried. A decoder on one side and an encoder on the other yield
            // only the common flags.
            ValtaNix.Core.DecoderSettingsData newDecoderSettings = newDeviceSettings as ValtaNix.Core.DecoderSettingsData;
            ValtaNix.Core.DecoderSettingsData currentDecoderSettings = currentDeviceSettings as ValtaNix.Core.DecoderSettingsData;
            if (newDecoderSettings != null && currentDecoderSettings != null)
            {
                // SequenceEqual compares the two sequences element by element in order, so equal
                // entries in a different order count as a change.
                if (!newDecoderSettings.StreamDataByStreamId.SequenceEqual(currentDecoderSettings.StreamDataByStreamId))
                {
                    modifiedSettings |= PossibleDeviceSettings.Decoder_Streams;
                }
                if (newDecoderSettings.DecoderVideoOut != currentDecoderSettings.DecoderVideoOut)
                {
                    modifiedSettings |= PossibleDeviceSettings.Decoder_VideoOut;
                }
                if (newDecoderSettings.EnableFailsafe != currentDecoderSettings.EnableFailsafe ||
                    newDecoderSettings.FailsafeDelay != currentDecoderSettings.FailsafeDelay)
                {
                    modifiedSettings |= PossibleDeviceSettings.Decoder_Failsafe;
                }
                // Actions are compared in the same ordered way as the stream data.
                if (!newDecoderSettings.ActionByStreamId.SequenceEqual(currentDecoderSettings.ActionByStreamId))
                {
                    modifiedSettings |= PossibleDeviceSettings.Decoder_Action;
                }
            }
            else
            {
                ValtaNix.Core.EncoderSettingsData newEncoderSettings = newDeviceSettings as ValtaNix.Core.EncoderSettingsData;
                ValtaNix.Core.EncoderSettingsData currentEncoderSettings = currentDeviceSettings as ValtaNix.Core.EncoderSettingsData;
                if (newEncoderSettings != null && currentEncoderSettings != null)
                {
                    if (newEncoderSettings.CaptureData != currentEncoderSettings.CaptureData)
                    {
                        modifiedSettings |= PossibleDeviceSettings.Encoder_Capture;
                    }
                    if (newEncoderSettings.DefaultBitmapPath != currentEncoderSettings.DefaultBitmapPath)
                    {
                        modifiedSettings |= PossibleDeviceSettings.Encoder_DefaultBitmapPath;
                    }
                    if (newEncoderSettings.EncoderVideoOut != currentEncoderSettings.EncoderVideoOut)
                    {
                        modifiedSettings |= PossibleDeviceSettings.Encoder_VideoOut;
                    }
                    if (newEncoderSettings.EncodingData != currentEncoderSettings.EncodingData)
                    {
                        modifiedSettings |= PossibleDeviceSettings.Encoder_Encoding;
                    }
                    // A null EDID on only one side counts as a change; two null EDIDs are equal.
                    if ((newEncoderSettings.HdmiInEdid == null && currentEncoderSettings.HdmiInEdid != null) ||
                                (newEncoderSettings.HdmiInEdid != null && currentEncoderSettings.HdmiInEdid == null))
                    {
                        modifiedSettings |= PossibleDeviceSettings.Encoder_HdmiInEdid;
                    }
                    else if (newEncoderSettings.HdmiInEdid != null && !newEncoderSettings.HdmiInEdid.SequenceEqual(currentEncoderSettings.HdmiInEdid))
                    {
                        modifiedSettings |= PossibleDeviceSettings.Encoder_HdmiInEdid;
                    }
                    if (newEncoderSettings.Multicast != currentEncoderSettings.Multicast)
                    {
                        modifiedSettings |= PossibleDeviceSettings.Encoder_Multicast;
                    }
                    if (newEncoderSettings.Recording != currentEncoderSettings.Recording)
                    {
                        modifiedSettings |= PossibleDeviceSettings.Encoder_Recording;
                    }
                    if (newEncoderSettings.RTSP != currentEncoderSettings.RTSP)
                    {
                        modifiedSettings |= PossibleDeviceSettings.Encoder_Rtsp;
                    }
                    if (newEncoderSettings.Action != currentEncoderSettings.Action)
                    {
                        modifiedSettings |= PossibleDeviceSettings.Encoder_Action;
                    }
                }
            }

            return modifiedSettings;
        }



        /// <summary>
        /// Each file holds one serial number per line, read in order until Peek reports the end. A
        /// missing or unreadable file is logged and leaves that list with whatever was read before
        /// the error. Returns true when either list has at least one entry.
        /// </summary>
        private bool LoadDevicesOrderedLists()
        {
            int countOfEncoders = 0;

            try
            {
                using (var sr = new StreamReader(FileLocations.OrderedEncodersListFilePath))
                {
                    while (sr.Peek() >= 0)
                    {
                        masterOrderListEncoders.Add(sr.ReadLine());
                        ++countOfEncoders;
                    }
                }
            }
            catch (Exception e)
            {
                Log.Error("ValtaNix unable to load ordered list of encoder units.", e);
            }

            int countOfDecoders = 0;

            try
            {
                using (var sr = new StreamReader(FileLocations.OrderedDecodersListFilePath))
                {
                    while (sr.Peek() >= 0)
                    {
                        masterOrderListDecoders.Add(sr.ReadLine());
                        ++countOfDecoders;
                    }
                }
            }
            catch (Exception e)
            {
                Log.Error("ValtaNix unable to load ordered list decoder units.", e);
            }

            return !((masterOrderListDecoders.Count + masterOrderListEncoders.Count) == 0);
        }

        /// <summary>
        /// Serial numbers in display order; a device's position in its list decides where
        /// AddEncoderOrdered or AddDecoderOrdered place it.
        /// </summary>
        private List<string> masterOrderListEncoders = new List<string>();
        private List<string> masterOrderListDecoders = new List<string>();

        /// <summary>
        /// With master A, B, C, D and encoders A, D, adding C (index 2): A is not found from index
        /// 2 but is in the list, so it is passed over; D is found at 3, so C goes before D, giving
        /// A, C, D. An existing serial missing from the master list also takes the new one in front
        /// of it.
        /// </summary>
        private void AddEncoderOrdered(UIEncoder newEncoder)
        {
            int indexOfNewinMasterList = masterOrderListEncoders.IndexOf(newEncoder.SerialNumber);
            // An empty order file, an empty collection or a serial missing from the order file
            // means the device is just appended.
            if (masterOrderListEncoders.Count == 0 || encoders.Count == 0 || indexOfNewinMasterList == -1)
            {
                encoders.Add(newEncoder);
            }
            else
            {
                bool newEncoderInserted = false;
                foreach (UIEncoder existingEncoder in encoders)
                {
                    // Searches from the new serial's position onward, so only existing encoders
                    // listed at or after it can come after it.
                    int newindex = masterOrderListEncoders.IndexOf(existingEncoder.SerialNumber, indexOfNewinMasterList);
                    if (newindex == -1)
                    {
                        if (masterOrderListEncoders.Contains(existingEncoder.SerialNumber))
                        {
                            continue;
                        }
                        encoders.Insert(encoders.IndexOf(existingEncoder), newEncoder);
                        newEncoderInserted = true;
                        // Leaving the loop right after Insert ends the enumeration, so the foreach
                        // never continues over the changed collection.
                        break;
                    }
                    int indexToInsert = encoders.IndexOf(existingEncoder);
                    encoders.Insert(indexToInsert, newEncoder);
                    newEncoderInserted = true;
                    break;
                }
                // Reached when every existing encoder is listed before the new one; then it goes
                // last.
                if (!newEncoderInserted)
                {
                    encoders.Add(newEncoder);
                }
            }
        }

        /// <summary>
        /// Same placement rule as AddEncoderOrdered, applied to decoders and the decoder order
        /// list.
        /// </summary>
        private void AddDecoderOrdered(UIDecoder newDecoder)
        {
            int indexOfNewinMasterList = masterOrderListDecoders.IndexOf(newDecoder.SerialNumber);
            if (masterOrderListDecoders.Count == 0 || decoders.Count == 0 || indexOfNewinMasterList == -1)
            {
                decoders.Add(newDecoder);
            }
            else
            {
                bool newDecoderInserted = false;
                foreach (UIDecoder existingDecoder in decoders)
                {
                    // Only existing decoders listed at or after the new serial's position can end
                    // up after it.
                    int newindex = masterOrderListDecoders.IndexOf(existingDecoder.SerialNumber, indexOfNewinMasterList);
                    if (newindex == -1)
                    {
                        if (masterOrderListDecoders.Contains(existingDecoder.SerialNumber))
                        {
                            continue;
                        }
                        decoders.Insert(decoders.IndexOf(existingDecoder), newDecoder);
                        newDecoderInserted = true;
                        break;
                    }
                    int indexToInsert = decoders.IndexOf(existingDecoder);
                    decoders.Insert(indexToInsert, newDecoder);
                    newDecoderInserted = true;
                    break;
                }
                // Every existing decoder is listed earlier, so the new one is appended.
                if (!newDecoderInserted)
                {
                    decoders.Add(newDecoder);
                }
            }
        }

        #endregion UI Thread Monitors

        #region        Helper(s)

        /// <summary>
        /// Called on worker tasks. Loads the saved user credentials, disposes them after use, and
        /// asks the device for that user's role. On success, the role is set directly on the
        /// dispatcher thread or posted there with BeginInvoke. A failed lookup or missing
        /// credentials leave the UI role unchanged; with no credentials, Guest is returned.
        /// </summary>
        private UserRole UpdateUserRoleForDevice(UIDevice device)
        {
            UserRole roleOnDevice = UserRole.Guest;
            using (var userCredentials = UserPersistedInfo.Load())
            {
                if (userCredentials != null)
                {
                    Result result = this.DeviceController.GetUserRoleOnDevice(device.CoreDevice, userCredentials.UserName, userCredentials.Password, out roleOnDevice);
                    if (result.IsSuccess)
                    {
                        if (this.dispatcher.Thread == Thread.CurrentThread)
                        {
                            device.UserRole = roleOnDevice;
                        }
                        else
                        {
                            Action<UIDevice, UserRole> updateUserRole = (d, r) =>
                            {
                                d.UserRole = r;
                            };
                            // BeginInvoke does not wait, so the worker task can end before the
                            // role is shown.
                            this.dispatcher.BeginInvoke(updateUserRole, device, roleOnDevice);
                        }
                    }
                }
            }

            return roleOnDevice;
        }

        #endregion
    }
}
