/*
 * Declares the object type's dispatcher for the signal monitoring tool interface.
 */
using DRAVEVIO.PCM.PCMInterfaces.Tools.MonitoringInterfaces;

namespace DRAVEVIO.FI.SignalMonitoringDispatcher
{
    public class SignalMonitoringDispatcherTiger : IPCMSignalMonitoringDispatcher { }
}
