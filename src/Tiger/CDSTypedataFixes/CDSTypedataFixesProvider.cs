/*
 * Detects and repairs type data problems for an IED navigator object in two separate flows. The
 * verb from GetCDSTypeDataFixVerb is visible only for IED version 6.1 with an older, empty or
 * absent ConPackBuild. Clicking it asks the user to confirm and checks the application data file
 * for bad data. It then runs the repair on a background task while a modal progress dialog blocks
 * the UI thread. The repair rewrites a Parameter guid, reloads type data, recreates one function
 * block instance with its edited parameter values, and records the build in ConPackBuild.
 * PatchTypeDataFile, used only when no ICM order code is found, strips OUT elements with one guid
 * for order code version 1G, caching its signal check in a property.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using DRAVEVIO.FI.ConfigurationWizardTiger;
using DRAVEVIO.PCM.ConnPackInterfaces.Services.ConPackConfDoc;
using DRAVEVIO.PCM.Data;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.Utils.Extensions;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ObjectType;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData;
using DRAVEVIO.PCM.PCMInterfaces.Connectivity.MemoryHandling;
using DRAVEVIO.PCM.PCMInterfaces.Data.ParameterDataServer;
using DRAVEVIO.PCM.Utility.Exceptions;
using DRAVEVIO.PCM.Utility.Logging;
using System.Windows.Forms;
using System.Xml.Linq;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.CDSTypedataFixes
{
    internal class CDSTypedataFixesProvider
    {
        /// <summary>
        /// Only IEDs whose order code version equals exactly this value get the verb; Version
        /// equality compares every component, so 6.1.0 does not match 6.1.
        /// </summary>
        private readonly Version badTypeDataVersion = new Version(6, 1);
        /// <summary>
        /// A ConPackBuild at or above this build means no fix is needed; 5.1.2 is below it, while
        /// 5.1.3 and 6.0 are not.
        /// </summary>
        private readonly Version fixingConnPackVersion = new Version(5, 1, 3);
        /// <summary>
        /// UpdateTypeDataDoc rewrites a Parameter carrying goodGuid to badGuid, and HasBadData
        /// looks for badGuid; both comparisons ignore case.
        /// </summary>
        private readonly string goodGuid = "b0619649-1799-421e-9c43-a30cf95b5bc4";
        private readonly string badGuid = "4fb11bfa-185f-4df6-9ee3-a51fe7ffd367";
        /// <summary>
        /// Type descriptor id of the function block that CleanData removes and creates again.
        /// </summary>
        private readonly string funcGuid = "2cc0d506-9940-4180-94ee-f2ad82b39f20";
        /// <summary>
        /// Shared by the repair task and the click handler; the handler closes and disposes it in
        /// its finally block.
        /// </summary>
        private readonly ProgressBarDialog progressBar = new ProgressBarDialog();

        private const string Protection = "3a46bc78-b35e-44a2-837d-da2ec0f40320";
        /// <summary>
        /// Compared as a case-sensitive string against OUT guid attributes, and parsed as a GUID
        /// against signal type ids.
        /// </summary>
        private const string HzAdpFail = "0dc6240b-fea0-4c54-8fc4-4af9d2a84f49";
        /// <summary>
        /// Member names are stored as strings in the HzAdpFail property, so renaming a member
        /// changes the cached values that MustRemoveBadSignal reads back.
        /// </summary>
        private enum Is
        {
            Missing,
            Existing,
            Unknown
        };

        /// <summary>
        /// Visibility is decided once, when the verb is built, from the state of iedNso at that
        /// moment.
        /// </summary>
        internal PCMVerb GetCDSTypeDataFixVerb(IPCMNavigatorStructureObject iedNso)
        {
            var fixVerb = new PCMVerb_v2(Dyn_TigerObject.cdsTypedataFixTool, "5_1_2_TypeDataFixInvoker")
            {
                Visible = IsCDSTypeDataFixNeeded(iedNso)
            };
            fixVerb.Click += Fix_Typedata_5_1_2_Click;

            return fixVerb;
        }

        internal static void PatchTypeDataFile(IPCMNavigatorStructureObject iedNso, string typeDataFilePath)
        {
            string icmOrderCode;

            // The 5.1.1 patch runs only when no ICM order code can be obtained for the IED.
            if (OrderNumber.TryGetICMOrderCode(iedNso, out icmOrderCode))
            {
            }
            else 
            {
                Patch_TypeData_For_5_1_1(iedNso, typeDataFilePath);
            }
        }

        /// <summary>
        /// Example: IEDVersion 6.1 with ConPackBuild "5.1.2" returns true, and with "5.1.3" returns
        /// false; a missing or empty property also returns true. Version.Parse throws on a value
        /// that is not a version string.
        /// </summary>
        private bool IsCDSTypeDataFixNeeded(IPCMNavigatorStructureObject iedNso)
        {
            var orderCodeInfo = ConPackUtilities.ConPackUtilities.GetOrderCodeVersionInfo(iedNso);
            if (orderCodeInfo.IEDVersion != badTypeDataVersion)
            {
                return false;
            }

            if (!iedNso.Dso.HasProperty("ConPackBuild"))
            {
                return true;
            }

            var versionString = iedNso.Dso.GetPropertyValue("ConPackBuild").ToString();
            if (string.IsNullOrEmpty(versionString))
            {
                return true;
            }

            if (Version.Parse(versionString) >= fixingConnPackVersion)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// A No answer ends here without touching any data.
        /// </summary>
        private void Fix_Typedata_5_1_2_Click(object sender, PCMVerbEventArgs e)
        {
            var result = MessageBox.Show(
                Dyn_TigerObject.cdsTypedataFixTool_Desc,
                      Dyn_TigerObject.cdsTypedataFixTool_Title,
                      MessageBoxButtons.YesNo,
                      MessageBoxIcon.Information);

            if (result == DialogResult.No)
            {
                return;
            }

            if (!HasBadData(e.Nso))
            {
                MessageBox.Show(Dyn_TigerObject.cdsTypedataFixTool_NoFixNeeded_Desc,
                      Dyn_TigerObject.cdsTypedataFixTool_Title,
                      MessageBoxButtons.OK,
                      MessageBoxIcon.Information);

                // Even without bad data the current build is recorded, so the verb is hidden the
                // next time it is built.
                UpdateProperty(e.Nso);
                return;
            }
            try
            {
                // The task is created unstarted so that ShowProgressBar can be called right after
                // Start; the modal dialog blocks this thread until the task closes it.
                var fixingTask = new Task(() =>
                {
                    try
                    {
                        UpdateTypeDataDoc(e.Nso);
                        UpdateProgress(5);
                        // CleanData relies on type data loaded after the Parameter rewrite, so a
                        // failed load aborts before any instance is touched.
                        if (!TryTypeDataLoading(e.Nso, true))
                        {
                            progressBar.Close();
                            throw new Exception("Could not load typedata");
                        }

                        CleanData(e.Nso);

                        progressBar.UpdateProgress(95);

                        UpdateProperty(e.Nso);

                        progressBar.UpdateProgress(100);
                        progressBar.Close();
                    }
                    catch (Exception)
                    {
                        progressBar.Close();
                        MessageBox.Show(
                            Dyn_TigerObject.cdsTypedataFixTool_NotFixed_Desc,
                            Dyn_TigerObject.cdsTypedataFixTool_Title,
                            MessageBoxButtons.OK,
                            MessageBoxIcon.Error);

                        // Rethrowing makes Wait below throw an AggregateException, which skips the
                        // success message and is logged by the outer catch.
                        throw;
                    }
                });
                fixingTask.Start();
                ShowProgressBar();
                fixingTask.Wait();

                MessageBox.Show(
                    Dyn_TigerObject.cdsTypedataFixTool_Fixed_Desc,
                      Dyn_TigerObject.cdsTypedataFixTool_Title,
                      MessageBoxButtons.OK);
                new PCMToolMessage(string.Format(Dyn_TigerObject.cdsTypedataFixTool_Complete, e.Nso.Dso.GetPropertyValue("SCLTechnicalKey")), Category.Information, string.Empty, e.Nso.Caption);
            }
            catch (AggregateException exception)
            {
                new PCMToolMessage(exception.Flatten().StackTrace, Category.Error, string.Empty, e.Nso.Caption);
            }
            finally
            {
                // Runs on every exit path, including the rethrown failure.
                if (progressBar != null)
                {
                    progressBar.Close();
                    progressBar.Dispose();
                }
            }
        }

        /// <summary>
        /// Rewrites only the first Parameter matching goodGuid and saves only when one was found;
        /// later matches are left as they are. Every Parameter element must have a guid attribute,
        /// or the lookup throws inside the lambda.
        /// </summary>
        private void UpdateTypeDataDoc(IPCMNavigatorStructureObject iedNso)
        {
            var adFilePath = ConPackUtilities.ConPackUtilities.GetADFilePath(iedNso);
            XNamespace commonNamespace = "commonSA.dravevio.com";
            var xDoc = XDocument.Load(adFilePath);
            progressBar.UpdateProgress(10);

            var badRef = xDoc.Descendants(commonNamespace + "Parameter").FirstOrDefault(paramElem => paramElem.Attribute("guid").Value.Equals(goodGuid, StringComparison.InvariantCultureIgnoreCase));
            if (badRef != null)
            {
                badRef.Attribute("guid").Value = badGuid;
                xDoc.Save(adFilePath);
            }
            progressBar.UpdateProgress(15);
        }

        /// <summary>
        /// Records the build taken from the folder layout of this assembly, creating the string
        /// property first when it is missing.
        /// </summary>
        private void UpdateProperty(IPCMNavigatorStructureObject iedNso)
        {
            var assemblyPath = Path.GetDirectoryName(GetType().Assembly.Location);
            // Uses the name of the assembly folder's grandparent: for A\5.1.3\B\C\x.dll the value
            // is "5.1.3". IsCDSTypeDataFixNeeded later parses it with Version.Parse, so the folder
            // name must be a version string.
            var version = Directory.GetParent(assemblyPath).Parent.Name;
            if (!iedNso.Dso.HasProperty("ConPackBuild"))
            {
                iedNso.Dso.CreatePropertySpec(new PropertySpec("ConPackBuild", typeof(string)));
            }
            iedNso.Dso.SetPropertyValue("ConPackBuild", version);
        }

        /// <summary>
        /// Deletes the application data file and fetches its path again before loading;
        /// XDocument.Load throws if no file is present at that path when it runs.
        /// </summary>
        private bool HasBadData(IPCMNavigatorStructureObject iedNso)
        {
            var adFile = ConPackUtilities.ConPackUtilities.GetADFilePath(iedNso);
            File.Delete(adFile);
            adFile = ConPackUtilities.ConPackUtilities.GetADFilePath(iedNso);
            XNamespace commonNamespace = "commonSA.dravevio.com";
            var xDoc = XDocument.Load(adFile);

            var badRef = xDoc.Descendants(commonNamespace + "Parameter").Any(paramElem => paramElem.Attribute("guid").Value.Equals(badGuid, StringComparison.InvariantCultureIgnoreCase));
            // A failed load also counts as bad data.
            var loadFailed = !TryTypeDataLoading(iedNso, true);
            if (!loadFailed)
            {
                TryTypeDataLoading(iedNso, true);
            }
            // Returns true if badGuid is present or the reload fails.
            return badRef || loadFailed;
        }

        /// <summary>
        /// Returns false instead of throwing: any exception during the unload, reload or root
        /// lookup is reported as two tool messages and swallowed.
        /// </summary>
        private static bool TryTypeDataLoading(IPCMNavigatorStructureObject iedNso, bool isReload = false)
        {
            var cdsTool = (IPCMConfigurationDataServer_v2)iedNso.Kernel.GetServiceTool("ConfigurationDataServer");
            try
            {
                // With isReload, the application data documents are unloaded and type data is
                // reloaded before the root IED object is requested; without it, only the root
                // lookup runs.
                if (isReload)
                {
                    (iedNso.PCMObjectType as TigerObject).Unload_ad_documents(iedNso);
                    cdsTool.ReLoadTypeData(iedNso);
                }
                cdsTool.GetRootIEDObject(iedNso);
                return true;
            }
            catch (Exception e)
            {
                new PCMToolMessage("Loading type data for cds failed", Category.Exception, string.Empty, iedNso.Caption);
                new PCMToolMessage(e.StackTrace, Category.Exception, string.Empty, iedNso.Caption);
                return false;
            }
        }

        /// <summary>
        /// Replaces the first function block instance of type funcGuid with a new one and copies
        /// the old edited parameter values onto it. An early return when the type, an instance or
        /// its navigator object is absent leaves the data unchanged.
        /// </summary>
        private void CleanData(IPCMNavigatorStructureObject iedNso)
        {
            var cdsTool = (IPCMConfigurationDataServer_v2)iedNso.Kernel.GetServiceTool("ConfigurationDataServer");
            var badTypeDefinition = cdsTool.GetCDSTypeSystem(iedNso).LookupFBTypeDescriptor(Guid.Parse(funcGuid));
            if (badTypeDefinition == null)
            {
                return;
            }

            var functionBlocksOfType = cdsTool.LookupFunctionBlocksOfType(iedNso, badTypeDefinition);
            if (functionBlocksOfType == null || functionBlocksOfType.Length == 0)
            {
                return;
            }

            var badFuncInst = functionBlocksOfType[0];
            progressBar.UpdateProgress(40);


            var funcInstGuid = badFuncInst.ObjectId;

            var nsoToDelete =
                iedNso.Descendants().FirstOrDefault(nso => nso.GuidValue.Equals(funcInstGuid));
            if (nsoToDelete == null)
            {
                return;
            }

            var parameterDataServer = iedNso.Kernel.GetServiceTool("ParameterDataServer") as IParameterDataServer;
            var oldEditedParams = new List<Tuple<string, object>>();
            if (nsoToDelete != null)
            {
                // Edited values are captured as pairs of IEC 61850 name and value before removal,
                // since the instance's navigator object is looked up by the removed instance's id.
                oldEditedParams = parameterDataServer.GetEditedParameters(nsoToDelete).Select(param => Tuple.Create(param.TypeData.IEC61850Name, param.GetValue())).ToList();
            }
            progressBar.UpdateProgress(50);

            // Source objects are disconnected from the instance before it is removed.
            if (badFuncInst.IsConnected())
            {
                var sourceObjects = badFuncInst.GetSourceObjects();
                if (sourceObjects.Length > 0)
                {
                    sourceObjects.ForEach(connObject => connObject.Disconnect(badFuncInst));
                }
            }
            badFuncInst.Remove();
            cdsTool.Store(iedNso);

            progressBar.UpdateProgress(60);
            var adFile = ConPackUtilities.ConPackUtilities.GetADFilePath(iedNso);
            // After the removal is stored, the file is deleted and type data is reloaded; a failed
            // reload throws, and the task's catch reports it.
            File.Delete(adFile);

            if (!TryTypeDataLoading(iedNso, true))
            {
                new PCMToolMessage("Cannot fix the problem with the utility", Category.Exception, string.Empty, iedNso.Caption);
                throw new Exception("Could not load typedata");
            }
            progressBar.UpdateProgress(70);

            // The service and the type descriptor are fetched again after the reload instead of
            // reusing the earlier references.
            cdsTool = (IPCMConfigurationDataServer_v2)iedNso.Kernel.GetServiceTool("ConfigurationDataServer");
            var funcTypeDefinition = cdsTool.GetCDSTypeSystem(iedNso).LookupFBTypeDescriptor(Guid.Parse(funcGuid));
            if (funcTypeDefinition == null)
            {
                return;
            }

            // Only the first creation rule and its first PID instance are used: their cycle time
            // picks the task, and their instance number and execution order are set on the new
            // instance.
            var taskCycleTime = funcTypeDefinition.GetCreationRules()[0].CycleTimeMs;
            var reloadedFuncInstNumber = funcTypeDefinition.GetCreationRules()[0].GetPIDInstanceList()[0].InstanceNumber;
            var reloadedFuncInstOrder = funcTypeDefinition.GetCreationRules()[0].GetPIDInstanceList()[0].ExecutionOrder;

            var rootObject = cdsTool.GetRootIEDObject(iedNso);
            // Takes the first task in the first application whose CycleTimeMs equals the rule's;
            // for example, a rule cycle of 10 selects the first task with 10.
            var task = rootObject.Applications[0].Tasks.FirstOrDefault(searchTask => searchTask.CycleTimeMs.Equals(taskCycleTime));
            // The new block goes into the first POU of that task whose name differs from the given
            // literal.
            var goodFunctionInstance = task.POUs.FirstOrDefault(pou => !pou.Name.Equals("21aa82fc-e737-4e55-9221-b3abbd8f3659")).CreateFunctionBlock(funcTypeDefinition);
            goodFunctionInstance.InstanceNumber = reloadedFuncInstNumber;
            goodFunctionInstance.ExecutionOrder = reloadedFuncInstOrder;

            cdsTool.Store(iedNso);


            progressBar.UpdateProgress(80);
            // Type data references are released before the new navigator object is looked up by
            // the new instance's ObjectId.
            var typeDataMemoryHandler = iedNso.PCMObjectType as IPCMPaDSMemoryHandling;
            typeDataMemoryHandler.ReleaseTypedataReferences(iedNso);

            parameterDataServer = iedNso.Kernel.GetServiceTool("ParameterDataServer") as IParameterDataServer;

            var newFuncInst = iedNso.Descendants().FirstOrDefault(nso => nso.GuidValue.Equals(goodFunctionInstance.ObjectId));

            if (newFuncInst == null || oldEditedParams == null)
            {
                return;
            }

            // Each parameter of the new instance whose IEC 61850 name matches a captured one gets
            // the old value. Parameters without a match are left unchanged, and with duplicate
            // names the first captured value wins.
            var newEditedParams = parameterDataServer.GetParameters(newFuncInst);
            foreach (var newEditedParam in newEditedParams)
            {
                var oldParam = oldEditedParams.FirstOrDefault(param => param.Item1.Equals(newEditedParam.TypeData.IEC61850Name));
                if (oldParam == null)
                {
                    continue;
                }
                newEditedParam.SetValue(oldParam.Item2);
            }
            progressBar.UpdateProgress(85);
        }

        /// <summary>
        /// ShowDialog returns only when the dialog is closed, which the repair task does on success
        /// or failure.
        /// </summary>
        private void ShowProgressBar()
        {
            if (progressBar == null)
            {
                return;
            }
            progressBar.ControlBox = false;
            progressBar.FormBorderStyle = FormBorderStyle.FixedDialog;
            progressBar.MaximizeBox = false;
            progressBar.MinimizeBox = false;
            progressBar.ShowDialog();
        }

        private void UpdateProgress(int percent)
        {
            progressBar.UpdateProgress(percent);
        }

        /// <summary>
        /// Removes every tACT OUT element whose guid attribute equals HzAdpFail case-sensitively,
        /// then saves the file; elements without a guid attribute are kept. Any failure is reported
        /// as a tool message and not rethrown.
        /// </summary>
        private static void Patch_TypeData_For_5_1_1(IPCMNavigatorStructureObject iedNso, string typeDataFilePath)
        {
            bool isReload;
            if (MustRemoveBadSignal(iedNso, out isReload))
            {
                try
                {
                    XNamespace actNamespace = "tACT.dravevio.com";
                    var xDoc = XDocument.Load(typeDataFilePath);
                    if (xDoc.Root != null)
                    {
                        xDoc.Root.Descendants(actNamespace + "OUT")
                            .Where(
                                e =>
                                            {
                                                var guidAttribute = e.Attribute("guid");
                                                return guidAttribute != null && guidAttribute.Value.Equals(HzAdpFail);
                                            }).Remove();
                        xDoc.Save(typeDataFilePath);

                        // Type data is reloaded only when MustRemoveBadSignal computed the state
                        // in this call.
                        if (isReload)
                        {
                            TryTypeDataLoading(iedNso, true);
                        }
                    }
                }
                catch
                {
                    new PCMToolMessage("Cannot patch " + typeDataFilePath, Category.Exception, string.Empty, iedNso.Caption);
                }
            }
        }


        /// <summary>
        /// Returns true when the cached or computed HzAdpFail state is Missing; the TIGER_CONF
        /// property keeps the state, so the application is searched once per IED. Example: the
        /// first call computes Missing, stores it and sets isReload; a later call reads Missing and
        /// returns true with isReload false.
        /// </summary>
        private static bool MustRemoveBadSignal(IPCMNavigatorStructureObject iedNso, out bool isReload)
        {
            isReload = false;
            var version = ConPackUtilities.ConPackUtilities.GetOrderCodeVersion(iedNso);
            // Only order code version 1G is checked; any other version returns false without
            // reading or writing the property.
            if (!version.Equals("1G"))
            {
                return false;
            }

            var missing = Enum.GetName(typeof(Is), Is.Missing);
            var unknown = Enum.GetName(typeof(Is), Is.Unknown);

            object signalState = unknown;
            if (!iedNso.TryGetPropertyValue("LD0.LDEV1.HzAdpFail.stVal", "TIGER_CONF", ref signalState))
            {
                // Unknown is written first, so if the search throws before the state is stored,
                // the catch finds the property and deletes it.
                iedNso.SetPropertyValue("LD0.LDEV1.HzAdpFail.stVal", "TIGER_CONF", typeof(string), unknown);
                try
                {
                    signalState = Enum.GetName(typeof(Is), FindBadSignalInApplication(iedNso));
                    iedNso.SetPropertyValue("LD0.LDEV1.HzAdpFail.stVal", "TIGER_CONF", typeof(string), signalState);
                    if ((string)signalState == missing)
                    {
                        isReload = true;
                    }
                }
                catch (Exception)
                {
                    // Deleting the property makes the next call search again instead of reading
                    // Unknown; this call returns false.
                    if (iedNso.Dso.HasProperty("LD0.LDEV1.HzAdpFail.stVal", "TIGER_CONF"))
                    {
                        iedNso.Dso.DeletePropertySpec("LD0.LDEV1.HzAdpFail.stVal", "TIGER_CONF");
                    }
                    signalState = unknown;
                }
            }

            // A stored Existing or Unknown returns false.
            return (string)signalState == missing;
        }

        /// <summary>
        /// Throws when the Protection type or any instance of it is missing, which the caller turns
        /// into Unknown; otherwise reports whether the first instance has an output signal typed
        /// HzAdpFail.
        /// </summary>
        private static Is FindBadSignalInApplication(IPCMNavigatorStructureObject iedNso)
        {
            var cdsTool = (IPCMConfigurationDataServer_v2)iedNso.Kernel.GetServiceTool("ConfigurationDataServer");
            var funcTypeDef = cdsTool.GetCDSTypeSystem(iedNso).LookupFBTypeDescriptor(Guid.Parse(Protection));
            if (funcTypeDef == null)
            {
                throw new Exception();
            }

            var functionBlocksOfType = cdsTool.LookupFunctionBlocksOfType(iedNso, funcTypeDef);
            if (functionBlocksOfType == null || functionBlocksOfType.Length == 0)
            {
                throw new Exception();
            }

            var badSignalGuid = new Guid(HzAdpFail);
            var badFuncInst = functionBlocksOfType[0];
            return badFuncInst.GetSignals(Direction.Output).Any(
                signal =>
                signal.GetTypeDescriptor().TypeObjectId.Equals(badSignalGuid)) ? Is.Existing : Is.Missing;
        }
    }
}
