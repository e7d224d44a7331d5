/*
 * Holds one outcome as a value, a source, details and a chain of inner results, serializable with
 * protobuf-net. ToString flattens the chain into one line.
 */
using System;
using System.Globalization;
using ProtoBuf;

namespace Garvevik.Types
{
    /// <summary>
    /// Outcome of one device operation: a value, the part that produced it, optional details and
    /// an optional inner result. Device-side twin of ValtaNix.Core.Result (same member names).
    /// </summary>
    [Serializable]
    [ProtoContract]
    public class Result
    {
        /// <summary>
        /// Success and Unknown are the first members of their enums, so a plain new Result() reads
        /// as a success.
        /// </summary>
        public Result()
            : this(ResultValue.Success, ResultSource.Unknown)
        {
        }

        public Result(ResultValue value, ResultSource source)
            : this(value, source, null)
        {
        }

        public Result(ResultValue value, ResultSource source, string details)
            : this(value, source, details, null)
        {
        }

        public Result(ResultValue value, ResultSource source, string details, Result innerResult)
        {
            Value = value;
            Source = source;
            Details = details;
            InnerResult = innerResult;
        }

        [ProtoMember(1)]
        public ResultValue Value { get; set; }

        [ProtoMember(2)]
        public ResultSource Source { get; set; }

        [ProtoMember(3)]
        public string Details { get; set; }

        [ProtoMember(4)]
        public Result InnerResult { get; set; }

        /// <summary>
        /// Only Success counts; every other value, InvalidParameters included, is a failure.
        /// </summary>
        public bool IsSuccess
        {
            get { return Value == ResultValue.Success; }
        }

        /// <summary>
        /// For example, Value FailSendTimeout, Source WebService, Details "no answer" and
        /// InnerResult new Result() give "FailSendTimeout (WebService): no answer &lt;- Success
        /// (Unknown)". The inner part comes from its own ToString, so the chain prints through to
        /// its end.
        /// </summary>
        public override string ToString()
        {
            string text = String.Format(CultureInfo.InvariantCulture, "{0} ({1})", Value, Source);
            if (!String.IsNullOrEmpty(Details))
            {
                text += ": " + Details;
            }

            if (InnerResult != null)
            {
                text += " <- " + InnerResult;
            }

            return text;
        }
    }
}
