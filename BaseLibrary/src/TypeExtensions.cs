using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data.Objects.DataClasses;
using System.Linq;
using System.Reflection;
using BaseLibrary;

internal static class TypeExtensions
{

    /// <summary>
    /// Exact type matches only: other nullable types such as long? or Guid?, and enums, count as
    /// complex and go through nested translation.
    /// </summary>
    private static Type[] PrimativeArray = new Type[] { 
															typeof (bool),
															typeof (char),
															typeof (sbyte),
															typeof (byte), 
															typeof (short), 
															typeof (ushort),
															typeof (int), 
															typeof (uint), 
															typeof (long), 
															typeof (ulong),
															typeof (float), 
															typeof (double), 
															typeof (decimal),
															typeof (DateTime), 
															typeof (string),
		                                                    typeof (object),
															typeof (DateTime?),
															typeof (int?),
															typeof (TimeSpan?),
															typeof (bool?),
															typeof (decimal?),
		                                                    typeof (Guid),
		                                                    typeof (byte[])
                                                          };
    /// <summary>
    /// True only for EntityReference itself, not for derived types such as
    /// EntityReference&lt;T&gt;.
    /// </summary>
    public static bool IsEntityReferenceType(this Type type)
    {
        return type.Equals(typeof(EntityReference));
    }

	/// <summary>
	/// Checks wether the type is one of a fixed list of simple types.
	/// This includes basic nullable types
	/// </summary>
	/// <param name="type"></param>
	/// <returns></returns>
    public static bool IsSimpleType(this Type type)
    {
        return PrimativeArray.Any(t => type.Equals(t));
    }

	/// <summary>
	/// This loops through the object and checks for the FieldTranslationAttribute and returns a list of the objects PropertyInfo and the FieldTranslation attribute 
	/// in a combined object.
	/// </summary>
	/// <param name="tType">the type to reflect over</param>
	/// <returns>Returns PropertyTranslationInfo configuraitons</returns>
    public static IEnumerable<PropertyTranslationInfo> GetTranslatableMembers(this Type tType)
    {
        Collection<PropertyTranslationInfo> configurations = new Collection<PropertyTranslationInfo>();


        // Only public instance properties are scanned; attributes inherited from a base
        // declaration are ignored because inherit is false.
        foreach (PropertyInfo  PropInfo in tType.GetProperties())
        {
            object[] CustomAttributes = PropInfo.GetCustomAttributes(typeof(FieldTranslationAttribute), false);

            if (CustomAttributes == null || CustomAttributes.Length == 0)
                continue;

            // Only the first FieldTranslationAttribute is used if several are present.
            FieldTranslationAttribute attribute = CustomAttributes[0] as FieldTranslationAttribute;

            if (attribute == null)
                continue;

            configurations.Add (new PropertyTranslationInfo(attribute, PropInfo));
        }

		return configurations;
    }
}
