/*
 * Models a country with its currencies, payment methods, listing types and states, and fetches
 * location data from the /classified_locations endpoints through the MeliAPI client. GetCountries
 * reads the country list, then requests each country's detail. GetAllStatesAndCities walks one
 * country down through states and cities to neighborhoods, with one request per node. Both create
 * a new MELIAuthentication for every request and deserialize bodies with Newtonsoft.Json by
 * matching the snake_case property names.
 */
using Newtonsoft.Json;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Net;

namespace BaseLibrary.MELI
{
    public sealed class Country
    {
        private string _id;

        private string _name;

        private string _defaultCurrencyId;

        private List<Currency> _currencies;

        /// <summary>
        /// Holds ids only; payment_methods is a separate list, and nothing here keeps the two in
        /// step.
        /// </summary>
        private string[] _paymentMethodIds;

        private List<PaymentMethod> _paymentMethods;

        private List<ListingType> _listingTypes;

        private List<State> _states;

        public List<Currency> currencies
        {
            get
            {
                return this._currencies;
            }
            set
            {
                this._currencies = value;
            }
        }

        public string default_currency_id
        {
            get
            {
                return this._defaultCurrencyId;
            }
            set
            {
                this._defaultCurrencyId = value;
            }
        }

        public string id
        {
            get
            {
                return this._id;
            }
            set
            {
                this._id = value;
            }
        }

        public List<ListingType> listing_types
        {
            get
            {
                return this._listingTypes;
            }
            set
            {
                this._listingTypes = value;
            }
        }

        public string name
        {
            get
            {
                return this._name;
            }
            set
            {
                this._name = value;
            }
        }

        public string[] payment_method_ids
        {
            get
            {
                return this._paymentMethodIds;
            }
            set
            {
                this._paymentMethodIds = value;
            }
        }

        public List<PaymentMethod> payment_methods
        {
            get
            {
                return this._paymentMethods;
            }
            set
            {
                this._paymentMethods = value;
            }
        }

        public List<State> states
        {
            get
            {
                return this._states;
            }
            set
            {
                this._states = value;
            }
        }

        public Country()
        {
        }

        /// <summary>
        /// A non-OK status on the list request throws ApplicationException, built as in
        /// Category.GetAvailableListingTypes. A failed detail request just drops that country, so
        /// three listed countries with one failed detail give two results. The returned entries are
        /// the detail objects, not the summaries from the list.
        /// </summary>
        public static IEnumerable<Country> GetCountries()
        {
            IRestResponse restResponse = new MELIAuthentication().GetMeliAPI().Get("/classified_locations/countries");
            if (restResponse.StatusCode != HttpStatusCode.OK)
            {
                string[] messageParts = new string[] { "Bad requets received : code :", null, null, null, null, null, null, null };
                int hashCode = restResponse.StatusCode.GetHashCode();
                messageParts[1] = hashCode.ToString();
                messageParts[2] = " Exception: ";
                messageParts[3] = (restResponse.ErrorException != null ? restResponse.ErrorException.ToString() : null);
                messageParts[4] = "  Error: ";
                messageParts[5] = restResponse.ErrorMessage;
                messageParts[6] = "  Content: ";
                messageParts[7] = restResponse.Content;
                throw new ApplicationException(string.Concat(messageParts));
            }
            List<Country> countries = new List<Country>();
            foreach (Country country in JsonConvert.DeserializeObject<List<Country>>(restResponse.Content))
            {
                // restResponse is reused for each detail response, so after the loop it no longer
                // holds the list response.
                restResponse = new MELIAuthentication().GetMeliAPI().Get(string.Format("/classified_locations/countries/{0}", country.id));
                if (restResponse.StatusCode == HttpStatusCode.OK)
                {
                    countries.Add(JsonConvert.DeserializeObject<Country>(restResponse.Content));
                }
            }
            return countries;
        }

        /// <summary>
        /// Issues 1 + S + C sequential requests for S states and C cities in total. The out lists
        /// are created first, so a failed country request returns all three empty rather than null.
        /// A failed state request keeps that state in states but adds none of its cities; a failed
        /// city request skips only its neighborhoods.
        /// </summary>
        public static void GetAllStatesAndCities(string classifiedCountryCode, out List<City> cities, out List<State> states, out List<Neighborhood> neighborhoods)
        {
            states = new List<State>();
            cities = new List<City>();
            neighborhoods = new List<Neighborhood>();
            IRestResponse restResponse = new MELIAuthentication().GetMeliAPI().Get(string.Concat("/classified_locations/countries/", classifiedCountryCode));
            if (restResponse.StatusCode == HttpStatusCode.OK)
            {
                // states receives the summary State objects from the country response, while
                // cities and neighborhoods come from the state and city details fetched below.
                foreach (State state in JsonConvert.DeserializeObject<Country>(restResponse.Content).states)
                {
                    states.Add(state);
                    restResponse = new MELIAuthentication().GetMeliAPI().Get(string.Concat("/classified_locations/states/", state.id));
                    if (restResponse.StatusCode == HttpStatusCode.OK)
                    {
                        State _state = JsonConvert.DeserializeObject<State>(restResponse.Content);
                        cities.AddRange(_state.cities);
                        foreach (City city in _state.cities)
                        {
                            restResponse = new MELIAuthentication().GetMeliAPI().Get(string.Concat("/classified_locations/cities/", city.id));
                            if (restResponse.StatusCode == HttpStatusCode.OK)
                            {
                                City _city = JsonConvert.DeserializeObject<City>(restResponse.Content);
                                neighborhoods.AddRange(_city.neighborhoods);
                            }
                        }
                    }
                }
            }
        }
    }
}
