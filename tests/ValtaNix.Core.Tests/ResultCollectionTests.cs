/*
 * Pins down how ResultCollection summarizes its results. An empty collection counts as complete
 * success, total failure and success present all at once, while a mixed one is neither extreme.
 * Filter and FilterOut match the outer source, plus the inner result's source when a second one is
 * given.
 */
using ValtaNix.Core;
using Xunit;

namespace ValtaNix.Core.Tests
{
    public class ResultCollectionTests
    {
        [Fact]
        public void EmptyCollectionIsBothCompleteSuccessAndTotalFailure()
        {
            var results = new ResultCollection();

            Assert.True(results.IsCompleteSuccess());
            Assert.True(results.IsTotalFailure());
            Assert.True(results.IsSuccessPresent());
            Assert.False(results.IsFailurePresent());
            Assert.Equal("No result", results.ToString());
        }

        [Fact]
        public void MixedCollectionIsNeitherCompleteSuccessNorTotalFailure()
        {
            var results = new ResultCollection(new Result(ResultValue.Success, ResultSource.Core));
            results.Add(new DeviceResult("E1", ResultValue.FailBadCredentials, ResultSource.ControlService));

            Assert.False(results.IsCompleteSuccess());
            Assert.False(results.IsTotalFailure());
            Assert.True(results.IsSuccessPresent());
            Assert.True(results.IsFailurePresent());
            Assert.StartsWith("0: Success", results.ToString());
        }

        [Fact]
        public void FiltersLookAtTheInnerResultSource()
        {
            var results = new ResultCollection(new Result(ResultValue.Fail, ResultSource.ControlService, new Result(ResultValue.Fail, ResultSource.WebService)));
            results.Add(new Result(ResultValue.Fail, ResultSource.ControlService));
            results.Add(new Result(ResultValue.Success, ResultSource.Core));

            // Only the first result has a ControlService source with a WebService inner one, so
            // FilterOut keeps the other two. With one argument, both ControlService results match
            // whatever their inner result.
            Assert.Single(results.Filter(ResultSource.ControlService, ResultSource.WebService));
            Assert.Equal(2, results.FilterOut(ResultSource.ControlService, ResultSource.WebService).Count);
            Assert.Equal(2, results.Filter(ResultSource.ControlService).Count);
            Assert.Single(results.FilterOut(ResultSource.ControlService));
        }
    }
}
