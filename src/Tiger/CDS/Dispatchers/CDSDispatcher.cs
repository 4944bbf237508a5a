/*
 * An IPCMConfigurationDispatcher that declares no members of its own.
 */
using DRAVEVIO.PCM.PCMInterfaces.Connectivity.CDS;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.CDS.Dispatchers
{
    public class CDSDispatcher : IPCMConfigurationDispatcher { }
}
