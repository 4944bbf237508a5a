using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.CMTInterfaces;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.CMT
{
    public class CMTDispatcher_v2 : ICMTDispatcher
    {
        public CMTDispatcher_v2(IPCMKernel kernel)
        {
            Kernel = kernel;
        }

        public IPCMKernel Kernel { get; private set; }
    }

    public class CMTTypeDataBroker_v2 : ICMTTypeDataBroker { }
}
