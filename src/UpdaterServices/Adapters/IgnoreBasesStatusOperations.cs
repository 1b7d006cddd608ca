/*
 * Stub bases operations that always report the bases as valid, dated at the current UTC time, with
 * no blacklist files.
 */
using System;

namespace Enterprise.UpdaterFacade.UpdaterServices.Adapters
{
    public class IgnoreBasesStatusOperations : IBasesOperations
    {
        public bool CheckLocalBases() => true;

        public DateTime GetUpdateDate() => DateTime.UtcNow;

        public string[] GetBlacklistFiles() => new string[0];
    }
}
