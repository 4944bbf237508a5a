/*
 * Caches one application data version string together with the GUID of the navigator object it was
 * set for. A set call replaces the stored pair, and a get call returns the string only for that
 * same object, so at most one object is cached at a time. Both calls reject a null object. In
 * DEBUG builds only, both also reject a product family other than the literal checked.
 */
using System;
using System.Diagnostics;
using DRAVEVIO.PCM.PCMInterfaces;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger
{
    internal class ApplicationDataVersionProvider
    {
        private string _appDataVersion;
        /// <summary>
        /// Nullable so that before the first set call no object matches and the getter returns
        /// null.
        /// </summary>
        private Guid? _iedNsoGuid;

        public string GetApplicationDataVersion(IPCMNavigatorStructureObject iedNso)
        {
            if (iedNso == null)
            {
                throw new ArgumentNullException("iedNso");
            }

            ThrowIfNotRunningSab(iedNso);

            // Example: after a set call for object A, a get call for object B returns null; a
            // later set call for B replaces A's entry.
            if (!_iedNsoGuid.HasValue || _iedNsoGuid.Value != iedNso.GuidValue)
            {
                return null;
            }

            return _appDataVersion;
        }

        /// <summary>
        /// The Conditional attribute removes every call to this method outside DEBUG builds.
        /// </summary>
        [Conditional("DEBUG")]
        private static void ThrowIfNotRunningSab(IPCMNavigatorStructureObject iedNso)
        {
            if (iedNso.Kernel.ProductFamilyCode != "COM600")
            {
                throw new InvalidOperationException(string.Format("Product \"{0}\" is not supported.",
                    iedNso.Kernel.ProductFamilyCode));
            }
        }

        public void SetApplicationDataVersion(IPCMNavigatorStructureObject iedNso, string appDataVersion)
        {
            if (iedNso == null)
            {
                throw new ArgumentNullException("iedNso");
            }
            if (string.IsNullOrEmpty(appDataVersion))
            {
                throw new ArgumentException("appDataVersion");
            }

            ThrowIfNotRunningSab(iedNso);

            _iedNsoGuid = iedNso.GuidValue;
            _appDataVersion = appDataVersion;
        }
    }
}
