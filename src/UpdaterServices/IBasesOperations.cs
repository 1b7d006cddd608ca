/*
 * Offers the same three bases queries without parameters and without WCF attributes.
 */
using System;

namespace Enterprise.UpdaterFacade.UpdaterServices
{
    public interface IBasesOperations
    {
        bool CheckLocalBases();

        DateTime GetUpdateDate();

        string[] GetBlacklistFiles();
    }
}
