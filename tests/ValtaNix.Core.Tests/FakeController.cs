/*
 * Implements IDeviceController for the Core tests by routing every operation through Answer. Calls
 * therefore counts each request that reached it, failing ones included, and Broken turns each into
 * a RemotingException. Methods returning a collection wrap the single answer in a
 * ResultCollection. NewDecoder and NewEncoder build minimal devices that hold only a serial and
 * default settings, which the tests then adjust.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Net;
using System.Runtime.Remoting;
using ValtaNix.Core;

namespace ValtaNix.Core.Tests
{
    /// <summary>
    /// Stands in for the service's controller: counts the calls that reach it and answers with
    /// success, or throws RemotingException when Broken is set.
    /// </summary>
    internal class FakeController : IDeviceController
    {
        /// <summary>
        /// Read by the tests to prove a request was refused before reaching the service (Calls
        /// stays 0).
        /// </summary>
        public int Calls;
        public bool Broken;
        /// <summary>
        /// Exposed as DeviceList without copying. A test adds devices here before the controller is
        /// populated from it.
        /// </summary>
        public List<Device> Devices = new List<Device>();

        public event EventHandler<DeviceListChangedEventArgs> DeviceListChanged;
        public event EventHandler<DeviceChangedEventArgs> DeviceChanged;
        public event EventHandler<IPAddressEventArgs> DeviceContactFailed;

        public ICollection<Device> DeviceList { get { return Devices; } }
        public ReadOnlyCollection<VideoParameters> FixedVideoParametersCollection { get { return null; } }

        private Result Answer()
        {
            // Counted before the Broken check, so a call that throws is counted too.
            Calls++;
            if (Broken)
            {
                throw new RemotingException("service gone");
            }

            return new Result(ResultValue.Success, ResultSource.ControlService);
        }

        /// <summary>
        /// The answer is discarded, but the call still counts.
        /// </summary>
        public void TryContactDevice(IPAddress address) { Answer(); }
        public Result RemoveDevice(Device device) { return Answer(); }
        public ResultCollection Apply(Decoder decoder, DecoderSettingsData settings, string userName, char[] password) { return new ResultCollection(Answer()); }
        public ResultCollection Apply(Encoder encoder, EncoderSettingsData settings, string userName, char[] password) { return new ResultCollection(Answer()); }
        public ResultCollection Apply(Encoder encoder, EncoderSettingsData settings, DeviceSettingsExtraData extraData, string userName, char[] password) { return new ResultCollection(Answer()); }
        public Result Reboot(Device device, string userName, char[] password) { return Answer(); }
        public Result SetCurrentDateTimeToDevice(Device device, string userName, char[] password) { return Answer(); }
        public Result SetUserDefinedDateTime(Device device, SystemTime time, string userName, char[] password) { return Answer(); }
        public ResultCollection UploadFailsafeFile(Decoder decoder, string filePath, string userName, char[] password) { return new ResultCollection(Answer()); }
        public ResultCollection DeleteFailsafeFile(Decoder decoder, string fileName, string userName, char[] password) { return new ResultCollection(Answer()); }
        public ResultCollection DeleteAllFailsafeFiles(Decoder decoder, string userName, char[] password) { return new ResultCollection(Answer()); }

        public Result GetUserRoleOnDevice(Device device, string userName, char[] password, out UserRole role)
        {
            // Administrator is reported for any user name and password.
            role = UserRole.Administrator;
            return Answer();
        }

        public Result ChangeDevicePassword(Device device, string userName, char[] currentPassword, char[] newPassword) { return Answer(); }

        public static Decoder NewDecoder(string serial, string streamAddress)
        {
            var decoder = new Decoder { DecoderInfo = new DecoderInfoData { SerialNumber = serial }, DecoderSettings = new DecoderSettingsData() };
            // Only Stream1's address is set; everything else keeps the defaults of a new
            // DecoderSettingsData.
            decoder.DecoderSettings.StreamDataByStreamId[DecodeStreamId.Stream1].StreamAddress = streamAddress;
            return decoder;
        }

        public static Encoder NewEncoder(string serial)
        {
            // An empty serial here yields a device that the controller refuses outright.
            return new Encoder { EncoderInfo = new EncoderInfoData { SerialNumber = serial }, EncoderSettings = new EncoderSettingsData() };
        }
    }
}
