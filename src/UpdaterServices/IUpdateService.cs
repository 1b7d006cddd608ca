/*
 * Maps detailed update result codes onto five coarse statuses, and exposes as WCF operations an
 * update, its cancellation, progress, statistics and unpacking. Each EnumMapping attribute lists
 * the UpdateResultCode values that belong to its status, so a caller can branch on a handful of
 * outcomes instead of every code.
 */
using Enterprise.Common.Utilities;
using Enterprise.Configuration.Subsets.Updates;
using System.ServiceModel;

namespace Enterprise.UpdaterFacade.UpdaterServices
{
    /// <summary>
    /// Names the enum whose values the member attributes below refer to.
    /// </summary>
    [EnumMappingType(typeof(UpdateResultCode))]
    public enum OperationStatus
    {
        [EnumMapping(UpdateResultCode.Ok)]
        Ok = 0,
        [EnumMapping(UpdateResultCode.UpdateWasCancelledByUser)]
        OperationCancelled = 1,
        [EnumMapping(UpdateResultCode.AllApplicationsUpdated)]
        NothingToUpdate = 2,
        /// <summary>
        /// Name-resolution, connection, send, receive and protocol failures of the update server or
        /// proxy collapse into this one status.
        /// </summary>
        [EnumMapping(UpdateResultCode.CannotResolveUpdateServerName,
            UpdateResultCode.CannotResolveProxyServerName,
            UpdateResultCode.UpdateServiceDenyRequest,
            UpdateResultCode.ConnectionFailure,
            UpdateResultCode.ReceiveFailure,
            UpdateResultCode.SendFailure,
            UpdateResultCode.ServerProtocolViolation,
            UpdateResultCode.KeepAliveFailure,
            UpdateResultCode.PipelineFailure,
            UpdateResultCode.ProxyNameResolutionFailure,
            UpdateResultCode.ExpectationFailed)]
        NetworkError = 3,
        /// <summary>
        /// Catch-all status for bad input, missing settings or files, disk space, installation and
        /// unknown failures.
        /// </summary>
        [EnumMapping(
            UpdateResultCode.IncorrectInputParameters, 
            UpdateResultCode.UpdateSectionIsMissing,
            UpdateResultCode.UpdateSettingsAreAbsent,
            UpdateResultCode.ProxySettingsAreAbsent,
            UpdateResultCode.InvalidUpdateFile,
            UpdateResultCode.InvalidSplittedUpdateFile,
            UpdateResultCode.UpdateFileIsMissing,
            UpdateResultCode.UserApplicationsFileIsMissing,
            UpdateResultCode.UserApplicationsFile,
            UpdateResultCode.InvalidRawUpdateFile,
            UpdateResultCode.RawUpdateFileIsMissing,
            UpdateResultCode.AntivirusBasesAreAbsent,
            UpdateResultCode.NotEnoughDiskSpace,
            UpdateResultCode.UpdateIsNotAvailable,
            UpdateResultCode.UpdateFileIsAbsent,
            UpdateResultCode.ErrorsAreFound,
            UpdateResultCode.UnableToGetInstalledPatches,
            UpdateResultCode.RunnigProcessExists,
            UpdateResultCode.UpdateInstallationFailed,
            UpdateResultCode.UnknownError)]
        OtherError = 4
    }


    /// <summary>
    /// Remote form of the update flow, where progress is polled through GetProgressPercentage
    /// instead of arriving through a callback as in IUpdaterService.
    /// </summary>
    [ServiceContract]
    public interface IUpdateService
    {
        [OperationContract]
        UpdateResult Update(UpdateServiceArguments updateParameters);

        [OperationContract]
        void CancelUpdate();

        [OperationContract]
        void SendStatistics(bool isUpdateSuccessed);

        [OperationContract]
        int GetProgressPercentage();

        [OperationContract]
        void UnpackUpdate();
    }
}
