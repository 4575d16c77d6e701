/*
 * Holds the id and name of one neighborhood.
 */
namespace BaseLibrary.MELI
{
	public sealed class Neighborhood
	{
		public Neighborhood()
		{
		}

		public string id { get; set; }
		public string name { get; set; }
	}
}
