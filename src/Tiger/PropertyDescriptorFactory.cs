/*
 * Loads and caches per-model product descriptors from XML files found relative to this assembly's
 * location. Each descriptor is built once per name under a lock and kept for the life of the
 * process. Building one also emits a runtime enum whose literals are the IEDType names in file
 * order, while the other queries read attributes of the kept root element on each call.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using System.Xml.Linq;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger
{
    /// <summary>
    /// Product descriptor of one relay model, read from the descriptor XML shipped in the ConnPack.
    /// </summary>
    public interface IPropertyDescriptor
    {
        string GetDefaultRevision();
        string GetConnPackVersion(string revision);
        Type GetTypeEnum();
        bool IsAnsi();
    }

    public static class PropertyDescriptorFactory
    {
        private static readonly Dictionary<string, IPropertyDescriptor> Descriptors = new Dictionary<string, IPropertyDescriptor>();

        /// <summary>
        /// Reads "Application Designs/&lt;name&gt;_Descriptor.xml" of the ConnPack that holds this assembly.
        /// </summary>
        public static IPropertyDescriptor GetPropertyDescriptor(string name)
        {
            // The lock covers both the lookup and the load, so concurrent callers for one name
            // parse the file and emit the enum only once; if the load throws, nothing is cached.
            lock (Descriptors)
            {
                IPropertyDescriptor descriptor;
                if (!Descriptors.TryGetValue(name, out descriptor))
                {
                    string binDir = Path.GetDirectoryName(typeof(PropertyDescriptorFactory).Assembly.Location);
                    // Goes two folders up from the assembly's folder: an assembly in C:\P\A\B
                    // gives C:\P\Application Designs\X_Descriptor.xml for name X.
                    string file = Path.Combine(Path.Combine(Directory.GetParent(binDir).Parent.FullName, "Application Designs"), name + "_Descriptor.xml");
                    descriptor = new XmlPropertyDescriptor(XDocument.Load(file).Root);
                    Descriptors.Add(name, descriptor);
                }
                return descriptor;
            }
        }

        private class XmlPropertyDescriptor : IPropertyDescriptor
        {
            private readonly XElement _root;
            private readonly Type _typeEnum;

            public XmlPropertyDescriptor(XElement root)
            {
                _root = root;
                // Each descriptor defines its own run-only dynamic assembly, named after the
                // root's name attribute plus "Types", so it is never saved to disk.
                var module = AppDomain.CurrentDomain.DefineDynamicAssembly(new AssemblyName((string)root.Attribute("name") + "Types"), AssemblyBuilderAccess.Run)
                    .DefineDynamicModule("Types");
                EnumBuilder builder = module.DefineEnum((string)root.Attribute("name") + "IEDType", TypeAttributes.Public, typeof(int));
                // Literals get 0, 1, 2 and so on in element order, so each value is the element's
                // position among the IEDType elements.
                int value = 0;
                foreach (var iedType in root.Elements("IEDType"))
                    builder.DefineLiteral((string)iedType.Attribute("name"), value++);
                _typeEnum = builder.CreateType();
            }

            public string GetDefaultRevision()
            {
                // Null when the root has no defaultRevision attribute.
                return (string)_root.Attribute("defaultRevision");
            }

            public string GetConnPackVersion(string revision)
            {
                // Null when no Revision element has that name; when several do, the first in
                // document order wins.
                return _root.Elements("Revision").Where(r => (string)r.Attribute("name") == revision)
                    .Select(r => (string)r.Attribute("connPackVersion")).FirstOrDefault();
            }

            public Type GetTypeEnum()
            {
                return _typeEnum;
            }

            public bool IsAnsi()
            {
                // The match is exact and case-sensitive; a missing standard attribute counts as
                // not ANSI.
                return (string)_root.Attribute("standard") == "ANSI";
            }
        }
    }
}
