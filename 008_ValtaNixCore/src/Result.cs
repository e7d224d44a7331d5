using System;
using System.Globalization;
using Matrox.Utilities;

namespace ValtaNix.Core
{
    /// <summary>
    /// Outcome of an operation: a value, the part that produced it, optional details and an
    /// optional inner result that caused it.
    /// </summary>
    [Serializable]
    public class Result : IDeepCloneable
    {
        public Result()
        {
            Value = ResultValue.Success;
            Source = ResultSource.Unknown;
        }

        public Result(ResultValue value, ResultSource source)
            : this(value, source, null, null)
        {
        }

        public Result(ResultValue value, ResultSource source, string details)
            : this(value, source, details, null)
        {
        }

        public Result(ResultValue value, ResultSource source, Result innerResult)
            : this(value, source, null, innerResult)
        {
        }

        public Result(ResultValue value, ResultSource source, string details, Result innerResult)
        {
            Value = value;
            Source = source;
            Details = details;
            InnerResult = innerResult;
        }

        public ResultValue Value { get; set; }
        public ResultSource Source { get; set; }
        public string Details { get; set; }
        public Result InnerResult { get; set; }

        /// <summary>
        /// Only the Success value is a success; the inner result is not looked at.
        /// </summary>
        public bool IsSuccess
        {
            get { return Value == ResultValue.Success; }
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "{0} ({1}){2}{3}", Value, Source,
                string.IsNullOrEmpty(Details) ? string.Empty : ": " + Details,
                InnerResult == null ? string.Empty : " <- " + InnerResult);
        }

        public virtual object DeepClone()
        {
            return this.DeepClone(new Result());
        }

        /// <summary>
        /// Copies this result's members into obj, the inner result deep cloned; a null target
        /// yields null.
        /// </summary>
        protected Result DeepClone(Result obj)
        {
            if (obj == null)
            {
                return null;
            }

            obj.Value = this.Value;
            obj.Source = this.Source;
            obj.Details = this.Details;
            obj.InnerResult = this.InnerResult != null ? this.InnerResult.DeepClone() as Result : null;
            return obj;
        }
    }
}
