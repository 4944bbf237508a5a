// Stand-in for the engineering host's SDK (not available here): the declarations that the object
// type and the plain host stand-in call, nothing more. It also holds a stand-in for the third-party
// Crownwood.DotNetMagic status enum, the host's message log (PCMToolMessage, PCMToolException), the
// host's property grid base (GlobalizedObject) and the host's configuration wizard window.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Resources;
using System.Windows.Forms;
using System.Xml;
using DRAVEVIO.PCM.Data;
using DRAVEVIO.PCM.Data.EnumTypes;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData;
using DRAVEVIO.PCM.PCMInterfaces.Data.ParameterDataServer;

namespace Crownwood.DotNetMagic.Controls
{
	public enum Status { Default }
}

namespace DRAVEVIO.PCM.Data.EnumTypes
{
	public enum DataStructureType { SUBSTATION, STATION }
	public enum DataStructureObjectType { SUBSTATION, VOLTAGELEVEL, BAY, IEDGROUP, IED, FUNCTION, COMPUTERNODE, OPCSERVER, IED61850SUBNETWORK }
	public enum Terminology { IEC, ANSI, IEC61850 }
}

namespace DRAVEVIO.PCM.Data.Events
{
	public class ProjectOpenedPostEventArgs : EventArgs { }
	public class ProjectClosedPostEventArgs : EventArgs { }
}

namespace DRAVEVIO.PCM.Data
{
	public interface IDataStructureObject
	{
		string GuidValue { get; }
		DataStructureObjectType DataStructureObjectType { get; }
		bool HasPropertyTable(string table);
		bool HasProperty(string name);
		bool HasProperty(string name, string table);
		object GetPropertyValue(string name);
		object GetPropertyValue(string name, string table);
		void SetPropertyValue(string name, object value);
		void SetPropertyValue(string name, string table, object value);
		PropertySpec GetPropertySpec(string name);
		object GetPropertyTable();
		void CreatePropertySpec(PropertySpec spec);
		void CreatePropertySpec(PropertySpec spec, string table);
		void DeletePropertySpec(string name, string table);
	}

	public class PropertySpec
	{
		public PropertySpec(string name, Type type) : this(name, type, null) { }
		public PropertySpec(string name, Type type, object defaultValue)
		{
			Name = name;
			PropertyType = type;
			DefaultValue = defaultValue;
			Attributes = new Attribute[] { BrowsableAttribute.Yes };
		}
		public string Name { get; private set; }
		public Type PropertyType { get; private set; }
		public object DefaultValue { get; set; }
		public Attribute[] Attributes { get; set; }
	}

	public class PropertyBag
	{
		public readonly List<PropertySpec> Properties = new List<PropertySpec>();
		public readonly Dictionary<string, object> Values = new Dictionary<string, object>();
	}

	public delegate void ProjectOpenedPostEventHandler(Events.ProjectOpenedPostEventArgs e);

	/// <summary>The host's project data server: opening and closing raise these events.</summary>
	public class ProjectDataServer
	{
		public event ProjectOpenedPostEventHandler OpenProjectPostEvent;
		public event EventHandler<Events.ProjectClosedPostEventArgs> CloseProjectPostEvent;

		protected void RaiseOpened()
		{
			if (OpenProjectPostEvent != null) OpenProjectPostEvent(new Events.ProjectOpenedPostEventArgs());
		}

		protected void RaiseClosed()
		{
			if (CloseProjectPostEvent != null) CloseProjectPostEvent(this, new Events.ProjectClosedPostEventArgs());
		}
	}
}

namespace DRAVEVIO.PCM.Utility
{
	// Imported by the object type; none of its types is called.
	internal static class NamespaceDoc { }
}

namespace DRAVEVIO.PCM.Utility.Logging
{
	public enum Category { Debug, Info, Information, Warning, Error, Exception }

	/// <summary>A message written to the host's message log on construction.</summary>
	public class PCMToolMessage
	{
		public static readonly List<string> Log = new List<string>();
		public static event Action<string> Logged;

		public PCMToolMessage(string message, Category category) : this(message, category, string.Empty, string.Empty) { }

		public PCMToolMessage(string message, Category category, string source, string caption)
		{
			string line = string.Format("[{0}] {1}{2}", category, string.IsNullOrEmpty(caption) ? "" : caption + ": ", message);
			lock (Log) Log.Add(line);
			Console.WriteLine(line);
			if (Logged != null) Logged(line);
		}
	}
}

namespace DRAVEVIO.PCM.Utility.Exceptions
{
	/// <summary>An error reported to the host's message log on construction.</summary>
	public class PCMToolException : Exception
	{
		public PCMToolException(string message, Logging.Category category) : base(message)
		{
			new Logging.PCMToolMessage(message, category);
		}
	}
}

namespace DRAVEVIO.PCM.PCMInterfaces
{
	public enum HookPhase { Pre, Post }

	public interface IConnPackInfo { string Path { get; } }

	public interface IPCMKernel
	{
		string ProductFamilyCode { get; }
		string ProductID { get; }
		bool DebugModeEnabled { get; }
		Version PCMFrameVersion { get; }
		string PCMDataLocation { get; }
		IPCMNavigator Navigator { get; }
		ProjectDataServer ProjectDataServer { get; }
		object GetServiceTool(string name);
		object GetToolDescriptorInstance(string name);
		object GetObjectTypeDescriptorInstance(string name);
		IConnPackInfo GetConnPackInfo(IPCMObjectType objectType);
	}

	public interface IPCMNavigator
	{
		IPCMNavigatorStructure ActiveStructure { get; }
		IPCMNavigatorStructure GetStructure(DataStructureType structureType);
	}

	public interface IPCMNavigatorStructure
	{
		DataStructureType StructureType { get; }
		IPCMNavigatorStructureObject SelectedObject { get; }
		IPCMNavigatorStructureObject GetRoot();
		IPCMNavigatorStructureObject GetObject(Guid objectId);
		IPCMNavigatorStructureObject GetObject(IDataStructureObject dso);
		IPCMNavigatorStructureObject CreateObject(IPCMNavigatorStructureObject parent, string objectTypeName);
		IPCMNavigatorStructureObject CreateObject(IPCMNavigatorStructureObject parent, string objectTypeName, Guid guid, string caption);
		void InsertObject(IPCMNavigatorStructureObject nso, IPCMNavigatorStructureObject targetParent);
		void DeleteObject(IPCMNavigatorStructureObject nso);
	}

	public interface IPCMNavigatorStructureObject
	{
		IPCMKernel Kernel { get; }
		IDataStructureObject Dso { get; }
		Guid GuidValue { get; }
		string Caption { get; }
		IPCMObjectType PCMObjectType { get; }
		IPCMNavigatorStructureObject GetParent();
		IPCMNavigatorStructureObject GetParent(DataStructureObjectType type);
		IPCMNavigatorStructureObject[] GetAllNodesOnObject();
	}

	public interface IPCMTool { string Name { get; } }

	public interface IPCMUserManagement { bool ShowWizards { get; } }

	public interface IPCMObjectType
	{
		string Name { get; }
		string Caption { get; }
		string Description { get; }
		string Group { get; }
		Image Icon { get; }
		string[] ObjectTools { get; }
		void Initialize(IPCMKernel pcmKernel);
		PropertyDescriptorCollection GetProperties(IPCMNavigatorStructureObject nso);
		PCMVerbCollection GetVerbs(IPCMNavigatorStructureObject nso);
		DataStructureObjectType[] GetAcceptedParentsByType(DataStructureType dst);
	}

	public interface IPCMObjectType_v2 { object GetProperties(IPCMNavigatorStructureObject nso); }
	public interface IPCMObjectType_v3 { }

	public interface IPCMStructureHooks
	{
		void PropertyChange(string tableName, string propertyName, object oldPropertyValue, object newPropertyValue, IPCMNavigatorStructureObject selectedNso);
		void ObjectDelete(IPCMNavigatorStructureObject parentNso, IPCMNavigatorStructureObject sentencedToDeathNso, HookPhase phase);
		void ObjectCreate(IPCMNavigatorStructureObject parentNso, IPCMNavigatorStructureObject newNso, HookPhase phase);
	}

	public interface IPCMProjectHooks
	{
		void ProjectOpen(string serverName, string projectName, string projectGuidValue, HookPhase phase);
	}

	public interface IPropertyDescriptorBroker
	{
		void InitializePropertyAttributes(IDataStructureObject dso, IPCMObjectType objectType);
	}

	public interface IPCMDocumentViewer
	{
		PCMDocumentVerbCollection GetDocumentVerbs(IPCMNavigatorStructureObject nso);
	}

	public interface IPCMLanguageMappingBroker
	{
		Hashtable GetCommunicationEventDescriptions(CultureInfo culture, string standard);
		ArrayList GetSupportedCultures();
	}

	public interface IPCMLocalization
	{
		string GetString(string name, CultureInfo currentCulture, Terminology symbolStandard);
	}

	public interface IPCMLocalization_v2 { List<PCMCultureInfo> GetSupportedCultures(); }

	public interface IPCMLocalization_v3
	{
		string GetString(string name, CultureInfo currentCulture, Terminology symbolStandard, IPCMNavigatorStructureObject iedNso);
		List<PCMCultureInfo> GetSupportedCultures(IPCMNavigatorStructureObject iedNso);
	}

	/// <summary>A page that the host's wizard frame shows.</summary>
	public interface IPCMConfigurationWizard
	{
		Control GetControl(IPCMNavigatorStructureObject nso);
	}

	public interface IPCMConfigurationWizardBroker
	{
		IPCMConfigurationWizard GetConfigurationWizard();
		void ImportConfigurationFromWizard(IPCMNavigatorStructureObject nso, string fileName);
	}

	public class PCMCultureInfo
	{
		public PCMCultureInfo(Terminology terminology, CultureInfo culture)
		{
			Terminology = terminology;
			Culture = culture;
		}
		public Terminology? Terminology { get; private set; }
		public CultureInfo Culture { get; private set; }
	}

	public class PCMVerbEventArgs : EventArgs
	{
		public PCMVerbEventArgs(IPCMNavigatorStructureObject nso) { Nso = nso; }
		public IPCMNavigatorStructureObject Nso { get; private set; }
	}

	public delegate void PCMVerbEventHandler(object sender, PCMVerbEventArgs e);

	public class PCMVerb
	{
		public PCMVerb(string caption) { Caption = caption; Visible = true; }
		public string Caption { get; private set; }
		public bool Visible { get; set; }
		public event PCMVerbEventHandler Click;
		public void PerformClick(IPCMNavigatorStructureObject nso)
		{
			if (Click != null) Click(this, new PCMVerbEventArgs(nso));
		}
	}

	public class PCMVerb_v2 : PCMVerb
	{
		public PCMVerb_v2(string caption, string id) : base(caption) { }
	}

	public class PCMVerbCollection : List<PCMVerb> { }

	public class PCMDocumentVerb
	{
		public PCMDocumentVerb(string caption, string path) { Caption = caption; Path = path; }
		public string Caption { get; private set; }
		public string Path { get; private set; }
	}

	public class PCMDocumentVerbCollection : List<PCMDocumentVerb> { }

	[AttributeUsage(AttributeTargets.Property)]
	public class PCMPropertyAppendContentAttribute : Attribute
	{
		public PCMPropertyAppendContentAttribute(bool append) { Append = append; }
		public bool Append { get; private set; }
	}

	/// <summary>Names the resource key of a property's display name.</summary>
	[AttributeUsage(AttributeTargets.Property)]
	public class GlobalizedPropertyAttribute : Attribute
	{
		public GlobalizedPropertyAttribute(string name) { Name = name; }
		public string Name { get; private set; }
		public string Table { get; set; }
	}

	/// <summary>
	/// Base of objects shown in the host's property grid: the browsable properties with their
	/// display names read from the given resources.
	/// </summary>
	public class GlobalizedObject
	{
		private readonly ResourceManager _resources;

		public GlobalizedObject(ResourceManager resources) { _resources = resources; }

		public PropertyDescriptorCollection GetProperties()
		{
			var result = new List<PropertyDescriptor>();
			foreach (PropertyDescriptor pd in TypeDescriptor.GetProperties(this, new Attribute[] { BrowsableAttribute.Yes }))
			{
				var globalized = pd.Attributes[typeof(GlobalizedPropertyAttribute)] as GlobalizedPropertyAttribute;
				string display = globalized != null ? _resources.GetString(globalized.Name) : null;
				result.Add(new GlobalizedPropertyDescriptor(pd, display ?? pd.DisplayName));
			}
			return new PropertyDescriptorCollection(result.ToArray());
		}

		private class GlobalizedPropertyDescriptor : PropertyDescriptor
		{
			private readonly PropertyDescriptor _inner;
			private readonly string _display;
			public GlobalizedPropertyDescriptor(PropertyDescriptor inner, string display) : base(inner) { _inner = inner; _display = display; }
			public override string DisplayName { get { return _display; } }
			public override Type ComponentType { get { return _inner.ComponentType; } }
			public override bool IsReadOnly { get { return _inner.IsReadOnly; } }
			public override Type PropertyType { get { return _inner.PropertyType; } }
			public override bool CanResetValue(object component) { return false; }
			public override object GetValue(object component) { return _inner.GetValue(component); }
			public override void ResetValue(object component) { }
			public override void SetValue(object component, object value) { _inner.SetValue(component, value); }
			public override bool ShouldSerializeValue(object component) { return false; }
		}
	}
}

namespace DRAVEVIO.PCM.PCMInterfaces.Tools.Localizer
{
	public interface IIEDConfigurationLocalization
	{
		PCMCultureInfo GetCurrentIEDConfigurationCulture(IPCMNavigatorStructureObject nso);
	}
}

namespace DRAVEVIO.PCM.PCMConfigurationWizard
{
	/// <summary>
	/// The host's wizard frame: shows the object type's wizard page and raises FinishClick on Finish.
	/// </summary>
	public class PCMConfigurationWizard : Form
	{
		private readonly Control _page;

		public PCMConfigurationWizard(IPCMNavigatorStructureObject nso)
		{
			Text = nso.Caption;
			Width = 420;
			Height = 260;
			var broker = nso.PCMObjectType as IPCMConfigurationWizardBroker;
			_page = broker.GetConfigurationWizard().GetControl(nso);
			_page.Dock = DockStyle.Fill;
			var finish = new Button { Text = "Finish", Dock = DockStyle.Bottom };
			finish.Click += (s, e) =>
			{
				if (FinishClick != null) FinishClick(this, EventArgs.Empty);
				Close();
			};
			Controls.Add(_page);
			Controls.Add(finish);
		}

		public Crownwood.DotNetMagic.Controls.Status EnableNextButton { get; set; }
		public event EventHandler FinishClick;
		public Control GetWizardControl() { return _page; }
	}
}
