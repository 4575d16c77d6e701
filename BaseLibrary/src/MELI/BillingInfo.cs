namespace BaseLibrary.MELI
{
	/// <summary>
	/// The buyer's document on an order.
	/// </summary>
	public class BillingInfo
	{
		public string doc_type { get; set; }
		public string doc_number { get; set; }
	}
}
