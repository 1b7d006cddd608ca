/*
 * Factory contract that supplies bases information providers and ready-to-use updater facades,
 * each chosen by the bases instruction set.
 */
using Enterprise.UpdaterPDK.Interfaces;

namespace Enterprise.UpdaterFacade
{
    public interface IUpdaterFacadeProvider
    {
        IBasesInformationProvider CreateBasesInformationProvider(BasesInstructionSet usedInstructionSet);
        IUpdaterFacade GetInitializedUpdater(string licenseSerialNumber, BasesInstructionSet usedInstructionSet);
    }
}
