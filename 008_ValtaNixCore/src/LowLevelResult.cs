/*
 * Wraps a low-level error code in a device result. Each constructor maps code zero to Success and
 * any other code to Fail before passing the serial number, source and any details or inner result
 * to the base class, then keeps the code in Error. DeepClone makes an empty instance and fills it
 * through the protected overload. That overload lets the base class copy its members first and
 * then copies Error, so derived classes can chain the same way.
 */
using System;
using System.Xml.Serialization;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;

namespace ValtaNix.Core
{
    [Serializable]
    public class LowLevelResult : DeviceResult
    {
        /// <summary>
        /// Starts with Error as Success. DeepClone uses this constructor to make the empty target
        /// it then fills.
        /// </summary>
        public LowLevelResult()
        {
            Error = LowLevelErrorCode.Success;
        }

        // Novice interface
        public LowLevelResult(string deviceSerialNumber, LowLevelErrorCode errorCode, ResultSource source)
            : base(deviceSerialNumber, errorCode == 0 ? ResultValue.Success : ResultValue.Fail, source)
        {
            Error = errorCode;
            // Builds details from the outcome and code, e.g. "Fail: <code name>"; the expert
            // constructors take caller text instead.
            Details = string.Format(CultureInfo.InvariantCulture, @"{0}: {1}", Value, Error);
        }

        /// <summary>
        /// Like the novice constructor, but also hands innerResult to the base. Details is still
        /// built from Value and Error, not taken from the caller.
        /// </summary>
        public LowLevelResult(string deviceSerialNumber, LowLevelErrorCode errorCode, ResultSource source, Result innerResult)
            : base(deviceSerialNumber, errorCode == 0 ? ResultValue.Success : ResultValue.Fail, source, innerResult)
        {
            Error = errorCode;
            Details = string.Format(CultureInfo.InvariantCulture, @"{0}: {1}", Value, Error);
        }

        // Expert interface
        public LowLevelResult(string deviceSerialNumber, LowLevelErrorCode errorCode, ResultSource source, string details)
            : base(deviceSerialNumber, errorCode == 0 ? ResultValue.Success : ResultValue.Fail, source, details)
        {
            Error = errorCode;
        }

        // Expert interface
        public LowLevelResult(string deviceSerialNumber, LowLevelErrorCode errorCode, ResultSource source, string details, Result innerResult)
            : base(deviceSerialNumber, errorCode == 0 ? ResultValue.Success : ResultValue.Fail, source, details, innerResult)
        {
            Error = errorCode;
        }

        /// <summary>
        /// Only the constructors tie this code to the base Success/Fail value. Setting Error later
        /// leaves Value unchanged, so a nonzero code can sit next to a Success outcome.
        /// </summary>
        public LowLevelErrorCode Error { get; set; }

        public override object DeepClone()
        {
            return this.DeepClone(new LowLevelResult());
        }

        /// <summary>
        /// A null target returns null with nothing copied. Otherwise obj is filled in place and the
        /// same instance is returned.
        /// </summary>
        protected LowLevelResult DeepClone(LowLevelResult obj)
        {
            if (obj == null)
            {
                return null;
            }

            // Clone Members from base class
            base.DeepClone(obj);

            // Clone members from this class
            obj.Error = this.Error;
            // Finished cloning
            return obj;
        }
    }
}
