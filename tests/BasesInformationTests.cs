/*
 * Checks the bases-information service both on its own and behind its pool adapter. Each instance
 * is built on the fake provider, a fresh concurrence guard and a fixed clock, so every answer can
 * be compared with one exact expected value.
 */
using System;
using System.IO;
using Enterprise.Common.Logging;
using Enterprise.Common.Patterns.ObjectsPooling;
using Enterprise.Common.Services.ServiceProcessManagement;
using Enterprise.Common.Threading;
using Enterprise.UpdaterFacade.UpdaterServices;
using Enterprise.UpdaterFacade.UpdaterServices.Adapters;
using Xunit;

namespace Enterprise.UpdaterFacade.Tests
{
    public class BasesInformationTests
    {
        private readonly FakeUpdaterFacadeProvider _provider = new FakeUpdaterFacadeProvider();

        private BasesInformationService CreateService() =>
            new BasesInformationService(_provider, new ConcurrenceGuard(), new FixedTimeProvider());

        [Fact]
        public void AdapterForPool_AFailingServiceGivesTheFallbacks()
        {
            // The pool creates its services through CreateService, whose provider throws when
            // asked for a bases provider. Each query below is expected to get the adapter's
            // fallback answer.
            var adapter = new BasesInformationServiceAdapterForPool<BasesInformationService>(new ObjectsPool<BasesInformationService>(CreateService),
                new OutprocControllerStateProvider(), new SupportInformationLogger(TextWriter.Null), TimeSpan.FromSeconds(5));

            Assert.False(adapter.CheckLocalBases(TestData.BasesParameters()));
            DateTime date = adapter.GetUpdateDate(TestData.BasesParameters());
            Assert.Equal(DateTime.MinValue, date);
            // DateTime equality compares ticks and ignores Kind, so the UTC marking needs its own
            // assertion.
            Assert.Equal(DateTimeKind.Utc, date.Kind);
            Assert.Empty(adapter.GetBlacklistFiles(TestData.BasesParameters()));
        }

        [Fact]
        public void GetUpdateDate_WithTheUpToDateEnablerGivesTheCurrentTime()
        {
            string enabler = Path.Combine(AppContext.BaseDirectory, "up_to_date_bases.enabler");
            // An empty marker file in the program directory is expected to make the service answer
            // with its clock's time. The finally block deletes the file even if the assertion
            // fails.
            File.WriteAllText(enabler, string.Empty);
            try
            {
                Assert.Equal(FixedTimeProvider.Now, CreateService().GetUpdateDate(TestData.BasesParameters()));
            }
            finally
            {
                File.Delete(enabler);
            }
        }
    }
}
