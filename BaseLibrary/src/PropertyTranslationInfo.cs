/*
 * Pairs one property with its translation attribute and derives from them the source member names
 * to read: a field name, defaulting to the property's own name, and an optional parent field name.
 */
using System;
using System.Reflection;
using BaseLibrary;

internal sealed class PropertyTranslationInfo
{
	private FieldTranslationAttribute translationAttribute;
	private PropertyInfo propertyInfo;

	#region Constructor
    public PropertyTranslationInfo(FieldTranslationAttribute attribute, PropertyInfo property)
    {
        SetTranslationAttribute(attribute);
        SetPropertyInfo(property);
    }
	#endregion

	#region Methods and Properties

    public FieldTranslationAttribute GetTranslationAttribute()
    {
        return translationAttribute;
    }

    public void SetTranslationAttribute(FieldTranslationAttribute attribute)
    {
        translationAttribute = attribute;
    }

    public PropertyInfo GetPropertyInfo()
    {
        return propertyInfo;
    }

    public void SetPropertyInfo(PropertyInfo property)
    {
        propertyInfo = property;
    }

    /// <summary>
    /// Special attribute for translation of EntityRef
    /// </summary>
    public bool HasParentField()
    {
        // An empty ParentField counts as absent, just like null.
        return !string.IsNullOrEmpty(GetTranslationAttribute().ParentField);
    }

    public string GetFieldName()
    {
        // Only a null FieldName falls back to the property name; an empty one is kept.
        string fieldName = GetTranslationAttribute().FieldName ?? GetPropertyInfo().Name;

        // For a key reference, the suffix is added once: "Customer" becomes "CustomerReference",
        // while "CustomerReference" stays unchanged.
        if(GetTranslationAttribute().IsEntityReferenceKey && !fieldName.EndsWith("Reference"))
            {
                fieldName += "Reference";
            }
        return fieldName;
    }

    public string GetParentFieldName()
    {
        return GetTranslationAttribute().ParentField;
    }

    #endregion
}
