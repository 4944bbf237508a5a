using System;
using System.Collections.Generic;
using System.IO;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.Caching;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.Interfaces;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.Connectivity;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.SCL
{
    public class SCLDispatcher : ISCLDispatcher { }
}

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.SCL
{
    /// <summary>
    /// SCL type data of an IED: its type data document, loaded through the cache, written as a
    /// CID file into a temp folder that is recorded in the object type's temp folder list of the
    /// moment it is made; the list handed in may have been replaced by then.
    /// </summary>
    public class SCLTypeData : ISCLTypeData, IProgressReportingDispatcher
    {
        private readonly IPCMNavigatorStructureObject _nso;
        private readonly ITypeDataDocCache _typeDataDocCache;

        public SCLTypeData(IPCMNavigatorStructureObject nso, ref List<string> tempFolders, ITypeDataDocCache typeDataDocCache)
        {
            _nso = nso;
            _typeDataDocCache = typeDataDocCache;
        }

        public event Action<int> ProgressChanged;

        /// <summary>
        /// Path of the IED's type data as a CID file.
        /// </summary>
        public string GetTypeDataFile()
        {
            string folder = Path.Combine(Path.GetTempPath(), "TigerSCL_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            ObjectType.TigerObject.SclDispTempFolders.Add(folder);
            string file = Path.Combine(folder, _nso.GuidValue + ".cid");
            _typeDataDocCache.GetTypeDataDoc().Save(file);
            if (ProgressChanged != null) ProgressChanged(100);
            return file;
        }
    }

    public class SCLTypeData_7 : SCLTypeData
    {
        public SCLTypeData_7(IPCMNavigatorStructureObject nso, ref List<string> tempFolders, ITypeDataDocCache typeDataDocCache)
            : base(nso, ref tempFolders, typeDataDocCache) { }
    }

    /// <summary>For frames from 4.8, with easy GOOSE engineering.</summary>
    public class SCLTypeData_9 : SCLTypeData
    {
        public SCLTypeData_9(IPCMNavigatorStructureObject nso, ref List<string> tempFolders, ITypeDataDocCache typeDataDocCache)
            : base(nso, ref tempFolders, typeDataDocCache) { }
    }
}
