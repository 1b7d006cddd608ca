/*
 * Runs one update and reports its progress to a callback. All inputs come from
 * UpdaterServiceArguments. Update starts a one-second polling job that reads the update service's
 * progress, then blocks on the update service. The polling stops when the update ends. The update
 * arguments are built at call time from the current bases parameters, settings and license key,
 * and the update source is chosen by the configured policy. Statistics and cancellation go
 * straight to the update service.
 */
using System;
using Enterprise.Common;
using Enterprise.Common.Threading;
using Enterprise.Configuration.Subsets.Updates;
using Enterprise.UpdaterFacade.DistributedSourceAddressResolver;
using Enterprise.UpdaterPDK.Interfaces;

namespace Enterprise.UpdaterFacade.UpdaterServices.Adapters
{
    [Concurrent]
    public sealed class UpdaterService : IUpdaterService
    {
        private readonly UpdaterServiceArguments _parameters;

        public UpdaterService(UpdaterServiceArguments parameters)
        {
            _parameters = parameters;
        }

        public UpdateResult Update(Action<int> onUpdateProgress)
        {
            // Polling starts before Update blocks, so onUpdateProgress gets a value about once a
            // second while the update runs. A new executer is requested from the factory on each
            // call.
            ICancelableDelayedJob job = _parameters.FaultTolerantBackgroundPollingJobExecuter()
                .StartPeriodicJob(TimeSpan.FromSeconds(1.0), () =>
                {
                    onUpdateProgress(_parameters.UpdateService.GetProgressPercentage());
                });
            try
            {
                return _parameters.UpdateService.Update(GetUpdateArguments());
            }
            finally
            {
                // Cancelling in finally stops the polling whether Update returns or throws.
                // Without it the job would keep calling onUpdateProgress after the update ended.
                job.Cancel();
            }
        }

        public void SendStatistics(bool isUpdateSuccessed)
        {
            _parameters.UpdateService.SendStatistics(isUpdateSuccessed);
        }

        public void CancelUpdate()
        {
            _parameters.UpdateService.CancelUpdate();
        }

        /// <summary>
        /// Gathers everything at call time: the bases parameters, connection settings merged from
        /// the proxy and connection subsets, and the license serial number.
        /// </summary>
        private UpdateServiceArguments GetUpdateArguments()
        {
            return new UpdateServiceArguments(
                GetUpdateSource(),
                _parameters.BasesParameters,
                UpdaterHelper.GetConnectionSettings(_parameters.GetProxySettings(), _parameters.GetUpdaterConnectionSettings()),
                _parameters.LicensingKeyDataProvider.GetLicensingKeySerialNumber());
        }

        private UpdateSource GetUpdateSource()
        {
            IUpdateSourceSettings updateSourceSettings = _parameters.GetUpdaterTaskSettings();
            // VendorServers uses the vendor source. UserDefinedServers passes the configured
            // address as is. LocalPath first resolves the distributed storage address to a Uri and
            // passes its AbsoluteUri. Any other value throws InvalidEnumValueException. That
            // happens inside Update's try block, so the finally still cancels the polling.
            switch (updateSourceSettings.UpdateSource)
            {
                case UpdateSourceUsagePolicy.VendorServers:
                    return UpdateSource.CreateVendorUpdateSource();
                case UpdateSourceUsagePolicy.UserDefinedServers:
                    return UpdateSource.CreateUserSpecifiedUpdateSource(updateSourceSettings.UserSpecifiedSource);
                case UpdateSourceUsagePolicy.LocalPath:
                    return UpdateSource.CreateUserSpecifiedUpdateSource(_parameters.BasesSourceAddressResolver.ResolveAddress(updateSourceSettings.DistributedStorageSource).AbsoluteUri);
                default:
                    throw new InvalidEnumValueException(updateSourceSettings.UpdateSource);
            }
        }
    }
}
