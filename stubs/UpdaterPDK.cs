// Stands in for the updater engine's interface (outside code): the data and contracts that the
// facade passes to and receives from the engine.
using System;
using System.Runtime.Serialization;

namespace Enterprise.UpdaterPDK.Interfaces
{
    public interface IUpdaterEnvironment
    {
        bool ExpandEnvironmentVariable(string variableName, out string result);
    }

    public interface IEnviromentSettingsEditor
    {
        void SetBasesFolder(string basesFolder);
    }

    public interface IUpdateProgressManagedObserver
    {
        void PublishResult(int code, string updateResultText);
        void PublishMessage(int code, string messageText, string param1, string param2);
        void PublishProgress(int percent, uint downloadedSize, uint downloadSpeed);
    }

    public interface IUpdaterFacade
    {
        UpdaterResult Update(UpdateParameters updateParameters);
        void CancelUpdate();
        void SendStatistics(bool isUpdateSuccessed);
        int GetProgressPercentage();
    }

    public interface IBasesInformationProvider
    {
        bool CheckLocalBases(BasesParameters basesParameters);
        DateTime GetBasesReleaseDate(BasesParameters basesParameters);
        string[] GetBlacklistFiles(BasesParameters basesParameters);
    }

    /// <summary>
    /// The codes of one update: the engine's self-update, the bases update and the actions asked of
    /// the product.
    /// </summary>
    public sealed class UpdaterResult
    {
        public UpdaterResult(int selfUpdateResultCode, int updaterResultCode, string[] requestedActions)
        {
            SelfUpdateResultCode = selfUpdateResultCode;
            UpdaterResultCode = updaterResultCode;
            RequestedActions = requestedActions;
        }

        public int SelfUpdateResultCode { get; }

        public int UpdaterResultCode { get; }

        public string[] RequestedActions { get; }
    }

    [DataContract]
    public class BasesParameters
    {
        public BasesParameters(string basesFolder, bool isRetranslationMode, bool useStorage, string[] components, string retranslationFolder)
        {
            BasesFolder = basesFolder;
            IsRetranslationMode = isRetranslationMode;
            UseStorage = useStorage;
            Components = components;
            RetranslationFolder = retranslationFolder;
        }

        [DataMember]
        public string BasesFolder { get; private set; }

        [DataMember]
        public bool IsRetranslationMode { get; private set; }

        [DataMember]
        public bool UseStorage { get; private set; }

        [DataMember]
        public string[] Components { get; private set; }

        [DataMember]
        public string RetranslationFolder { get; private set; }
    }

    [DataContract]
    public class UpdateParameters
    {
        public UpdateParameters(UpdateSource updateSource, BasesParameters basesParameters, ConnectionSettings connectionSettings)
        {
            UpdateSource = updateSource;
            BasesParameters = basesParameters;
            ConnectionSettings = connectionSettings;
        }

        [DataMember]
        public UpdateSource UpdateSource { get; private set; }

        [DataMember]
        public BasesParameters BasesParameters { get; private set; }

        [DataMember]
        public ConnectionSettings ConnectionSettings { get; private set; }
    }

    public enum UpdateSourceKind
    {
        Vendor,
        UserSpecified
    }

    [DataContract]
    public sealed class UpdateSource
    {
        private UpdateSource(UpdateSourceKind updateSourceKind, string updateSourceUri)
        {
            UpdateSourceKind = updateSourceKind;
            UpdateSourceUri = updateSourceUri;
        }

        [DataMember]
        public UpdateSourceKind UpdateSourceKind { get; private set; }

        [DataMember]
        public string UpdateSourceUri { get; private set; }

        public static UpdateSource CreateVendorUpdateSource()
        {
            return new UpdateSource(UpdateSourceKind.Vendor, string.Empty);
        }

        public static UpdateSource CreateUserSpecifiedUpdateSource(string updateSourceUri)
        {
            return new UpdateSource(UpdateSourceKind.UserSpecified, updateSourceUri);
        }
    }

    [DataContract]
    public sealed class ConnectionSettings
    {
        [DataMember]
        public int ConnectionTimeout { get; set; }

        [DataMember]
        public bool UseProxy { get; set; }
    }
}
