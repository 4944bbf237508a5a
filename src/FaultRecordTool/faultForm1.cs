using System.IO;
using System.Resources;
using System.Windows.Forms;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities;
using DRAVEVIO.PCM.PCMInterfaces;

namespace DRAVEVIO.FI.FaultRecordTool
{
    /// <summary>
    /// Fault record window of one IED: the fault records that the IED holds, each
    /// "time;function;reason", the function named in the language of the IED's configuration.
    /// </summary>
    public class faultForm1 : Form
    {
        public faultForm1(IPCMNavigatorStructureObject iedNso, string fileLocation, string languageFileLocation)
        {
            Text = "Fault Records - " + iedNso.Caption;
            Width = 600;
            var texts = File.Exists(Path.Combine(languageFileLocation, "ad.resources"))
                ? ResourceManager.CreateFileBasedResourceManager("ad", languageFileLocation, null) : null;
            var records = new ListBox { Dock = DockStyle.Fill };
            foreach (string record in new CommunicationHelper(iedNso).ReadRecords("FaultRecords"))
            {
                string[] fields = record.Split(';');
                if (texts != null && fields.Length > 1)
                    fields[1] = texts.GetString(fields[1]) ?? fields[1];
                records.Items.Add(string.Join("  ", fields));
            }
            if (texts != null) texts.ReleaseAllResources();
            Controls.Add(records);
        }
    }
}
