using Enterprise.UpdaterPDK;
using Enterprise.UpdaterPDK.Interfaces;

namespace Enterprise.UpdaterFacade
{
    /// <summary>
    /// Creates the engine's updaters and bases providers on one environment. Every updater sends its
    /// progress to the one observer, which is the report builder that the update service also uses.
    /// </summary>
    public sealed class UpdaterFacadeProvider : IUpdaterFacadeProvider
    {
        private readonly ProductSpecificUpdaterConfiguration _configuration;
        private readonly UpdaterEnvironment _environment;
        private readonly IUpdateProgressManagedObserver _progressObserver;

        public UpdaterFacadeProvider(
            ProductSpecificUpdaterConfiguration configuration,
            UpdaterEnvironment environment,
            IUpdateProgressManagedObserver progressObserver)
        {
            _configuration = configuration;
            _environment = environment;
            _progressObserver = progressObserver;
        }

        public IBasesInformationProvider CreateBasesInformationProvider(BasesInstructionSet usedInstructionSet)
        {
            return new Updater(_environment, _environment, _progressObserver);
        }

        public IUpdaterFacade GetInitializedUpdater(string licenseSerialNumber, BasesInstructionSet usedInstructionSet)
        {
            var updater = new Updater(_environment, _environment, _progressObserver);
            updater.Initialize(
                _configuration.ApplicationIdentifier,
                _configuration.ApplicationName,
                _configuration.ProductVersion,
                _configuration.UseIndex1901,
                licenseSerialNumber,
                (int)usedInstructionSet);
            return updater;
        }
    }
}
