/*
 * Supplies parameter typedata fixes for objects under one IED and reads that IED's version once,
 * in the constructor. The version comes from the order code version info when present, otherwise
 * from the external IED version. Any failure is reported as an error message and yields Version
 * 0.0. GetParameterFixes returns the shared empty fix set for every object.
 */
using System;
using ParameterDispatcher.ParameterReader.TypedataFixes;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.Utility.Exceptions;
using DRAVEVIO.PCM.Utility.Logging;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ParameterTypedataFixes
{
    class ParameterTypedataFixesProvider : IParameterTypedataFixesProvider
    {
        private readonly IPCMNavigatorStructureObject _iedNso;
        private readonly Version _iedVersion;

        public ParameterTypedataFixesProvider(IPCMNavigatorStructureObject iedNso)
        {
            if (iedNso == null) throw new ArgumentNullException("iedNso");

            _iedNso = iedNso;
            _iedVersion = GetIedVersion();
        }

        public virtual IParameterTypedataFixes GetParameterFixes(IPCMNavigatorStructureObject parameterOwningNso)
        {
            var functionId = GetFunctionIdFromNso(parameterOwningNso);

            return ParameterTypedataFixes.Empty;
        }

        private Version GetIedVersion()
        {
            try
            {
                var orderCodeInfo = ConPackUtilities.ConPackUtilities.GetOrderCodeVersionInfo(_iedNso);
				var version = orderCodeInfo != null
					? orderCodeInfo.IED_Version
					: ConPackUtilities.ConPackUtilities.GetExternalIedVersion(_iedNso);

               // Version requires at least major and minor: "5.1" parses, while "5", null or text
               // throw and land in the catch.
               return new Version(version);
            }
            catch (Exception e)
            {
                new PCMToolMessage(string.Concat("Failed to determine the IED version! PST patching mechanism won't work as expected.", e), Category.Error);
                return new Version();
            }
        }

		/// <summary>
		/// Returns an empty string when the object has no FunctionID property; a non-string value
		/// throws InvalidCastException.
		/// </summary>
		public static string GetFunctionIdFromNso(IPCMNavigatorStructureObject nso)
		{
			var functionId = string.Empty;

			if (nso.Dso.HasProperty("FunctionID"))
			{
				functionId = (string)nso.Dso.GetPropertyValue("FunctionID");
			}

			return functionId;
		}

        protected IPCMNavigatorStructureObject IedNso
        {
            get { return _iedNso; }
        }
    }
}
