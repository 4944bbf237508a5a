/*
 * Declares an empty class implementing IPCMDRDispatcher, with no members of its own.
 */
using DRAVEVIO.PCM.PCMInterfaces.Tools.DRInterfaces;

namespace DRCommDispatcherTiger
{
    public class DRCommDispatcherTiger_2 : IPCMDRDispatcher { }
}
