using System.Windows.Forms;
using DRAVEVIO.PCM.PCMInterfaces;

namespace DRAVEVIO.FI.LoadProfileTool
{
    /// <summary>
    /// Load profile record window of one IED.
    /// </summary>
    public class LPRMain : Form
    {
        public LPRMain(IPCMNavigatorStructureObject iedNso)
        {
            IedNso = iedNso;
            Text = "Load Profile Records - " + iedNso.Caption;
        }

        public IPCMNavigatorStructureObject IedNso { get; private set; }
    }
}
