/*
 * ACTDispatcher_V2 serves as the object type's IPCMACTDispatcher. ACTDispatcherV4 only passes its
 * navigator object on to ACTDispatcher_V2, which keeps nothing of it.
 */
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.Tools.ACTInterfaces;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ACT
{
    public class ACTDispatcher_V2 : IPCMACTDispatcher
    {
        public ACTDispatcher_V2(IPCMNavigatorStructureObject nso) { }
    }

    /// <summary>For frames from 4.8, with easy GOOSE engineering.</summary>
    public class ACTDispatcherV4 : ACTDispatcher_V2
    {
        public ACTDispatcherV4(IPCMNavigatorStructureObject nso) : base(nso) { }
    }
}
