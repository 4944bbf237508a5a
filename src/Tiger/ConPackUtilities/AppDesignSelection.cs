/*
 * Lists the version folders under the ConnPack's "Application Designs" that contain an
 * ApplicationDesign.xml and preselects the last one. After the dialog closes it returns the chosen
 * folder name.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DRAVEVIO.PCM.PCMInterfaces;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities
{
    /// <summary>
    /// Lets the user pick one of the application design versions installed with the ConnPack.
    /// </summary>
    public class AppDesignSelection : Form
    {
        private readonly ListBox _versions = new ListBox { Dock = DockStyle.Fill };

        public AppDesignSelection(IPCMNavigatorStructureObject nso)
        {
            Text = "Application Design Version";
            string designs = Path.Combine(nso.Kernel.GetConnPackInfo(nso.PCMObjectType).Path, "Application Designs");
            // Names sort as text, so "10.0" comes before "9.0". The last entry is therefore the
            // greatest name, not necessarily the greatest version.
            _versions.Items.AddRange(Directory.GetDirectories(designs)
                .Where(dir => File.Exists(Path.Combine(dir, "ApplicationDesign.xml")))
                .Select(Path.GetFileName).OrderBy(v => v).Cast<object>().ToArray());
            if (_versions.Items.Count > 0) _versions.SelectedIndex = _versions.Items.Count - 1;
            var ok = new Button { Text = "OK", Dock = DockStyle.Bottom, DialogResult = DialogResult.OK };
            Controls.Add(_versions);
            Controls.Add(ok);
            AcceptButton = ok;
        }

        public string GetSelectedApplicationDesign()
        {
            // Returns null when no folder qualified, since nothing is selected then.
            return _versions.SelectedItem as string;
        }
    }
}
