using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData;
using DRAVEVIO.PCM.PCMInterfaces.Communication;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities
{
    /// <summary>
    /// Reaches the IED at its IP address through the host's device communication.
    /// </summary>
    public class CommunicationHelper
    {
        public enum CommunicationProtocol
        {
            IEC61850
        }

        public CommunicationHelper(IPCMNavigatorStructureObject nso)
        {
            Communication = (IPCMDeviceCommunication)nso.Kernel.GetServiceTool("Communication");
            Address = nso.Dso.GetPropertyValue("IPAddress") as string;
        }

        internal IPCMDeviceCommunication Communication { get; private set; }
        internal string Address { get; private set; }

        public bool? IsDeviceOnline(IPCMNavigatorStructureObject nso, CommunicationProtocol protocol)
        {
            if (string.IsNullOrEmpty(Address)) return null;
            return Communication.IsOnline(Address, protocol.ToString());
        }

        /// <summary>
        /// The text of each record file that the IED holds in the folder; none where it holds none.
        /// </summary>
        public string[] ReadRecords(string folder)
        {
            return Communication.GetFiles(Address, folder, "ADMINISTRATOR", string.Empty)
                .Select(file => Encoding.UTF8.GetString(Communication.ReadFile(Address, file, "ADMINISTRATOR", string.Empty)).Trim())
                .ToArray();
        }
    }

    public partial class ConPackUtilities
    {
        private const string DisplayFile = "LHMI/display.xml";

        /// <summary>
        /// Copies the satellite SLD files of the device into the IED's SLD cache folder, which
        /// PSTCacheManager removes with the IED.
        /// </summary>
        public List<string> ReadSatelliteSldFiles(IPCMNavigatorStructureObject nso, ref CommunicationHelper helper, string user, string password)
        {
            var files = new List<string>();
            string folder = PSTCacheManager.CachePath(GetIed(nso), "SLD");
            Directory.CreateDirectory(folder);
            foreach (string deviceFile in helper.Communication.GetFiles(helper.Address, "SLD", user, password))
            {
                string local = Path.Combine(folder, Path.GetFileName(deviceFile));
                File.WriteAllBytes(local, helper.Communication.ReadFile(helper.Address, deviceFile, user, password));
                files.Add(local);
            }
            return files;
        }

        /// <summary>
        /// The display configuration file, followed by the satellite files, becomes the IED's
        /// local HMI display configuration; storeToCds stores it.
        /// </summary>
        public void ReadDisplayConfigurationFromFile(IPCMNavigatorStructureObject nso, ILHMIDisplay display, IIED ied, string path, bool storeToCds, List<string> satelliteFiles)
        {
            var configuration = new StringBuilder(File.ReadAllText(path));
            foreach (string satellite in satelliteFiles)
                configuration.Append(File.ReadAllText(satellite));
            display.DisplayConfiguration = configuration.ToString();
            if (storeToCds) StoreCDS(nso);
        }

        public void DoWriteDisplayConfigurationToIED(IPCMNavigatorStructureObject nso, ILHMIDisplay display, IIED ied, bool verify)
        {
            var helper = new CommunicationHelper(nso);
            byte[] content = Encoding.UTF8.GetBytes(display.DisplayConfiguration ?? string.Empty);
            helper.Communication.WriteFile(helper.Address, DisplayFile, content, "ADMINISTRATOR", string.Empty);
            if (verify && !helper.Communication.ReadFile(helper.Address, DisplayFile, "ADMINISTRATOR", string.Empty).SequenceEqual(content))
                throw new IOException("The display configuration read back from the IED differs.");
        }
    }
}
