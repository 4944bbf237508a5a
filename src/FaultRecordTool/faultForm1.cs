using System.IO;
using System.Windows.Forms;
using DRAVEVIO.PCM.PCMInterfaces;

namespace DRAVEVIO.FI.FaultRecordTool
{
    /// <summary>
    /// Fault record window of one IED: the fault record files of its version and their texts.
    /// </summary>
    public class faultForm1 : Form
    {
        public faultForm1(IPCMNavigatorStructureObject iedNso, string fileLocation, string languageFileLocation)
        {
            IedNso = iedNso;
            FileLocation = fileLocation;
            LanguageFileLocation = languageFileLocation;
            Text = "Fault Records - " + iedNso.Caption;
            var files = new ListBox { Dock = DockStyle.Fill };
            if (Directory.Exists(fileLocation))
                files.Items.AddRange(Directory.GetFiles(fileLocation));
            Controls.Add(files);
        }

        public IPCMNavigatorStructureObject IedNso { get; private set; }
        public string FileLocation { get; private set; }
        public string LanguageFileLocation { get; private set; }
    }
}
