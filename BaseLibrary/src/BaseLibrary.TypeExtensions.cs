using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data.Objects.DataClasses;
using System.Linq;
using System.Reflection;

namespace BaseLibrary
{
	internal static class TypeExtensions
	{
		#region Type Information Methods

		public static bool IsEntityReferenceType(this Type type)
		{
			return type.Equals(typeof(EntityReference));
		}


		/// <summary>
		/// Exact type matches only: int? is listed but long? is not, so long? goes down the
		/// complex-type path.
		/// </summary>
		static Type[] primitiveTypes = new[]
		{
			typeof(bool),
			typeof(char),
			typeof(sbyte),
			typeof(byte),
			typeof(short),
			typeof(ushort),
			typeof(int),
			typeof(uint),
			typeof(long),
			typeof(ulong),
			typeof(float),
			typeof(double),
			typeof(decimal),
			typeof(DateTime),
			typeof(string),
			typeof(object),
			typeof(DateTime?),
			typeof(int?),
			typeof(TimeSpan?),
			typeof(bool?),
			typeof(decimal?),
			typeof(Guid),
			typeof(byte[])
		};

		// since the primitive types we want are mostly nullable (we don't want to lie about nulls), just compare to see if the type is in our list
		public static bool IsPrimitiveType(this Type type)
		{
			// Any other type, including enums and most nullables, counts as complex and is
			// translated recursively.
			return primitiveTypes.Any(t => t.Equals(type));
		}

		#endregion

		#region Class Information Methods

		/// <summary>
		/// Only public instance properties are scanned and attributes are not inherited; the set is
		/// rebuilt on every call.
		/// </summary>
		public static IEnumerable<TranslationInfo> GetTranslationInfo(this Type type)
		{
			// return all the properties, if there are any attributes of interest, return that in the set for easy reference
			Collection<TranslationInfo> translationAttributes = new Collection<TranslationInfo>();
			foreach (var property in type.GetProperties())
			{
				object[] attributes = property.GetCustomAttributes(typeof(FieldTranslationAttribute), false);
				if (attributes != null && attributes.Length > 0)
				{
					// this should be the only attribute we are looking for
					FieldTranslationAttribute attribute = attributes[0] as FieldTranslationAttribute;
					// Only the first FieldTranslationAttribute on a property is used.
					if (attribute != null)
						translationAttributes.Add(new TranslationInfo(attribute, property));
				}
			}

			return translationAttributes;
		}

		#endregion
	}
}
