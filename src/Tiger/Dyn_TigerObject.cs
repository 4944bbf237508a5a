/*
 * Exposes named strings from the embedded Dyn_TigerObject resource set. Each property looks up its
 * key on every read through one shared ResourceManager.
 */
using System.Reflection;
using System.Resources;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger
{
    /// <summary>
    /// Strongly typed access to the Dyn_TigerObject resources.
    /// </summary>
    internal static class Dyn_TigerObject
    {
        /// <summary>
        /// The base name must match the namespace-qualified name of the embedded resources; a wrong
        /// name throws MissingManifestResourceException on the first lookup, not here.
        /// </summary>
        private static readonly ResourceManager ResourceMngr = new ResourceManager("DRAVEVIO.PCM.ObjectTypes.FI.Tiger.Dyn_TigerObject", Assembly.GetExecutingAssembly());

        /// <summary>
        /// GetString uses the current UI culture and falls back to the neutral resources; a key
        /// found in neither returns null.
        /// </summary>
        internal static string cdsTypedataFixTool { get { return ResourceMngr.GetString("cdsTypedataFixTool"); } }
        internal static string cdsTypedataFixTool_Complete { get { return ResourceMngr.GetString("cdsTypedataFixTool_Complete"); } }
        internal static string cdsTypedataFixTool_Desc { get { return ResourceMngr.GetString("cdsTypedataFixTool_Desc"); } }
        internal static string cdsTypedataFixTool_Fixed_Desc { get { return ResourceMngr.GetString("cdsTypedataFixTool_Fixed_Desc"); } }
        internal static string cdsTypedataFixTool_NoFixNeeded_Desc { get { return ResourceMngr.GetString("cdsTypedataFixTool_NoFixNeeded_Desc"); } }
        internal static string cdsTypedataFixTool_NotFixed_Desc { get { return ResourceMngr.GetString("cdsTypedataFixTool_NotFixed_Desc"); } }
        internal static string cdsTypedataFixTool_Title { get { return ResourceMngr.GetString("cdsTypedataFixTool_Title"); } }
        internal static string frontPort { get { return ResourceMngr.GetString("frontPort"); } }
        internal static string rearPort1 { get { return ResourceMngr.GetString("rearPort1"); } }
    }
}
