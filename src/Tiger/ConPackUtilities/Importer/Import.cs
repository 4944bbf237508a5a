using System.IO;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.Importer
{
    /// <summary>
    /// Imports a preconfiguration as the IED's application design.
    /// </summary>
    public class Import
    {
        public void ImportPreConfiguration(IPCMNavigatorStructureObject iedNso, bool keepParameters, bool keepCommunication, string fileName)
        {
            string adFile = ConPackUtilities.GetADFilePath(iedNso);
            File.Copy(fileName, adFile, true);
            ((ObjectType.TigerObject)iedNso.PCMObjectType).Unload_ad_documents(iedNso);
            ((IPCMConfigurationDataServer_v2)iedNso.Kernel.GetServiceTool("ConfigurationDataServer")).ReLoadTypeData(iedNso);
        }
    }
}
