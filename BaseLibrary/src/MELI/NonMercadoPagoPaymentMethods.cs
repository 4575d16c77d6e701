/*
 * Holds one payment method's id, description and type, all as strings.
 */
namespace BaseLibrary.MELI
{
	public sealed class NonMercadoPagoPaymentMethods
	{
		public NonMercadoPagoPaymentMethods()
		{
		}

		public string id { get; set; }
		public string description { get; set; }
		public string type { get; set; }
	}
}
