/*
 * Requests and looks up electronic invoice authorisations (CAE), either by posting JSON to an HTTP
 * gateway when Configuraciones.FEWeb is set or by calling the AFIP WSFEv1 SOAP service.
 * ConsultarComprobante looks up an existing voucher. The receipt overload of SolicitarCAE builds a
 * new FacturaVO from an invoice and a Recibo and passes it to the main overload. The main overload
 * returns the CAE and its expiry, and on the gateway path also writes the voucher code and the
 * gateway's number back into the factura. ObtenerTipoComprobante turns local invoice type ids into
 * AFIP voucher codes for both paths. GuardarCAE then stores the factura's id, CAE and number.
 */
using System.Linq;
using System.Security;
using ElleVex.Modelo;
using BaseLibrary;
using System.Web;
using System.Net;
using PuntoDeVenta.AFIP.wsfe1;
using ElleVex.Entities;
using ElleVex.Entities.ValueObjects;

namespace ElleVex.Facturacion
{
    using static ElleVex.Modelo.Cache;
    using ElleVex.Modelo.Entities.ValueObjects;
    using Newtonsoft.Json;
    using RestSharp;
    using System;
    using System.Web.Script.Serialization;

    public sealed class AltaFacturaElectronica
    {
        /// <summary>
        /// Gateway path: tokenAFIP and signAFIP are ignored, and the request carries only a
        /// time-based encrypted hash. SOAP path: authenticates with token, sign and cuit, and
        /// converts tipoFactura to an AFIP code first.
        /// </summary>
        public FECompConsultaResponse ConsultarComprobante(string tokenAFIP, string signAFIP, long cuit, int puntoDeVenta, int tipoFactura, long nroComprobante)
        {
            FECompConsultaResponse fECompConsultaResponse;
            if (Configuraciones.FEWeb)
            {
                RestClient restClient = new RestClient(p.hu(1172087209));
                RestRequest restRequest = new RestRequest(p.hu(1172087107));
                // The hash field encrypts a formatted reading of the current local time with
                // RijndaelSimple, so its value changes on every call.
                var consulta = new
                {
                    cuit = cuit,
                    pdv = puntoDeVenta,
                    hash = RijndaelSimple.Encrypt(string.Format(p.hu(1172087137), DateTime.Now.ToString(p.hu(1172087054)))),
                    tipoComprobante = tipoFactura,
                    nroComprobante = nroComprobante
                };
                restRequest.AddHeader(p.hu(1172087084), p.hu(1172090591));
                // Serialized once so the same text is both the request body and the logged copy
                // when the call fails.
                string serialize = (new JavaScriptSerializer()).Serialize(consulta);
                restRequest.AddParameter(p.hu(1172090591), serialize, ParameterType.RequestBody);
                IRestResponse restResponse = restClient.Post(restRequest);
                // Only status 200 is accepted; any other status, including other 2xx codes, logs
                // the body and the response and throws an ApplicationException built from cuit and
                // puntoDeVenta.
                if (restResponse.StatusCode != HttpStatusCode.OK)
                {
                    BaseUtil.LogText(p.hu(1172090566) + serialize, true);
                    BaseUtil.LogText(BaseUtil.GetJSONValue(restResponse), true);
                    throw new System.ApplicationException(string.Format(p.hu(1172090602), cuit, puntoDeVenta));
                }
                // The body is deserialized straight into the SOAP response type, so the gateway's
                // JSON must use the same member names.
                fECompConsultaResponse = JsonConvert.DeserializeObject<FECompConsultaResponse>(restResponse.Content);
            }
            else
            {
                // Unknown tipoFactura ids throw here, before any SOAP request is built.
                int cAENumero = this.ObtenerTipoComprobante(tipoFactura);
                FEAuthRequest fEAuthRequest = new FEAuthRequest()
                {
                    Cuit = cuit,
                    Token = tokenAFIP,
                    Sign = signAFIP
                };
                FECompConsultaReq fECompConsultaReq = new FECompConsultaReq()
                {
                    PtoVta = puntoDeVenta,
                    CbteTipo = cAENumero,
                    CbteNro = nroComprobante
                };
                // A new SOAP client is created for each query, and the response is returned
                // without checking its error list.
                ServiceSoapClient serviceSoapClient = new ServiceSoapClient();
                fECompConsultaResponse = serviceSoapClient.FECompConsultar(fEAuthRequest, fECompConsultaReq);
            }
            return fECompConsultaResponse;
        }

        /// <summary>
        /// Copies the totals, the client and a number made of a fixed prefix plus recibo.Numero
        /// into a fresh FacturaVO, so the caller's factura is not changed. It then requests a CAE
        /// with concepto 1 and no service or due dates.
        /// </summary>
        public FECAEDetResponse SolicitarCAE(string tokenAFIP, string signAFIP, long cuit, int puntoDeVenta, Recibo recibo, FacturaVO factura, out string qr, out string qrbase64svg)
        {
            FacturaVO facturaRecibo = new FacturaVO()
            {
                baseIVA = factura.baseIVA,
                importeIVA = factura.importeIVA,
                subtotal = factura.subtotal,
                total = factura.total,
                Cliente = factura.Cliente,
                numero = p.hu(1172090559) + recibo.Numero
            };
            // Invoice types 1, 2 and 3 become receipt types 10, 11 and 12. For example, 2 becomes
            // 11, which ObtenerTipoComprobante turns into code 9. Any other id leaves
            // idTipoFactura at whatever FacturaVO starts with.
            switch (factura.idTipoFactura)
            {
                case 1:
                    facturaRecibo.idTipoFactura = 10;
                    break;
                case 2:
                    facturaRecibo.idTipoFactura = 11;
                    break;
                case 3:
                    facturaRecibo.idTipoFactura = 12;
                    break;
            }
            // The qr outputs are passed straight through, so they are null on the SOAP path.
            FECAEDetResponse fECAEDetResponse = this.SolicitarCAE(tokenAFIP, signAFIP, cuit, puntoDeVenta, facturaRecibo, out qr, out qrbase64svg, 1, null, null, null);
            return fECAEDetResponse;
        }

        /// <summary>
        /// Through the gateway when FEWeb is on, otherwise straight to AFIP's WSFEv1 service
        /// (AFIPFE, FECAESolicitar), which gives no QR: the printout fetches it. On success it
        /// mutates factura (CodComprobante and numero); on failure an exception escapes.
        /// </summary>
        public FECAEDetResponse SolicitarCAE(string tokenAFIP, string signAFIP, long cuit, int puntoDeVenta, FacturaVO factura, out string qr, out string qrbase64svg, int concepto, DateTime? fechaServicioDesde, DateTime? fechaServicioHasta, DateTime? fechaVencimientoPago)
        {
            FECAEDetResponse fECAEDetResponse;
            int cAENumero;
            // Any exception from either path is logged once in the catch below and then propagates
            // to the caller.
            try
            {
                if (Configuraciones.FEWeb)
                {
                    RestClient restClient = new RestClient(p.hu(1172087209));
                    RestRequest restRequest = new RestRequest(p.hu(1172090547));
                    FEWeb fEWeb = new FEWeb()
                    {
                        cuit = cuit,
                        pdv = puntoDeVenta
                    };
                    fEWeb.hash = RijndaelSimple.Encrypt(string.Format(p.hu(1172087137), DateTime.Now.ToString(p.hu(1172087054))));
                    // baseIVA is read by position: index 0 is sent as the 0% base, index 1 as the
                    // 10.5% base and index 2 as the general base. The arrays need at least three
                    // entries, or the indexing throws and the catch rethrows.
                    FEWebFvo fEWebFvo = new FEWebFvo()
                    {
                        idTipoFactura = factura.idTipoFactura,
                        importebaseIva0 = factura.baseIVA[0],
                        importebaseIva105 = factura.baseIVA[1],
                        importebaseIva = factura.baseIVA[2],
                        subtotal = factura.subtotal,
                        total = factura.total
                    };
                    var cliente = factura.Cliente;
                    // A null Cliente is sent as null instead of as an empty client object.
                    FEWebCliente fEWebCliente = (cliente == null ? null : new FEWebCliente()
                        {
                            cuit = cliente.cuit,
                            razonSocial = cliente.razonSocial,
                            idCondicionFiscal = cliente.idCondicionFiscal
                        });
                    fEWebFvo.Cliente = fEWebCliente;
                    fEWebFvo.numero = factura.numero;
                    // Only indexes 1 and 2 of importeIVA are sent; index 0 is not sent.
                    fEWebFvo.importeIva105 = factura.importeIVA[1];
                    fEWebFvo.importeIva = factura.importeIVA[2];
                    fEWebFvo.facturaMDesktop = Configuraciones.FacturaM;
                    fEWeb.fvo = fEWebFvo;
                    restRequest.AddHeader(p.hu(1172087084), p.hu(1172090591));
                    // A new GUID header is added to every request, so two attempts for the same
                    // factura carry different values.
                    restRequest.AddHeader(p.hu(1172090454), Guid.NewGuid().ToString());
                    string cuerpoJson = (new JavaScriptSerializer()).Serialize(fEWeb);
                    restRequest.AddParameter(p.hu(1172090591), cuerpoJson, ParameterType.RequestBody);
                    IRestResponse restResponse = restClient.Post(restRequest);
                    if (restResponse.StatusCode != HttpStatusCode.OK)
                    {
                        BaseUtil.LogText(p.hu(1172090439) + cuerpoJson, true);
                        BaseUtil.LogText(BaseUtil.GetJSONValue(restResponse), true);
                        throw new System.ApplicationException(string.Format(p.hu(1172090602), cuit, puntoDeVenta));
                    }
                    FERespuesta fERespuestum = JsonConvert.DeserializeObject<FERespuesta>(restResponse.Content);
                    // A 200 reply can still be a refusal. Any Mensaje other than the fixed success
                    // text throws, with Mensaje and Datos joined in the exception message.
                    if (fERespuestum.Mensaje != p.hu(1172090481))
                    {
                        BaseUtil.LogText(p.hu(1172090439) + cuerpoJson, true);
                        throw new System.ApplicationException(string.Concat(fERespuestum.Mensaje, p.hu(1172090474), fERespuestum.Datos));
                    }
                    // The voucher code is computed only after the gateway has answered, so an id
                    // missing from ObtenerTipoComprobante's table throws at this point.
                    cAENumero = this.ObtenerTipoComprobante(factura.idTipoFactura);
                    // Padded to two digits: for example, code 6 becomes "06", while 51 stays "51".
                    factura.CodComprobante = cAENumero.ToString().PadLeft(2, '0');
                    // Replaces the caller's numero with the number assigned by the gateway.
                    factura.numero = fERespuestum.NroFactura;
                    qr = fERespuestum.QR;
                    qrbase64svg = fERespuestum.QRBase64SVG;
                    // Only CAE and its expiry are filled in; the other response members keep their
                    // defaults.
                    fECAEDetResponse = new FECAEDetResponse()
                    {
                        CAE = fERespuestum.CAE,
                        CAEFchVto = fERespuestum.CAEVto
                    };
                }
                else
                {
                    qr = null;
                    qrbase64svg = null;
                    // AFIPFE receives the factura and the concepto and date arguments unchanged.
                    fECAEDetResponse = new PuntoDeVenta.AFIPFE().AFIP_Solicitar_CAE(tokenAFIP, signAFIP, cuit, puntoDeVenta, factura, concepto, fechaServicioDesde, fechaServicioHasta, fechaVencimientoPago);
                }
            }
            catch (Exception exception)
            {
                BaseUtil.LogException(exception);
                throw exception;
            }
            return fECAEDetResponse;
        }

        public static void GuardarCAE(FacturaVO factura)
        {
            // Passes the factura's id, CAE and number to the script. The CAE comes from the
            // factura, not from the SolicitarCAE response, so the caller must copy it there first.
            OrquestadorDB.EjecutarScriptNoCatch(p.hu(1172090416), new { idFactura = factura.id, cae = factura.CAE, numero = factura.numero }, true);
        }

        /// <summary>
        /// Maps local invoice type ids to AFIP voucher codes: 1→1, 2→6, 3→11, 7→3, 8→8, 9→13, 10→4,
        /// 11→9 and 12→15. Any other id throws an ApplicationException that names the id.
        /// </summary>
        private int ObtenerTipoComprobante(int idTipoFactura)
        {
            // Only types 1, 7 and 10 get this shift. With FacturaM set, type 7 becomes 50 + 3 =
            // 53; without it, 3.
            int desplazamientoFacturaM = (Configuraciones.FacturaM ? 50 : 0);
            switch (idTipoFactura)
            {
                case 1:
                    {
                        return desplazamientoFacturaM + 1;
                    }
                case 2:
                    {
                        return 6;
                    }
                case 3:
                    {
                        return 11;
                    }
                case 7:
                    {
                        return desplazamientoFacturaM + 3;
                    }
                case 8:
                    {
                        return 8;
                    }
                case 9:
                    {
                        return 13;
                    }
                case 10:
                    {
                        return desplazamientoFacturaM + 4;
                    }
                case 11:
                    {
                        return 9;
                    }
                case 12:
                    {
                        return 15;
                    }
                default:
                    {
                        throw new ApplicationException(string.Format(p.hu(1172090774), idTipoFactura));
                    }
            }
        }
    }
}
