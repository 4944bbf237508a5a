using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using DRAVEVIO.PCM.Data.EnumTypes;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.Utils.Extensions;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities
{
    public partial class ConPackUtilities
    {
        internal static IEnumerable<IFunctionBlock> GetFunctionBlocks(IIED ied)
        {
            return ied.Applications.SelectMany(a => a.Tasks).SelectMany(t => t.POUs).SelectMany(p => p.FunctionBlocks);
        }

        /// <summary>
        /// Per source parameter, the parameters that follow it, from the links of the IED's
        /// application design.
        /// </summary>
        public Dictionary<string, List<string>> GetSourceSignalsListFromPDS(IPCMNavigatorStructureObject iedNso)
        {
            return XDocument.Load(GetADFilePath(iedNso)).Descendants(Common + "Link")
                .GroupBy(link => (string)link.Attribute("source"))
                .ToDictionary(g => g.Key, g => g.Select(link => (string)link.Attribute("target")).ToList());
        }

        /// <summary>
        /// The function objects below the IED follow the function blocks of its application:
        /// missing ones are created, those without a block removed.
        /// </summary>
        public bool SynchronizeFunctions(IPCMNavigatorStructureObject iedNso)
        {
            var cds = (IPCMConfigurationDataServer)iedNso.Kernel.GetServiceTool("ConfigurationDataServer");
            var blocks = GetFunctionBlocks(cds.GetRootIEDObject(iedNso)).ToList();
            var structure = iedNso.Kernel.Navigator.GetStructure(DataStructureType.SUBSTATION);
            var functions = GetChildNsos(iedNso, DataStructureObjectType.FUNCTION);
            bool changed = false;

            foreach (var function in functions.Where(f => blocks.All(b => b.ObjectId != f.GuidValue)))
            {
                structure.DeleteObject(function);
                changed = true;
            }
            foreach (var block in blocks.Where(b => functions.All(f => f.GuidValue != b.ObjectId)))
            {
                structure.CreateObject(iedNso, "Function", block.ObjectId, block.Name);
                changed = true;
            }
            return changed;
        }

        /// <summary>
        /// After the IED's design changed: its design documents are unloaded and the host reloads
        /// its type data.
        /// </summary>
        public static void ReloadTypeData(IPCMNavigatorStructureObject iedNso)
        {
            ((ObjectType.TigerObject)iedNso.PCMObjectType).Unload_ad_documents(iedNso);
            ((IPCMConfigurationDataServer_v2)iedNso.Kernel.GetServiceTool("ConfigurationDataServer")).ReLoadTypeData(iedNso);
        }

        public void StoreCDS(IPCMNavigatorStructureObject nso)
        {
            ((IPCMConfigurationDataServer_v2)nso.Kernel.GetServiceTool("ConfigurationDataServer")).Store(nso);
        }

        /// <summary>
        /// Creates one hardware function block per logical device name ("LD0.XGGIO120"): the type
        /// is the name's logical node class, the instance number its digits.
        /// </summary>
        public void CreateHWModules(IPCMNavigatorStructureObject nso, List<string> ldNames, string product, string variant)
        {
            var cds = (IPCMConfigurationDataServer_v2)nso.Kernel.GetServiceTool("ConfigurationDataServer");
            var design = XDocument.Load(GetADFilePath(nso));
            if ((string)design.Root.Attribute("product") != product)
                throw new InvalidOperationException("The type data is not of " + product);
            var pou = cds.GetRootIEDObject(nso).Applications[0].Tasks[0].POUs[0];
            foreach (string ldName in ldNames)
            {
                string ln = ldName.Substring(ldName.IndexOf('.') + 1);
                string lnClass = ln.TrimEnd("0123456789".ToCharArray());
                var typeElement = design.Descendants(Common + "FBType")
                    .FirstOrDefault(t => (string)t.Attribute("name") == lnClass && ((string)t.Attribute("variants") ?? variant).Split(',').Contains(variant));
                if (typeElement == null)
                    throw new InvalidOperationException("No hardware module " + lnClass + " for " + variant);
                var block = pou.CreateFunctionBlock(cds.GetCDSTypeSystem(nso).LookupFBTypeDescriptor(Guid.Parse((string)typeElement.Attribute("guid"))));
                block.InstanceNumber = int.Parse(ln.Substring(lnClass.Length));
            }
        }
    }

    /// <summary>
    /// Application execution time (AET) of an IED, stored in TIGER_CONF.AET.
    /// </summary>
    public static class CheckConfiguration
    {
        public static bool IsSupported(IPCMNavigatorStructureObject iedNso)
        {
            var info = ConPackUtilities.GetOrderCodeVersionInfo(iedNso);
            return info != null && info.IEDVersion >= new Version(3, 0);
        }

        /// <summary>
        /// The execution time of one pass over all function blocks, in microseconds.
        /// </summary>
        public static bool CalculateAET(IPCMNavigatorStructureObject iedNso)
        {
            var ied = GetIed(iedNso);
            return Store(iedNso, ConPackUtilities.GetFunctionBlocks(ied).Sum(b => b.TypeDescriptor.ExecutionTimeUs));
        }

        /// <summary>
        /// The execution time per second, each task weighted by how often its cycle runs.
        /// </summary>
        public static bool CalculateAET_v2(IPCMNavigatorStructureObject iedNso)
        {
            var tasks = GetIed(iedNso).Applications.SelectMany(a => a.Tasks);
            return Store(iedNso, tasks.Sum(t => t.POUs.SelectMany(p => p.FunctionBlocks).Sum(b => b.TypeDescriptor.ExecutionTimeUs) * 1000 / t.CycleTimeMs));
        }

        private static IIED GetIed(IPCMNavigatorStructureObject iedNso)
        {
            return ((IPCMConfigurationDataServer)iedNso.Kernel.GetServiceTool("ConfigurationDataServer")).GetRootIEDObject(iedNso);
        }

        private static bool Store(IPCMNavigatorStructureObject iedNso, int aet)
        {
            object old = null;
            iedNso.TryGetPropertyValue("AET", "TIGER_CONF", ref old);
            iedNso.SetPropertyValue("AET", "TIGER_CONF", typeof(int), aet);
            return !Equals(old, aet);
        }
    }

    /// <summary>
    /// Cached files of an IED under the host's data location: its terminal device representation
    /// and its last downloaded SLD; and its type data document in memory.
    /// </summary>
    public class PSTCacheManager
    {
        private readonly IPCMNavigatorStructureObject _iedNso;

        public PSTCacheManager(IPCMNavigatorStructureObject iedNso)
        {
            _iedNso = iedNso;
        }

        /// <summary>
        /// The IED's path in one of the caches ("TerminalDevice", "SLD").
        /// </summary>
        internal static string CachePath(IPCMNavigatorStructureObject iedNso, string cache)
        {
            return Path.Combine(Path.Combine(Path.Combine(Path.Combine(iedNso.Kernel.PCMDataLocation, "FIConPackImportedCID"), "REU615"), cache), iedNso.GuidValue.ToString());
        }

        public void RemoveCacheFiles()
        {
            foreach (string folder in new[] { "TerminalDevice", "SLD" })
            {
                string path = CachePath(_iedNso, folder);
                if (Directory.Exists(path)) Directory.Delete(path, true);
                if (File.Exists(path + ".xml")) File.Delete(path + ".xml");
            }
            new Caching.TypeDataDocCache { IedNso = _iedNso }.Clear();
        }
    }
}
