/*
 * Runs the debug-mode verbs of the Tiger object type through host.Verb(...).PerformClick and
 * checks their effects on the configuration data server, on the IED's properties, on files under
 * the data location and on the device behind the communication tool. The helpers read the CDS root
 * object of the IED and its function blocks, the design file path kept in the TIGER_CONF category,
 * and the communication tool together with the IED's IPAddress. Answer is the dialog callback the
 * verb tests share. Tests that change the design file or the connectivity package restore or
 * delete what they wrote.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Xml.Linq;
using DRAVEVIO.PCM.Data.EnumTypes;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData;
using DRAVEVIO.PCM.PCMInterfaces.Communication;
using DRAVEVIO.PCM.PCMInterfaces.Host;
using DRAVEVIO.PCM.PCMInterfaces.Tools.CRW;
using Xunit;

namespace Tiger.Tests
{
    public class DebugVerbTests
    {
        /// <summary>
        /// Namespace of the FB and Link elements in the application design files.
        /// </summary>
        private static readonly XNamespace Common = "commonSA.dravevio.com";

        private static IPCMConfigurationDataServer_v2 Cds(TestHost host)
        {
            return (IPCMConfigurationDataServer_v2)host.Kernel.GetServiceTool("ConfigurationDataServer");
        }

        /// <summary>
        /// Flattens applications, tasks, POUs and function blocks in that nesting order, which sets
        /// the order of the names the tests compare.
        /// </summary>
        private static IFunctionBlock[] Blocks(TestHost host)
        {
            return Cds(host).GetRootIEDObject(host.Ied).Applications.SelectMany(a => a.Tasks).SelectMany(t => t.POUs).SelectMany(p => p.FunctionBlocks).ToArray();
        }

        private static string DesignFile(TestHost host)
        {
            return (string)host.Ied.Dso.GetPropertyValue("ADFilePath", "TIGER_CONF");
        }

        private static IPCMDeviceCommunication Device(TestHost host)
        {
            return (IPCMDeviceCommunication)host.Kernel.GetServiceTool("Communication");
        }

        private static string Address(TestHost host)
        {
            return (string)host.Ied.Dso.GetPropertyValue("IPAddress");
        }

        /// <summary>
        /// File dialogs get the path typed and accepted by ChooseFile, which returns null, so the
        /// driver neither records them in Seen nor sets their result. A form whose title contains
        /// "HW" gets Yes, and any other form gets OK.
        /// </summary>
        private static DialogResult? Answer(Form form, string file)
        {
            return form.GetType().Name == "DialogForm"
                ? DialogDriver.ChooseFile(form, file)
                : form.Text.Contains("HW") ? DialogResult.Yes : DialogResult.OK;
        }

        [Fact]
        public void PopulateCdsRebuildsTheConfigurationFromTheCurrentTypeDataAndStoresIt()
        {
            using (var host = new TestHost(debugMode: true))
            {
                // The starting design holds four function blocks.
                Assert.Equal(4, Blocks(host).Length);
                string design = DesignFile(host);
                string original = File.ReadAllText(design);
                var changed = XDocument.Load(design);
                // Removes PHPTOV2 from the design file, so Populate CDS has a smaller design to
                // rebuild from.
                changed.Descendants(Common + "FB").Single(fb => (string)fb.Attribute("name") == "PHPTOV2").Remove();
                changed.Save(design);

                host.Verb("Populate CDS").PerformClick(host.Ied);
                Assert.Equal(new[] { "PHPTOV1", "CTSRCTF1", "LD0" }, Blocks(host).Select(b => b.Name));

                File.WriteAllText(design, original);
                host.Broker<IPCMTransactionDispatcherBroker>().GetTransactionDispatcher(host.Ied);
                Cds(host).ReLoadTypeData(host.Ied);
                // After the original design is restored and the type data reloaded, the list still
                // has three blocks, so the configuration Populate CDS built is the one kept.
                Assert.Equal(new[] { "PHPTOV1", "CTSRCTF1", "LD0" }, Blocks(host).Select(b => b.Name));
            }
        }

        [Fact]
        public void AddTypeDataRegistersTheFilesAndPlacesTheIedUnderTheSubnetwork()
        {
            using (var host = new TestHost(debugMode: true))
            {
                // A copy of the 6.1 design placed in the data location is the file the verb's
                // dialog will be given.
                string typeData = Path.Combine(host.Kernel.PCMDataLocation, "typedata.xml");
                File.Copy(Path.Combine(TestHost.ConnPackRoot, "Application Designs", "6.1", "ApplicationDesign.xml"), typeData);
                using (new DialogDriver(form => Answer(form, typeData)))
                    host.Verb("Add Type Data").PerformClick(host.Ied);

                string versionFolder = Path.Combine(TestHost.ConnPackRoot, "Application Designs", "6.1");
                // The verb copies the chosen design into the 6.1 version folder under a name made
                // of the IED's GUID and a fixed suffix, and points ADFilePath at that copy.
                Assert.Equal(Path.Combine(versionFolder, host.Ied.GuidValue + "_Substation_newAD.xml"), DesignFile(host));
                Assert.Equal(Path.Combine(versionFolder, host.Ied.GuidValue + "_Substation_newDevice.xml"), host.Ied.Dso.GetPropertyValue("DeviceFilePath", "TIGER_CONF"));
                var station = host.Kernel.Navigator.GetStructure(DataStructureType.STATION);
                // After the verb the IED sits under an IEC 61850 subnetwork in the station
                // structure.
                Assert.Equal(DataStructureObjectType.IED61850SUBNETWORK, station.GetObject(host.Ied.GuidValue).GetParent().Dso.DataStructureObjectType);
                Assert.Equal("3.0", host.Ied.Dso.GetPropertyValue("IEDVersion"));
                // The GGIO instance numbers are compared in block order, as Blocks returns them.
                Assert.Equal(new[] { 120, 1, 100, 110 }, Blocks(host).Where(b => b.Name.Contains("GGIO")).Select(b => b.InstanceNumber));
                // Deletes every file named after this IED's GUID, so the staged package holds no
                // copies for later tests.
                foreach (string file in Directory.GetFiles(TestHost.ConnPackRoot, host.Ied.GuidValue + "*", SearchOption.AllDirectories)) File.Delete(file);
            }
        }

        [Fact]
        public void ADisplayConfigurationIsWrittenToTheDevice()
        {
            using (var host = new TestHost(debugMode: true))
            {
                Cds(host).GetRootIEDObject(host.Ied).LHMIDisplay.DisplayConfiguration = "<Display page=\"1\" />";
                host.Verb("GDE Write Test").PerformClick(host.Ied);
                // Reads the written file back from the device at LHMI/display.xml with the
                // ADMINISTRATOR user and an empty password.
                Assert.Equal("<Display page=\"1\" />", Encoding.UTF8.GetString(Device(host).ReadFile(Address(host), "LHMI/display.xml", "ADMINISTRATOR", "")));
            }
        }

        [Fact]
        public void TheChosenDisplayFileAndTheSldFilesOfTheDeviceBecomeTheDisplayConfiguration()
        {
            using (var host = new TestHost(debugMode: true))
            {
                // Places an SLD file on the device, so the read verb has SLD content to append.
                Device(host).WriteFile(Address(host), "SLD/bay.sld", Encoding.UTF8.GetBytes("<Bay />"), "ADMINISTRATOR", "");
                string zipped = Path.Combine(host.Kernel.PCMDataLocation, "display");
                // Writes the 11 UTF-8 bytes of "<Display />" gzip-compressed into a file named
                // "display".
                using (var gzip = new GZipStream(File.Create(zipped), CompressionMode.Compress))
                    gzip.Write(Encoding.UTF8.GetBytes("<Display />"), 0, 11);
                byte[] chosen = File.ReadAllBytes(zipped);
                using (var driver = new DialogDriver(form => Answer(form, zipped)))
                {
                    host.Verb("GDE Read Test").PerformClick(host.Ied);
                    // The only dialog is the file dialog, which ChooseFile leaves out of Seen, so
                    // no other message was shown.
                    Assert.Empty(driver.Seen);
                }
                // The resulting configuration is the unzipped display followed by the device's SLD
                // content.
                Assert.Equal("<Display /><Bay />", Cds(host).GetRootIEDObject(host.Ied).LHMIDisplay.DisplayConfiguration);
                // The chosen file is left byte for byte as it was.
                Assert.Equal(chosen, File.ReadAllBytes(zipped));
            }
        }

        [Fact]
        public void AFileThatIsNoGzipIsReportedAndReadAsItIsLeavingOtherFilesAlone()
        {
            using (var host = new TestHost(debugMode: true))
            {
                // Plain text under a .gz name, next to a file whose name is the same without the
                // extension.
                string plain = Path.Combine(host.Kernel.PCMDataLocation, "display.gz");
                string sibling = Path.Combine(host.Kernel.PCMDataLocation, "display");
                File.WriteAllText(plain, "<Display />");
                File.WriteAllText(sibling, "kept");
                using (var driver = new DialogDriver(form => Answer(form, plain)))
                {
                    host.Verb("GDE Read Test").PerformClick(host.Ied);
                    // The one recorded dialog is the report that the file is not gzip.
                    Assert.Single(driver.Seen);
                }
                Assert.Equal("<Display />", Cds(host).GetRootIEDObject(host.Ied).LHMIDisplay.DisplayConfiguration);
                // The file named like the .gz without its extension keeps its content.
                Assert.Equal("kept", File.ReadAllText(sibling));
            }
        }

        [Fact]
        public void AnActLayoutSavedAndLoadedBackGivesTheSamePositions()
        {
            using (var host = new TestHost(debugMode: true))
            {
                ((HostProjectDataServer)host.Kernel.ProjectDataServer).Open("Project");
                ((ConfigurationDataServer)host.Kernel.GetServiceTool("ConfigurationDataServer")).Resync(new HostTool("ACTMain"), host.Ied.GuidValue);
                // The ACTMain resync with the project open creates the IED's functions, so the
                // layout has nodes to store.
                var functions = host.Ied.GetAllNodesOnObject();
                for (int i = 0; i < functions.Length; i++)
                {
                    // Gives each function distinct coordinates, for example ACTX 20 and ACTY 40
                    // for the third.
                    functions[i].Dso.CreatePropertySpec(new DRAVEVIO.PCM.Data.PropertySpec("ACTX", typeof(int), i * 10), "TIGER_CONF");
                    functions[i].Dso.CreatePropertySpec(new DRAVEVIO.PCM.Data.PropertySpec("ACTY", typeof(int), i * 20), "TIGER_CONF");
                }
                string layout = Path.Combine(host.Kernel.PCMDataLocation, "layout.xml");
                using (new DialogDriver(form => Answer(form, layout)))
                    host.Verb("Save ACT layout..").PerformClick(host.Ied);
                // Overwrites every ACTX, so only a load from the layout file can bring the values
                // back.
                foreach (var function in functions) function.Dso.SetPropertyValue("ACTX", "TIGER_CONF", -1);

                using (new DialogDriver(form => Answer(form, layout)))
                    host.Verb("Load ACT layout..").PerformClick(host.Ied);

                // Each function must have ACTX back at its index times 10.
                Assert.Equal(Enumerable.Range(0, functions.Length).Select(i => i * 10), functions.Select(f => (int)f.Dso.GetPropertyValue("ACTX", "TIGER_CONF")));
            }
        }
    }
}
