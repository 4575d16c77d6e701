using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Data.Objects.DataClasses;
using System.Reflection;
using System.Globalization;
using BaseLibrary;

internal static class ObjectTranslator
{
    /// <summary>
    /// The source is only checked for null and is not read; a null source yields null instead of an
    /// empty pair.
    /// </summary>
    public static TResult CreateWithKeyValue<TSource, TResult, TKey>(TSource source, TKey key, string value)
        where TSource : class
        where TResult : class, IKeyValueTranslatableContract<TKey>
    {
        if(source == null)
            return null;
        
        TResult result = Activator.CreateInstance<TResult>();

        result.Key = key;
        result.Value = value;

        return result;


    }

	/// <summary>
	/// Search the Type for Properties with the FieldTranslationAttribute and does a look of the object to populate the 
	/// object that was passed in
	/// </summary>
	/// <param name="sourceType">The source object type we are translating from</param>
	/// <param name="sourceObject">The object we are translating from</param>
	/// <param name="desinationType">The type of the object to translate to</param>
	/// <param name="intoObject">The object we will populate</param>
	/// <returns>intoObject</returns>
    public static object TranslateObject(Type sourceType, object sourceObject, Type desinationType, object intoObject)
    {
        // Each member is translated independently; the first failure stops the loop, so members
        // earlier in reflection order are already written into intoObject.
        foreach (PropertyTranslationInfo fieldTranslation in desinationType.GetTranslatableMembers())
        {
            try
            {
                if(fieldTranslation.GetPropertyInfo().PropertyType.IsSimpleType())
					TranslateProperty(fieldTranslation, sourceType, sourceObject, intoObject);
                else
					TranslateComplexProperty(fieldTranslation, sourceType, sourceObject, intoObject);
            }
            catch (Exception e)
            {
                // Wraps any failure with the field name, source type and property names so the
                // failing member can be found; the inner exception is kept.
                throw new TranslationException(
                    string.Format(CultureInfo.InvariantCulture
                            , "Error with Property '{0}' on {1}(.{2}) while translating {3}"
                            , fieldTranslation.GetFieldName()
                            , sourceType.Name
                            , fieldTranslation.GetPropertyInfo().Name
                            , desinationType.Name)
                    , e);

            }
        }

        return intoObject;
    }

    public static void TranslateProperty(PropertyTranslationInfo fieldTranslation, Type sourceType,
                                         object sourceObject, object intoObject)
    {
        object newValue = null;
        
        // Get the value from the EntityRef
        if (fieldTranslation.HasParentField())
        {
            // With a ParentField set, the value is read from the named related entity on the
            // source; if that entity is null, newValue stays null and null is written to the
            // destination.
            object sourceEntityRef = sourceType.GetProperty(fieldTranslation.GetParentFieldName())
                .GetValue(sourceObject, null);


			if (sourceEntityRef != null)
			{
				// We get the exact name of the .Key or .ID property so we can create it
				newValue = sourceEntityRef.GetType().GetProperty(fieldTranslation.GetFieldName()).GetValue(sourceEntityRef, null);

				// Entity reference members are reduced to their EntityKey, so the destination
				// property must accept the key object.
				if (newValue is EntityReference)
					newValue = ((EntityReference)newValue).GetKey();

			}
        }
        else
        {
            PropertyInfo property = sourceType.GetProperty(fieldTranslation.GetFieldName());

            // A destination member with no matching source property is skipped and keeps its
            // current value, unlike a missing parent entity, which writes null.
            if (property == null)
                return; // Column did not exisit on source object

            // Retrieve the value from the field
            newValue = property.GetValue(sourceObject, null);

            if (newValue is EntityReference)
                newValue = ((EntityReference)newValue).GetKey();

        }

        // Set the value into the object, this will always be a primative
        fieldTranslation.GetPropertyInfo().SetValue(intoObject, newValue, null);
        
    }

    public static void TranslateComplexProperty(PropertyTranslationInfo fieldTranslation, Type sourceType,
                                            object sourceObject, object intoObject)
    {
        // Do we have an array/IList?
        if (fieldTranslation.GetPropertyInfo().PropertyType.IsArray)
        {
            BuildArray(fieldTranslation, sourceType, sourceObject, intoObject);
            return;
        }

        // The destination type needs a public parameterless constructor, because an instance is
        // created before the source value is known.
        Type destinationType = fieldTranslation.GetPropertyInfo().PropertyType;

        object targetObject = Activator.CreateInstance(destinationType);
        object sourceTranslationObj = sourceType.GetProperty(fieldTranslation.GetFieldName()).GetValue(sourceObject, null);

        if (sourceTranslationObj != null)
        {
            // Recursion uses the runtime type of the source value, so derived source types expose
            // their own properties.
            targetObject = TranslateObject(sourceTranslationObj.GetType(), sourceTranslationObj, destinationType,
                                           targetObject);
            fieldTranslation.GetPropertyInfo().SetValue(intoObject, targetObject, null);
        }
        else
        {
            // If the object is null, we reset the object.
            fieldTranslation.GetPropertyInfo().SetValue(intoObject, null, null);
        }
    }

	/// <summary>
	/// This function builds a array of objects for an Array property.
	/// The source may be a default array [] or an IListSource.
	/// </summary>
	/// <param name="fieldTranslation"></param>
	/// <param name="sourceType"></param>
	/// <param name="sourceObject"></param>
	/// <param name="intoObject"></param>
    private static void BuildArray(PropertyTranslationInfo fieldTranslation, Type sourceType, object sourceObject, object intoObject)
    {

        // An array source is used directly; any other value is tried as an IListSource such as an
        // entity collection.
        IList sourceList = sourceType.GetProperty(fieldTranslation.GetFieldName()).GetValue(sourceObject, null) as Array;

        if(sourceList == null)
        {
            IListSource sourceListSource = sourceType.GetProperty(fieldTranslation.GetFieldName()).GetValue(sourceObject, null) as IListSource;

            if (sourceListSource == null || sourceListSource.GetList() == null)
                return; // Nothing to do

            sourceList = sourceListSource.GetList();
        }


        int sourceLength = sourceList.Count;
        // Uses the array type's single-length constructor, so the new array holds exactly Count
        // slots.
        Array targetList = Activator.CreateInstance(fieldTranslation.GetPropertyInfo().PropertyType
                                                    , new object[] { sourceLength })as Array;

        // An empty source still produces an empty array, not null.
        if (sourceLength == 0)
        {
            fieldTranslation.GetPropertyInfo().SetValue(intoObject, targetList, null);
            return;
        }

        Type targetType = fieldTranslation.GetPropertyInfo().PropertyType.GetElementType();
        // The first element's type is used for every complex element, so a list with mixed element
        // types is read with the first one's properties.
        Type sourceElementType = sourceList[0].GetType();

        for (int i = 0; i < sourceLength; i++)
        {
            object sourceObj = sourceList[i];
            object targetElement;

            // Simple values are copied by reference as they are; a null element would throw here.
            if (sourceObj.GetType().IsSimpleType())
            {
                targetElement = sourceObj;
            }
            else
            {
                targetElement = Activator.CreateInstance(targetType);
                targetElement = TranslateObject(sourceElementType, sourceObj, targetType, targetElement);
            }

            // Finally push the list element to the array.
            targetList.SetValue(targetElement, i);
        }

        // Finally push the array back
        fieldTranslation.GetPropertyInfo().SetValue(intoObject, targetList, null);
    }
}
