using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using BaseLibrary;
using ElleVex.Entities;
using ElleVex.Entities.ValueObjects;
using ElleVex.Modelo;
using ElleVex.Modelo.Entities.ValueObjects;
using Cache = ElleVex.Modelo.Cache;
using Newtonsoft.Json;
using PuntoDeVenta.AFIP.wsfe1;
using RestSharp;

namespace PuntoDeVenta
{
    public sealed class AFIPFE
    {
        /// <summary>
        /// Only decremented, never restored, so the three retries are shared by every CAE request
        /// made through one instance, not counted per invoice.
        /// </summary>
        private int _reintentos = 3;
        private event EventHandler<GenericEventArgs<int>> NecesitaSugerirNumeroAFIPDentroDelRangoEvent;
        /// <summary>
        /// Lock-free add. If another thread swapped the delegate between the read and the
        /// CompareExchange, the loop rereads and combines again, so no handler is lost.
        /// </summary>
        public void AddNecesitaSugerirNumeroAFIPDentroDelRangoEvent(EventHandler<GenericEventArgs<int>> value) { EventHandler<GenericEventArgs<int>> handler2; EventHandler<GenericEventArgs<int>> handler = this.NecesitaSugerirNumeroAFIPDentroDelRangoEvent; do { handler2 = handler; EventHandler<GenericEventArgs<int>> handler3 = (EventHandler<GenericEventArgs<int>>)Delegate.Combine(handler2, value); handler = System.Threading.Interlocked.CompareExchange<EventHandler<GenericEventArgs<int>>>(ref this.NecesitaSugerirNumeroAFIPDentroDelRangoEvent, handler3, handler2); } while (handler != handler2); }
        /// <summary>
        /// Same retry loop as the add, using Delegate.Remove.
        /// </summary>
        public void RemoveNecesitaSugerirNumeroAFIPDentroDelRangoEvent(EventHandler<GenericEventArgs<int>> value) { EventHandler<GenericEventArgs<int>> handler2; EventHandler<GenericEventArgs<int>> handler = this.NecesitaSugerirNumeroAFIPDentroDelRangoEvent; do { handler2 = handler; EventHandler<GenericEventArgs<int>> handler3 = (EventHandler<GenericEventArgs<int>>)Delegate.Remove(handler2, value); handler = System.Threading.Interlocked.CompareExchange<EventHandler<GenericEventArgs<int>>>(ref this.NecesitaSugerirNumeroAFIPDentroDelRangoEvent, handler3, handler2); } while (handler != handler2); }

        public AFIPFE()
        {
        }

        public FECompConsultaResponse ConsultarComprobante(string token, string sign, long cuit, int ptoVta, int cbteTipo, long cbteNro)
        {
            if (Cache.Configuraciones.FEWeb)
            {
                RestClient cliente = new RestClient("http://www.fe-servicios.example/FE.svc/");
                RestRequest request = new RestRequest("Consultar");

                {
                    var item = new
                    {
                        cuit = cuit,
                        pdv = ptoVta,
                        hash = RijndaelSimple.Encrypt(string.Format("CC{0}", DateTime.Now.ToString("yyyy-MM-dd"))),
                        tipoComprobante = cbteTipo,
                        numeroComprobante = cbteNro
                    };
                    request.AddHeader("Content-Type", "application/json");
                    {
                        string json = new System.Web.Script.Serialization.JavaScriptSerializer().Serialize(item);
                        JsonConvert.SerializeObject(item);

                        request.AddParameter("application/json", json, ParameterType.RequestBody);
                        IRestResponse result = cliente.Post(request);

                        // Any status other than 200 logs the request JSON and the response before
                        // throwing. The body is deserialized only on 200.
                        if (result.StatusCode != HttpStatusCode.OK)
                        {
                            BaseUtil.LogText("ERROR EN CONSULTA DE FE " + json, true);
                            BaseUtil.LogText(BaseUtil.GetJSONValue(result), true);

                            throw new ApplicationException(string.Format("Ocurrio un error al conectar con el consultor de web, contacte con el administrador!, Cuit de Consulta: {0}, PDV: {1}", cuit, ptoVta));
                        }

                        return JsonConvert.DeserializeObject<FECompConsultaResponse>(result.Content);
                    }
                }
            }
            else
            {
                // Obtener el cbte que me pasa el usuario
                int cbteTipoReal = this.ObtenerIdTipoFactura(cbteTipo);

                FEAuthRequest autorizacion = new FEAuthRequest { Cuit = cuit, Token = token, Sign = sign };
                FECompConsultaReq consultarMensaje = new FECompConsultaReq { PtoVta = ptoVta, CbteTipo = cbteTipoReal, CbteNro = cbteNro };

                ServiceSoapClient feServicio = new ServiceSoapClient();
                return feServicio.FECompConsultar(autorizacion, consultarMensaje);
            }
        }

        public FECAEDetResponse AFIP_Solicitar_CAE(string token, string sign, long cuit, int ptoVta, Recibo recibo, FacturaVO fac)
        {
            // Copiar las bases de la factura
            FacturaVO factura = new FacturaVO
            {
                baseIVA = fac.baseIVA,
                importeIVA = fac.importeIVA,
                subtotal = fac.subtotal,
                total = fac.total,
                Cliente = fac.Cliente,

                numero = "1-" + recibo.Numero,
            };

            // Mapear explicitamente a estos tres solamente, esta hecho asi por el tema del webservice de AFIP
            switch (fac.idTipoFactura)
            {
                // Only 1, 2 and 3 are remapped. Any other value leaves idTipoFactura unassigned in
                // the copy, and the type lookup decides whether it is accepted.
                case 1: factura.idTipoFactura = 10; break;
                case 2: factura.idTipoFactura = 11; break;
                case 3: factura.idTipoFactura = 12; break;
            }

            // Concepto 1 never reads the dates, so passing null for all three is allowed.
            return AFIP_Solicitar_CAE(token, sign, cuit, ptoVta, factura, 1, null, null, null);
        }

        public FECAEResponse AFIP_Solicitar_CAE(string token, string sign, long cuit, int ptoVta, int cbteTipo, long cbteDesde, long cbteHasta, decimal totalNetoSinIVA, decimal importeIVA, decimal total, int concepto, DateTime? fechaDesde, DateTime? fechaHasta, DateTime? fechaVencimiento)
        {
            try
            {
                ServiceSoapClient feServicio = new ServiceSoapClient();
                FEAuthRequest feAut = new FEAuthRequest { Token = token, Sign = sign, Cuit = cuit };

                //Modelo de factura (se da por hecho que es NO monotributo, no esta preparado para eso)
                FECAERequest feCAERequest = new FECAERequest();

                #region Cabecera

                FECAECabRequest feCabReq = new FECAECabRequest();
                FECAEDetRequest[] feDetReq = new[] { new FECAEDetRequest() };

                // One record per request. Every later step reads only index 0 of the detail and
                // response arrays.
                feCabReq.CantReg = 1;
                feCabReq.CbteTipo = cbteTipo;
                feCabReq.PtoVta = ptoVta;

                feDetReq[0].Concepto = concepto;
                feDetReq[0].CbteDesde = cbteDesde;
                feDetReq[0].CbteHasta = cbteHasta;
                feDetReq[0].CbteFch = DateTime.Today.ToString("yyyyMMdd");
                feDetReq[0].ImpTotal = Convert.ToDouble(total);
                feDetReq[0].ImpTotConc = 0;   // Importe neto no gravado
                // Worked value: total 121.00 with IVA 21.00 sends a net of 100.00.
                feDetReq[0].ImpNeto = Math.Round(Convert.ToDouble(total - importeIVA), 2);
                feDetReq[0].ImpOpEx = 0D;	  // Importe exento de IVA
                feDetReq[0].ImpTrib = 0;      //Importe total de tributos
                feDetReq[0].ImpIVA = Math.Round(Convert.ToDouble(importeIVA), 2);  //Importe total de IVA
                feDetReq[0].MonId = "PES";    //Tipo de moneda usada en la factura ('PES' = pesos argentinos) 
                feDetReq[0].MonCotiz = 1;     // Cotización de la moneda usada (1 para pesos argentinos)  

                feCAERequest.FeCabReq = feCabReq;
                feCAERequest.FeDetReq = feDetReq;

                #endregion

                // When concepto is above 1, all three dates must have values, or .Value throws
                // InvalidOperationException.
                if (concepto > 1)
                {
                    feCAERequest.FeDetReq[0].FchServDesde = fechaDesde.Value.ToString("yyyyMMdd");
                    feCAERequest.FeDetReq[0].FchServHasta = fechaHasta.Value.ToString("yyyyMMdd");
                    feCAERequest.FeDetReq[0].FchVtoPago = fechaVencimiento.Value.ToString("yyyyMMdd");
                }

                ///
                /// Verificar si el Iva no es mayor a cero o si no es una Nota de Credito con valor total neto a no ser otro
                /// tendr informar IVA:
                /// Responsable Inscripto (IVA Excento)
                /// Importe deuda >= U$S 1000 (Productos)
                /// No puede enviar comprobante tipo B (Nota de debito y nota de credito para tipo de comprobante B)
                /// cuando el importe es mayor a U$S 1000
                if (feCAERequest.FeDetReq[0].ImpIVA > 0 || (cbteTipo != 11 && feCAERequest.FeDetReq[0].ImpNeto == feCAERequest.FeDetReq[0].ImpTotal))
                {
                    feCAERequest.FeDetReq[0].Iva = new[] 
                    { 
                        new AlicIva 
                        { 
                            Id = 5, 
                            BaseImp = Convert.ToDouble(Math.Round(totalNetoSinIVA, 2)), 
                            Importe = Convert.ToDouble(Math.Round(importeIVA, 2))
                        } 
                    };
                }

                return feServicio.FECAESolicitar(feAut, feCAERequest);
            }
            catch (Exception ex)
            {
                BaseUtil.LogException(ex);
                throw ex;
            }
        }

        public FECAEDetResponse AFIP_Solicitar_CAE(string token, string sign, long cuit, int ptoVta, FacturaVO fac, int concepto, DateTime? fechaDesde, DateTime? fechaHasta, DateTime? fechaVencimiento)
        {
            try
            {
                if (Cache.Configuraciones.FEWeb)
                {
                    RestClient cliente = new RestClient("http://www.fe-servicios.example/FE.svc/");
                    RestRequest request = new RestRequest("EncolarComprobantes");

                    {
                        var item = new FEWeb
                        {
                            cuit = cuit,
                            pdv = ptoVta,
                            hash = RijndaelSimple.Encrypt(string.Format("CC{0}", DateTime.Now.ToString("yyyy-MM-dd"))),

                            fvo = new FEWebFvo
                            {
                                idTipoFactura = fac.idTipoFactura,
                                importebaseIva0 = fac.baseIVA[0],
                                importebaseIva105 = fac.baseIVA[1],
                                importebaseIva = fac.baseIVA[2],
                                subtotal = fac.subtotal,
                                total = fac.total,
                                Cliente = fac.Cliente == null ? null : new FEWebCliente { cuit = fac.Cliente.cuit, razonSocial = fac.Cliente.razonSocial, idCondicionFiscal = fac.Cliente.idCondicionFiscal },
                                numero = fac.numero,
                                importeIva105 = fac.importeIVA[1],
                                importeIva = fac.importeIVA[2],
                                facturaMDesktop = Cache.Configuraciones.FacturaM
                            }
                        };

                        request.AddHeader("Content-Type", "application/json");
                        // A fresh correlation id for each request, so retries are not linked.
                        request.AddHeader("x-correlation-id", Guid.NewGuid().ToString());

                        string json = new System.Web.Script.Serialization.JavaScriptSerializer().Serialize(item);
                        JsonConvert.SerializeObject(item);

                        request.AddParameter("application/json", json, ParameterType.RequestBody);
                        IRestResponse result = cliente.Post(request);

                        if (result.StatusCode != HttpStatusCode.OK)
                        {
                            BaseUtil.LogText("ERROR AL REGISTRAR COMPROBANTE DE FE " + json, true);
                            BaseUtil.LogText(BaseUtil.GetJSONValue(result), true);

                            throw new ApplicationException(string.Format("Ocurrio un error al conectar con el consultor de web, contacte con el administrador!, Cuit de Consulta: {0}, PDV: {1}", cuit, ptoVta));
                        }

                        FERespuesta respuesta = JsonConvert.DeserializeObject<FERespuesta>(result.Content);

                        // Success is detected by this exact message text. Any other text throws
                        // with Mensaje and Datos joined by a dot.
                        if (respuesta.Mensaje != "Comprobante Registrado")
                        {
                            BaseUtil.LogText("ERROR AL REGISTRAR COMPROBANTE DE FE " + json, true);
                            throw new ApplicationException(respuesta.Mensaje + "." + respuesta.Datos);
                        }

                        int cbteTipoReal = this.ObtenerIdTipoFactura(fac.idTipoFactura);
                        // Two-digit code, so 6 becomes "06".
                        fac.CodComprobante = cbteTipoReal.ToString().PadLeft(2, '0');
                        // In this branch the invoice number comes from the remote service, not
                        // from FECompUltimoAutorizado.
                        fac.numero = respuesta.NroFactura;

                        return new FECAEDetResponse { CAE = respuesta.CAE, CAEFchVto = respuesta.CAEVto };
                    }
                }
                else
                {
                    int[] cbteTiposNetos = new[] { 2, 3, 8, 9, 11, 12 };

                    // Verificar si esta factura es de monto mayor a 5mil pesos o U$S 1.000 
                    if (cbteTiposNetos.Contains(fac.idTipoFactura) && fac.total > 5000M)
                    {
                        // si no tiene cliente registrado valido
                        if (fac.Cliente == null || string.IsNullOrEmpty(fac.Cliente.cuit))
                        {
                            // ver que tenga pagos
                            if (fac.Pagos == null || (fac.Pagos != null && fac.Pagos.Any(p => p.IdTipoPago == (int)TipoPagoEnum.Efectivo)))
                            {
                                throw new ApplicationException("Requiere cliente y cuenta corriente para emitir comprobante.");
                            }
                            else if (fac.total > 10000M)
                            {
                                throw new ApplicationException("El monto del comprobante dividido en pagos en efectivos debe ser menor a $10.000,00");
                            }
                        }
                    }

                    int[] comprobanteNetoSinIVA = new[] { 3, 9, 12 };

                    // Obtener el cbte que me pasa el usuario
                    int cbteTipoReal = this.ObtenerIdTipoFactura(fac.idTipoFactura);

                    // Two-digit, zero-padded code, so 6 becomes "06".
                    fac.CodComprobante = cbteTipoReal.ToString().PadLeft(2, '0');

                    ServiceSoapClient feServicio = new ServiceSoapClient();
                    FEAuthRequest feAut = new FEAuthRequest { Token = token, Sign = sign, Cuit = cuit };

                    int DocTipo = ObtenerDocTipo(fac);
                    long DocNro = ObtenerDocNro(fac);

                    // Condicion que setea por defecto el valor de DOC NRO a 0 en los casos siguientes (99 = consumidor final)
                    if (DocTipo == 99 && cbteTiposNetos.Contains(fac.idTipoFactura) && fac.total < 5000M)
                    {
                        DocNro = 0;
                    }

                    decimal totalImporteIngresosBrutos = 0M;

                    // Obtengo el calculo total de percepcion de IIBB si fueron cargados.
                    if (Cache.Configuraciones.IngresosBrutosVentas && fac.Percepciones.Count > 0)
                    {
                        totalImporteIngresosBrutos = fac.Percepciones.Sum(p => p.Value);
                    }

                    // Asks the service for the last authorized number and adds 1. With ptoVta 4
                    // and 123 this gives "0004-00000123". Steps 306 and 307 parse the part after
                    // the dash back into CbteDesde and CbteHasta.
                    int numero = AFIP_Solicitar_CAE(token, sign, cuit, ptoVta, cbteTipoReal);
                    fac.numero = ptoVta.ToString().PadLeft(4, '0') + "-" + numero.ToString().PadLeft(8, '0');

                    #region Cabecera

                    FECAERequest feCAERequest = new FECAERequest();
                    FECAECabRequest feCabReq = new FECAECabRequest();
                    FECAEDetRequest[] feDetReq = new[] { new FECAEDetRequest() };

                    feCabReq.CantReg = 1;
                    feCabReq.CbteTipo = cbteTipoReal;
                    feCabReq.PtoVta = ptoVta;

                    feDetReq[0].Concepto = concepto;
                    feDetReq[0].DocTipo = DocTipo;
                    feDetReq[0].DocNro = DocNro;
                    feDetReq[0].CbteDesde = long.Parse(fac.numero.Split('-')[1]);
                    feDetReq[0].CbteHasta = long.Parse(fac.numero.Split('-')[1]);
                    // Always today's date in yyyyMMdd form, eight digits with no separators.
                    feDetReq[0].CbteFch = DateTime.Today.ToString("yyyyMMdd");
                    feDetReq[0].ImpTotal = Convert.ToDouble(Math.Round(fac.total, 2));
                    feDetReq[0].ImpTotConc = 0; // Importe neto no gravado
                    // For types 3, 9 and 12, or a monotributo client, the subtotal is the net.
                    // Otherwise the net is the total minus IIBB minus every IVA amount: 1240.00 -
                    // 30.00 - 210.00 = 1000.00.
                    feDetReq[0].ImpNeto = Math.Round(comprobanteNetoSinIVA.Contains(fac.idTipoFactura) || AFIP_FACTURACION_PlanElleVex(fac) ? Convert.ToDouble(fac.subtotal) : Convert.ToDouble(fac.total - totalImporteIngresosBrutos - fac.importeIVA.Sum()), 2);
                    feDetReq[0].ImpOpEx = 0D; // Importe exento de IVA
                    feDetReq[0].ImpTrib = 0; //Importe total de tributos
                    // Must use the same condition as the net above. Those comprobantes report zero
                    // IVA even when the invoice carries IVA amounts.
                    feDetReq[0].ImpIVA = Math.Round(comprobanteNetoSinIVA.Contains(fac.idTipoFactura) || AFIP_FACTURACION_PlanElleVex(fac) == true ? 0 : Convert.ToDouble(fac.importeIVA.Sum()), 2); //Importe total de IVA
                    feDetReq[0].MonId = "PES"; //Tipo de moneda usada en la factura ('PES' = pesos argentinos) 
                    feDetReq[0].MonCotiz = 1; // Cotización de la moneda usada (1 para pesos argentinos)  

                    feCAERequest.FeCabReq = feCabReq;
                    feCAERequest.FeDetReq = feDetReq;

                    #endregion

                    // Si hay ingresos brutos cargado en la factura, enviar a AFIP
                    if (Cache.Configuraciones.IngresosBrutosVentas && fac.Percepciones.Count > 0)
                    {
                        feCAERequest.FeDetReq[0].ImpTrib = Math.Round(Convert.ToDouble(totalImporteIngresosBrutos), 2);
                        feCAERequest.FeDetReq[0].Tributos = new[] 
                    { 
                    // El id = 2 (IIBB en AFIP)
                        new Tributo { 
                        Id = 2, 
                        Desc = "Ingresos Brutos", 
                        Alic = Convert.ToDouble(fac.Percepciones.FirstOrDefault().Key.porcentaje), 
                        Importe = Math.Round(Convert.ToDouble(totalImporteIngresosBrutos), 2),
                        BaseImp = feCAERequest.FeDetReq[0].ImpNeto
                        }, 
                    };
                    }

                    // Si concepto es servicio / mixto (Agregar las fechas de servicio)
                    if (concepto > 1)
                    {
                        // Same precondition: service or mixed concepto requires all three dates.
                        feCAERequest.FeDetReq[0].FchServDesde = fechaDesde.Value.ToString("yyyyMMdd");
                        feCAERequest.FeDetReq[0].FchServHasta = fechaHasta.Value.ToString("yyyyMMdd");
                        feCAERequest.FeDetReq[0].FchVtoPago = fechaVencimiento.Value.ToString("yyyyMMdd");
                    }

                    // Si es Monotributista (EXENTO) enviar el Iva con valor 3 (Exento) en 0!
                    if (AFIP_FACTURACION_PlanElleVex(fac))
                    {
                        feCAERequest.FeDetReq[0].Iva = new[] 
                    { 
                        new AlicIva 
                        { 
                            Id = 3, 
                            BaseImp = Convert.ToDouble(Math.Round(fac.total, 2)), 
                            Importe = 0D
                        } 
                    };
                    }
                    else
                    {
                        /// Verificar si el Iva no es mayor a cero o si no es una Nota de Credito con valor total neto a no ser otro
                        /// tendr informar IVA:
                        /// Responsable Inscripto (IVA Excento) 
                        /// Importe deuda >= U$S 1000 (Productos)
                        /// No puede enviar comprobante tipo B (Nota de debito y nota de credito para tipo de comprobante B) 
                        /// cuando el importe es mayor a U$S 1000
                        if (feCAERequest.FeDetReq[0].ImpIVA > 0 || (!comprobanteNetoSinIVA.Contains(fac.idTipoFactura) && feCAERequest.FeDetReq[0].ImpNeto == feCAERequest.FeDetReq[0].ImpTotal))
                        {
                            List<AlicIva> Iva = new List<AlicIva>();

                            // baseIVA and importeIVA are indexed by the length of IVAs, so both
                            // must be at least as long.
                            for (int i = 0; i < fac.IVAs.Length; i++)
                            {
                                // Solo agregar al detail de AFIP si el Iva discriminado es >= a cero
                                if (fac.importeIVA[i] >= 0 && fac.baseIVA[i] > 0)
                                {
                                    Iva.Add(new AlicIva
                                    {
                                        // Conversion de factura -> alic. iva afip
                                        Id = AFIP_Solicitar_CAE_ConvertirIVA(fac.IVAs[i]),
                                        BaseImp = Convert.ToDouble(Math.Round(fac.baseIVA[i], 2)),
                                        Importe = Convert.ToDouble(Math.Round(fac.importeIVA[i], 2))
                                    });
                                }
                            }

                            feCAERequest.FeDetReq[0].Iva = Iva.ToArray();
                        }
                    }

                    // Llamada a Web Service de AFIP.
                    FECAEResponse result = feServicio.FECAESolicitar(feAut, feCAERequest);

                    // La respuesta fue null (posiblemente se perdio la conexion) mostramos el error.
                    if (result == null)
                    {
                        throw new ApplicationException("No se pudo obtener el CAE por un problema en la conexión con AFIP, intente nuevamente mas tarde.");
                    }

                    // Obtener la respuesta en el modelo original de AFIP
                    FECAEDetResponse[] feDetResp = result.FeDetResp;

                    // todo salio bien encontramos el cae
                    if (feDetResp != null && feDetResp[0].Resultado == "A")
                    {
                        // insertar en db z_cae
                        this.AFIP_Solicitar_CAE_LoguearTransaccion(fac, cbteTipoReal, cuit, ptoVta, feServicio.Endpoint.ListenUri.ToString(), feCAERequest, result);
                        return feDetResp[0];
                    }

                    Err[] errores = result.Errors;

                    // Retornar si repetimos el pedido con los siguientes parametros
                    FECAEDetResponse respuesta = AFIP_Solicitar_CAE(token, sign, cuit, ptoVta, fac, feServicio, feAut, cbteTipoReal, errores);

                    // Si respuesta viene con data es por que repetimos
                    if (respuesta != null)
                    {
                        return respuesta;
                    }

                    // Retornar si repetimos el pedido con los siguientes parametros
                    FECAEDetResponse respuestaObs = AFIP_Solicitar_CAE(token, sign, cuit, ptoVta, fac, feServicio, feAut, cbteTipoReal, feDetResp, errores);

                    // Si respuesta viene con data en Obs es por que repetimos
                    if (respuestaObs != null)
                    {
                        return respuestaObs;
                    }

                    // FALLO TODO, AFIP NO RETORNOS ERRORES Y TAMPOCO APROBO EL PEDIDO.
                    BaseUtil.LogText(BaseUtil.GetJSONValue(result), true);
                    throw new ApplicationException("No se pudo obtener la autorización de AFIP (posible ocasionado por falta de tiempo, desconexión, lentitud), reintente mas tarde");
                }
            }
            catch (Exception ex)
            {
                BaseUtil.LogException(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Indica si el cliente es monotributo.
        /// </summary>
        private bool AFIP_FACTURACION_PlanElleVex(FacturaVO fac)
        {
            // When a client is set, its CondicionFiscal must be non-null.
            return fac.Cliente != null && fac.Cliente.CondicionFiscal.id == (int)CondicionFiscalEnum.Monotributista;
        }

        /// <summary>
        /// Agrega un comprobante a la tabla z_cae.
        /// </summary>
        private void AFIP_Solicitar_CAE_LoguearTransaccion(FacturaVO fac, int cbteTipo, long cuit, int ptoVta, string url, FECAERequest req, FECAEResponse res)
        {
            // Keeps the request and response as JSON plus the endpoint URL, so each approval can
            // be traced.
            OrquestadorDB.EjecutarScriptNoCatch(@"INSERT INTO z_cae (idfactura, fecha, nro_factura, idtipo_factura, cuit, ptoVta, CAE, response, request, url) 
                                                  VALUES (@idfactura, @fecha, @nro_factura, @idtipo_factura, @cuit, @ptoVta, @CAE, @response, @request, @url)",
            new
            {
                idfactura = fac.id,
                fecha = DateTime.Now,
                nro_factura = fac.numero,
                idtipo_factura = cbteTipo,
                cuit = cuit,
                ptoVta = ptoVta,
                CAE = res.FeDetResp[0].CAE,
                url = url,
                request = BaseUtil.GetJSONValue(req),
                response = BaseUtil.GetJSONValue(res)
            }, true);
        }

        public static void AFIP_Solicitar_CAE_Cancelado(FacturaVO fac)
        {
            // Matches on id, CAE and number together, so fac.numero must still hold the value that
            // was logged when the CAE was granted.
            OrquestadorDB.EjecutarScriptNoCatch(@"UPDATE z_cae SET idfactura = -1 Where idfactura = @idfactura and CAE = @CAE and nro_factura = @nro_factura",
            new
            {
                idfactura = fac.id,
                CAE = fac.CAE,
                nro_factura = fac.numero
            }, true);
        }

        /// <summary>
        /// 21 maps to 5, 10.5 to 4 and 0 to 3. Any other rate is reported as 5.
        /// </summary>
        private int AFIP_Solicitar_CAE_ConvertirIVA(decimal ivaFactura)
        {
            // Ivas de las facturas
            if (ivaFactura == 21M)
                return 5;
            else if (ivaFactura == 10.5M)
                return 4;
            else if (ivaFactura == 0)
                return 3;
            else
                return 5;
        }

        public int AFIP_Solicitar_CAE(string token, string sign, long cuit, int ptoVta, int cbteTipo)
        {
            FEAuthRequest feAut = new FEAuthRequest { Token = token, Sign = sign, Cuit = cuit };
            ServiceSoapClient feServicio = new ServiceSoapClient();

            FERecuperaLastCbteResponse cbteResult = feServicio.FECompUltimoAutorizado(feAut, ptoVta, cbteTipo);
            // Next free number: a last authorized 313 gives 314.
            return cbteResult.CbteNro + 1;
        }

        private FECAEDetResponse AFIP_Solicitar_CAE(string token, string sign, long cuit, int ptoVta, FacturaVO fac, ServiceSoapClient feServicio, FEAuthRequest feAut, int cbteTipo, Err[] errores)
        {
            // Proseguimos si hubo algun error y contamos con errores
            if (errores != null && errores.Count() > 0)
            {
                // Proseguimos porque el Error = 10016
                if (errores.Where(o => o.Code == 10016).Any())
                {
                    // Obtenemos el ultimo comprobante autorizado de AFIP
                    FERecuperaLastCbteResponse cbteResult = feServicio.FECompUltimoAutorizado(feAut, ptoVta, cbteTipo);

                    // Enviarle al evento la ultima autorizacion la cual se sumo 1, notificando al wpf de facturacion.
                    if (this.NecesitaSugerirNumeroAFIPDentroDelRangoEvent != null) this.NecesitaSugerirNumeroAFIPDentroDelRangoEvent(null, new GenericEventArgs<int>(cbteResult.CbteNro + 1));

                    // Built from the configured PuntoDeVenta, not from the ptoVta argument.
                    if (fac != null)
                        fac.numero = OrquestadorFacturacion.ObtenerNroComprobanteSegunAFIP((int.Parse(Cache.Configuraciones.PuntoDeVenta)), cbteResult.CbteNro + 1);

                    // Repetir el pedido siempre y cuando este dentro del limite de reintentos
                    if (_reintentos > 0)
                    {
                        _reintentos--;

                        // The retry re-enters the full request with concepto 1 and no dates, so
                        // service dates are not resent. Step 290 then asks for the last authorized
                        // number again and builds the invoice number from it.
                        return AFIP_Solicitar_CAE(token, sign, cuit, ptoVta, fac, 1, null, null, null);
                    }
                }
                else
                {
                    throw new Exception(errores[0].Msg);
                }
            }

            return null;
        }

        private FECAEDetResponse AFIP_Solicitar_CAE(string token, string sign, long cuit, int ptoVta, FacturaVO fac, ServiceSoapClient feServicio, FEAuthRequest feAut, int cbteTipo, FECAEDetResponse[] feDetResp, Err[] errores)
        {
            // Proseguimos el pedido del CAE si el item existe para realizar (Tiene que haber solo uno ya que solo se realiza de a 1 factura / comprobante)
            if (feDetResp != null && feDetResp.Length > 0)
            {
                // Obtenemos las observaciones del comprobante
                Obs[] observaciones = feDetResp[0].Observaciones;

                StringBuilder mensaje = new StringBuilder();

                // Proseguimos si hubo alguna observacion pendiente
                if (observaciones != null)
                {
                    // Encontrar la observacion , si esta caso el codigo: 10016 (repetir promt con observacion)
                    // Observacion : " 10016   El numero o fecha del comprobante no se condice con lo registrado en 
                    // este organismo (se sugirio el 00000910 de la fecha 2012-12-27). "
                    if (observaciones.Where(o => o.Code == 10016).Any())
                    {
                        // Obtenemos el ultimo comprobante autorizado de AFIP
                        FERecuperaLastCbteResponse cbteResult = feServicio.FECompUltimoAutorizado(feAut, ptoVta, cbteTipo);

                        // Enviarle al evento la ultima autorizacion la cual se sumo 1, notificando al wpf de facturacion.
                        if (this.NecesitaSugerirNumeroAFIPDentroDelRangoEvent != null)
                            this.NecesitaSugerirNumeroAFIPDentroDelRangoEvent(null, new GenericEventArgs<int>(cbteResult.CbteNro + 1));

                        if (fac != null)
                            fac.numero = OrquestadorFacturacion.ObtenerNroComprobanteSegunAFIP((int.Parse(Cache.Configuraciones.PuntoDeVenta)), cbteResult.CbteNro + 1);

                        // Repetir el pedido siempre y cuando este dentro del limite de reintentos
                        if (_reintentos > 0)
                        {
                            _reintentos--;

                            if (fac != null)
                                fac.numero = OrquestadorFacturacion.ObtenerNroComprobanteSegunAFIP(int.Parse(Cache.Configuraciones.PuntoDeVenta), cbteResult.CbteNro + 1);

                            return AFIP_Solicitar_CAE(token, sign, cuit, ptoVta, fac, 1, null, null, null);
                        }

                        // With retries used up, null reaches the caller, which logs the response
                        // and throws the generic message.
                        return null;
                    }
                }

                // Mostrar mensaje
                foreach (Obs ob in observaciones)
                {
                    if (ob.Code == 10015)
                    {
                        // Observacion : "10015   El numero de comprobante indicado (desde - hasta) no 
                        // corresponde a la proxima autorizacion (se esperaba el 00000314). "
                        mensaje.AppendLine(ob.Msg.Replace("desde", "primero").Replace("hasta", "ultimo").Replace("no corresponde a la proxima autorizacion", "no esta ingresado en el comprobante de AFIP"));
                    }
                    else
                    {
                        mensaje.AppendLine(ob.Msg);
                    }
                }

                // Every observation line is joined into one message, so a response with
                // observations other than 10016 always ends here.
                throw new Exception(mensaje.ToString());
            }

            return null;
        }

        private long ObtenerDocNro(FacturaVO fac)
        {
            if (fac.Cliente == null || string.IsNullOrEmpty(fac.Cliente.cuit))
                return 0;

            // Dots and dashes are stripped, so "20-12345678-9" becomes 20123456789. Any other
            // non-digit makes long.Parse throw FormatException.
            return long.Parse(fac.Cliente.cuit.Replace(".", string.Empty).Replace("-", string.Empty));
        }

        private int ObtenerDocTipo(FacturaVO fac)
        {
            if (fac.Cliente != null && !string.IsNullOrEmpty(fac.Cliente.cuit))
            {
                string cuit = fac.Cliente.cuit.Replace(".", string.Empty).Replace("-", string.Empty);

                // Length is checked after stripping. An 8-digit value is a DNI (96), an 11-digit
                // value a CUIT (80), and any other length falls back to consumidor final.
                if (cuit.Length == 8)
                    // DNI
                    return 96;
                else if (cuit.Length == 11)
                    // CUIT
                    return 80;
            }

            // Por defecto Consumidor final
            return 99;
        }

        private int ObtenerIdTipoFactura(int idTipoFactura)
        {
            // Reemplazo el numero para que coincida con los tipos de comprobantes de AFIP
            int numeroFacturacionElectronica = (Cache.Configuraciones.FacturaM ? 50 : 0);

            switch (idTipoFactura)
            {
                case 1: return numeroFacturacionElectronica + 1;
                case 2: return 6;
                case 3: return 11;
                case 7: return numeroFacturacionElectronica + 3;
                case 8: return 8;
                case 9: return 13;
                case 10: return numeroFacturacionElectronica + 4;
                case 11: return 9;
                case 12: return 15;
                // Unknown types stop the request before any web service call.
                default: throw new ApplicationException(string.Format("Este tipo de factura ({0}), no esta soportada por el sistema. Reingrese el tipo de factura!", idTipoFactura));
            }
        }
    }
}
