/*
 * Declares the XHMI event filtering dispatcher and its type data class for the event filtering
 * tool; each is constructed from a navigator structure object.
 */
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.Tools.XhmiEventFiltering;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.XHMIEventFiltering
{
    public class XhmiEventFilteringDispatcher : IXhmiEventFilteringDispatcher
    {
        public XhmiEventFilteringDispatcher(IPCMNavigatorStructureObject nso) { }
    }

    public class XhmiEventTypeData : IXhmiEventFilteringTypeData
    {
        public XhmiEventTypeData(IPCMNavigatorStructureObject nso) { }
    }
}
