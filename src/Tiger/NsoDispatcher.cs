using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.Tools.LCT;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger
{
    /// <summary>
    /// Base of the dispatchers that keep the object their broker hands them.
    /// </summary>
    public abstract class NsoDispatcher
    {
        protected NsoDispatcher(IPCMNavigatorStructureObject nso)
        {
            Nso = nso;
        }

        public IPCMNavigatorStructureObject Nso { get; private set; }
    }

    public class LCTDispatcher : ILCTDispatcher { }
}
