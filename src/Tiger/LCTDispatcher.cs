/*
 * Declares an empty class implementing ILCTDispatcher, with no members of its own.
 */
using DRAVEVIO.PCM.Tools.LCT;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger
{
    public class LCTDispatcher : ILCTDispatcher { }
}
