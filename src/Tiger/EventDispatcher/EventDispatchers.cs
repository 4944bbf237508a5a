using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.Tools.EVTCapabilityInterface;
using DRAVEVIO.PCM.Tools.PCMEVTAuditLogEventsInterface;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.EventDispatcher
{
    public class EventDispatcher_v2 : NsoDispatcher, IPCMEventListDispatcher
    {
        public EventDispatcher_v2(IPCMNavigatorStructureObject nso) : base(nso) { }
    }

    public class AuditLogEventDispatcher : NsoDispatcher, IPCMAuditLogEventListDispatcher
    {
        public AuditLogEventDispatcher(IPCMNavigatorStructureObject nso) : base(nso) { }
    }
}
