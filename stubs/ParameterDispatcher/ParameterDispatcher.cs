// Stand-in for the maker's shared parameter reader library (not served): reads the parameters of
// an nso from its IED's type data document, which it gets from the object type's brokers.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Resources;
using System.Xml.Linq;
using DRAVEVIO.PCM.Data.EnumTypes;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.Connectivity.CDS;
using DRAVEVIO.PCM.PCMInterfaces.Data.ParameterDataServer;
using ParameterDispatcher.ParameterReader.ParameterCache;

namespace ParameterDispatcher
{
	public class ParameterDispatcher : IPCMParameterDispatcher
	{
		public ParameterDispatcher(IPCMNavigatorStructureObject nso) { }
	}
}

namespace ParameterDispatcher.ParameterReader
{
	public interface IResourceManagerProvider
	{
		string GetApplicationDesignResourceDirectory(IPCMNavigatorStructureObject nso);
		ResourceManager GetApplicationDesignResources(IPCMNavigatorStructureObject nso);
	}

	internal class ParameterTypeData : IParameterTypeData
	{
		public string NativeName { get; set; }
		public string IEC61850Name { get; set; }
		public object DefaultValue { get; set; }
	}

	internal class ParameterMenu : IParameterMenu { }

	internal class SettingGroupTypeData : IPCMSettingGroupTypeData { }
}

namespace ParameterDispatcher.ParameterReader.Metadata.Interfaces
{
	public interface IParameterMetadata { }
}

namespace ParameterDispatcher.ParameterReader.TypedataFixes
{
	public interface IParameterTypedataFixes { }
	public interface IParameterTypedataFixesProvider { }
	public interface IParameterTypedataFixesProviderBroker { IParameterTypedataFixesProvider GetParameterTypedataFixesProvider(IPCMNavigatorStructureObject iedNso); }
}

namespace ParameterDispatcher.ParameterReader.ParameterCache
{
	public interface IParameterCache : IDisposable
	{
		IParameterTypeData[] GetParameters(IPCMNavigatorStructureObject nso);
	}

	public interface IParameterCacheBroker { IParameterCache GetParameterCache(IPCMNavigatorStructureObject iedNso); }

	/// <summary>The parameters of one IED's function blocks, read once from its type data document.</summary>
	public class ParameterCache : IParameterCache
	{
		private static readonly XNamespace Common = "commonSA.dravevio.com";
		private Dictionary<string, IParameterTypeData[]> _byFunction;

		public ParameterCache(IPCMNavigatorStructureObject iedNso, Version iedVersion)
		{
			IedNso = iedNso;
			IEDVersion = iedVersion;
		}

		public IPCMNavigatorStructureObject IedNso { get; private set; }
		public Version IEDVersion { get; private set; }

		public IParameterTypeData[] GetParameters(IPCMNavigatorStructureObject nso)
		{
			if (_byFunction == null) Load();
			string function = nso.Dso.HasProperty("FunctionID") ? (string)nso.Dso.GetPropertyValue("FunctionID") : string.Empty;
			IParameterTypeData[] parameters;
			if (nso.Dso.DataStructureObjectType == DataStructureObjectType.IED)
				return _byFunction.Values.SelectMany(p => p).ToArray();
			return _byFunction.TryGetValue(function, out parameters) ? parameters : new IParameterTypeData[0];
		}

		private void Load()
		{
			var broker = (IPCMCDSTypeDataBroker)IedNso.PCMObjectType;
			var doc = XDocument.Parse(broker.GetCDSTypeData(IedNso).TypeDataDocument.OuterXml);
			_byFunction = new Dictionary<string, IParameterTypeData[]>();
			foreach (var fb in doc.Descendants(Common + "FB"))
			{
				var type = doc.Descendants(Common + "FBType").First(t => (string)t.Attribute("guid") == (string)fb.Attribute("type"));
				_byFunction[(string)fb.Attribute("name")] = type.Elements(Common + "Parameter").Select(p => (IParameterTypeData)new ParameterReader.ParameterTypeData
				{
					NativeName = (string)fb.Attribute("name") + "." + (string)p.Attribute("name"),
					IEC61850Name = (string)p.Attribute("iec61850"),
					DefaultValue = (string)p.Attribute("default")
				}).ToArray();
			}
		}

		public void Dispose()
		{
			_byFunction = null;
		}
	}
}

namespace ParameterDispatcher.ParameterReader.ParameterFactory
{
	public static class ParameterFactory
	{
		private static IPCMNavigatorStructureObject Ied(IPCMNavigatorStructureObject nso)
		{
			return nso.Dso.DataStructureObjectType == DataStructureObjectType.IED ? nso : nso.GetParent(DataStructureObjectType.IED);
		}

		/// <summary>The parameters of nso through its IED's parameter cache; languageMapped keeps the IEC 61850 names.</summary>
		public static IParameterTypeData[] CreateParameterTypeData(IPCMNavigatorStructureObject nso, bool languageMapped)
		{
			var iedNso = Ied(nso);
			var cache = ((IParameterCacheBroker)iedNso.PCMObjectType).GetParameterCache(iedNso);
			var parameters = cache.GetParameters(nso);
			if (languageMapped) return parameters;
			return parameters.Select(p => (IParameterTypeData)new ParameterTypeData { NativeName = p.NativeName, IEC61850Name = p.NativeName, DefaultValue = p.DefaultValue }).ToArray();
		}

		public static IParameterMenu CreateParameterMenu(IPCMNavigatorStructureObject nso, bool languageMapped)
		{
			return new ParameterMenu();
		}

		public static IPCMSettingGroupTypeData CreateSettingGroupTypeData(IPCMNavigatorStructureObject nso)
		{
			return new SettingGroupTypeData();
		}
	}
}
