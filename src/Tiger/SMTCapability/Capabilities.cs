/*
 * Declares the object type's capability classes for the SMT, GDE and EVT tool interfaces, and an
 * SCL capability type data class that is constructed from an IED's navigator structure object.
 */
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.Connectivity;
using DRAVEVIO.PCM.PCMInterfaces.Tools.EVTCapabilityInterface;
using DRAVEVIO.PCM.PCMInterfaces.Tools.GDEInterfaces.GDECapability;
using DRAVEVIO.PCM.PCMInterfaces.Tools.SMTInterfaces.SMTCapability;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.SMTCapability
{
    public class SMTCapability : IPCMSMTCapability { }
    public class GDECapability : IPCMGDECapability { }
    public class EVTCapability : IPCMEVTCapability { }

    public class SCLCapability_v3 : ISCLCapabilityTypeData
    {
        public SCLCapability_v3(IPCMNavigatorStructureObject nso) { }
    }
}
