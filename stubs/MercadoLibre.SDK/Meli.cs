// Stand-in for MercadoLibre.SDK.Meli (the marketplace's SDK client, not served by any registry):
// the members BaseLibrary calls, each sent as an HTTP request through RestSharp.
using System;
using System.Collections.Generic;
using System.Configuration;
using Newtonsoft.Json;
using RestSharp;

namespace MercadoLibre.SDK
{
    public class Meli
    {
        /// <summary>
        /// The marketplace's API and authorization addresses; the program's appSettings
        /// MercadoLibre.ApiUrl / MercadoLibre.AuthUrl point them elsewhere.
        /// </summary>
        public static string ApiUrl = ConfigurationManager.AppSettings["MercadoLibre.ApiUrl"] ?? "https://api.mercadolibre.com";
        public static string AuthUrl = ConfigurationManager.AppSettings["MercadoLibre.AuthUrl"] ?? "https://auth.mercadolibre.com.ar/authorization";

        private readonly long clientId;
        private readonly string clientSecret;

        public Meli(long clientId, string clientSecret)
        {
            this.clientId = clientId;
            this.clientSecret = clientSecret;
        }

        public Meli(long clientId, string clientSecret, string accessToken) : this(clientId, clientSecret)
        {
            AccessToken = accessToken;
        }

        public string AccessToken { get; set; }

        public AuthorizationToken AuthorizationToken { get; private set; }

        public string GetAuthUrl(string redirectUri)
        {
            return string.Format("{0}?response_type=code&client_id={1}&redirect_uri={2}", AuthUrl, clientId, Uri.EscapeDataString(redirectUri));
        }

        /// <summary>
        /// Trades the authorization code for a token; throws when the server refuses it.
        /// </summary>
        public void Authorize(string code, string redirectUri)
        {
            var request = new RestRequest("/oauth/token", Method.POST);
            request.AddParameter("grant_type", "authorization_code", ParameterType.QueryString);
            request.AddParameter("client_id", clientId, ParameterType.QueryString);
            request.AddParameter("client_secret", clientSecret, ParameterType.QueryString);
            request.AddParameter("code", code, ParameterType.QueryString);
            request.AddParameter("redirect_uri", redirectUri, ParameterType.QueryString);
            IRestResponse response = new RestClient(ApiUrl).Execute(request);
            if (response.StatusCode != System.Net.HttpStatusCode.OK)
                throw new AuthorizationException(response.Content);
            AuthorizationToken = JsonConvert.DeserializeObject<AuthorizationToken>(response.Content);
            AccessToken = AuthorizationToken.access_token;
        }

        public IRestResponse Get(string resource)
        {
            return Get(resource, new List<Parameter>());
        }

        public IRestResponse Get(string resource, List<Parameter> parameters)
        {
            return Send(resource, Method.GET, parameters, null);
        }

        public IRestResponse Post(string resource, List<Parameter> parameters, object body)
        {
            return Send(resource, Method.POST, parameters, body);
        }

        public IRestResponse Put(string resource, List<Parameter> parameters, object body)
        {
            return Send(resource, Method.PUT, parameters, body);
        }

        public IRestResponse PostFile(string resource, List<Parameter> parameters, byte[] file, string contentType)
        {
            var request = Request(resource, Method.POST, parameters);
            request.AddFile("file", file, "file", contentType);
            return new RestClient(ApiUrl).Execute(request);
        }

        private IRestResponse Send(string resource, Method method, List<Parameter> parameters, object body)
        {
            var request = Request(resource, method, parameters);
            if (body != null)
                request.AddParameter("application/json", JsonConvert.SerializeObject(body), ParameterType.RequestBody);
            return new RestClient(ApiUrl).Execute(request);
        }

        private static RestRequest Request(string resource, Method method, List<Parameter> parameters)
        {
            var request = new RestRequest(resource.StartsWith("/") ? resource : "/" + resource, method);
            // The API takes the callers' UrlSegment values (token, seller, price...) as query
            // parameters; RestSharp would drop one whose {name} the address lacks.
            foreach (Parameter parameter in parameters ?? new List<Parameter>())
                if (parameter.Type == ParameterType.UrlSegment && !resource.Contains("{" + parameter.Name + "}") && !resource.Contains(parameter.Name + "="))
                    request.AddParameter(parameter.Name, parameter.Value, ParameterType.QueryString);
                else
                    request.AddParameter(parameter);
            return request;
        }
    }

    /// <summary>The token that Authorize receives.</summary>
    public class AuthorizationToken
    {
        public string access_token { get; set; }
    }

    public class AuthorizationException : Exception
    {
        public AuthorizationException(string message) : base(message) { }
    }
}
