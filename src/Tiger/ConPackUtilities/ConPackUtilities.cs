/*
 * Static helpers that accept any node of an REU615 IED: GetIed first climbs to the IED node, and
 * the values are kept in the IED's properties, mostly in the TIGER_CONF table. The IED's version
 * comes from the last character of its order code, matched against the order number table. That
 * version decides which ConnPack application design GetADFilePath copies into the IED's own file
 * on first use. Language and terminology come from the Localizer tool, falling back to EN and IEC.
 * GZipDecompress unpacks a file into a new temp file.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Xml.Linq;
using DRAVEVIO.PCM.Data.EnumTypes;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.Utils.Extensions;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData;
using DRAVEVIO.PCM.PCMInterfaces.Tools.Localizer;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities
{
    /// <summary>
    /// Versions, files and plant structure helpers of the REU615 IEDs.
    /// </summary>
    public partial class ConPackUtilities
    {
        internal static readonly XNamespace Common = "commonSA.dravevio.com";
        private const string ConfTable = "TIGER_CONF";

        public static OrderNumber OrderNumber { get; set; }

        #region Versions

        /// <summary>
        /// The version named by the last character of the IED's order code, or null without one.
        /// </summary>
        public static OrderCodeVersionInfo GetOrderCodeVersionInfo(IPCMNavigatorStructureObject nso)
        {
            // Returns null for no IED, no OrderCode property, or an empty or non-string value. For
            // example, an order code ending in "C" looks up the code "C".
            var iedNso = GetIed(nso);
            if (iedNso == null || !iedNso.Dso.HasProperty("OrderCode")) return null;
            string orderCode = iedNso.Dso.GetPropertyValue("OrderCode") as string;
            if (string.IsNullOrEmpty(orderCode)) return null;
            return GetOrderCodeVersionInfo(iedNso, orderCode.Substring(orderCode.Length - 1));
        }

        public static OrderCodeVersionInfo GetOrderCodeVersionInfo(IPCMNavigatorStructureObject nso, string code)
        {
            // Takes the first version in table order whose code ends with the given text, ignoring
            // case, or null when none does.
            return GetAllOrderCodeVersionsInfo(nso).FirstOrDefault(v => v.Code.EndsWith(code, StringComparison.OrdinalIgnoreCase));
        }

        public static List<OrderCodeVersionInfo> GetAllOrderCodeVersionsInfo(IPCMNavigatorStructureObject nso)
        {
            // A Version element that lacks one of the attributes yields null for that field.
            return OrderNumber.LoadTable(nso).Root.Elements("Version")
                .Select(v => new OrderCodeVersionInfo((string)v.Attribute("code"), (string)v.Attribute("iedVersion"), (string)v.Attribute("connPackVersion")))
                .ToList();
        }

        public static string GetOrderCodeVersion(IPCMNavigatorStructureObject nso)
        {
            var info = GetOrderCodeVersionInfo(nso);
            // Returns an empty string, not null, when there is no version.
            return info != null ? info.Code : string.Empty;
        }

        /// <summary>
        /// The IED's IEDVersion property; an IED without one (no order code) has its version kept
        /// by the object type's application data version broker.
        /// </summary>
        public static string GetExternalIedVersion(IPCMNavigatorStructureObject nso)
        {
            var iedNso = GetIed(nso);
            // IEDVersion wins where it exists. Otherwise the object type must implement
            // IApplicationDataVersionBroker, or the cast throws InvalidCastException.
            return iedNso.Dso.HasProperty("IEDVersion")
                ? iedNso.Dso.GetPropertyValue("IEDVersion").ToString()
                : ((Interfaces.IApplicationDataVersionBroker)iedNso.PCMObjectType).GetApplicationDataVersion(iedNso);
        }

        #endregion

        #region Files

        public static string GetDescriptionFileDirectory(IPCMNavigatorStructureObject nso)
        {
            // The same folder that AppDesignSelection lists.
            return Path.Combine(nso.Kernel.GetConnPackInfo(nso.PCMObjectType).Path, "Application Designs");
        }

        /// <summary>
        /// The IED's application design, written again from the ConnPack's design of its version
        /// where it is missing.
        /// </summary>
        public static string GetADFilePath(IPCMNavigatorStructureObject nso)
        {
            var iedNso = GetIed(nso);
            var info = GetOrderCodeVersionInfo(iedNso);
            // Without a version from the order code, the ConnPack's default version is used.
            string version = info != null ? info.ConPack_Version : ObjectType.ProductPropertyDescriptorLoader.DefaultConnPackVersion();
            object path = null;
            // The path is only built and stored when TIGER_CONF.ADFilePath is missing or empty. So
            // the first call writes it into the IED, and later calls reuse it even after the
            // version changes. For example, version V and GUID G give
            // FIConPackImportedCID\REU615\Application Designs\V\G_AD.xml under the kernel's data
            // location.
            if (!iedNso.TryGetPropertyValue("ADFilePath", ConfTable, ref path) || string.IsNullOrEmpty(path as string))
            {
                path = Path.Combine(Path.Combine(Path.Combine(iedNso.Kernel.PCMDataLocation, "FIConPackImportedCID"), "REU615"),
                    Path.Combine(Path.Combine("Application Designs", version), iedNso.GuidValue + "_AD.xml"));
                SetADFilePath(iedNso, (string)path);
            }
            // A missing file is copied from the ConnPack's ApplicationDesign.xml for the current
            // version. An existing file is never overwritten, so edits to it are kept.
            if (!File.Exists((string)path))
            {
                Directory.CreateDirectory(Path.GetDirectoryName((string)path));
                File.Copy(Path.Combine(Path.Combine(GetDescriptionFileDirectory(iedNso), version), "ApplicationDesign.xml"), (string)path);
            }
            return (string)path;
        }

        public static void SetADFilePath(IPCMNavigatorStructureObject nso, string path)
        {
            GetIed(nso).SetPropertyValue("ADFilePath", ConfTable, typeof(string), path);
        }

        public static string GetDeviceFilePath(IPCMNavigatorStructureObject nso)
        {
            object path = null;
            // Returns null when the property is unset or not a string.
            GetIed(nso).TryGetPropertyValue("DeviceFilePath", ConfTable, ref path);
            return path as string;
        }

        public static void SetDeviceFilePath(IPCMNavigatorStructureObject nso, string path)
        {
            GetIed(nso).SetPropertyValue("DeviceFilePath", ConfTable, typeof(string), path);
        }

        /// <summary>
        /// On any failure it deletes the partial output and returns false with a null path. For
        /// example, data.xml.gz unpacks to a file named new GUID + "_data.xml" in the temp folder.
        /// </summary>
        public static bool GZipDecompress(string path, out string decompressedPath)
        {
            // A new file of its own, so neither the chosen file nor another one is written over.
            decompressedPath = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + "_" + Path.GetFileNameWithoutExtension(path));
            try
            {
                using (var input = new GZipStream(File.OpenRead(path), CompressionMode.Decompress))
                using (var output = new FileStream(decompressedPath, FileMode.CreateNew))
                {
                    input.CopyTo(output);
                }
                return true;
            }
            catch (Exception)
            {
                // File.Delete doesn't throw when the output was never created.
                File.Delete(decompressedPath);
                decompressedPath = null;
                return false;
            }
        }

        #endregion

        #region Language

        public static string GetLanguage(IPCMNavigatorStructureObject nso)
        {
            var culture = GetCulture(nso);
            // For example, de-DE gives "DE"; with no localizer or no culture the result is "EN".
            return culture != null ? Map_to_InternalLanguageName(culture.Culture) : "EN";
        }

        public static string GetStandard(IPCMNavigatorStructureObject nso)
        {
            var culture = GetCulture(nso);
            // Returns the terminology's enum name, or "IEC" when it has none.
            return culture != null && culture.Terminology.HasValue ? culture.Terminology.Value.ToString() : "IEC";
        }

        private static PCMCultureInfo GetCulture(IPCMNavigatorStructureObject nso)
        {
            // The as cast gives null for a missing tool or one without
            // IIEDConfigurationLocalization, and GetLanguage and GetStandard turn that null into
            // their defaults.
            var localizer = nso.Kernel.GetToolDescriptorInstance("Localizer") as IIEDConfigurationLocalization;
            return localizer != null ? localizer.GetCurrentIEDConfigurationCulture(GetIed(nso)) : null;
        }

        /// <summary>
        /// Language folders are named by the upper case two-letter language, e.g. "EN".
        /// </summary>
        public static string Map_to_InternalLanguageName(CultureInfo culture)
        {
            return culture.TwoLetterISOLanguageName.ToUpperInvariant();
        }

        public static string Map_to_CultureInfoName(string folderName)
        {
            // Only lower-cases the name, so "EN" gives the neutral culture name "en" and no region
            // comes back.
            return folderName.ToLowerInvariant();
        }

        #endregion

        #region Plant structure

        private static IPCMNavigatorStructureObject GetIed(IPCMNavigatorStructureObject nso)
        {
            // Null passes through and an IED node returns itself; any other node gives its nearest
            // IED ancestor.
            return nso == null || nso.Dso.DataStructureObjectType == DataStructureObjectType.IED ? nso : GetParentNso(nso, DataStructureObjectType.IED);
        }

        public static IPCMNavigatorStructureObject GetParentNso(IPCMNavigatorStructureObject nso, DataStructureObjectType type)
        {
            return nso.GetParent(type);
        }

        public static List<IPCMNavigatorStructureObject> GetChildNsos(IPCMNavigatorStructureObject rootNso, DataStructureObjectType type)
        {
            // Returns a new list of the descendants of the given type, in the order Descendants
            // yields them.
            return rootNso.Descendants().Where(nso => nso.Dso.DataStructureObjectType == type).ToList();
        }

        public static void SetCRWOngoing(IPCMNavigatorStructureObject nso, bool ongoing)
        {
            // The flag is always kept on the IED, whichever of its nodes is passed.
            GetIed(nso).SetPropertyValue("CRWOngoing", ConfTable, typeof(bool), ongoing);
        }

        #endregion
    }
}
