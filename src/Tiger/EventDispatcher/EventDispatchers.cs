/*
 * Declares two dispatchers, one for the event list and one for the audit log event list; their
 * constructors take the IED object but keep nothing from it.
 */
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.Tools.EVTCapabilityInterface;
using DRAVEVIO.PCM.Tools.PCMEVTAuditLogEventsInterface;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.EventDispatcher
{
    public class EventDispatcher_v2 : IPCMEventListDispatcher
    {
        public EventDispatcher_v2(IPCMNavigatorStructureObject nso) { }
    }

    public class AuditLogEventDispatcher : IPCMAuditLogEventListDispatcher
    {
        public AuditLogEventDispatcher(IPCMNavigatorStructureObject nso) { }
    }
}
