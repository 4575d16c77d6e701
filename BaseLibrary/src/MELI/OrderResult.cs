/*
 * Wraps the list of orders found under a response's results key.
 */
using System.Collections.Generic;

namespace BaseLibrary.MELI
{
	public class OrderResult
	{
		public OrderResult()
		{
		}

		public List<Order> results { get; set; }
	}
}
