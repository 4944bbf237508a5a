/*
 * Checks how the object type caches, patches and repairs an IED's design and type data. Document
 * fetches the CDS type data XML through the broker, and reference identity between two calls shows
 * whether the design was reloaded. DesignFile reads the design path from the IED's ADFilePath
 * property in the TIGER_CONF category. The tests read files back from disk and check which verbs
 * are visible.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Linq;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.Connectivity;
using DRAVEVIO.PCM.PCMInterfaces.Connectivity.CDS;
using DRAVEVIO.PCM.PCMInterfaces.Host;
using DRAVEVIO.PCM.PCMInterfaces.Tools.CRW;
using DRAVEVIO.PCM.Utility.Logging;
using Xunit;

namespace Tiger.Tests
{
    public class TypeDataTests
    {
        /// <summary>
        /// This text is searched for in the design file to tell whether the patch removed the
        /// signal.
        /// </summary>
        private const string HzAdpFail = "0dc6240b-fea0-4c54-8fc4-4af9d2a84f49";
        private static readonly XNamespace Common = "commonSA.dravevio.com";

        private static XmlDocument Document(TestHost host, IPCMNavigatorStructureObject ied = null)
        {
            return host.Broker<IPCMCDSTypeDataBroker>().GetCDSTypeData(ied ?? host.Ied).TypeDataDocument;
        }

        private static string DesignFile(TestHost host)
        {
            return (string)host.Ied.Dso.GetPropertyValue("ADFilePath", "TIGER_CONF");
        }

        [Fact]
        public void TheDesignIsLoadedOncePerIedUntilItsPathChangesAnotherIedIsLoadedOrATransactionStarts()
        {
            using (var host = new TestHost())
            {
                var first = Document(host);
                // Two calls with nothing in between must return the same cached document.
                Assert.Same(first, Document(host));

                // Only obtaining a transaction dispatcher is enough to drop the cache.
                host.Broker<IPCMTransactionDispatcherBroker>().GetTransactionDispatcher(host.Ied);
                var afterTransaction = Document(host);
                Assert.NotSame(first, afterTransaction);

                var other = host.Substation.CreateObject(host.Bay, "REU615", Guid.NewGuid(), "IED2");
                other.Dso.SetPropertyValue("OrderCode", TestHost.OrderCode61);
                // Loading IED2's design replaces the cached one, so IED1's next request must load
                // again; IED2 needs an order code first.
                Document(host, other);
                var afterOther = Document(host);
                Assert.NotSame(afterTransaction, afterOther);

                var scl = host.Broker<ISCLTypeDataBroker>();
                // The SCL type data file is created before the move, so the later read shows it
                // follows the new path instead of keeping the earlier file.
                scl.GetSCLTypeData(host.Ied).GetTypeDataFile();
                string moved = Path.Combine(host.Kernel.PCMDataLocation, "moved", "design.xml");
                Directory.CreateDirectory(Path.GetDirectoryName(moved));
                var design = XDocument.Load(DesignFile(host));
                // The "moved" version attribute marks the copy, so whatever is read later can be
                // traced to it.
                design.Root.SetAttributeValue("version", "moved");
                design.Save(moved);
                host.Ied.Dso.SetPropertyValue("ADFilePath", "TIGER_CONF", moved);
                Assert.NotSame(afterOther, Document(host));
                Assert.Equal("moved", (string)XDocument.Load(scl.GetSCLTypeData(host.Ied).GetTypeDataFile()).Root.Attribute("version"));
            }
        }

        [Fact]
        public void The511PatchRemovesTheSignalThatThe1GApplicationLacksAndLeavesOtherVersionsAlone()
        {
            // With the G-suffixed order code the patch runs: the signal's property is recorded as
            // "Missing" and the text no longer appears in the design file. The default H code
            // keeps the text and gets no such property.
            using (var host = new TestHost(orderCode: "HBUBAEAEANC1BNN1XG"))
            {
                Document(host);

                Assert.Equal("Missing", host.Ied.Dso.GetPropertyValue("LD0.LDEV1.HzAdpFail.stVal", "TIGER_CONF"));
                Assert.DoesNotContain(HzAdpFail, File.ReadAllText(DesignFile(host)));
            }
            using (var host = new TestHost())
            {
                Document(host);
                Assert.False(host.Ied.Dso.HasProperty("LD0.LDEV1.HzAdpFail.stVal", "TIGER_CONF"));
                Assert.Contains(HzAdpFail, File.ReadAllText(DesignFile(host)));
            }
        }

        /// <summary>
        /// The verb shows only for the default order code with ConPackBuild below 5.1.3, empty or
        /// absent. Build 5.1.3 hides it, and so does the G code even at 5.1.2.
        /// </summary>
        [Theory]
        [InlineData(TestHost.OrderCode61, "5.1.2", true)]
        [InlineData(TestHost.OrderCode61, "", true)]
        [InlineData(TestHost.OrderCode61, null, true)]
        [InlineData(TestHost.OrderCode61, "5.1.3", false)]
        [InlineData("HBUBAEAEANC1BNN1XG", "5.1.2", false)]
        public void TheFixVerbIsShownForVersion61BelowBuild513(string orderCode, string build, bool visible)
        {
            using (var host = new TestHost(orderCode: orderCode))
            {
                // Null stands for the absent case, so the property spec is deleted instead of
                // being set.
                if (build == null)
                    host.Ied.Dso.DeletePropertySpec("ConPackBuild", "");
                else
                    host.Ied.Dso.SetPropertyValue("ConPackBuild", build);
                Assert.Equal(visible, host.Verb("Fix CDS Type Data").Visible);
            }
        }

        [Fact]
        public void TheFixMovesTheFaultyBlockToANewOneWithItsValuesAndRecordsTheBuild()
        {
            using (var host = new TestHost())
            {
                // Build 5.1.2 makes the fix verb visible, as the theory above shows.
                host.Ied.Dso.SetPropertyValue("ConPackBuild", "5.1.2");
                ((HostProjectDataServer)host.Kernel.ProjectDataServer).Open("Project");
                ((ConfigurationDataServer)host.Kernel.GetServiceTool("ConfigurationDataServer")).Resync(new HostTool("ACTMain"), host.Ied.GuidValue);
                var pads = (ParameterDataServer)host.Kernel.GetServiceTool("ParameterDataServer");
                var cds = (IPCMConfigurationDataServer)host.Kernel.GetServiceTool("ConfigurationDataServer");
                // Walks the first application's tasks, their POUs and function blocks, and holds
                // while any block is connected; opening the project and the ACTMain resync make
                // this true before the fix.
                Func<bool> connected = () => cds.GetRootIEDObject(host.Ied).Applications[0].Tasks.SelectMany(t => t.POUs).SelectMany(p => p.FunctionBlocks).Any(b => b.IsConnected());
                Assert.True(connected());
                var faulty = host.Ied.GetAllNodesOnObject().Single(f => f.Caption == "CTSRCTF1");
                // A non-default value on the faulty block lets the test show that values carry
                // over to the replacement.
                pads.GetEditedParameter(faulty, "CTSRCTF1.MinOpCur", true).SetValue("0.1");

                // The confirmation titled "CDS Type Data Fix" is answered Yes, and null is
                // returned for any other form.
                using (new DialogDriver(form => form.Text == "CDS Type Data Fix" ? DialogResult.Yes : (DialogResult?)null))
                    host.Verb("Fix CDS Type Data").PerformClick(host.Ied);

                var repaired = host.Ied.GetAllNodesOnObject().Single(f => f.Caption == "CTSRCTF1");
                // A new GUID shows the block was replaced, not edited in place.
                Assert.NotEqual(faulty.GuidValue, repaired.GuidValue);
                Assert.Equal("0.1", pads.GetEditedParameter(repaired, "CTSRCTF1.MinOpCur", true).GetValue());
                // Recording build 5.1.3 is also what hides the verb afterwards.
                Assert.Equal("5.1.3", host.Ied.Dso.GetPropertyValue("ConPackBuild"));
                Assert.Contains(PCMToolMessage.Log, line => line.Contains("CDS type data of IED1 fixed"));
                Assert.False(connected());
                Assert.False(host.Verb("Fix CDS Type Data").Visible);
            }
        }

        [Fact]
        public void SclTypeDataTempFoldersAreRemovedWhenATransactionStartsOrTheObjectTypeIsDisposed()
        {
            using (var host = new TestHost())
            {
                var sclTypeData = host.Broker<ISCLTypeDataBroker>().GetSCLTypeData(host.Ied);
                string file = sclTypeData.GetTypeDataFile();
                // The file is the design itself, so its root element is ApplicationDesign.
                Assert.Equal("ApplicationDesign", XDocument.Load(file).Root.Name.LocalName);

                host.Broker<IPCMTransactionDispatcherBroker>().GetTransactionDispatcher(host.Ied);
                // Starting a transaction removes the whole folder that holds the file, not only
                // the file.
                Assert.False(Directory.Exists(Path.GetDirectoryName(file)));

                // A new file is made after the transaction, and disposing the object type must
                // remove its folder as well.
                string afterTransaction = sclTypeData.GetTypeDataFile();
                ((IDisposable)host.Tiger).Dispose();
                Assert.False(Directory.Exists(Path.GetDirectoryName(afterTransaction)));
            }
        }
    }
}
