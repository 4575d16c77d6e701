/*
 * Loads payment methods from the API with the configured app credentials and holds one method's
 * fields. GetPaymentMethodsBySiteIdIteration calls GetPaymentMethod once per id of a country and
 * drops ids whose request fails. GetPaymentMethodsBySiteId fetches a site's whole list in one
 * request and throws on failure.
 */
using System;
using System.Collections.Generic;

namespace BaseLibrary.MELI
{
	public class PaymentMethod
	{
		/// <summary>
		/// Makes one request per id, each with a fresh client; with ids a, b and c where b fails,
		/// the result holds a and c in that order. A null payment_method_ids throws on the foreach.
		/// </summary>
		static public IEnumerable<PaymentMethod> GetPaymentMethodsBySiteIdIteration(Country country)
		{
			List<PaymentMethod> res = new List<PaymentMethod>();

			foreach (string id in country.payment_method_ids)
			{
				PaymentMethod method = GetPaymentMethod(id);

				if (method != null)
					res.Add(method);
			}

			return res;
		}

		static public PaymentMethod GetPaymentMethod(string id)
		{
			MELIAuthentication meliAuthentication = new MELIAuthentication();

			RestSharp.IRestResponse irResponse = meliAuthentication.GetMeliAPI().Get($"/payment_methods/{id}");
			// A failed lookup yields null rather than an exception, and the iteration relies on
			// that to skip the id.
			if (irResponse.StatusCode != System.Net.HttpStatusCode.OK)
			{
				return null;
			}

			// Deserializo la respuesta
			return Newtonsoft.Json.JsonConvert.DeserializeObject<PaymentMethod>(irResponse.Content);
		}
		static public IEnumerable<PaymentMethod> GetPaymentMethodsBySiteId(string site_id)
		{
			MELIAuthentication meliAuthentication = new MELIAuthentication();

			RestSharp.IRestResponse irResponse = meliAuthentication.GetMeliAPI().Get($"/sites/{site_id}/payment_methods");
			if (irResponse.StatusCode != System.Net.HttpStatusCode.OK)
			{
				throw new ApplicationException("HttpStatusCode:" +
											   irResponse.StatusCode.GetHashCode().ToString() +
											   ", ErrorException:" +
											   irResponse.ErrorException?.ToString() +
											   ", ErrorMessage:" +
											   irResponse.ErrorMessage +
											   ", Content:" +
											   irResponse.Content);
			}

			// Deserializo la respuesta
			return Newtonsoft.Json.JsonConvert.DeserializeObject<List<PaymentMethod>>(irResponse.Content);
		}
		public PaymentMethod()
		{
		}
		public string site_id { get; set; }
		public string id { get; set; }
		public string description { get; set; }
		public string name { get; set; }
		public string payment_type_id { get; set; }
		public string thumbnail { get; set; }
		public string secure_thumbnail { get; set; }
	}
}
