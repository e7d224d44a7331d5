/*
 * Unit tests pin down how user credentials round-trip through their byte form and how the decoder
 * and encoder statistics accumulators turn successive polls into rates. Each case builds a fresh
 * object, feeds it fixed inputs and checks exact results, so the expected numbers below are worked
 * from those inputs.
 */
using ValtaNix.Core;
using ValtaNix.UI;
using Xunit;

namespace ValtaNix.UI.Tests
{
    public class UserCredentialsTests
    {
        [Fact]
        public void SerializedCredentialsReadBackTheSame()
        {
            // The accented character checks that a non-ASCII password survives serialization.
            var credentials = new UserCredentials("admin", "s3cr\u00e9t".ToCharArray());

            UserCredentials read = UserCredentials.Deserialize(UserCredentials.Serialize(credentials));

            Assert.Equal("admin", read.UserName);
            Assert.Equal("s3cr\u00e9t".ToCharArray(), read.Password);
        }

        [Fact]
        public void CorruptPasswordLengthReadsAsNull()
        {
            byte[] data = UserCredentials.Serialize(new UserCredentials("admin", "pw".ToCharArray()));
            data[6] = 0xFF; // low byte of the Int32 char count after "admin": 255 chars, more than the data holds

            // A count larger than the remaining bytes makes Deserialize return null instead of
            // throwing.
            Assert.Null(UserCredentials.Deserialize(data));
        }
    }

    public class StatsAccumulatorTests
    {
        [Fact]
        public void DecoderRatesComeFromTheLastTwoPolls()
        {
            var stats = new DecoderStatsAccumulator();
            stats.AddStatistics(new DecodingStreamStatistics(1000000, 4000000, 0, 30, 0, 0, 0));
            stats.AddStatistics(new DecodingStreamStatistics(2000000, 10000000, 0, 90, 0, 0, 0));

            // Cumulative rates use the newest poll alone: 10000000 over 2000000 gives 5, and 90
            // frames over 2000000 likewise give 45. Current rates use the differences between the
            // two polls: 6000000 bits and 60 frames over a gap of 1000000.
            Assert.Equal(5.0, stats.CumulativeBitRate, 6);
            Assert.Equal(6.0, stats.CurrentBitRate, 6);
            Assert.Equal(60.0, stats.CurrentFrameRate, 6);
            Assert.Equal(45.0, stats.CumulativeFrameRate, 6);
        }

        [Fact]
        public void DecoderPollsWithTheSameTimeGiveZeroCurrentRate()
        {
            var stats = new DecoderStatsAccumulator();
            stats.AddStatistics(new DecodingStreamStatistics(1000000, 4000000, 0, 30, 0, 0, 0));
            stats.AddStatistics(new DecodingStreamStatistics(1000000, 4000000, 0, 30, 0, 0, 0));

            // A zero time gap between the two polls yields 0 rather than a division result.
            Assert.Equal(0.0, stats.CurrentBitRate);
            Assert.Equal(0.0, stats.CurrentFrameRate);
        }

        [Fact]
        public void EncoderAverageSpansTheOldestAndNewestOfFivePolls()
        {
            var stats = new EncoderStatsAccumulator();
            for (ulong i = 1; i <= 6; i++)
            {
                stats.AddStatistics(new EncodingStreamStatistics(i * 1000000, 2000000, 30, i * 2000000, i * 30));
            }

            // Polls 2..6 are kept: 4 s, 8 Mbit and 120 frames between the oldest and the newest.
            Assert.Equal(2.0, stats.AverageBitRate, 6);
            Assert.Equal(30.0, stats.AverageFrameRate, 6);
            // The last-second values match the constant 2000000 and 30 that each poll carries.
            Assert.Equal(2.0, stats.BitRateLastSec, 6);
            Assert.Equal(30.0, stats.FrameRateLastSec, 6);
        }
    }
}
