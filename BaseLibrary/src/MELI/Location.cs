/*
 * Groups an address line and zip code with nested neighborhood, city, state and country objects.
 */
namespace BaseLibrary.MELI
{
	public sealed class Location
	{
		public Location()
		{
		}
		public string address_line { get; set; }
		public string zip_code { get; set; }
		public Neighborhood neighborhood { get; set; }
		public City city { get; set; }
		public State state { get; set; }
		public Country country { get; set; }
	}
}
