/*
 * Answers bases queries: the local check, the release date and the blacklist files. Each query
 * holds the concurrence guard for its whole duration. Each call creates a fresh bases information
 * provider for the instruction set in its parameters and then forwards the full parameters to it.
 * The release date query has one override: when a marker file is present in the product binary
 * directory, the provider is skipped.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Enterprise.Common;
using Enterprise.Common.Ksn;
using Enterprise.Common.Logging;
using Enterprise.Common.Threading;
using Enterprise.Configuration.Subsets.Miscellaneous;
using Enterprise.Configuration.Subsets.Updates;
using Enterprise.UpdaterFacade.UpdaterServices.Adapters;
using Enterprise.UpdaterPDK.Interfaces;

namespace Enterprise.UpdaterFacade.UpdaterServices
{
    public class BasesInformationService : IBasesInformationService
    {
        private readonly IUpdaterFacadeProvider _updaterFacadeProvider;
        /// <summary>
        /// Guard() is taken for the whole of each query. The returned handle is disposed when the
        /// using block ends.
        /// </summary>
        private readonly IConcurrenceGuard _concurrenceGuard;
        private readonly ICurrentTimeProvider _currentTimeProvider;

        public BasesInformationService(
            IUpdaterFacadeProvider updaterFacadeProvider, 
            IConcurrenceGuard concurrenceGuard, 
            ICurrentTimeProvider currentTimeProvider)
        {
            _updaterFacadeProvider = updaterFacadeProvider;
            _concurrenceGuard = concurrenceGuard;
            _currentTimeProvider = currentTimeProvider;
        }

        public bool CheckLocalBases(BasesParametersWithInstructionSet basesParameters)
        {
            using (_concurrenceGuard.Guard())
            {
                // A provider is created per call rather than cached, so each query uses the
                // instruction set carried in its own parameters.
                return GetBasesInformationProvider(basesParameters).CheckLocalBases(basesParameters);
            }
        }

        public DateTime GetUpdateDate(BasesParametersWithInstructionSet basesParameters)
        {
            using (_concurrenceGuard.Guard())
            {
                // When the marker file is present, the current local time is reported as the
                // release date and no provider is created.
                if (SpecialBehaviourFileExistsChecker.DoesFileExistInProductBinaryDirectory("up_to_date_bases.enabler"))
                    return _currentTimeProvider.GetCurrentLocalTime();
                return GetBasesInformationProvider(basesParameters).GetBasesReleaseDate(basesParameters);
            }
        }

        public string[] GetBlacklistFiles(BasesParametersWithInstructionSet basesParameters)
        {
            using (_concurrenceGuard.Guard())
            {
                return GetBasesInformationProvider(basesParameters).GetBlacklistFiles(basesParameters);
            }
        }

        private IBasesInformationProvider GetBasesInformationProvider(
            BasesParametersWithInstructionSet basesParameters)
        {
            // Only BasesInstructionSet selects the provider. The full parameters go to the
            // provider's method afterwards.
            return _updaterFacadeProvider.CreateBasesInformationProvider(basesParameters.BasesInstructionSet);
        }
    }
}
