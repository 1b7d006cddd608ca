/*
 * Bundle of dependencies for UpdaterService. Most values are factories that are evaluated when
 * read rather than when this object is built. The bases parameters and bases operations factories
 * are kept privately and exposed as properties that invoke them. The settings factories are
 * exposed as they are, for the consumer to call. The update service, address resolver and
 * licensing provider are plain instances fixed at construction.
 */
using System;
using Enterprise.Common.Licensing;
using Enterprise.Common.Threading;
using Enterprise.Configuration.Subsets.Miscellaneous;
using Enterprise.Configuration.Subsets.Updates;
using Enterprise.UpdaterFacade.DistributedSourceAddressResolver;

namespace Enterprise.UpdaterFacade.UpdaterServices.Adapters
{
    public sealed class UpdaterServiceArguments
    {
        /// <summary>
        /// Exposed through BasesOperations, which invokes it on every read.
        /// </summary>
        private readonly Func<IBasesOperations> _getBasesOperations;
        private readonly Func<BasesParametersWithInstructionSet> _getBasesParameters;

        public UpdaterServiceArguments(
            IUpdateService updateService,
            Func<IDelayedJobExecuter> faultTolerantBackgroundPollingJobExecuter,
            Func<BasesParametersWithInstructionSet> getBasesParameters,
            IDistributedSourceAddressResolver basesSourceAddressResolver,
            ILicensingKeyDataProvider licensingKeyDataProvider,
            Func<IUpdateSourceSettings> getUpdaterTaskSettings,
            Func<IProxySettings2> getProxySettings,
            Func<IUpdaterConnectionSettingsSubset3> getUpdaterConnectionSettings,
            Func<IBasesOperations> basesOperations)
        {
            UpdateService = updateService;
            FaultTolerantBackgroundPollingJobExecuter = faultTolerantBackgroundPollingJobExecuter;
            // Only this factory and basesOperations are wrapped with ToNotNullResultGuarded. The
            // other factories are stored unwrapped.
            _getBasesParameters = getBasesParameters.ToNotNullResultGuarded();
            BasesSourceAddressResolver = basesSourceAddressResolver;
            LicensingKeyDataProvider = licensingKeyDataProvider;
            GetUpdaterTaskSettings = getUpdaterTaskSettings;
            GetProxySettings = getProxySettings;
            GetUpdaterConnectionSettings = getUpdaterConnectionSettings;
            _getBasesOperations = basesOperations.ToNotNullResultGuarded();
        }

        public IUpdateService UpdateService { get; }

        /// <summary>
        /// Each property read runs the factory again, so two reads may return different objects.
        /// </summary>
        public IBasesOperations BasesOperations => _getBasesOperations();

        /// <summary>
        /// A factory, not an executer. UpdaterService calls it at the start of each Update.
        /// </summary>
        public Func<IDelayedJobExecuter> FaultTolerantBackgroundPollingJobExecuter { get; }

        /// <summary>
        /// Recomputed on every read. UpdaterService reads it once per update, while it builds the
        /// update arguments.
        /// </summary>
        public BasesParametersWithInstructionSet BasesParameters => _getBasesParameters();

        public Func<IUpdateSourceSettings> GetUpdaterTaskSettings { get; }

        public Func<IProxySettings2> GetProxySettings { get; }

        public Func<IUpdaterConnectionSettingsSubset3> GetUpdaterConnectionSettings { get; }

        public IDistributedSourceAddressResolver BasesSourceAddressResolver { get; }

        public ILicensingKeyDataProvider LicensingKeyDataProvider { get; }
    }
}
