/*
 * Replaces the IED's application design file with the chosen file, then has the host reload type
 * data from it.
 */
using System.IO;
using DRAVEVIO.PCM.PCMInterfaces;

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
            // The reload must come after the copy so that the type data is read from the new
            // design file.
            ConPackUtilities.ReloadTypeData(iedNso);
        }
    }
}
