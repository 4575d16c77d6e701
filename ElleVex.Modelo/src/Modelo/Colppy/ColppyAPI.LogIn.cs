/*
 * Logs a user into Colppy by posting a session-start request and returning its session key; the
 * request carries both the API credentials and the user's, with each password MD5-hashed through
 * GetMD5.
 */
using System.Security.Cryptography;
using RestSharp;
using RestSharp.Authenticators;
using System.Dynamic;
using Newtonsoft.Json;


namespace ElleVex.Modelo.Colppy
{
    public static partial class ColppyAPI
    {
        private static string LogIn(string usuario, string password)
        {
            dynamic dLogin = new ExpandoObject();
            dLogin.auth = new { usuario = apiUser, password = ColppyAPI.GetMD5(apiPassword) };
            dLogin.service = new { provision = "Usuario", operacion = "iniciar_sesion" };
            dLogin.parameters = new { usuario = usuario, password = GetMD5(password) };
            dynamic dsLogin = ColppyAPI.Post(dLogin);
            // Yields null when Post returns null, the response is missing or success is false.
            string login = ((dsLogin != null) && (dsLogin.response != null) && dsLogin.response.success) ? dsLogin.response.data.claveSesion : null;
            return login;
        }
    }
}
