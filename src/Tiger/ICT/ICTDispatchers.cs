/*
 * Declares dispatchers for IED comparison and IED summary; the compare constructor takes an object
 * but stores nothing.
 */
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.Tools.IEDCompareInterfaces;
using DRAVEVIO.PCM.Tools.IIEDSummary;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ICT
{
    public class PCMIEDCompareDispatcher : IPCMIEDCompareDispatcher
    {
        public PCMIEDCompareDispatcher(IPCMNavigatorStructureObject nso) { }
    }

    public class IEDSummaryDispatcher : IPCMIEDSummaryDispatcher { }
}
