/*
 * Helpers shared by the ColppyAPI calls: CUIT formatting, hex MD5 digests, JSON POSTs to apiUrl
 * and creation of the ColppyReintentos table. Post builds the body by serializing an object or,
 * when esJSON is set, by sending a ready JSON string unchanged through SameStringJsonSerializer.
 * It logs the request text and the reply, and returns that request text in an otherwise empty
 * APIRespuesta when the call fails. PostArray does the same for replies whose data is an array,
 * but without logging.
 */
using System;
using System.Linq;
using System.Text;
using System.Data;
using ElleVex.Entities;
using System.Security.Cryptography;
using Newtonsoft.Json;
using RestSharp;
using BaseLibrary;
using System.Net;
using System.Runtime.Serialization.Json;
using System.IO;
using Dapper;

namespace ElleVex.Modelo.Colppy
{
    public static partial class ColppyAPI
    {
        /// <summary>
        /// Adds hyphens after the second and tenth digits of an 11-character CUIT, so "20123456789"
        /// becomes "20-12345678-9". A 13-character value is taken as already formatted, and any
        /// other length gives an empty string.
        /// </summary>
        static string FormatCUIT(string cuit)
        {
            if (cuit.Length == 13)
                return cuit;
            if (cuit.Length == 11)
                return cuit.Insert(2, "-").Insert(11, "-");
            return String.Empty;
        }

        /// <summary>
        /// When esJSON is true, solicitud must already hold JSON text, and its ToString is sent as
        /// is. The json member of the result is filled only when the status isn't OK or the call
        /// throws.
        /// </summary>
        static APIRespuesta Post(Object solicitud, bool esJSON = false)
        {
            string json = String.Empty;
            RestClient cliente = new RestClient(apiUrl);
            RestRequest request = new RestRequest(String.Empty, Method.POST);
            request.AddHeader("Accept", "application/json");
            request.AddHeader("Content-Type", "application/json");
            request.RequestFormat = DataFormat.Json;
            // RestSharp 106 gives a request no serializer of its own: the body and the text kept
            // for a retry share this one.
            request.JsonSerializer = new RestSharp.Serialization.Json.JsonSerializer();
            if (esJSON)
                request.JsonSerializer = SameStringJsonSerializer.Default;
            request.AddBody(solicitud);
            // Keeps the exact body text so it can be logged and returned if the call fails.
            if (esJSON)
                json = solicitud.ToString();
            else
                json = request.JsonSerializer.Serialize(solicitud);

            try
            {
                BaseUtil.LogText(json);
                IRestResponse respuesta = cliente.Execute(request);
                BaseUtil.LogText(respuesta.StatusCode.ToString() + Environment.NewLine + respuesta.Content);
                // Any status other than OK skips deserialization and falls through to the empty
                // response at the end.
                if (respuesta.StatusCode == HttpStatusCode.OK)
                {
                    APIRespuesta resp = JsonConvert.DeserializeObject<APIRespuesta>(respuesta.Content);
                    // dataObj is set to the same value as data, so callers can read the payload
                    // through either member.
                    if (resp.response != null)
                        resp.response.dataObj = resp.response.data;
                    else
                        BaseUtil.LogText("resp.response null");
                    return resp;
                }
            }
            catch (Exception ex)
            {
                BaseUtil.LogText(json, true);
                BaseUtil.LogText("ERROR llamada POST: ", true);
                BaseUtil.LogException(ex);
            }
            return new APIRespuesta { json = json };
        }

        /// <summary>
        /// Returns null when the status is not OK; unlike Post it neither logs nor catches
        /// exceptions thrown by Execute.
        /// </summary>
        static APIRespuestaArray PostArray(Object solicitud)
        {
            RestClient cliente = new RestClient(apiUrl);
            RestRequest request = new RestRequest(String.Empty, Method.POST);
            request.AddHeader("Accept", "application/json");
            request.AddHeader("Content-Type", "application/json");
            request.RequestFormat = DataFormat.Json;
            request.AddBody(solicitud);
            JsonConvert.SerializeObject(solicitud);
            IRestResponse respuesta = cliente.Execute(request);
            if (respuesta.StatusCode == HttpStatusCode.OK)
            {
                APIRespuestaArray resp = JsonConvert.DeserializeObject<APIRespuestaArray>(respuesta.Content);
                resp.response.dataObj = resp.response.data;
                return resp;
            }
            else
                return null;
        }

        /// <summary>
        /// Hashes the UTF-8 bytes of input and writes each byte as two lowercase hex digits, which
        /// gives a 32-character string.
        /// </summary>
        static string GetMD5(string input)
        {
            var md5 = MD5.Create();
            byte[] inputBytes = System.Text.Encoding.UTF8.GetBytes(input);
            byte[] hash = md5.ComputeHash(inputBytes);
            var sb = new StringBuilder();
            for (int i = 0; i < hash.Length; i++)
            {
                sb.Append(hash[i].ToString("x2"));
            }
            return sb.ToString();
        }

        /// <summary>
        /// Creates the table that holds requests to resend. If the table already exists, the CREATE
        /// fails and the exception is only logged, so repeated calls leave the table as it is.
        /// </summary>
        public static void CrearTabla()
        {
            try
            {
                using (var c = GlobalEntities.Connection)
                {
                    c.Open();
                    c.Execute(@"CREATE TABLE ColppyReintentos (
                                        [id] INT IDENTITY (1,1),
                                        [request] NTEXT NOT NULL,
                                        [fecha] DATETIME NOT NULL,
                                        [numeroFactura] NVARCHAR(15),
                                        [sesionAnterior] NVARCHAR(100),
                                        [debeReintentar] BIT NOT NULL,
                                        [enviado] DATETIME,
                                        [error] NVARCHAR(2000))");
                    c.Close();
                }
            }
            catch (Exception ex)
            {
                BaseUtil.LogException(ex);
            }
        }
    }
}
