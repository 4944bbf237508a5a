/*
 * Exposes the IED type constant and derives its default revision and connectivity package version
 * from the descriptor that PropertyDescriptorFactory returns for that type.
 */
using DRAVEVIO.PCM.Utility.Exceptions;
using DRAVEVIO.PCM.Utility.Logging;
namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ObjectType
{
	public class ProductPropertyDescriptorLoader
	{
		public const string Name = "REU615";
		public static bool HasLDTool = false;
		public const string IedType = "REU615";

        public static IPropertyDescriptor GetPropertyDescriptor()
        {
            return PropertyDescriptorFactory.GetPropertyDescriptor(IedType);
        }

		public static string DefaultRevision()
		{
		    return PropertyDescriptorFactory.GetPropertyDescriptor(IedType).GetDefaultRevision().ToString();
		}
		public static string DefaultConnPackVersion()
		{
            // The descriptor is looked up twice, once inside DefaultRevision and once here, and
            // the revision string is the key for the package version.
            return PropertyDescriptorFactory.GetPropertyDescriptor(IedType).GetConnPackVersion(DefaultRevision());
		}
	}
}
