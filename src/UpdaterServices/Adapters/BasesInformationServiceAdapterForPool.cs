/*
 * Bases information service that runs each query on an object taken from a pool. It does this
 * through the Execute helper of TolerantToShutdownObjectsPoolAdapterBase. Every operation passes
 * the same timeout and its own default result to Execute. The base class decides whether the
 * adaptee's answer or that default comes back. The lambdas capture the caller's parameters
 * unchanged, so the pooled service receives exactly what was passed in.
 */
using System;
using Enterprise.Common;
using Enterprise.Common.Logging;
using Enterprise.Common.Patterns.ObjectsPooling;
using Enterprise.Common.Services.ServiceProcessManagement;

namespace Enterprise.UpdaterFacade.UpdaterServices.Adapters
{
    public class BasesInformationServiceAdapterForPool<TBasesInformationService> :
        TolerantToShutdownObjectsPoolAdapterBase<TBasesInformationService>,
        IBasesInformationService where TBasesInformationService : class, IBasesInformationService
    {
        /// <summary>
        /// A single timeout shared by all three operations and fixed at construction.
        /// </summary>
        private readonly TimeSpan _operationTimeout;

        public BasesInformationServiceAdapterForPool(
            IObjectsPool<TBasesInformationService> objectsPool,
            IOutprocControllerStateProvider outprocControllerStateProvider,
            ISupportInformationLogger supportInformationLogger,
            TimeSpan operationTimeout)
            : base(objectsPool, outprocControllerStateProvider, supportInformationLogger)
        {
            _operationTimeout = operationTimeout;
        }

        public bool CheckLocalBases(BasesParametersWithInstructionSet basesParameters)
        {
            // The default is false, so a defaulted answer reports the local bases as failing the
            // check.
            return Execute(
                adaptee => adaptee.CheckLocalBases(basesParameters),
                _operationTimeout, 
                false);
        }

        public DateTime GetUpdateDate(BasesParametersWithInstructionSet basesParameters)
        {
            return Execute(
                adaptee => adaptee.GetUpdateDate(basesParameters),
                _operationTimeout,
                DateTimeExtensions.GetUtcMinDateTime());
        }

        public string[] GetBlacklistFiles(BasesParametersWithInstructionSet basesParameters)
        {
            // The default is a new empty array rather than null.
            return Execute(
                adaptee => adaptee.GetBlacklistFiles(basesParameters),
                _operationTimeout, 
                new string[0]);
        }
    }
}
