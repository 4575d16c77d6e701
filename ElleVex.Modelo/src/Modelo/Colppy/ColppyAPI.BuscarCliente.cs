/*
 * Looks up one Colppy client whose given field exactly equals a value and returns that client's
 * idCliente, or null when none is found. The request carries API credentials, the caller's
 * session, an equality filter and a one-row limit, and is sent through PostArray.
 */
using RestSharp;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Dynamic;

namespace ElleVex.Modelo.Colppy
{
    public static partial class ColppyAPI
    {
        private static string BuscarCliente(string usuario, string sesion, string idEmpresa, string campo, string valor)
        {
            dynamic service = new ExpandoObject();
            // API-level credentials go in auth; the caller's own session travels separately inside
            // parameters.
            service.auth = new { usuario = apiUser, claveSesion = GetMD5(apiPassword) };
            service.service = new { provision = "Cliente", operacion = "listar_cliente" };
            // With limit 1 and ascending idCliente order, only the first match in that order comes
            // back when several share the value.
            service.parameters = new
            {
                idEmpresa = idEmpresa,
                sesion = new { usuario = usuario, claveSesion = sesion },
                start = 0,
                limit = 1,
                countTotal = 1,
                filters = new[] {
                    new { field = campo, op = "=", value = valor }
                },
                order = new[] { 
                    new { fieldOrder = "idCliente", order = ("ASC") }
                }
            };

            dynamic myRetrievedObjectResponse = PostArray(service);
            // Each check guards the next member access, so a null response, failed call, empty
            // dataObj or empty idCliente falls through to null.
            if (myRetrievedObjectResponse != null && myRetrievedObjectResponse.response != null && myRetrievedObjectResponse.response.success
                && myRetrievedObjectResponse.response.dataObj != null && myRetrievedObjectResponse.response.dataObj.Count > 0
                && !string.IsNullOrEmpty(myRetrievedObjectResponse.response.dataObj[0].idCliente))
            {
                return (string)myRetrievedObjectResponse.response.dataObj[0].idCliente;
            }
            return null;
        }
    }
}
