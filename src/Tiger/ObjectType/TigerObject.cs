/*
 * Implements the plant-structure object type for one relay product. The framework calls a single
 * instance for verbs, object tools, parent rules, localized strings, documentation links and a
 * long series of dispatchers and type-data providers for its tools. Initialize must run first: it
 * stores the kernel that most members read, and it hooks project open and close, which attach and
 * detach the configuration-data resync handler and the edited-parameter handler. CDS type data is
 * read through an application design XML cache keyed by IED GUID; a use-count table evicts the
 * previous IED's document when another IED's is requested. CDS and SCL dispatchers also share a
 * static list of SCL temporary folders that each reload, unload or Dispose deletes. Verb handlers
 * open the configuration wizard, fault-record and load-profile windows, each held in one field and
 * cleared when closed, and debug-mode verbs import type data and test display and ACT layout reads
 * and writes.
 */
using System;
using System.ComponentModel;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Resources;
using System.Drawing;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using System.Windows.Forms;
using System.Linq;
using System.Runtime.InteropServices;
using Microsoft.Win32;


using DRAVEVIO.PCM.Data;
using DRAVEVIO.PCM.Data.EnumTypes;
using DRAVEVIO.PCM.Utility;
using DRAVEVIO.PCM.Utility.Exceptions;
using DRAVEVIO.PCM.Utility.Logging;



using DRAVEVIO.PCM.PCMInterfaces;

using DRAVEVIO.PCM.PCMInterfaces.Connectivity;
using DRAVEVIO.PCM.PCMInterfaces.Connectivity.CDS;
using DRAVEVIO.PCM.PCMInterfaces.Connectivity.MemoryHandling;
using DRAVEVIO.PCM.PCMInterfaces.Communication;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces;

using DRAVEVIO.PCM.PCMConfigurationWizard;
using DRAVEVIO.PCM.ObjectTypes;
using DRAVEVIO.PCM.ObjectTypes.FI;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.SCL;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.CDS;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.CDS.Dispatchers;

using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ParameterTypedataFixes;

using DRAVEVIO.PCM.PCMInterfaces.Data.ParameterDataServer;
using DRAVEVIO.PCM.Tools.LCT;
using DRAVEVIO.PCM.Tools.ACTInterfaces;




using DRAVEVIO.PCM.PCMInterfaces.Tools;
using DRAVEVIO.PCM.PCMInterfaces.Tools.PST;
using DRAVEVIO.PCM.PCMInterfaces.Tools.MonitoringInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.Tools.DRInterfaces;


using DRAVEVIO.PCM.PCMInterfaces.CMTInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.Tools.CRW;
using DRAVEVIO.PCM.PCMInterfaces.Tools.IEDUM;
using DRAVEVIO.PCM.Tools.ICMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.Tools.SMTInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.Tools.SMTInterfaces.SMTCapability;
using DRAVEVIO.PCM.PCMInterfaces.Tools.GDEInterfaces.GDECapability;
using DRAVEVIO.PCM.PCMInterfaces.Tools.EVTCapabilityInterface;
using DRAVEVIO.PCM.PCMInterfaces.Tools.XhmiEventFiltering;
using DRAVEVIO.PCM.Tools.PCMEVTAuditLogEventsInterface;
using DRAVEVIO.PCM.ConnPackInterfaces.Services;

using DRAVEVIO.PCM.Tools.IEDCompareInterfaces;
using DRAVEVIO.PCM.Tools.IIEDSummary;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.Caching;

using ParameterDispatcher.ParameterReader;
using ParameterDispatcher.ParameterReader.ParameterCache;
using ParameterDispatcher.ParameterReader.TypedataFixes;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.Interfaces;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ObjectType
{
	/// <summary>
	/// Object type of the relay product in the plant structure.
	/// </summary>
	public partial class TigerObject : GlobalizedObject,
                                      IPropertyDescriptorBroker,
                                      IPCMObjectType_v3,
                                      IPCMObjectType_v2,
                                      IPCMObjectType,
                                      IPCMStructureHooks,
                                      IDisposable,
                                      IPCMCDSMemoryHandling,
                                      IPCMPaDSMemoryHandling,
                                      IPCMParameterDispatcherBrokerWithIedNso,
                                      IPCMParameterTypeDataBroker,
                                      IPCMParameterTypeDataInterfaceVersionBroker,
                                      IPCMSignalMonitoringDispatcherBroker,
                                      IPCMDRDispatcherBroker,
                                      IPCMConfigurationWizardBroker,
                                      IPCMParameterForCommunicationBroker,
                                      IPCMLanguageMappingBroker,
                                      IPCMParameterDispatcherInterfaceVersionBroker,
                                      IPCMACTDispatcherBroker,
                                      IPCMCDSDispatcherBroker,
                                      IPCMCDSTypeDataBroker,
                                      IPCMCommunicationMode_v2,
                                      ILCTDispatcherBroker,
                                      ICMTBrokers,
                                      ISCLDispatcherBroker,
                                      ISCLTypeDataBroker,
                                      IPCMTransactionDispatcherBroker,
                                      IIEDUMDispatcherBroker,
                                      IPCMProjectHooks,
                                      ICMBroker,
                                      IPCMDocumentViewer,
                                      IPCMGetLanguageMappedParameterDataBroker,
                                      IPCMMenuForCommunicationBroker,
                                      IPCMLocalization_v3,
                                      IPCMLocalization_v2,
                                      IPCMLocalization,
                                      IPCMSMTCapabilityBroker,
                                      IPCMEventListDispatcherBroker,
                                      IPCMAuditLogEventListDispatcherBroker,
                                      IPCMGDECapabilityBroker,
                                      IPCMSettingGroupTypeDataBroker_v2,
                                      IPCMSettingGroupTypeDataBroker,
                                      IPCMEVTCapabilityBroker,
                                      IXhmiEventFilteringBroker,
                                      IParameterCacheBroker,
                                      IResourceManagerProvider,
                                      IApplicationDataVersionBroker,
                                      IParameterTypedataFixesProviderBroker,
                                      IPreconfigurationDispatcherBroker,
                                      ISCLCapabilityTypeDataBroker,
                                      IPCMIEDCompareDispatcherBroker,
                                      IPCMIEDSummaryDispatcherBroker
	{
        /// <summary>
        /// Name of the application designs folder.
        /// </summary>
        private const string ApplicationDesignsPath = "Application Designs";

        /// <summary>
        /// Path to application design folder.
        /// </summary>
        private const string ADResPath = "ad";

        
        // The one parameter cache kept by this object type. GetParameterCache creates it on first
        // use and disposes and rebuilds it whenever a different IED GUID or IED version is
        // requested. Dispose and the PaDS release hook dispose it and set it back to null, so a
        // later request starts a fresh cache.
        private ParameterCache _parameterCache;
		
		// Kernel reference
		private IPCMKernel kernel = null;
		//Application Design types hashtable
		//to keep the amount of ADs in memory.
        private readonly System.Collections.Hashtable ht_ad_type_data = new System.Collections.Hashtable();
        // The currently active ConfigurationWizard NSO. Used for enabling or disabling ConfigurationWizard.
        private IPCMNavigatorStructureObject activeWizNso = null;

        // The configuration witzard fetched from PCM
		private PCMConfigurationWizard.PCMConfigurationWizard configWizard = null;
        // Set by GetConfigurationWizard and cleared by DisposeConfigWizardObject. While it is
        // non-null, GetCDSTypeData and GetSCLTypeData connect each new dispatcher to its progress
        // bar controller, so the wizard shows progress while type data is loaded.
        private DRAVEVIO.FI.ConfigurationWizardTiger.ConfigurationWizardTiger configWizardTiger = null;
        // Holds the last collection from base.GetProperties. It is refreshed on every
        // IPCMObjectType.GetProperties call, so it is only as current as the most recent request.
        private PropertyDescriptorCollection _properties = null;

        // Created only by the explicit IPCMObjectType.Initialize. The public GetProperties returns
        // it, so it stays null when only the public Initialize has run.
        private PropertyHandler propertyHandler = null;
        
        // The one open fault record window. faultVerb_Click creates it when null and otherwise
        // brings it forward. fault_FormClosed disposes it and sets it to null, and project close
        // closes it.
        private DRAVEVIO.FI.FaultRecordTool.faultForm1 fault = null;

        // Scratch path written by GetDescriptionFileDirectory and faultVerb_Click. Both assign it
        // before they read it, so no value is carried from one call to the next.
        private string assemblyLocation = string.Empty;
        // Versioned Application Designs folder computed by faultVerb_Click; it is passed to the
        // fault record window only when that window is created.
        private string completeFileLocation = string.Empty;
        // Language Support folder for the IED's language and standard, with EN/IEC as the
        // fallback; it is also passed only to a newly created fault record window.
        private string languageFileLocation = string.Empty;
       
        // The one open load profile window, managed like the fault record window: created on first
        // click, brought forward on later clicks, and reset to null when it closes.
        private DRAVEVIO.FI.LoadProfileTool.LPRMain _loadProfileTool = null;

        /// <summary>
        /// Dictionary, that holds pairs of Guid and corresponding XmlDocument
        /// that will be hold in memory in case the AD document loading will be needed 
        /// elsewhere. When the XmlDocument is loaded it will be in memory until object 
        /// will be disposed.
        /// </summary>
        private Dictionary<Guid, XmlDocument> ad_type_data_documents = new Dictionary<Guid, XmlDocument>(0);

        
        // Resolves the application design resource folder and resource manager per IED for the
        // language-mapped parameter calls; it is disposed in Dispose.
        private readonly ResourceManagerProvider _resourcesManagerProvider = new ResourceManagerProvider();
        // Reads and writes the application data version stored for an IED on behalf of
        // IApplicationDataVersionBroker.
        private readonly ApplicationDataVersionProvider _appDataVersionProvider = new ApplicationDataVersionProvider();

        /// <summary>
		/// Constructor,
        /// Attempts to initialize memeber for localization support.
		/// </summary>
        public TigerObject()
            : base(ResourceMngr)
        {
		}

		// The kernel is stored before anything else because the cleanup that follows reads
		// kernel.PCMDataLocation. The open and close handlers are attached only when the kernel's
		// project data server is the concrete ProjectDataServer type. Otherwise this class never
		// attaches its CDS resync and edited-parameter handlers.
		public void Initialize(IPCMKernel pcmKernel)
		{
			kernel = pcmKernel;

            // Runs the marker-file cleanup on every initialization. It returns at once unless the
            // marker file exists, so normally this costs only one file check.
            this.RemoveOncePossiblePreviousSubTypeConfigurations();

            ProjectDataServer pds = kernel.ProjectDataServer as ProjectDataServer;
            if (pds != null)
            {
                pds.OpenProjectPostEvent += pds_OpenProjectPostEvent;
                pds.CloseProjectPostEvent += pds_CloseProjectPostEvent;
            }
		}


		#region IPCMObjectType Members

		/// <summary>
		/// Gets a value indicating if the dataServers members should be visible in Navigator tree.
		/// </summary>
		[Browsable(false)]
        public string[] DataServers
		{
            get
            {
                return null;
            }
		}

        /// <summary>
		/// Returns description of the object type.
		/// The description should describe usages of this plant structure persistent
		/// object such as "Substation or Substation automation system related data".
        /// Language support.
		/// </summary>
		[LocalizableCategoryAttribute("CaLbl_Appearance"),
        GlobalizedPropertyAttribute("PrLbl_Description", Table = "Dyn_TigerObject.resx")]
        public string Description
        {
            get
            {

                return ResourceMngr.GetString("description");
            }
        }

        /// <summary>
		/// Gets a value indicating if this dataStructureObject kind should be visible in Navigator tree.
		/// </summary>
		[Browsable(false)]
        public bool Visible
        {
            get
            {
                return true;
                
            }
        }

		/// <summary>
		/// Returns a desciption string to be shown in Navigator tree.
		/// </summary>
		[LocalizableCategoryAttribute("CaLbl_Appearance"),
		GlobalizedPropertyAttribute("PrLbl_Caption", Table = "Dyn_TigerObject.resx")]
		public string Caption
		{
            get { return ResourceMngr.GetString("caption"); }
		}

		/// <summary>
		/// Returns the properties for this PersistedObject for Properties pad
		/// </summary>
        PropertyDescriptorCollection IPCMObjectType.GetProperties(IPCMNavigatorStructureObject nso)
		{
            // The properties are re-fetched every time they are requested, so that
            // property rows added later are shown without reopening the view.
             _properties = base.GetProperties();

            return _properties;

		}

		/// <summary>
		/// Gets a collection of verbs available for this PersistedObject. Called only once by PCM at startup.
		/// </summary>
        public PCMVerbCollection GetVerbs(IPCMNavigatorStructureObject nso)
		{
			// Verbs are added in display order. Example: a frame product with IED version 6.0 in
			// debug mode gets the IED name setter, updater, fault record tool, load profile tool
			// and CDS fix verb, then Add Type Data, the wizard, Populate CDS, the two GDE tests
			// and the two ACT layout verbs. A non-frame product without debug mode gets only the
			// wizard verb.
			PCMVerbCollection verbs = new PCMVerbCollection();


            bool pcmFrameSelected = false;
            bool debugMode = false;
        
            // Without a product family code no verb applies, and an empty collection is returned
            // before debug mode is even checked.
            if (string.IsNullOrEmpty(nso.Kernel.ProductFamilyCode)) return verbs;

            string productFamily = nso.Kernel.ProductFamilyCode;
            if (nso.Kernel.DebugModeEnabled) debugMode = true;

            // Frame mode is chosen when the family code equals either of the two frame codes,
            // ignoring case. The first comparison uses the current culture and the second the
            // invariant culture.
            if (productFamily.Equals("PCM600", StringComparison.CurrentCultureIgnoreCase) ||
                productFamily.Equals("PCMFRAME", StringComparison.InvariantCultureIgnoreCase)
                )
            {
                pcmFrameSelected = true;
            }

            #region Configuration wizard verb
            // The wizard verb comes first, except in a PCM frame product, where it is hidden
            // without debug mode. In a PCM frame with debug mode it is added later, after "Add
            // Type Data", instead of here.
            if (!pcmFrameSelected)
            {

                PCMVerb wizardVerb = new PCMVerb(ResourceMngr.GetString("wizardname"));
                wizardVerb.Click += new PCMVerbEventHandler(wizard_Click);
                verbs.Add(wizardVerb);
            }
            #endregion

            if (pcmFrameSelected)
            {

                // Version info is read for the IED above the selected object. The fault record and
                // load profile verbs below depend on its IEDVersion.
                OrderCodeVersionInfo ocvInfo = ConPackUtilities.ConPackUtilities.GetOrderCodeVersionInfo(GetParentIEDNso(nso));
                
                #region SCL tecnical key setter
                PCMVerb tecKeySetter = new PCMVerb(ResourceMngr.GetString("mnuSetIEDName"));
                tecKeySetter.Click += new PCMVerbEventHandler(setSCLTechnicalKey_Click);
                verbs.Add(tecKeySetter);
                #endregion

                #region IED Updater tool
                PCMVerb updater = new PCMVerb(ResourceMngr.GetString("mnuUpdateIED"));
                updater.Click += new PCMVerbEventHandler(updateVerb_Click);
                verbs.Add(updater);
                #endregion

                #region Fault Record Tool
                // The fault record tool requires IED version 3.0 or later. Example: 2.0 gets no
                // fault record verb, while 3.0 and 5.1 get one.
                if (ocvInfo.IEDVersion >= new Version(3, 0))
                {
                    PCMVerb faultRecordTool = new PCMVerb(ResourceMngr.GetString("mnuFaultRecordTool"));
                    faultRecordTool.Click += faultVerb_Click;
                    verbs.Add(faultRecordTool);
                }
                #endregion

                #region Load Profile Record Tool
                // The load profile tool requires IED version 6.0 or later, so 5.x IEDs show the
                // fault record verb but not this one.
                if (ocvInfo.IEDVersion >= new Version(6, 0))
                {
                    PCMVerb loadProfileRecordTool = new PCMVerb(ResourceMngr.GetString("mnuLoadProfileTool"));
                    loadProfileRecordTool.Click += loadProfileRecordsVerb_Click;
                    verbs.Add(loadProfileRecordTool);
                }
                #endregion

                #region CDS bay_type fix verb
                CDSTypedataFixes.CDSTypedataFixesProvider preRepairProvider = new CDSTypedataFixes.CDSTypedataFixesProvider();

                // The CDS fix verb is built by CDSTypedataFixesProvider for this NSO and added as
                // it is returned.
                verbs.Add(preRepairProvider.GetCDSTypeDataFixVerb(nso));
                #endregion
            }

            // Debug verbs use fixed captions that are not looked up in the resources. They always
            // come after the product verbs.
            if (debugMode)
            {


                #region Type data importer
                PCMVerb typeDataImporter = new PCMVerb("Add Type Data");
                typeDataImporter.Click += new PCMVerbEventHandler(typeDataImporter_Click);
                verbs.Add(typeDataImporter);
                #endregion

                #region Configuration wizard verb

                if (pcmFrameSelected)
                {

                    PCMVerb wizardVerb = new PCMVerb(ResourceMngr.GetString("wizardname"));
                    wizardVerb.Click += new PCMVerbEventHandler(wizard_Click);
                    verbs.Add(wizardVerb);
                }
                #endregion

                PCMVerb populateCdsVerb = new PCMVerb("Populate CDS");
                populateCdsVerb.Click += new PCMVerbEventHandler(populateCds_Click);
                verbs.Add(populateCdsVerb);

                PCMVerb gdeReadTestVerb = new PCMVerb("GDE Read Test");
                gdeReadTestVerb.Click += new PCMVerbEventHandler(gdeReadTest_Click);
                verbs.Add(gdeReadTestVerb);

                PCMVerb gdeWriteTestVerb = new PCMVerb("GDE Write Test");
                gdeWriteTestVerb.Click += new PCMVerbEventHandler(gdeWriteTest_Click);
                verbs.Add(gdeWriteTestVerb);

                PCMVerb actLayoutLoader = new PCMVerb("Load ACT layout..");
                actLayoutLoader.Click += new PCMVerbEventHandler(act_layout_load_Click);
                verbs.Add(actLayoutLoader);


                PCMVerb actLayoutSaver = new PCMVerb("Save ACT layout..");
                actLayoutSaver.Click += new PCMVerbEventHandler(act_layout_save_Click);
                verbs.Add(actLayoutSaver);
            }

			return verbs;
		}

		/// <summary>
		/// Property for storing product information.
		/// </summary>
		[Browsable(false)]
		public string Name
		{
			get
			{
				// Fixed product name. ProjectOpen compares each IED's object type name with it to
				// pick out the IEDs of this type.
				return "REU615";
			}
		}

        /// <summary>
        /// Gets a value indicating if this dataStructureObject has additional tools (CMT,SMT...), that should be available from menu.
        /// Called when tools menu shown and when verb (Edit... return of verb) is clicked.
        /// </summary>
    	[Browsable(false),PCMPropertyAppendContent(true)]
        public string[] ObjectTools
        {
            get
            {
                // Tools are computed for whatever object is selected in the active structure at
                // the time of the call. GetObjectTools does the same work for an NSO passed in.
                return GetConnPackObjectTools(kernel.Navigator.ActiveStructure.SelectedObject);
                
            }
        }

        /// <summary>
        /// Type of the object
        /// </summary>
        [Browsable(false)]
        public DataStructureObjectType Type
        {
            get
            {
                return DataStructureObjectType.IED;
            }
        }

		/// <summary>
		/// Gets a string describing the type of children elements for a corresponding DataStructureObjectType.
		/// </summary>
        public string GetMemberObjectType(IPCMNavigatorStructureObject nso)
        {
            return "IED";
        }

        /// <summary>
        /// Gets a value indicating if Object forces parent type.
        /// Returns True if ParentType is returned in GetAcceptedParentsByType(IPCMNavigatorStructureObject nso).
        /// </summary>
		[Browsable(false)]
        public bool ParentControlByTypeEnabled
		{
			get
			{
				return true;
			}
		}

        /// <summary>
        /// Gets a value indicating if all parent DSO types must be generically named types.
        /// Parent types must be one or more of the predefined generic IED61850 names for the DSOs in the Plant Structure that are considered as acceptable parent
        /// object types for the PCMObjectType.
        /// </summary>
		[Browsable(false)]
        public bool ParentControlByNameEnabled
		{
			get
			{
                return true;
            }
		}

        /// <summary>
        /// Delivers a specific name for the Navigator searchbox functionality, allows to search grouped objects.
        /// </summary>
        [Browsable(false)]
        public string Group
        {
            get
            {
                return ResourceMngr.GetString("group");
            }
        }


		/// <summary>
		/// Returns an image that visualizes the created structure in Navigator plant structure viewer.
		/// </summary>
		[Browsable(false)]
		public Image Icon
		{
			get
            {
                // Returns null when the assembly has no file location, for example when it was
                // loaded from a byte array.
                if (String.IsNullOrEmpty(GetType().Assembly.Location)) return null;
                string objLocation = System.IO.Path.GetDirectoryName(GetType().Assembly.Location);
                // The icon file is looked for two folders above the assembly's folder. Example:
                // for an assembly in R/A/B the file is R/Tiger.ico. The parent check only covers
                // the last step.
                DirectoryInfo conPackRoot = Directory.GetParent(objLocation).Parent;
                if (conPackRoot != null)
                    return Image.FromFile(System.IO.Path.Combine(conPackRoot.FullName, "Tiger.ico"));
                return null;
			}

		}

		/// <summary>
		/// Multiple parents allowed. Returns the Accepted Parents DSOType
		/// </summary>
        public DataStructureObjectType[] GetAcceptedParentsByType(DataStructureType dst)
        {
            //Implemented StructureTypes
            if (dst.Equals(DataStructureType.STATION))
            {
                // In the station structure the IED may only be placed under an IEC 61850
                // subnetwork.
                DataStructureObjectType[] parentTypes = { DataStructureObjectType.IED61850SUBNETWORK };
                return parentTypes;
            }
            else if (dst.Equals(DataStructureType.SUBSTATION))
            {
                // In the substation structure the IED may be placed under a bay or an IED group.
                DataStructureObjectType[] parentTypes = { DataStructureObjectType.BAY, DataStructureObjectType.IEDGROUP };
                return parentTypes;
            }
            else
            {
                // Every other structure type gets null.
                return null;
            }
        }

        /// <summary>
        /// Multiple parents allowed. Returns the Accepted Parents DSOName
        /// </summary>
        public string[] GetAcceptedParentsByName(DataStructureType dst)
        {
            // Define all subnode parents by name

            string[] parentNameNSO = { "IEC61850 Subnetwork", "Bay", "IEDGroup" };

            // The same three parent names are returned whatever the structure type.
            // GetAcceptedParentsByType narrows the choice per structure.
            return parentNameNSO;
        }

        #endregion

		/// <summary>
		/// Initializes the object.
		/// </summary>
        void IPCMObjectType.Initialize(IPCMKernel pcmKernel)
		{
            // The explicit interface entry point runs the shared initialization and also creates
            // the property handler. Calling the public Initialize alone leaves propertyHandler
            // null.
            Initialize(pcmKernel);
			propertyHandler = new PropertyHandler();
		}

		public object GetProperties(IPCMNavigatorStructureObject nso)
		{
			// Returns the handler created during initialization rather than a new one, so every
			// NSO gets the same handler object.
			return propertyHandler;
		}

        public void ObjectCaptionChange(IPCMNavigatorStructureObject selectedNso, string currentCaption, string newCaption)
        {
            // No implementation
        }

        public void PropertyChange(string tableName, string propertyName, object oldPropertyValue, object newPropertyValue, IPCMNavigatorStructureObject selectedNso)
        {
            // Only IEDType changes are checked here; a change to any other property passes without
            // action.
            if (propertyName == "IEDType")
            {
                // Unchanged values return at once. Calling Equals on the old value means this
                // branch requires a non-null old value.
                if (oldPropertyValue.Equals(newPropertyValue)) return;
                
                #region Validating property IED type change
                object newPropVal = null;
                bool validPropvalue = false;
                // The new value is matched against the names of the descriptor's type enum,
                // ignoring case, and the enum's own spelling is stored. Example: a typed "foo"
                // with an enum member "Foo" is saved as "Foo". A value with no matching member
                // goes to the rejection branch.
                foreach (string currentPVName in Enum.GetNames(GetDescriptor().GetTypeEnum()))
                {
                    if (currentPVName.ToUpperInvariant().Equals(newPropertyValue.ToString().ToUpperInvariant()))
                    {
                        newPropVal = currentPVName;
                        validPropvalue = true;
                        break;
                    }
                }
                #endregion

                if (validPropvalue)
                {

                    selectedNso.Dso.SetPropertyValue(propertyName, tableName, newPropVal);
                }
                else
                {
                    // For an unknown type, a PCMToolException of category Error is constructed
                    // with the rejected value, and the property is set back to the default value
                    // from its property spec.
                    new PCMToolException(newPropertyValue + ResourceMngr.GetString("isNotValidPropertyFor") + ResourceMngr.GetString("IEDType"), Category.Error);
                    try
                    {
                        selectedNso.Dso.SetPropertyValue(propertyName, tableName,
                                                             selectedNso.Dso.GetPropertySpec(propertyName).
                                                                 DefaultValue);
                    }
                    catch
                    {
                        // A failure while restoring the default is only logged at debug level; the
                        // property then keeps whatever value it has.
                        new PCMToolMessage("Setting IED Type while property change failed", Category.Debug, "PropertyChanged", this.Caption);
                    }
                }
            }
        }

        /// <summary>
        /// Removes the cached files of the IED when it is deleted.
        /// </summary>
        public void ObjectDelete(IPCMNavigatorStructureObject parentNso, IPCMNavigatorStructureObject sentencedToDeathNso, HookPhase phase)
        {
            
            // This hook event is related to common memory handling for the files that are in client machine during the configuration
            // If the IED object alongside the child objects is deleted, then it should remove also the terminal device representation
            // and latest downloaded SLD related directories from the both File- and MemoryCache
            try
            {

                // Cache files are removed only in the Pre phase; the Post phase and any other
                // phase do nothing here. PSTCacheManager works from the NSO about to be deleted.
                if (phase == HookPhase.Pre)
                {
                    PSTCacheManager memoryHandlingProvider = new PSTCacheManager(sentencedToDeathNso);
                    memoryHandlingProvider.RemoveCacheFiles();
                }
            }
            catch (Exception e)
            {
                // Any failure is logged at debug level with its stack trace and is not rethrown,
                // so a cleanup problem does not stop the delete hook.
                new PCMToolMessage("Error occured when cleaning resources: " + e.Message + e.StackTrace, Category.Debug);
            }
        }

        public void ObjectCreate(IPCMNavigatorStructureObject parentNso, IPCMNavigatorStructureObject newNso, HookPhase phase)
        {
            if (phase == HookPhase.Pre)
            {
                // The Pre phase captures the kernel from the parent, so the Post branch can reach
                // the user-management tool even if Initialize stored a different kernel.
                kernel = parentNso.Kernel;
            }
            else if (phase == HookPhase.Post)
            {
                // The user-management tool decides whether wizards are shown. When they are, the
                // wizard opens for the new NSO through the same handler as the verb, with a null
                // sender.
                IPCMUserManagement umTool = (IPCMUserManagement)kernel.GetToolDescriptorInstance("UMS");

                if (umTool.ShowWizards)
                {
                    // We exclude COM600 product due to product allows only one IED object.
                    if (String.Compare(parentNso.Kernel.ProductFamilyCode, "COM600", StringComparison.InvariantCultureIgnoreCase) != 0)
                    {
                        // When an IED is added to the plant structure, call the configuration wizard.
                        wizard_Click(null, new PCMVerbEventArgs(newNso));
                    }
                }
            }
        }

        // Copy, move and insert hooks take no action for this type. AcceptChildMove and
        // AcceptChildCopy also refuse those operations for children.
        public void ObjectCopy(IPCMNavigatorStructureObject sourceNso, IPCMNavigatorStructureObject newParentNso, IPCMNavigatorStructureObject newNso, HookPhase phase)
        {
            // No implementation
        }


        public void ObjectMove(IPCMNavigatorStructureObject toBeMovedNso, IPCMNavigatorStructureObject sourceParentNso, IPCMNavigatorStructureObject targetParentNso, HookPhase phase)
        {
            //No implementation
        }

        public void ObjectInsert(IPCMNavigatorStructureObject toBeMovedNso, IPCMNavigatorStructureObject sourceParentNso, IPCMNavigatorStructureObject targetParentNso, HookPhase phase)
        {
            //No implementation
        }
        /// <summary>
        /// Gets the extra tools of the object for the active structure.
        /// </summary>
        /// <param name="nso"></param>
        /// <returns></returns>
        private string[] GetConnPackObjectTools(IPCMNavigatorStructureObject nso)
        {
            // Returns null until a kernel has been stored by Initialize or the create hook.
            if (kernel == null) return null;

            // The station structure always offers only the logical-node wizard tool, without
            // reading the IED version.
            if (kernel.Navigator.ActiveStructure.StructureType == DataStructureType.STATION)
            { 
                return new string[] {"LNWizard"};
            }

            // Structures other than station and substation get no tools at all.
            if (kernel.Navigator.ActiveStructure.StructureType != DataStructureType.SUBSTATION)
                return null;

            try
            {
                OrderCodeVersionInfo ocvInfo;
                string objTools = null;
                
                ocvInfo = ConPackUtilities.ConPackUtilities.GetOrderCodeVersionInfo(nso);
                // HwtMain appears only in debug mode. objTools starts as that suffix, and each
                // version branch puts the product tool list in front of it.
                objTools = kernel.DebugModeEnabled ? "HwtMain" : string.Empty;

                // Example for IED version 2.x: without debug mode the result is the seven base
                // tools. With debug mode it is the seven base tools followed by HwtMain and
                // ACTMain, because this branch adds ACTMain only in debug mode.
                if (ocvInfo.IEDVersion < new Version(3, 0))
                {
                    objTools = kernel.DebugModeEnabled ? objTools + "," + "ACTMain" : string.Empty;
                    objTools = !string.IsNullOrEmpty(objTools)
                                   ? "PST,Signal Monitoring,DRHToolPCM600,SMT,CommunicationManagmentTool,IedUmConfigurationTool,CMTFor61850" + "," + objTools
                                   : "PST,Signal Monitoring,DRHToolPCM600,SMT,CommunicationManagmentTool,IedUmConfigurationTool,CMTFor61850";

                }
                else if (ocvInfo.IEDVersion == new Version(3, 0))
                {
                    // Exactly 3.0 adds ACTMain and GDE. Version equality compares every component,
                    // so Version(3, 0) does not equal a three-part 3.0.0.
                    objTools = !string.IsNullOrEmpty(objTools)
                                   ? "PST,Signal Monitoring,DRHToolPCM600,SMT,CommunicationManagmentTool,IedUmConfigurationTool,CMTFor61850" + "," + "ACTMain,GDE" + "," + objTools
                                   : "PST,Signal Monitoring,DRHToolPCM600,SMT,CommunicationManagmentTool,IedUmConfigurationTool,CMTFor61850" + "," + "ACTMain,GDE";
                }
                else if (ocvInfo.IEDVersion >= new Version(4, 0) && ocvInfo.IEDVersion < new Version(5, 0))
                {
                    // Versions from 4.0 up to but not including 5.0 also add Event Viewer.
                    objTools = !string.IsNullOrEmpty(objTools)
                                   ? "PST,Signal Monitoring,DRHToolPCM600,SMT,CommunicationManagmentTool,IedUmConfigurationTool,CMTFor61850" + "," + "ACTMain,GDE" + "," + "Event Viewer" + "," + objTools
                                   : "PST,Signal Monitoring,DRHToolPCM600,SMT,CommunicationManagmentTool,IedUmConfigurationTool,CMTFor61850" + "," + "ACTMain,GDE" + "," + "Event Viewer";
                }
                else
                {
                    // Every version not matched above also gets Event Viewer and
                    // XhmiEventFilteringTool. Example: 5.1 gets the base list, ACTMain, GDE, Event
                    // Viewer and XhmiEventFilteringTool, plus HwtMain in debug mode.
                    objTools = !string.IsNullOrEmpty(objTools)
                                   ? "PST,Signal Monitoring,DRHToolPCM600,SMT,CommunicationManagmentTool,IedUmConfigurationTool,CMTFor61850" + "," + "ACTMain,GDE" + "," + "Event Viewer" + "," + "XhmiEventFilteringTool" + "," + objTools
                                   : "PST,Signal Monitoring,DRHToolPCM600,SMT,CommunicationManagmentTool,IedUmConfigurationTool,CMTFor61850" + "," + "ACTMain,GDE" + "," + "Event Viewer" + "," + "XhmiEventFilteringTool";
                }

                // Updater is available if there is a greater IED version supported by selected Tiger
                if (ocvInfo.IEDVersion >= new Version(3, 0))
                {
                    // ICM is added only when any version info returned for this NSO has a higher
                    // IEDVersion than the IED's own, which means there is a version to update to.
                    var allVersionsInfos = ConPackUtilities.ConPackUtilities.GetAllOrderCodeVersionsInfo(nso);
                    
                    if (allVersionsInfos.Any(possibleOCVI => possibleOCVI.IEDVersion > ocvInfo.IEDVersion)) 
                    {
                        objTools = !string.IsNullOrEmpty(objTools)
                                       ? objTools + "," + "ICM"
                                       : "ICM";
                    }
                
                }
                // The comma-joined list is split into the tool names handed back to the caller.
                // Entries keep the order in which they were appended.
                return objTools.Split(',');

            }
            catch
            {
                new PCMToolMessage("Could not fetch PCM600 Tools to support", Category.Debug);
                // On any failure, such as missing version info, the full product list is returned
                // without HwtMain, ICM or the logical-node wizard, and a debug message is logged.
                return ("PST,Signal Monitoring,DRHToolPCM600,SMT,CommunicationManagmentTool,IedUmConfigurationTool,CMTFor61850" + "," +
                        "ACTMain,GDE" + "," + "Event Viewer" + "," + "XhmiEventFilteringTool").Split(',');
            }
        }

		/// <summary>
		/// Sets the BrowasableAttribute.
		/// </summary>
		private static void SetBrowsableAttribute(PropertySpec ps, bool yes)
		{
		    try
		    {
		        // Only the first BrowsableAttribute in the spec is replaced. A spec with no
		        // BrowsableAttribute is left unchanged and no attribute is added.
		        for (int ii = 0; ii < ps.Attributes.Length; ii++)
		        {
		            if (ps.Attributes[ii] is BrowsableAttribute)
		            {
		                ps.Attributes[ii] = yes ? BrowsableAttribute.Yes : BrowsableAttribute.No;
		                return;
		            }
		        }
		    }
		    catch (Exception except)
		    {
		        // Errors are logged at debug level only; the property keeps its previous
		        // visibility.
		        new PCMToolMessage("Error when setting attribute to Object Properties." + except.Message + except.StackTrace, Category.Debug);
		    }
		}

        /// <summary>
        /// Gets the directory where AD and device descriptions are located
        /// </summary>
        /// <param name="nso"></param>
        /// <returns></returns>
        private string GetDescriptionFileDirectory(IPCMNavigatorStructureObject nso)
        {
            // Resolves the Application Designs folder from the assembly of the IED's object type.
            // Example: for an assembly at R/A/B/x.dll it returns R/Application Designs. On any
            // failure before the combine, an empty string is returned and the error is logged.
            string locationPath = string.Empty;
            try
            {
                // Gets the location of the object type assembly
                assemblyLocation = nso.Kernel.GetObjectTypeDescriptorInstance(GetParentIEDNso(nso).PCMObjectType.Name).GetType().Assembly.Location;
                // Climbs from the assembly file to its folder's parent, then one level more when
                // that exists. The assemblyLocation field is overwritten along the way.
                DirectoryInfo frameDirectory = Directory.GetParent(assemblyLocation).Parent;
                if (frameDirectory != null)
                    if (frameDirectory.Parent != null) 
                        assemblyLocation = frameDirectory.Parent.FullName;

                // Gets the location of application design directory.
                locationPath = System.IO.Path.Combine(assemblyLocation, ApplicationDesignsPath);
            }
            catch (Exception e)
            {
                new PCMToolMessage("Error occured while fetching File Directory --" + e.Message, Category.Debug);
            }
            return locationPath;
        }

        private string GetThisDescriptionFileDirectory()
        {
            // Gives the same Application Designs folder, but found from this assembly through
            // GetConPackRootDirectory instead of from the IED's object type.
            string locationPath = GetConPackRootDirectory();
            string app_designsLocationPath = System.IO.Path.Combine(locationPath, ApplicationDesignsPath);
            return app_designsLocationPath;
        }

        private string GetConPackRootDirectory()
        {
            // Example: for this assembly in R/PCMFrame/Bin the root is R. When the parent folder
            // has any other name, the assembly's own folder is returned. On an exception the value
            // reached so far is returned, which may be empty.
            string locationPath = string.Empty;
            try
            {
                // Gets the location of Tiger.dll
                locationPath = System.IO.Path.GetDirectoryName(GetType().Assembly.Location);
                if (locationPath != null && String.Compare(Directory.GetParent(locationPath).Name, "PCMFrame", StringComparison.InvariantCultureIgnoreCase) == 0)
                {
                    DirectoryInfo conPackRoot = Directory.GetParent(locationPath).Parent;
                    // Gets the location of application design directory.
                    if (conPackRoot != null)
                        locationPath = conPackRoot.FullName;
                }
                
            }
            catch (Exception e)
            {
                new PCMToolMessage("Error occured while fetching *This* File Directory --" + e.Message, Category.Debug);
            }
            return locationPath;
        }



        /// <summary>
        /// Removes possible previous sub type from both AD _conf_ types, and deletes the lock files.
        /// </summary>
        private void RemoveOncePossiblePreviousSubTypeConfigurations()
        {
            // REU615 _conf_ within a newer configuration pack cause transaction managers to create 
            // sub typed xml Parameter lists, for parameter configurator's fast access properetries.
            // Multiple sub types will cause confusion -> in these cases we shall remove \\FIConPackImportedCID\\REU615\\ <subtype _confs_ .xml files.

            // REU615 _confs_ previously downloaded types
            string appDesignFolderPath =
                Path.Combine(Path.Combine(Path.Combine(kernel.PCMDataLocation, "FIConPackImportedCID"), "REU615"),
                                        ApplicationDesignsPath);

            // The cleanup runs only while the marker file exists in the imported Application
            // Designs folder under the kernel's data location. The marker is deleted when the
            // cleanup succeeds, so later starts return here.
            if (!File.Exists(Path.Combine(appDesignFolderPath, "upda2_0a.txt")))
                return;
            
            // Keys are version folder names. For a top-level folder whose lowercased name equals a
            // key, every file directly inside it is deleted; subfolders and folders with other
            // names are kept.
            Hashtable installation_filter = new Hashtable();
            // If a new version of connpack has been downloaded, some if -versions might no longer exist. 
            // Here we can remove uninstalled rev. files/folders.
            installation_filter.Add("1.0", new string[] { String.Empty});
            installation_filter.Add("2.0", new string[] { String.Empty });
            installation_filter.Add("3.0", new string[] { String.Empty });
            installation_filter.Add("4.0", new string[] { String.Empty });
            installation_filter.Add("4.1", new string[] { String.Empty });
            installation_filter.Add("5.0", new string[] { String.Empty });
            installation_filter.Add("5.1", new string[] { String.Empty });

            #region removes sub typed parameter xml files
            string[] dirs = Directory.GetDirectories(appDesignFolderPath,
                                                    "*",
                                                    SearchOption.TopDirectoryOnly);
            bool somethingNotDeleted = false;
            foreach (string dir in dirs)
            {
                // The folder name is the last path segment, lowercased before the lookup. The keys
                // hold only digits and dots, so case plays no part in the match.
                string[] chunks = dir.Split(Path.DirectorySeparatorChar);
                string lastFolderName = chunks[chunks.Length - 1].ToLowerInvariant();

                if (installation_filter.ContainsKey(lastFolderName))
                {
                    List<Regex> regexFileFilters = new List<Regex>();
                    string[] regexPatterns = (string[])installation_filter[lastFolderName];
                    foreach (string regexToMatchFiles in regexPatterns)
                    {
                        string pattern = "^" + Regex.Escape(regexToMatchFiles).
                            Replace("\\*", ".*").
                            Replace("\\?", ".?") + "$";
                        regexFileFilters.Add(new Regex(pattern));
                    }
                    // Files are deleted one at a time. A failure is remembered instead of stopping
                    // the loop, so the remaining files are still tried.
                    string[] file_paths = Directory.GetFiles(dir, "*", SearchOption.TopDirectoryOnly);
                    foreach (string current_file_path in file_paths)
                    {
                        try
                        {
                            File.Delete(current_file_path);
                        }
                        catch
                        {
                            somethingNotDeleted = true;
                        }
                    }
                }
            }
            // The marker is removed only when every delete succeeded, so a locked file makes the
            // whole cleanup run again at the next initialization. A failure to delete the marker
            // itself is ignored and has the same effect.
            if (!somethingNotDeleted)
            {
                // The hook was run only for once.
                try
                {
                    File.Delete(Path.Combine(appDesignFolderPath, "upda2_0a.txt"));
                }
                catch
                {
                    #region IGNORED: Could not delete upda2_0a.txt file

                    #endregion
                }
            }
            #endregion
        }
        /// <summary>
        /// Fetches the parent IED nso from a given cluster level nso.
        /// </summary>
        private IPCMNavigatorStructureObject GetParentIEDNso(IPCMNavigatorStructureObject selectedNso)
        {
            // Walks up from the given NSO until it reaches an IED. The NSO itself is returned when
            // it already is an IED. Null is returned when the walk runs out of parents or reaches
            // a substation object, or when any access throws.
            IPCMNavigatorStructureObject parentNso = selectedNso;
            try
            {
                while (parentNso.Dso.DataStructureObjectType != DataStructureObjectType.IED)
                {
                    parentNso = parentNso.GetParent();
                    if (parentNso == null || parentNso.Dso.DataStructureObjectType == DataStructureObjectType.SUBSTATION)
                    {
                        parentNso = null;
                        break;
                    }
                }
            }
            catch
            {
                parentNso = null;
            }

            return parentNso;
        }

        #region Type data related

        private void HandleTypeDataDictionaryMemoryUsage(IPCMNavigatorStructureObject thisNso)
        {
            // Keeps a use count per IED GUID and, when a new IED arrives, unloads the AD document
            // of another one, so documents of earlier IEDs do not pile up.
            IPCMNavigatorStructureObject iedNso_toLoad = GetParentIEDNso(thisNso);

            // Requires an NSO at or below an IED. A null result from GetParentIEDNso, or a
            // GuidValue that Guid.Parse cannot read, throws here.
            Guid iedGuid = Guid.Parse(iedNso_toLoad.Dso.GuidValue);

            // A GUID seen for the first time starts with a count of 1.
            if (!this.ht_ad_type_data.ContainsKey(iedGuid))
            {
                this.ht_ad_type_data.Add(iedGuid, 1);
            }

            // Example: with {A:3} stored, a call for B adds B:1. The table now holds two keys, the
            // scan picks A as the smallest count that is not B, unloads A's document and removes
            // A, leaving {B:1}. After this branch only the current IED remains in the table.
            if (this.ht_ad_type_data.Count > 1)
            {
                //A new Ied is added to the hashtable, we need to 
                //look for the least used one to remove
                IDictionaryEnumerator enumerator = this.ht_ad_type_data.GetEnumerator();
                string leastUsedKey = String.Empty;
                int counter = -1;
                while (enumerator.MoveNext())
                {
                    // counter == -1 lets the first non-current entry set the starting minimum. The
                    // inner check skips the current IED, so leastUsedKey is never the GUID just
                    // added.
                    if (int.Parse(enumerator.Value.ToString()) < counter || counter == -1)
                    {
                        if (enumerator.Key.ToString().ToLower() != iedGuid.ToString().ToLower())
                        {
                            counter = int.Parse(enumerator.Value.ToString());
                            leastUsedKey = enumerator.Key.ToString();
                        }
                    }
                }
                // A count above one means another key is in the table, so leastUsedKey has been
                // set by the scan before it is parsed here.
                Guid guidForUnload = new Guid(leastUsedKey);
                
                Unload_ad_documents(guidForUnload);

                this.ht_ad_type_data.Remove(guidForUnload);
            }
            else
            {
                #region Updates use count
                // With only the current IED in the table, its count is read, and the entry is
                // removed and added back with count + 1. Example: 1 becomes 2.
                IDictionaryEnumerator enumerator = this.ht_ad_type_data.GetEnumerator();
                int counter = 0;
                while (enumerator.MoveNext())
                {
                    if (enumerator.Key.ToString().ToLower() == iedGuid.ToString().ToLower())
                    {
                        counter = int.Parse(enumerator.Value.ToString());
                        break;
                    }
                }
                this.ht_ad_type_data.Remove(iedGuid);
                this.ht_ad_type_data.Add(iedGuid, counter + 1);
                #endregion
            }
        }

        #endregion


        #region Verb Handlers

        private void setSCLTechnicalKey_Click(object sender, PCMVerbEventArgs e)
        {

            DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.IEDNameSetter setNewTecKey = new IEDNameSetter();

            // The dialog is shown only when it initializes for this NSO; otherwise the verb does
            // nothing.
            bool initialized = setNewTecKey.Initialize(e.Nso, false);

            if (initialized)
            {
                setNewTecKey.StartPosition = FormStartPosition.CenterParent;

                DialogResult tecKeyChangeSuccess;

                // The dialog is shown again while it returns Retry. Abort and OK each show their
                // message and end the loop. Any other result ends it without a message.
                do
                {
                    tecKeyChangeSuccess = setNewTecKey.ShowDialog();

                    if (tecKeyChangeSuccess == DialogResult.Abort)
                        MessageBox.Show(ResourceMngr.GetString("setTechnicalKeyFailed"));

                    if (tecKeyChangeSuccess == DialogResult.OK)                        
                        MessageBox.Show(ResourceMngr.GetString("setTechnicalKeySucceeded"));

                } while (tecKeyChangeSuccess == DialogResult.Retry);
            }
        }


        
        /// <summary>
        /// Called when the configuration wizard verb of this object is pressed
        /// </summary>
        public void wizard_Click(object sender, PCMVerbEventArgs e)
        {
            // A new wizard is built on every call and replaces any earlier reference held in
            // configWizard.
            configWizard = new PCMConfigurationWizard.PCMConfigurationWizard(e.Nso)
                                {
                                    EnableNextButton = Crownwood.DotNetMagic.Controls.Status.Default,
                                    MinimizeBox = false,
                                    MaximizeBox = false,
                                    StartPosition = FormStartPosition.CenterParent,
                                    FormBorderStyle = FormBorderStyle.FixedToolWindow
                                };

            // Reading Handle forces the window handle to be created. BeginInvoke, used to show the
            // wizard, needs a created handle and throws without one.
            IntPtr windowHandle = configWizard.Handle;

            new PCMToolMessage("Got wizard window handle: " + configWizard.Handle.ToString(), Category.Debug);

            // activeWizNso is read later by the finish and close handlers, SupportedProtocols,
            // GetString and GetCommunicationEventDescriptions, so it is set before the wizard is
            // shown.
            activeWizNso = e.Nso;
            
            // DisposeConfigWizardObject in the finish handler detaches FormClosed. A wizard ended
            // with Finish therefore does not reach the delete in configWizard_FormClosed.
            configWizard.FinishClick += configWizard_FinishClick;
            
            // It is possible that during the creation, IED object becomes deleted, but the WizardVindow is shown later.
            // So an event regarding the WizardWindow destruction is attached. In the event handler (FormClosed) the IED
            // object becomes deleted after a verification that the object is still in a Plant Structure.

            configWizard.FormClosed += new FormClosedEventHandler(configWizard_FormClosed);
                      
            // This is PCM hack to update IED Type value in case the IED is inserted to cache when the configuration wizard is
            // already shown.
            if (activeWizNso.Dso.HasProperty("IEDType"))
                activeWizNso.Dso.SetPropertyValue("IEDType", activeWizNso.Dso.GetPropertyValue("IEDType"));

            // This method prevents wizard from focusing out from wizard window.
            configWizard.BeginInvoke(new InvokeDelegate(configWizard.ShowDialog));
		}

        private void configWizard_FinishClick(object sender, EventArgs e)
        {
            // The wizard is released first. That also detaches FormClosed, so closing the window
            // afterwards leaves the IED in place.
            DisposeConfigWizardObject();

            IPCMNavigatorStructure navigatorStructure = null;
            string tigerConfEx = "TIGER_CONFEX";
            string wizPropConfType = "ConfType";
            string confType = String.Empty;

            // Only a TIGER_CONFEX table whose ConfType is "Example" leads to removing the IED,
            // from the station structure when present there and from the active structure. Any
            // other non-empty or empty value just clears activeWizNso.
            if (activeWizNso.Dso.HasPropertyTable(tigerConfEx))
            {
                if (activeWizNso.Dso.HasProperty(wizPropConfType, tigerConfEx))
                {
                    confType = activeWizNso.Dso.GetPropertyValue(wizPropConfType, tigerConfEx).ToString();

                    if (!(String.IsNullOrEmpty(confType)))
                    {
                        #region This can be here now, since the actions are enabled only if kernel.DebugModeEnabled == false;
                        
                        // RE615
                        // Selections where "Example" is selected should be deleted, others NOT.
                        if (confType.Equals("Example"))
                        {
                            try
                            {
                                navigatorStructure = kernel.Navigator.GetStructure(DataStructureType.STATION);

                                if (navigatorStructure.GetObject(activeWizNso.Dso) != null)
                                {
                                    navigatorStructure.DeleteObject(navigatorStructure.GetObject(activeWizNso.Dso));
                                }
                                activeWizNso.Kernel.Navigator.ActiveStructure.DeleteObject(activeWizNso);
                                activeWizNso = null;
                            }
                            catch (Exception exep)
                            {
                                // A failed delete is reported with category Info, and activeWizNso
                                // keeps its value.
                                new PCMToolException(exep.Message, Category.Info);
                            }
                        }
                        else
                        {
                            activeWizNso = null;
                        }
                        #endregion
                    }
                    else
                    {
                        activeWizNso = null;
                    }
                }
            }
            else
            {
                //No implementation
                activeWizNso = null;
            }
        }

        private void DisposeConfigWizardObject()
        {
            // A second call does nothing, because configWizard is null after the first one.
            if (configWizard != null)
            {
                // Both handlers are detached before the control is disposed, so the released
                // wizard no longer calls back into this object.
                configWizard.FinishClick -= configWizard_FinishClick;
                configWizard.FormClosed -= configWizard_FormClosed;

                // Neccessary disposing handling for COM600 - Leave wizard during Load Configuration view and the dangling
                // PCM main form. When it tries to apply new parameter values, an exception happens. Because of the
                // InvokeRequired -thread, the PCMMainForm freezes in while (true)...
                if (configWizard.GetWizardControl() != null)
                {
                    configWizard.GetWizardControl().Dispose();
                }
                configWizard = null;
                // configWizardTiger is cleared too, so dispatchers created afterwards are no
                // longer connected to the wizard's progress bar.
                configWizardTiger = null;
            }
        }

        private void configWizard_FormClosed(object sender, FormClosedEventArgs e)
        {
            IPCMNavigatorStructure navigatorStructure = null;
            try
            {
                // Runs only when the window closes without Finish. When the kernel's product ID is
                // the frame product and debug mode is off, the IED that opened the wizard is
                // deleted from the station structure, if present, and from the active structure.
                // In other products or in debug mode it stays.
                if (activeWizNso != null)
                {
                    if (
                        String.Compare(kernel.ProductID, "PCM600", StringComparison.InvariantCultureIgnoreCase) == 0)
                    {
                        if (!activeWizNso.Kernel.DebugModeEnabled)
                        {
                            navigatorStructure = kernel.Navigator.GetStructure(DataStructureType.STATION);

                            if (navigatorStructure.GetObject(activeWizNso.Dso) != null)
                            {
                                navigatorStructure.DeleteObject(navigatorStructure.GetObject(activeWizNso.Dso));
                            }
                            activeWizNso.Kernel.Navigator.ActiveStructure.DeleteObject(activeWizNso);
                        }
                    }
                }
            }
            catch
            {
                // A failed delete is only reported as an Info message.
                new PCMToolMessage(ResourceMngr.GetString("canNotDeleteObject"), Category.Info);
            }
            finally
            {
                // The finally block releases the wizard and clears activeWizNso whether the delete
                // ran, was skipped or failed.
                DisposeConfigWizardObject();
                activeWizNso = null;
            }
        }

        private void configWizard_CancelClick(object sender, EventArgs e)
        {
            // Releases the wizard and, outside debug mode, deletes the IED from the active
            // structure. In debug mode activeWizNso stays set.
            DisposeConfigWizardObject();
            if (!activeWizNso.Kernel.DebugModeEnabled)
            {
                activeWizNso.Kernel.Navigator.ActiveStructure.DeleteObject(activeWizNso);
                activeWizNso = null;
            }
        }
        private void updateVerb_Click(object sender, PCMVerbEventArgs e)
        {
            // Constructing the update tool for the NSO is the whole action; the instance is not
            // kept in a field.
            var updater = new DRAVEVIO.FI.Tiger.UpdateTool.UpdateTool(e.Nso);
        }

        #region PCMKernel verb Event handlers.CDS, ParamData and ProjectDataServer

        private void pds_CloseProjectPostEvent(object sender, DRAVEVIO.PCM.Data.Events.ProjectClosedPostEventArgs e)
        {
            // Undoes the subscriptions made in pds_OpenProjectPostEvent, looking the services up
            // by the same names. This stops the handlers from being attached twice when a project
            // is reopened.
            var cds = kernel.GetServiceTool("ConfigurationDataServer") as IPCMConfigurationDataServer;
            if (cds != null)
            {
                cds.CDSResyncControlsEvent -= Tiger_CDSResyncControlsEvent;
            }

            var pads = kernel.GetServiceTool("ParameterDataServer") as IParameterDataServer;
            if (pads != null)
            {
                pads.editedParameterChanged -= paDS_editedParameterChanged;
            }

            // Open fault record and load profile windows are closed. Their FormClosed handlers
            // then dispose them and reset the fields to null.
            if (fault != null)
            {
                fault.Close();
            }

            if (_loadProfileTool != null)
            {
                _loadProfileTool.Close();
            }

            
        }
        

        private void pds_OpenProjectPostEvent(DRAVEVIO.PCM.Data.Events.ProjectOpenedPostEventArgs e)
        {
            // Subscribes to CDS resync and edited-parameter events for the opened project. A
            // service that is missing at open time is skipped, and its handler stays detached
            // until the next open.
            var cds = kernel.GetServiceTool("ConfigurationDataServer") as IPCMConfigurationDataServer;
            if (cds != null)
            {
                cds.CDSResyncControlsEvent += Tiger_CDSResyncControlsEvent;
            }

            var pads = kernel.GetServiceTool("ParameterDataServer") as IParameterDataServer;
            if (pads != null)
            {
                pads.editedParameterChanged += paDS_editedParameterChanged;
            }
            
        }
        /// <summary>
        /// Pull newest information from IED (expect when nativeName is NOT linked to a common source)
        /// and put the value to all "linked" nativeName + targetNso - pairs.
        /// </summary>
        /// <param name="nativeName"></param>
        /// <param name="nso"></param>
        /// <param name="oldValue"></param>
        /// <param name="newValue"></param>
        /// <param name="userName"></param>
        /// <param name="computerName"></param>
        private void paDS_editedParameterChanged(string nativeName, IPCMNavigatorStructureObject nso, object oldValue, object newValue,
                               string userName, string computerName)
        {
            try
            {
                // Edits are propagated only for NSOs under an IED and only when the parameter data
                // server is available.
                IPCMNavigatorStructureObject iedNso = GetParentIEDNso(nso);
                if (iedNso == null)
                    return;

                var pads = iedNso.Kernel.GetServiceTool("ParameterDataServer") as IParameterDataServer;
                if (pads == null)
                    return;

                var connPackUtilities = new ConPackUtilities.ConPackUtilities();
                // The map goes from a source native name to the list of native names that mirror
                // its value.
                Dictionary<string, List<string>> sourceSignals = connPackUtilities.GetSourceSignalsListFromPDS(iedNso);
                
                if (sourceSignals != null && sourceSignals.Count > 0 && sourceSignals.ContainsKey(nativeName))
                {
                    // The handler detaches itself while it writes the mirrored values, so each
                    // ped.SetValue does not call back into this method. The finally block
                    // reattaches it even when a write throws.
                    pads.editedParameterChanged -= paDS_editedParameterChanged;
                    try
                    {
                        foreach (string targetNativeName in sourceSignals[nativeName])
                        {
                            // Each target is searched from the edited NSO's parent upward until an
                            // edited parameter is found or a bay or IED group is reached. Example:
                            // for an edit two levels below the IED, the parent is tried first,
                            // then the IED, and the search stops at the bay.
                            IPCMNavigatorStructureObject nextParentIednso = nso.GetParent();
                            IEditedParameter ped = null;
                            while (ped == null && nextParentIednso.Dso.DataStructureObjectType != DataStructureObjectType.BAY &&
                                   nextParentIednso.Dso.DataStructureObjectType != DataStructureObjectType.IEDGROUP)
                            {
                                ped = pads.GetEditedParameter(nextParentIednso, targetNativeName, true);
                                if (ped == null)
                                    nextParentIednso = nextParentIednso.GetParent();
                            }
                            // A target with no edited parameter on the way up is skipped silently.
                            if (ped != null)
                            {
                                ped.SetValue(newValue);
                            }
                        }
                    }
                    finally
                    {
                        pads.editedParameterChanged += paDS_editedParameterChanged;
                    }
                }
            }
            catch
            {
                // Any error is logged as Info with the source name, and the targets after the
                // failing one are not processed.
                new PCMToolMessage("Error occured while setting the source signal \"" + nativeName + "\"", Category.Info);
            }
        }
        
        private void Tiger_CDSResyncControlsEvent(IPCMTool originatorTool, Guid rootObjectId)
        {
            bool updated = false;
            IPCMNavigatorStructureObject iedNso = null;
            bool typeIsTiger = false;

            try
            {

                // Only resyncs started by a tool whose name contains ACT or ICM are handled. Other
                // tools, or a null originator, are ignored.
                if (originatorTool != null && (originatorTool.Name.Contains("ACT") || originatorTool.Name.Contains("ICM")))
                {
                    IPCMNavigatorStructure structure = kernel.Navigator.GetStructure(DataStructureType.SUBSTATION);
                    if (structure != null)
                    {
                        // The root object ID is looked up in the substation structure. An unknown
                        // ID leaves iedNso null and nothing happens.
                        iedNso = structure.GetObject(rootObjectId);
                    }
                    if (iedNso != null)
                    {
                        if (iedNso.Dso != null && iedNso.Dso.HasProperty("IEDType"))
                        {
                            object iedTypeValue = iedNso.Dso.GetPropertyValue("IEDType");
                            // The IED is handled only when its IEDType matches a name of the
                            // descriptor's type enum, ignoring case, so IEDs of other object types
                            // are left alone.
                            foreach (string iedTypeName in Enum.GetNames(GetDescriptor().GetTypeEnum()))
                            {
                                if (iedTypeName.ToUpperInvariant().Equals(iedTypeValue.ToString().ToUpperInvariant()))
                                {
                                    typeIsTiger = true;
                                    break;
                                }
                            }
                            if (typeIsTiger)
                            {
                                ConPackUtilities.ConPackUtilities connPackUtilities =
                                    new ConPackUtilities.ConPackUtilities();
                                OrderCodeVersionInfo ocvi = ConPackUtilities.ConPackUtilities.GetOrderCodeVersionInfo(iedNso);
                                // Functions are synchronized first. Then, when the configuration
                                // is supported, the AET is calculated: CalculateAET for IED
                                // versions below 6.1, CalculateAET_v2 from 6.1 on. Example: 6.0
                                // uses the first and 6.1 the second.
                                updated = connPackUtilities.SynchronizeFunctions(iedNso);
                                // Calculate AET only for selected ConnPack revisions
                                if (CheckConfiguration.IsSupported(iedNso))
                                {
                                    if (ocvi.IEDVersion < new Version(6,1))
                                    {
                                        updated = CheckConfiguration.CalculateAET(iedNso);
                                    }
                                    else
                                    {
                                        updated = CheckConfiguration.CalculateAET_v2(iedNso);   
                                    }
                                } 
                            }
                        }
                    } 
                }
            }
            catch (Exception except)
            {
                // Errors are reported twice: a generic Info message and the exception text at
                // debug level.
                new PCMToolMessage("Error occured while updating plant structure", Category.Info);
                new PCMToolMessage(except.Message, Category.Debug);
            }
        }


        #endregion

        #region PCM Tool Verb Handlers
        private void typeDataImporter_Click(object sender, PCMVerbEventArgs e)
        {
            DialogResult dlgResult = DialogResult.Cancel;
            string filePath = string.Empty;

            ConPackUtilities.ConPackUtilities cpu = new ConPackUtilities.ConPackUtilities();

            // Debug-only verb. Cancelling the first prompt returns at once. Cancelling the file
            // dialog leaves filePath empty, which File.Exists rejects with the invalid-file
            // message.
            dlgResult = MessageBox.Show("Please give the new type data xml file.", "Insert new type data", MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk);
            if (dlgResult == DialogResult.OK)
            {
                OpenFileDialog ofd = new OpenFileDialog()
                                     {
                                         CheckFileExists = true,
                                         CheckPathExists = true,
                                         Title = "New Type Data",
                                         Filter = "Tiger type data files (*.xml)|*.xml"
                                     };

                if (ofd.ShowDialog() == DialogResult.OK)
                {
                    filePath = ofd.FileName;
                }
            }
            else
            {
                return;
            }

            if (!File.Exists(filePath))
            {
                MessageBox.Show("Invalid file :(");
            }
            else
            {

                string copyTo = string.Empty;
                // The default connection pack version is used when the IED has no version info
                // yet; the lookup failure is ignored.
                string connpackVersion = ProductPropertyDescriptorLoader.DefaultConnPackVersion();
                try
                {
                    OrderCodeVersionInfo ocvi = ConPackUtilities.ConPackUtilities.GetOrderCodeVersionInfo(e.Nso);
                    connpackVersion = ocvi.ConPack_Version;
                }
                catch
                {
                }

                // The chosen file is copied four times, as {guid}_{substation caption}_newAD.xml
                // and _newDevice.xml, each into the versioned folder and into the Application
                // Designs folder itself. Only the versioned copies are registered as the AD and
                // device paths before the type data is reloaded.
                copyTo = Path.Combine(Path.Combine(GetDescriptionFileDirectory(e.Nso), connpackVersion),
                                        e.Nso.GuidValue + "_" +
                                        ConPackUtilities.ConPackUtilities.GetParentNso(e.Nso,
                                        DataStructureObjectType.SUBSTATION).Caption + "_newAD.xml");

                // Copies overwrite files with the same name left by an earlier import.
                File.Copy(filePath, copyTo, true);
                ConPackUtilities.ConPackUtilities.SetADFilePath(e.Nso, copyTo);

                copyTo = Path.Combine(GetDescriptionFileDirectory(e.Nso),
                                        e.Nso.GuidValue + "_" +
                                        ConPackUtilities.ConPackUtilities.GetParentNso(e.Nso, DataStructureObjectType.SUBSTATION).Caption + "_newAD.xml");

                File.Copy(filePath, copyTo, true);

                copyTo = Path.Combine(Path.Combine(GetDescriptionFileDirectory(e.Nso), connpackVersion),
                                        e.Nso.GuidValue + "_" +
                                        ConPackUtilities.ConPackUtilities.GetParentNso(e.Nso,
                                        DataStructureObjectType.SUBSTATION).Caption + "_newDevice.xml");

                File.Copy(filePath, copyTo, true);
                ConPackUtilities.ConPackUtilities.SetDeviceFilePath(e.Nso, copyTo);

                copyTo = Path.Combine(GetDescriptionFileDirectory(e.Nso),
                                        e.Nso.GuidValue + "_" +
                                        ConPackUtilities.ConPackUtilities.GetParentNso(e.Nso, DataStructureObjectType.SUBSTATION).Caption + "_newDevice.xml");


                File.Copy(filePath, copyTo, true);
                ConPackUtilities.ConPackUtilities.ReloadTypeData(e.Nso);

                // The station structure is completed so the IED can be inserted. The root's first
                // child is used as the computer node, its first child as the OPC server, and the
                // first IEC 61850 subnetwork under that; each is created when missing.
                var actNs = e.Nso.Kernel.Navigator.GetStructure(DataStructureType.STATION);
                var rootNso = actNs.GetRoot();
                
                IPCMNavigatorStructureObject computerNodeNso;
                if (rootNso.GetAllNodesOnObject() != null && rootNso.GetAllNodesOnObject().Length > 0)
                {
                    computerNodeNso = rootNso.GetAllNodesOnObject()[0];
                }
                else
                {
                    computerNodeNso = actNs.CreateObject(rootNso, "PCM Computer Node");
                }

                IPCMNavigatorStructureObject opcServerNso;
                if (computerNodeNso.GetAllNodesOnObject() != null && computerNodeNso.GetAllNodesOnObject().Length > 0)
                {
                    opcServerNso = computerNodeNso.GetAllNodesOnObject()[0];
                }
                else
                {
                    opcServerNso = actNs.CreateObject(computerNodeNso, "IEC61850 OPC Server");
                }

                IPCMNavigatorStructureObject iec61850subNw = null;
                if (opcServerNso.GetAllNodesOnObject() != null && opcServerNso.GetAllNodesOnObject().Length > 0)
                {
                    foreach (IPCMNavigatorStructureObject t in opcServerNso.GetAllNodesOnObject())
                    {
                        if (t.Dso.DataStructureObjectType == DataStructureObjectType.IED61850SUBNETWORK)
                        {
                            iec61850subNw = t;
                            break;
                        }
                    }
                    if (iec61850subNw == null)
                    {
                        iec61850subNw = actNs.CreateObject(opcServerNso, "IEC61850 Subnetwork");
                    }
                }
                else
                {
                    iec61850subNw = actNs.CreateObject(opcServerNso, "IEC61850 Subnetwork");
                }
                // The IED is inserted under the subnetwork found or created above.
                actNs.InsertObject(e.Nso, iec61850subNw);



                // Fixed product type and order code values are written. Version info is then
                // looked up with the "B" argument and supplies IEDVersion, with the property spec
                // created first when the IED has none.
                e.Nso.Dso.SetPropertyValue("ProductTypeCode", "XXX");
                e.Nso.Dso.SetPropertyValue("OrderCode", "XXXXXXXXXXXXXXXXXB");

                OrderCodeVersionInfo ocvi_b = ConPackUtilities.ConPackUtilities.GetOrderCodeVersionInfo(e.Nso, "B");
                if (ocvi_b != null)
                {
                    if (!e.Nso.Dso.HasProperty("IEDVersion"))
                        e.Nso.Dso.CreatePropertySpec(new PropertySpec("IEDVersion", typeof (string)));
                    e.Nso.Dso.SetPropertyValue("IEDVersion", ocvi_b.IED_Version);
                }

                dlgResult = MessageBox.Show("New typedata is set.\nWant to create some instances of IO?",
                                            "Create HW Modules",
                                            MessageBoxButtons.YesNo,
                                            MessageBoxIcon.Asterisk);

                // Optionally creates hardware module instances for four fixed logical-device names
                // and stores the CDS; success or failure is shown in a message box.
                if (dlgResult == DialogResult.Yes)
                {

                    List<string> LD_names = new List<string>
                                            {
                                                "LD0.XGGIO120",
                                                "LD0.LEDGGIO1",
                                                "LD0.XGGIO100",
                                                "LD0.XGGIO110"
                                            };

                    try
                    {
                        cpu.CreateHWModules(e.Nso, LD_names, "REU615", "Large");
                        cpu.StoreCDS(e.Nso);
                        MessageBox.Show("Success :)");
                    }
                    catch (Exception exp)
                    {
                        MessageBox.Show("Failure :(\n"+exp.Message);
                    }
                }
            }
        }


        private void gdeReadTest_Click(object sender, PCMVerbEventArgs e)
        {

            // Debug-only test. The satellite SLD list stays empty unless the device is online.
            List<string> satelliteSldFiles = new List<string>();

            CommunicationHelper communicationHelper = new CommunicationHelper(e.Nso);
            
            try
            {
                ConPackUtilities.ConPackUtilities cpu = new ConPackUtilities.ConPackUtilities();
                IPCMConfigurationDataServer cds = (IPCMConfigurationDataServer)e.Nso.Kernel.GetServiceTool("ConfigurationDataServer");
                DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData.IIED iedCachedInstance = cds.GetRootIEDObject(e.Nso);
                // The AD file is the default SLD source. A .gz file picked in the dialog replaces
                // it after decompression.
                string sldPath = ConPackUtilities.ConPackUtilities.GetADFilePath(e.Nso);
                
                System.Windows.Forms.OpenFileDialog openFileDialogForTheIED =
                    new System.Windows.Forms.OpenFileDialog
                    {
                        InitialDirectory = "C:\\PCMDataBases\\FIConPackImportedCID",
                        Title = "Open TPC relay file to write SLD to",
                        Filter = "gz files (*.gz)|*.gz|All files (*.*)|*.*",
                        FilterIndex = 1,
                        RestoreDirectory = true
                    };

                if (openFileDialogForTheIED.ShowDialog() == DialogResult.OK)
                {
                    sldPath = openFileDialogForTheIED.FileName;
                    string decompressedPath;
                    bool decompressed = ConPackUtilities.ConPackUtilities.GZipDecompress(sldPath, out decompressedPath);
                    if (decompressed) {
                        sldPath = decompressedPath;
                    } else {
                        // When decompression fails a warning is shown, and sldPath stays the .gz
                        // path, which is then read as it is.
                        System.Windows.Forms.MessageBox.Show("Can't unzip file: " + openFileDialogForTheIED.FileName + ".", "Invalid .gz file", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }
                }


                // Comparing with true treats anything but a true result as offline.
                bool deviceOnline = communicationHelper.IsDeviceOnline(e.Nso, CommunicationHelper.CommunicationProtocol.IEC61850) == true;
                // Satellite SLD files are read from the device through the same communication
                // helper that checked it.
                if (deviceOnline)
                    satelliteSldFiles = cpu.ReadSatelliteSldFiles(e.Nso, ref communicationHelper, "ADMINISTRATOR", "PASSWORD_PLACEHOLDER");

                // The display configuration is read from the chosen file into the cached IED's
                // LHMI display. Any error is shown in a message box.
                cpu.ReadDisplayConfigurationFromFile(e.Nso, iedCachedInstance.LHMIDisplay, iedCachedInstance, sldPath, false, satelliteSldFiles);
			}
            catch (Exception exp)
            {
                MessageBox.Show(exp.Message);
            }
        }


        private void gdeWriteTest_Click(object sender, PCMVerbEventArgs e)
        {
            try
            {
                ConPackUtilities.ConPackUtilities cpu = new ConPackUtilities.ConPackUtilities();
                IPCMConfigurationDataServer cds = (IPCMConfigurationDataServer)e.Nso.Kernel.GetServiceTool("ConfigurationDataServer");
                DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData.IIED iedCachedInstance = cds.GetRootIEDObject(e.Nso);

                // Writes the cached IED's LHMI display configuration to the device. Errors are
                // shown in a message box instead of being rethrown.
                cpu.DoWriteDisplayConfigurationToIED(e.Nso, iedCachedInstance.LHMIDisplay, iedCachedInstance, true);
			}
            catch (Exception exp)
            {
                MessageBox.Show(exp.Message);
            }
        }

        private void act_layout_load_Click(object sender, PCMVerbEventArgs e)
        {
            try
            {
                var cds = (IPCMConfigurationDataServer) e.Nso.Kernel.GetServiceTool("ConfigurationDataServer");
                // The order number object is a static on ConPackUtilities. It is built only on
                // first use, from the first NSO that reaches here, with product types, type code
                // document, options and order code set in that order; later calls reuse it.
                if (ConPackUtilities.ConPackUtilities.OrderNumber == null)
                {
                    ConPackUtilities.ConPackUtilities.OrderNumber = new OrderNumber();
                    ConPackUtilities.ConPackUtilities.OrderNumber.Init_ProductTypes(e.Nso);
                    ConPackUtilities.ConPackUtilities.OrderNumber.Xml_LoadProductTypeCodesDoc(e.Nso);
                    ConPackUtilities.ConPackUtilities.OrderNumber.InitOptions(e.Nso);
                    ConPackUtilities.ConPackUtilities.OrderNumber.Set(e.Nso.Dso.GetPropertyValue("OrderCode").ToString());
                }
                OptionSetConfiguration optionSetConfiguration =
                    ConPackUtilities.ConPackUtilities.OrderNumber.GetConfiguration_of_OrderCode(e.Nso,
                                                                                ConPackUtilities.ConPackUtilities.
                                                                                       OrderNumber.Get());
                // The layout path is the description folder, then the connection pack version,
                // then the layout file of the current order code's option set.
                string layoutPath = Path.Combine(Path.Combine(ConPackUtilities.ConPackUtilities.GetDescriptionFileDirectory(e.Nso),ConPackUtilities.ConPackUtilities.GetOrderCodeVersionInfo(e.Nso).ConPack_Version), optionSetConfiguration.LayoutFile);
                var of = new OpenFileDialog()
                            {
                                Title = "Load ACT layout file",
                                InitialDirectory = Path.GetDirectoryName(layoutPath)
                            };

                // An existing layout file is preselected in the dialog; otherwise the dialog opens
                // in its folder without a file name.
                if (File.Exists(layoutPath))
                    of.FileName = layoutPath;
                else
                    of.FilterIndex = 0;
                
                if (of.ShowDialog() == DialogResult.OK)
                {
                    // The chosen file is read into the IED by ACTLayoutReader.
                    ACTLayoutReader layoutReader = new ACTLayoutReader(e.Nso);
                    layoutReader.ReadACTLayout(of.FileName);
                }
            }
            catch (Exception exp)
            {
                MessageBox.Show(exp.Message);
            }
        }

        private void act_layout_save_Click(object sender, PCMVerbEventArgs e)
        {
            try{
                var cds = (IPCMConfigurationDataServer) e.Nso.Kernel.GetServiceTool("ConfigurationDataServer");
                OptionSetConfiguration optionSetConfiguration=null;
                if (ConPackUtilities.ConPackUtilities.OrderNumber == null)
                {
                    ConPackUtilities.ConPackUtilities.OrderNumber = new OrderNumber();
                    ConPackUtilities.ConPackUtilities.OrderNumber.Init_ProductTypes(e.Nso);
                    ConPackUtilities.ConPackUtilities.OrderNumber.Xml_LoadProductTypeCodesDoc(e.Nso);
                    ConPackUtilities.ConPackUtilities.OrderNumber.InitOptions(e.Nso);
                    ConPackUtilities.ConPackUtilities.OrderNumber.Set(e.Nso.Dso.GetPropertyValue("OrderCode").ToString());
                }
                optionSetConfiguration =
                    ConPackUtilities.ConPackUtilities.OrderNumber.GetConfiguration_of_OrderCode(e.Nso,ConPackUtilities.ConPackUtilities.OrderNumber.Get());

                // Same path as the load verb with "_saved.xml" appended. Example: Layout.xml
                // becomes Layout.xml_saved.xml, so a save never preselects or overwrites the
                // original layout file by default.
                string layoutPath = Path.Combine(Path.Combine(ConPackUtilities.ConPackUtilities.GetDescriptionFileDirectory(e.Nso), ConPackUtilities.ConPackUtilities.GetOrderCodeVersionInfo(e.Nso).ConPack_Version), optionSetConfiguration.LayoutFile) + "_saved.xml";
                var sf = new SaveFileDialog()
                         {
                             Title = "Save ACT layout file",
                             InitialDirectory = Path.GetDirectoryName(layoutPath)
                         };

                if (File.Exists(layoutPath))
                    sf.FileName = layoutPath;
                else
                    sf.FilterIndex = 0;
                
                if (sf.ShowDialog() == DialogResult.OK)
                {
                    // ACTLayoutWriter writes the IED's current ACT layout to the chosen file.
                    ACTLayoutWriter layoutWriter = new ACTLayoutWriter(e.Nso);
                    layoutWriter.WriteACTLayout(sf.FileName);
                }
            }
            catch (Exception exp)
            {
                MessageBox.Show(exp.Message);
            }
        }
        #endregion

        #region PCM Fault Record verb handlers

        private void faultVerb_Click(object sender, PCMVerbEventArgs e)
        {
            // Paths are recomputed on every click but are passed to the window only when a new one
            // is created.
            OrderCodeVersionInfo ocvi = ConPackUtilities.ConPackUtilities.GetOrderCodeVersionInfo(e.Nso);
            assemblyLocation = System.IO.Path.GetDirectoryName(GetType().Assembly.Location);
            // The root is two levels above the assembly's folder, as for the icon.
            assemblyLocation = Directory.GetParent(assemblyLocation).Parent.FullName;
            completeFileLocation = System.IO.Path.Combine(System.IO.Path.Combine(assemblyLocation, ApplicationDesignsPath), ocvi.ConPack_Version);
            // The language folder is Language Support/{language}/{standard} under the versioned
            // Application Designs folder, falling back to EN/IEC when missing.
            languageFileLocation = Path.Combine(Path.Combine(Path.Combine(completeFileLocation, "Language Support"), ConPackUtilities.ConPackUtilities.GetLanguage(e.Nso)), ConPackUtilities.ConPackUtilities.GetStandard(e.Nso));

            if (!Directory.Exists(languageFileLocation))
            {
                languageFileLocation = Path.Combine(Path.Combine(Path.Combine(completeFileLocation, "Language Support"), "EN"), "IEC");
            }

            // Only one fault record window exists at a time. A later click brings the same window
            // forward, even for another IED.
            if (fault == null)
            {
                fault = new DRAVEVIO.FI.FaultRecordTool.faultForm1(e.Nso, completeFileLocation, languageFileLocation);
                fault.Show();
                fault.FormClosed += fault_FormClosed;

                
            }

            // Restore window if it shown as minimized
            if (fault.WindowState == FormWindowState.Minimized)
            {
                fault.WindowState = FormWindowState.Normal;
            }
            // Focus to FaultRecordTool and it will be shown in front of PCM600.
            fault.Focus();
        }

        void fault_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Detaching and disposing here lets the next click build a new window instead of
            // reaching a closed one.
            if (fault != null)
            {
                fault.FormClosed -= fault_FormClosed;
                fault.Dispose();
            }
            fault = null;
        }

        #endregion

       
        #endregion

        #region PCM Load Profile verb handlers
        #region loadProfileRecordsVerb_Click()
        /// <summary>
        /// This function called internally when the kernel requests the tool to show the tool window from the PCM600 plant structure menu
        /// </summary>
        ///
        /// <param name="sender">
        /// The object which contains reference to the IPCM600ObjectVerbEventArgs
        /// </param>
        ///
        /// <param name="e">
        /// Reference to Containing IEDObject (IPCMNavigatorStructureObject), is also used to determine if this is a load profile object
        /// </param>
        ///
        private void loadProfileRecordsVerb_Click(object sender, PCMVerbEventArgs e)
        {
            // Check if LPRMain tool view is already open and set focus to it if it is OK.
            if (_loadProfileTool == null)
            {
                // Created on first use for the clicked NSO. Later clicks reuse this window even
                // when another IED is clicked.
                _loadProfileTool = new DRAVEVIO.FI.LoadProfileTool.LPRMain(e.Nso);
                _loadProfileTool.Show();
                _loadProfileTool.FormClosed += loadProfileTool_FormClosed;
            }
            
            // Restore window if it shown as minimized
            if (_loadProfileTool.WindowState == FormWindowState.Minimized)
            {
                _loadProfileTool.WindowState = FormWindowState.Normal;
            }
            // Focus to LPRMain and it will be shown in front of PCM600.
            _loadProfileTool.Focus();
        }
        #endregion
        #region loadProfileTool_FormClosed()
        /// <summary>
        /// To handle a request to delete the LPR window.
        /// -Dispose the LoadProfileTool
        /// - set the object to null
        /// </summary>
        ///
        /// <param name="sender">
        /// Not used.
        /// </param>
        ///
        /// <param name="e">
        /// Not used.
        /// </param>
        ///
        void loadProfileTool_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Detaching and disposing here lets the next click build a new window.
            if (_loadProfileTool != null)
            {
                _loadProfileTool.FormClosed -= loadProfileTool_FormClosed;
                _loadProfileTool.Dispose();
            }
            _loadProfileTool = null;
        }
        #endregion
        #endregion
        
        #region IPCMParameterDataServerBroker Members

        public IPCMParameterDispatcher GetParameterDispatcher(IPCMNavigatorStructureObject nso)
		{
            // A new dispatcher is created on every call and bound to the given NSO.
            return new ParameterDispatcher.ParameterDispatcher(nso);
		}

        #endregion

        #region IPCMParameterTypeDataBroker Members

        public IParameterTypeData[] GetParameters(IPCMNavigatorStructureObject nso)
        {
            // Parameter type data is built by the factory with the flag set to true;
            // GetParametersForLNs uses false.
            IParameterTypeData[] parameters = ParameterDispatcher.ParameterReader.ParameterFactory.ParameterFactory.CreateParameterTypeData(nso, true);
            return parameters;
        }

        #endregion

        #region IPCMParameterTypeDataBroker Members


        /// <summary>
        /// Tells whether the given native name holds an IP address.
        /// </summary>
        /// <returns>True for IP address parameters</returns>
        public virtual bool IsIPAddress(string nativeName, bool isSclEdition2)
        {
            // Names are matched exactly, case included. Edition 2 uses the setVal names under
            // LLN0, and edition 1 the NamPlt names. Example: LD0.LLN0.NamPlt.eIp counts as an
            // address only when isSclEdition2 is false.
            if (isSclEdition2)
            {
                switch (nativeName)
                {
                    case "LD0.LLN0.IPAddr.setVal":
                        return true;
                    case "LD0.LLN0.IPAddrSubNtw.setVal":
                        return true;
                    case "LD0.LLN0.IPAddrFrt.setVal":
                        return true;
                    case "LD0.LLN0.IPAddrSNTP1.setVal":
                        return true;
                    case "LD0.LLN0.IPAddrSNTP2.setVal":
                        return true;
                    case "LD0.LLN0.IPAddrGtw.setVal":
                        return true;
                    default:
                        return false;
                }
            }
            switch (nativeName)
            {
                case "LD0.LLN0.NamPlt.eIp":
                    return true;
                case "LD0.LLN0.NamPlt.eIpSubNet":
                    return true;
                case "LD0.LLN0.NamPlt.eIpFront":
                    return true;
                case "LD0.LLN0.NamPlt.eIpSNTPpri":
                    return true;
                case "LD0.LLN0.NamPlt.eIpSNTPsec":
                    return true;
                case "LD0.LLN0.NamPlt.eIpGateWay":
                    return true;
                default:
                    return false;
            }
        }

        #endregion

        #region IPCMMenuForCommunicationBroker Members

        public DRAVEVIO.PCM.PCMInterfaces.Data.ParameterDataServer.IParameterMenu GetMenu(IPCMNavigatorStructureObject nso)
        {
            // Builds the parameter menu with the flag set to true, the same call as
            // GetLanguageMappedMenusForLNs without the resource folder.
            IParameterMenu menu = ParameterDispatcher.ParameterReader.ParameterFactory.ParameterFactory.CreateParameterMenu(nso, true);
            return menu;
        }

        #endregion

        #region IPCMParameterForCommunicationBroker Members

        /// <summary>
        /// Gets supported protocols and ports.
        /// </summary>
        [Browsable(false)]
        public PCMProtocolDefinition_v2[] SupportedProtocols
        {
            get
            {
                // The port parameter names are fetched for the selected IED, or for the IED of the active wizard.
                IPCMNavigatorStructureObject nso = kernel.Navigator.ActiveStructure.SelectedObject;
                // An open wizard takes precedence, so the ports are resolved for the IED being
                // configured rather than for the current selection.
                if (activeWizNso != null) { nso = activeWizNso; }
                // Port parameter names are always taken from the SCL edition 1 name set.
                var parameterNamesTiger = ConPackUtilities.Utils.ParameterNamesFactory.GetParameterNamesInstance(nso, ConPackUtilities.Utils.SclEdition.Of.ED1);
                // Two IEC 61850 ports are declared, front and rear, each with a default address
                // and the port parameter name from the edition 1 name set.
                List<PCMCommunicationPortDefinition_v2> iec61850ports =
                    new List<PCMCommunicationPortDefinition_v2>()
                        {
                            new PCMIEC61850CommunicationPortDefinition_v2(
                                Dyn_TigerObject.frontPort, true, "192.168.0.254", true, Dyn_TigerObject.frontPort, true, parameterNamesTiger.FrontPort),
                            new PCMIEC61850CommunicationPortDefinition_v2( 
                                Dyn_TigerObject.rearPort1, false, "192.168.2.10", true, Dyn_TigerObject.rearPort1, false, parameterNamesTiger.RearPort)
                        };

                // One protocol definition, IEC61850, is built from those two ports and returned as
                // a single-element array.
                PCMProtocolDefinition_v2 iec61850com = new PCMProtocolDefinition_v2(
                    "IEC61850",
                    100,
                    "V203",
                    FileTransferType.PXCStandard,
                    ParameterAccessType.OPCStandard,
                    iec61850ports.ToArray(),
                    true,
                    PCMProtocolDefinition_v2.MainPhaseEnum.MainPhase
                    );
                return new PCMProtocolDefinition_v2[] { iec61850com };
            }
        }
        #endregion

        #region IDisposable Members

        public void Dispose()
        {
            // Temporary SCL folders are deleted and all cached AD documents dropped.
            // Unload_ad_documents(null) sets the document dictionary to null;
            // GetCachedApplicationDesignDocument recreates it if this object is used again.
            kernel = null;
            DeleteSCLDispatcherTempFiles();
            Unload_ad_documents(null);
            _resourcesManagerProvider.Dispose();
            // The parameter cache is disposed only when one was created.
            if (_parameterCache != null)
            {
                _parameterCache.Dispose();
                _parameterCache = null;
            }
        }

        #endregion

        #region IPCMCommonBroker Members

        public bool AcceptChildDelete(IPCMNavigatorStructureObject nso)
        {
            // Children may be deleted and renamed but not moved or copied.
            return true;
        }

        public bool AcceptChildCaptionChange(IPCMNavigatorStructureObject nso)
        {
            return true;
        }

        public bool AcceptChildMove(IPCMNavigatorStructureObject nso)
        {
            return false;
        }

        public bool AcceptChildCopy(IPCMNavigatorStructureObject nso)
        {
            return false;
        }

        #endregion

        #region IPCMParameterDispatcherInterfaceVersionBroker Members

        /// <summary>
        /// Get supported interface version information
        /// </summary>
        /// <returns>Used interface version</returns>
        public IPCMParameterDispatcherInterfaceVersion GetSelectedIPCMParameterDispatcherInterfaceVersion()
        {
            return IPCMParameterDispatcherInterfaceVersion.V1_1;
        }

        #endregion

        #region IPropertyDescriptorBroker Members

        /// <summary>
        /// Shows only the revision properties that match the IED type.
        /// </summary>
        public void InitializePropertyAttributes(IDataStructureObject dso, IPCMObjectType objectType)
        {
            if (dso.HasProperty("IEDType"))
            {
                // Each property whose name starts with REVISION, ignoring case, is shown only when
                // the rest of its name equals the IEDType value in upper case. Example: IEDType
                // "abc" shows RevisionABC and hides RevisionXYZ; a property named just Revision
                // has an empty suffix and is hidden.
                string iedType = dso.GetPropertyValue("IEDType").ToString().ToUpperInvariant();
                foreach (PropertySpec propertySpec in ((PropertyBag)dso.GetPropertyTable()).Properties)
                {
                    // The length check guarantees eight characters for Substring(0, 8).
                    if (propertySpec.Name.Length > 7 && propertySpec.Name.ToUpperInvariant().Substring(0, 8) == "REVISION")
                    {
                        SetBrowsableAttribute(propertySpec, iedType == propertySpec.Name.ToUpperInvariant().Substring(8));
                    }
                }
            }
        }

        #endregion

        #region IPCMParameterTypeDataInterfaceVersionBroker Members

        public ParameterTypeDataInterfaceVersion GetSelectedInterfaceVersion(IPCMNavigatorStructureObject nso)
        {
            return ParameterTypeDataInterfaceVersion.V1_4;
        }

        #endregion

        #region IPCMACTDispatcherBroker Members

        public DRAVEVIO.PCM.Tools.ACTInterfaces.IPCMACTDispatcher GetPCMACTDispatcher(IPCMNavigatorStructureObject nso)
        {
            // Frames older than 4.8 get ACTDispatcher_V2, and 4.8 or later get ACTDispatcherV4.
            // Example: frame version 4.7 gets V2.
            if (IsNotSupportingEasyGoose(nso))
            {
                return new ACT.ACTDispatcher_V2(nso);
            } 
            else 
                return GetEasyGoosePCMACTDispatcher(nso);
        }

        private DRAVEVIO.PCM.Tools.ACTInterfaces.IPCMACTDispatcher GetEasyGoosePCMACTDispatcher(IPCMNavigatorStructureObject nso)
        {
            return new DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ACT.ACTDispatcherV4(nso);
        }

        private bool IsNotSupportingEasyGoose(IPCMNavigatorStructureObject nso)
        {
            // Only the kernel's frame version decides this, never the IED version; GetCDSTypeData
            // and GetSCLTypeData make the same test.
            return nso.Kernel.PCMFrameVersion < new Version(4, 8);
        }

        #endregion

        #region IPCMCDSDispatcherBroker Members

        public DRAVEVIO.PCM.PCMInterfaces.Connectivity.CDS.IPCMConfigurationDispatcher GetPCMConfigurationDispatcher(IPCMNavigatorStructureObject nso)
        {
            return new DRAVEVIO.PCM.ObjectTypes.FI.Tiger.CDS.Dispatchers.CDSDispatcher();
        }

        #endregion

        #region IPCMCDSTypeDataBroker Members

        public DRAVEVIO.PCM.PCMInterfaces.Connectivity.CDS.IPCMCDSTypeData GetCDSTypeData(IPCMNavigatorStructureObject nso)
        {
            CDSTypeDataDispatcher returnDispatcherObject = null;

            try
            {
                // The XmlDocument is loaded now only in the first time this function will be called for each IED nso.
                XmlDocument xmlDoc = GetCachedApplicationDesignDocument(nso);

                // The same cached document feeds either the older dispatcher or
                // CDSTypeDataDispatcher_v6, depending on the frame version.
                if (IsNotSupportingEasyGoose(nso))
                {
                    returnDispatcherObject = new CDSTypeDataDispatcher(xmlDoc);
                }
                else
                {
                    returnDispatcherObject = GetEasyGooseSupportingCDSTypeDataDispatcher(xmlDoc);
                }

                // When GetConfigurationWizard has created a wizard, its progress bar follows this
                // dispatcher.
                if (configWizardTiger != null)
                {
                    RegisterWizardToDispatcherEvents(returnDispatcherObject);
                }
            }
            catch (Exception except)
            {
                // On failure the error is logged at debug level and null is returned to the
                // caller.
                new PCMToolMessage("Error occured at GetCDSTypeData: " + except.Message + except.StackTrace, Category.Debug);
            }
            return returnDispatcherObject;
        }

        private CDSTypeDataDispatcher GetEasyGooseSupportingCDSTypeDataDispatcher(XmlDocument sclDoc)
        {
            return new CDSTypeDataDispatcher_v6(sclDoc);
        }




        /// <summary>
        /// Returns the application design type data document of the IED. The document is
        /// loaded once and kept in memory until another application design is needed.
        /// </summary>
        /// 
        /// <param name="nso">
        /// The interface descriptor of the NodeStructure
        /// </param> 
        /// 
        /// <returns>
        /// Returns the type data xml document
        /// </returns>
		private XmlDocument GetCachedApplicationDesignDocument(IPCMNavigatorStructureObject nso)
        {
            // The device file path is tried first. Only when it is empty or missing is the AD file
            // patched at this point.
            string adFile = string.Empty;
            IPCMNavigatorStructureObject iedNso = GetParentIEDNso(nso);

            // ApplicationDescription link is fetched. Pre-downloaded TPC file link has 
            // more value than AD ones. This type data dispatcher model, however 
            // is based on the existance of AD file.

            try
            {
                adFile = ConPackUtilities.ConPackUtilities.GetDeviceFilePath(iedNso);
            }
            catch
            {} 

            if (string.IsNullOrEmpty(adFile) || !File.Exists(adFile))
            {
                adFile = ConPackUtilities.ConPackUtilities.GetADFilePath(iedNso);
                CDSTypedataFixes.CDSTypedataFixesProvider.PatchTypeDataFile(nso, adFile);
            }
            // Typedata xml Not loaded if GC gets the XML document
            Guid xmlDocGuid = Guid.Parse(iedNso.Dso.GuidValue);

            // A GUID not yet in the use-count table goes through the eviction step, which may
            // unload another IED's document.
            if (!this.ht_ad_type_data.ContainsKey(xmlDocGuid))
                HandleTypeDataDictionaryMemoryUsage(iedNso);

            // Dispose leaves the dictionary null; it is recreated here so the object can load
            // documents again.
            if (ad_type_data_documents == null)
                ad_type_data_documents = new Dictionary<Guid, XmlDocument>();

            // A null slot means the document must be loaded, or loaded again, below.
            if (!ad_type_data_documents.ContainsKey(xmlDocGuid))
                ad_type_data_documents.Add(xmlDocGuid, null);

            // The document that is loaded always comes from the AD file path.
            string appdesignXmlPath = ConPackUtilities.ConPackUtilities.GetADFilePath(iedNso);

            #region Templates_as_ADN
            if (ad_type_data_documents[xmlDocGuid] != null)
            {
                // BaseURI is a URI string, so it is split on '/', while the AD path below is a
                // file path split on '\\' and the platform's directory separator.
                string loadedAppdesign_folderProduct_Revision = ad_type_data_documents[xmlDocGuid].BaseURI;
                string[] folderlocator;
                string loadedAppdesign;
                string loadattempt_appdesign;

                char[] pathseparator = { '/' };
                // NOTICE ActiveFilePath is an URI string!
                folderlocator = loadedAppdesign_folderProduct_Revision.Split(pathseparator);
                // The two defaults differ, so a path with fewer than two segments on either side
                // never matches and forces a reload.
                loadedAppdesign = "t_conf_1";
                loadattempt_appdesign = "t_conf_2";

                if (folderlocator.Length > 1)
                    loadedAppdesign = folderlocator[folderlocator.Length - 2].ToUpperInvariant().Trim() + "_" +
                                      folderlocator[folderlocator.Length - 1].ToUpperInvariant().Trim();

                pathseparator = new char[] {'\\', Path.DirectorySeparatorChar};
                folderlocator = appdesignXmlPath.Split(pathseparator);
                if (folderlocator.Length > 1)
                    loadattempt_appdesign = folderlocator[folderlocator.Length - 2].ToUpperInvariant().Trim()
                                            + "_"
                                            + folderlocator[folderlocator.Length - 1].ToUpperInvariant().Trim();

                if (loadedAppdesign != loadattempt_appdesign)
                {
                    //Unload Application Design (type data)
                    //Enfore subtyped typedata to be downloaded from IED.
                    ad_type_data_documents[xmlDocGuid] = null;
                }
            }
            #endregion

            // Loading patches the AD file first and then parses it without whitespace. The SCL
            // temporary folders of the previous document are deleted, and a new list is started
            // for the next ones.
            if (ad_type_data_documents[xmlDocGuid] == null)
            {
                CDSTypedataFixes.CDSTypedataFixesProvider.PatchTypeDataFile(nso, appdesignXmlPath);
                ad_type_data_documents[xmlDocGuid] = new XmlDocument {PreserveWhitespace = false};
                ad_type_data_documents[xmlDocGuid].Load(appdesignXmlPath);

                DeleteSCLDispatcherTempFiles();
                l_SclDispTempFolders = new List<string>();
            }

            return ad_type_data_documents[xmlDocGuid];
        }

        private void RegisterWizardToDispatcherEvents(IProgressReportingDispatcher dispatcher)
        {
            // Requires configWizardTiger to be set, which both callers check. A wizard without a
            // progress bar controller is skipped.
            DRAVEVIO.FI.ConfigurationWizardTiger.ProgressBarController progressBarController = configWizardTiger.ProgressBarController;

            // This will unregister the progress bar from the dispatcher when the dispatcher object is deleted.
            if (progressBarController != null)
            {
                progressBarController.SubscribeReporter(dispatcher);
            }
        }

        #endregion

        #region ILCTDispatcherBroker Members

        public ILCTDispatcher GetLCTDispatcher()
        {
            return new LCTDispatcher();
        }

        #endregion

        #region ICMTBrokers Members

        public DRAVEVIO.PCM.PCMInterfaces.CMTInterfaces.ICMTDispatcher GetDispatcherBroker()
        {
            // The CMT dispatcher gets the stored kernel, so it needs Initialize or the create hook
            // to have run first.
            return new DRAVEVIO.PCM.ObjectTypes.FI.Tiger.CMT.CMTDispatcher_v2(kernel);
        }

        public DRAVEVIO.PCM.PCMInterfaces.CMTInterfaces.ICMTTypeDataBroker GetTypeDataBroker()
        {
            return new DRAVEVIO.PCM.ObjectTypes.FI.Tiger.CMT.CMTTypeDataBroker_v2();
        }

        #endregion

        #region ISCLDispatcherBroker Members

        public DRAVEVIO.PCM.PCMInterfaces.Connectivity.ISCLDispatcher GetDispatcher()
        {
            return new DRAVEVIO.PCM.ObjectTypes.FI.Tiger.SCL.SCLDispatcher();
        }

        #endregion

        #region ISCLTypeDataBroker Members

        public DRAVEVIO.PCM.PCMInterfaces.Connectivity.ISCLTypeData GetSCLTypeData(IPCMNavigatorStructureObject nso)
        {
            SCLTypeData returnDispatcherObject = null;
            try
            {
                // The document cache handed to the dispatcher patches type data files with the
                // same CDS fix routine used for the AD file.
                TypeDataDocCache commonTypeDataDocCache = new TypeDataDocCache
                {
                    IedNso = nso,
                    PreprocessCall = CDSTypedataFixes.CDSTypedataFixesProvider.PatchTypeDataFile
                };
                
                // Start map'n'load implementation.
                DeleteSCLDispatcherTempFiles();
                // Folders left by the previous dispatcher are deleted, and a new list is passed by
                // reference, so this dispatcher can record the temporary folders it creates for
                // the next cleanup.
                l_SclDispTempFolders = new List<string>();

                // The frame version decides between SCLTypeData_7 and SCLTypeData_9, as it does
                // for the ACT and CDS dispatchers.
                if (IsNotSupportingEasyGoose(nso))
                {
                    returnDispatcherObject = new SCLTypeData_7(nso, ref l_SclDispTempFolders, commonTypeDataDocCache);
                }
                else
                {
                    returnDispatcherObject = GetEasyGooseSupportingSCLTypeDataDispatcher(nso, ref l_SclDispTempFolders, commonTypeDataDocCache);
                }

                if (configWizardTiger != null)
                {
                    RegisterWizardToDispatcherEvents(returnDispatcherObject);
                }
            }
            catch (Exception except)
            {
                new PCMToolMessage("Error occured when creating SCLTypeData dispatcher." + except.Message + except.StackTrace, Category.Debug);
            }
            return returnDispatcherObject;
        }

        private SCLTypeData GetEasyGooseSupportingSCLTypeDataDispatcher(IPCMNavigatorStructureObject nso, 
                                                                        ref List<string> sclTempFolders, 
                                                                        ITypeDataDocCache commonTypeDataDocCache)
        {
            return new SCLTypeData_9(nso, ref sclTempFolders, commonTypeDataDocCache);
        }

        /// <summary>
        /// When Navigator or PCM600 is closed the SCLDispatcher temporary folders should 
        /// also be removed
        /// </summary>
        private void DeleteSCLDispatcherTempFiles()
        {
            try
            {
                // Each listed folder that still exists is deleted with its contents. The first
                // failure ends the loop silently. When the list is already null, the foreach
                // throws and the catch swallows it, so repeated calls do no harm.
                foreach (string tempFolderToRemove in l_SclDispTempFolders)
                {
                    if (Directory.Exists(tempFolderToRemove))
                        Directory.Delete(tempFolderToRemove, true);
                }
            }
            catch
            {
                
            }
            // The list is always left null. Code that needs a list afterwards assigns a new one or
            // goes through SclDispTempFolders, which recreates it.
            l_SclDispTempFolders = null;
        }
        
        public void Unload_ad_documents(IPCMNavigatorStructureObject nso)
        {
            // With an NSO, that IED's document cache and the SCL temporary folders are cleared and
            // its AD document is dropped. With null, the whole document dictionary is discarded.
            // The use-count table is not touched in either case.
            if ( nso != null )
            {
                TypeDataDocCache commonTypeDataDocCache = new TypeDataDocCache { IedNso = nso };
                
                commonTypeDataDocCache.Clear();
                DeleteSCLDispatcherTempFiles();

                Unload_ad_documents(Guid.Parse(nso.Dso.GuidValue));

            } else {

                ad_type_data_documents = null;
            }

        }

        private void Unload_ad_documents (Guid dsoGuid)
        {
            // GUIDs that are not in the dictionary return without any change.
            if (!ad_type_data_documents.ContainsKey(dsoGuid))
            {
                return;
            }
            ad_type_data_documents[dsoGuid] = null;
            ad_type_data_documents.Remove(dsoGuid);
        }



        #endregion

        #region IPCMTransactionDispatcherBroker Members

        public DRAVEVIO.PCM.PCMInterfaces.Tools.CRW.ITransactionDispatcher GetTransactionDispatcher(IPCMNavigatorStructureObject nso)
        {
            // Temporary folder for ..SLD.cid ... is removed, if exists.

            DeleteSCLDispatcherTempFiles();
            // And a new container to 
            l_SclDispTempFolders = new List<string>();

            // The IED's document slot is set to null rather than removed, so the next
            // GetCachedApplicationDesignDocument reloads the AD file without another eviction
            // step.
            Guid iedGuid = Guid.Parse(nso.Dso.GuidValue);
            if (ad_type_data_documents != null && ad_type_data_documents.ContainsKey(iedGuid))
                ad_type_data_documents[iedGuid] = null;

            return new DRAVEVIO.PCM.ObjectTypes.FI.Tiger.CRW.TransactionDispatcher();
        }

        #endregion

        #region IIEDUMDispatcherBroker Members

        public DRAVEVIO.PCM.PCMInterfaces.Tools.IEDUM.IIEDUMDispatcher GetIEDUMDispatcher()
        {
            return new FI.Tiger.IEDUM.IEDUMDispatcher();
        }

        #endregion

        #region IIEDUMTypeDataBroker Members

        public PCMInterfaces.Tools.IEDUM.IIEDUMTypeDataBroker GetIEDUMTypeDataBroker()
        {
            return new FI.Tiger.IEDUM.IEDUMTypeDataBroker();
        }

        #endregion

        #region IPCMProjectHooks Members

        // Project hooks other than ProjectOpen do nothing. Cleanup on project close happens in
        // pds_CloseProjectPostEvent.
        public void ProjectClose(string serverName, string projectName, string projectGuidValue, HookPhase phase)
        {
        }

        public void ProjectCopy(string sourceServerName, string sourceProjectName, string sourceProjectGuidValue, string targetServerName, string targetProjectName, string targetProjectGuidValue, HookPhase phase)
        {
        }

        public void ProjectCreate(string serverName, string projectName, string projectGuidValue, HookPhase phase)
        {
        }

        public void ProjectDelete(string serverName, string projectName, string projectGuidValue, HookPhase phase)
        {
        }

        public void ProjectExport(string dataLocation, string serverName, string projectName, string projectGuidValue)
        {
        }

        public void ProjectImport(string dataLocation, string serverName, string projectName, string projectGuidValue)
        {
        }

        public void ProjectMove(string sourceServerName, string targetServerName, string projectName, string projectGuidValue, HookPhase phase)
        {
        }


        /// <summary>
        /// Resets the IEDs of this type in the opened project.
        /// </summary>
        /// <param name="serverName">The name of the server where the project object resides in.</param>
        /// <param name="projectName">The name of the project object.</param>
        /// <param name="projectGuidValue">The GUID of the project object.</param>
        /// <param name="phase"></param>
        public void ProjectOpen(string serverName, string projectName, string projectGuidValue, HookPhase phase)
        {
            //The CRW Ongoing button should not be pressed ON in newly opened object configurations....
            if (phase == HookPhase.Post)
            {
                IPCMNavigatorStructureObject rootIednso = kernel.Navigator.GetStructure(DataStructureType.SUBSTATION).GetRoot();

                // Every IED under the substation root is visited, and only those whose object type
                // name equals this type's Name are reset: CRW ongoing is cleared, and an existing
                // ConPackRevision property is set to 6.1.
                List<IPCMNavigatorStructureObject> existingIednsos = ConPackUtilities.ConPackUtilities.GetChildNsos(rootIednso, DataStructureObjectType.IED);

                foreach (IPCMNavigatorStructureObject existingIedNso in existingIednsos)
                {
                    if (existingIedNso.PCMObjectType.Name == Name)
                    {
                        ConPackUtilities.ConPackUtilities.SetCRWOngoing(existingIedNso, false);
                        if (existingIedNso.Dso.HasProperty("ConPackRevision") )
                            existingIedNso.Dso.SetPropertyValue("ConPackRevision", "6.1");
                    }
                }
            }
        }

        #endregion

        #region IPCMDocumentViewerBroker Members

        public PCMDocumentVerbCollection GetDocumentVerbs(IPCMNavigatorStructureObject nso)
        {
            PCMDocumentVerbCollection returnVerbs = new PCMDocumentVerbCollection();

            string connPackRoot = string.Empty;
            string resourceDirectory = "Documents";
            string resourceDirectory_EN = "Documents";
            string ColorScheme = string.Empty;
            string TechnicalManual = string.Empty;
            string DNPPointList = string.Empty;
            string ModbusPointList = string.Empty;
            string ProductVariant = string.Empty;
            string ParameterList = string.Empty;
            string PageSpecifier = "154";        // Label specification: T95 (page 148+6), Cubicle design T97 (page 151)
            string IEC61850EngineeringGuide = string.Empty;
             
            // The root is two levels above the assembly's folder. Documents are looked for in
            // Documents/{language}/{standard}, with Documents/EN/IEC as the fallback set.
            connPackRoot = Path.GetDirectoryName(GetType().Assembly.Location);
            connPackRoot = Directory.GetParent(connPackRoot).Parent.FullName;
            resourceDirectory_EN = Path.Combine(Path.Combine(Path.Combine(connPackRoot, resourceDirectory), "EN"), "IEC");
            resourceDirectory = Path.Combine(Path.Combine(Path.Combine(connPackRoot, resourceDirectory), ConPackUtilities.ConPackUtilities.GetLanguage(nso)), ConPackUtilities.ConPackUtilities.GetStandard(nso));

            #region Read Registry if AR Helper is installed someplace else
            // A DocumentPath value under this registry key, read from the 64-bit view or else the
            // Wow6432Node view, replaces the localized folder with its Documents/EN/IEC folder
            // when that path exists.
            RegistryKey documentationKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\DRAVEVIO\Products\Connpack Documentation\REU615\5.1.2");
            if (documentationKey == null)
            {
                documentationKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Wow6432Node\DRAVEVIO\Products\Connpack Documentation\REU615\5.1.2");
            }

            var documentPath = documentationKey != null ? (string)documentationKey.GetValue("DocumentPath") : null;
            if (documentationKey != null)
                documentationKey.Close();
            if (documentPath != null && Directory.Exists(documentPath))
            {
                resourceDirectory = Path.Combine(Path.Combine(Path.Combine(documentPath, "Documents"), "EN"), "IEC");
            }
            #endregion 
            

            // When the chosen folder is missing, the IEC folder of the same language is tried,
            // then the EN/IEC folder. Example: a missing Documents/DE/ANSI falls back to
            // Documents/DE/IEC.
            if (!Directory.Exists(resourceDirectory))
            {
                resourceDirectory = Path.Combine(Path.Combine(Path.Combine(connPackRoot, "Documents"), ConPackUtilities.ConPackUtilities.GetLanguage(nso)), "IEC");
                if (!Directory.Exists(resourceDirectory))
                    resourceDirectory = resourceDirectory_EN;
            }

            string arHelper = string.Empty;
            string labelPrinter = string.Empty;
            string letter = string.Empty;
            string color = string.Empty;
            string filename;

            try
            {
                // This loop first tries to handle the relative location localization for manuals...
                // .. Else split as exception is thrown and the second loop has to be used to find the same manual resource by elsewhere.
                foreach (string potentialManual in Directory.GetFiles(resourceDirectory))
                {
                    // Executables are matched by file name prefix and a case-insensitive .exe
                    // extension. When several match, the last one listed wins.
                    if (Path.GetFileName(potentialManual).StartsWith("AutoReclosingHelp") && String.Compare(Path.GetExtension(potentialManual), ".exe", StringComparison.InvariantCultureIgnoreCase) == 0) 
                        arHelper = potentialManual;
                    
                    if (Path.GetFileName(potentialManual).StartsWith("LabelPrint") && String.Compare(Path.GetExtension(potentialManual), ".exe", StringComparison.InvariantCultureIgnoreCase) == 0 ) 
                        labelPrinter = potentialManual;
                }

                // If the above loop failed to find the manuals, the second one tries to search translations from connpack/document folder.
                if (arHelper == "")
                {
                    // A helper not found in the chosen folder is looked for again in the EN/IEC
                    // folder.
                    foreach (string potentialManual in Directory.GetFiles(resourceDirectory_EN))
                    {
                        if (Path.GetFileName(potentialManual).StartsWith("AutoReclosingHelp") && String.Compare(Path.GetExtension(potentialManual), ".exe", StringComparison.InvariantCultureIgnoreCase) == 0)
                            arHelper = potentialManual;
                    }
                }
                if (labelPrinter == "")
                {
                    foreach (string potentialManual in Directory.GetFiles(resourceDirectory_EN))
                    {
                        if (Path.GetFileName(potentialManual).StartsWith("LabelPrint") && String.Compare(Path.GetExtension(potentialManual), ".exe", StringComparison.InvariantCultureIgnoreCase) == 0)
                            labelPrinter = potentialManual;
                    }
                }
            }
            catch(Exception e)
            {
                // A missing folder makes GetFiles throw. The error is logged and the helpers found
                // so far are kept.
                new PCMToolMessage("Getting AR Helper path failed. " + e.Message, Category.Debug);
            }

            #region Manual information provider
            try
            {
                // Each manual is offered from the chosen folder, else from the EN/IEC folder, else
                // not at all. Any exception ends the list silently with the verbs added so far.
                if (File.Exists(Path.Combine(resourceDirectory, "615 Series Installation Manual_P.pdf")))
                    returnVerbs.Add(new PCMDocumentVerb(ResourceMngr.GetString("installationManual"), Path.Combine(resourceDirectory, "615 Series Installation Manual_P.pdf")));
                else if (File.Exists(Path.Combine(resourceDirectory_EN, "615 Series Installation Manual_P.pdf")))
                    returnVerbs.Add(new PCMDocumentVerb(ResourceMngr.GetString("installationManual"), Path.Combine(resourceDirectory_EN, "615 Series Installation Manual_P.pdf")));

                if (File.Exists(Path.Combine(resourceDirectory, "615 Series DNP3 Communication Protocol Manual_G.pdf")))
                    returnVerbs.Add(new PCMDocumentVerb(ResourceMngr.GetString("dnpManual"), Path.Combine(resourceDirectory, "615 Series DNP3 Communication Protocol Manual_G.pdf")));
                else if (File.Exists(Path.Combine(resourceDirectory_EN, "615 Series DNP3 Communication Protocol Manual_G.pdf")))
                    returnVerbs.Add(new PCMDocumentVerb(ResourceMngr.GetString("dnpManual"), Path.Combine(resourceDirectory_EN, "615 Series DNP3 Communication Protocol Manual_G.pdf")));

                if (File.Exists(Path.Combine(resourceDirectory, "615 Series IEC 60870-5-103 Communication Protocol Manual_G.pdf")))
                    returnVerbs.Add(new PCMDocumentVerb(ResourceMngr.GetString("iec103Manual"), Path.Combine(resourceDirectory, "615 Series IEC 60870-5-103 Communication Protocol Manual_G.pdf")));
                else if (File.Exists(Path.Combine(resourceDirectory_EN, "615 Series IEC 60870-5-103 Communication Protocol Manual_G.pdf")))
                    returnVerbs.Add(new PCMDocumentVerb(ResourceMngr.GetString("iec103Manual"), Path.Combine(resourceDirectory_EN, "615 Series IEC 60870-5-103 Communication Protocol Manual_G.pdf")));

                if (File.Exists(Path.Combine(resourceDirectory, "615 Series Modbus Communication Protocol Manual_P.pdf")))
                    returnVerbs.Add(new PCMDocumentVerb(ResourceMngr.GetString("modbusManual"), Path.Combine(resourceDirectory, "615 Series Modbus Communication Protocol Manual_P.pdf")));
                else if (File.Exists(Path.Combine(resourceDirectory_EN, "615 Series Modbus Communication Protocol Manual_P.pdf")))
                    returnVerbs.Add(new PCMDocumentVerb(ResourceMngr.GetString("modbusManual"), Path.Combine(resourceDirectory_EN, "615 Series Modbus Communication Protocol Manual_P.pdf")));

                if (File.Exists(Path.Combine(resourceDirectory, "615 Series Operation Manual_M.pdf")))
                    returnVerbs.Add(new PCMDocumentVerb(ResourceMngr.GetString("operationManual"), Path.Combine(resourceDirectory, "615 Series Operation Manual_M.pdf")));
                else if (File.Exists(Path.Combine(resourceDirectory_EN, "615 Series Operation Manual_M.pdf")))
                    returnVerbs.Add(new PCMDocumentVerb(ResourceMngr.GetString("operationManual"), Path.Combine(resourceDirectory_EN, "615 Series Operation Manual_M.pdf")));

                if (File.Exists(Path.Combine(resourceDirectory, "REU615 5.0 FP1 IEC Application Manual_H.pdf")))
                    returnVerbs.Add(new PCMDocumentVerb(ResourceMngr.GetString("applicationManual"), Path.Combine(resourceDirectory, "REU615 5.0 FP1 IEC Application Manual_H.pdf")));
                else if (File.Exists(Path.Combine(resourceDirectory_EN, "REU615 5.0 FP1 IEC Application Manual_H.pdf")))
                    returnVerbs.Add(new PCMDocumentVerb(ResourceMngr.GetString("applicationManual"), Path.Combine(resourceDirectory_EN, "REU615 5.0 FP1 IEC Application Manual_H.pdf")));

                if (File.Exists(Path.Combine(resourceDirectory, "615 Series Technical Manual_M.pdf")))
                {
                    // TechnicalManual is kept because the AR helper verb passes it as an argument.
                    TechnicalManual = Path.Combine(resourceDirectory, "615 Series Technical Manual_M.pdf");
                    returnVerbs.Add(new PCMDocumentVerb(ResourceMngr.GetString("technicalManual"), TechnicalManual));
                }
                else if (File.Exists(Path.Combine(resourceDirectory_EN, "615 Series Technical Manual_M.pdf")))
                {
                    TechnicalManual = Path.Combine(resourceDirectory_EN, "615 Series Technical Manual_M.pdf");
                    returnVerbs.Add(new PCMDocumentVerb(ResourceMngr.GetString("technicalManual"), TechnicalManual));
                }

                if (File.Exists(Path.Combine(resourceDirectory, "615 Series DNP3 Point List Manual_C.pdf")))
                {
                    DNPPointList = Path.Combine(resourceDirectory, "615 Series DNP3 Point List Manual_C.pdf");
                    returnVerbs.Add(new PCMDocumentVerb(ResourceMngr.GetString("dnpPointList"), DNPPointList));
                }
                else if (File.Exists(Path.Combine(resourceDirectory_EN, "615 Series DNP3 Point List Manual_C.pdf")))
                {
                    DNPPointList = Path.Combine(resourceDirectory_EN, "615 Series DNP3 Point List Manual_C.pdf");
                    returnVerbs.Add(new PCMDocumentVerb(ResourceMngr.GetString("dnpPointList"), DNPPointList));
                }

                if (File.Exists(Path.Combine(resourceDirectory, "615 Series IEC 60870-5-103 Point List Manual_C.pdf")))
                {
                    DNPPointList = Path.Combine(resourceDirectory, "615 Series IEC 60870-5-103 Point List Manual_C.pdf");
                    returnVerbs.Add(new PCMDocumentVerb(ResourceMngr.GetString("iec103PointList"), DNPPointList));
                }
                else if (File.Exists(Path.Combine(resourceDirectory_EN, "615 Series IEC 60870-5-103 Point List Manual_C.pdf")))
                {
                    DNPPointList = Path.Combine(resourceDirectory_EN, "615 Series IEC 60870-5-103 Point List Manual_C.pdf");
                    returnVerbs.Add(new PCMDocumentVerb(ResourceMngr.GetString("iec103PointList"), DNPPointList));
                }

                if (File.Exists(Path.Combine(resourceDirectory, "REU615 5.0 FP1 IEC Modbus Point List Manual_F.pdf")))
                {
                    ModbusPointList = Path.Combine(resourceDirectory, "REU615 5.0 FP1 IEC Modbus Point List Manual_F.pdf");
                    returnVerbs.Add(new PCMDocumentVerb(ResourceMngr.GetString("modbusPointList"), ModbusPointList));
                }
                else if (File.Exists(Path.Combine(resourceDirectory_EN, "REU615 5.0 FP1 IEC Modbus Point List Manual_F.pdf")))
                {
                    ModbusPointList = Path.Combine(resourceDirectory_EN, "REU615 5.0 FP1 IEC Modbus Point List Manual_F.pdf");
                    returnVerbs.Add(new PCMDocumentVerb(ResourceMngr.GetString("modbusPointList"), ModbusPointList));
                }

                if (File.Exists(Path.Combine(resourceDirectory, "615 Series IEC 61850 Engineering Guide_N.pdf")))
                {
                    IEC61850EngineeringGuide = Path.Combine(resourceDirectory, "615 Series IEC 61850 Engineering Guide_N.pdf");
                    returnVerbs.Add(new PCMDocumentVerb(ResourceMngr.GetString("iec61850EngineeringGuide"), IEC61850EngineeringGuide));
                }
                else if (File.Exists(Path.Combine(resourceDirectory_EN, "615 Series IEC 61850 Engineering Guide_N.pdf")))
                {
                    IEC61850EngineeringGuide = Path.Combine(resourceDirectory_EN, "615 Series IEC 61850 Engineering Guide_N.pdf");
                    returnVerbs.Add(new PCMDocumentVerb(ResourceMngr.GetString("iec61850EngineeringGuide"), IEC61850EngineeringGuide));
                }

                if (File.Exists(Path.Combine(resourceDirectory, "615 Series Engineering Manual_H.pdf")))
                {
                    IEC61850EngineeringGuide = Path.Combine(resourceDirectory, "615 Series Engineering Manual_H.pdf");
                    returnVerbs.Add(new PCMDocumentVerb(ResourceMngr.GetString("iecEngineeringManual"), IEC61850EngineeringGuide));
                }
                else if (File.Exists(Path.Combine(resourceDirectory_EN, "615 Series Engineering Manual_H.pdf")))
                {
                    IEC61850EngineeringGuide = Path.Combine(resourceDirectory_EN, "615 Series Engineering Manual_H.pdf");
                    returnVerbs.Add(new PCMDocumentVerb(ResourceMngr.GetString("iecEngineeringManual"), IEC61850EngineeringGuide));
                }

                if (File.Exists(Path.Combine(resourceDirectory, "615 Series Cyber Security Deployment Guideline_B.pdf")))
                {
                    IEC61850EngineeringGuide = Path.Combine(resourceDirectory, "615 Series Cyber Security Deployment Guideline_B.pdf");
                    returnVerbs.Add(new PCMDocumentVerb(ResourceMngr.GetString("iecCyberSecurityDeploymentGuide"), IEC61850EngineeringGuide));
                }
                else if (File.Exists(Path.Combine(resourceDirectory_EN, "615 Series Cyber Security Deployment Guideline_B.pdf")))
                {
                    IEC61850EngineeringGuide = Path.Combine(resourceDirectory_EN, "615 Series Cyber Security Deployment Guideline_B.pdf");
                    returnVerbs.Add(new PCMDocumentVerb(ResourceMngr.GetString("iecCyberSecurityDeploymentGuide"), IEC61850EngineeringGuide));
                }


                if (File.Exists(Path.Combine(resourceDirectory, "RE_615 Parameters_1MRS756606L.pdf")))
                {
                    ParameterList = Path.Combine(resourceDirectory, "RE_615 Parameters_1MRS756606L.pdf");
                    returnVerbs.Add(new PCMDocumentVerb(ResourceMngr.GetString("parameterList"), ParameterList));
                }
                else if (File.Exists(Path.Combine(resourceDirectory_EN, "RE_615 Parameters_1MRS756606L.pdf")))
                {
                    ParameterList = Path.Combine(resourceDirectory_EN, "RE_615 Parameters_1MRS756606L.pdf");
                    returnVerbs.Add(new PCMDocumentVerb(ResourceMngr.GetString("parameterList"), ParameterList));
                }

            }
            catch
            {}

            #endregion

            #region AR Helper and Label Printing

            // When a technical manual was found, the AR helper verb opens it at a fixed page: the
            // target becomes the helper path, a question mark, the quoted manual path, a space and
            // the page.
            if (File.Exists(arHelper))
            {
                PCMDocumentVerb newArHelper = new PCMDocumentVerb(ResourceMngr.GetString("arHelper"), arHelper);
                if (!string.IsNullOrEmpty(TechnicalManual))
                {
                    newArHelper = new PCMDocumentVerb(ResourceMngr.GetString("arHelper"), arHelper + "?\"" + TechnicalManual + "\" " +
                        PageSpecifier);
                }

                returnVerbs.Add(newArHelper);
            }

            // The label printer gets a question mark and a quoted argument chosen from the order
            // code.
            if (File.Exists(labelPrinter))
            {
                filename = string.Empty;

                try
                {
                    if (nso.Dso.HasProperty("OrderCode") && nso.Dso.GetPropertyValue("OrderCode") != null)
                    {
                        ProductVariant = nso.Dso.GetPropertyValue("OrderCode").ToString();

                        // Order codes of 14 characters or fewer add no argument at all.
                        if (ProductVariant.Length > 14)
                        {
                            // 14th segment is letter representing the display type...
                            letter = ProductVariant.Substring(13, 1);
                            // ... 15th segment the backlight LED color
                            color = ProductVariant.Substring(14, 1);

                            // The "graphical" option in the 4th segment alters the SLD file truefold to resolve.
                            ColorScheme = Path.GetDirectoryName(labelPrinter) + Path.DirectorySeparatorChar +                                ProductVariant.Substring(3, 1);

                            // The file resolve mechanism enables a wide range of tests for different label rendering files.
                            if (File.Exists(ColorScheme + letter))
                            {
                                ColorScheme += letter;
                            }
                            else if (File.Exists(ColorScheme + letter + color))
                            {
                                ColorScheme = ColorScheme + letter + color;
                            }
                            else if (File.Exists(ColorScheme + "x"))
                            {
                                ColorScheme += "x";
                            }
                            else if (File.Exists(ColorScheme + letter + "x"))
                            {
                                ColorScheme = ColorScheme + letter + "x";
                            }
                            else if (File.Exists(ColorScheme + "x" + color))
                            {
                                ColorScheme = ColorScheme + "x" + color;
                            }
                            // Example: an order code with B at index 3, C at index 13 and D at
                            // index 14 starts from folder/B and tries BC, BCD, Bx, BCx, then BxD.
                            // The first existing file is used, and when none exists the argument
                            // is folder/B.
                            filename = "?\"" + ColorScheme + "\"";
                        }
                    }
                    else
                    {
                        // Without an OrderCode the argument names the default file beside the
                        // label printer.
                        filename += "?\"";
                        filename += Path.GetDirectoryName(labelPrinter) + Path.DirectorySeparatorChar ;
                        filename += "default";
                        filename += "\"";
                    }
                }
                catch
                {
                    // A failure while reading the order code appends the same default argument.
                    filename += "?\"";
                    filename += Path.GetDirectoryName(labelPrinter) + Path.DirectorySeparatorChar;
                    filename += "default";
                    filename += "\"";
                }
                // The argument is appended directly to the executable path to form the verb
                // target.
                PCMDocumentVerb newLabelPrinter = new PCMDocumentVerb(ResourceMngr.GetString("labelPrinting"), labelPrinter + filename);
                returnVerbs.Add(newLabelPrinter);
            }
            #endregion

            return returnVerbs;
        }

        #endregion

        #region IPCMGetLanguageMappedParameterDataBroker Members

        public DRAVEVIO.PCM.PCMInterfaces.Data.ParameterDataServer.IParameterMenu GetLanguageMappedMenusForLNs(IPCMNavigatorStructureObject nso, out string resourceFileDirectory)
        {            
            // Same menu as GetMenu, plus the application design resource folder from the resource
            // manager provider.
            IParameterMenu menu = ParameterDispatcher.ParameterReader.ParameterFactory.ParameterFactory.CreateParameterMenu(nso, true);
            
            resourceFileDirectory = GetApplicationDesignResourceDirectory(nso);
            return menu;
        }
        
        public IParameterTypeData[] GetLanguageMappedParametersForLNs(IPCMNavigatorStructureObject nso, out string resourceFileDirectory)
        {
            IParameterTypeData[] parameters = ParameterDispatcher.ParameterReader.ParameterFactory.ParameterFactory.CreateParameterTypeData(nso, true);
            resourceFileDirectory = GetApplicationDesignResourceDirectory(nso);
            return parameters;
        }

        public DRAVEVIO.PCM.PCMInterfaces.Data.ParameterDataServer.IParameterMenu GetMenusForLNs(IPCMNavigatorStructureObject nso, out string resourceFileDirectory)
        {
            // The LN variants without language mapping pass false to the factory and return the
            // same resource folder.
            IParameterMenu menu = ParameterDispatcher.ParameterReader.ParameterFactory.ParameterFactory.CreateParameterMenu(nso,false);
            resourceFileDirectory = GetApplicationDesignResourceDirectory(nso);
            return menu;
        }

        public IParameterTypeData[] GetParametersForLNs(IPCMNavigatorStructureObject nso, out string resourceFileDirectory)
        {
            IParameterTypeData[] parameters = ParameterDispatcher.ParameterReader.ParameterFactory.ParameterFactory.CreateParameterTypeData(nso, false);
            resourceFileDirectory = GetApplicationDesignResourceDirectory(nso);
            return parameters;
        }

        #endregion

        #region IPCMLocalization Members

        public string GetString(string name, System.Globalization.CultureInfo currentCulture, Terminology symbolStandard)
        {
            // This overload uses the wizard's IED when a wizard is open. Otherwise there is no
            // IED, and the default connection pack version is used.
            return GetString(name, currentCulture, symbolStandard, activeWizNso);
        }

        public List<PCMCultureInfo> GetSupportedCultures()
        {
            return GetSupportedCultures(null);
        }

        public string GetString(string name, System.Globalization.CultureInfo currentCulture, Terminology symbolStandard, IPCMNavigatorStructureObject iedNso)
        {
            string directoryPath = string.Empty;

            // The version folder starts as the default connection pack version and is replaced by
            // the IED's version when version info is available.
            string connpackVersion = ProductPropertyDescriptorLoader.DefaultConnPackVersion();
            OrderCodeVersionInfo ocvInfo = null;

            if (iedNso != null)
                ocvInfo = ConPackUtilities.ConPackUtilities.GetOrderCodeVersionInfo(iedNso);

            if (ocvInfo != null)
                connpackVersion = ocvInfo.ConPack_Version;

            string symbolTypePath;
            if (currentCulture != null && !String.IsNullOrEmpty(currentCulture.Name))
            {
                // Example: when the mapped internal name has no folder, a culture named fi-FI
                // falls back to its first two letters, fi. A name shorter than two characters
                // leaves directoryPath empty and ends in the EN fallback.
                symbolTypePath = ConPackUtilities.ConPackUtilities.Map_to_InternalLanguageName(currentCulture);
                if (!Directory.Exists(Path.Combine(Path.Combine(Path.Combine(GetThisDescriptionFileDirectory(), connpackVersion), "Language Support"), symbolTypePath)))
                    symbolTypePath = currentCulture.Name.Substring(0, 2);
                if (symbolTypePath.Length > 1)
                    directoryPath = Path.Combine(Path.Combine(Path.Combine(GetThisDescriptionFileDirectory(), connpackVersion),
                        "Language Support"), symbolTypePath);
            }
            else
            {
                new PCMToolMessage("CurrentCulture argument in IPCMLocalization.GetString() was null or empty.", Category.Debug);
                // A null or nameless culture returns the key itself, so callers always get a
                // string back.
                return name;
            }
            
            if (!Directory.Exists(directoryPath))
            {
                new PCMToolMessage(ResourceMngr.GetString("languageNotSupported") + ": " +
                                   currentCulture.Name + ". " + ResourceMngr.GetString("defaulting"),
                                   Category.Debug);
                directoryPath = Path.Combine(Path.Combine(Path.Combine(GetThisDescriptionFileDirectory(), connpackVersion), "Language Support"), "EN");
            }

            // The standard subfolder is appended. Unknown values use ANSI or IEC according to the
            // product descriptor.
            switch (symbolStandard)
            {
                case Terminology.ANSI:
                    directoryPath = Path.Combine(directoryPath, "ANSI");
                    break;
                case Terminology.IEC:
                    directoryPath = Path.Combine(directoryPath, "IEC");
                    break;
                case Terminology.IEC61850:
                    directoryPath = Path.Combine(directoryPath, "IEC61850");
                    break;
                default:
                    directoryPath = Path.Combine(directoryPath,
                                    Descriptors.IsAnsi() ? "ANSI" : "IEC");
                    break;
            }

            if (!Directory.Exists(directoryPath))
            {
                new PCMToolMessage(ResourceMngr.GetString("standardNotSupported") + ": " +
                                   symbolStandard + ". " + ResourceMngr.GetString("defaulting"),
                                   Category.Debug);
                // A missing standard folder falls back to ANSI or IEC from the descriptor, under
                // the same language folder.
                directoryPath = Path.Combine(Directory.GetParent(directoryPath).FullName, Descriptors.IsAnsi() ? "ANSI" : "IEC");
            }

            if (File.Exists(Path.Combine(directoryPath, "ad.resources")))
            {
                ResourceManager rm;
                try
                {
                    // A file-based resource manager with base name ad reads ad.resources from that
                    // folder. A failure to create it returns the key.
                    rm = ResourceManager.CreateFileBasedResourceManager(ADResPath, directoryPath, null);
                }
                catch (Exception error)
                {
                    new PCMToolMessage(ResourceMngr.GetString("invalidResourceFile") + error.Message, Category.Info);
                    return name;
                }
                string localizedName;
                try
                {
                    // Empty or missing entries fall through and return the key. The manager's
                    // files are released in every case.
                    if (!String.IsNullOrEmpty(localizedName = rm.GetString(name)))
                        return localizedName;
                }
                catch
                {
                    new PCMToolMessage(string.Format("Could not fetch string {0} from resource file", name),
                                        Category.Debug, "GetString", iedNso != null ? iedNso.Caption : Caption);
                }
                finally
                {
                    rm.ReleaseAllResources();
                }
            }
            return name;
        }

        public List<PCMCultureInfo> GetSupportedCultures(IPCMNavigatorStructureObject iedNso)
        {
            List<PCMCultureInfo> supportedCultures = new List<PCMCultureInfo>();
            // The version folder follows the IED's version info when it can be read, else the
            // default connection pack version.
            string connpackVersion = ProductPropertyDescriptorLoader.DefaultConnPackVersion();
            try
            {
                if (iedNso != null)
                {
                    try
                    {
                        OrderCodeVersionInfo oCodeVersion = ConPackUtilities.ConPackUtilities.GetOrderCodeVersionInfo(iedNso);
                        if (oCodeVersion != null)
                        {
                            connpackVersion = oCodeVersion.ConPack_Version;
                        }
                    }
                    catch
                    {
                        new PCMToolMessage("Order code information not initialized", Category.Debug, "GetSupportedCultures", iedNso.Caption);
                    }
                }
            }
            catch (Exception error)
            {
                new PCMToolMessage("Getting ConnPack version for " + iedNso.Caption + " failed. " + error.Message, Category.Debug);
            }

            // English IEC is always listed first. Then each language folder under Language
            // Support, mapped to a culture name, adds one entry per standard subfolder. Example: a
            // language folder holding IEC and ANSI adds two entries for its mapped culture.
            string directoryPath = Path.Combine(Path.Combine(Path.Combine(GetConPackRootDirectory(), ApplicationDesignsPath), connpackVersion), "Language Support");
            // A missing Language Support folder makes GetDirectories throw to the caller.
            string[] cultureSubDirectories = Directory.GetDirectories(directoryPath, "*",
                                                           SearchOption.TopDirectoryOnly);
            supportedCultures.Add(new PCMCultureInfo(Terminology.IEC, CultureInfo.GetCultureInfo("en")));
            foreach (string cultureSubDirectory in cultureSubDirectories)
            {
                string[] cultures =
                cultureSubDirectory.Split(System.IO.Path.DirectorySeparatorChar);
                string lastFolderName = cultures[cultures.Length - 1].ToLowerInvariant();
                string culture = ConPackUtilities.ConPackUtilities.Map_to_CultureInfoName(lastFolderName);
                string[] standards = Directory.GetDirectories(cultureSubDirectory, "*",
                                      SearchOption.TopDirectoryOnly);
                foreach (string standard in standards)
                {
                    string[] standardSegments = standard.Split(System.IO.Path.DirectorySeparatorChar);
                    string standardFolderName = standardSegments[standardSegments.Length - 1].ToUpperInvariant();
                    PCMCultureInfo cultureInfo;
                    switch (standardFolderName)
                    {
                        case "ANSI":
                            cultureInfo = new PCMCultureInfo(Terminology.ANSI, CultureInfo.GetCultureInfo(culture));
                            break;
                        case "IEC":
                            cultureInfo = new PCMCultureInfo(Terminology.IEC, CultureInfo.GetCultureInfo(culture));
                            break;
                        case "IEC61850":
                            cultureInfo = new PCMCultureInfo(Terminology.IEC61850, CultureInfo.GetCultureInfo(culture));
                            break;
                        default:
                            // Standard folders with other names are listed under the descriptor's
                            // ANSI or IEC terminology.
                            cultureInfo = new PCMCultureInfo(Descriptors.IsAnsi() ? Terminology.ANSI : Terminology.IEC, CultureInfo.GetCultureInfo(culture));
                            break;
                    }
                    if (cultureInfo.Terminology == null) continue;
                    supportedCultures.Add(cultureInfo);
                }
            }
            return supportedCultures;
        }

        #endregion

        #region IICommonFunctionalityForACTAndICMToolView Members

        public DRAVEVIO.PCM.Tools.ICMInterfaces.IIEDConfigurationMigration GetIEDConfigurationMigration()
        {
            return new DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ICM.ICMDispatcher();
        }

        #endregion

        #region IPCMSMTCapabilityBroker Members

        public DRAVEVIO.PCM.PCMInterfaces.Tools.SMTInterfaces.SMTCapability.IPCMSMTCapability PCMCapability()
        {
            return new SMTCapability.SMTCapability();
        }

        #endregion

        #region IPCMCDSMemoryHandling Members

        public void ReleaseTypedataReferences(IPCMNavigatorStructureObject nso)
        {
        }

        #endregion

        #region IPCMPaDSMemoryHandling Members

        void IPCMPaDSMemoryHandling.ReleaseTypedataReferences(IPCMNavigatorStructureObject nso)
        {
            // The parameter cache is disposed only when it belongs to the given IED. A cache for
            // another IED is kept.
            if (_parameterCache != null && _parameterCache.IedNso.GuidValue == nso.GuidValue)
            {
                _parameterCache.Dispose();
                _parameterCache = null;
            }

        }

        #endregion

        #region IPCMEVTCapabilityBroker Members

        public IPCMEVTCapability GetPCMEVTCapability()
        {
            return new DRAVEVIO.PCM.ObjectTypes.FI.Tiger.SMTCapability.EVTCapability();
        }

        #endregion

        #region IPCMEventListDispatcherBroker Members

        public IPCMEventListDispatcher GetEventListDispatcher(IPCMNavigatorStructureObject nso)
        {
            return new EventDispatcher.EventDispatcher_v2(nso);
        }

        #endregion

        #region IPCMAuditLogEventListDispatcherBroker Members

        public IPCMAuditLogEventListDispatcher GetAuditLogEventListDispatcher(IPCMNavigatorStructureObject nso)
        {
            return new EventDispatcher.AuditLogEventDispatcher(nso);
        }

        #endregion

        #region IPCMGDECapabilityBroker Members

        public PCMInterfaces.Tools.GDEInterfaces.GDECapability.IPCMGDECapability GetPCMGDECapability()
        {
            return new SMTCapability.GDECapability();
        }

        #endregion

        #region IPCMObjectTypeIdentification Members

        // Loaded once per process when the type is initialized. GetDescriptor and the static
        // PropertyDescriptor return the same instance.
        private static readonly IPropertyDescriptor Descriptors = ProductPropertyDescriptorLoader.GetPropertyDescriptor();

        /// <summary>
        /// Holds product handler known as "descriptor" that can be use,
        /// to poll somewhat standardized set of product descriptors
        /// (e.g. Symbol standard, product family, model name, short model name, name, caption).
        /// All data is from release specific xml descriptor located in object pack folder hierarchy
        /// in release specific folder, that is alternatively connpack version folder under "Application Designs" folder.
        /// </summary>
        public IPropertyDescriptor GetDescriptor()
        {
            return Descriptors;
        }

        /// <summary>
        /// Read-only public getter that holds product handler known as "descriptor",
        /// that can be use, to poll somewhat standardized set of product descriptors
        /// (e.g. Symbol standard, product family, model name, short model name, name, caption).
        /// Method is implemented, since it is called statically from PCM600 Kernel.
        /// </summary>
        public static IPropertyDescriptor PropertyDescriptor
        {
            get { return Descriptors; }
        }

        #endregion

        #region IPCMSettingGroupTypeDataBroker Members

        public IPCMSettingGroupTypeData GetSettingGroupTypeData(IPCMNavigatorStructureObject nso)
        {
            return ParameterDispatcher.ParameterReader.ParameterFactory.ParameterFactory.CreateSettingGroupTypeData(nso);
        }

        #endregion

        #region deprecated 
        public IPCMSettingGroupTypeData GetSettingGroupTypeData()
        {
            throw new NotImplementedException("This interface is deprecated by IPCMSettingGroupTypeDataBroker_v2.");
        }
        #endregion


        #region IPCMParameterForCommunicationBroker Members

        /// <summary>
        /// The Object Tools option dropdown menu element fetcher
        /// </summary>
        public string[] GetObjectTools(IPCMNavigatorStructureObject nso)
        {
            // Computes tools for the given NSO rather than the selection. The structure type still
            // comes from the kernel's active structure.
            return GetConnPackObjectTools(nso);
        }

        #endregion

        #region IPreconfigurationDispatcherBroker Members

        public IPreconfigurationDispatcher GetPreconfigurationDispatcher(IPCMNavigatorStructureObject nso)
        {
            return new DRAVEVIO.FI.ConfigurationWizardTiger.PreconfigurationDispatcher_v2(nso);
        }

        #endregion

        #region ISCLCapabilityTypeDataBroker Members

        ISCLCapabilityTypeData ISCLCapabilityTypeDataBroker.GetSCLCapabiltyTypeData(IPCMNavigatorStructureObject nso)
        {
            return new SMTCapability.SCLCapability_v3(nso);
        }

        #endregion

        #region IPCMConfigurationWizardBroker Members

		/// <summary>
		/// Gets the configuration wizard.
		/// </summary>
		/// <returns></returns>
		public IPCMConfigurationWizard GetConfigurationWizard()
		{ 
            // Stores the wizard so that dispatchers created afterwards report progress to it.
            // DisposeConfigWizardObject clears it again.
            configWizardTiger = new DRAVEVIO.FI.ConfigurationWizardTiger.ConfigurationWizardTiger();
            return configWizardTiger;
        }

        public void ImportConfigurationFromWizard(IPCMNavigatorStructureObject nso, string fileName)
        {
            // Imports the wizard's preconfiguration file into the IED with both flags false.
            ConPackUtilities.Importer.Import import = new ConPackUtilities.Importer.Import();
            import.ImportPreConfiguration(nso, false, false, fileName);
		}

        #endregion

        #region IPCMLanguageMappingBroker Members

        public System.Collections.Hashtable GetACTDescriptions(System.Globalization.CultureInfo culture, string standard)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public System.Collections.Hashtable GetCommunicationEventDescriptions(System.Globalization.CultureInfo culture, string standard)
        {
            Hashtable  returnHashTable = new Hashtable();
            System.Globalization.CultureInfo selectedCulture = culture;
            string symbolStandard = standard;
            string connpackVersion = ProductPropertyDescriptorLoader.DefaultConnPackVersion();
            OrderCodeVersionInfo ocvInfo = null;

            // The version folder follows the wizard's IED when a wizard is open, else the default
            // connection pack version.
            if (activeWizNso!=null)
                ocvInfo = ConPackUtilities.ConPackUtilities.GetOrderCodeVersionInfo(activeWizNso);
            if (ocvInfo != null)
                connpackVersion = ocvInfo.ConPack_Version;

            string resourceFileLocation = "";

            // Folder search order is the two-letter language, the full culture name, then EN.
            // Example: culture pt-BR tries pt, then pt-BR, then EN.
            resourceFileLocation = Path.Combine(Path.Combine(Path.Combine(GetThisDescriptionFileDirectory(),
                connpackVersion), "Language Support"), selectedCulture.Name.Substring(0, 2));
            
            if (!Directory.Exists(resourceFileLocation))
                resourceFileLocation =
                    Path.Combine(Path.Combine(Path.Combine(GetThisDescriptionFileDirectory(), connpackVersion),
                    "Language Support"), selectedCulture.Name);

            if (!Directory.Exists(resourceFileLocation))
            {
                new PCMToolMessage(ResourceMngr.GetString("languageNotSupported") + ": " +
                                   selectedCulture.Name.Substring(0, 2) + ". " + ResourceMngr.GetString("defaulting"),
                                   Category.Debug, "",Caption);
                resourceFileLocation =
                    Path.Combine(
                        Path.Combine(Path.Combine(GetThisDescriptionFileDirectory(), connpackVersion),
                        "Language Support"), "EN");
            }

            // The standard string is used as the folder name as given. A missing folder falls back
            // to IEC under the same language.
            resourceFileLocation = Path.Combine(resourceFileLocation, symbolStandard);
            
            if (!Directory.Exists(resourceFileLocation))
            {
                new PCMToolMessage(ResourceMngr.GetString("standardNotSupported") + ": " +
                                   symbolStandard + ". " + ResourceMngr.GetString("defaulting"), Category.Debug, "",
                                   Caption);
                resourceFileLocation = Path.Combine(Directory.GetParent(resourceFileLocation).FullName, "IEC");
            }

            if (File.Exists(Path.Combine(resourceFileLocation, "ad.resources")))
            {
                try
                {
                    // Every entry of ad.resources is copied, and a key already present keeps its
                    // first value. Errors are rethrown as a plain Exception with the original
                    // message appended.
                    using (ResourceReader resourceReader = new ResourceReader(Path.Combine(resourceFileLocation, "ad.resources")))
                    {
                        IDictionaryEnumerator enumerator = resourceReader.GetEnumerator();
                        while (enumerator.MoveNext())
                        {
                            if (!returnHashTable.Contains(enumerator.Key))
                                returnHashTable.Add(enumerator.Key, enumerator.Value);
                        }
                    }
                }
                catch (Exception exp)
                {

                    throw new Exception("Error while getting language mappings.\n" + exp.Message);
                }
            }
            return returnHashTable;
        }

        public System.Collections.Hashtable GetEventListDescriptions(System.Globalization.CultureInfo culture, string standard)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public System.Collections.Hashtable GetGDEDescriptions(System.Globalization.CultureInfo culture, string standard)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public System.Collections.Hashtable GetParameterDescriptions(System.Globalization.CultureInfo culture, string standard)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public System.Collections.Hashtable GetSMTDescriptions(System.Globalization.CultureInfo culture, string standard)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public System.Collections.Hashtable GetSignalMonitoringDescriptions(System.Globalization.CultureInfo culture, string standard)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        System.Collections.ArrayList IPCMLanguageMappingBroker.GetSupportedCultures()
        {
            throw new Exception("The method or operation is not implemented.");
        }

        #endregion

        #region IPCMDRDispatcherBroker Members

        public DRAVEVIO.PCM.PCMInterfaces.Tools.DRInterfaces.IPCMDRDispatcher GetDRDispatcher()
        {
            return new DRCommDispatcherTiger.DRCommDispatcherTiger_2();
        }

        #endregion

        #region IPCMSignalMonitoringDispatcherBroker Members

        public DRAVEVIO.PCM.PCMInterfaces.Tools.MonitoringInterfaces.IPCMSignalMonitoringDispatcher GetSignalMonitoringDispatcher()
        {
            return new DRAVEVIO.FI.SignalMonitoringDispatcher.SignalMonitoringDispatcherTiger();
        }

        #endregion

        #region IXhmiEventFilteringBroker Members

        public IXhmiEventFilteringDispatcher GetDispatcher(IPCMNavigatorStructureObject nso)
        {
            IXhmiEventFilteringDispatcher dispatcher = null;
            try
            {
                // Construction errors are logged at debug level and null is returned instead.
                dispatcher = new XHMIEventFiltering.XhmiEventFilteringDispatcher(nso);
            }
            catch (Exception ex)
            {
                new PCMToolMessage(String.Format("TigerObject: Failed to instantiate XhmiEventFilteringDispatcher: {0} {1}", ex.Message, ex.StackTrace), Category.Debug);
            }

            return dispatcher;
        }

        public IXhmiEventFilteringTypeData GetTypeData(IPCMNavigatorStructureObject nso)
        {
            IXhmiEventFilteringTypeData typeData = null;
            try
            {
                // Construction errors are logged at debug level and null is returned instead.
                typeData = new XHMIEventFiltering.XhmiEventTypeData(nso);
            }
            catch (Exception ex)
            {
                new PCMToolMessage(String.Format("TigerObject: Failed to instantiate XhmiEventFilteringTypeData: {0} {1}", ex.Message, ex.StackTrace), Category.Debug);
            }

            return typeData;
        }

        #endregion

        #region IParameterCacheBroker Members

        /// <summary>
        /// Application design resource manager object.
        /// </summary>
        public ResourceManager TigerObjectResources
        {
            // Returns the object type's own static resource manager, not the application design
            // resources.
            get { return ResourceMngr; }
        }

        #region Application Design resource manager

        public string GetApplicationDesignResourceDirectory(IPCMNavigatorStructureObject nso)
        {
            return _resourcesManagerProvider.GetApplicationDesignResourceDirectory(nso);
        }

        public ResourceManager GetApplicationDesignResources(IPCMNavigatorStructureObject nso)
        {
            return _resourcesManagerProvider.GetApplicationDesignResources(nso);  
        }
        #endregion

        public IParameterCache GetParameterCache(IPCMNavigatorStructureObject iedNso)
        {
            // Check iedNso
            if (iedNso == null)
            {
                throw new ArgumentNullException("iedNso");
            }

            // Get ConnPack/IED version
            OrderCodeVersionInfo ocvInfo = ConPackUtilities.ConPackUtilities.GetOrderCodeVersionInfo(iedNso);
            // The IED version, not the connection pack version, is the cache key despite the local
            // name; it is null when no version info exists. Example: a cache for IED A at 5.0 is
            // returned as is for A at 5.0, and disposed and rebuilt for A at 5.1 or for IED B.
            Version connpackVersion = ocvInfo != null ? ocvInfo.IEDVersion : null;

            // 1. If _parameterCache IS NULL create a new instance.
            if (_parameterCache == null)
            {
                _parameterCache = new ParameterCache(iedNso, connpackVersion);
            }
            // 2. Else if _parameterCache IS NOT NULL
            // ..and iedNso differs from _parameterCache.IedNso 
            // ..or connpackVersion differ from _parameterCache.ConnpackVersion
            else if (_parameterCache.IedNso.GuidValue != iedNso.GuidValue || 
                     _parameterCache.IEDVersion != connpackVersion)
            {
                // Dispose old
                _parameterCache.Dispose();
                _parameterCache = null;
                // Create a new instance
                _parameterCache = new ParameterCache(iedNso, connpackVersion);
            }
            // 3. else just return chached value.

            // Return parameter cache
            return _parameterCache;
        }

        #endregion

        #region IParameterTypedataFixesProviderBroker Members

        public IParameterTypedataFixesProvider GetParameterTypedataFixesProvider(IPCMNavigatorStructureObject iedNso)
        {
            return new ParameterTypedataFixesProvider(iedNso);
        }

        #endregion

        #region IApplicationDataVersionBroker Members

        public string GetApplicationDataVersion(IPCMNavigatorStructureObject iedNso)
        {
            return _appDataVersionProvider.GetApplicationDataVersion(iedNso);
        }

        public void SetApplicationDataVersion(IPCMNavigatorStructureObject iedNso, string appDataVersion)
        {
            _appDataVersionProvider.SetApplicationDataVersion(iedNso, appDataVersion);
        }

        #endregion

        #region IPCMIEDCompareDispatcherBroker Members

        /// <summary>
        /// This method is implemented to comparison of two IEDs based on the getting IEC61850 data from CDS, and
        /// expect only those values that have differences.
        /// </summary>
        /// <param name="nso"></param>
        /// <returns></returns>
        public IPCMIEDCompareDispatcher GetPCMIEDCompareDispatcher(IPCMNavigatorStructureObject nso)
        {
            return new ICT.PCMIEDCompareDispatcher(nso);
        }

        #endregion

        #region IPCMIEDSummaryDispatcherBroker Members

        public IPCMIEDSummaryDispatcher GetIEDSummary(IPCMNavigatorStructureObject navigatorStructureObject)
        {
            return new ICT.IEDSummaryDispatcher();
        }

        #endregion

        /// <summary>
        /// Resource manager for the TigerObject.
        /// </summary>
        private static readonly ResourceManager ResourceMngr = new ResourceManager("DRAVEVIO.PCM.ObjectTypes.FI.Tiger.Dyn_TigerObject", Assembly.GetExecutingAssembly());

        // Static, so all instances share one list of SCL temporary folders. It may be null between
        // DeleteSCLDispatcherTempFiles and the next assignment.
        private static List<string> l_SclDispTempFolders = new List<string>();

        /// <summary>
        /// The SCL temp folder list of this moment: a dispatcher records a folder it makes here,
        /// so the next reload, unload or Dispose deletes it.
        /// </summary>
        internal static List<string> SclDispTempFolders
        {
            // Recreates the list when a cleanup has left it null, so a dispatcher can always add
            // to it.
            get { return l_SclDispTempFolders ?? (l_SclDispTempFolders = new List<string>()); }
        }

        // A category attribute whose name is a resource key, such as CaLbl_Appearance. The key is
        // looked up in this object type's resources when the category is first read.
        [AttributeUsage(AttributeTargets.Property)]
        internal class LocalizableCategoryAttribute : CategoryAttribute
        {
            public LocalizableCategoryAttribute(string name)
                : base(name)
            {
            }

            protected override string GetLocalizedString(string val)
            {
                // A null from the resources lets CategoryAttribute keep the key itself as the
                // category.
                return ResourceMngr.GetString(val);
            }
        }

        // Matches Form.ShowDialog, so wizard_Click can queue the modal dialog with BeginInvoke.
        public delegate DialogResult InvokeDelegate();
    }
}
