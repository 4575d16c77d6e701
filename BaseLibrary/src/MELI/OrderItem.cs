/*
 * Holds one order line: an item, its currency, quantity and unit price.
 */
namespace BaseLibrary.MELI
{
	public class OrderItem
	{
		public OrderItem()
		{
		}

		public string currency_id { get; set; }
		public Item item { get; set; }

		public int quantity { get; set; }

		public decimal unit_price { get; set; }

	}

}
