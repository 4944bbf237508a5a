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
    /// PreprocessCall has patched the file, and again when the IED's design is another file.
    /// </summary>
    public class TypeDataDocCache : ITypeDataDocCache
    {
        private static readonly Dictionary<Guid, KeyValuePair<string, XDocument>> Documents = new Dictionary<Guid, KeyValuePair<string, XDocument>>();

        public IPCMNavigatorStructureObject IedNso { get; set; }
        public Action<IPCMNavigatorStructureObject, string> PreprocessCall { get; set; }

        public XDocument GetTypeDataDoc()
        {
            lock (Documents)
            {
                KeyValuePair<string, XDocument> cached;
                string path = ConPackUtilities.GetADFilePath(IedNso);
                if (!Documents.TryGetValue(IedNso.GuidValue, out cached) || cached.Key != path)
                {
                    if (PreprocessCall != null) PreprocessCall(IedNso, path);
                    cached = new KeyValuePair<string, XDocument>(path, XDocument.Load(path));
                    Documents[IedNso.GuidValue] = cached;
                }
                return cached.Value;
            }
        }

        public void Clear()
        {
            lock (Documents) Documents.Remove(IedNso.GuidValue);
        }
    }
}
