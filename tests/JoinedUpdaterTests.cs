/*
 * Runs the whole update chain against real temporary folders. The chain is the update service
 * behind its decorator and pool adapter, the bases-information service behind its adapter, the
 * report builder and UpdaterService. Each test calls Join to wire a fresh chain, then updates and
 * inspects the copied files, the report text, the statistics log or the bases answers. Source
 * settings and components are read through delegates on each call, so a test can change them
 * between calls on one joined service. Dispose removes the temporary tree afterwards.
 */
using System;
using System.IO;
using Enterprise.Common;
using Enterprise.Common.Ksn;
using Enterprise.Common.Licensing;
using Enterprise.Common.Logging;
using Enterprise.Common.Patterns.ObjectsPooling;
using Enterprise.Common.Services.ServiceProcessManagement;
using Enterprise.Common.Threading;
using Enterprise.Configuration.Subsets.Miscellaneous;
using Enterprise.Configuration.Subsets.Updates;
using Enterprise.UpdaterFacade.UpdaterServices;
using Enterprise.UpdaterFacade.UpdaterServices.Adapters;
using Enterprise.UpdaterPDK.Interfaces;
using Xunit;

namespace Enterprise.UpdaterFacade.Tests
{
    /// <summary>
    /// Runs the facade joined to the engine's stand-in as the example joins them, on a source folder
    /// with two files of "av" (4 and 8 bytes, one a blacklist) and one of "ids" (2 bytes).
    /// </summary>
    public sealed class JoinedUpdaterTests : IDisposable
    {
        private static readonly DateTime ReleaseDate = new DateTime(2026, 11, 1, 8, 0, 0, DateTimeKind.Utc);
        private readonly string _sourceFolder;
        private readonly string _basesFolder;
        private readonly UpdateSourceSettings _sourceSettings;
        /// <summary>
        /// Mutable and read through the bases-parameters delegate, so replacing it after Join
        /// changes what later bases queries check.
        /// </summary>
        private string[] _components = { "av", "ids" };
        /// <summary>
        /// Kept so that tests can reach the bases operations that Join built.
        /// </summary>
        private UpdaterServiceArguments _arguments;
        /// <summary>
        /// The cancelling observer reads this field only when it fires, during an update, after
        /// Join has already stored it.
        /// </summary>
        private UpdaterService _updaterService;

        public JoinedUpdaterTests()
        {
            string root = Directory.CreateTempSubdirectory().FullName;
            _sourceFolder = Directory.CreateDirectory(Path.Combine(root, "source")).FullName;
            // Only a path. The test expects the update to create this folder, and BasesFiles reads
            // it afterwards.
            _basesFolder = Path.Combine(root, "bases");
            File.WriteAllText(Path.Combine(_sourceFolder, "av-1.dat"), "aaaa");
            File.WriteAllText(Path.Combine(_sourceFolder, "av-revoked.blst"), "bbbbbbbb");
            File.WriteAllText(Path.Combine(_sourceFolder, "ids-1.dat"), "cc");
            foreach (string file in Directory.GetFiles(_sourceFolder))
                File.SetLastWriteTimeUtc(file, ReleaseDate.AddDays(file.EndsWith("ids-1.dat") ? 0 : -1));
            // One settings object is kept and returned by the delegate in Join, so a test's
            // property changes apply to the next update.
            _sourceSettings = new UpdateSourceSettings { UpdateSource = UpdateSourceUsagePolicy.UserDefinedServers, UserSpecifiedSource = _sourceFolder };
        }

        public void Dispose()
        {
            // The source folder's parent is the temporary root, so the recursive delete also
            // removes the bases folder.
            Directory.Delete(Path.GetDirectoryName(_sourceFolder), true);
        }

        [Fact]
        public void Update_CopiesTheComponentsFromAFolderAndReportsThem()
        {
            UpdateResult result = Join().Update(_ => { });

            Assert.Equal(UpdateResultCode.Success, result.UpdateResultCode);
            // All three source files, the blacklist included, land in the bases folder.
            Assert.Equal(new[] { "av-1.dat", "av-revoked.blst", "ids-1.dat" }, BasesFiles());
            Assert.Contains("\t" + _sourceFolder, result.UpdateReport);
            Assert.Contains("av-revoked.blst", result.UpdateReport);
            // 14 is the sum of the file sizes: 4 + 8 + 2 bytes.
            Assert.Contains("Estimated traffic size=14", result.UpdateReport);
        }

        [Fact]
        public void Update_TakesTheSourceThatThePolicyNames()
        {
            UpdaterService updaterService = Join();

            _sourceSettings.UpdateSource = UpdateSourceUsagePolicy.VendorServers;
            // With the vendor policy this setup cannot resolve a server. The same joined service
            // is reused for the next two updates.
            Assert.Equal(UpdateResultCode.CannotResolveUpdateServerName, updaterService.Update(_ => { }).UpdateResultCode);

            _sourceSettings.UpdateSource = UpdateSourceUsagePolicy.LocalPath;
            // The local-path policy takes its folder from DistributedStorageSource, and the report
            // shows that folder in file-URI form.
            _sourceSettings.DistributedStorageSource = _sourceFolder;
            UpdateResult result = updaterService.Update(_ => { });
            Assert.Equal(UpdateResultCode.Success, result.UpdateResultCode);
            Assert.Contains(new Uri(_sourceFolder).AbsoluteUri, result.UpdateReport);

            // 99 matches no policy member, so the update throws instead of returning a code.
            _sourceSettings.UpdateSource = (UpdateSourceUsagePolicy)99;
            Assert.Throws<InvalidEnumValueException>(() => updaterService.Update(_ => { }));
        }

        [Fact]
        public void CancelUpdate_DuringAnUpdateStopsBeforeTheNextFile()
        {
            UpdateResult result = Join(cancelAfterFirstFile: true).Update(_ => { });

            Assert.Equal(UpdateResultCode.UpdateWasCancelledByUser, result.UpdateResultCode);
            // Cancellation is requested at the first message, and only av-1.dat reaches the bases
            // folder.
            Assert.Equal(new[] { "av-1.dat" }, BasesFiles());
        }

        [Fact]
        public void SendStatistics_AfterAnUpdateReachesTheEngine()
        {
            UpdaterService updaterService = Join();
            updaterService.Update(_ => { });

            updaterService.SendStatistics(true);

            // The statistics file is read from the bases folder.
            string statistics = File.ReadAllText(Path.Combine(_basesFolder, "statistics.log"));
            // The name, version and id come from the ProductSpecificUpdaterConfiguration built in
            // Join.
            Assert.Contains("Example 1.0 (id 7", statistics);
            // The line ends with the success flag passed in and the 14 bytes of traffic from the
            // update before it.
            Assert.EndsWith("\tTrue\t14" + Environment.NewLine, statistics);
        }

        [Fact]
        public void BasesQueries_AfterAnUpdateAnswerFromTheBasesFolder()
        {
            Join().Update(_ => { });

            Assert.True(_arguments.BasesOperations.CheckLocalBases());
            Assert.Equal(ReleaseDate, _arguments.BasesOperations.GetUpdateDate());
            // Only the .blst file is reported as a blacklist.
            Assert.Equal(new[] { "av-revoked.blst" }, _arguments.BasesOperations.GetBlacklistFiles());
            // No source file belongs to "firewall", so the local bases check is expected to fail
            // once it is listed. The delegate picks up the new array on this call.
            _components = new[] { "av", "ids", "firewall" };
            Assert.False(_arguments.BasesOperations.CheckLocalBases());
        }

        [Fact]
        public void Update_WithNoProgressDoesNotReportTheTrafficOfTheUpdateBefore()
        {
            UpdaterService updaterService = Join();
            updaterService.Update(_ => { });

            _sourceSettings.UpdateSource = UpdateSourceUsagePolicy.VendorServers;
            UpdateResult result = updaterService.Update(_ => { });

            // Both updates share one report builder. The failed vendor update reports zero, so the
            // 14 bytes of the previous update must have been cleared.
            Assert.Contains("Estimated traffic size=0", result.UpdateReport);
        }

        private string[] BasesFiles()
        {
            string[] files = Array.ConvertAll(Directory.GetFiles(_basesFolder), Path.GetFileName);
            // Ordinal sorting makes the comparison independent of directory enumeration order and
            // of culture.
            Array.Sort(files, StringComparer.Ordinal);
            return files;
        }

        /// <summary>
        /// The update service and the bases-information service share one facade provider and one
        /// concurrence guard. Each pool's factory returns the same instance every time, and both
        /// adapters allow one minute.
        /// </summary>
        private UpdaterService Join(bool cancelAfterFirstFile = false)
        {
            var logger = new SupportInformationLogger(TextWriter.Null);
            var concurrenceGuard = new ConcurrenceGuard();
            var reportBuilder = new UpdateReportBuilder();
            var environment = new UpdaterEnvironment(Path.Combine(_basesFolder, "SelfUpdate"), Path.Combine(_basesFolder, "queue.dat"),
                Path.Combine(_basesFolder, "Storage"), new KsnPathProvider(), new KsnProductInfo(), "1.0.0.0", Guid.NewGuid());
            var configuration = new ProductSpecificUpdaterConfiguration(7, new Version(1, 0), "Example", false);
            // When cancelling, the report builder is wrapped rather than replaced, so messages and
            // progress still reach the report.
            IUpdateProgressManagedObserver observer = cancelAfterFirstFile
                ? new CancellingObserver(reportBuilder, () => _updaterService.CancelUpdate())
                : reportBuilder;
            var updaterFacadeProvider = new UpdaterFacadeProvider(configuration, environment, observer);
            IUpdateService updateService = new TestableUpdaterServiceDecorator(new UpdateService(updaterFacadeProvider, logger, concurrenceGuard, reportBuilder));
            IBasesInformationService basesInformationService = new BasesInformationService(updaterFacadeProvider, concurrenceGuard, new CurrentTimeProvider());
            var controllerState = new OutprocControllerStateProvider();
            var basesInformationAdapter = new BasesInformationServiceAdapterForPool<IBasesInformationService>(
                new ObjectsPool<IBasesInformationService>(() => basesInformationService), controllerState, logger, TimeSpan.FromMinutes(1));
            // Builds new parameters on each call, so every query sees the current _components
            // array.
            Func<BasesParametersWithInstructionSet> getBasesParameters = () => new BasesParametersWithInstructionSet(
                _basesFolder, false, false, _components, BasesInstructionSet.X64);
            // Settings and helpers are passed as factories. _sourceSettings is therefore read when
            // an update runs, not fixed at Join.
            _arguments = new UpdaterServiceArguments(
                new UpdateServiceAdapterForPool(new ObjectsPool<IUpdateService>(() => updateService), controllerState, logger, TimeSpan.FromMinutes(1)),
                () => new FaultTolerantDelayedJobExecuter(logger),
                getBasesParameters,
                new DistributedSourceAddressResolver.DistributedSourceAddressResolver(),
                new LicensingKeyDataProvider(),
                () => _sourceSettings,
                () => new ProxySettings(),
                () => new UpdaterConnectionSettings { ConnectionTimeout = 30 },
                () => new BasesOperationsAdapter(basesInformationAdapter, getBasesParameters));
            // Stored before returning, so the cancelling observer's delegate finds the service
            // when an update fires it.
            _updaterService = new UpdaterService(_arguments);
            return _updaterService;
        }

        /// <summary>
        /// Passes everything on to the report builder and cancels the update after the first file.
        /// </summary>
        private sealed class CancellingObserver : IUpdateProgressManagedObserver
        {
            private readonly IUpdateProgressManagedObserver _reportBuilder;
            private readonly Action _cancel;

            public CancellingObserver(IUpdateProgressManagedObserver reportBuilder, Action cancel)
            {
                _reportBuilder = reportBuilder;
                _cancel = cancel;
            }

            public void PublishResult(int code, string updateResultText) => _reportBuilder.PublishResult(code, updateResultText);

            /// <summary>
            /// Forwards first so the message is recorded in the report before cancellation is
            /// requested. Every later message requests cancellation again.
            /// </summary>
            public void PublishMessage(int code, string messageText, string param1, string param2)
            {
                _reportBuilder.PublishMessage(code, messageText, param1, param2);
                _cancel();
            }

            /// <summary>
            /// Progress is forwarded unchanged, so traffic is totalled as it would be without the
            /// wrapper.
            /// </summary>
            public void PublishProgress(int percent, uint downloadedSize, uint downloadSpeed) => _reportBuilder.PublishProgress(percent, downloadedSize, downloadSpeed);
        }
    }
}
