// Stand-in for the engineering host's SDK (not available here): the tool, data server and broker
// interfaces that the object type implements or calls. Brokers declare the member the host calls.
using System;
using System.Collections.Generic;
using System.Xml;
using DRAVEVIO.PCM.Data;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData;
using DRAVEVIO.PCM.PCMInterfaces.Data.ParameterDataServer;

namespace DRAVEVIO.PCM.PCMInterfaces.Connectivity.MemoryHandling
{
	public interface IPCMCDSMemoryHandling { void ReleaseTypedataReferences(IPCMNavigatorStructureObject nso); }
	public interface IPCMPaDSMemoryHandling { void ReleaseTypedataReferences(IPCMNavigatorStructureObject nso); }
}

namespace DRAVEVIO.PCM.PCMInterfaces.Connectivity.CDS
{
	public interface IPCMConfigurationDispatcher { }
	/// <summary>Type data that the configuration data server builds an IED's type system from.</summary>
	public interface IPCMCDSTypeData { XmlDocument TypeDataDocument { get; } }
	public interface IPCMCDSDispatcherBroker { IPCMConfigurationDispatcher GetPCMConfigurationDispatcher(IPCMNavigatorStructureObject nso); }
	public interface IPCMCDSTypeDataBroker { IPCMCDSTypeData GetCDSTypeData(IPCMNavigatorStructureObject nso); }
}

namespace DRAVEVIO.PCM.PCMInterfaces.Connectivity
{
	public interface ISCLDispatcher { }
	public interface ISCLTypeData { string GetTypeDataFile(); }
	public interface ISCLCapabilityTypeData { }
	public interface ISCLDispatcherBroker { ISCLDispatcher GetDispatcher(); }
	public interface ISCLTypeDataBroker { ISCLTypeData GetSCLTypeData(IPCMNavigatorStructureObject nso); }
	public interface ISCLCapabilityTypeDataBroker { ISCLCapabilityTypeData GetSCLCapabiltyTypeData(IPCMNavigatorStructureObject nso); }
}

namespace DRAVEVIO.PCM.PCMInterfaces.Communication
{
	public enum FileTransferType { PXCStandard }
	public enum ParameterAccessType { OPCStandard }

	public interface IPCMCommunicationMode_v2 { }

	/// <summary>Files of a device reached at its address over the given protocol.</summary>
	public interface IPCMDeviceCommunication
	{
		bool IsOnline(string address, string protocol);
		string[] GetFiles(string address, string folder, string user, string password);
		byte[] ReadFile(string address, string path, string user, string password);
		void WriteFile(string address, string path, byte[] content, string user, string password);
	}

	public interface IPCMParameterForCommunicationBroker
	{
		PCMProtocolDefinition_v2[] SupportedProtocols { get; }
		string[] GetObjectTools(IPCMNavigatorStructureObject nso);
	}

	public interface IPCMMenuForCommunicationBroker { IParameterMenu GetMenu(IPCMNavigatorStructureObject nso); }

	public class PCMCommunicationPortDefinition_v2
	{
		public PCMCommunicationPortDefinition_v2(string name, bool isFront, string defaultAddress, bool enabled, string caption, bool isDefault, string addressParameterName)
		{
			Name = name;
			AddressParameterName = addressParameterName;
		}
		public string Name { get; private set; }
		public string AddressParameterName { get; private set; }
	}

	public class PCMIEC61850CommunicationPortDefinition_v2 : PCMCommunicationPortDefinition_v2
	{
		public PCMIEC61850CommunicationPortDefinition_v2(string name, bool isFront, string defaultAddress, bool enabled, string caption, bool isDefault, string addressParameterName)
			: base(name, isFront, defaultAddress, enabled, caption, isDefault, addressParameterName) { }
	}

	public class PCMProtocolDefinition_v2
	{
		public enum MainPhaseEnum { MainPhase }

		public PCMProtocolDefinition_v2(string name, int priority, string version, FileTransferType fileTransfer, ParameterAccessType parameterAccess,
			PCMCommunicationPortDefinition_v2[] ports, bool isDefault, MainPhaseEnum phase)
		{
			Ports = ports;
		}
		public PCMCommunicationPortDefinition_v2[] Ports { get; private set; }
	}
}

namespace DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces
{
	public enum Direction { Input, Output }

	public delegate void CDSResyncControlsEventHandler(IPCMTool originatorTool, Guid rootObjectId);

	public interface IPCMConfigurationDataServer
	{
		event CDSResyncControlsEventHandler CDSResyncControlsEvent;
		IIED GetRootIEDObject(IPCMNavigatorStructureObject nso);
	}

	public interface IPCMConfigurationDataServer_v2 : IPCMConfigurationDataServer
	{
		void ReLoadTypeData(IPCMNavigatorStructureObject nso);
		ICDSTypeSystem GetCDSTypeSystem(IPCMNavigatorStructureObject nso);
		IFunctionBlock[] LookupFunctionBlocksOfType(IPCMNavigatorStructureObject nso, IFBTypeDescriptor type);
		void Store(IPCMNavigatorStructureObject nso);
	}
}

namespace DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData
{
	public interface ICDSTypeSystem { IFBTypeDescriptor LookupFBTypeDescriptor(Guid typeId); }
	public interface IFBTypeDescriptor { Guid TypeObjectId { get; } int ExecutionTimeUs { get; } IList<ICreationRule> GetCreationRules(); }
	public interface ICreationRule { int CycleTimeMs { get; } IList<IPIDInstance> GetPIDInstanceList(); }
	public interface IPIDInstance { int InstanceNumber { get; } int ExecutionOrder { get; } }
	public interface ISignalTypeDescriptor { Guid TypeObjectId { get; } }
}

namespace DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData
{
	public interface IIED { ILHMIDisplay LHMIDisplay { get; } IList<IApplication> Applications { get; } }
	public interface ILHMIDisplay { string DisplayConfiguration { get; set; } }
	public interface IApplication { IList<ITask> Tasks { get; } }
	public interface ITask { int CycleTimeMs { get; } IList<IPOU> POUs { get; } }
	public interface IPOU { string Name { get; } IList<IFunctionBlock> FunctionBlocks { get; } IFunctionBlock CreateFunctionBlock(IFBTypeDescriptor type); }
	public interface ISignal { ISignalTypeDescriptor GetTypeDescriptor(); }
	public interface IFunctionBlock
	{
		Guid ObjectId { get; }
		string Name { get; }
		IFBTypeDescriptor TypeDescriptor { get; }
		int InstanceNumber { get; set; }
		int ExecutionOrder { get; set; }
		bool IsConnected();
		IFunctionBlock[] GetSourceObjects();
		void Disconnect(IFunctionBlock target);
		void Remove();
		ISignal[] GetSignals(Direction direction);
	}
}

namespace DRAVEVIO.PCM.PCMInterfaces.Data.ParameterDataServer
{
	public enum IPCMParameterDispatcherInterfaceVersion { V1_0, V1_1 }
	public enum ParameterTypeDataInterfaceVersion { V1_0, V1_4 }

	public delegate void EditedParameterChangedEventHandler(string nativeName, IPCMNavigatorStructureObject nso, object oldValue, object newValue, string userName, string computerName);

	public interface IParameterTypeData { string NativeName { get; } string IEC61850Name { get; } object DefaultValue { get; } }
	public interface IParameterMenu { }
	public interface IPCMParameterDispatcher { }
	public interface IPCMSettingGroupTypeData { }

	public interface IEditedParameter
	{
		IParameterTypeData TypeData { get; }
		object GetValue();
		void SetValue(object value);
	}

	public interface IParameterDataServer
	{
		event EditedParameterChangedEventHandler editedParameterChanged;
		IEditedParameter GetEditedParameter(IPCMNavigatorStructureObject nso, string nativeName, bool create);
		IEditedParameter[] GetEditedParameters(IPCMNavigatorStructureObject nso);
		IEditedParameter[] GetParameters(IPCMNavigatorStructureObject nso);
	}

	public interface IPCMParameterDispatcherBrokerWithIedNso { IPCMParameterDispatcher GetParameterDispatcher(IPCMNavigatorStructureObject nso); }
	public interface IPCMParameterTypeDataBroker
	{
		IParameterTypeData[] GetParameters(IPCMNavigatorStructureObject nso);
		bool IsIPAddress(string nativeName, bool isSclEdition2);
	}
	public interface IPCMParameterTypeDataInterfaceVersionBroker { ParameterTypeDataInterfaceVersion GetSelectedInterfaceVersion(IPCMNavigatorStructureObject nso); }
	public interface IPCMParameterDispatcherInterfaceVersionBroker { IPCMParameterDispatcherInterfaceVersion GetSelectedIPCMParameterDispatcherInterfaceVersion(); }
	public interface IPCMSettingGroupTypeDataBroker { IPCMSettingGroupTypeData GetSettingGroupTypeData(); }
	public interface IPCMSettingGroupTypeDataBroker_v2 { IPCMSettingGroupTypeData GetSettingGroupTypeData(IPCMNavigatorStructureObject nso); }

	public interface IPCMGetLanguageMappedParameterDataBroker
	{
		IParameterMenu GetLanguageMappedMenusForLNs(IPCMNavigatorStructureObject nso, out string resourceFileDirectory);
		IParameterTypeData[] GetLanguageMappedParametersForLNs(IPCMNavigatorStructureObject nso, out string resourceFileDirectory);
		IParameterMenu GetMenusForLNs(IPCMNavigatorStructureObject nso, out string resourceFileDirectory);
		IParameterTypeData[] GetParametersForLNs(IPCMNavigatorStructureObject nso, out string resourceFileDirectory);
	}
}

namespace DRAVEVIO.PCM.PCMInterfaces.Tools
{
	// Imported by the object type; none of its types is called.
	internal static class NamespaceDoc { }
}
namespace DRAVEVIO.PCM.PCMInterfaces.Tools.PST
{
	// Imported by the object type; none of its types is called.
	internal static class NamespaceDoc { }
}

namespace DRAVEVIO.PCM.PCMInterfaces.Tools.MonitoringInterfaces
{
	public interface IPCMSignalMonitoringDispatcher { }
	public interface IPCMSignalMonitoringDispatcherBroker { IPCMSignalMonitoringDispatcher GetSignalMonitoringDispatcher(); }
}

namespace DRAVEVIO.PCM.PCMInterfaces.Tools.DRInterfaces
{
	public interface IPCMDRDispatcher { }
	public interface IPCMDRDispatcherBroker { IPCMDRDispatcher GetDRDispatcher(); }
}

namespace DRAVEVIO.PCM.PCMInterfaces.CMTInterfaces
{
	public interface ICMTDispatcher { }
	public interface ICMTTypeDataBroker { }
	public interface ICMTBrokers { ICMTDispatcher GetDispatcherBroker(); ICMTTypeDataBroker GetTypeDataBroker(); }
}

namespace DRAVEVIO.PCM.PCMInterfaces.Tools.CRW
{
	public interface ITransactionDispatcher { }
	public interface IPCMTransactionDispatcherBroker { ITransactionDispatcher GetTransactionDispatcher(IPCMNavigatorStructureObject nso); }
}

namespace DRAVEVIO.PCM.PCMInterfaces.Tools.IEDUM
{
	public interface IIEDUMDispatcher { }
	public interface IIEDUMTypeDataBroker { }
	public interface IIEDUMDispatcherBroker { IIEDUMDispatcher GetIEDUMDispatcher(); IIEDUMTypeDataBroker GetIEDUMTypeDataBroker(); }
}

namespace DRAVEVIO.PCM.PCMInterfaces.Tools.SMTInterfaces
{
	// Imported by the object type; none of its types is called.
	internal static class NamespaceDoc { }
}

namespace DRAVEVIO.PCM.PCMInterfaces.Tools.SMTInterfaces.SMTCapability
{
	public interface IPCMSMTCapability { }
	public interface IPCMSMTCapabilityBroker { IPCMSMTCapability PCMCapability(); }
}

namespace DRAVEVIO.PCM.PCMInterfaces.Tools.GDEInterfaces.GDECapability
{
	public interface IPCMGDECapability { }
	public interface IPCMGDECapabilityBroker { IPCMGDECapability GetPCMGDECapability(); }
}

namespace DRAVEVIO.PCM.PCMInterfaces.Tools.EVTCapabilityInterface
{
	public interface IPCMEVTCapability { }
	public interface IPCMEVTCapabilityBroker { IPCMEVTCapability GetPCMEVTCapability(); }
	public interface IPCMEventListDispatcher { }
	public interface IPCMEventListDispatcherBroker { IPCMEventListDispatcher GetEventListDispatcher(IPCMNavigatorStructureObject nso); }
}

namespace DRAVEVIO.PCM.PCMInterfaces.Tools.XhmiEventFiltering
{
	public interface IXhmiEventFilteringDispatcher { }
	public interface IXhmiEventFilteringTypeData { }
	public interface IXhmiEventFilteringBroker
	{
		IXhmiEventFilteringDispatcher GetDispatcher(IPCMNavigatorStructureObject nso);
		IXhmiEventFilteringTypeData GetTypeData(IPCMNavigatorStructureObject nso);
	}
}

namespace DRAVEVIO.PCM.Tools.PCMEVTAuditLogEventsInterface
{
	public interface IPCMAuditLogEventListDispatcher { }
	public interface IPCMAuditLogEventListDispatcherBroker { IPCMAuditLogEventListDispatcher GetAuditLogEventListDispatcher(IPCMNavigatorStructureObject nso); }
}

namespace DRAVEVIO.PCM.Tools.ACTInterfaces
{
	public interface IPCMACTDispatcher { }
	public interface IPCMACTDispatcherBroker { IPCMACTDispatcher GetPCMACTDispatcher(IPCMNavigatorStructureObject nso); }
}

namespace DRAVEVIO.PCM.Tools.LCT
{
	public interface ILCTDispatcher { }
	public interface ILCTDispatcherBroker { ILCTDispatcher GetLCTDispatcher(); }
}

namespace DRAVEVIO.PCM.Tools.ICMInterfaces
{
	public interface IIEDConfigurationMigration { }
	public interface ICMBroker { IIEDConfigurationMigration GetIEDConfigurationMigration(); }
}

namespace DRAVEVIO.PCM.Tools.IEDCompareInterfaces
{
	public interface IPCMIEDCompareDispatcher { }
	public interface IPCMIEDCompareDispatcherBroker { IPCMIEDCompareDispatcher GetPCMIEDCompareDispatcher(IPCMNavigatorStructureObject nso); }
}

namespace DRAVEVIO.PCM.Tools.IIEDSummary
{
	public interface IPCMIEDSummaryDispatcher { }
	public interface IPCMIEDSummaryDispatcherBroker { IPCMIEDSummaryDispatcher GetIEDSummary(IPCMNavigatorStructureObject navigatorStructureObject); }
}

namespace DRAVEVIO.PCM.ConnPackInterfaces.Services
{
	public interface IPreconfigurationDispatcher { }
	public interface IPreconfigurationDispatcherBroker { IPreconfigurationDispatcher GetPreconfigurationDispatcher(IPCMNavigatorStructureObject nso); }
}

namespace DRAVEVIO.PCM.ConnPackInterfaces.Services.ConPackConfDoc
{
	// Imported by the object type; none of its types is called.
	internal static class NamespaceDoc { }
}
