/*
 * Sends a sale invoice to the Colppy service and keeps a database queue of invoice requests to
 * send again later. GenerarComprobante first makes sure a session token is cached, then finds the
 * company id if none is configured, sends the invoice, and on a connection problem saves the
 * returned request text in the ColppyReintentos table. Only after an invoice call that is not
 * rejected does it call ReintentarOtrosComprobantes, which resends every queued row with the
 * current session key. The token, its timeout and the company id are shared through the static
 * Cache.
 */
using RestSharp;
using System;
using System.Collections.Generic;
using BaseLibrary;
using ElleVex.Entities.ValueObjects;
using Newtonsoft.Json;
using System.Data;
using ElleVex.Entities;
using System.Dynamic;
using Dapper;

namespace ElleVex.Modelo.Colppy
{
    public static partial class ColppyAPI
    {
        // The address, the user and the passwords (the integration's and the user's) are settings.
        private static string apiUrl => Cache.Configuraciones.urlColppy ?? "https://login.colppy.com/lib/frontera2/service.php";
        private static string apiUser => Cache.Configuraciones.usuarioColppy;
        private static string apiPassword => Cache.Configuraciones.passwordApiColppy;

        //Envia la factura a la API
        public static void GenerarComprobante(object currentFactura)
        {
            try
            {
                string apiUsuario = apiUser;
                // LogIn gets the passwordColppy setting, not the apiPassword property.
                string apiPass = Cache.Configuraciones.passwordColppy;

                // A token is renewed when it is missing or within five minutes of its timeout;
                // with a login at 10:00 the timeout is 10:55, so the first call at or after 10:50
                // logs in again.
                if (String.IsNullOrEmpty(Cache.ColppyToken) || 
                    Cache.ColppyTokenTimeout == null || Cache.ColppyTokenTimeout.Value.AddMinutes(-5) <= DateTime.Now)
                {
                    //El token esta vencido. Se sale de sesion y se genera uno nuevo
                    if (!String.IsNullOrEmpty(Cache.ColppyToken))
                    {
                        // The old session is closed only if one exists.
                        LogOut(apiUsuario, Cache.ColppyToken);
                    }
                    Cache.ColppyToken = LogIn(apiUsuario, apiPass);
                    if (!String.IsNullOrEmpty(Cache.ColppyToken))
                    {
                        Cache.ColppyTokenTimeout = DateTime.Now.AddMinutes(55); //Timeout de 1 hora en colppy. Me quedo de 55 minutos de gracia
                    }
                    else
                    {
                        // On a failed login nothing is sent and the invoice is not queued.
                        BaseUtil.LogText("ERROR LOGIN COLPPY TOKEN NULL", true);
                        return;
                    }
                }

                string idEmpresa = Cache.Configuraciones.idEmpresaColppy;
                if (String.IsNullOrEmpty(idEmpresa))
                {
                    // The company is looked up by the configured business name only while no id is
                    // stored.
                    idEmpresa = BuscarEmpresa(apiUsuario, Cache.ColppyToken, Cache.Configuraciones.razonSocialColppy);
                    if (String.IsNullOrEmpty(idEmpresa))
                    {
                        BaseUtil.LogText("COLPPY RAZON SOCIAL NO ASOCIADA: " + Cache.Configuraciones.razonSocialColppy, true);

                        return;
                    }
                    // The found id is saved to the settings and the cache, so later calls skip the
                    // lookup.
                    OrquestadorParametros.GuardarConfiguracion("idEmpresaColppy", idEmpresa);
                    Cache.Configuraciones.idEmpresaColppy = idEmpresa;
                }

                var facturaVO = currentFactura as FacturaVO;

                var responseFactura = FacturaVenta(apiUsuario, Cache.ColppyToken, idEmpresa, facturaVO);
                // A non-empty json is treated as a connection failure, and that text is what gets
                // queued for resending.
                if (!String.IsNullOrEmpty(responseFactura.json))
                {
                    BaseUtil.LogText("ERROR CONEXION COLPPY. COMPROBANTE GUARDADO PARA REINTENTO.", true);
                    // The token used is stored with the row so a later retry can swap it for the
                    // session then current.
                    GuardarComprobanteReintento(currentFactura as FacturaVO, responseFactura.json, Cache.ColppyToken);
                    return;
                }

                // An invoice counts as rejected only when success is false and dataObj is null;
                // any other outcome goes on to resend the queue.
                if (!responseFactura.response.success && responseFactura.response.dataObj == null)
                {
                    BaseUtil.LogText("ERROR FACTURA COLPPY: " + responseFactura.response.message.ToUpper(), true);
                    return;
                }
                ReintentarOtrosComprobantes(Cache.ColppyToken);
            }
            catch (Exception ex)
            {
                // Every exception is logged and swallowed, so the caller gets no signal of
                // failure.
                BaseUtil.LogException(ex);
            }
        }

        private static void GuardarComprobanteReintento(FacturaVO currentFactura, string request, string sesion)
        {
            using (IDbConnection db = GlobalEntities.Connection)
            {
                db.Open();
                db.Execute(
                @"INSERT INTO ColppyReintentos (request, numerofactura, fecha, sesionAnterior, debeReintentar) 
                                            VALUES (@request, @numerofactura, @fecha, @sesionAnterior, 1)",
                    new
                    {
                        request = request,
                        numerofactura = currentFactura.numero,
                        fecha = currentFactura.fecha,
                        sesionAnterior = sesion,
                    }
                );
                db.Close();
            }
        }

        private static void ReintentarOtrosComprobantes(string sesion)
        {
            IEnumerable<ColppyReintento> reintentos;
            using (IDbConnection db = GlobalEntities.Connection)
            {
                db.Open();
                // Buffering loads all rows into memory, which is needed because the connection is
                // closed before the loop reads them.
                reintentos = db.Query<ColppyReintento>(
                @"SELECT * FROM ColppyReintentos WHERE debeReintentar = 1", buffered: true
                );
                db.Close();
            }

            foreach (var reintento in reintentos)
            {
                var request = reintento.request;
                if (String.IsNullOrEmpty(reintento.sesionAnterior))
                {
                    // A row saved with no session gets the current key written into its null
                    // claveSesion field.
                    request = request.Replace("\"claveSesion\":null", "\"claveSesion\":\"" + sesion + "\"");
                }
                else
                {
                    // Every occurrence of the old session text in the stored request is replaced
                    // with the current one.
                    request = request.Replace(reintento.sesionAnterior, sesion);
                }

                var responseFactura = Post(request, true);

                // A row that fails again with a connection problem, or gets no response, keeps
                // debeReintentar = 1 and is tried on the next successful invoice.
                if (String.IsNullOrEmpty(responseFactura.json))
                {
                    if (responseFactura.response != null)
                    {
                        if (responseFactura.response.success == true &&
                            responseFactura.response.dataObj != null)
                        {
                            // A successful resend is marked done with its send time.
                            using (IDbConnection db = GlobalEntities.Connection)
                            {
                                db.Open();
                                db.Execute(
                                    @"UPDATE ColppyReintentos SET debeReintentar = 0, enviado = @enviado WHERE ID = @id",
                                    new
                                    {
                                        enviado = DateTime.Now,
                                        id = reintento.id
                                    }
                                );
                                db.Close();
                            }
                        }
                        else
                        {
                            // A response that is not a success still ends the retries for that
                            // row, with the service's message stored as the error.
                            using (IDbConnection db = GlobalEntities.Connection)
                            {
                                db.Open();
                                db.Execute(
                                    @"UPDATE ColppyReintentos SET debeReintentar = 0, error = @error WHERE ID = @id",
                                    new
                                    {
                                        error = responseFactura.response.message,
                                        id = reintento.id
                                    }
                                );
                                db.Close();
                            }
                        }

                    }
                }
            }
        }
    }
}
