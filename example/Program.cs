// Joins the update facade as a product would: it updates the bases from a source folder, then
// asks about the local bases.
// Usage: dotnet run --project example -- <source folder> <bases folder> <component>...
using System;
using System.IO;
using System.Linq;
using Enterprise.Common;
using Enterprise.Common.Ksn;
using Enterprise.Common.Licensing;
using Enterprise.Common.Logging;
using Enterprise.Common.Patterns.ObjectsPooling;
using Enterprise.Common.Services.ServiceProcessManagement;
using Enterprise.Common.Threading;
using Enterprise.Configuration.Subsets.Miscellaneous;
using Enterprise.Configuration.Subsets.Updates;
using Enterprise.UpdaterFacade;
using Enterprise.UpdaterFacade.DistributedSourceAddressResolver;
using Enterprise.UpdaterFacade.UpdaterServices;
using Enterprise.UpdaterFacade.UpdaterServices.Adapters;

namespace UpdaterFacadeExample
{
    internal static class Program
    {
        private static int Main(string[] args)
        {
            // Needs a source folder, a bases folder and at least one component. Exit code 2 marks
            // a usage error, apart from the 1 of a failed update.
            if (args.Length < 3)
            {
                Console.Error.WriteLine("Usage: dotnet run --project example -- <source folder> <bases folder> <component>...");
                return 2;
            }
            // Both folders are resolved once against the current directory, so every later use
            // sees the same absolute paths.
            string sourceFolder = Path.GetFullPath(args[0]);
            string basesFolder = Path.GetFullPath(args[1]);

            var logger = new SupportInformationLogger(Console.Out);
            var concurrenceGuard = new ConcurrenceGuard();
            var reportBuilder = new UpdateReportBuilder();
            // The self-update folder, the queue file and the storage all lie under the bases
            // folder, so one folder holds everything the run writes.
            var environment = new UpdaterEnvironment(Path.Combine(basesFolder, "SelfUpdate"), Path.Combine(basesFolder, "queue.dat"),
                Path.Combine(basesFolder, "Storage"), new KsnPathProvider(), new KsnProductInfo(), "1.0.0.0", Guid.NewGuid());
            // Every argument after the two folders is a component, so "src bases av ids" gives the
            // components av and ids.
            var applicationSettings = new ApplicationSettings { Components = args.Skip(2).ToArray(), ApplicationId = 1, ApplicationName = "Example" };
            logger.Log(applicationSettings.ToString());
            var configuration = new ProductSpecificUpdaterConfiguration(applicationSettings.ApplicationId, new Version(1, 0),
                applicationSettings.ApplicationName, applicationSettings.UseIndex1901);
            var updaterFacadeProvider = new UpdaterFacadeProvider(configuration, environment, reportBuilder);

            // The same report builder also went to the provider, so the report on the result is
            // built from what the engine publishes during this update.
            IUpdateService updateService = new TestableUpdaterServiceDecorator(new UpdateService(updaterFacadeProvider, logger, concurrenceGuard, reportBuilder));
            IBasesInformationService basesInformationService = new BasesInformationService(updaterFacadeProvider, concurrenceGuard, new CurrentTimeProvider());
            var controllerState = new OutprocControllerStateProvider();
            // Each pool's factory returns the one service built above, so every pooled object is
            // that same instance.
            var updateServiceAdapter = new UpdateServiceAdapterForPool(
                new ObjectsPool<IUpdateService>(() => updateService), controllerState, logger, TimeSpan.FromMinutes(10));
            var basesInformationAdapter = new BasesInformationServiceAdapterForPool<IBasesInformationService>(
                new ObjectsPool<IBasesInformationService>(() => basesInformationService), controllerState, logger, TimeSpan.FromSeconds(30));

            // This is called on each use and is shared by the update and the bases queries, so
            // both see the same folder and components.
            Func<BasesParametersWithInstructionSet> getBasesParameters = () => new BasesParametersWithInstructionSet(
                basesFolder, false, false, applicationSettings.Components, BasesInstructionSet.X64);
            var arguments = new UpdaterServiceArguments(
                updateServiceAdapter,
                () => new FaultTolerantDelayedJobExecuter(logger),
                getBasesParameters,
                new DistributedSourceAddressResolver(),
                new LicensingKeyDataProvider(),
                () => new UpdateSourceSettings { UpdateSource = UpdateSourceUsagePolicy.UserDefinedServers, UserSpecifiedSource = sourceFolder },
                () => new ProxySettings(),
                () => new UpdaterConnectionSettings { ConnectionTimeout = 30 },
                () => new BasesOperationsAdapter(basesInformationAdapter, getBasesParameters));
            var updaterService = new UpdaterService(arguments);

            UpdateResult result = updaterService.Update(percent => Console.WriteLine("Progress: {0}%", percent));
            Console.WriteLine("Result: {0}", result.UpdateResultCode);
            Console.WriteLine(result.UpdateReport);
            updaterService.SendStatistics(result.UpdateResultCode == UpdateResultCode.Success);

            // The queries run after the update, so they answer from the files it has just copied.
            IBasesOperations basesOperations = arguments.BasesOperations;
            Console.WriteLine("CheckLocalBases: {0}", basesOperations.CheckLocalBases());
            Console.WriteLine("GetUpdateDate: {0:yyyy-MM-dd HH:mm:ss}", basesOperations.GetUpdateDate());
            Console.WriteLine("GetBlacklistFiles: {0}", string.Join(", ", basesOperations.GetBlacklistFiles()));
            // Only Success gives exit code 0. Every other result code gives 1.
            return result.UpdateResultCode == UpdateResultCode.Success ? 0 : 1;
        }
    }
}
