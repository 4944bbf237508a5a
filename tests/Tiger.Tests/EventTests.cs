/*
 * Checks how the Tiger object type reacts to frame events: resyncs requested by other tools,
 * parameter changes that follow the links of the design, deleting an IED, and loading the object
 * type over a prepared data folder. Cds casts the service to the concrete ConfigurationDataServer
 * that offers Resync. Functions returns the IED's node captions sorted, so comparisons do not
 * depend on creation order.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Xml.Linq;
using DRAVEVIO.PCM.Data.EnumTypes;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.Communication;
using DRAVEVIO.PCM.PCMInterfaces.Connectivity;
using DRAVEVIO.PCM.PCMInterfaces.Host;
using Xunit;

namespace Tiger.Tests
{
    public class EventTests
    {
        private static ConfigurationDataServer Cds(TestHost host)
        {
            return (ConfigurationDataServer)host.Kernel.GetServiceTool("ConfigurationDataServer");
        }

        private static string[] Functions(TestHost host)
        {
            return host.Ied.GetAllNodesOnObject().Select(f => f.Caption).OrderBy(c => c).ToArray();
        }

        [Theory]
        [InlineData("HBUBAEAEANC1BNN1XG", 130)]
        [InlineData(TestHost.OrderCode61, 23000)]
        public void ResyncFromActCreatesTheFunctionsAndStoresTheAet(string orderCode, int aet)
        {
            using (var host = new TestHost(orderCode: orderCode))
            {
                ((HostProjectDataServer)host.Kernel.ProjectDataServer).Open("Project");
                // A resync from PST creates no functions.
                Cds(host).Resync(new HostTool("PST"), host.Ied.GuidValue);
                Assert.Empty(Functions(host));

                // A resync from ACTMain creates the four functions, and each row gives the AET
                // value expected for its order code.
                Cds(host).Resync(new HostTool("ACTMain"), host.Ied.GuidValue);
                Assert.Equal(new[] { "CTSRCTF1", "LD0", "PHPTOV1", "PHPTOV2" }, Functions(host));
                Assert.Equal(aet, host.Ied.Dso.GetPropertyValue("AET", "TIGER_CONF"));
            }
        }

        [Fact]
        public void ASourceParameterChangeReachesItsTargetsOnceWhileTheProjectIsOpen()
        {
            using (var host = new TestHost())
            {
                var pads = (ParameterDataServer)host.Kernel.GetServiceTool("ParameterDataServer");
                int targetChanges = 0;
                // Subscribed before the object type, so a change that goes round the linked pair is stopped here.
                pads.editedParameterChanged += (name, nso, oldValue, newValue, user, computer) =>
                {
                    if (name == "PHPTOV2.StrVal" && ++targetChanges > 1) throw new InvalidOperationException("The change went round the linked parameters.");
                    // Another tool refuses this value for the target.
                    if (name == "PHPTOV2.StrVal" && "refused".Equals(newValue)) throw new ArgumentException("refused");
                };
                var project = (HostProjectDataServer)host.Kernel.ProjectDataServer;
                project.Open("Project");
                // The ICM resync creates the functions whose parameters the links join.
                Cds(host).Resync(new HostTool("ICM"), host.Ied.GuidValue);
                // The first target of PHPTOV1.StrVal is not in the IED.
                string adFile = (string)host.Ied.Dso.GetPropertyValue("ADFilePath", "TIGER_CONF");
                var design = XDocument.Load(adFile);
                XNamespace common = "commonSA.dravevio.com";
                // Puts first a link whose target is not in the IED, so propagation must pass over
                // it and still reach PHPTOV2.
                design.Root.Descendants(common + "Link").First().AddBeforeSelf(new XElement(common + "Link", new XAttribute("source", "PHPTOV1.StrVal"), new XAttribute("target", "PHPTOV1.Removed")));
                design.Save(adFile);
                var source = host.Ied.GetAllNodesOnObject().Single(f => f.Caption == "PHPTOV1");
                // Resets the counter, sets the source parameter and returns the target's value
                // after the change.
                Func<string, object> change = value =>
                {
                    targetChanges = 0;
                    pads.GetEditedParameter(source, "PHPTOV1.StrVal", true).SetValue(value);
                    return pads.GetEditedParameter(host.Ied, "PHPTOV2.StrVal", true).GetValue();
                };

                // One source change must reach the target exactly once.
                Assert.Equal("1.3", change("1.3"));
                Assert.Equal(1, targetChanges);
                Assert.Equal("1.35", change("1.35"));
                // The handler throws for "refused", so this change does not arrive.
                change("refused");
                // A refused change does not stop later ones: 1.36 reaches the target.
                Assert.Equal("1.36", change("1.36"));
                project.Close();
                // With the project closed, 1.4 does not reach the target, which keeps 1.36.
                Assert.Equal("1.36", change("1.4"));
                project.Open("Project");
                // After the project is reopened, changes reach the target again.
                Assert.Equal("1.5", change("1.5"));
            }
        }

        [Fact]
        public void DeletingTheIedRemovesItsDownloadedSldFilesAndItsCachedTypeData()
        {
            using (var host = new TestHost(debugMode: true))
            {
                // Loads the SCL type data once, so a cached copy exists before the delete.
                host.Broker<ISCLTypeDataBroker>().GetSCLTypeData(host.Ied).GetTypeDataFile();
                var device = (IPCMDeviceCommunication)host.Kernel.GetServiceTool("Communication");
                device.WriteFile((string)host.Ied.Dso.GetPropertyValue("IPAddress"), "SLD/bay.sld", Encoding.UTF8.GetBytes("<Bay/>"), "ADMINISTRATOR", "");
                // Cancels every dialog of the read verb; this test only needs the SLD file it
                // downloads.
                using (new DialogDriver(form => DialogResult.Cancel))
                    host.Verb("GDE Read Test").PerformClick(host.Ied);
                // The downloaded SLD files go to a folder named after the IED's GUID under the
                // imported package data.
                string sld = Path.Combine(host.Kernel.PCMDataLocation, "FIConPackImportedCID", "REU615", "SLD", host.Ied.GuidValue.ToString());
                Assert.True(File.Exists(Path.Combine(sld, "bay.sld")));
                string adFile = (string)host.Ied.Dso.GetPropertyValue("ADFilePath", "TIGER_CONF");
                var changed = XDocument.Load(adFile);
                // Marks the design file, so a type data rebuilt after the delete can be told apart
                // from the old cache.
                changed.Root.SetAttributeValue("version", "changed");
                changed.Save(adFile);

                host.Substation.DeleteObject(host.Ied);

                // Deleting the IED removes its SLD folder.
                Assert.False(Directory.Exists(sld));
                var again = host.Substation.CreateObject(host.Bay, "REU615", host.Ied.GuidValue, "IED1");
                again.Dso.SetPropertyValue("OrderCode", TestHost.OrderCode61);
                string reloaded = host.Broker<ISCLTypeDataBroker>().GetSCLTypeData(again).GetTypeDataFile();
                // The new IED with the same GUID gets type data that carries the changed version,
                // so the old cached copy was dropped.
                Assert.Equal("changed", (string)XDocument.Load(reloaded).Root.Attribute("version"));
            }
        }

        [Fact]
        public void InitializeCleansTheListedVersionFoldersOnceWhileTheMarkerIsThere()
        {
            // A fresh temporary data folder, so the cleaning works only on what this test creates.
            string data = Path.Combine(Path.GetTempPath(), "TigerTests", Guid.NewGuid().ToString("N"));
            string designs = Path.Combine(data, "FIConPackImportedCID", "REU615", "Application Designs");
            foreach (string version in new[] { "5.1", "6.1" })
            {
                Directory.CreateDirectory(Path.Combine(designs, version, "sub"));
                File.WriteAllText(Path.Combine(designs, version, "conf.xml"), "<x/>");
            }
            // The marker file next to the version folders.
            File.WriteAllText(Path.Combine(designs, "upda2_0a.txt"), "");
            var kernel = new Kernel(data, "PCM600", false, new Version(5, 0));
            var tiger = kernel.LoadObjectType(Path.Combine(TestHost.ConnPackRoot, "PCMFrame", "bin", "Tiger.dll"), "DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ObjectType.TigerObject");

            // Loading the object type removes the files in 5.1 but keeps its subfolder.
            Assert.False(File.Exists(Path.Combine(designs, "5.1", "conf.xml")));
            Assert.True(Directory.Exists(Path.Combine(designs, "5.1", "sub")));
            Assert.True(File.Exists(Path.Combine(designs, "6.1", "conf.xml")));
            // 6.1 is left untouched and the marker is gone, so the cleaning does not run again on
            // the next load.
            Assert.False(File.Exists(Path.Combine(designs, "upda2_0a.txt")));
            ((IDisposable)tiger).Dispose();
            // Deletes the temporary folder after the object type is disposed.
            Directory.Delete(data, true);
        }
    }
}
