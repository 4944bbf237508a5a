using System.Windows.Forms;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities;
using DRAVEVIO.PCM.PCMInterfaces;

namespace DRAVEVIO.FI.LoadProfileTool
{
    /// <summary>
    /// Load profile record window of one IED: the load profile records that the IED holds.
    /// </summary>
    public class LPRMain : Form
    {
        public LPRMain(IPCMNavigatorStructureObject iedNso)
        {
            Text = "Load Profile Records - " + iedNso.Caption;
            Width = 600;
            var records = new ListBox { Dock = DockStyle.Fill };
            records.Items.AddRange(new CommunicationHelper(iedNso).ReadRecords("LoadProfile"));
            Controls.Add(records);
        }
    }
}
