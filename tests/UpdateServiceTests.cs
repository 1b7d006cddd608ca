/*
 * Tests UpdateService over a scripted facade. It covers how the self-update and bases codes
 * combine into one result, logging when the engine throws, calls made before any update, the
 * test-mode decorator and the pool adapter's timeout. A StringWriter collects the log so tests can
 * search its text. Each service built here shares the one facade, so its call count and script
 * carry across a test.
 */
using System;
using System.IO;
using System.Threading;
using Enterprise.Common.Ksn;
using Enterprise.Common.Logging;
using Enterprise.Common.Patterns.ObjectsPooling;
using Enterprise.Common.Services.ServiceProcessManagement;
using Enterprise.Common.Threading;
using Enterprise.Configuration.Subsets.Updates;
using Enterprise.UpdaterFacade.UpdaterServices;
using Enterprise.UpdaterFacade.UpdaterServices.Adapters;
using Enterprise.UpdaterPDK.Interfaces;
using Xunit;

namespace Enterprise.UpdaterFacade.Tests
{
    public class UpdateServiceTests
    {
        /// <summary>
        /// Holds the service's log output for text assertions.
        /// </summary>
        private readonly StringWriter _log = new StringWriter();
        private readonly FakeUpdaterFacade _facade = new FakeUpdaterFacade();

        private UpdateService CreateService() =>
            new UpdateService(new FakeUpdaterFacadeProvider { Facade = _facade }, new SupportInformationLogger(_log), new ConcurrenceGuard(), new UpdateReportBuilder());

        /// <summary>
        /// Each row gives the self-update code, bases code, retranslation flag and expected result.
        /// A missing self-update file wins over a successful or still-in-progress bases result. A
        /// self-update still in progress does not spoil bases success. A bases connection failure
        /// wins over a missing self-update file. Success in retranslation mode becomes
        /// RetranslationDoesNotNeedToBeUpdated, and the unknown bases code 9999 becomes
        /// UnknownError.
        /// </summary>
        [Theory]
        [InlineData(UpdateResultCode.UpdateFileIsMissing, (int)UpdateResultCode.Success, false, UpdateResultCode.UpdateFileIsMissing)]
        [InlineData(UpdateResultCode.UpdateFileIsMissing, (int)UpdateResultCode.SelfUpdateStillInProgress, false, UpdateResultCode.UpdateFileIsMissing)]
        [InlineData(UpdateResultCode.SelfUpdateStillInProgress, (int)UpdateResultCode.Success, false, UpdateResultCode.Success)]
        [InlineData(UpdateResultCode.UpdateFileIsMissing, (int)UpdateResultCode.ConnectionFailure, false, UpdateResultCode.ConnectionFailure)]
        [InlineData(UpdateResultCode.Success, (int)UpdateResultCode.Success, true, UpdateResultCode.RetranslationDoesNotNeedToBeUpdated)]
        [InlineData(UpdateResultCode.SelfUpdateStillInProgress, 9999, false, UpdateResultCode.UnknownError)]
        public void Update_GivesTheTotalResultCode(UpdateResultCode selfUpdateCode, int basesCode, bool isRetranslationMode, UpdateResultCode expected)
        {
            _facade.OnUpdate = _ => new UpdaterResult((int)selfUpdateCode, basesCode, new[] { "Reboot" });

            UpdateResult result = CreateService().Update(TestData.Arguments(isRetranslationMode));

            Assert.Equal(expected, result.UpdateResultCode);
            // The requested actions are expected unchanged, whatever the codes.
            Assert.Equal(new[] { "Reboot" }, result.UpdaterRequestedActions);
            // The report names the source taken from the arguments.
            Assert.Contains("file:///source", result.UpdateReport);
        }

        [Fact]
        public void Update_LogsTheCompletedMarkerWhenTheEngineThrows()
        {
            _facade.OnUpdate = _ => throw new IOException("engine failed");

            // The engine's exception reaches the caller unwrapped.
            Assert.Throws<IOException>(() => CreateService().Update(TestData.Arguments()));

            Assert.Contains(">> Update started >>", _log.ToString());
            // The completed marker is logged even though the update ended in an exception.
            Assert.Contains(">> Update completed >>", _log.ToString());
        }

        [Fact]
        public void CallsBeforeAnyUpdate_DoNothing()
        {
            UpdateService service = CreateService();

            // Neither call throws or reaches the facade before any update has run.
            service.CancelUpdate();
            service.SendStatistics(true);

            Assert.Equal(0, service.GetProgressPercentage());
            Assert.Equal(0, _facade.UpdateCalls);
        }

        [Fact]
        public void TestableDecorator_InTestModeFailsBeforeTheWrappedServiceIsCalled()
        {
            // A marker file named by TestProductFailuresCreator in the program directory turns on
            // test mode. The finally block removes it even if an assertion fails.
            string marker = Path.Combine(AppContext.BaseDirectory, TestProductFailuresCreator.TestModeMarkerFileName);
            File.WriteAllText(marker, string.Empty);
            try
            {
                var decorator = new TestableUpdaterServiceDecorator(CreateService());

                // The decorator throws before the wrapped service starts: the facade is not called
                // and nothing is logged.
                Assert.Throws<InvalidOperationException>(() => decorator.Update(TestData.Arguments()));
                Assert.Equal(0, _facade.UpdateCalls);
                Assert.DoesNotContain("Update started", _log.ToString());
            }
            finally
            {
                File.Delete(marker);
            }
        }

        [Fact]
        public void AdapterForPool_AnUpdateThatOutlastsItsTimeoutIsInterrupted()
        {
            using var release = new ManualResetEventSlim();
            // Blocks the engine call until the test releases it, well past the adapter's 100 ms
            // timeout.
            _facade.OnUpdate = _ =>
            {
                release.Wait();
                return new UpdaterResult(0, 0, new[] { "Reboot" });
            };
            var adapter = new UpdateServiceAdapterForPool(new ObjectsPool<IUpdateService>(CreateService), new OutprocControllerStateProvider(),
                new SupportInformationLogger(_log), TimeSpan.FromMilliseconds(100));

            // Returns once the timeout has passed, while the engine call is still waiting.
            UpdateResult result = adapter.Update(TestData.Arguments());
            // Releases the blocked call so that it can finish before the event is disposed at the
            // end of the method.
            release.Set();

            // The interrupted result carries no actions and an empty report, not the actions the
            // blocked call would return.
            Assert.Equal(UpdateResultCode.UpdateInterrupted, result.UpdateResultCode);
            Assert.Empty(result.UpdaterRequestedActions);
            Assert.Equal(string.Empty, result.UpdateReport);
        }
    }
}
