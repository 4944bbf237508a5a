using System;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.Utility.Logging;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities
{
    /// <summary>
    /// Edits the IED name (SCL technical key). The dialog answers OK when the name was stored,
    /// Retry for a name that is not a valid IED name and Abort when storing failed.
    /// </summary>
    public class IEDNameSetter : Form
    {
        private static readonly Regex ValidName = new Regex("^[A-Za-z][A-Za-z0-9_]{0,63}$");
        private readonly TextBox _name = new TextBox { Dock = DockStyle.Top };
        private IPCMNavigatorStructureObject _iedNso;

        public IEDNameSetter()
        {
            Text = "IED Name";
            Height = 110;
            var ok = new Button { Text = "OK", Dock = DockStyle.Bottom };
            ok.Click += ok_Click;
            Controls.Add(_name);
            Controls.Add(ok);
            AcceptButton = ok;
        }

        /// <summary>
        /// False when the object has no technical key to edit; offline only edits the project.
        /// </summary>
        public bool Initialize(IPCMNavigatorStructureObject iedNso, bool online)
        {
            _iedNso = iedNso;
            if (iedNso == null || !iedNso.Dso.HasProperty("SCLTechnicalKey")) return false;
            _name.Text = Convert.ToString(iedNso.Dso.GetPropertyValue("SCLTechnicalKey"));
            return true;
        }

        private void ok_Click(object sender, EventArgs e)
        {
            if (!ValidName.IsMatch(_name.Text))
            {
                DialogResult = DialogResult.Retry;
                return;
            }
            try
            {
                _iedNso.Dso.SetPropertyValue("SCLTechnicalKey", _name.Text);
                DialogResult = DialogResult.OK;
            }
            catch (Exception exception)
            {
                new PCMToolMessage(exception.Message, Category.Error);
                DialogResult = DialogResult.Abort;
            }
        }
    }
}
