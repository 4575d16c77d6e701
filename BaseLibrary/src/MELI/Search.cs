/*
 * Finds a category id for a search query on a site. GetItemCategory runs the search, then
 * GetCategory narrows it round by round: it applies the most populated value of the first
 * available filter outside an exclusion list and searches again. Once no such filter remains, it
 * fetches one listing from the current results and returns that item's category_id.
 * GetFirstItemCategory skips the narrowing and reads the category of a listing from the first
 * search. A failed request at any step yields null.
 */
using Newtonsoft.Json;
using RestSharp;
using RestSharp.Contrib;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;

namespace BaseLibrary.MELI
{
	public class Search
	{
		public Search()
		{
		}
		public string site_id { get; set; }
		public string query { get; set; }

		public List<Listing> results { get; set; }

		public List<Filter> filters { get; set; }
		public List<Filter> available_filters { get; set; }

		/// <summary>
		/// When nonCategoryFilters is given it replaces the default list entirely, and ids in the
		/// list are never applied as narrowing filters. The method returns null unless the first
		/// search has both results and available filters.
		/// </summary>
		public static string GetItemCategory(string site, string query, string[] nonCategoryFilters = null)
		{
			string[] includeFilters = new string[] { "STATE", "SORT", "ITEM_CONDITION", "NEIGHBORHOOD", "CITY", "SHOP_CATEGORY", "SELLER_ID", "FEATURED_GENERIC", "BRAND", "COLOR", "SELLER_REPUTATION", "SELLERS" };

			if (nonCategoryFilters != null)
			{
				includeFilters = nonCategoryFilters;
			}
			MELIAuthentication meliAuth = new MELIAuthentication();

			// Ejemplo https://api.mercadolibre.com/sites/MCO/search?q=moto+802&STATE=TUxDQ0JPR2JhcmIzNw&ITEM_CONDITION=2230581
			// Ejemplo https://api.mercadolibre.com/sites/MCO/search?q=jaula%20actividad 
			string url = $"/sites/{site}/search?q={query}";

			var response = meliAuth.GetMeliAPI().Get(url);

			if (response.StatusCode != HttpStatusCode.OK) 
				return null;

			Search srchResponse = JsonConvert.DeserializeObject<Search>(response.Content);

			if (srchResponse.results != null && srchResponse.results.Count > 0 &&
				srchResponse.available_filters != null && srchResponse.available_filters.Count > 0)
			{
				return GetCategory(query, query, srchResponse, site, includeFilters);
			}

			return null;
		}

		static string GetCategory(string q, string addressUrl, Search srchResponse, string site, string[] includeFilters)
		{
			// Buscamos el primero que no este en la lista
			var filter = srchResponse.available_filters.Where((f) => includeFilters.Contains(f.id) == false).FirstOrDefault();

			// Si lo encontramos que se agregue al url y se vuela a hacer la busqueda sino buscamos esa categoria en cualquier listing de los resultados
			if (filter != null)
			{

				// Between rounds, addressUrl carries the filters applied so far as a query string;
				// on the first call it is the query text itself.
				var filters = HttpUtility.ParseQueryString(addressUrl);

				// Picks the value with the highest result count, so values A (120) and B (40) give
				// A; a filter already present has its value replaced rather than added twice.
				var firstMaxResults = filter.values.OrderByDescending(v => v.results).FirstOrDefault();

				if (firstMaxResults != null)
				{
					if (string.IsNullOrEmpty(filters[filter.id]))
					{
						filters.Add(filter.id, firstMaxResults.id);
					}
					else
					{
						filters[filter.id] = firstMaxResults.id;
					}
				}

				addressUrl = filters.ToString();

				var newSearchUrl = $"/sites/{site}/search?";

				var parameters = new List<Parameter>() { new Parameter("q", q, ParameterType.GetOrPost) };

				// Entries with an empty key are skipped, so the request sends q once plus one
				// parameter for each applied filter.
				foreach (string key in filters.Keys)
				{
					if (string.IsNullOrEmpty(key)) continue;

					parameters.Add(new Parameter(key.ToString(), filters[key.ToString()], ParameterType.GetOrPost));
				}

				var response = new MELIAuthentication().GetMeliAPI().Get(newSearchUrl, parameters);

				if (response.StatusCode == HttpStatusCode.OK)
				{
					srchResponse = JsonConvert.DeserializeObject<Search>(response.Content);
					// Recurses with the narrowed response, while a reply other than OK ends the
					// chain with null.
					return GetCategory(q, addressUrl, srchResponse, site, includeFilters);
				}
			}
			else
			{
				// Buscamos el primer listing
				var listing = srchResponse.results.FirstItemInList();

				var itemUrl = $"/items/{listing.id}";

				var response = new MELIAuthentication().GetMeliAPI().Get(itemUrl);

				if (response.StatusCode == HttpStatusCode.OK)
				{
					var item = JsonConvert.DeserializeObject<Listing>(response.Content);

					return item.category_id;
				}
			}

			return null;

		}
		public static string GetFirstItemCategory(string site, string query)
		{

			MELIAuthentication meliAuth = new MELIAuthentication();

			string url = $"/sites/{site}/search?q={query}"; /* Ejemplo https://api.mercadolibre.com/sites/MCO/search?q=jaula%20actividad */

			var response = meliAuth.GetMeliAPI().Get(url);

			if (response.StatusCode != HttpStatusCode.OK) return null;

			Search srchResponse = JsonConvert.DeserializeObject<Search>(response.Content);

			// Unlike GetItemCategory, this needs only results and ignores available_filters.
			if (srchResponse.results != null && srchResponse.results.Count > 0)
			{
				// Buscamos el primer listing
				var listing = srchResponse.results.FirstItemInList();

				var itemUrl = $"/items/{listing.id}";

				response = new MELIAuthentication().GetMeliAPI().Get(itemUrl);

				if (response.StatusCode == HttpStatusCode.OK)
				{
					var item = JsonConvert.DeserializeObject<Listing>(response.Content);

					return item.category_id;
				}
			}

			return null;

		}
	}
}
