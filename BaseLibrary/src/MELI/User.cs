/*
 * Models a marketplace user's profile and adds two calls that query the remote API for that user's
 * data. Both build a parameter list with the caller's access token and issue a GET through a newly
 * created MELIAuthentication's API client. On HTTP 200 they deserialize the JSON body with
 * Newtonsoft.Json; any other status becomes an ApplicationException carrying the response body. id
 * must be set before either call, since both requests use it.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using RestSharp;

namespace BaseLibrary.MELI
{
    [Serializable()]
    public class User
    {
        private string _id, _nickname, _registration_date, _first_name, _last_name, _country_id, _email, _site_id;
        private Address[] _addresses;

        public string id { get { return _id; } set { _id = value; } }
        public string nickname { get { return _nickname; } set { _nickname = value; } }
        public string registration_date { get { return _registration_date; } set { _registration_date = value; } }
        public string first_name { get { return _first_name; } set { _first_name = value; } }
        public string last_name { get { return _last_name; } set { _last_name = value; } }
        public string country_id { get { return _country_id; } set { _country_id = value; } }
        public string email { get { return _email; } set { _email = value; } }
        public string site_id { get { return _site_id; } set { _site_id = value; } }
        public Address[] addresses { get { return _addresses; } set { _addresses = value; } }

        /// <summary>
        /// Returns the results list from the user's item search as deserialized by UserItems;
        /// String.Format turns a null id into an empty path segment.
        /// </summary>
        public List<string> GetUserItems(string access_token)
        {
            var parameters = new List<Parameter>()
            {
                new Parameter("access_token", access_token, ParameterType.UrlSegment)
            };

            IRestResponse response = new MELIAuthentication().GetMeliAPI().Get(String.Format("/users/{0}/items/search", id), parameters);

            if (response.StatusCode == System.Net.HttpStatusCode.OK)
            {
                return JsonConvert.DeserializeObject<UserItems>(response.Content).results;
            }
            else
            {
                // Only status 200 counts as success; a 404 or 401, for example, throws here with
                // the raw response body as the message.
                throw new ApplicationException(response.Content.ToString());
            }
        }

        public List<Order> GetUserOrders(string access_token)
        {
            // The seller id and the token are sent as parameters rather than being written into
            // the path string passed to Get.
            var parameters = new List<Parameter>()
            {
                new Parameter("seller", id, ParameterType.UrlSegment),
                new Parameter("access_token", access_token, ParameterType.UrlSegment)
            };

            IRestResponse response = new MELIAuthentication().GetMeliAPI().Get("orders/search", parameters);
            
            if (response.StatusCode == System.Net.HttpStatusCode.OK)
            {
                // Returns OrderResult's results list; a malformed JSON body makes
                // DeserializeObject throw, and that exception reaches the caller.
                return JsonConvert.DeserializeObject<OrderResult>(response.Content).results;
            }
            else
            {
                throw new ApplicationException(response.Content.ToString());
            }
        }
    }
}
