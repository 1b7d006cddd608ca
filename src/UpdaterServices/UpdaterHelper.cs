/*
 * Builds updater ConnectionSettings, taking the connection timeout from the connection subset and
 * the UseProxy flag from the proxy settings.
 */
using Enterprise.Configuration.Subsets.Miscellaneous;
using Enterprise.Configuration.Subsets.Updates;
using Enterprise.UpdaterPDK.Interfaces;

namespace Enterprise.UpdaterFacade.UpdaterServices
{
    public static class UpdaterHelper
    {
        /// <summary>
        /// UpdaterService passes freshly fetched settings on each update, so changes apply to the
        /// next run.
        /// </summary>
        public static ConnectionSettings GetConnectionSettings(IProxySettings2 proxySettings, IUpdaterConnectionSettingsSubset3 connectionSettingsSubset)
        {
            return new ConnectionSettings
            {
                ConnectionTimeout = connectionSettingsSubset.ConnectionTimeout,
                UseProxy = proxySettings.UseProxy
            };
        }
    }
}
