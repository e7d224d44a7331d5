/*
 * A Result that also carries the serial number of the device it concerns. Each constructor passes
 * its other arguments to the matching base constructor and then stores the serial. DeepClone makes
 * a new DeviceResult and fills it through the protected helper. A subclass can call that helper
 * with its own instance to reuse the base and serial copying.
 */
using System;

namespace ValtaNix.Core
{
    /// <summary>
    /// Result of an operation on one device, named by its serial number.
    /// </summary>
    [Serializable]
    public class DeviceResult : Result
    {
        /// <summary>
        /// Leaves SerialNumber null; DeepClone starts from this constructor and then fills the
        /// members.
        /// </summary>
        public DeviceResult()
        {
        }

        public DeviceResult(string deviceSerialNumber, ResultValue value, ResultSource source)
            : base(value, source)
        {
            SerialNumber = deviceSerialNumber;
        }

        public DeviceResult(string deviceSerialNumber, ResultValue value, ResultSource source, Result innerResult)
            : base(value, source, innerResult)
        {
            SerialNumber = deviceSerialNumber;
        }

        public DeviceResult(string deviceSerialNumber, ResultValue value, ResultSource source, string details)
            : base(value, source, details)
        {
            SerialNumber = deviceSerialNumber;
        }

        public DeviceResult(string deviceSerialNumber, ResultValue value, ResultSource source, string details, Result innerResult)
            : base(value, source, details, innerResult)
        {
            SerialNumber = deviceSerialNumber;
        }

        public string SerialNumber { get; set; }

        public override object DeepClone()
        {
            return this.DeepClone(new DeviceResult());
        }

        /// <summary>
        /// Base members are copied first, then the serial; a null target yields null.
        /// </summary>
        protected DeviceResult DeepClone(DeviceResult obj)
        {
            // A subclass may pass the result of an as cast, so null is turned back into null
            // instead of failing.
            if (obj == null)
            {
                return null;
            }

            base.DeepClone(obj);
            obj.SerialNumber = this.SerialNumber;
            return obj;
        }
    }
}
