/*
 * Holds a phone number split into area code, number and extension, all as text.
 */
namespace BaseLibrary.MELI
{
	public class Phone
	{
		public Phone()
		{
		}

		public string area_code { get; set; }
		public string phone { get; set; }
		public string extension { get; set; }
	}
}
