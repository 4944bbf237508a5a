/*
 * Handles a verb that rebuilds an IED's configuration data: cached design documents are dropped,
 * type data is reloaded, the root IED object is fetched and the result is stored.
 */
using System;
using System.Windows.Forms;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ObjectType
{
    public partial class TigerObject
    {
        /// <summary>
        /// Populates the IED's configuration data from its type data and stores it.
        /// </summary>
        private void populateCds_Click(object sender, PCMVerbEventArgs e)
        {
            try
            {
                var cds = (IPCMConfigurationDataServer_v2)e.Nso.Kernel.GetServiceTool("ConfigurationDataServer");
                // Unloading comes first so that the reload reads the design files anew.
                Unload_ad_documents(e.Nso);
                cds.ReLoadTypeData(e.Nso);
                // The returned object is discarded; the call is made only for its effect before
                // Store.
                cds.GetRootIEDObject(e.Nso);
                cds.Store(e.Nso);
            }
            catch (Exception exp)
            {
                // A failure shows its message and stops at that step, and earlier steps stay done.
                MessageBox.Show(exp.Message);
            }
        }
    }
}
