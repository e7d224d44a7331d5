/*
 * Carries an operation outcome as an int Value plus an IsSuccess flag, with an optional low-level
 * ReturnCode. The public constructor derives success from Value, while FromReturnCode fills all
 * three fields through the private constructor. Equals, GetHashCode and ToString look at
 * ReturnCode only when Value is LowLevelError.
 */
using System;

namespace Garvevik.Common
{
    [Serializable]
    public class Result
    {
        public Result(int value)
        {
            Value = value;
            // All properties have public setters, so IsSuccess can later diverge from Value;
            // equality checks both.
            IsSuccess = value == (int)ResultValue.Success;
            ReturnCode = null;
        }

        /// <summary>
        /// Lets FromReturnCode build an instance and set each property itself, with no derivation
        /// from Value.
        /// </summary>
        private Result()
        { }

        public int? ReturnCode { get; set; }

        public int Value { get; set; }

        public bool IsSuccess { get; set; }

        /// <summary>
        /// Wraps a low-level return code. Value is always LowLevelError, even when retCode is
        /// Ok, so success must be read from IsSuccess rather than Value.
        /// </summary>
        public static Result FromReturnCode(int retCode)
        {
            var newResult = new Result();
            newResult.Value = (int)ResultValue.LowLevelError;
            newResult.IsSuccess = retCode == (int)GarvevikTypes.ReturnCode.Ok;
            newResult.ReturnCode = retCode;
            return newResult;
        }

        public static bool operator ==(Result result1, Result result2)
        {
            if (ReferenceEquals(result1, result2))
                return true;

            // The object casts keep these null tests from calling this operator again.
            if ((result1 as object == null) ||
                (result2 as object == null))
                return false;

            return result1.Equals(result2);
        }

        public static bool operator !=(Result result1, Result result2)
        {
            return !(result1 == result2);
        }

        public override bool Equals(object obj)
        {
            var result2 = obj as Result;

            if (result2 != null &&
                result2.Value == this.Value &&
                result2.IsSuccess == this.IsSuccess)
            {
                // ReturnCode only counts when Value is LowLevelError. Other results are equal
                // whatever their ReturnCode.
                if (result2.Value == (int)ResultValue.LowLevelError)
                {
                    // Result(LowLevelError) has a null ReturnCode, so it is unequal to any
                    // FromReturnCode result, which always has a value.
                    return result2.ReturnCode == this.ReturnCode;
                }
                else
                {
                    return true;
                }
            }
            else
            {
                return false;
            }
        }

        public override int GetHashCode()
        {
            // Value and IsSuccess are always hashed, matching the two fields Equals always
            // compares.
            var hashCode = this.Value.GetHashCode() ^ this.IsSuccess.GetHashCode();

            // ReturnCode is folded in only where Equals compares it, so equal results hash equal.
            // A null ReturnCode hashes to 0.
            if (this.Value == (int)ResultValue.LowLevelError)
                hashCode ^= ReturnCode.GetHashCode();

            return hashCode;
        }

        public override string ToString()
        {
            // A LowLevelError built through the int constructor has no ReturnCode and falls
            // through to the ResultValue name.
            if (this.Value == (int)ResultValue.LowLevelError && this.ReturnCode.HasValue)
            {
                return "Low-level error: " + ((GarvevikTypes.ReturnCode)this.ReturnCode.Value).ToString();
            }
            else
            {
                // A Value with no matching ResultValue member prints as its number.
                return ((ResultValue)this.Value).ToString();
            }
        }
    }
}
