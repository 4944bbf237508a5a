/*
 * Two CMT types with no members of their own; the dispatcher's constructor keeps nothing of the
 * kernel.
 */
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.CMTInterfaces;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.CMT
{
    public class CMTDispatcher_v2 : ICMTDispatcher
    {
        public CMTDispatcher_v2(IPCMKernel kernel) { }
    }

    public class CMTTypeDataBroker_v2 : ICMTTypeDataBroker { }
}
