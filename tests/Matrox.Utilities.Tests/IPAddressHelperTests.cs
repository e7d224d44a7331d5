/*
 * Checks IPAddressHelper's dotted-quad validation and its address ordering. The ordering treats
 * the four octets as one unsigned number with the first octet most significant.
 */
using System.Net;
using Xunit;

namespace Matrox.Utilities.Tests
{
    public class IPAddressHelperTests
    {
        [Theory]
        [InlineData("192.168.1.10", true)]
        [InlineData("192.168.1", false)]
        [InlineData("192.168.1.256", false)]
        [InlineData("192.168..1", false)]
        [InlineData("a.b.c.d", false)]
        [InlineData("", false)]
        public void OnlyFullDottedQuadsAreDecent(string text, bool decent)
        {
            Assert.Equal(decent, IPAddressHelper.IsDecentIPv4Address(text));
        }

        [Fact]
        public void AddressesCompareByTheirLeadingOctetFirst()
        {
            IPAddress low = IPAddress.Parse("10.0.0.255");
            IPAddress high = IPAddress.Parse("10.0.1.0");

            Assert.True(IPAddressHelper.IsLowerOrEqual(low, high));
            Assert.False(IPAddressHelper.IsGreaterOrEqual(low, high));
            Assert.True(IPAddressHelper.IsGreaterOrEqual(high, high));
            Assert.Equal(0x0A000100u, IPAddressHelper.IPAddressToValue(high));
        }
    }
}
