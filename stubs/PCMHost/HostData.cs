// Plain in-memory stand-in of the engineering host's data servers (the real host is not here):
// the configuration data server builds an IED's type system and application from the type data
// document that its object type hands out, the parameter data server keeps edited values, and the
// device communication reaches stand-in devices, one folder per address.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using DRAVEVIO.PCM.Data.EnumTypes;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData;
using DRAVEVIO.PCM.PCMInterfaces.Communication;
using DRAVEVIO.PCM.PCMInterfaces.Connectivity.CDS;
using DRAVEVIO.PCM.PCMInterfaces.Data.ParameterDataServer;

namespace DRAVEVIO.PCM.PCMInterfaces.Host
{
	public class ConfigurationDataServer : IPCMConfigurationDataServer_v2
	{
		private static readonly XNamespace Common = "commonSA.dravevio.com";
		private static readonly XNamespace Act = "tACT.dravevio.com";
		private readonly Dictionary<Guid, IedModel> _models = new Dictionary<Guid, IedModel>();

		public event CDSResyncControlsEventHandler CDSResyncControlsEvent;

		/// <summary>Tells the object types that a tool changed the IED's configuration.</summary>
		public void Resync(IPCMTool originatorTool, Guid iedGuid)
		{
			if (CDSResyncControlsEvent != null) CDSResyncControlsEvent(originatorTool, iedGuid);
		}

		internal static IPCMNavigatorStructureObject Ied(IPCMNavigatorStructureObject nso)
		{
			return nso.Dso.DataStructureObjectType == DataStructureObjectType.IED ? nso : nso.GetParent(DataStructureObjectType.IED);
		}

		private static string StoreFile(IPCMNavigatorStructureObject ied)
		{
			return Path.Combine(Path.Combine(ied.Kernel.PCMDataLocation, "CDS"), ied.GuidValue + ".xml");
		}

		private IedModel Model(IPCMNavigatorStructureObject nso)
		{
			var ied = Ied(nso);
			IedModel model;
			if (!_models.TryGetValue(ied.GuidValue, out model))
			{
				model = Load(ied);
				_models[ied.GuidValue] = model;
			}
			return model;
		}

		/// <summary>
		/// Types from the type data document; the application from the stored configuration, or
		/// from the document where nothing is stored yet.
		/// </summary>
		private static IedModel Load(IPCMNavigatorStructureObject ied)
		{
			var typeData = ((IPCMCDSTypeDataBroker)ied.PCMObjectType).GetCDSTypeData(ied);
			if (typeData == null) throw new InvalidOperationException("No type data for " + ied.Caption);
			var doc = XDocument.Parse(typeData.TypeDataDocument.OuterXml);
			var model = new IedModel { IedNso = ied };
			foreach (var type in doc.Descendants(Common + "FBType"))
				model.Types.Add(new FBType
				{
					TypeObjectId = Guid.Parse((string)type.Attribute("guid")),
					Name = (string)type.Attribute("name"),
					ExecutionTimeUs = (int?)type.Attribute("execTimeUs") ?? 0,
					Outputs = type.Elements(Act + "OUT").Select(o => new SignalType { TypeObjectId = Guid.Parse((string)o.Attribute("guid")) }).ToList(),
					Rules = type.Elements(Common + "CreationRule").Select(r => (ICreationRule)new CreationRule
					{
						CycleTimeMs = (int)r.Attribute("cycleTimeMs"),
						Instances = r.Elements(Common + "PIDInstance").Select(p => (IPIDInstance)new PIDInstance { InstanceNumber = (int)p.Attribute("instanceNumber"), ExecutionOrder = (int)p.Attribute("executionOrder") }).ToList()
					}).ToList()
				});
			string stored = StoreFile(ied);
			var application = File.Exists(stored) ? XDocument.Load(stored).Root : doc.Descendants(Common + "Application").First();
			if (File.Exists(stored)) model.Display.DisplayConfiguration = (string)application.Attribute("display");
			var app = new Application();
			model.Applications.Add(app);
			foreach (var taskElement in application.Elements(Common + "Task"))
			{
				var task = new Task { CycleTimeMs = (int)taskElement.Attribute("cycleTimeMs") };
				app.Tasks.Add(task);
				foreach (var pouElement in taskElement.Elements(Common + "POU"))
				{
					var pou = new POU { Name = (string)pouElement.Attribute("name"), Model = model };
					task.POUs.Add(pou);
					foreach (var fb in pouElement.Elements(Common + "FB"))
					{
						var type = model.Types.FirstOrDefault(t => t.TypeObjectId == Guid.Parse((string)fb.Attribute("type")));
						if (type == null) throw new InvalidOperationException("Unknown function block type " + (string)fb.Attribute("type"));
						var outputs = (string)fb.Attribute("outputs");
						pou.Blocks.Add(new FunctionBlock
						{
							ObjectId = Guid.Parse((string)fb.Attribute("guid")), Name = (string)fb.Attribute("name"), Type = type, Pou = pou,
							InstanceNumber = (int)fb.Attribute("instance"), ExecutionOrder = (int)fb.Attribute("order"),
							Outputs = outputs == null ? type.Outputs.ToList() : type.Outputs.Where(o => outputs.Contains(o.TypeObjectId.ToString())).ToList()
						});
					}
				}
			}
			foreach (var connection in application.Elements(Common + "Connection"))
				model.Connections.Add(new Connection
				{
					Source = model.Block((string)connection.Attribute("source")), Output = (string)connection.Attribute("output"),
					Target = model.Block((string)connection.Attribute("target"))
				});
			return model;
		}

		public IIED GetRootIEDObject(IPCMNavigatorStructureObject nso) { return Model(nso); }
		public ICDSTypeSystem GetCDSTypeSystem(IPCMNavigatorStructureObject nso) { return Model(nso); }

		public void ReLoadTypeData(IPCMNavigatorStructureObject nso)
		{
			_models.Remove(Ied(nso).GuidValue);
			Model(nso);
		}

		public IFunctionBlock[] LookupFunctionBlocksOfType(IPCMNavigatorStructureObject nso, IFBTypeDescriptor type)
		{
			return Model(nso).Blocks.Where(b => b.Type.TypeObjectId == type.TypeObjectId).ToArray();
		}

		/// <summary>Stores the IED's application and display configuration.</summary>
		public void Store(IPCMNavigatorStructureObject nso)
		{
			var model = Model(nso);
			Directory.CreateDirectory(Path.GetDirectoryName(StoreFile(model.IedNso)));
			new XElement(Common + "Application", new XAttribute("display", model.Display.DisplayConfiguration ?? string.Empty),
				model.Applications[0].Tasks.Select(t => new XElement(Common + "Task", new XAttribute("cycleTimeMs", t.CycleTimeMs),
					t.POUs.Select(p => new XElement(Common + "POU", new XAttribute("name", p.Name),
						p.FunctionBlocks.Cast<FunctionBlock>().Select(b => new XElement(Common + "FB", new XAttribute("guid", b.ObjectId), new XAttribute("type", b.Type.TypeObjectId),
							new XAttribute("name", b.Name), new XAttribute("instance", b.InstanceNumber), new XAttribute("order", b.ExecutionOrder),
							new XAttribute("outputs", string.Join(",", b.Outputs.Select(o => o.TypeObjectId))))))))),
				model.Connections.Select(c => new XElement(Common + "Connection", new XAttribute("source", c.Source.ObjectId), new XAttribute("output", c.Output),
					new XAttribute("target", c.Target.ObjectId)))).Save(StoreFile(model.IedNso));
		}

		private class IedModel : IIED, ICDSTypeSystem
		{
			public readonly List<FBType> Types = new List<FBType>();
			public readonly List<Connection> Connections = new List<Connection>();
			public IPCMNavigatorStructureObject IedNso;
			public readonly Display Display = new Display();
			public IList<IApplication> Applications { get; } = new List<IApplication>();
			public ILHMIDisplay LHMIDisplay { get { return Display; } }
			public IEnumerable<FunctionBlock> Blocks { get { return Applications.SelectMany(a => a.Tasks).SelectMany(t => t.POUs).SelectMany(p => ((POU)p).Blocks); } }
			public IFBTypeDescriptor LookupFBTypeDescriptor(Guid typeId) { return Types.FirstOrDefault(t => t.TypeObjectId == typeId); }

			public FunctionBlock Block(string guid)
			{
				var block = Blocks.FirstOrDefault(b => b.ObjectId == Guid.Parse(guid));
				if (block == null) throw new InvalidOperationException("A connection names the unknown function block " + guid);
				return block;
			}
		}

		/// <summary>A connection from an output of the source block to the target block.</summary>
		private class Connection
		{
			public FunctionBlock Source;
			public string Output;
			public FunctionBlock Target;
		}

		private class Display : ILHMIDisplay { public string DisplayConfiguration { get; set; } }
		private class Application : IApplication { public IList<ITask> Tasks { get; } = new List<ITask>(); }

		private class Task : ITask
		{
			public int CycleTimeMs { get; set; }
			public IList<IPOU> POUs { get; } = new List<IPOU>();
		}

		private class POU : IPOU
		{
			public readonly List<FunctionBlock> Blocks = new List<FunctionBlock>();
			public IedModel Model;
			public string Name { get; set; }
			public IList<IFunctionBlock> FunctionBlocks { get { return Blocks.Cast<IFunctionBlock>().ToList(); } }

			/// <summary>A new block is a new function object below the IED in the plant structure.</summary>
			public IFunctionBlock CreateFunctionBlock(IFBTypeDescriptor type)
			{
				var fbType = (FBType)type;
				var block = new FunctionBlock
				{
					ObjectId = Guid.NewGuid(), Type = fbType, Pou = this, Outputs = fbType.Outputs.ToList(),
					Name = fbType.Name + (Model.Blocks.Count(b => b.Type == fbType) + 1)
				};
				Blocks.Add(block);
				Model.IedNso.Kernel.Navigator.GetStructure(DataStructureType.SUBSTATION).CreateObject(Model.IedNso, "Function", block.ObjectId, block.Name);
				return block;
			}
		}

		private class FBType : IFBTypeDescriptor
		{
			public List<SignalType> Outputs;
			public List<ICreationRule> Rules;
			public Guid TypeObjectId { get; set; }
			public string Name { get; set; }
			public int ExecutionTimeUs { get; set; }
			public IList<ICreationRule> GetCreationRules() { return Rules; }
		}

		private class CreationRule : ICreationRule
		{
			public List<IPIDInstance> Instances;
			public int CycleTimeMs { get; set; }
			public IList<IPIDInstance> GetPIDInstanceList() { return Instances; }
		}

		private class PIDInstance : IPIDInstance
		{
			public int InstanceNumber { get; set; }
			public int ExecutionOrder { get; set; }
		}

		private class SignalType : ISignalTypeDescriptor, ISignal
		{
			public Guid TypeObjectId { get; set; }
			public ISignalTypeDescriptor GetTypeDescriptor() { return this; }
		}

		/// <summary>
		/// A block's source objects are the blocks that its outputs are connected to; such a block
		/// disconnects from its source with Disconnect.
		/// </summary>
		private class FunctionBlock : IFunctionBlock
		{
			public List<SignalType> Outputs;
			public FBType Type;
			public POU Pou;
			public Guid ObjectId { get; set; }
			public string Name { get; set; }
			public IFBTypeDescriptor TypeDescriptor { get { return Type; } }
			public int InstanceNumber { get; set; }
			public int ExecutionOrder { get; set; }
			public bool IsConnected() { return Pou.Model.Connections.Any(c => c.Source == this); }
			public IFunctionBlock[] GetSourceObjects() { return Pou.Model.Connections.Where(c => c.Source == this).Select(c => (IFunctionBlock)c.Target).Distinct().ToArray(); }
			public void Disconnect(IFunctionBlock source) { Pou.Model.Connections.RemoveAll(c => c.Source == source && c.Target == this); }
			public ISignal[] GetSignals(Direction direction) { return direction == Direction.Output ? Outputs.ToArray<ISignal>() : new ISignal[0]; }

			/// <summary>Removes the block and its function object.</summary>
			public void Remove()
			{
				Pou.Blocks.Remove(this);
				var structure = Pou.Model.IedNso.Kernel.Navigator.GetStructure(DataStructureType.SUBSTATION);
				var nso = structure.GetObject(ObjectId);
				if (nso != null) structure.DeleteObject(nso);
			}
		}
	}

	/// <summary>
	/// Edited parameter values per IED object, the parameters coming from the object type's
	/// parameter broker. A value is kept by the function object that owns it, or by the IED.
	/// </summary>
	public class ParameterDataServer : IParameterDataServer
	{
		private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

		public event EditedParameterChangedEventHandler editedParameterChanged;

		public IEditedParameter[] GetParameters(IPCMNavigatorStructureObject nso)
		{
			var ied = ConfigurationDataServer.Ied(nso);
			return ((IPCMParameterTypeDataBroker)ied.PCMObjectType).GetParameters(nso)
				.Select(type => (IEditedParameter)new EditedParameter(this, nso, type, Key(ied, type.NativeName))).ToArray();
		}

		public IEditedParameter GetEditedParameter(IPCMNavigatorStructureObject nso, string nativeName, bool create)
		{
			return GetParameters(nso).FirstOrDefault(p => p.TypeData.NativeName == nativeName);
		}

		public IEditedParameter[] GetEditedParameters(IPCMNavigatorStructureObject nso)
		{
			return GetParameters(nso).Where(p => _values.ContainsKey(((EditedParameter)p).Key)).ToArray();
		}

		private static string Key(IPCMNavigatorStructureObject ied, string nativeName)
		{
			string function = nativeName.Split('.')[0];
			var owner = ((Nso)ied).Descendants().FirstOrDefault(nso => nso.Dso.DataStructureObjectType == DataStructureObjectType.FUNCTION
				&& Equals(nso.Dso.GetPropertyValue("FunctionID"), function));
			return (owner ?? ied).GuidValue + "/" + nativeName;
		}

		private class EditedParameter : IEditedParameter
		{
			private readonly ParameterDataServer _server;
			private readonly IPCMNavigatorStructureObject _nso;
			public readonly string Key;

			public EditedParameter(ParameterDataServer server, IPCMNavigatorStructureObject nso, IParameterTypeData typeData, string key)
			{
				_server = server;
				_nso = nso;
				TypeData = typeData;
				Key = key;
			}

			public IParameterTypeData TypeData { get; private set; }

			public object GetValue()
			{
				object value;
				return _server._values.TryGetValue(Key, out value) ? value : TypeData.DefaultValue;
			}

			public void SetValue(object value)
			{
				object old = GetValue();
				_server._values[Key] = value;
				if (_server.editedParameterChanged != null)
					_server.editedParameterChanged(TypeData.NativeName, _nso, old, value, Environment.UserName, Environment.MachineName);
			}
		}
	}

	/// <summary>Stand-in devices: the files of the device at an address are a folder of that name.</summary>
	public class DeviceCommunication : IPCMDeviceCommunication
	{
		private readonly string _root;

		public DeviceCommunication(string root) { _root = root; }

		private string DeviceFolder(string address) { return Path.Combine(_root, address); }
		public bool IsOnline(string address, string protocol) { return Directory.Exists(DeviceFolder(address)); }

		public string[] GetFiles(string address, string folder, string user, string password)
		{
			string path = Path.Combine(DeviceFolder(address), folder);
			return Directory.Exists(path) ? Directory.GetFiles(path).OrderBy(f => f).Select(f => folder + "/" + Path.GetFileName(f)).ToArray() : new string[0];
		}

		public byte[] ReadFile(string address, string path, string user, string password)
		{
			return File.ReadAllBytes(Path.Combine(DeviceFolder(address), path));
		}

		public void WriteFile(string address, string path, byte[] content, string user, string password)
		{
			string file = Path.Combine(DeviceFolder(address), path);
			Directory.CreateDirectory(Path.GetDirectoryName(file));
			File.WriteAllBytes(file, content);
		}
	}
}
