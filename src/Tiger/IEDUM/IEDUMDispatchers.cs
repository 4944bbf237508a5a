/*
 * Declares two empty classes implementing the IEDUM dispatcher and type data broker interfaces.
 */
using DRAVEVIO.PCM.PCMInterfaces.Tools.IEDUM;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.IEDUM
{
    public class IEDUMDispatcher : IIEDUMDispatcher { }
    public class IEDUMTypeDataBroker : IIEDUMTypeDataBroker { }
}
