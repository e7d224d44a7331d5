/*
 * Adds a decode stream identifier to a low-level result. Each constructor passes its other
 * arguments unchanged to the matching LowLevelResult constructor and then stores the stream, so
 * the Success/Fail mapping and any built Details text come from there. Cloning follows the same
 * chain: DeepClone makes an empty instance, and the protected overload lets LowLevelResult and its
 * base copy their members before StreamId is copied.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Xml.Serialization;

namespace ValtaNix.Core
{
    [Serializable]
    public class LowLevelStreamResult : LowLevelResult
    {
        /// <summary>
        /// Defaults to Stream1, and the base constructor leaves Error as Success.
        /// </summary>
        public LowLevelStreamResult()
        {
            StreamId = DecodeStreamId.Stream1;
        }

        // Novice interface
        public LowLevelStreamResult(string deviceSerialNumber, LowLevelErrorCode errorCode, ResultSource source, DecodeStreamId streamId)
            : base(deviceSerialNumber, errorCode, source)
        {
            StreamId = streamId;
        }

        public LowLevelStreamResult(string deviceSerialNumber, LowLevelErrorCode errorCode, ResultSource source, DecodeStreamId streamId, Result innerResult)
            : base(deviceSerialNumber, errorCode, source, innerResult)
        {
            StreamId = streamId;
        }

        // Expert interface
        public LowLevelStreamResult(string deviceSerialNumber, LowLevelErrorCode errorCode, ResultSource source, DecodeStreamId streamId, string details)
            : base(deviceSerialNumber, errorCode, source, details)
        {
            StreamId = streamId;
        }

        // Expert interface
        public LowLevelStreamResult(string deviceSerialNumber, LowLevelErrorCode errorCode, ResultSource source, DecodeStreamId streamId, string details, Result innerResult)
            : base(deviceSerialNumber, errorCode, source, details, innerResult)
        {
            StreamId = streamId;
        }

        public DecodeStreamId StreamId { get; set; }

        public override object DeepClone()
        {
            return this.DeepClone(new LowLevelStreamResult());
        }

        /// <summary>
        /// The call on base resolves to LowLevelResult's overload, because obj converts to that
        /// type. That call copies Error and the base members before StreamId is set here.
        /// </summary>
        protected LowLevelStreamResult DeepClone(LowLevelStreamResult obj)
        {
            if (obj == null)
            {
                return null;
            }

            // Clone Members from base class
            base.DeepClone(obj);

            // Clone members from this class
            obj.StreamId = this.StreamId;
            // Finished cloning
            return obj;
        }
    }
}
