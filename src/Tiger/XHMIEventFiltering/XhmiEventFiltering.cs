using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.Tools.XhmiEventFiltering;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.XHMIEventFiltering
{
    public class XhmiEventFilteringDispatcher : NsoDispatcher, IXhmiEventFilteringDispatcher
    {
        public XhmiEventFilteringDispatcher(IPCMNavigatorStructureObject nso) : base(nso) { }
    }

    public class XhmiEventTypeData : NsoDispatcher, IXhmiEventFilteringTypeData
    {
        public XhmiEventTypeData(IPCMNavigatorStructureObject nso) : base(nso) { }
    }
}
