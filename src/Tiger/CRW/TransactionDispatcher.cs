/*
 * A CRW transaction dispatcher that declares no members of its own.
 */
using DRAVEVIO.PCM.PCMInterfaces.Tools.CRW;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.CRW
{
    public class TransactionDispatcher : ITransactionDispatcher { }
}
