/*
 * Holds product-specific hardware and order code values for a property grid, with category names
 * localized from the Dyn_TigerObject resources. IEDType and RevisionTiger start from the loader's
 * type and default revision, so each new instance queries PropertyDescriptorFactory, while
 * OrderCode and ProductTypeCode start empty. The nested category attribute reads its text through
 * the shared static ResourceManager.
 */
using System;
using System.ComponentModel;
using System.Resources;

using System.Reflection;
using System.IO;

using DRAVEVIO.PCM.PCMInterfaces;

using DRAVEVIO.PCM.Utility.Exceptions;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ObjectType
{
    /// <summary>
    /// This class defines the product specific properties.
    /// </summary>
    public class PropertyHandler
    {
        string tigType = Tiger.ObjectType.ProductPropertyDescriptorLoader.IedType;
        /// <summary>
        /// Field initializers run on every construction, so each instance calls DefaultRevision and
        /// its descriptor lookup.
        /// </summary>
        string revisionTig = Tiger.ObjectType.ProductPropertyDescriptorLoader.DefaultRevision();
        string orderCodeTiger = "";
        string productTypeCodeTiger = "";
        /// <summary>
        /// This property allows to the contain the TIG IED type.
        /// </summary>
        [Browsable(false)]
        [LocalizableCategory("CaLbl_Hardware")]
        [GlobalizedProperty("PrLbl_IEDType", Table = "Dyn_TigerObject.resx")]
        public string IEDType
        {
            get { return tigType; }
            set { tigType = value; }
        }

        /// <summary>
        /// This property allows to the contain IED revision that is TIG specific.
        /// </summary>
        [Browsable(false)]
        [LocalizableCategory("CaLbl_Hardware")]
        [GlobalizedProperty("PrLbl_Revision", Table = "Dyn_TigerObject.resx")]
        public string RevisionTiger
        {
            get { return revisionTig; }
            set { revisionTig = value; }
        }



        [GlobalizedProperty("PrLbl_OrderCode", Table = "Dyn_TigerObject.resx")]
        [LocalizableCategory("CaLbl_OrderCode")]
        [ReadOnly(true)]
        public string OrderCode
        {
            get { return orderCodeTiger; }
            set { orderCodeTiger = value; }
        }


        [GlobalizedProperty("PrLbl_ProductTypeCode", Table = "Dyn_TigerObject.resx")]
        [Browsable(false)]
        [ReadOnly(true)]
        [LocalizableCategory("CaLbl_OrderCode")]
        public string ProductTypeCode
        {
            get { return productTypeCodeTiger; }
            set { productTypeCodeTiger = value; }
        }


		/// <summary>
		/// A fixed value; it is not read from the installed package.
		/// </summary>
		[Browsable(false)]
		public string ConPackRevision
		{
			get
			{
                return "6.1";
			}
		}

		[Browsable(false)]
		public string ConPackBuild
		{
			get
			{
                // Takes the name of the grandparent folder of the assembly's folder: an assembly
                // in X\Build\bin\net\a.dll gives dotnetDir X\Build\bin\net, then X\Build\bin, then
                // X\Build, so the result is "Build".
                string dotnetDir = Path.GetDirectoryName(this.GetType().Assembly.Location);
                string conpackBuild = Directory.GetParent(dotnetDir).Parent.Name;
                return conpackBuild;
			}
		}

		/// <summary>
		/// The base name must match the embedded resource's full name, or lookups fail at run time.
		/// </summary>
		private static readonly ResourceManager ResMngr=new ResourceManager("DRAVEVIO.PCM.ObjectTypes.FI.Tiger.Dyn_TigerObject",Assembly.GetExecutingAssembly());
		[AttributeUsage(AttributeTargets.Property)]
		internal class LocalizableCategoryAttribute : CategoryAttribute
		{
			public LocalizableCategoryAttribute(string name)
				: base(name)
			{
			}

			/// <summary>
			/// CategoryAttribute calls this the first time its Category is read; a null result, as
			/// for a key missing from the resources, leaves the raw key as the category text.
			/// </summary>
			protected override string GetLocalizedString(string val)
			{
				return ResMngr.GetString(val);
			}
		}
    }
}
