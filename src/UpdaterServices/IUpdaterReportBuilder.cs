/*
 * Starts a report for one UpdateSource, then returns it as a string.
 */
using Enterprise.UpdaterPDK.Interfaces;

namespace Enterprise.UpdaterFacade.UpdaterServices
{
    public interface IUpdaterReportBuilder
    {
        void InitializeNew(UpdateSource updateSource);
        string BuildReport();
    }
}
