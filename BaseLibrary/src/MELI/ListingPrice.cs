/*
 * Holds one listing price entry as flat string fields, so every value, including fees and flags,
 * stays text that callers must parse.
 */
namespace BaseLibrary.MELI
{
	public class ListingPrice
	{
		public ListingPrice()
		{
		}

		public string listing_type_id { get; set; }
		public string listing_type_name { get; set; }
		public string listing_exposure { get; set; }
		public string requires_picture { get; set; }
		public string currency_id { get; set; }
		public string listing_fee_amount { get; set; }
		public string sale_fee_amount { get; set; }
		public string free_relist { get; set; }
	}
}
