/*
 * Checks how the Tiger object type handles properties of the IED's data structure object: what
 * opening a project resets, which revision properties are browsable, how IEDType values are
 * stored, and how the parameter fixes provider finds an IED version. The assembly attribute turns
 * off parallel test runs, so tests that read the shared PCMToolMessage.Log or use the staged
 * package root run one after another.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using DRAVEVIO.PCM.Data;
using DRAVEVIO.PCM.Data.EnumTypes;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.Host;
using DRAVEVIO.PCM.Utility.Logging;
using ParameterDispatcher.ParameterReader;
using ParameterDispatcher.ParameterReader.TypedataFixes;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tiger.Tests
{
    public class PlantStructureTests
    {
        [Fact]
        public void ProjectOpenResetsTheCrwFlagAndConPackRevisionOfEachIed()
        {
            using (var host = new TestHost())
            {
                // Sets CRWOngoing true and an older ConPackRevision before the project opens.
                host.Ied.Dso.CreatePropertySpec(new PropertySpec("CRWOngoing", typeof(bool), true), "TIGER_CONF");
                host.Ied.Dso.SetPropertyValue("ConPackRevision", "5.0");
                ((HostProjectDataServer)host.Kernel.ProjectDataServer).Open("Project");
                // Opening the project sets CRWOngoing to false and ConPackRevision to "6.1".
                Assert.Equal(false, host.Ied.Dso.GetPropertyValue("CRWOngoing", "TIGER_CONF"));
                Assert.Equal("6.1", host.Ied.Dso.GetPropertyValue("ConPackRevision"));
            }
        }

        [Fact]
        public void OnlyTheRevisionPropertyOfTheIedTypeIsBrowsable()
        {
            using (var host = new TestHost())
            {
                // Two revision properties; only the one named after this IED's type should be
                // browsable.
                host.Ied.Dso.CreatePropertySpec(new PropertySpec("RevisionREU615", typeof(string)));
                host.Ied.Dso.CreatePropertySpec(new PropertySpec("RevisionREU620", typeof(string)));
                host.Broker<IPropertyDescriptorBroker>().InitializePropertyAttributes(host.Ied.Dso, host.Tiger);
                var specs = ((PropertyBag)host.Ied.Dso.GetPropertyTable()).Properties;
                // RevisionREU620 and RevisionTiger are hidden, while OrderCode stays browsable.
                Assert.Contains(BrowsableAttribute.Yes, specs.Single(p => p.Name == "RevisionREU615").Attributes);
                Assert.Contains(BrowsableAttribute.No, specs.Single(p => p.Name == "RevisionREU620").Attributes);
                Assert.Contains(BrowsableAttribute.No, specs.Single(p => p.Name == "RevisionTiger").Attributes);
                Assert.Contains(BrowsableAttribute.Yes, specs.Single(p => p.Name == "OrderCode").Attributes);
            }
        }

        [Fact]
        public void IedTypeIsStoredInTheEnumSpellingOrResetToItsDefault()
        {
            using (var host = new TestHost())
            {
                // A lower-case value is stored in the enum's spelling.
                host.Ied.Dso.SetPropertyValue("IEDType", "reu615");
                Assert.Equal("REU615", host.Ied.Dso.GetPropertyValue("IEDType"));
                // A different type is not kept: the value goes back to REU615 and an error line
                // naming REF615 is logged.
                host.Ied.Dso.SetPropertyValue("IEDType", "REF615");
                Assert.Equal("REU615", host.Ied.Dso.GetPropertyValue("IEDType"));
                Assert.Contains(PCMToolMessage.Log, line => line.Contains("REF615") && line.StartsWith("[Error]"));
            }
        }

        /// <summary>
        /// The version the parameter fixes are made for: from the order code, else the IED's
        /// IEDVersion, else the version the object type keeps for the IED's design (COM600); the
        /// provider reports where none of them gives a version.
        /// </summary>
        [Theory]
        [InlineData("PCM600", TestHost.OrderCode61, null, false)]
        [InlineData("PCM600", "", "6.0", false)]
        [InlineData("COM600", "", null, false)]
        [InlineData("PCM600", "", null, true)]
        public void ParameterFixesFindTheIedVersion(string productFamily, string orderCode, string iedVersion, bool fails)
        {
            using (var host = new TestHost(productFamily, orderCode: orderCode))
            {
                if (iedVersion != null)
                    host.Ied.Dso.CreatePropertySpec(new PropertySpec("IEDVersion", typeof(string), iedVersion));
                // For COM600 the design version is first asked through a dialog answered OK, so
                // the object type already keeps a version when the fixes provider runs.
                if (productFamily == "COM600")
                    using (new DialogDriver(form => DialogResult.OK))
                        host.Broker<IResourceManagerProvider>().GetApplicationDesignResources(host.Ied);
                // Counts the log lines first, so only messages written by this call are checked.
                int before = PCMToolMessage.Log.Count;
                host.Broker<IParameterTypedataFixesProviderBroker>().GetParameterTypedataFixesProvider(host.Ied);
                Assert.Equal(fails, PCMToolMessage.Log.Skip(before).Any(line => line.Contains("Failed to determine the IED version")));
            }
        }
    }
}
