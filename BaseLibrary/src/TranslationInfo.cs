/*
 * Pairs a FieldTranslationAttribute with the result property it decorates, and derives from both
 * which source property, or parent's child property, a translation reads.
 */
using System.Reflection;

namespace BaseLibrary
{
	internal class TranslationInfo
	{
		public TranslationInfo(FieldTranslationAttribute attribute, PropertyInfo property)
		{
			Attribute = attribute;
			ResultProperty = property;
		}
		public FieldTranslationAttribute Attribute { get; set; }
		public PropertyInfo ResultProperty { get; set; }

		public bool IsSourcePropertyChild
		{
			get
			{
				return !string.IsNullOrEmpty(Attribute.ParentField);
			}
		}

		public string SourcePropertyName
		{
			get
			{
				// With no FieldName the result property's own name is used; with
				// IsEntityReferenceKey, "Customer" becomes "CustomerReference", while
				// "CustomerReference" stays unchanged.
				string value = (Attribute.FieldName ?? ResultProperty.Name);
				if (Attribute.IsEntityReferenceKey
					&& !value.EndsWith("Reference")) // never hurts to check!
					value += "Reference";

				return value;
			}
		}

		public string SourceParentPropertyName
		{
			get
			{
				return Attribute.ParentField;
			}
		}
	}
}
