// Stands in for the real updater engine (outside code), which downloads bases from the vendor's
// update servers. No such server is reachable here: this plain stand-in copies component files
// from a folder source into the bases folder and answers the bases queries from that folder.
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using Enterprise.Configuration.Subsets.Updates;
using Enterprise.UpdaterPDK.Interfaces;

namespace Enterprise.UpdaterPDK
{
    public sealed class Updater : IUpdaterFacade, IBasesInformationProvider
    {
        private const string StatisticsFileName = "statistics.log";
        private readonly IUpdaterEnvironment _environment;
        private readonly IEnviromentSettingsEditor _settingsEditor;
        private readonly IUpdateProgressManagedObserver _observer;
        private string _sender = string.Empty;
        private volatile bool _isCancelRequested;
        private volatile int _percent;
        private long _downloadedSize;

        public Updater(IUpdaterEnvironment environment, IEnviromentSettingsEditor settingsEditor, IUpdateProgressManagedObserver observer)
        {
            _environment = environment;
            _settingsEditor = settingsEditor;
            _observer = observer;
        }

        /// <summary>
        /// Takes the product's values; the stand-in names its sender with them in the statistics.
        /// </summary>
        public void Initialize(int applicationIdentifier, string applicationName, Version productVersion, bool useIndex1901, string licenseSerialNumber, int instructionSet)
        {
            _sender = string.Format(CultureInfo.InvariantCulture, "{0} {1} (id {2}, index1901 {3}, key {4}, instruction set {5})",
                applicationName, productVersion, applicationIdentifier, useIndex1901, licenseSerialNumber, instructionSet);
        }

        public UpdaterResult Update(UpdateParameters updateParameters)
        {
            UpdateResultCode code = CopyComponents(updateParameters.UpdateSource, updateParameters.BasesParameters);
            _observer.PublishResult((int)code, code.ToString());
            return new UpdaterResult((int)UpdateResultCode.Success, (int)code, new string[0]);
        }

        public void CancelUpdate()
        {
            _isCancelRequested = true;
        }

        public void SendStatistics(bool isUpdateSuccessed)
        {
            string dataFolder = ExpandFolder("%DataFolder%");
            Directory.CreateDirectory(dataFolder);
            File.AppendAllText(Path.Combine(dataFolder, StatisticsFileName), string.Format(CultureInfo.InvariantCulture,
                "{0:yyyy-MM-dd HH:mm:ss}\t{1}\t{2}\t{3}{4}", DateTime.UtcNow, _sender, isUpdateSuccessed, _downloadedSize, Environment.NewLine));
        }

        public int GetProgressPercentage()
        {
            return _percent;
        }

        public bool CheckLocalBases(BasesParameters basesParameters)
        {
            string dataFolder = GetDataFolder(basesParameters);
            return basesParameters.Components.All(component => FindComponentFiles(dataFolder, component).Length > 0);
        }

        public DateTime GetBasesReleaseDate(BasesParameters basesParameters)
        {
            string dataFolder = GetDataFolder(basesParameters);
            return basesParameters.Components
                .SelectMany(component => FindComponentFiles(dataFolder, component))
                .Select(File.GetLastWriteTimeUtc)
                .DefaultIfEmpty(DateTime.SpecifyKind(DateTime.MinValue, DateTimeKind.Utc))
                .Max();
        }

        public string[] GetBlacklistFiles(BasesParameters basesParameters)
        {
            _settingsEditor.SetBasesFolder(basesParameters.BasesFolder);
            string blacklistFolder = ExpandFolder("%BlstFolder%");
            return Directory.Exists(blacklistFolder)
                ? Directory.GetFiles(blacklistFolder, "*.blst").Select(Path.GetFileName).ToArray()
                : new string[0];
        }

        /// <summary>
        /// Copies every file of every component, or nothing when a component has no file.
        /// </summary>
        private UpdateResultCode CopyComponents(UpdateSource updateSource, BasesParameters basesParameters)
        {
            string dataFolder = GetDataFolder(basesParameters);
            if (updateSource.UpdateSourceKind == UpdateSourceKind.Vendor)
                return UpdateResultCode.CannotResolveUpdateServerName;
            string sourceFolder = ToFolderPath(updateSource.UpdateSourceUri);
            if (!Directory.Exists(sourceFolder))
                return UpdateResultCode.UpdateFileIsMissing;
            FileInfo[][] componentFiles = basesParameters.Components
                .Select(component => FindComponentFiles(sourceFolder, component).Select(path => new FileInfo(path)).ToArray())
                .ToArray();
            if (componentFiles.Any(files => files.Length == 0))
                return UpdateResultCode.UpdateFileIsMissing;
            FileInfo[] allFiles = componentFiles.SelectMany(files => files).ToArray();
            long totalSize = allFiles.Sum(file => file.Length);
            Directory.CreateDirectory(dataFolder);
            Stopwatch stopwatch = Stopwatch.StartNew();
            foreach (FileInfo file in allFiles)
            {
                if (_isCancelRequested)
                    return UpdateResultCode.UpdateWasCancelledByUser;
                file.CopyTo(Path.Combine(dataFolder, file.Name), true);
                _downloadedSize += file.Length;
                _percent = totalSize == 0 ? 100 : (int)(_downloadedSize * 100 / totalSize);
                _observer.PublishMessage(0, file.Name, string.Empty, string.Empty);
                _observer.PublishProgress(_percent, (uint)_downloadedSize, (uint)(_downloadedSize / Math.Max(stopwatch.Elapsed.TotalSeconds, 0.001)));
            }
            return UpdateResultCode.Success;
        }

        private string GetDataFolder(BasesParameters basesParameters)
        {
            _settingsEditor.SetBasesFolder(basesParameters.BasesFolder);
            return ExpandFolder("%DataFolder%");
        }

        private string ExpandFolder(string placeholder)
        {
            _environment.ExpandEnvironmentVariable(placeholder, out string folder);
            return folder;
        }

        private static string[] FindComponentFiles(string folder, string component)
        {
            return Directory.Exists(folder)
                ? Directory.GetFiles(folder, component + "*").OrderBy(path => path, StringComparer.Ordinal).ToArray()
                : new string[0];
        }

        /// <summary>
        /// A file URI gives its local path; anything else is taken as a path already.
        /// </summary>
        private static string ToFolderPath(string updateSourceUri)
        {
            return Uri.TryCreate(updateSourceUri, UriKind.Absolute, out Uri uri) && uri.IsFile ? uri.LocalPath : updateSourceUri;
        }
    }
}
