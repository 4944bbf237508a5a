/*
 * Runs the whole update in the constructor: the newer versions go into a modal list, and only on
 * OK does it rewrite the order code and IEDVersion, clear the application design path and reload
 * the type data.
 */
using System.Linq;
using System.Windows.Forms;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities;
using DRAVEVIO.PCM.Data;
using DRAVEVIO.PCM.PCMInterfaces;

namespace DRAVEVIO.FI.Tiger.UpdateTool
{
    /// <summary>
    /// Offers the IED versions of the order code table newer than the IED's and moves the IED to
    /// the chosen one: its order code, IEDVersion and application design.
    /// </summary>
    public class UpdateTool
    {
        public UpdateTool(IPCMNavigatorStructureObject iedNso)
        {
            var current = ConPackUtilities.GetOrderCodeVersionInfo(iedNso);
            // The comparison is strictly greater, so the current version itself is never offered.
            var newer = ConPackUtilities.GetAllOrderCodeVersionsInfo(iedNso).Where(v => v.IEDVersion > current.IEDVersion).ToList();
            if (newer.Count == 0)
            {
                MessageBox.Show("The IED is of the newest version.", "Update IED");
                return;
            }

            using (var form = new Form { Text = "Update IED", Height = 200 })
            {
                var versions = new ListBox { Dock = DockStyle.Fill, DisplayMember = "IED_Version" };
                versions.Items.AddRange(newer.Cast<object>().ToArray());
                // Preselects the last of the newer versions, in the order the version list gives
                // them.
                versions.SelectedIndex = versions.Items.Count - 1;
                var ok = new Button { Text = "Update", Dock = DockStyle.Bottom, DialogResult = DialogResult.OK };
                form.Controls.Add(versions);
                form.Controls.Add(ok);
                form.AcceptButton = ok;
                // Closing the dialog any other way leaves the IED unchanged.
                if (form.ShowDialog() != DialogResult.OK) return;

                var chosen = (OrderCodeVersionInfo)versions.SelectedItem;
                string orderCode = iedNso.Dso.GetPropertyValue("OrderCode").ToString();
                // Only the order code's last character changes, e.g. 'ABC1' with chosen code
                // 'XYZ3' becomes 'ABC3'.
                iedNso.Dso.SetPropertyValue("OrderCode", orderCode.Substring(0, orderCode.Length - 1) + chosen.Code.Substring(chosen.Code.Length - 1));
                // IEDVersion is created first where the IED lacks it, so the next line has a
                // property to set.
                if (!iedNso.Dso.HasProperty("IEDVersion"))
                    iedNso.Dso.CreatePropertySpec(new PropertySpec("IEDVersion", typeof(string)));
                iedNso.Dso.SetPropertyValue("IEDVersion", chosen.IED_Version);
                ConPackUtilities.SetADFilePath(iedNso, string.Empty);
                // Type data is reloaded last, after the order code, version and design path have
                // changed.
                ConPackUtilities.ReloadTypeData(iedNso);
            }
        }
    }
}
