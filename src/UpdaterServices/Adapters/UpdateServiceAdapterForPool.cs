/*
 * Update service that forwards every call to a pooled IUpdateService through the base class's
 * Execute helper. Update is the only call given a timeout. It gets a default interrupted result,
 * and progress gets a default of 0. The void calls use the Execute overload with no timeout and no
 * default.
 */
using System;
using Enterprise.Common;
using Enterprise.Common.Logging;
using Enterprise.Common.Patterns.ObjectsPooling;
using Enterprise.Common.Services.ServiceProcessManagement;
using Enterprise.Configuration.Subsets.Updates;

namespace Enterprise.UpdaterFacade.UpdaterServices.Adapters
{
    public sealed class UpdateServiceAdapterForPool :
        TolerantToShutdownObjectsPoolAdapterBase<IUpdateService>,
        IUpdateService
    {
        /// <summary>
        /// Applies only to Update. The other calls use Execute overloads without a timeout.
        /// </summary>
        private readonly TimeSpan _updateTimeout;

        public UpdateServiceAdapterForPool(
            IObjectsPool<IUpdateService> objectsPool,
            IOutprocControllerStateProvider outprocControllerStateProvider,
            ISupportInformationLogger supportInformationLogger,
            TimeSpan updateTimeout)
            : base(objectsPool, outprocControllerStateProvider, supportInformationLogger)
        {
            _updateTimeout = updateTimeout;
        }

        public UpdateResult Update(UpdateServiceArguments updateParameters)
        {
            // The default is built eagerly on each call through UpdateResult.Create:
            // UpdateInterrupted, with no requested actions and an empty report.
            return Execute(
                adaptee => adaptee.Update(updateParameters),
                _updateTimeout,
                UpdateResult.Create(UpdateResultCode.UpdateInterrupted));
        }

        public void CancelUpdate()
        {
            Execute(adaptee => adaptee.CancelUpdate());
        }

        public void SendStatistics(bool isUpdateSuccessed)
        {
            Execute(adaptee => adaptee.SendStatistics(isUpdateSuccessed));
        }

        public int GetProgressPercentage()
        {
            // The default progress is 0 percent.
            return Execute(adaptee => adaptee.GetProgressPercentage(), 0);
        }

        public void UnpackUpdate()
        {
            Execute(adaptee => adaptee.UnpackUpdate());
        }
    }
}
