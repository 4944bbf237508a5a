using System;
using DRAVEVIO.PCM.PCMInterfaces;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.Interfaces
{
    /// <summary>
    /// Keeps the application data version of an IED that has no order code.
    /// </summary>
    public interface IApplicationDataVersionBroker
    {
        string GetApplicationDataVersion(IPCMNavigatorStructureObject iedNso);
        void SetApplicationDataVersion(IPCMNavigatorStructureObject iedNso, string appDataVersion);
    }

    /// <summary>
    /// A dispatcher that reports its progress in percent.
    /// </summary>
    public interface IProgressReportingDispatcher
    {
        event Action<int> ProgressChanged;
    }
}
