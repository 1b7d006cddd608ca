/*
 * Declares a WCF contract with three remote operations on local antivirus bases: a bool check, an
 * update date and a blacklist of file names, each driven by a BasesParametersWithInstructionSet.
 */
using Enterprise.UpdaterFacade.UpdaterServices.Adapters;
using System;
using System.ServiceModel;

namespace Enterprise.UpdaterFacade.UpdaterServices
{
    [ServiceContract]
    public interface IBasesInformationService
    {
        [OperationContract]
        bool CheckLocalBases(BasesParametersWithInstructionSet basesParameters);

        [OperationContract]
        DateTime GetUpdateDate(BasesParametersWithInstructionSet basesParameters);

        [OperationContract]
        string[] GetBlacklistFiles(BasesParametersWithInstructionSet basesParameters);
    }
}
