/*
 * Builds the REU615 wizard page from two lists: configurations read from the order number table
 * plus an "Example" entry, and IED versions from ConPackUtilities. Choosing a configuration writes
 * it to TIGER_CONFEX.ConfType. Whenever both lists hold a real choice, the order code is rebuilt
 * as product code + configuration option + version code. Dispatchers that load type data report to
 * ProgressBarController, which moves the page's bar. ProgressBarDialog shows a worker's progress
 * in a modal window, and its Close and UpdateProgress may be called from either thread.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using DRAVEVIO.PCM.ConnPackInterfaces.Services;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.Interfaces;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.Utils.Extensions;
using DRAVEVIO.PCM.PCMInterfaces;

namespace DRAVEVIO.FI.ConfigurationWizardTiger
{
    /// <summary>
    /// Wizard page of the REU615: sets the IED's configuration type (TIGER_CONFEX.ConfType), its
    /// order code from the chosen configuration and IED version, and shows the progress of the
    /// dispatchers that load its type data.
    /// </summary>
    public class ConfigurationWizardTiger : IPCMConfigurationWizard
    {
        /// <summary>
        /// There is one bar per wizard object. Each page that GetControl builds takes this bar
        /// over, since a control has only one parent, so the controller made in the constructor
        /// always drives the newest page.
        /// </summary>
        private readonly ProgressBar _progress = new ProgressBar { Dock = DockStyle.Bottom };

        public ConfigurationWizardTiger()
        {
            ProgressBarController = new ProgressBarController(_progress);
        }

        public ProgressBarController ProgressBarController { get; private set; }

        public Control GetControl(IPCMNavigatorStructureObject nso)
        {
            var page = new UserControl();
            var table = OrderNumber.LoadTable(nso).Root;
            var confTypes = new ComboBox { Dock = DockStyle.Top, DropDownStyle = ComboBoxStyle.DropDownList, Name = "ConfType" };
            confTypes.Items.AddRange(table.Elements("Configuration")
                .Select(c => (object)(string)c.Attribute("option")).Concat(new object[] { "Example" }).ToArray());
            var versions = new ComboBox { Dock = DockStyle.Top, DropDownStyle = ComboBoxStyle.DropDownList, Name = "IEDVersion", DisplayMember = "IED_Version" };
            versions.Items.AddRange(ConPackUtilities.GetAllOrderCodeVersionsInfo(nso).ToArray<object>());
            // Runs when either list changes. For example, product code P, option AB and version
            // code 2 give the order code PAB2. With no version, no configuration or "Example"
            // chosen, the order code is left as it was.
            EventHandler setOrderCode = (sender, e) =>
            {
                var version = versions.SelectedItem as OrderCodeVersionInfo;
                if (version != null && confTypes.SelectedIndex >= 0 && !"Example".Equals(confTypes.SelectedItem))
                    nso.Dso.SetPropertyValue("OrderCode", (string)table.Element("ProductType").Attribute("code") + confTypes.SelectedItem + version.Code);
            };
            // This handler is attached before setOrderCode, so on each change ConfType is written
            // before the order code.
            confTypes.SelectedIndexChanged += (sender, e) =>
                nso.SetPropertyValue("ConfType", "TIGER_CONFEX", typeof(string), confTypes.SelectedItem);
            confTypes.SelectedIndexChanged += setOrderCode;
            versions.SelectedIndexChanged += setOrderCode;
            // Top-docked controls added later sit above earlier ones, so adding them in reverse
            // puts each label above its list.
            page.Controls.Add(versions);
            page.Controls.Add(new Label { Dock = DockStyle.Top, Text = "IED version" });
            page.Controls.Add(confTypes);
            page.Controls.Add(new Label { Dock = DockStyle.Top, Text = "Configuration" });
            page.Controls.Add(_progress);
            return page;
        }
    }

    /// <summary>
    /// Shows the progress that subscribed dispatchers report.
    /// </summary>
    public class ProgressBarController
    {
        private readonly ProgressBar _progressBar;

        public ProgressBarController(ProgressBar progressBar)
        {
            _progressBar = progressBar;
        }

        public void SubscribeReporter(IProgressReportingDispatcher dispatcher)
        {
            dispatcher.ProgressChanged += percent =>
            {
                // Progress reported after the page has been disposed is dropped.
                if (_progressBar.IsDisposed) return;
                // Off the UI thread the value is posted with BeginInvoke. The percent must lie in
                // the bar's default range of 0 to 100, or setting Value throws
                // ArgumentOutOfRangeException.
                if (_progressBar.InvokeRequired)
                    _progressBar.BeginInvoke(new Action(() => _progressBar.Value = percent));
                else
                    _progressBar.Value = percent;
            };
        }
    }

    public class PreconfigurationDispatcher_v2 : IPreconfigurationDispatcher
    {
        public PreconfigurationDispatcher_v2(IPCMNavigatorStructureObject nso) { }
    }

    /// <summary>
    /// Modal progress of a worker; UpdateProgress and Close may be called from the worker thread,
    /// a Close before the dialog is shown closes it as soon as it is.
    /// </summary>
    public class ProgressBarDialog : Form
    {
        private readonly ProgressBar _progressBar = new ProgressBar { Dock = DockStyle.Fill };
        /// <summary>
        /// Marked volatile because Close may set it on the worker thread while OnShown reads it on
        /// the UI thread.
        /// </summary>
        private volatile bool _closeRequested;

        public ProgressBarDialog()
        {
            Text = "Progress";
            Height = 80;
            Controls.Add(_progressBar);
        }

        public void UpdateProgress(int percent)
        {
            // Before the handle exists there is no message loop to post to, so the value is set
            // directly.
            if (IsHandleCreated && InvokeRequired)
                BeginInvoke(new Action(() => _progressBar.Value = percent));
            else
                _progressBar.Value = percent;
        }

        /// <summary>
        /// This hides Form.Close rather than overriding it, so the deferred close applies only when
        /// the call goes through a ProgressBarDialog reference.
        /// </summary>
        public new void Close()
        {
            _closeRequested = true;
            // Without a handle the request is only recorded, and OnShown acts on it.
            if (IsDisposed || !IsHandleCreated) return;
            if (InvokeRequired)
                BeginInvoke(new Action(base.Close));
            else
                base.Close();
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            // A recorded request ends the dialog here, so ShowDialog returns at once.
            if (_closeRequested) base.Close();
        }
    }
}
