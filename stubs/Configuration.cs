// Stands in for the product's configuration and component framework (outside code): the
// settings subsets that the facade reads, as plain data, and the framework's environment type.
namespace Enterprise.Configuration.Subsets.Updates
{
    public enum UpdateResultCode
    {
        Success,
        Ok,
        SelfUpdateStillInProgress,
        RetranslationDoesNotNeedToBeUpdated,
        UpdateInterrupted,
        UpdateWasCancelledByUser,
        AllApplicationsUpdated,
        CannotResolveUpdateServerName,
        CannotResolveProxyServerName,
        UpdateServiceDenyRequest,
        ConnectionFailure,
        ReceiveFailure,
        SendFailure,
        ServerProtocolViolation,
        KeepAliveFailure,
        PipelineFailure,
        ProxyNameResolutionFailure,
        ExpectationFailed,
        IncorrectInputParameters,
        UpdateSectionIsMissing,
        UpdateSettingsAreAbsent,
        ProxySettingsAreAbsent,
        InvalidUpdateFile,
        InvalidSplittedUpdateFile,
        UpdateFileIsMissing,
        UserApplicationsFileIsMissing,
        UserApplicationsFile,
        InvalidRawUpdateFile,
        RawUpdateFileIsMissing,
        AntivirusBasesAreAbsent,
        NotEnoughDiskSpace,
        UpdateIsNotAvailable,
        UpdateFileIsAbsent,
        ErrorsAreFound,
        UnableToGetInstalledPatches,
        RunnigProcessExists,
        UpdateInstallationFailed,
        UnknownError
    }

    public enum UpdateSourceUsagePolicy
    {
        VendorServers,
        UserDefinedServers,
        LocalPath
    }

    public interface IUpdateSourceSettings
    {
        UpdateSourceUsagePolicy UpdateSource { get; }
        string UserSpecifiedSource { get; }
        string DistributedStorageSource { get; }
    }

    public sealed class UpdateSourceSettings : IUpdateSourceSettings
    {
        public UpdateSourceUsagePolicy UpdateSource { get; set; }

        public string UserSpecifiedSource { get; set; } = string.Empty;

        public string DistributedStorageSource { get; set; } = string.Empty;
    }
}

namespace Enterprise.Configuration.Subsets.Miscellaneous
{
    public interface IProxySettings2
    {
        bool UseProxy { get; }
    }

    public sealed class ProxySettings : IProxySettings2
    {
        public bool UseProxy { get; set; }
    }

    public interface IUpdaterConnectionSettingsSubset3
    {
        int ConnectionTimeout { get; }
    }

    public sealed class UpdaterConnectionSettings : IUpdaterConnectionSettingsSubset3
    {
        public int ConnectionTimeout { get; set; }
    }
}

namespace Enterprise.Eka.Interfaces
{
    /// <summary>
    /// Marks an environment that the component framework can hand to its components.
    /// </summary>
    public interface IEkaEnvironment
    {
    }
}
