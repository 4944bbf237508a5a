// Example host: does the host's part for the REU615 object type and no more. It starts the
// stand-in kernel, loads Tiger.dll from the staged ConnPack layout, opens a project with one IED
// and shows the navigator. Arguments: [product family] [debug mode] [frame version].
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using DRAVEVIO.PCM.Data;
using DRAVEVIO.PCM.Data.EnumTypes;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.Communication;
using DRAVEVIO.PCM.PCMInterfaces.Data.ParameterDataServer;
using DRAVEVIO.PCM.PCMInterfaces.Host;
using DRAVEVIO.PCM.Utility.Logging;

namespace ExampleHost
{
	/// <summary>
	/// Does its steps in this order: create the kernel, load the object type, build the plant
	/// structure, seed the device files, then open the project. It then runs the navigator, and
	/// once the form closes it closes the project before disposing the object type.
	/// </summary>
	public static class Program
	{
		[STAThread]
		public static void Main(string[] args)
		{
			// Looks for the staged layout in a folder named build, three folders above the
			// executable.
			string root = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../build"));
			// Single() needs exactly one folder under build; none or several throws
			// InvalidOperationException.
			string tiger = Path.Combine(Directory.GetDirectories(root).Single(), "PCMFrame", "bin", "Tiger.dll");
			// Each run gets a fresh kernel data folder in the temp directory, named by a new GUID.
			// With no arguments the defaults are family PCM600, debug mode off and frame version
			// 5.0. For example, the arguments "PCM600 true 4.8" turn debug mode on with version
			// 4.8. bool.Parse and Version throw on any other text.
			var kernel = new Kernel(Path.Combine(Path.GetTempPath(), "TigerExample-" + Guid.NewGuid().ToString("N")),
				args.Length > 0 ? args[0] : "PCM600", args.Length > 1 && bool.Parse(args[1]), new Version(args.Length > 2 ? args[2] : "5.0"));
			// The object type is loaded by its full type name from Tiger.dll and lives until after
			// the form has closed.
			var objectType = kernel.LoadObjectType(tiger, "DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ObjectType.TigerObject");

			// Substation, voltage level and bay are created as a chain under the root of the
			// substation structure. The bay is where IEDs are added.
			var structure = kernel.Navigator.GetStructure(DataStructureType.SUBSTATION);
			var substation = structure.CreateObject(structure.GetRoot(), "Substation");
			var bay = structure.CreateObject(structure.CreateObject(substation, "Voltage Level"), "Bay");
			// REU615_1 stands for an IED engineered earlier: it comes with its order code, not through the wizard.
			var userManagement = (UserManagement)kernel.GetToolDescriptorInstance("UMS");
			// Wizards are off only around this one CreateObject and are turned back on right after
			// it, so IEDs added later from the menu go through the wizard.
			userManagement.ShowWizards = false;
			var ied = structure.CreateObject(bay, "REU615", new Guid("5a1e0000-0000-4000-8000-000000000615"), "REU615_1");
			userManagement.ShowWizards = true;
			// The order code is set after creation. Its last character is what
			// ConPackUtilities.GetOrderCodeVersionInfo uses to pick the IED's version.
			ied.Dso.SetPropertyValue("OrderCode", "HBUBAEAEANC1BNN1XH");
			// Engineered with ConnPack 5.1.2, whose 6.1 design has the fault that the fix verb repairs.
			ied.Dso.SetPropertyValue("ConPackBuild", "5.1.2");
			// What the stand-in device of REU615_1 has recorded: two faults and one load profile.
			var device = (IPCMDeviceCommunication)kernel.GetServiceTool("Communication");
			// CommunicationHelper reads this same IPAddress property, so the record windows look
			// for files at this address.
			string address = (string)ied.Dso.GetPropertyValue("IPAddress");
			// FaultRecords and LoadProfile are the folder names the record windows pass to
			// ReadRecords. A fault record keeps the semicolon-separated form that the fault window
			// splits.
			device.WriteFile(address, "FaultRecords/001.txt", Encoding.UTF8.GetBytes("2026-11-30 08:12:45.120;PHPTOV;Operate"), "ADMINISTRATOR", "");
			device.WriteFile(address, "FaultRecords/002.txt", Encoding.UTF8.GetBytes("2026-12-02 14:03:10.885;CTSRCTF;Fail"), "ADMINISTRATOR", "");
			device.WriteFile(address, "LoadProfile/001.txt", Encoding.UTF8.GetBytes("2026-12-01 00:00-24:00  U 20.4 kV  P 3.1 MW"), "ADMINISTRATOR", "");
			((HostProjectDataServer)kernel.ProjectDataServer).Open("Example");

			Application.EnableVisualStyles();
			// As the host does, an exception out of an object type's call is reported in the message log.
			Application.ThreadException += (s, e) => new PCMToolMessage(e.Exception.ToString(), Category.Error);
			// Run returns when the form closes, and the using statement disposes the form before
			// the project is closed.
			using (var form = new NavigatorForm(kernel, objectType))
				Application.Run(form);
			((HostProjectDataServer)kernel.ProjectDataServer).Close();
			((IDisposable)objectType).Dispose();
		}
	}

	/// <summary>
	/// Shows a tree of the SUBSTATION and STATION structures on the left, a property grid for the
	/// selected node and the message log at the bottom. Selecting a node also makes it the selected
	/// object of its structure in the navigator.
	/// </summary>
	public class NavigatorForm : Form
	{
		private readonly Kernel _kernel;
		private readonly IPCMObjectType _objectType;
		/// <summary>
		/// With HideSelection off, the selected node stays marked while the property grid has the
		/// focus.
		/// </summary>
		private readonly TreeView _tree = new TreeView { Dock = DockStyle.Left, Width = 260, HideSelection = false };
		private readonly PropertyGrid _properties = new PropertyGrid { Dock = DockStyle.Fill };
		private readonly ListBox _log = new ListBox { Dock = DockStyle.Bottom, Height = 120 };

		public NavigatorForm(Kernel kernel, IPCMObjectType objectType)
		{
			_kernel = kernel;
			_objectType = objectType;
			Text = "Navigator - " + kernel.ProductFamilyCode;
			Width = 900;
			Height = 600;
			// Docking is laid out from the last added control backwards. The log takes the bottom
			// first, the tree takes the left of what remains, and the grid, added first, fills the
			// rest.
			Controls.Add(_properties);
			Controls.Add(_tree);
			Controls.Add(_log);
			// Lines logged before the form existed are copied in first. Later lines come through
			// Logged and are posted with BeginInvoke, so the list is only changed on the UI
			// thread.
			_log.Items.AddRange(PCMToolMessage.Log.Cast<object>().ToArray());
			PCMToolMessage.Logged += line => BeginInvoke(new Action(() => _log.Items.Add(line)));
			// Each node's Tag holds its navigator object, which Node sets.
			_tree.AfterSelect += (s, e) => Select((IPCMNavigatorStructureObject)e.Node.Tag);
			_tree.NodeMouseClick += (s, e) =>
			{
				if (e.Button != MouseButtons.Right) return;
				// Selecting the clicked node first raises AfterSelect. That sets ActiveStructure
				// to the node's structure before any menu action uses it.
				_tree.SelectedNode = e.Node;
				VerbMenu((IPCMNavigatorStructureObject)e.Node.Tag).Show(_tree, e.Location);
			};
			// The tree follows every change of the structures, also those made by the object type's windows.
			foreach (var type in new[] { DataStructureType.SUBSTATION, DataStructureType.STATION })
				kernel.Navigator.GetStructure(type).Changed += () => BeginInvoke(new Action(Fill));
			Fill();
		}

		private void Fill()
		{
			// The whole tree is rebuilt on every change, so ExpandAll opens collapsed nodes again
			// and the previous selection is lost.
			_tree.Nodes.Clear();
			foreach (var type in new[] { DataStructureType.SUBSTATION, DataStructureType.STATION })
				_tree.Nodes.Add(Node(_kernel.Navigator.GetStructure(type).GetRoot()));
			_tree.ExpandAll();
		}

		private static TreeNode Node(IPCMNavigatorStructureObject nso)
		{
			// Recursive: each child returned by GetAllNodesOnObject becomes its own subtree, so
			// the tree follows the structure to its full depth.
			return new TreeNode(nso.Caption, nso.GetAllNodesOnObject().Select(Node).ToArray()) { Tag = nso };
		}

		private void Select(IPCMNavigatorStructureObject nso)
		{
			// The structure is chosen from the selected node's path. Nodes under a root whose
			// caption starts with "Station" use STATION, and all others use SUBSTATION.
			var structure = _kernel.Navigator.GetStructure(_tree.SelectedNode.FullPath.StartsWith("Station") ? DataStructureType.STATION : DataStructureType.SUBSTATION);
			_kernel.Navigator.ActiveStructure = structure;
			structure.SelectedObject = nso;
			// There are three cases. A node with an object type shows the object type's properties
			// and the IED's properties. A FUNCTION node shows its parameters. Any other node
			// clears the grid.
			if (nso.PCMObjectType != null)
			{
				// The object type's own properties, then the IED's properties that are browsable by the object type's rule.
				var objectTypeRows = nso.PCMObjectType.GetProperties(nso).Cast<PropertyDescriptor>()
					.Select(pd => new PropertyView.Row(pd.Name, pd.DisplayName, pd.Category, true, () => pd.GetValue(nso.PCMObjectType), null));
				((IPropertyDescriptorBroker)nso.PCMObjectType).InitializePropertyAttributes(nso.Dso, nso.PCMObjectType);
				// The object type's descriptors are looked up by name to give each IED property
				// its category and read-only flag. A property name the object type lacks is shown
				// under "IED" and can be edited.
				var handler = TypeDescriptor.GetProperties(((IPCMObjectType_v2)nso.PCMObjectType).GetProperties(nso));
				var iedRows = ((PropertyBag)nso.Dso.GetPropertyTable()).Properties.Where(spec => spec.Attributes.Contains(BrowsableAttribute.Yes))
					.Select(spec => new PropertyView.Row(spec.Name, spec.Name, handler[spec.Name] != null ? handler[spec.Name].Category : "IED",
						handler[spec.Name] != null && handler[spec.Name].IsReadOnly, () => nso.Dso.GetPropertyValue(spec.Name), v => nso.Dso.SetPropertyValue(spec.Name, v)));
				// Object-type rows are read-only and have no setter. IED rows write back through
				// SetPropertyValue.
				_properties.SelectedObject = new PropertyView(objectTypeRows.Concat(iedRows));
			}
			else if (nso.Dso.DataStructureObjectType == DataStructureObjectType.FUNCTION)
			{
				// Parameters become editable rows under "Parameters", named by their native name,
				// and are read and written through the parameter's own GetValue and SetValue.
				var pads = (IParameterDataServer)_kernel.GetServiceTool("ParameterDataServer");
				_properties.SelectedObject = new PropertyView(pads.GetParameters(nso)
					.Select(p => new PropertyView.Row(p.TypeData.NativeName, p.TypeData.NativeName, "Parameters", false, p.GetValue, p.SetValue)));
			}
			else
			{
				_properties.SelectedObject = null;
			}
		}

		private ContextMenuStrip VerbMenu(IPCMNavigatorStructureObject nso)
		{
			var menu = new ContextMenuStrip();
			if (nso.PCMObjectType != null)
			{
				// Only verbs marked Visible become items, and each one runs on this node.
				foreach (var verb in nso.PCMObjectType.GetVerbs(nso).Where(v => v.Visible))
				{
					var clicked = verb;
					menu.Items.Add(verb.Caption, null, (s, e) => clicked.PerformClick(nso));
				}
				var tools = new ToolStripMenuItem("Tools");
				foreach (string tool in nso.PCMObjectType.ObjectTools ?? new string[0]) tools.DropDownItems.Add(tool);
				menu.Items.Add(tools);
				var ports = new ToolStripMenuItem("Ports");
				// Lists the ports of every supported protocol as name and address parameter. These
				// items, like the Tools and Documents items, have no click action.
				foreach (var port in ((IPCMParameterForCommunicationBroker)nso.PCMObjectType).SupportedProtocols.SelectMany(p => p.Ports))
					ports.DropDownItems.Add(port.Name + ": " + port.AddressParameterName);
				menu.Items.Add(ports);
				// Asks the configuration data server to resync, passing a HostTool named ACTMain
				// and this node's GUID.
				menu.Items.Add("Resync from ACT", null, (s, e) =>
					((ConfigurationDataServer)_kernel.GetServiceTool("ConfigurationDataServer")).Resync(new HostTool("ACTMain"), nso.GuidValue));
				var documents = new ToolStripMenuItem("Documents");
				foreach (var document in ((IPCMDocumentViewer)nso.PCMObjectType).GetDocumentVerbs(nso))
					documents.DropDownItems.Add(document.Caption + " (" + document.Path + ")");
				menu.Items.Add(documents);
			}
			// Only a BAY offers a new IED. The caption counts the bay's children plus one, so a
			// bay with two children gives Name_3. A caption can therefore repeat after a child has
			// been deleted.
			if (nso.Dso.DataStructureObjectType == DataStructureObjectType.BAY)
				menu.Items.Add("New " + _objectType.Name, null, (s, e) =>
					_kernel.Navigator.ActiveStructure.CreateObject(nso, _objectType.Name, Guid.NewGuid(), _objectType.Name + "_" + (nso.GetAllNodesOnObject().Length + 1)));
			// Structure roots have no parent, so they never offer Delete.
			if (nso.GetParent() != null)
				menu.Items.Add("Delete", null, (s, e) => _kernel.Navigator.ActiveStructure.DeleteObject(nso));
			return menu;
		}
	}

	/// <summary>The properties pad: rows whose values are read from and written to the host's data.</summary>
	public class PropertyView : CustomTypeDescriptor
	{
		/// <summary>
		/// The set of rows is fixed when the view is built; only the values are read live, through
		/// each row's getter.
		/// </summary>
		private readonly PropertyDescriptorCollection _rows;

		public PropertyView(IEnumerable<Row> rows) { _rows = new PropertyDescriptorCollection(rows.ToArray()); }

		public override PropertyDescriptorCollection GetProperties() { return _rows; }
		/// <summary>
		/// The attribute filter is ignored, so the grid always shows every row.
		/// </summary>
		public override PropertyDescriptorCollection GetProperties(Attribute[] attributes) { return _rows; }
		/// <summary>
		/// The view owns every row. Rows ignore the component they are given because their values
		/// come from the captured delegates.
		/// </summary>
		public override object GetPropertyOwner(PropertyDescriptor pd) { return this; }

		public class Row : PropertyDescriptor
		{
			private readonly bool _readOnly;
			private readonly Func<object> _get;
			private readonly Action<object> _set;

			/// <summary>
			/// Category and display name are passed as attributes, which is how the grid groups and
			/// labels the row; the name stays the key.
			/// </summary>
			public Row(string name, string displayName, string category, bool readOnly, Func<object> get, Action<object> set)
				: base(name, new Attribute[] { new CategoryAttribute(category), new DisplayNameAttribute(displayName) })
			{
				_readOnly = readOnly;
				_get = get;
				_set = set;
			}

			public override Type ComponentType { get { return typeof(PropertyView); } }
			public override bool IsReadOnly { get { return _readOnly; } }
			public override Type PropertyType { get { return typeof(string); } }
			public override bool CanResetValue(object component) { return false; }
			/// <summary>
			/// Convert.ToString turns a null value into an empty string.
			/// </summary>
			public override object GetValue(object component) { return Convert.ToString(_get()); }
			public override void ResetValue(object component) { }
			/// <summary>
			/// For read-only rows the setter is null, and the grid doesn't offer editing because
			/// IsReadOnly is true.
			/// </summary>
			public override void SetValue(object component, object value) { _set(value); }
			public override bool ShouldSerializeValue(object component) { return false; }
		}
	}
}
