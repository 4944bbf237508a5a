using System;
using System.IO;
using System.Linq;
using DRAVEVIO.PCM.Data.EnumTypes;
using DRAVEVIO.PCM.PCMInterfaces;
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
                Cds(host).Resync(new HostTool("PST"), host.Ied.GuidValue);
                Assert.Empty(Functions(host));

                Cds(host).Resync(new HostTool("ACTMain"), host.Ied.GuidValue);
                Assert.Equal(new[] { "CTSRCTF1", "LD0", "PHPTOV1", "PHPTOV2" }, Functions(host));
                Assert.Equal(aet, host.Ied.Dso.GetPropertyValue("AET", "TIGER_CONF"));
            }
        }

        [Fact]
        public void ASourceParameterChangeReachesItsTargetOnce()
        {
            using (var host = new TestHost())
            {
                var project = (HostProjectDataServer)host.Kernel.ProjectDataServer;
                project.Open("Project");
                Cds(host).Resync(new HostTool("ICM"), host.Ied.GuidValue);
                var pads = (ParameterDataServer)host.Kernel.GetServiceTool("ParameterDataServer");
                int targetChanges = 0;
                pads.editedParameterChanged += (name, nso, oldValue, newValue, user, computer) => targetChanges += name == "PHPTOV2.StrVal" ? 1 : 0;
                var source = host.Ied.GetAllNodesOnObject().Single(f => f.Caption == "PHPTOV1");

                pads.GetEditedParameter(source, "PHPTOV1.StrVal", true).SetValue("1.3");

                Assert.Equal("1.3", pads.GetEditedParameter(host.Ied, "PHPTOV2.StrVal", true).GetValue());
                Assert.Equal(1, targetChanges);
                project.Close();
                pads.GetEditedParameter(source, "PHPTOV1.StrVal", true).SetValue("1.4");
                Assert.Equal("1.3", pads.GetEditedParameter(host.Ied, "PHPTOV2.StrVal", true).GetValue());
            }
        }

        [Fact]
        public void DeletingTheIedRemovesItsCacheFiles()
        {
            using (var host = new TestHost())
            {
                var other = host.Substation.CreateObject(host.Bay, "REU615", Guid.NewGuid(), "IED2");
                string cache = Path.Combine(host.Kernel.PCMDataLocation, "FIConPackImportedCID", "REU615");
                foreach (var ied in new[] { host.Ied, other })
                {
                    Directory.CreateDirectory(Path.Combine(cache, "TerminalDevice", ied.GuidValue.ToString()));
                    Directory.CreateDirectory(Path.Combine(cache, "SLD"));
                    File.WriteAllText(Path.Combine(cache, "SLD", ied.GuidValue + ".xml"), "<SLD/>");
                }

                host.Substation.DeleteObject(host.Ied);

                Assert.False(Directory.Exists(Path.Combine(cache, "TerminalDevice", host.Ied.GuidValue.ToString())));
                Assert.False(File.Exists(Path.Combine(cache, "SLD", host.Ied.GuidValue + ".xml")));
                Assert.True(Directory.Exists(Path.Combine(cache, "TerminalDevice", other.GuidValue.ToString())));
                Assert.True(File.Exists(Path.Combine(cache, "SLD", other.GuidValue + ".xml")));
            }
        }

        [Fact]
        public void InitializeCleansTheListedVersionFoldersOnceWhileTheMarkerIsThere()
        {
            string data = Path.Combine(Path.GetTempPath(), "TigerTests", Guid.NewGuid().ToString("N"));
            string designs = Path.Combine(data, "FIConPackImportedCID", "REU615", "Application Designs");
            foreach (string version in new[] { "5.1", "6.1" })
            {
                Directory.CreateDirectory(Path.Combine(designs, version, "sub"));
                File.WriteAllText(Path.Combine(designs, version, "conf.xml"), "<x/>");
            }
            File.WriteAllText(Path.Combine(designs, "upda2_0a.txt"), "");
            var kernel = new Kernel(data, "PCM600", false, new Version(5, 0));
            var tiger = kernel.LoadObjectType(Path.Combine(TestHost.ConnPackRoot, "PCMFrame", "bin", "Tiger.dll"), "DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ObjectType.TigerObject");

            Assert.False(File.Exists(Path.Combine(designs, "5.1", "conf.xml")));
            Assert.True(Directory.Exists(Path.Combine(designs, "5.1", "sub")));
            Assert.True(File.Exists(Path.Combine(designs, "6.1", "conf.xml")));
            Assert.False(File.Exists(Path.Combine(designs, "upda2_0a.txt")));
            ((IDisposable)tiger).Dispose();
            Directory.Delete(data, true);
        }
    }
}
