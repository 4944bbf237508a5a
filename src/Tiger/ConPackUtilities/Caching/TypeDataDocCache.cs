using System;
using System.Collections.Generic;
using System.Xml.Linq;
using DRAVEVIO.PCM.PCMInterfaces;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.Caching
{
    public interface ITypeDataDocCache
    {
        XDocument GetTypeDataDoc();
        void Clear();
    }

    /// <summary>
    /// The type data document of each IED, loaded once from its application design after
    /// PreprocessCall has patched the file.
    /// </summary>
    public class TypeDataDocCache : ITypeDataDocCache
    {
        private static readonly Dictionary<Guid, XDocument> Documents = new Dictionary<Guid, XDocument>();

        public IPCMNavigatorStructureObject IedNso { get; set; }
        public Action<IPCMNavigatorStructureObject, string> PreprocessCall { get; set; }

        public XDocument GetTypeDataDoc()
        {
            lock (Documents)
            {
                XDocument doc;
                if (!Documents.TryGetValue(IedNso.GuidValue, out doc))
                {
                    string path = ConPackUtilities.GetADFilePath(IedNso);
                    if (PreprocessCall != null) PreprocessCall(IedNso, path);
                    doc = XDocument.Load(path);
                    Documents[IedNso.GuidValue] = doc;
                }
                return doc;
            }
        }

        public void Clear()
        {
            lock (Documents) Documents.Remove(IedNso.GuidValue);
        }
    }
}
