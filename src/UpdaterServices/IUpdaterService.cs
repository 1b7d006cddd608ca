/*
 * In-process update runner that pushes progress values to a callback instead of being polled.
 */
using System;

namespace Enterprise.UpdaterFacade.UpdaterServices
{
    public interface IUpdaterService
    {
        UpdateResult Update(Action<int> onUpdateProgress);
        void SendStatistics(bool isUpdateSuccessed);
        void CancelUpdate();
    }
}
