using System;
using System.Collections;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

namespace BaseLibrary
{
	internal static class TranslationHelper
	{
		public static TResult TranslateKeyValueCore<TSource, TResult, TKey>(TSource source, TKey key, string value)
			where TSource : class
			where TResult : class, IKeyValueTranslatableContract<TKey>
		{
			// A null source yields null rather than an empty pair, so callers can pass lookups
			// that found nothing.
			if (source == null)
				return null;

			TResult result = Activator.CreateInstance<TResult>();
			result.Key = key;
			result.Value = value;
			return result;
		}

		public static object TranslateTo(Type sourceType, object source, Type resultType, object result)
		{
			// Only properties carrying FieldTranslationAttribute are filled; all other result
			// properties keep whatever the caller's instance already holds.
			foreach (TranslationInfo translationInfo in resultType.GetTranslationInfo())
			{
				try
				{
					// now check the type for what we are assigning to
					if (translationInfo.ResultProperty.PropertyType.IsPrimitiveType())
						SetPrimitiveType(translationInfo, sourceType, source, result);
					else
						SetComplexType(translationInfo, sourceType, source, result);
				}
				catch (Exception ex)
				{
					// The original exception is kept as the inner exception; the message names the
					// source property, both type names and the result property.
					throw new TranslationException(string.Format(CultureInfo.InvariantCulture,
						"An error occurred attempting to translate property '{0}' from the type '{1}' to the property '{2}' from the type '{3}'.",
						translationInfo.SourcePropertyName, sourceType.Name, translationInfo.ResultProperty.Name, resultType.Name), ex);
				}
			}

			return result;
		}

		public static void SetPrimitiveType(TranslationInfo translationInfo, Type sourceType, object source, object result)
		{
			object value = null;
			// When the parent is null the result property is still set, to null, so any earlier
			// value is overwritten.
			if (translationInfo.IsSourcePropertyChild)
			{
				// set the property name to search for
				object parent = sourceType.GetProperty(translationInfo.SourceParentPropertyName).GetValue(source, null);
				if (parent != null)
					value = parent.GetType().GetProperty(translationInfo.SourcePropertyName).GetValue(parent, null);
			}
			else
			{
				// the child primitive might not be "on" the parent, I.E. it's null or lazy loaded, we don't want to faill
				PropertyInfo property = sourceType.GetProperty(translationInfo.SourcePropertyName);
				// A missing source property leaves the result property untouched instead of
				// failing.
				if (property == null) return;
				value = property.GetValue(source, null);
			}

			// if we are translating an entity reference key, we need to get the value, not the reference
			if (value is System.Data.Objects.DataClasses.EntityReference)
				value = ((System.Data.Objects.DataClasses.EntityReference)value).GetKey();

			translationInfo.ResultProperty.SetValue(result, value, null);
		}

		public static void SetComplexType(TranslationInfo translationInfo, Type sourceType, object source, object result)
		{
			// need to determine if it's an array or not
			if(translationInfo.ResultProperty.PropertyType.IsArray)
				TranslateArray(translationInfo, sourceType, source, result);
			else
			{
				Type resultType = translationInfo.ResultProperty.PropertyType;
				// The destination instance is only used when the source value is not null; the
				// result type needs a public parameterless constructor.
				object destination = Activator.CreateInstance(resultType);

				// Unlike the primitive path, a missing source property here throws and is wrapped
				// by TranslateTo.
				object value = sourceType.GetProperty(translationInfo.SourcePropertyName).GetValue(source, null);
				if (value != null)
				{
					destination = TranslateTo(value.GetType(), value, resultType, destination);
					translationInfo.ResultProperty.SetValue(result, destination, null);
				}
				else
				{
					translationInfo.ResultProperty.SetValue(result, null, null);
				}
			}
		}

		private static void TranslateArray(TranslationInfo translationInfo, Type sourceType, object source, object result)
		{
			// get the source, first we try a straight "Array", then if that fails, try a EF list collection (DB field)
			IList sourceArray = sourceType.GetProperty(translationInfo.SourcePropertyName).GetValue(source, null) as Array;
			// A null or non-list source leaves the result property untouched; an empty list still
			// produces a zero-length array.
			if (sourceArray == null)
			{
				IListSource dbSource = sourceType.GetProperty(translationInfo.SourcePropertyName).GetValue(source, null) as IListSource;
				if (dbSource == null || dbSource.GetList() == null)
					return;

				sourceArray = dbSource.GetList();
			}

			int count = sourceArray.Count;
			Array destinationArray = Activator.CreateInstance(translationInfo.ResultProperty.PropertyType, count) as Array;
			if (count == 0)
			{
				translationInfo.ResultProperty.SetValue(result, destinationArray, null);
				return;
			}

			// now determine the types in the array
			Type destinationType = translationInfo.ResultProperty.PropertyType.GetElementType();
			// The first element's type is used for every element, so a mixed collection may fail
			// on later items.
			Type sourceClassType = sourceArray[0].GetType();

			for (int i = 0; i < count; i++)
			{
				object sourceValue = sourceArray[i];
				object destinationValue;

				// translate the value item
				if (sourceValue.GetType().IsPrimitiveType())
					destinationValue = sourceValue;
				else
				{
					destinationValue = Activator.CreateInstance(destinationType);
					destinationValue = TranslateTo(sourceClassType, sourceValue, destinationType, destinationValue);
				}

				// add the translated array value
				destinationArray.SetValue(destinationValue, i);
			}

			translationInfo.ResultProperty.SetValue(result, destinationArray, null);
		}
	}
}
