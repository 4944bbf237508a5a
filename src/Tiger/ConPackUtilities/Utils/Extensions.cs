/*
 * Extension helpers for navigator objects: a recursive walk over child objects, and property
 * access by table that copes with missing tables or properties, where the setter creates what is
 * missing.
 */
using System;
using System.Collections.Generic;
using DRAVEVIO.PCM.Data;
using DRAVEVIO.PCM.PCMInterfaces;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.Utils.Extensions
{
    public static class NsoExtensions
    {
        /// <summary>
        /// Every object below nso, depth first.
        /// </summary>
        public static IEnumerable<IPCMNavigatorStructureObject> Descendants(this IPCMNavigatorStructureObject nso)
        {
            // A null child list counts as empty, so leaf objects end the recursion without
            // throwing.
            foreach (var child in nso.GetAllNodesOnObject() ?? new IPCMNavigatorStructureObject[0])
            {
                yield return child;
                // Each child is yielded before its own subtree, which gives pre-order; the
                // recursion depth grows with the depth of the tree.
                foreach (var descendant in child.Descendants())
                    yield return descendant;
            }
        }

        public static bool TryGetPropertyValue(this IPCMNavigatorStructureObject nso, string name, string table, ref object value)
        {
            // The table is checked first, so HasProperty is only asked about a table that exists;
            // on false, value keeps whatever the caller passed in.
            if (!nso.Dso.HasPropertyTable(table) || !nso.Dso.HasProperty(name, table)) return false;
            value = nso.Dso.GetPropertyValue(name, table);
            return true;
        }

        /// <summary>
        /// Sets the property, creating it (and its table) of the given type where it is missing.
        /// </summary>
        public static void SetPropertyValue(this IPCMNavigatorStructureObject nso, string name, string table, Type type, object value)
        {
            // The given type is used only when the property is missing; an existing property keeps
            // its type.
            if (!nso.Dso.HasPropertyTable(table) || !nso.Dso.HasProperty(name, table))
                nso.Dso.CreatePropertySpec(new PropertySpec(name, type), table);
            nso.Dso.SetPropertyValue(name, table, value);
        }

        public static void ForEach<T>(this IEnumerable<T> items, Action<T> action)
        {
            foreach (var item in items) action(item);
        }
    }
}
