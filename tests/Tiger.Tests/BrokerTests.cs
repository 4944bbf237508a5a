/*
 * Checks the brokers that the Tiger object type publishes, as seen through a TestHost. Each test
 * builds a host, gets a broker by interface with host.Broker<T>() and checks what it returns for
 * the host's IED. The tests cover which dispatcher class a frame version selects, parameter and
 * resource directory lookup, cache reuse, communication ports, localised documents and strings,
 * and what disposing the object type or changing the culture does. SetCulture is the one shared
 * helper. The document test deletes the files it places under the static ConnPackRoot in a finally
 * block, so later tests find that folder as it was.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DRAVEVIO.PCM.Data.EnumTypes;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.Communication;
using DRAVEVIO.PCM.PCMInterfaces.Connectivity;
using DRAVEVIO.PCM.PCMInterfaces.Connectivity.CDS;
using DRAVEVIO.PCM.PCMInterfaces.Data.ParameterDataServer;
using DRAVEVIO.PCM.PCMInterfaces.Host;
using DRAVEVIO.PCM.Tools.ACTInterfaces;
using ParameterDispatcher.ParameterReader;
using ParameterDispatcher.ParameterReader.ParameterCache;
using Xunit;

namespace Tiger.Tests
{
    public class BrokerTests
    {
        /// <summary>
        /// Sets a PCMCultureInfo that pairs the terminology and culture for the host's IED, through
        /// the kernel's "Localizer" tool descriptor. Later broker calls for that IED are expected
        /// to follow the new terminology, as DesignResourcesAreRebuiltWhenTheTerminologyChanges
        /// shows.
        /// </summary>
        private static void SetCulture(TestHost host, Terminology terminology, string culture)
        {
            ((Localizer)host.Kernel.GetToolDescriptorInstance("Localizer")).SetCulture(host.Ied, new PCMCultureInfo(terminology, CultureInfo.GetCultureInfo(culture)));
        }

        /// <summary>
        /// Each row pairs a frame version with the expected runtime class names of the three
        /// dispatchers. For example, frame "4.8" must give ACTDispatcherV4,
        /// CDSTypeDataDispatcher_v6 and SCLTypeData_9. Only the type name is compared, not the
        /// behaviour.
        /// </summary>
        [Theory]
        [InlineData("4.7", "ACTDispatcher_V2", "CDSTypeDataDispatcher", "SCLTypeData_7")]
        [InlineData("4.8", "ACTDispatcherV4", "CDSTypeDataDispatcher_v6", "SCLTypeData_9")]
        public void DispatchersFollowTheFrameVersion(string frame, string act, string cdsTypeData, string sclTypeData)
        {
            using (var host = new TestHost(frameVersion: new Version(frame)))
            {
                Assert.Equal(act, host.Broker<IPCMACTDispatcherBroker>().GetPCMACTDispatcher(host.Ied).GetType().Name);
                Assert.Equal(cdsTypeData, host.Broker<IPCMCDSTypeDataBroker>().GetCDSTypeData(host.Ied).GetType().Name);
                Assert.Equal(sclTypeData, host.Broker<ISCLTypeDataBroker>().GetSCLTypeData(host.Ied).GetType().Name);
            }
        }

        [Fact]
        public void ParametersOfALogicalNodeComeWithTheirNamesAndTheResourceDirectory()
        {
            using (var host = new TestHost())
            {
                // Creates a PHPTOV1 function under the IED, so the lookups run on a logical node
                // rather than on the IED itself.
                var function = host.Substation.CreateObject(host.Ied, "Function", Guid.NewGuid(), "PHPTOV1");
                string directory;
                string mappedDirectory;
                Assert.NotEmpty(host.Broker<IPCMGetLanguageMappedParameterDataBroker>().GetLanguageMappedParametersForLNs(function, out mappedDirectory));
                Assert.NotEmpty(host.Broker<IPCMGetLanguageMappedParameterDataBroker>().GetParametersForLNs(function, out directory));
                // The language-mapped call must name the EN/IEC language support folder of the 6.1
                // application design, and the plain call must give the same folder.
                Assert.Equal(Path.Combine(TestHost.ConnPackRoot, "Application Designs", "6.1", "Language Support", "EN", "IEC"), mappedDirectory);
                Assert.Equal(mappedDirectory, directory);
            }
        }

        [Fact]
        public void OneParameterCacheIsKeptForTheSameIedAndReplacedForAnother()
        {
            using (var host = new TestHost())
            {
                var broker = host.Broker<IParameterCacheBroker>();
                var cache = broker.GetParameterCache(host.Ied);
                // Asking twice for the same IED returns the very same cache instance.
                Assert.Same(cache, broker.GetParameterCache(host.Ied));
                // The second IED gets the same order code, so a new cache comes from the change of
                // IED and not from a different device type.
                var other = host.Substation.CreateObject(host.Bay, "REU615", Guid.NewGuid(), "IED2");
                other.Dso.SetPropertyValue("OrderCode", TestHost.OrderCode61);
                Assert.NotSame(cache, broker.GetParameterCache(other));
                // After another IED was asked for, the first IED no longer gets its old cache
                // back; the broker keeps only the cache of the IED it was last asked for.
                Assert.NotSame(cache, broker.GetParameterCache(host.Ied));
            }
        }

        [Fact]
        public void TheRearAndFrontPortsNameTheirAddressParameters()
        {
            using (var host = new TestHost())
            {
                // Single() requires exactly one supported protocol. Its ports are compared in
                // order, front port first.
                var ports = host.Broker<IPCMParameterForCommunicationBroker>().SupportedProtocols.Single().Ports;
                Assert.Equal(new[] { "LD0.LLN0.NamPlt.eIpFront", "LD0.LLN0.NamPlt.eIp" }, ports.Select(p => p.AddressParameterName));
                Assert.Equal(new[] { "Front port", "Rear port 1" }, ports.Select(p => p.Name));
            }
        }

        /// <summary>
        /// setVal counts as an IP address only with the edition-2 flag, while NamPlt.eIp counts as
        /// one even without it.
        /// </summary>
        [Theory]
        [InlineData("LD0.LLN0.IPAddr.setVal", true, true)]
        [InlineData("LD0.LLN0.IPAddr.setVal", false, false)]
        [InlineData("LD0.LLN0.NamPlt.eIp", false, true)]
        public void IpAddressParametersDependOnTheSclEdition(string nativeName, bool edition2, bool isAddress)
        {
            using (var host = new TestHost())
                Assert.Equal(isAddress, host.Broker<IPCMParameterTypeDataBroker>().IsIPAddress(nativeName, edition2));
        }

        [Fact]
        public void DocumentsAreTakenLocalisedElseInEnglishAndTheLabelFileFromTheOrderCode()
        {
            using (var host = new TestHost())
            {
                string documents = Path.Combine(TestHost.ConnPackRoot, "Documents");
                string english = Path.Combine(documents, "EN", "IEC");
                Directory.CreateDirectory(english);
                Directory.CreateDirectory(Path.Combine(documents, "DE", "IEC"));
                // The files are empty; only their names and folders matter to the lookup.
                File.WriteAllText(Path.Combine(english, "615 Series Technical Manual_M.pdf"), "");
                File.WriteAllText(Path.Combine(english, "615 Series Operation Manual_M.pdf"), "");
                // Only the Operation Manual exists in the German folder, so the two manuals show
                // both the localised path and the English fallback.
                File.WriteAllText(Path.Combine(documents, "DE", "IEC", "615 Series Operation Manual_M.pdf"), "");
                File.WriteAllText(Path.Combine(english, "LabelPrint.exe"), "");
                File.WriteAllText(Path.Combine(english, "BN"), "");
                SetCulture(host, Terminology.IEC, "de-DE");
                try
                {
                    var verbs = host.Broker<IPCMDocumentViewer>().GetDocumentVerbs(host.Ied).ToDictionary(v => v.Caption, v => v.Path);
                    // With the de-DE culture, the Operation Manual comes from DE/IEC and the
                    // Technical Manual falls back to EN/IEC.
                    Assert.Equal(Path.Combine(documents, "DE", "IEC", "615 Series Operation Manual_M.pdf"), verbs["Operation Manual"]);
                    Assert.Equal(Path.Combine(english, "615 Series Technical Manual_M.pdf"), verbs["Technical Manual"]);
                    // The label printing verb path is the executable, then "?", then the BN file
                    // path in double quotes.
                    Assert.Equal(Path.Combine(english, "LabelPrint.exe") + "?\"" + Path.Combine(english, "BN") + "\"", verbs["Label Printing"]);
                }
                finally
                {
                    // Removing the whole Documents folder keeps these placeholder files from
                    // reaching other tests that share ConnPackRoot.
                    Directory.Delete(documents, true);
                }
            }
        }

        [Fact]
        public void StringsComeFromTheDesignResourcesWithTheirFallbacks()
        {
            using (var host = new TestHost())
            {
                var localization = host.Broker<IPCMLocalization_v3>();
                Assert.Equal("Start value", localization.GetString("StrVal", CultureInfo.GetCultureInfo("en-US"), Terminology.IEC, host.Ied));
                // The same key gives a different text per terminology. With fi-FI and ANSI the
                // English ANSI text comes back, so a culture without resources falls back to
                // English.
                Assert.Equal("Pickup value", localization.GetString("StrVal", CultureInfo.GetCultureInfo("fi-FI"), Terminology.ANSI, host.Ied));
                // An unknown key comes back unchanged as its own text.
                Assert.Equal("NoSuchKey", localization.GetString("NoSuchKey", CultureInfo.GetCultureInfo("en-US"), Terminology.IEC, host.Ied));
                Assert.Equal("Start value", host.Broker<IPCMLocalization>().GetString("StrVal", CultureInfo.GetCultureInfo("en-US"), Terminology.IEC));
                // This broker takes the terminology as a string and returns a dictionary keyed by
                // resource name.
                Assert.Equal("Pickup value", host.Broker<IPCMLanguageMappingBroker>().GetCommunicationEventDescriptions(CultureInfo.GetCultureInfo("en-US"), "ANSI")["StrVal"]);
            }
        }

        [Fact]
        public void SupportedCulturesAreListedFromTheLanguageFolders()
        {
            using (var host = new TestHost())
            {
                var cultures = host.Broker<IPCMLocalization_v3>().GetSupportedCultures(host.Ied).Select(c => c.Culture.Name + " " + c.Terminology).ToArray();
                Assert.Equal("en IEC", cultures[0]);
                // Only the first entry has a fixed place. The rest are sorted before comparing and
                // include "en IEC" a second time.
                Assert.Equal(new[] { "en ANSI", "en IEC", "en IEC61850" }, cultures.Skip(1).OrderBy(c => c));
            }
        }

        [Fact]
        public void DisposeLetsGoOfTheDocumentsAndALaterCallLoadsAgain()
        {
            using (var host = new TestHost())
            {
                var broker = host.Broker<IPCMCDSTypeDataBroker>();
                var document = broker.GetCDSTypeData(host.Ied).TypeDataDocument;

                ((IDisposable)host.Tiger).Dispose();

                // Disposing the object type drops the loaded document, so the same broker instance
                // loads a new one on the next call.
                Assert.NotSame(document, broker.GetCDSTypeData(host.Ied).TypeDataDocument);
            }
        }

        [Fact]
        public void AnIedWithoutOrderCodeAsksItsDesignVersionOnceAndKeepsIt()
        {
            // A COM600 host with an empty order code cannot take the design version from the order
            // code, so a dialog asks for it.
            using (var host = new TestHost("COM600", orderCode: ""))
            {
                var provider = host.Broker<IResourceManagerProvider>();
                // The driver answers OK to every modal dialog and records each one in Seen.
                using (var driver = new DialogDriver(form => DialogResult.OK))
                {
                    Assert.Equal("PHPTOV", provider.GetApplicationDesignResources(host.Ied).GetString("PHPTOV"));
                    Assert.Equal(Path.Combine(TestHost.ConnPackRoot, "Application Designs", "6.1", "Language Support", "EN", "IEC61850"),
                        provider.GetApplicationDesignResourceDirectory(host.Ied));
                    // Two resource calls raise only one dialog, so the answer is kept for the IED.
                    // The folder also ends in IEC61850, unlike the IEC folder of the order-code
                    // IED.
                    Assert.Single(driver.Seen);
                }
            }
        }

        [Fact]
        public void DesignResourcesAreRebuiltWhenTheTerminologyChanges()
        {
            using (var host = new TestHost())
            {
                var provider = host.Broker<IResourceManagerProvider>();
                Assert.Equal("Start value", provider.GetApplicationDesignResources(host.Ied).GetString("StrVal"));
                SetCulture(host, Terminology.ANSI, "en");
                // The same provider returns the ANSI text after SetCulture, so the resources are
                // not kept from the earlier call.
                Assert.Equal("Pickup value", provider.GetApplicationDesignResources(host.Ied).GetString("StrVal"));
            }
        }
    }
}
