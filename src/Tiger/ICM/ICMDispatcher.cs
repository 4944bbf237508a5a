/*
 * Declares an empty class implementing IIEDConfigurationMigration, with no members of its own.
 */
using DRAVEVIO.PCM.Tools.ICMInterfaces;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ICM
{
    public class ICMDispatcher : IIEDConfigurationMigration { }
}
