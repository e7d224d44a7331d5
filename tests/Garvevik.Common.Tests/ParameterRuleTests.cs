/*
 * Unit tests for Garvevik.Common value types: dirty tracking and equality of network info, value
 * equality, hashing and text of encoding parameters, and how Result wraps low-level return codes.
 * Each test builds its own values, so the tests share no state and need no order.
 */
using Xunit;
using T = Garvevik.Common.GarvevikTypes;

namespace Garvevik.Common.Tests
{
    public class ParameterRuleTests
    {
        /// <summary>
        /// Returns a new, fully filled instance on each call, so one copy can be changed without
        /// touching the others, and comparing two calls tests value equality rather than reference
        /// identity.
        /// </summary>
        private static T.EncodingParam Encoding()
        {
            return new T.EncodingParam
            {
                FrameSize = new T.Size(1280, 720), TargetBitrate = 4000,
                Gop = new T.GroupOfPictures { IFrameInterval = 30, PFrameInterval = 1 },
                RateControl = new T.RateControlParam { Enable = true, QPMinI = 10, QPMaxI = 40 },
                MulticastAddress = new byte[] { 239, 1, 1, 200 }, MulticastTtl = 4
            };
        }

        [Fact]
        public void NewNetworkInfoStartsCleanAndAnEditMakesItDirty()
        {
            var info = new NetworkInfoData("eth0", "enc-1", "192.168.1.10", "255.255.255.0", "192.168.1.1", 1);
            Assert.False(info.IsDirty);

            var edited = new NetworkInfoData("eth0", "enc-1", "192.168.1.10", "255.255.255.0", "192.168.1.1", 1);
            edited.DhcpState = true;
            Assert.True(edited.IsDirty);
            // The dirty flag is not part of equality.
            Assert.True(info == edited);

            // Changing a field that takes part in equality, here the gateway, makes the two
            // unequal.
            edited.IPv4Gateway = "192.168.1.254";
            Assert.True(info != edited);
        }

        [Fact]
        public void EncodingParamsDifferingOnlyInRateControlAreUnequal()
        {
            var other = Encoding();
            other.RateControl.QPMaxI = 51;

            // Two separately built instances must compare and hash alike, while QPMaxI 40 against
            // 51, nested inside RateControl, must alone make them differ.
            Assert.True(Encoding() == Encoding());
            Assert.Equal(Encoding().GetHashCode(), Encoding().GetHashCode());
            Assert.True(Encoding() != other);
        }

        [Fact]
        public void EncodingParamPrintsTheMulticastAddressInArrayOrder()
        {
            Assert.Contains("multicast address = 239.1.1.200 and", Encoding().ToString());
        }

        [Theory]
        [InlineData((int)T.ReturnCode.Ok, true)]
        [InlineData((int)T.ReturnCode.FailBadParameter, false)]
        public void LowLevelResultIsSuccessOnlyForOk(int returnCode, bool success)
        {
            // In both cases the value is LowLevelError; only IsSuccess follows the code, and the
            // text is the prefix plus the ReturnCode enum name.
            var result = Result.FromReturnCode(returnCode);
            Assert.Equal(success, result.IsSuccess);
            Assert.Equal((int)ResultValue.LowLevelError, result.Value);
            Assert.Equal("Low-level error: " + (T.ReturnCode)returnCode, result.ToString());
        }

        [Fact]
        public void ResultsCompareReturnCodesOnlyForLowLevelErrors()
        {
            Assert.True(new Result((int)ResultValue.Success).IsSuccess);
            // Both are low-level errors, so codes 1 and 2 decide equality here.
            Assert.True(Result.FromReturnCode(1) != Result.FromReturnCode(2));

            // For OperationFailed, the ReturnCode 3 set here is ignored by both == and
            // GetHashCode.
            var withCode = new Result((int)ResultValue.OperationFailed) { ReturnCode = 3 };
            Assert.True(withCode == new Result((int)ResultValue.OperationFailed));
            Assert.Equal(withCode.GetHashCode(), new Result((int)ResultValue.OperationFailed).GetHashCode());
            // A low-level error made without a code names its value.
            Assert.Equal("LowLevelError", new Result((int)ResultValue.LowLevelError).ToString());
        }
    }
}
