using System;
using Xunit;

namespace IndexerGadgetHelper.Tests
{
    /// <summary>
    /// Drives StatusHelper as the gadget does, with the Microsoft.Search.Interop stand-in set through the
    /// environment. The tests share the process environment, so they stay in this one class, which xunit
    /// never runs in parallel with itself.
    /// </summary>
    public class StatusHelperTests
    {
        /// <summary>
        /// Field initializers run before the constructor body, so the helper is created before this
        /// instance sets the variables; the tests expect values to be read at each call.
        /// </summary>
        private readonly IStatusHelper _Helper = new StatusHelper();

        public StatusHelperTests()
        {
            // Baseline is a running indexer, version 4, that is paused with reason 8, user active.
            Environment.SetEnvironmentVariable("WSEARCH_VERSION", "4.0");
            Environment.SetEnvironmentVariable("WSEARCH_ITEMS", "1200");
            Environment.SetEnvironmentVariable("WSEARCH_QUEUE", "10,5,2");
            Environment.SetEnvironmentVariable("WSEARCH_STATUS", "1,8");
        }

        [Fact]
        public void ReportsMajorVersion()
        {
            Assert.Equal(4, _Helper.GetWindowsSearchMajorVersion());
        }

        [Fact]
        public void ReportsItemsIndexed()
        {
            Assert.Equal(1200, _Helper.GetTotalItemsIndexed());
        }

        [Fact]
        public void PendingAddsTheThreeQueues()
        {
            // The three queues give 10 + 5 + 2 = 17.
            Assert.Equal(17, _Helper.GetPendingCount());
        }

        [Fact]
        public void ExternalPauseIsPaused()
        {
            // Reason 9 is an external pause.
            Environment.SetEnvironmentVariable("WSEARCH_STATUS", "1,9");
            Assert.True(_Helper.IsIndexerPaused());
        }

        [Fact]
        public void UserActivePauseIsBackedOff()
        {
            // The baseline reason 8 counts as backed off.
            Assert.True(_Helper.IsIndexerBackedOff());
        }

        [Fact]
        public void ReportsGadgetVersion()
        {
            Assert.Equal("1000", _Helper.GetGadgetVersion());
        }

        [Fact]
        public void ServiceNotRunningGivesFallbacksUntilItRuns()
        {
            Environment.SetEnvironmentVariable("WSEARCH_VERSION", null);
            // With no service, the expected values are version 3, counts of -1, and false for both
            // flags.
            Assert.Equal(3, _Helper.GetWindowsSearchMajorVersion());
            Assert.Equal(-1, _Helper.GetTotalItemsIndexed());
            Assert.Equal(-1, _Helper.GetPendingCount());
            Assert.False(_Helper.IsIndexerPaused());
            Assert.False(_Helper.IsIndexerBackedOff());

            // The same helper must give real values once the service runs again.
            Environment.SetEnvironmentVariable("WSEARCH_VERSION", "4.0");
            Assert.Equal(1200, _Helper.GetTotalItemsIndexed());
            Assert.Equal(4, _Helper.GetWindowsSearchMajorVersion());
        }

        [Fact]
        public void UnreadableQueueGivesMinusOneThenAFreshCatalogWorks()
        {
            Environment.SetEnvironmentVariable("WSEARCH_QUEUE", "10,five,2");
            // "five" makes int.Parse throw, which should give -1.
            Assert.Equal(-1, _Helper.GetPendingCount());

            Environment.SetEnvironmentVariable("WSEARCH_QUEUE", "10,5,2");
            Assert.Equal(17, _Helper.GetPendingCount());
        }

        [Fact]
        public void EachPauseReasonCountsForItsOwnCallOnly()
        {
            // A user-active pause alone is not reported as paused.
            Assert.False(_Helper.IsIndexerPaused());

            Environment.SetEnvironmentVariable("WSEARCH_STATUS", "1,9");
            // An external pause alone is not reported as backed off.
            Assert.False(_Helper.IsIndexerBackedOff());
        }
    }
}
