/*
 * A fix set whose only content is an assignable metadata slot; Empty hands out one lazily created
 * shared instance, so metadata set through Empty is seen by every caller of Empty.
 */
using ParameterDispatcher.ParameterReader.Metadata.Interfaces;
using ParameterDispatcher.ParameterReader.TypedataFixes;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ParameterTypedataFixes
{
    class ParameterTypedataFixes : IParameterTypedataFixes
    {
        public IParameterMetadata ParameterMetadata { get; set; }

        public static ParameterTypedataFixes Empty
        {
            get { return _empty.Value; }
        }

        private static readonly System.Lazy<ParameterTypedataFixes> _empty =
            new System.Lazy<ParameterTypedataFixes>(() => new ParameterTypedataFixes());
    }
}
