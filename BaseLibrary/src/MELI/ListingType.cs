/*
 * Fetches a site's listing types from the API using the client built from configured app
 * credentials, with no access token. Any reply other than OK becomes an exception, and otherwise
 * the JSON array is mapped onto the id, name and site_id fields.
 */
using System;
using System.Collections.Generic;

namespace BaseLibrary.MELI
{
	public class ListingType
	{
		public ListingType()
		{
		}

		public string site_id { get; set; }

		public string id { get; set; }

		public string name { get; set; }

		public static IEnumerable<ListingType> GetListingTypesBySiteId(string site_id)
		{
			MELIAuthentication meliAuthentication = new MELIAuthentication();

			RestSharp.IRestResponse irResponse = meliAuthentication.GetMeliAPI().Get($"/sites/{site_id}/listing_types");
			// The message packs the status code, transport error, error text and body together, so
			// a caller gets the whole failure in one string.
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
			return Newtonsoft.Json.JsonConvert.DeserializeObject<List<ListingType>>(irResponse.Content);
		}
	}
	
}
