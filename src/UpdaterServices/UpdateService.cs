/*
 * Runs bases updates through an updater facade and turns the facade's raw codes into one
 * UpdateResult. Update holds the concurrence guard for the whole run. It gets an initialized
 * facade for the license and instruction set, stores that facade, logs a start marker and resets
 * the report builder. It then runs the update, merges the self-update and bases codes, and builds
 * the report. Progress, cancellation and statistics calls may come from other threads and reach
 * the stored facade under _lock. A completion marker is logged however Update exits once the
 * facade was obtained.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Enterprise.Common;
using Enterprise.Common.Ksn;
using Enterprise.Common.Logging;
using Enterprise.Common.Threading;
using Enterprise.Configuration.Subsets.Updates;
using Enterprise.UpdaterFacade.UpdaterServices.Adapters;
using Enterprise.UpdaterPDK.Interfaces;

namespace Enterprise.UpdaterFacade.UpdaterServices
{
    public sealed class UpdateService : IUpdateService
    {
        private readonly IUpdaterFacadeProvider _updaterFacadeProvider;
        private readonly ISupportInformationLogger _logger;
        private readonly IConcurrenceGuard _concurrenceGuard;
        private readonly IUpdaterReportBuilder _updaterReportBuilder;
        /// <summary>
        /// The last facade used by Update. It is null before the first update, and then the three
        /// facade-forwarding calls do nothing or return 0.
        /// </summary>
        private IUpdaterFacade _updaterFacade;
        private const string UpdateStartedMarker = "\r\n" +
                                                   ">>>>>>>>>>>>>>>>>>>>>>>>>>>>>>\r\n" +
                                                   ">> Update started >>\r\n" +
                                                   ">>>>>>>>>>>>>>>>>>>>>>>>>>>>>>";
        private const string UpdateCompletedMarker = "\r\n" +
                                                     ">>>>>>>>>>>>>>>>>>>>>>>>>>>>>>\r\n" +
                                                     ">> Update completed >>\r\n" +
                                                     ">>>>>>>>>>>>>>>>>>>>>>>>>>>>>>";
        /// <summary>
        /// Protects only _updaterFacade. Update itself is serialized by _concurrenceGuard instead.
        /// </summary>
        private readonly object _lock = new object();

        public UpdateService(
            IUpdaterFacadeProvider updaterFacadeProvider, 
            ISupportInformationLogger logger, 
            IConcurrenceGuard concurrenceGuard, 
            IUpdaterReportBuilder updaterReportBuilder)
        {
            _updaterFacadeProvider = updaterFacadeProvider;
            _logger = logger;
            _concurrenceGuard = concurrenceGuard;
            _updaterReportBuilder = updaterReportBuilder;
        }

        public UpdateResult Update(UpdateServiceArguments updateParameters)
        {
            using (_concurrenceGuard.Guard())
            {
                // Obtained before the try block, so if this throws, no completion marker is logged
                // and any previously stored facade stays in place.
                IUpdaterFacade updaterFacade = _updaterFacadeProvider.GetInitializedUpdater(
                    updateParameters.LicensingKey,
                    updateParameters.BasesInstructionSet);
                try
                {
                    // Stored before the long-running update so concurrent cancel and progress
                    // calls reach this facade. It stays stored afterwards, so a later
                    // SendStatistics goes to it.
                    SetUpdaterFacade(updaterFacade);
                    LogUpdateStartedEvent();
                    // Resets the report builder before the update, so BuildReport below covers
                    // only this run.
                    _updaterReportBuilder.InitializeNew(updateParameters.UpdateSource);
                    var result = updaterFacade.Update(updateParameters);
                    // The self-update code never gets the retranslation mapping. Only the bases
                    // code does.
                    var selfUpdateResultCode = ConvertUpdaterResultCode(result.SelfUpdateResultCode, false);
                    var updaterResultCode = ConvertUpdaterResultCode(result.UpdaterResultCode, updateParameters.BasesParameters.IsRetranslationMode);
                    // BuildReport runs after the facade returns, so the report's finish time and
                    // statistics reflect the completed run.
                    return new UpdateResult(GetTotalUpdateResultCode(selfUpdateResultCode, updaterResultCode), result.RequestedActions, _updaterReportBuilder.BuildReport());
                }
                finally
                {
                    // Logged whether the update returns or throws.
                    LogUpdateCompletedEvent();
                }
            }
        }

        public void SendStatistics(bool isUpdateSuccessed)
        {
            lock (_lock)
            {
                _updaterFacade?.SendStatistics(isUpdateSuccessed);
            }
        }

        public int GetProgressPercentage()
        {
            lock (_lock)
            {
                return _updaterFacade?.GetProgressPercentage() ?? 0;
            }
        }

        public void CancelUpdate()
        {
            lock (_lock)
            {
                _updaterFacade?.CancelUpdate();
            }
        }

        [SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic")]
        public void UnpackUpdate()
        {
        }

        private void SetUpdaterFacade(IUpdaterFacade updaterFacade)
        {
            lock (_lock)
            {
                _updaterFacade = updaterFacade;
            }
        }

        private UpdateResultCode GetTotalUpdateResultCode(UpdateResultCode selfUpdateResultCode, UpdateResultCode updaterResultCode)
        {
            // The self-update code wins only when it is final and the bases code is Success or
            // SelfUpdateStillInProgress. Otherwise the bases code is returned. Example: self
            // UnknownError with bases Success gives UnknownError, while self
            // SelfUpdateStillInProgress with bases Success gives Success. With retranslation,
            // bases Success becomes RetranslationDoesNotNeedToBeUpdated and so overrides the
            // self-update code.
            bool isSelfUpdateFinished = selfUpdateResultCode != UpdateResultCode.SelfUpdateStillInProgress;
            bool isBasesUpdateWithoutError = updaterResultCode == UpdateResultCode.Success ||
                                             updaterResultCode == UpdateResultCode.SelfUpdateStillInProgress;
            if (isSelfUpdateFinished && isBasesUpdateWithoutError)
                return selfUpdateResultCode;
            return updaterResultCode;
        }

        private static UpdateResultCode ConvertUpdaterResultCode(int resultCode, bool isRetranslationTask)
        {
            var updateResultCode = UpdateResultCode.UnknownError;
            // Integers not defined in UpdateResultCode map to UnknownError. Success becomes
            // RetranslationDoesNotNeedToBeUpdated for retranslation tasks. Other codes pass
            // through unchanged.
            if (Enum.IsDefined(typeof(UpdateResultCode), resultCode))
            {
                updateResultCode = (UpdateResultCode)resultCode;
            }

            if (updateResultCode == UpdateResultCode.Success)
            {
                return isRetranslationTask ? UpdateResultCode.RetranslationDoesNotNeedToBeUpdated : UpdateResultCode.Success;
            }
            return updateResultCode;
        }

        private void LogUpdateStartedEvent()
        {
            _logger.Log(UpdateStartedMarker);
        }

        private void LogUpdateCompletedEvent()
        {
            _logger.Log(UpdateCompletedMarker);
        }
    }
}
