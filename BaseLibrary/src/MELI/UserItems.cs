using System.Collections.Generic;

namespace BaseLibrary.MELI
{
	/// <summary>
	/// Reply of a user's item search: the ids of the user's listings.
	/// </summary>
	public class UserItems
	{
		public List<string> results { get; set; }
	}

	/// <summary>
	/// A request body that only holds an id.
	/// </summary>
	public class IdWrapper<T>
	{
		public IdWrapper(T id)
		{
			this.id = id;
		}

		public T id { get; set; }
	}
}
