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
using DRAVEVIO.PCM.PCMInterfaces.Host;
using Xunit;

namespace Tiger.Tests
{
    public class DebugVerbTests
    {
        private static readonly XNamespace Common = "commonSA.dravevio.com";

        private static string Stored(TestHost host)
        {
            return Path.Combine(host.Kernel.PCMDataLocation, "CDS", host.Ied.GuidValue + ".xml");
        }

        private static DialogResult? Answer(Form form, string file)
        {
            return form.GetType().Name == "DialogForm"
                ? DialogDriver.ChooseFile(form, file)
                : form.Text.Contains("HW") ? DialogResult.Yes : DialogResult.OK;
        }

        [Fact]
        public void PopulateCdsStoresTheConfigurationOfTheTypeData()
        {
            using (var host = new TestHost(debugMode: true))
            {
                host.Verb("Populate CDS").PerformClick(host.Ied);
                var blocks = XDocument.Load(Stored(host)).Descendants(Common + "FB").Select(fb => (string)fb.Attribute("name"));
                Assert.Equal(new[] { "PHPTOV1", "PHPTOV2", "CTSRCTF1", "LD0" }, blocks);
            }
        }

        [Fact]
        public void AddTypeDataRegistersTheFilesAndPlacesTheIedUnderTheSubnetwork()
        {
            using (var host = new TestHost(debugMode: true))
            {
                string typeData = Path.Combine(host.Kernel.PCMDataLocation, "typedata.xml");
                File.Copy(Path.Combine(TestHost.ConnPackRoot, "Application Designs", "6.1", "ApplicationDesign.xml"), typeData);
                using (new DialogDriver(form => Answer(form, typeData)))
                    host.Verb("Add Type Data").PerformClick(host.Ied);

                string design = (string)host.Ied.Dso.GetPropertyValue("ADFilePath", "TIGER_CONF");
                string versionFolder = Path.Combine(TestHost.ConnPackRoot, "Application Designs", "6.1");
                Assert.Equal(Path.Combine(versionFolder, host.Ied.GuidValue + "_Substation_newAD.xml"), design);
                Assert.Equal(Path.Combine(versionFolder, host.Ied.GuidValue + "_Substation_newDevice.xml"), host.Ied.Dso.GetPropertyValue("DeviceFilePath", "TIGER_CONF"));
                var station = host.Kernel.Navigator.GetStructure(DataStructureType.STATION);
                Assert.Equal(DataStructureObjectType.IED61850SUBNETWORK, station.GetObject(host.Ied.GuidValue).GetParent().Dso.DataStructureObjectType);
                Assert.Equal("3.0", host.Ied.Dso.GetPropertyValue("IEDVersion"));
                var hardware = XDocument.Load(Stored(host)).Descendants(Common + "FB").Where(fb => ((string)fb.Attribute("name")).Contains("GGIO"));
                Assert.Equal(new[] { "120", "1", "100", "110" }, hardware.Select(fb => (string)fb.Attribute("instance")));
                foreach (string file in Directory.GetFiles(TestHost.ConnPackRoot, host.Ied.GuidValue + "*", SearchOption.AllDirectories)) File.Delete(file);
            }
        }

        [Fact]
        public void ADisplayConfigurationWrittenToTheDeviceReadsBackTheSame()
        {
            using (var host = new TestHost(debugMode: true))
            {
                var cds = (IPCMConfigurationDataServer)host.Kernel.GetServiceTool("ConfigurationDataServer");
                cds.GetRootIEDObject(host.Ied).LHMIDisplay.DisplayConfiguration = "<Display page=\"1\" />";
                host.Verb("GDE Write Test").PerformClick(host.Ied);
                string written = Path.Combine(((DeviceCommunication)host.Kernel.GetServiceTool("Communication")).DeviceFolder("127.0.0.1"), "LHMI", "display.xml");
                Assert.Equal("<Display page=\"1\" />", File.ReadAllText(written));

                string zipped = Path.Combine(host.Kernel.PCMDataLocation, "display.xml.gz");
                using (var gzip = new GZipStream(File.Create(zipped), CompressionMode.Compress))
                    gzip.Write(File.ReadAllBytes(written), 0, (int)new FileInfo(written).Length);
                cds.GetRootIEDObject(host.Ied).LHMIDisplay.DisplayConfiguration = null;
                using (var driver = new DialogDriver(form => Answer(form, zipped)))
                {
                    host.Verb("GDE Read Test").PerformClick(host.Ied);
                    Assert.Empty(driver.Seen);
                }
                Assert.Equal("<Display page=\"1\" />", cds.GetRootIEDObject(host.Ied).LHMIDisplay.DisplayConfiguration);
            }
        }

        [Fact]
        public void AFileThatIsNoGzipIsReportedAndReadAsItIs()
        {
            using (var host = new TestHost(debugMode: true))
            {
                string plain = Path.Combine(host.Kernel.PCMDataLocation, "display.gz");
                File.WriteAllText(plain, "<Display />");
                using (var driver = new DialogDriver(form => Answer(form, plain)))
                {
                    host.Verb("GDE Read Test").PerformClick(host.Ied);
                    Assert.Single(driver.Seen);
                }
                var cds = (IPCMConfigurationDataServer)host.Kernel.GetServiceTool("ConfigurationDataServer");
                Assert.Equal("<Display />", cds.GetRootIEDObject(host.Ied).LHMIDisplay.DisplayConfiguration);
            }
        }

        [Fact]
        public void AnActLayoutSavedAndLoadedBackGivesTheSamePositions()
        {
            using (var host = new TestHost(debugMode: true))
            {
                ((HostProjectDataServer)host.Kernel.ProjectDataServer).Open("Project");
                ((ConfigurationDataServer)host.Kernel.GetServiceTool("ConfigurationDataServer")).Resync(new HostTool("ACTMain"), host.Ied.GuidValue);
                var functions = host.Ied.GetAllNodesOnObject();
                for (int i = 0; i < functions.Length; i++)
                {
                    functions[i].Dso.CreatePropertySpec(new DRAVEVIO.PCM.Data.PropertySpec("ACTX", typeof(int), i * 10), "TIGER_CONF");
                    functions[i].Dso.CreatePropertySpec(new DRAVEVIO.PCM.Data.PropertySpec("ACTY", typeof(int), i * 20), "TIGER_CONF");
                }
                string layout = Path.Combine(host.Kernel.PCMDataLocation, "layout.xml");
                using (new DialogDriver(form => Answer(form, layout)))
                    host.Verb("Save ACT layout..").PerformClick(host.Ied);
                foreach (var function in functions) function.Dso.SetPropertyValue("ACTX", "TIGER_CONF", -1);

                using (new DialogDriver(form => Answer(form, layout)))
                    host.Verb("Load ACT layout..").PerformClick(host.Ied);

                Assert.Equal(Enumerable.Range(0, functions.Length).Select(i => i * 10), functions.Select(f => (int)f.Dso.GetPropertyValue("ACTX", "TIGER_CONF")));
            }
        }
    }
}
