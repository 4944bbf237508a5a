using System.IO;
using DRAVEVIO.PCM.PCMInterfaces;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.Utils
{
    public enum ConfigurationFile
    {
        ApplicationDesign
    }

    /// <summary>
    /// Paths of the ConnPack files that configure one IED.
    /// </summary>
    public class ConfigurationFileManager
    {
        private readonly IPCMNavigatorStructureObject _iedNso;

        public ConfigurationFileManager(IPCMNavigatorStructureObject iedNso)
        {
            _iedNso = iedNso;
        }

        /// <summary>
        /// The application design resources of the IED's version, language and standard; a
        /// missing language falls back to EN, a missing standard to IEC.
        /// </summary>
        public string GetConfigurationFilePath(ConfigurationFile file)
        {
            var info = ConPackUtilities.GetOrderCodeVersionInfo(_iedNso);
            string support = Path.Combine(Path.Combine(ConPackUtilities.GetDescriptionFileDirectory(_iedNso), info.ConPack_Version), "Language Support");
            string language = Path.Combine(support, ConPackUtilities.GetLanguage(_iedNso));
            if (!Directory.Exists(language)) language = Path.Combine(support, "EN");
            string standard = Path.Combine(language, ConPackUtilities.GetStandard(_iedNso));
            if (!Directory.Exists(standard)) standard = Path.Combine(language, "IEC");
            return Path.Combine(standard, "ad.resources");
        }
    }
}
