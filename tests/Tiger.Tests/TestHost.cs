/*
 * Builds an isolated host for each test: a kernel over a new GUID-named data folder under the temp
 * path, the Tiger object type loaded from the single folder under the nearest "build" directory,
 * and a Substation > Voltage Level > Bay > IED1 tree with IED1 selected. Tests reach the object
 * type's interfaces through Broker and its verbs through Verb. Dispose disposes the object type
 * before it deletes the data folder.
 */
using System;
using System.IO;
using System.Linq;
using DRAVEVIO.PCM.Data.EnumTypes;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.Host;

namespace Tiger.Tests
{
    /// <summary>
    /// The host's part: a kernel over a fresh data folder, Tiger.dll loaded from the staged
    /// ConnPack layout, and a project Substation > Bay > one REU615 IED.
    /// </summary>
    public sealed class TestHost : IDisposable
    {
        public const string OrderCode61 = "HBUBAEAEANC1BNN1XH";
        /// <summary>
        /// Set once, when the type is first used, so every host in a run loads Tiger.dll from the
        /// same staged layout.
        /// </summary>
        public static readonly string ConnPackRoot = FindConnPackRoot();
        public readonly Kernel Kernel;
        public readonly IPCMObjectType Tiger;
        public readonly Structure Substation;
        public readonly IPCMNavigatorStructureObject Bay;
        public readonly IPCMNavigatorStructureObject Ied;

        public TestHost(string productFamily = "PCM600", bool debugMode = false, string orderCode = OrderCode61, Version frameVersion = null)
        {
            // The "N" format gives a 32-hex-digit name with no dashes, so each host writes to its
            // own folder, and frameVersion falls back to 5.0 when none is passed.
            Kernel = new Kernel(Path.Combine(Path.GetTempPath(), "TigerTests", Guid.NewGuid().ToString("N")), productFamily, debugMode, frameVersion ?? new Version(5, 0));
            Tiger = Kernel.LoadObjectType(Path.Combine(ConnPackRoot, "PCMFrame", "bin", "Tiger.dll"), "DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ObjectType.TigerObject");
            // The IEDs of a test stand for IEDs engineered earlier; a test that creates one through the wizard turns it on.
            ((UserManagement)Kernel.GetToolDescriptorInstance("UMS")).ShowWizards = false;
            Substation = Kernel.Navigator.GetStructure(DataStructureType.SUBSTATION);
            var substation = Substation.CreateObject(Substation.GetRoot(), "Substation");
            Bay = Substation.CreateObject(Substation.CreateObject(substation, "Voltage Level"), "Bay");
            Ied = Substation.CreateObject(Bay, "REU615", Guid.NewGuid(), "IED1");
            // Passing a null orderCode skips setting OrderCode, so a test can run with the
            // property unset.
            if (orderCode != null) Ied.Dso.SetPropertyValue("OrderCode", orderCode);
            Substation.SelectedObject = Ied;
        }

        /// <summary>
        /// The loaded object type itself implements the broker interfaces, so asking for one it
        /// lacks throws InvalidCastException.
        /// </summary>
        public T Broker<T>() { return (T)Tiger; }

        public PCMVerb Verb(string caption, IPCMNavigatorStructureObject nso = null)
        {
            // Single throws when no verb or more than one verb has the caption, so a misspelt or
            // duplicated verb fails the test; the node defaults to IED1.
            return Tiger.GetVerbs(nso ?? Ied).Single(v => v.Caption == caption);
        }

        public void Dispose()
        {
            ((IDisposable)Tiger).Dispose();
            // The data folder is deleted recursively only after the object type is disposed.
            Directory.Delete(Kernel.PCMDataLocation, true);
        }

        private static string FindConnPackRoot()
        {
            var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            while (!Directory.Exists(Path.Combine(dir.FullName, "build"))) dir = dir.Parent;
            // The walk climbs parents until one holds a "build" folder, and Single requires that
            // folder to contain exactly one subfolder.
            return Directory.GetDirectories(Path.Combine(dir.FullName, "build")).Single();
        }
    }
}
