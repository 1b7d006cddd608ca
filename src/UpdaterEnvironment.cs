/*
 * Updater environment that builds on KsnEnvironment and adds its own placeholder expansion for the
 * updater. ExpandEnvironmentVariable first asks the base environment. It then tries a fixed chain
 * of substring placeholders and finally one exact name. The bases folder is the only mutable
 * state: SetBasesFolder must be called before expansion if the bases placeholders are to yield a
 * real path. The self-update and storage folders are fixed at construction.
 */
using Enterprise.Common.Ksn;
using Enterprise.Eka.Interfaces;
using Enterprise.UpdaterPDK.Interfaces;
using System;
using System.Diagnostics.CodeAnalysis;

namespace Enterprise.UpdaterFacade
{
	public sealed class UpdaterEnvironment : KsnEnvironment, IUpdaterEnvironment, IEkaEnvironment, IEnviromentSettingsEditor
	{
		private readonly string _selfUpdateFolder;
		private readonly string _antivirusStorageFolderPath;
		/// <summary>
		/// Empty until SetBasesFolder is called, so the four bases placeholders expand to an empty
		/// string before then.
		/// </summary>
		private string _basesFolder = string.Empty;

		public UpdaterEnvironment(string selfUpdateFolder,
                                  string persistentQueueFilePath,
                                  string antivirusStorageFolderPath,
								  KsnPathProvider ksnPathProvider,
								  KsnProductInfo ksnProductInfo,
								  string productVersion,
								  Guid installationIdentifier)
			: base(ksnPathProvider, ksnProductInfo, productVersion, installationIdentifier, persistentQueueFilePath)
		{
			_selfUpdateFolder = selfUpdateFolder;
			_antivirusStorageFolderPath = antivirusStorageFolderPath;
		}
		
        public override bool ExpandEnvironmentVariable(string variableName, out string result)
        {
            // Placeholders known to the base environment take priority over every one below.
            if (base.ExpandEnvironmentVariable(variableName, out result))
                return true;
			// The chain stops at the first placeholder found, so only that one is replaced. For
			// example, "%DataFolder%\%SelfUpdateFolder%" keeps its second placeholder as written.
			// Four different placeholders all map to the same bases folder.
			if (ReplacePlaceholderWithBasesPath(variableName, "%DataFolder%", out result) ||
				ReplacePlaceholderWithBasesPath(variableName, "%BlstFolder%", out result) ||
				ReplacePlaceholderWithBasesPath(variableName, "%DSKM%", out result) ||
				ReplacePlaceholderWithBasesPath(variableName, "%ProductFolder%", out result) ||
				ReplacePlaceholderWithValue(variableName, "%SelfUpdateFolder%", _selfUpdateFolder, out result) ||
				ReplacePlaceholderWithAntivirusStoragePath(variableName, out result))
				return true;
			// Unlike the substring checks above, this needs the whole name to equal the
			// placeholder, and it always yields "0".
			if (variableName == "%UpdateTarget%")
			{
				result = "0";
				return true;
			}
			// An unrecognised name leaves result empty rather than echoing the input.
			result = String.Empty;
			return false;
        }

		public void SetBasesFolder(string basesFolder)
		{
			_basesFolder = basesFolder;
		}

		[SuppressMessage("Microsoft.Design", "CA1021:AvoidOutParameters")]
		private bool ReplacePlaceholderWithBasesPath(string variableName, string placeholderName, out string result)
		{
			return ReplacePlaceholderWithValue(variableName, placeholderName, _basesFolder, out result);
		}

		[SuppressMessage("Microsoft.Design", "CA1021:AvoidOutParameters")]
		private bool ReplacePlaceholderWithAntivirusStoragePath(string variableName, out string result)
		{
			return ReplacePlaceholderWithValue(variableName, "%KLAVA_STORAGE_PATH%", _antivirusStorageFolderPath, out result);
		}

		[SuppressMessage("Microsoft.Design", "CA1021:AvoidOutParameters")]
		private static bool ReplacePlaceholderWithValue(string variableName, string placeholderName, string newValue, out string result)
		{
			// Ordinal, case-sensitive substring match. Replace then swaps every occurrence:
			// "%DSKM%\a" with bases folder "D:\b" becomes "D:\b\a".
			if (variableName.Contains(placeholderName))
			{
				result = variableName.Replace(placeholderName, newValue);
				return true;
			}
			result = String.Empty;
			return false;
		}
	}
}
