/*
 * Supplies the native parameter names of the front and rear port IP addresses.
 */
using DRAVEVIO.PCM.PCMInterfaces;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.Utils
{
    public static class SclEdition
    {
        public enum Of
        {
            ED1
        }
    }

    /// <summary>
    /// Native names of the IP address parameters of the communication ports.
    /// </summary>
    public class ParameterNames
    {
        public string FrontPort { get; internal set; }
        public string RearPort { get; internal set; }
    }

    public static class ParameterNamesFactory
    {
        public static ParameterNames GetParameterNamesInstance(IPCMNavigatorStructureObject nso, SclEdition.Of edition)
        {
            // Each call returns a new instance with the same fixed names, whatever object or
            // edition is passed; SclEdition offers only ED1.
            return new ParameterNames { FrontPort = "LD0.LLN0.NamPlt.eIpFront", RearPort = "LD0.LLN0.NamPlt.eIp" };
        }
    }
}
