/*
 * Finds and caches the file-based application design resources ("ad") of the IED that owns a given
 * structure object, and rebuilds them when that IED's terminology or version changes. Both public
 * getters walk up to the parent IED, compare its culture terminology and package version with the
 * cached values, and, when the cache is empty or differs, run the four initialize steps in order:
 * directory, ResourceManager, terminology, version. The cache holds one IED at a time, so
 * alternating between IEDs with different versions reloads each time. Errors become a tool message
 * and a null result; the getters throw only for a null argument or after Dispose.
 */
using System;
using System.Resources;
using DRAVEVIO.PCM.Data.EnumTypes;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.Tools.Localizer;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.Interfaces;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.Utils;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.Utils.Extensions;
using DRAVEVIO.PCM.Utility.Exceptions;
using DRAVEVIO.PCM.Utility.Logging;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger
{
    class ResourceManagerProvider : IDisposable
    {
        /// <summary>
        /// ConPack resources containing IED related descriptions
        /// </summary>
        private ResourceManager _applicationResources;
        /// <summary>
        /// Directory holding ad.resources; when empty it also marks the cache as uninitialized for
        /// GetApplicationDesignResourceDirectory.
        /// </summary>
        private string _applicationResourceDir;
        /// <summary>
        /// Nullable so that before the first load any reported terminology differs from it and
        /// forces a load.
        /// </summary>
        private Terminology? _currentTerminology;
        /// <summary>
        /// Set from the order code's package version or the broker's application data version, the
        /// same sources GetConnPackVersion reads, so comparisons match like with like.
        /// </summary>
        private string _currentIedVersion;
        /// <summary>
        /// Fetched lazily once and reused for every object that is passed in later.
        /// </summary>
        private IIEDConfigurationLocalization _localizer;
        private bool _disposed;

        public string GetApplicationDesignResourceDirectory(IPCMNavigatorStructureObject nso)
        {
            ThrowIfArgumentNullOrObjectDisposed(nso);

            try
            {
                var parentIedNso = GetParentIed(nso);

                // Example: a first call finds the directory empty and loads it; a later call for
                // an IED whose version changed from "2.0" to "2.1" reloads it.
                if (string.IsNullOrEmpty(_applicationResourceDir) || IsReinitializationNeeded(parentIedNso))
                {
                    InitializeApplicationDesignResources(parentIedNso);
                }
            }
            catch (Exception e)
            {
                // Clearing the directory makes the next call retry the whole initialization.
                _applicationResourceDir = null;
                new PCMToolMessage(string.Format("GetApplicationDesignResourceDirectory: {0} {1}", e.Message, e.StackTrace), Category.Error);
            }

            return _applicationResourceDir;
        }

        private static IPCMNavigatorStructureObject GetParentIed(IPCMNavigatorStructureObject nso)
        {
            // An IED object is its own parent IED; any other object is resolved to its nearest IED
            // ancestor.
            if (nso.Dso.DataStructureObjectType == DataStructureObjectType.IED)
                return nso;

            return nso.GetParent(DataStructureObjectType.IED);
        }

        /// <summary>
        /// Get ConPack resources of application design installed or imported for IED
        /// </summary>
        /// <param name="nso">Any structure object belonging to IED</param>
        /// <returns>ConPack resources for IED or null if there is a problem</returns>
        public ResourceManager GetApplicationDesignResources(IPCMNavigatorStructureObject nso)
        {
            ThrowIfArgumentNullOrObjectDisposed(nso);

            try
            {
                var parentIedNso = GetParentIed(nso);

                if (_applicationResources == null || IsReinitializationNeeded(parentIedNso))
                {
                    InitializeApplicationDesignResources(parentIedNso);
                }
            }

            catch (Exception e)
            {
                // The files are released before the reference is dropped, so the next call reloads
                // cleanly.
                if (_applicationResources != null) _applicationResources.ReleaseAllResources();
                _applicationResources = null;

                new PCMToolMessage(string.Format("GetApplicationDesignResources: {0} {1}", e.Message, e.StackTrace), Category.Error);
            }

            return _applicationResources;
        }

        /// <summary>
        /// The order matters: InitializeResourcesManager throws unless the directory is set first,
        /// and the path step may set _currentIedVersion, which the last step then overwrites. A
        /// failure midway leaves the earlier steps' values in place.
        /// </summary>
        private void InitializeApplicationDesignResources(IPCMNavigatorStructureObject nso)
        {
            InitializeResourcesManagerDirectory(nso);
            InitializeResourcesManager();
            InitializeCurrentTerminology(nso);
            InitializeCurrentIedVersion(nso);
        }

        private void InitializeCurrentIedVersion(IPCMNavigatorStructureObject nso)
        {
            var orderCodeInfo = ConPackUtilities.ConPackUtilities.GetOrderCodeVersionInfo(nso);
            _currentIedVersion = orderCodeInfo != null
                ? orderCodeInfo.ConPack_Version
                : GetVersionBroker(nso).GetApplicationDataVersion(nso);
        }

        private void InitializeCurrentTerminology(IPCMNavigatorStructureObject nso)
        {
            if (_localizer == null)
                _localizer = GetLocalizerTool(nso);

            var cultureInfo = _localizer.GetCurrentIEDConfigurationCulture(nso);

            // A null culture keeps the previously cached terminology.
            if (cultureInfo == null)
                return;

            _currentTerminology = cultureInfo.Terminology;
        }

        private void InitializeResourcesManagerDirectory(IPCMNavigatorStructureObject nso)
        {
            string fileDir = _getResourcesFilePath(nso);

            // now get dir from path, else the resourcemanager does not release the file!
            string dir = System.IO.Path.GetDirectoryName(fileDir);

            // GetDirectoryName returns null for a null or root path; the exception is caught and
            // reported by the public getters.
            if (dir == null)
            {
                throw new Exception("Directory not found...");
            }

            _applicationResourceDir = dir;
        }

        private string _getResourcesFilePath(IPCMNavigatorStructureObject nso)
        {
            // For an SCL import the version comes from the broker; if that is empty the user picks
            // one in a dialog and it is stored on the object, so later calls skip the dialog. The
            // path is then built under the package install, e.g. <package path>/Application
            // Designs/<version>/Language Support/EN/IEC61850/ad.resources.
            if (_isSCLImport(nso))
            {
                _currentIedVersion = GetVersionBroker(nso).GetApplicationDataVersion(nso);
                if (string.IsNullOrEmpty(_currentIedVersion))
                {
                    var iedVersion = _askIEDVersionFromUser(nso);
                    _cacheIedVersion(nso, iedVersion);
                    _currentIedVersion = iedVersion;
                }

                var path = nso.Kernel.GetConnPackInfo(nso.PCMObjectType);
                // Backslashes are turned into the platform's separator; on Windows the string is
                // unchanged.
                return System.IO.Path.Combine(path.Path, "Application Designs", _currentIedVersion, @"Language Support\EN\IEC61850\ad.resources".Replace('\\', System.IO.Path.DirectorySeparatorChar));
            }
            else
            {
                var sclMgr = new ConfigurationFileManager(nso);
                return sclMgr.GetConfigurationFilePath(ConfigurationFile.ApplicationDesign);
            }
        }

        private void _cacheIedVersion(IPCMNavigatorStructureObject nso, string version)
        {
            GetVersionBroker(nso).SetApplicationDataVersion(nso, version);
        }

        private static IApplicationDataVersionBroker GetVersionBroker(IPCMNavigatorStructureObject nso)
        {
            // The object's PCMObjectType must act as the broker; otherwise this throws, and the
            // getters report it.
            var iappBroker = nso.PCMObjectType as IApplicationDataVersionBroker;
            if (iappBroker == null)
                throw new InvalidOperationException("PCMObjectType does not implement IApplicationDataVersionBroker.");
            return iappBroker;
        }

        private string _askIEDVersionFromUser(IPCMNavigatorStructureObject nso)
        {
            using (var dlg = new AppDesignSelection(nso))
            {
                // Blocks until the dialog closes; the selection is read before the using block
                // disposes the dialog.
                dlg.ShowDialog();
                return dlg.GetSelectedApplicationDesign();
            }
        }

        private bool _isSCLImport(IPCMNavigatorStructureObject nso)
        {
            // This check is nessacery while open project, generation of IntD causes problems in 600 while IED ext instantiate
            if (nso.Kernel.ProductFamilyCode == "PCM600")
                return false;
            // Outside that product family, an IED counts as imported when it has no order code or
            // an empty one.
            string orderCode = GetOrderCodeFromNso(nso);
            return string.IsNullOrEmpty(orderCode);
        }

        /// <summary>
        /// Returns an empty string when the property is absent.
        /// </summary>
        public static string GetOrderCodeFromNso(IPCMNavigatorStructureObject iedNso)
        {
            string orderCode = string.Empty;

            if (iedNso.Dso.HasProperty("OrderCode"))
            {
                orderCode = (string)iedNso.Dso.GetPropertyValue("OrderCode");
            }
            return orderCode;
        }

        private void InitializeResourcesManager()
        {
            if (string.IsNullOrEmpty(_applicationResourceDir))
                throw new InvalidOperationException("InitializeResourcesManager: \"_applicationResourceDir\" must be initialized before calling this method");

            // Releases the previous manager's file handles before replacing it.
            if (_applicationResources != null)
            {
                _applicationResources.ReleaseAllResources();
                _applicationResources = null;
            }

           
            // Looks for ad.resources in the directory for the neutral culture and
            // ad.<culture>.resources for others; the name "ad" matches the file name built by the
            // path step.
            _applicationResources = ResourceManager.CreateFileBasedResourceManager("ad", _applicationResourceDir, null);
        }


        private bool IsReinitializationNeeded(IPCMNavigatorStructureObject nso)
        {
            if (_localizer == null)
                _localizer = GetLocalizerTool(nso);

            var currentCulture = _localizer.GetCurrentIEDConfigurationCulture(nso);
            var currentIedVersion = GetConnPackVersion(nso);

            // Example: cached terminology T1 and version "2.0"; if the IED now reports T2 this is
            // true. With a null culture, only the versions are compared.
            return (currentCulture != null && (_currentTerminology != currentCulture.Terminology)) || (currentIedVersion != _currentIedVersion);
        }

        private static string GetConnPackVersion(IPCMNavigatorStructureObject nso)
        {
            string version;
            var orderCodeInfo = ConPackUtilities.ConPackUtilities.GetOrderCodeVersionInfo(nso);
            if (orderCodeInfo != null)
                version = orderCodeInfo.ConPack_Version;
            else
            {
                var iappBroker = nso.PCMObjectType as IApplicationDataVersionBroker;
                if (iappBroker == null)
                    throw new InvalidOperationException("PCMObjectType does not implement IApplicationDataVersionBroker.");
                version = iappBroker.GetApplicationDataVersion(nso);
            }

            return version;
        }

        private static IIEDConfigurationLocalization GetLocalizerTool(IPCMNavigatorStructureObject nso)
        {
            // The tool is found by the name "Localizer" and must implement the localization
            // interface, or this throws.
            var localizer = nso.Kernel.GetToolDescriptorInstance("Localizer") as IIEDConfigurationLocalization;

            if (localizer == null)
                throw new Exception("Could not find IIEDConfigurationLocalization tool.");

            return localizer;
        }

        /// <summary>
        /// Once disposed, both getters throw ObjectDisposedException; further Dispose calls do
        /// nothing because of _disposed.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        void Dispose(bool disposing)
        {
            if (_disposed)
                return;

            if (disposing)
            {
                if (_applicationResources != null)
                {
                    _applicationResources.ReleaseAllResources();
                    _applicationResources = null;
                }

                _applicationResourceDir = null;
            }

            _disposed = true;
        }

        private void ThrowIfArgumentNullOrObjectDisposed(IPCMNavigatorStructureObject nso)
        {
            if (nso == null)
                throw new ArgumentNullException("nso");

            if (_disposed)
                throw new ObjectDisposedException("ResourceManagerProvider");
        }
    }
}
