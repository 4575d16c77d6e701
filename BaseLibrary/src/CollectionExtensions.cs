using System.Collections.Generic;
using System.Data.Objects.DataClasses;
using System.Linq;

namespace BaseLibrary
{
	public static class CollectionExtensions
	{
		/// <summary>
		/// The first item of the list, or the type's default when the list is empty.
		/// </summary>
		public static T FirstItemInList<T>(this IList<T> list)
		{
			return list.FirstOrDefault();
		}

		/// <summary>
		/// The key value of the entity that the reference points at, or null when it points at none.
		/// </summary>
		public static object GetKey(this EntityReference reference)
		{
			return reference.EntityKey == null ? null : reference.EntityKey.EntityKeyValues.Single().Value;
		}
	}
}
