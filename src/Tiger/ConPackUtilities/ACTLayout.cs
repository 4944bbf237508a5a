/*
 * Saves and restores where an IED's function blocks sit in ACT. The writer saves one FB element
 * per FUNCTION descendant, holding its caption and its TIGER_CONF ACTX and ACTY values. The reader
 * matches FB elements to function blocks by caption and writes the numbers back. Because the match
 * is by caption, a file from one IED can lay out another IED with the same block names.
 */
using System.Linq;
using System.Xml.Linq;
using DRAVEVIO.PCM.Data.EnumTypes;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.Utils.Extensions;
using DRAVEVIO.PCM.PCMInterfaces;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities
{
    /// <summary>
    /// Writes the ACT positions (TIGER_CONF.ACTX, ACTY) of the IED's function blocks to a layout file.
    /// </summary>
    public class ACTLayoutWriter
    {
        private readonly IPCMNavigatorStructureObject _iedNso;

        public ACTLayoutWriter(IPCMNavigatorStructureObject iedNso)
        {
            _iedNso = iedNso;
        }

        public void WriteACTLayout(string filePath)
        {
            new XElement("ACTLayout",
                ConPackUtilities.GetChildNsos(_iedNso, DataStructureObjectType.FUNCTION).Select(function =>
                {
                    // Both start at 0, which is the value written wherever TryGetPropertyValue
                    // leaves them unchanged.
                    object x = 0, y = 0;
                    function.TryGetPropertyValue("ACTX", "TIGER_CONF", ref x);
                    function.TryGetPropertyValue("ACTY", "TIGER_CONF", ref y);
                    return new XElement("FB", new XAttribute("name", function.Caption), new XAttribute("x", x), new XAttribute("y", y));
                })).Save(filePath);
        }
    }

    /// <summary>
    /// Puts the positions of a layout file on the IED's function blocks of the same name.
    /// </summary>
    public class ACTLayoutReader
    {
        private readonly IPCMNavigatorStructureObject _iedNso;

        public ACTLayoutReader(IPCMNavigatorStructureObject iedNso)
        {
            _iedNso = iedNso;
        }

        public void ReadACTLayout(string filePath)
        {
            var functions = ConPackUtilities.GetChildNsos(_iedNso, DataStructureObjectType.FUNCTION);
            foreach (var fb in XDocument.Load(filePath).Root.Elements("FB"))
            {
                // With repeated captions only the first function block matches. An FB with no
                // matching block is skipped, and blocks missing from the file keep their position.
                var function = functions.FirstOrDefault(f => f.Caption == (string)fb.Attribute("name"));
                if (function == null) continue;
                // A missing or non-integer x or y throws, and blocks handled before it stay moved.
                function.SetPropertyValue("ACTX", "TIGER_CONF", typeof(int), (int)fb.Attribute("x"));
                function.SetPropertyValue("ACTY", "TIGER_CONF", typeof(int), (int)fb.Attribute("y"));
            }
        }
    }
}
