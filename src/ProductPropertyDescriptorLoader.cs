/*
 * Looks up the property descriptor registered under the fixed name through
 * PropertyDescriptorFactory, and returns that descriptor or its default revision as text.
 */
using System.Windows.Forms;
using System.CodeDom.Compiler; 



using DRAVEVIO.PCM.ObjectTypes.FI.Tiger;

namespace DRAVEVIO.PCM.ObjectTypes.FI
{
	public class ProductPropertyDescriptorLoader
	{

		public const string Name = "REU615";
		public const string IedType = "REU615";

		public static IPropertyDescriptor GetPropertyDescriptor()
		{
			return PropertyDescriptorFactory.GetPropertyDescriptor( Name ); 
		}
		
		public static string DefaultRevision( )
		{
			// Each call repeats the factory lookup by Name, then converts the default revision
			// with ToString.
			return PropertyDescriptorFactory.GetPropertyDescriptor( Name ).GetDefaultRevision().ToString(); 
		}
	}
}
