/*
 * Exposes parameterless bases operations by pairing a bases information service with a provider of
 * bases parameters. Each operation asks the provider for the parameters and forwards them to the
 * matching service method. The result comes back unchanged.
 */
using System;

namespace Enterprise.UpdaterFacade.UpdaterServices.Adapters
{
    public class BasesOperationsAdapter : IBasesOperations
    {
        private readonly IBasesInformationService _basesInformationService;
        /// <summary>
        /// Invoked on every operation, so each call sees the parameters current at that moment
        /// rather than values captured at construction.
        /// </summary>
        private readonly Func<BasesParametersWithInstructionSet> _getBasesParameters;

        public BasesOperationsAdapter(
            IBasesInformationService basesInformationService,
            Func<BasesParametersWithInstructionSet> getBasesParameters)
        {
            _basesInformationService = basesInformationService;
            _getBasesParameters = getBasesParameters;
        }

        public bool CheckLocalBases() 
        {
            return GetBasesInformationService().CheckLocalBases(_getBasesParameters());
        }

        public DateTime GetUpdateDate()
        {
            return GetBasesInformationService().GetUpdateDate(_getBasesParameters());
        }

        public string[] GetBlacklistFiles()
        {
            return GetBasesInformationService().GetBlacklistFiles(_getBasesParameters());
        }

        /// <summary>
        /// Single access point for the service. All three operations go through it.
        /// </summary>
        private IBasesInformationService GetBasesInformationService()
        {
            return _basesInformationService;
        }
    }
}
