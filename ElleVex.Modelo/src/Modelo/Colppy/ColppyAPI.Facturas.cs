/*
 * Builds sales-invoice requests for the Colppy API and sends them through Post. Each request is an
 * ExpandoObject with three members: auth, holding the API user and the MD5 of the API password;
 * service, naming the provision and operation; and parameters, holding the company id and the
 * caller's user and session key. LeerFacturas asks for a short list of invoices and reduces the
 * reply to a success flag. FacturaVenta maps a FacturaVO to either a credit-note payload or an
 * invoice payload and returns Post's reply unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ElleVex.Entities.ValueObjects;
using RestSharp;
using System.Dynamic;
using Newtonsoft.Json.Linq;
using System.Data;
using System.Security.Cryptography;
using Newtonsoft.Json.Converters;

namespace ElleVex.Modelo.Colppy
{
    public static partial class ColppyAPI
    {
        /// <summary>
        /// The listed invoices are thrown away and only the flag is returned. It is true only when
        /// the reply, its response member and response.success are all present and success is true.
        /// </summary>
        private static bool LeerFacturas(string usuario, string sesion, string idEmpresa)
        {
            dynamic container = new System.Dynamic.ExpandoObject();

            container.auth = new
            {
                usuario = apiUser,
                passwordmd5 = GetMD5(apiPassword)
            };

            container.service = new
            {
                provision = "FacturaVenta",
                operacion = "listar_facturasventa"
            };

            // start 0 and limit 10 ask for just the first page of at most ten invoices.
            container.parameters = new
            {
                idEmpresa = idEmpresa,
                auth = new
                {
                    usuario = usuario,
                    claveSesion = sesion
                },
                start = 0,
                limit = 10
            };

            dynamic respuesta = Post(container);

            // The short-circuit && stops the dynamic member lookups as soon as the reply or its
            // response member is null.
            return respuesta != null && respuesta.response != null && respuesta.response.success;
        }

        private static APIRespuesta FacturaVenta(string usuario, string sesion, string idEmpresa, FacturaVO fac)
        {
            // fac.idTipoFactura is checked against these ids to decide how Subtotal is computed in
            // both payloads.
            int[] notasDeCredito = new int[] { 3, 9, 12 };

            decimal percepcionIIBB = 0;
            // Percepciones count only when the configuration switch is on and the list is
            // non-empty; otherwise the amount stays 0. The values are summed and rounded to 2
            // decimals, so 12.345 + 1.001 gives 13.35.
            if (Cache.Configuraciones.IngresosBrutosVentas && fac.Percepciones != null && fac.Percepciones.Count > 0)
            {
                percepcionIIBB = Math.Round(fac.Percepciones.Sum(p => p.Value), 2);
            }

            dynamic container = new System.Dynamic.ExpandoObject();

            List<dynamic> itemsDetalle = new List<dynamic>();
            // Every detail line becomes one item with bonus fields zeroed. The same account
            // description, chosen from the invoice type, goes on every line.
            foreach (FacturaDetalleVO det in fac.Detalles)
            {
                // Each line goes out with its quantity and its unit price (det.precio).
                itemsDetalle.Add(new
                {
                    descripcion = det.descripcion,
                    unidad = "u",
                    ind = "",
                    ccosto = "",
                    cantidad = det.cantidad,
                    importe = det.precio,
                    bonifporcen = 0,
                    alicuota = det.iva.Value,
                    desc = fac.EsNotaCredito() ? "Intereses" : "Ingresos por Servicios", //Por ahora fijo
                    cantbonif = ""
                });
            }

            //Formas de pago: contado o tarjeta
            bool hayPagosEnEfectivo = false;
            bool hayPagosConTarjeta = false;
            // A null or empty Pagos list leaves both flags false, so the default product item and
            // the cash payment block apply.
            if (fac.Pagos != null && fac.Pagos.Count > 0)
            {
                if (fac.Pagos.Where(p => p.IdTipoPago == 1).Any()) hayPagosEnEfectivo = true;
                if (fac.Pagos.Where(p => p.IdTipoPago == 5).Any()) hayPagosConTarjeta = true;
            }
            // "4" replaces "8" only when there is a payment with IdTipoPago 5 and none with
            // IdTipoPago 1. Only the invoice branch sends this value.
            string idProductoItem = "8";

            if (hayPagosConTarjeta && !hayPagosEnEfectivo)
            {
                idProductoItem = "4";
            }
            // One cash entry for the full fac.total, marked as already paid. It is attached only
            // in the invoice branch, and not when the payments are card-only.
            var pagos = new[] { 
                    new {
                        metodoPago="Efectivo", //Forma de pago en Colppy
                        detallePago="Caja Efectivo", //Detalle por ejemplo Caja Efectivo o Cuenta Corriente
                        nrocheque="",
                        cobrador="",
                        info1="",
                        importe=fac.total, //Importe cobrado en esta forma
                        pagado = "S", //indica si ya esta cobrado
                        diferido = 0,
                        decobrado=0, //si la factura se genera desde un cobro diferido
                        mpagoporsist=0
                    } 
                };

            //Detalle de impuestos
            List<dynamic> itemsImpuestos = new List<dynamic>();
            // importeIVA, IVAs and baseIVA are parallel arrays read at indexes 0 to 2. A slot is
            // sent only if its amount is above zero, so an invoice with no VAT sends an empty tax
            // list.
            for (int i = 0; i < 3; i++)
            {
                if (fac.importeIVA[i] > 0)
                    //alicuota base importe
                    itemsImpuestos.Add(new
                    {
                        alicuota = fac.IVAs[i],
                        base2 = fac.baseIVA[i],
                        importe = fac.importeIVA[i]
                    });
            }

            var culture = new System.Globalization.CultureInfo("en-US");

            // Credit notes go out as type "NCV", with no payment data and no collection date.
            // Comprobante is "X" for manual origin; otherwise it is the type code with "NC"
            // removed.
            if (fac.EsNotaCredito())
            {
                // Subtotal uses fac.subtotal for the listed type ids; otherwise it is total minus
                // the perception minus summed VAT. For example, 1210 - 0 - 210 gives 1000.00.
                // serieventa and numeroventa read fac.numero as four characters, one separator,
                // then eight characters, so a shorter number throws.
                container.parameters = new
                {
                    idEmpresa = idEmpresa,
                    auth = new
                    {
                        usuario = usuario,
                        claveSesion = sesion
                    },
                    idCliente = ObtenerIdCliente(usuario, sesion, idEmpresa, fac.Cliente), 
                    NrodeComprobante = "NC " + fac.numero, 
                    FechaEmision = fac.fecha.ToString("dd-MM-yyyy"), 
                    FechaPago = "", //Colppy NC
                    Estado = "Aprobada",    //Aprobada / Inciada o en Gestion 
                    idEstadoAnterior = "",
                    Moneda = "1", //Dolares = 2, Pesos=1
                    Tipo = "NCV", //Nota de Credito Venta (Colppy)
                    Comprobante = fac.origen== "manual"? "X" : fac.TipoFactura.codigo.Replace("NC",""),
                    Subtotal = Math.Round(notasDeCredito.Contains(fac.idTipoFactura) ? Convert.ToDouble(fac.subtotal) : Convert.ToDouble(fac.total - percepcionIIBB - fac.importeIVA.Sum()), 2), //El subtotal no tiene que incluir la percepcion IIBB
                    AplicaDR = 0d,
                    serieventa = fac.numero.Substring(0, 4), //Punto de venta
                    numeroventa = fac.numero.Substring(5, 8), //Numeracion
                    netoNoGravado = 0d,
                    importePercepcion = percepcionIIBB, //Normalmente = 0
                    ItemsDetalle = itemsDetalle.ToArray(),
                    Total = fac.total,
                    TotalIVA = fac.importeIVA.Sum(),
                    MarcaExent = "1",
                    ItemsImpuesto = itemsImpuestos.ToArray(),
                    idCentroCosto = 0d,
                    idrubrocc = 0d
                };
            }
            else
            {
                // Invoices are sent as already collected in cash on the emission date. Pagos is
                // null in the card-only case. Tipo and Subtotal follow the same rules as the
                // credit-note branch.
                container.parameters = new
                {
                    idEmpresa = idEmpresa,
                    auth = new
                    {
                        usuario = usuario,
                        claveSesion = sesion
                    },
                    idCliente = ObtenerIdCliente(usuario, sesion, idEmpresa, fac.Cliente), 
                    NrodeComprobante = "Factura " + fac.numero,
                    FechaEmision = fac.fecha.ToString("dd-MM-yyyy"), 
                    FormaPago = "Contado",
                    FechaCobro = fac.fecha.ToString("dd-MM-yyyy"),
                    fechaPrimerVencimiento = "", 
                    Estado = "Cobrada", 
                    idEstadoAnterior = "",
                    medioPago = "Efectivo",
                    Moneda = "1", //Dolares = 2, Pesos=1
                    IdProductoItem = idProductoItem,
                    Tipo = fac.origen == "manual" ? "X" : fac.TipoFactura.codigo.Replace("NC", ""), 
                    Subtotal = Math.Round(notasDeCredito.Contains(fac.idTipoFactura) ? Convert.ToDouble(fac.subtotal) : Convert.ToDouble(fac.total - percepcionIIBB - fac.importeIVA.Sum()), 2), //El subtotal no tiene que incluir la percepcion IIBB
                    AplicaDR = 0d, 
                    serieventa = fac.numero.Substring(0, 4), //Punto de venta
                    numeroventa = fac.numero.Substring(5, 8), //Numeracion
                    netoNoGravado = 0d,
                    importePercepcion = percepcionIIBB, //Normalmente = 0
                    ItemsDetalle = itemsDetalle.ToArray(),
                    Pagos = !(hayPagosConTarjeta && !hayPagosEnEfectivo) ? pagos : null,
                    formadepago = "Contado",
                    Total = fac.total,
                    TotalIVA = fac.importeIVA.Sum(),
                    TotalPagar = fac.total,
                    MarcaExent = "1",
                    ItemsImpuesto = itemsImpuestos.ToArray()
                };
            }

            container.auth = new
            {
                usuario = apiUser,
                passwordmd5 = GetMD5(apiPassword)
            };

            // Both branches use the same creation operation; only the parameters differ.
            container.service = new
            {
                provision = "FacturaVenta",
                operacion = "alta_facturaventa"
            };

            // The reply is returned without checking success, so the caller must inspect it.
            APIRespuesta respApi = Post(container);

            return respApi;
        }
    }
}
