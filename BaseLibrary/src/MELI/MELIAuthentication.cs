/*
 * Wraps one SDK client, built from configured or supplied credentials, and exposes the OAuth steps
 * around it. The usual order is GetAuthenticationUrl, sending the user there, then Authorize with
 * the returned code and the same redirect URI; after that, AccessToken and AuthorizationToken read
 * from the client. GetMeliAPI(accessToken) replaces the shared client and GetMyUser(token) changes
 * its token, so later calls on the same instance use that token.
 */
using System;
using System.Collections.Generic;
using System.Configuration;

namespace BaseLibrary.MELI
{
	public sealed class MELIAuthentication
	{
		private MercadoLibre.SDK.Meli meli;

		/// <summary>
		/// Read while fields initialize; a missing setting converts to 0 and a non-numeric one
		/// throws FormatException.
		/// </summary>
		private long client_id = Convert.ToInt64(ConfigurationManager.AppSettings["MercadoLibre.ClientId"]);
		private string client_secret = ConfigurationManager.AppSettings["MercadoLibre.ClientSecret"];
		private string redirectUri = "https://redirect.example/meli/";

		public MELIAuthentication()
		{
			meli = new MercadoLibre.SDK.Meli(client_id, client_secret);
		}

		/// <summary>
		/// Field initializers run before this body, so the passed values overwrite the configured
		/// ones before the client is built.
		/// </summary>
		public MELIAuthentication(long client_id, string client_secret)
		{
			this.client_id = client_id;
			this.client_secret = client_secret;
			meli = new MercadoLibre.SDK.Meli(client_id, client_secret);
		}

		public MercadoLibre.SDK.Meli GetMeliAPI()
		{
			return meli;
		}
		public MercadoLibre.SDK.Meli GetMeliAPI(string accessToken)
		{
			meli = new MercadoLibre.SDK.Meli(client_id, client_secret, accessToken);

			return meli;
		}

		public string GetAuthenticationUrl(string redirectUri) => meli.GetAuthUrl(redirectUri);

		public string GetAuthenticationUrl() => meli.GetAuthUrl(redirectUri);

		public void Authorize(string code) => meli.Authorize(code, redirectUri);

		public void Authorize(string code, string redirectUri) => meli.Authorize(code, redirectUri);

		public string AccessToken => meli.AccessToken;
		public MercadoLibre.SDK.AuthorizationToken AuthorizationToken => meli.AuthorizationToken;

		public User GetMyUser(string accessToken = null)
		{
			if(!string.IsNullOrEmpty(accessToken))
			{
				meli.AccessToken = accessToken;
			}

			var parameters = new List<RestSharp.Parameter>();
			parameters.Add(new RestSharp.Parameter("access_token", meli.AccessToken, RestSharp.ParameterType.UrlSegment));

			var response = meli.Get("/users/me", parameters);

			// Any status other than OK raises AuthorizationException carrying the status and body.
			if (response.StatusCode == System.Net.HttpStatusCode.OK)
			{
				// Deserializo la respuesta
				return Newtonsoft.Json.JsonConvert.DeserializeObject<User>(response.Content);
			}

			throw new MercadoLibre.SDK.AuthorizationException($"Error Getting User:{response.StatusCode}, Token:{accessToken}, Response:{response.Content}");
		}


	}
}
