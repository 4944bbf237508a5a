/*
 * Drives the Tiger windows and wizards through DialogDriver callbacks and checks their effects on
 * the IED and its data. Pump runs the WinForms message loop until a condition holds, for work that
 * finishes after a verb returns. InSubstation shows whether an IED still exists,
 * SclTypeDataVersion reads the design version behind the SCL type data, and Open counts open forms
 * by type name.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Xml.Linq;
using DRAVEVIO.PCM.Data.EnumTypes;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.Communication;
using DRAVEVIO.PCM.PCMInterfaces.Connectivity;
using DRAVEVIO.PCM.PCMInterfaces.Connectivity.CDS;
using DRAVEVIO.PCM.PCMInterfaces.Host;
using Xunit;

namespace Tiger.Tests
{
    public class WindowTests
    {
        /// <summary>Runs the message loop until the condition holds, at most ten seconds.</summary>
        private static void Pump(Func<bool> done)
        {
            var watch = Stopwatch.StartNew();
            while (!done() && watch.Elapsed < TimeSpan.FromSeconds(10)) Application.DoEvents();
            Assert.True(done());
        }

        private static bool InSubstation(TestHost host, IPCMNavigatorStructureObject ied)
        {
            // GetObject returns null once the IED has been deleted from the substation structure.
            return host.Substation.GetObject(ied.GuidValue) != null;
        }

        /// <summary>The ConnPack version of the design that the IED's SCL type data is made of.</summary>
        private static string SclTypeDataVersion(TestHost host)
        {
            return (string)XDocument.Load(host.Broker<ISCLTypeDataBroker>().GetSCLTypeData(host.Ied).GetTypeDataFile()).Root.Attribute("version");
        }

        private static int Open(string formType)
        {
            // Forms are matched by runtime type name only, so the test needs no reference to the
            // form classes.
            return Application.OpenForms.Cast<Form>().Count(f => f.GetType().Name == formType);
        }

        [Fact]
        public void WizardFinishedWithExampleDeletesTheIed()
        {
            using (var host = new TestHost(debugMode: true))
            {
                string frameFor = null;
                // The callback records the form's caption, picks "Example" in the ConfType combo
                // box, clicks Finish and returns null.
                using (new DialogDriver(form =>
                {
                    frameFor = form.Text;
                    var confType = form.Controls.Find("ConfType", true).OfType<ComboBox>().Single();
                    confType.SelectedItem = "Example";
                    form.Controls.OfType<Button>().Single(b => b.Text == "Finish").PerformClick();
                    return null;
                }))
                {
                    host.Verb("Configuration Wizard...").PerformClick(host.Ied);
                    // The deletion is awaited by pumping until IED1 has left the substation.
                    Pump(() => !InSubstation(host, host.Ied));
                }
                // The wizard's caption is the IED's name.
                Assert.Equal("IED1", frameFor);
            }
        }

        [Fact]
        public void ANewIedOpensTheWizardAndClosingItWithoutFinishDeletesTheIed()
        {
            using (var host = new TestHost())
            {
                ((UserManagement)host.Kernel.GetToolDescriptorInstance("UMS")).ShowWizards = true;
                int shown = 0;
                // Every dialog is answered Cancel, and the count shows the wizard appeared exactly
                // once.
                using (new DialogDriver(form => { shown++; return DialogResult.Cancel; }))
                {
                    var ied = host.Substation.CreateObject(host.Bay, "REU615", Guid.NewGuid(), "IED2");
                    Pump(() => !InSubstation(host, ied));
                }
                Assert.Equal(1, shown);
                // Only the cancelled IED2 is deleted; IED1 stays.
                Assert.True(InSubstation(host, host.Ied));
            }
        }

        [Fact]
        public void ANewIedGetsItsOrderCodeFromTheVersionAndConfigurationChosenInTheWizard()
        {
            using (var host = new TestHost())
            {
                ((UserManagement)host.Kernel.GetToolDescriptorInstance("UMS")).ShowWizards = true;
                bool finished = false;
                IPCMNavigatorStructureObject ied;
                using (new DialogDriver(form =>
                {
                    var versions = form.Controls.Find("IEDVersion", true).OfType<ComboBox>().Single();
                    // The item is found by its display text, because the combo box items need not
                    // be strings.
                    versions.SelectedItem = versions.Items.Cast<object>().Single(v => versions.GetItemText(v) == "4.0");
                    form.Controls.Find("ConfType", true).OfType<ComboBox>().Single().SelectedItem = "A";
                    form.Controls.OfType<Button>().Single(b => b.Text == "Finish").PerformClick();
                    finished = true;
                    return null;
                }))
                {
                    ied = host.Substation.CreateObject(host.Bay, "REU615", Guid.NewGuid(), "IED2");
                    Pump(() => finished);
                }
                // Version 4.0 with configuration A gives order code HBUA1C. That IED offers Fault
                // Records but not Load Profile Records, and it stays in the substation because the
                // wizard was finished.
                Assert.Equal("HBUA1C", ied.Dso.GetPropertyValue("OrderCode"));
                var verbs = host.Tiger.GetVerbs(ied).Select(v => v.Caption).ToArray();
                Assert.Contains("Fault Records...", verbs);
                Assert.DoesNotContain("Load Profile Records...", verbs);
                Assert.True(InSubstation(host, ied));
            }
        }

        [Fact]
        public void TheIedNameSetterAsksAgainForAnInvalidNameAndStoresAValidOne()
        {
            using (var host = new TestHost())
            {
                // The empty name is rejected, so the setter asks a second time and the valid name
                // is stored.
                var names = new[] { "", "Feeder_1" };
                int asked = 0;
                using (new DialogDriver(form =>
                {
                    // Any other form is answered OK so that it does not block.
                    if (form.GetType().Name != "IEDNameSetter") return DialogResult.OK;
                    form.Controls.OfType<TextBox>().Single().Text = names[asked++];
                    ((Button)form.AcceptButton).PerformClick();
                    return null;
                }))
                    host.Verb("Set IED Name...").PerformClick(host.Ied);
                Assert.Equal(2, asked);
                // The accepted name is stored in the SCLTechnicalKey property.
                Assert.Equal("Feeder_1", host.Ied.Dso.GetPropertyValue("SCLTechnicalKey"));
            }
        }

        [Fact]
        public void TheUpdateToolMovesTheIedToTheNewestVersion()
        {
            // A C-version IED starts on the 4.0 design.
            using (var host = new TestHost(orderCode: "HBUBAEAEANC1BNN1XC"))
            {
                var cds = (IPCMConfigurationDataServer)host.Kernel.GetServiceTool("ConfigurationDataServer");
                var model = cds.GetRootIEDObject(host.Ied);
                Assert.Equal("4.0", SclTypeDataVersion(host));

                // Every dialog is answered OK. The update must move the order code, IEDVersion and
                // both type data documents to 6.1, and it must replace the configuration model
                // object.
                using (new DialogDriver(form => DialogResult.OK))
                    host.Verb("Update IED...").PerformClick(host.Ied);
                Assert.Equal(TestHost.OrderCode61, host.Ied.Dso.GetPropertyValue("OrderCode"));
                Assert.Equal("6.1", host.Ied.Dso.GetPropertyValue("IEDVersion"));
                Assert.Equal("6.1", SclTypeDataVersion(host));
                Assert.Equal("6.1", host.Broker<IPCMCDSTypeDataBroker>().GetCDSTypeData(host.Ied).TypeDataDocument.DocumentElement.GetAttribute("version"));
                Assert.NotSame(model, cds.GetRootIEDObject(host.Ied));
            }
        }

        /// <summary>
        /// A fault record's line is shown with its function code spelled out, while a load profile
        /// line is shown as written.
        /// </summary>
        [Theory]
        [InlineData("Fault Records...", "faultForm1", "FaultRecords", "2026-11-30 08:12:45.120;PHPTOV;Operate", "2026-11-30 08:12:45.120  Three-phase overvoltage protection  Operate")]
        [InlineData("Load Profile Records...", "LPRMain", "LoadProfile", "2026-12-01  U 20.4 kV", "2026-12-01  U 20.4 kV")]
        public void RecordWindowsListTheRecordsThatTheIedsDeviceHolds(string verb, string formType, string folder, string record, string shown)
        {
            using (var host = new TestHost())
            {
                // Single fails when the window is missing or opened twice.
                Func<Form> window = () => Application.OpenForms.Cast<Form>().Single(f => f.GetType().Name == formType);
                host.Verb(verb).PerformClick(host.Ied);
                Assert.Empty(window().Controls.OfType<ListBox>().Single().Items);
                window().Close();

                var device = (IPCMDeviceCommunication)host.Kernel.GetServiceTool("Communication");
                // A record file is written into the matching folder on the device at the IED's IP
                // address, and the window opened afterwards must list it.
                device.WriteFile((string)host.Ied.Dso.GetPropertyValue("IPAddress"), folder + "/001.txt", Encoding.UTF8.GetBytes(record), "ADMINISTRATOR", "");
                host.Verb(verb).PerformClick(host.Ied);
                Assert.Equal(new object[] { shown }, window().Controls.OfType<ListBox>().Single().Items.Cast<object>());
                window().Close();
            }
        }

        [Fact]
        public void FaultAndLoadProfileVerbsKeepOneWindowUntilTheProjectCloses()
        {
            using (var host = new TestHost())
            {
                var project = (HostProjectDataServer)host.Kernel.ProjectDataServer;
                project.Open("Project");
                // Each verb is clicked twice, and the second click must not open a second window.
                foreach (string verb in new[] { "Fault Records...", "Fault Records...", "Load Profile Records...", "Load Profile Records..." })
                    host.Verb(verb).PerformClick(host.Ied);
                Application.DoEvents();
                Assert.Equal(1, Open("faultForm1"));
                Assert.Equal(1, Open("LPRMain"));

                // Closing the project must close both windows, and after that the verb opens a new
                // one.
                project.Close();
                Application.DoEvents();
                Assert.Equal(0, Open("faultForm1") + Open("LPRMain"));
                host.Verb("Fault Records...").PerformClick(host.Ied);
                Assert.Equal(1, Open("faultForm1"));
                // The window is closed so that it does not outlive the host.
                Application.OpenForms.Cast<Form>().Single(f => f.GetType().Name == "faultForm1").Close();
            }
        }
    }
}
