/*
 * Holds the id and name of one municipality.
 */
namespace BaseLibrary.MELI
{
	public class Municipality
	{
		public Municipality()
		{
		} 
		public string id { get; set; }
		public string name { get; set; }
	}
}
