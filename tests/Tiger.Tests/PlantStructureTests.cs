using System;
using System.ComponentModel;
using System.Linq;
using DRAVEVIO.PCM.Data;
using DRAVEVIO.PCM.Data.EnumTypes;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.Host;
using DRAVEVIO.PCM.Utility.Logging;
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
                host.Ied.Dso.CreatePropertySpec(new PropertySpec("CRWOngoing", typeof(bool), true), "TIGER_CONF");
                host.Ied.Dso.SetPropertyValue("ConPackRevision", "5.0");
                ((HostProjectDataServer)host.Kernel.ProjectDataServer).Open("Project");
                Assert.Equal(false, host.Ied.Dso.GetPropertyValue("CRWOngoing", "TIGER_CONF"));
                Assert.Equal("6.1", host.Ied.Dso.GetPropertyValue("ConPackRevision"));
            }
        }

        [Fact]
        public void PropertiesPadShowsTheDescriptorDefaultsAndOnlyTheRevisionOfTheIedType()
        {
            using (var host = new TestHost())
            {
                var handler = host.Broker<IPCMObjectType_v2>().GetProperties(host.Ied);
                var properties = TypeDescriptor.GetProperties(handler);
                Assert.Equal("REU615", properties["IEDType"].GetValue(handler));
                Assert.Equal("6.1", properties["RevisionTiger"].GetValue(handler));
                Assert.Equal("Order Code", properties["OrderCode"].Category);

                host.Ied.Dso.CreatePropertySpec(new PropertySpec("RevisionREU615", typeof(string)));
                host.Ied.Dso.CreatePropertySpec(new PropertySpec("RevisionREU620", typeof(string)));
                host.Broker<IPropertyDescriptorBroker>().InitializePropertyAttributes(host.Ied.Dso, host.Tiger);
                var specs = ((PropertyBag)host.Ied.Dso.GetPropertyTable()).Properties;
                Assert.Contains(BrowsableAttribute.Yes, specs.Single(p => p.Name == "RevisionREU615").Attributes);
                Assert.Contains(BrowsableAttribute.No, specs.Single(p => p.Name == "RevisionREU620").Attributes);
            }
        }

        [Fact]
        public void IedTypeIsStoredInTheEnumSpellingOrResetToItsDefault()
        {
            using (var host = new TestHost())
            {
                host.Ied.Dso.SetPropertyValue("IEDType", "reu615");
                Assert.Equal("REU615", host.Ied.Dso.GetPropertyValue("IEDType"));
                host.Ied.Dso.SetPropertyValue("IEDType", "REF615");
                Assert.Equal("REU615", host.Ied.Dso.GetPropertyValue("IEDType"));
                Assert.Contains(PCMToolMessage.Log, line => line.Contains("REF615") && line.StartsWith("[Error]"));
            }
        }

        [Theory]
        [InlineData(TestHost.OrderCode61, false)]
        [InlineData(null, false)]
        [InlineData("", true)]
        public void ParameterFixesTakeTheIedVersionFromTheOrderCodeElseTheExternalVersion(string orderCode, bool fails)
        {
            using (var host = new TestHost(orderCode: orderCode ?? ""))
            {
                if (orderCode == null)
                {
                    host.Ied.Dso.CreatePropertySpec(new PropertySpec("IEDVersion", typeof(string), "6.0"));
                }
                int before = PCMToolMessage.Log.Count;
                host.Broker<IParameterTypedataFixesProviderBroker>().GetParameterTypedataFixesProvider(host.Ied);
                Assert.Equal(fails, PCMToolMessage.Log.Skip(before).Any(line => line.Contains("Failed to determine the IED version")));
            }
        }
    }
}
