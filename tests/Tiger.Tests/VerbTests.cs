/*
 * Checks which verbs and object tools the object type offers, depending on the product family, the
 * IED version letter at the end of the order code, debug mode and the active navigator structure.
 * Only visible verb captions are compared, and the order must match.
 */
using System.Linq;
using DRAVEVIO.PCM.Data.EnumTypes;
using DRAVEVIO.PCM.PCMInterfaces;
using Xunit;

namespace Tiger.Tests
{
    public class VerbTests
    {
        /// <summary>
        /// Keeps the order of GetVerbs, and Assert.Equal on arrays compares the order too.
        /// </summary>
        private static string[] Verbs(TestHost host)
        {
            return host.Tiger.GetVerbs(host.Ied).Where(v => v.Visible).Select(v => v.Caption).ToArray();
        }

        [Fact]
        public void VerbsFollowTheProductFamilyTheIedVersionAndDebugMode()
        {
            // An A-version IED shows only the naming and update verbs, while the default H version
            // adds the two record windows and debug mode adds the test and layout verbs.
            using (var old = new TestHost(orderCode: "HBUBAEAEANC1BNN1XA"))
                Assert.Equal(new[] { "Set IED Name...", "Update IED..." }, Verbs(old));
            using (var current = new TestHost())
                Assert.Equal(new[] { "Set IED Name...", "Update IED...", "Fault Records...", "Load Profile Records..." }, Verbs(current));
            using (var debug = new TestHost(debugMode: true))
                Assert.Equal(new[] { "Set IED Name...", "Update IED...", "Fault Records...", "Load Profile Records...", "Add Type Data",
                    "Configuration Wizard...", "Populate CDS", "GDE Read Test", "GDE Write Test", "Load ACT layout..", "Save ACT layout.." }, Verbs(debug));
            // COM600 shows only the wizard, and an empty product family shows no verbs at all.
            using (var com600 = new TestHost("COM600"))
                Assert.Equal(new[] { "Configuration Wizard..." }, Verbs(com600));
            using (var none = new TestHost(""))
                Assert.Empty(Verbs(none));
        }

        [Theory]
        [InlineData("A", false, "PST,Signal Monitoring,DRHToolPCM600,SMT,CommunicationManagmentTool,IedUmConfigurationTool,CMTFor61850")]
        [InlineData("B", false, "PST,Signal Monitoring,DRHToolPCM600,SMT,CommunicationManagmentTool,IedUmConfigurationTool,CMTFor61850,ACTMain,GDE,ICM")]
        [InlineData("C", false, "PST,Signal Monitoring,DRHToolPCM600,SMT,CommunicationManagmentTool,IedUmConfigurationTool,CMTFor61850,ACTMain,GDE,Event Viewer,ICM")]
        [InlineData("H", true, "PST,Signal Monitoring,DRHToolPCM600,SMT,CommunicationManagmentTool,IedUmConfigurationTool,CMTFor61850,ACTMain,GDE,Event Viewer,XhmiEventFilteringTool,HwtMain")]
        public void ObjectToolsFollowTheIedVersion(string version, bool debugMode, string tools)
        {
            // The letter is appended to a fixed prefix, giving for example HBUBAEAEANC1BNN1XB for
            // "B".
            using (var host = new TestHost(debugMode: debugMode, orderCode: "HBUBAEAEANC1BNN1X" + version))
            {
                // ObjectTools and the broker's GetObjectTools must return the same list in the
                // same order.
                Assert.Equal(tools.Split(','), host.Tiger.ObjectTools);
                Assert.Equal(tools.Split(','), host.Broker<DRAVEVIO.PCM.PCMInterfaces.Communication.IPCMParameterForCommunicationBroker>().GetObjectTools(host.Ied));
            }
        }

        [Fact]
        public void InTheStationStructureTheOnlyToolIsTheLnWizard()
        {
            using (var host = new TestHost())
            {
                // Switching the active structure to STATION replaces every per-version tool with
                // the LN wizard.
                host.Kernel.Navigator.ActiveStructure = host.Kernel.Navigator.GetStructure(DataStructureType.STATION);
                Assert.Equal(new[] { "LNWizard" }, host.Tiger.ObjectTools);
            }
        }
    }
}
