/*
 * Holds one payment's id, status, amount, currency and creation time; the amount is decimal, not
 * text.
 */
using System;

namespace BaseLibrary.MELI
{
	public class Payment
	{
		public Payment()
		{
		}

		public long id { get; set; }

		public string status { get; set; }

		public decimal transaction_amount { get; set; }

		public string currency_id { get; set; }

		public DateTime date_created { get; set; }
	}
}
