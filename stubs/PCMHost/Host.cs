// Plain in-memory stand-in of the engineering host (the real host is not here): a kernel with a
// SUBSTATION and a STATION structure, project open and close, structure hooks, and the tools and
// data servers that object types call. It holds no product knowledge.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using DRAVEVIO.PCM.Data;
using DRAVEVIO.PCM.Data.EnumTypes;
using DRAVEVIO.PCM.PCMInterfaces.Tools.Localizer;

namespace DRAVEVIO.PCM.PCMInterfaces.Host
{
	public class Kernel : IPCMKernel
	{
		private readonly Dictionary<string, IPCMObjectType> _objectTypes = new Dictionary<string, IPCMObjectType>();
		private readonly Dictionary<string, object> _serviceTools = new Dictionary<string, object>();
		private readonly Dictionary<string, object> _tools = new Dictionary<string, object>();

		public Kernel(string dataLocation, string productFamilyCode, bool debugMode, Version frameVersion)
		{
			PCMDataLocation = dataLocation;
			Directory.CreateDirectory(dataLocation);
			ProductFamilyCode = productFamilyCode;
			ProductID = productFamilyCode;
			DebugModeEnabled = debugMode;
			PCMFrameVersion = frameVersion;
			Navigator = new Navigator(this);
			ProjectDataServer = new HostProjectDataServer(this);
			_serviceTools["ConfigurationDataServer"] = new ConfigurationDataServer();
			_serviceTools["ParameterDataServer"] = new ParameterDataServer();
			_serviceTools["Communication"] = new DeviceCommunication(Path.Combine(dataLocation, "Devices"));
			_tools["Localizer"] = new Localizer();
			_tools["UMS"] = new UserManagement();
		}

		public string ProductFamilyCode { get; set; }
		public string ProductID { get; set; }
		public bool DebugModeEnabled { get; set; }
		public Version PCMFrameVersion { get; set; }
		public string PCMDataLocation { get; private set; }
		/// <summary>Address given to new IEDs: a stand-in device on this machine.</summary>
		public string DeviceAddress { get; set; } = "127.0.0.1";
		public Navigator Navigator { get; private set; }
		IPCMNavigator IPCMKernel.Navigator { get { return Navigator; } }
		public ProjectDataServer ProjectDataServer { get; private set; }
		public IEnumerable<IPCMObjectType> ObjectTypes { get { return _objectTypes.Values; } }

		/// <summary>Loads an object type plug-in by path, as the host does, and initialises it.</summary>
		public IPCMObjectType LoadObjectType(string assemblyPath, string typeName)
		{
			var objectType = (IPCMObjectType)Activator.CreateInstance(Assembly.LoadFrom(assemblyPath).GetType(typeName, true));
			objectType.Initialize(this);
			_objectTypes[objectType.Name] = objectType;
			return objectType;
		}

		public IPCMObjectType GetObjectType(string name)
		{
			IPCMObjectType objectType;
			return _objectTypes.TryGetValue(name, out objectType) ? objectType : null;
		}

		public object GetServiceTool(string name) { return _serviceTools[name]; }
		public object GetToolDescriptorInstance(string name) { return _tools[name]; }
		public object GetObjectTypeDescriptorInstance(string name) { return GetObjectType(name); }

		/// <summary>The ConnPack root: two levels above the folder of the object type's assembly.</summary>
		public IConnPackInfo GetConnPackInfo(IPCMObjectType objectType)
		{
			return new ConnPackInfo { Path = Directory.GetParent(Path.GetDirectoryName(objectType.GetType().Assembly.Location)).Parent.FullName };
		}

		private class ConnPackInfo : IConnPackInfo { public string Path { get; set; } }
	}

	public class HostProjectDataServer : ProjectDataServer
	{
		private readonly Kernel _kernel;

		public HostProjectDataServer(Kernel kernel) { _kernel = kernel; }

		public void Open(string projectName)
		{
			foreach (var hooks in _kernel.ObjectTypes.OfType<IPCMProjectHooks>())
				hooks.ProjectOpen("localhost", projectName, Guid.Empty.ToString(), HookPhase.Post);
			RaiseOpened();
		}

		public void Close()
		{
			RaiseClosed();
		}
	}

	public class Navigator : IPCMNavigator
	{
		private readonly Dictionary<DataStructureType, Structure> _structures = new Dictionary<DataStructureType, Structure>();

		public Navigator(Kernel kernel)
		{
			foreach (DataStructureType type in Enum.GetValues(typeof(DataStructureType)))
				_structures[type] = new Structure(kernel, type);
			ActiveStructure = _structures[DataStructureType.SUBSTATION];
		}

		public Structure ActiveStructure { get; set; }
		IPCMNavigatorStructure IPCMNavigator.ActiveStructure { get { return ActiveStructure; } }
		public Structure GetStructure(DataStructureType structureType) { return _structures[structureType]; }
		IPCMNavigatorStructure IPCMNavigator.GetStructure(DataStructureType structureType) { return GetStructure(structureType); }
	}

	public class Structure : IPCMNavigatorStructure
	{
		private static readonly Dictionary<string, DataStructureObjectType> KnownTypes = new Dictionary<string, DataStructureObjectType>
		{
			{ "Substation", DataStructureObjectType.SUBSTATION }, { "Voltage Level", DataStructureObjectType.VOLTAGELEVEL },
			{ "Bay", DataStructureObjectType.BAY }, { "IEDGroup", DataStructureObjectType.IEDGROUP },
			{ "Function", DataStructureObjectType.FUNCTION }, { "PCM Computer Node", DataStructureObjectType.COMPUTERNODE },
			{ "IEC61850 OPC Server", DataStructureObjectType.OPCSERVER }, { "IEC61850 Subnetwork", DataStructureObjectType.IED61850SUBNETWORK }
		};
		private readonly Kernel _kernel;
		private readonly Nso _root;

		public Structure(Kernel kernel, DataStructureType type)
		{
			_kernel = kernel;
			StructureType = type;
			_root = new Nso(kernel, new Dso(DataStructureObjectType.SUBSTATION, Guid.NewGuid()), type == DataStructureType.SUBSTATION ? "Project" : "Station", null);
		}

		public DataStructureType StructureType { get; private set; }
		public IPCMNavigatorStructureObject SelectedObject { get; set; }
		/// <summary>Raised after an object is created, inserted or deleted, as the navigator shows it.</summary>
		public event Action Changed;
		public IPCMNavigatorStructureObject GetRoot() { return _root; }

		public IEnumerable<Nso> All() { return new[] { _root }.Concat(_root.Descendants()); }

		public IPCMNavigatorStructureObject GetObject(Guid objectId) { return All().FirstOrDefault(n => n.GuidValue == objectId); }
		public IPCMNavigatorStructureObject GetObject(IDataStructureObject dso) { return All().FirstOrDefault(n => n.Dso == dso); }

		public IPCMNavigatorStructureObject CreateObject(IPCMNavigatorStructureObject parent, string objectTypeName)
		{
			return CreateObject(parent, objectTypeName, Guid.NewGuid(), objectTypeName);
		}

		/// <summary>
		/// Creates an object of a plain type, or an IED of a loaded object type: its properties are
		/// those of the object type's property handler, and its create hooks run Pre and Post.
		/// </summary>
		public IPCMNavigatorStructureObject CreateObject(IPCMNavigatorStructureObject parent, string objectTypeName, Guid guid, string caption)
		{
			var objectType = _kernel.GetObjectType(objectTypeName);
			var dso = new Dso(objectType != null ? DataStructureObjectType.IED : KnownTypes[objectTypeName], guid);
			var nso = new Nso(_kernel, dso, caption, objectType);
			dso.Owner = nso;
			if (dso.DataStructureObjectType == DataStructureObjectType.FUNCTION)
				dso.CreatePropertySpec(new PropertySpec("FunctionID", typeof(string), caption));
			var hooks = objectType as IPCMStructureHooks;
			if (hooks != null) hooks.ObjectCreate(parent, nso, HookPhase.Pre);
			var handler = objectType is IPCMObjectType_v2 ? ((IPCMObjectType_v2)objectType).GetProperties(nso) : null;
			if (handler != null)
			{
				foreach (PropertyDescriptor pd in TypeDescriptor.GetProperties(handler))
					dso.CreatePropertySpec(new PropertySpec(pd.Name, pd.PropertyType, pd.GetValue(handler)));
				dso.CreatePropertySpec(new PropertySpec("SCLTechnicalKey", typeof(string), caption.Replace(" ", "_")));
				dso.CreatePropertySpec(new PropertySpec("IPAddress", typeof(string), _kernel.DeviceAddress));
			}
			((Nso)parent).Add(nso);
			if (hooks != null) hooks.ObjectCreate(parent, nso, HookPhase.Post);
			RaiseChanged();
			return nso;
		}

		public void InsertObject(IPCMNavigatorStructureObject nso, IPCMNavigatorStructureObject targetParent)
		{
			((Nso)targetParent).Add(new Nso(_kernel, (Dso)nso.Dso, nso.Caption, nso.PCMObjectType));
			RaiseChanged();
		}

		public void DeleteObject(IPCMNavigatorStructureObject nso)
		{
			var hooks = nso.PCMObjectType as IPCMStructureHooks;
			if (hooks != null) hooks.ObjectDelete(nso.GetParent(), nso, HookPhase.Pre);
			((Nso)nso.GetParent()).Children.Remove((Nso)nso);
			if (hooks != null) hooks.ObjectDelete(nso.GetParent(), nso, HookPhase.Post);
			RaiseChanged();
		}

		private void RaiseChanged()
		{
			if (Changed != null) Changed();
		}
	}

	public class Nso : IPCMNavigatorStructureObject
	{
		public readonly List<Nso> Children = new List<Nso>();
		private Nso _parent;

		public Nso(IPCMKernel kernel, Dso dso, string caption, IPCMObjectType objectType)
		{
			Kernel = kernel;
			Dso = dso;
			Caption = caption;
			PCMObjectType = objectType;
		}

		public IPCMKernel Kernel { get; private set; }
		public Dso Dso { get; private set; }
		IDataStructureObject IPCMNavigatorStructureObject.Dso { get { return Dso; } }
		public Guid GuidValue { get { return Guid.Parse(Dso.GuidValue); } }
		public string Caption { get; set; }
		public IPCMObjectType PCMObjectType { get; private set; }

		public void Add(Nso child)
		{
			child._parent = this;
			Children.Add(child);
		}

		public IPCMNavigatorStructureObject GetParent() { return _parent; }

		public IPCMNavigatorStructureObject GetParent(DataStructureObjectType type)
		{
			var parent = _parent;
			while (parent != null && parent.Dso.DataStructureObjectType != type) parent = parent._parent;
			return parent;
		}

		public IPCMNavigatorStructureObject[] GetAllNodesOnObject() { return Children.ToArray(); }
		public IEnumerable<Nso> Descendants() { return Children.SelectMany(c => new[] { c }.Concat(c.Descendants())); }
		public override string ToString() { return Caption; }
	}

	/// <summary>
	/// Data of one plant object: a default property table and named tables. A value set on the
	/// default table runs the object type's PropertyChange hook.
	/// </summary>
	public class Dso : IDataStructureObject
	{
		private readonly Dictionary<string, PropertyBag> _tables = new Dictionary<string, PropertyBag> { { string.Empty, new PropertyBag() } };

		public Dso(DataStructureObjectType type, Guid guid)
		{
			DataStructureObjectType = type;
			GuidValue = guid.ToString();
		}

		public Nso Owner { get; set; }
		public string GuidValue { get; private set; }
		public DataStructureObjectType DataStructureObjectType { get; private set; }

		public bool HasPropertyTable(string table) { return _tables.ContainsKey(table); }
		public bool HasProperty(string name) { return HasProperty(name, string.Empty); }
		public bool HasProperty(string name, string table) { return HasPropertyTable(table) && _tables[table].Values.ContainsKey(name); }
		public object GetPropertyValue(string name) { return GetPropertyValue(name, string.Empty); }
		public object GetPropertyValue(string name, string table) { return _tables[table].Values[name]; }
		public void SetPropertyValue(string name, object value) { SetPropertyValue(name, string.Empty, value); }

		public void SetPropertyValue(string name, string table, object value)
		{
			if (!HasProperty(name, table)) throw new ArgumentException("No property " + name + " in table '" + table + "'");
			object old = _tables[table].Values[name];
			_tables[table].Values[name] = value;
			var hooks = Owner != null ? Owner.PCMObjectType as IPCMStructureHooks : null;
			if (hooks != null && table.Length == 0) hooks.PropertyChange(table, name, old, value, Owner);
		}

		public PropertySpec GetPropertySpec(string name) { return _tables[string.Empty].Properties.First(p => p.Name == name); }
		public object GetPropertyTable() { return _tables[string.Empty]; }
		public void CreatePropertySpec(PropertySpec spec) { CreatePropertySpec(spec, string.Empty); }

		public void CreatePropertySpec(PropertySpec spec, string table)
		{
			if (!_tables.ContainsKey(table)) _tables[table] = new PropertyBag();
			_tables[table].Properties.Add(spec);
			_tables[table].Values[spec.Name] = spec.DefaultValue;
		}

		public void DeletePropertySpec(string name, string table)
		{
			_tables[table].Properties.RemoveAll(p => p.Name == name);
			_tables[table].Values.Remove(name);
		}
	}

	/// <summary>The current culture and terminology of each IED, English IEC unless set.</summary>
	public class Localizer : IIEDConfigurationLocalization
	{
		private readonly Dictionary<Guid, PCMCultureInfo> _cultures = new Dictionary<Guid, PCMCultureInfo>();

		public void SetCulture(IPCMNavigatorStructureObject iedNso, PCMCultureInfo culture) { _cultures[iedNso.GuidValue] = culture; }

		public PCMCultureInfo GetCurrentIEDConfigurationCulture(IPCMNavigatorStructureObject nso)
		{
			PCMCultureInfo culture;
			return _cultures.TryGetValue(nso.GuidValue, out culture) ? culture : new PCMCultureInfo(Terminology.IEC, CultureInfo.GetCultureInfo("en"));
		}
	}

	/// <summary>The host shows wizards unless the user turned them off.</summary>
	public class UserManagement : IPCMUserManagement
	{
		public bool ShowWizards { get; set; } = true;
	}

	/// <summary>A tool of the host, as the originator of a configuration resync.</summary>
	public class HostTool : IPCMTool
	{
		public HostTool(string name) { Name = name; }
		public string Name { get; private set; }
	}
}
