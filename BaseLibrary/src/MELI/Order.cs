/*
 * Holds one order with its buyer, billing, items, payments and total. Only date_last_updated can
 * be null, while date_created and date_closed always hold a DateTime.
 */
using System;

namespace BaseLibrary.MELI
{
	public class Order
	{
		public Order()
		{
		}

		public string id { get; set; }
		public string status { get; set; }
		public Buyer buyer { get; set; }

		public BillingInfo billing_info { get; set; }

		public OrderItem[] order_items { get; set; }

		public decimal total_amount { get; set; }

		public DateTime date_created { get; set; }
		public DateTime date_closed { get; set; }
		public DateTime? date_last_updated { get; set; }

		public Payment[] payments { get; set; }
	}
}
