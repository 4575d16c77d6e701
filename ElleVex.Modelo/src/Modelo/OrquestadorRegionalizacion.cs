/*
 * Answers country-specific questions for invoicing, tax and card handling, choosing each answer
 * from the country code in Cache.Configuraciones.pais ("MEX", "ARG", "COL", "URU") at the moment
 * of the call. Most members are switches that return labels, flags, rates or default codes, and
 * any code not listed falls to a default that mostly matches "ARG". The invoice-type and card
 * queries read GlobalEntities.Modelo and wrap results or caught exceptions in
 * ResultadoOperacionGenerica, except ObtenerTarjetasByPais, which lets exceptions propagate. The
 * IVA rate arrays and SetearImporteIVAEnSeniaByPais share one layout: slot 1 holds the lower rate
 * and slot 2 the higher one.
 */
using BaseLibrary;
using ElleVex.Entities;
using ElleVex.Modelo;
using ElleVex.Entities.ValueObjects;
using System;
using System.Data;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using System.Data.Common;
using System.Data.Objects;

namespace ElleVex.Modelo
{
    /// <summary>
    /// Keeps no state of its own, so changing the configured country takes effect on the next call
    /// of any member.
    /// </summary>
    public static class OrquestadorRegionalizacion
    {
        /// <summary>
        /// "URU" always gets "A"; "MEX" and "COL" get "A" only for a responsable fiscal condition,
        /// and every other country gets "C".
        /// </summary>
        public static string ObtenerFacturaDefaultByPais()
        {
            switch (Cache.Configuraciones.pais)
            {
                case "URU":
                    return "A";
                case "MEX":
                case "COL":
                    // The comparison ignores case, so "Responsable" (the key
                    // ObtenerCondicionFiscalesByPais offers) matches; condicionFiscal must not be
                    // null here or ToLower throws.
                    if (Cache.Configuraciones.condicionFiscal.ToLower() == "responsable")
                        return "A";
                    return "C";
                default:
                    return "C";
            }
        }
        /// <summary>
        /// Only "ARG" and unknown country codes return true.
        /// </summary>
        public static bool RequiereEvaluacionTipoFacturaByPais()
        {
            switch (Cache.Configuraciones.pais)
            {
                case "MEX":
                case "COL":
                case "URU":
                    return false;
                case "ARG":
                    return true;
            }
            return true;
        }
        /// <summary>
        /// "MEX", "COL" and "URU" get the reduced list from ObtenerTiposFacturaNegroMexico; "ARG"
        /// and any other code get the full list.
        /// </summary>
        public static ResultadoOperacionGenerica<List<TipoFactura>> ObtenerTiposFacturaNegroByPais()
        {
            switch (Cache.Configuraciones.pais)
            {
                case "MEX":
                case "COL":
                case "URU":
                    return ObtenerTiposFacturaNegroMexico();
                case "ARG":
                    return ObtenerTiposFacturaNegro();
            }
            return ObtenerTiposFacturaNegro();
        }
        /// <summary>
        /// "MEX" and "COL" return 1; every other code returns 0.
        /// </summary>
        public static int ObtenerIdTipoFacturaByPais()
        {
            switch (Cache.Configuraciones.pais)
            {
                case "MEX":
                case "COL":
                    return 1;
                case "ARG":
                case "URU":
                    return 0;
            }
            return 0;
        }
        /// <summary>
        /// Returns the label text including its trailing colon, shorter for "MEX", "COL" and "URU".
        /// </summary>
        public static string GetFacturaTipoByPais()
        {
            switch (Cache.Configuraciones.pais)
            {
                case "MEX":
                case "COL":
                case "URU":
                    return "Tipo:";
                case "ARG":
                    return "Tipo de Factura:";
            }
            return "Tipo de Factura:";
        }

        /// <summary>
        /// Loads the types with codigo "A" or "R" ordered by codigo, appends a placeholder with id
        /// -1, then swaps the "A" entry for a new object labelled "Factura" that keeps the same id.
        /// With both rows present the result is Factura, R, No Especificado.
        /// </summary>
        private static ResultadoOperacionGenerica<List<TipoFactura>> ObtenerTiposFacturaNegroMexico()
        {
            try
            {
                var _return = new List<TipoFactura>();
                var lista = GlobalEntities.Modelo.TipoFactura.Where(f => f.codigo == "A" || f.codigo == "R").OrderBy(f => f.codigo).ToList();
                // The placeholder is added after ordering, so it always ends up last regardless of
                // its codigo.
                lista.Add(new TipoFactura { codigo = "No Especificado", descripcion = "No Especificado", id = -1 });
                foreach (var tf in lista)
                {
                    // Only the "A" entry is replaced; the "R" row and the placeholder are passed
                    // through unchanged.
                    if (tf.codigo == "A")
                    {
                        _return.Add(new TipoFactura { codigo = "Factura", id = tf.id, descripcion = "Factura" });
                        continue;
                    }

                    _return.Add(tf);
                }
                return new ResultadoOperacionGenerica<List<TipoFactura>>("Los tipos de factura se han obtenido correctamente", _return);
            }
            catch (Exception ex)
            {
                // Any exception during the query is caught and returned inside the result, built
                // with the flag true, instead of being thrown.
                return new ResultadoOperacionGenerica<List<TipoFactura>>(true, "No se han podido obtener los tipos de factura.", ex);
            }
        }
        /// <summary>
        /// Same shape as the "MEX" variant but keeps codigo "A", "B", "C" and "R" as stored,
        /// ordered by codigo, with the id -1 placeholder appended last.
        /// </summary>
        private static ResultadoOperacionGenerica<List<TipoFactura>> ObtenerTiposFacturaNegro()
        {
            try
            {
                var _return = GlobalEntities.Modelo.TipoFactura.Where(f => f.codigo == "A" || f.codigo == "B" || f.codigo == "C" || f.codigo == "R").OrderBy(f=>f.codigo).ToList();
                _return.Add(new TipoFactura{ codigo = "No Especificado", descripcion = "No Especificado", id = -1 });
                return new ResultadoOperacionGenerica<List<TipoFactura>>("Los tipos de factura se han obtenido correctamente", _return);
            }
            catch (Exception ex)
            {
                return new ResultadoOperacionGenerica<List<TipoFactura>>(true, "No se han podido obtener los tipos de factura.", ex);
            }
        }
        /// <summary>
        /// Writes the tax part of a deposit into importeIVA as montoSenia minus the invoice
        /// subtotal, placing it in slot 2 when iva equals the country's higher rate or slot 1 when
        /// it equals the lower rate, and zeroing the other slot. For "ARG" with iva 21, montoSenia
        /// 121 and subtotal 100, slot 2 gets 21 and slot 1 gets 0.
        /// </summary>
        public static void SetearImporteIVAEnSeniaByPais(FacturaVO _factura, decimal iva, decimal montoSenia)
        {
            switch (Cache.Configuraciones.pais)
            {
                case "MEX":
                    // If iva matches neither rate, both slots are set to 0; the rates here must
                    // stay in step with those in ObtenerIVAs.
                    _factura.importeIVA[2] = iva == 16 ? BaseUtil.Round(montoSenia - _factura.subtotal) : 0;
                    _factura.importeIVA[1] = iva == 11 ? BaseUtil.Round(montoSenia - _factura.subtotal) : 0;
                    break;
                case "ARG":
                    _factura.importeIVA[2] = iva == 21 ? BaseUtil.Round(montoSenia - _factura.subtotal) : 0;
                    _factura.importeIVA[1] = iva == 10.5m ? BaseUtil.Round(montoSenia - _factura.subtotal) : 0;
                    break;
                case "COL":
                    _factura.importeIVA[2] = iva == 16 ? BaseUtil.Round(montoSenia - _factura.subtotal) : 0;
                    _factura.importeIVA[1] = iva == 14 ? BaseUtil.Round(montoSenia - _factura.subtotal) : 0;
                    break;
                case "URU":
                    _factura.importeIVA[2] = iva == 22 ? BaseUtil.Round(montoSenia - _factura.subtotal) : 0;
                    _factura.importeIVA[1] = iva == 14 ? BaseUtil.Round(montoSenia - _factura.subtotal) : 0;
                    break;
                default:
                    _factura.importeIVA[2] = iva == 21 ? BaseUtil.Round(montoSenia - _factura.subtotal) : 0;
                    _factura.importeIVA[1] = iva == 10.5m ? BaseUtil.Round(montoSenia - _factura.subtotal) : 0;
                    break;
            }
        }
        public static bool EsFacturacionArgentina()
        {
            return Cache.Configuraciones.pais == "ARG";
        }
        public static bool EsFacturacionUruguay()
        {
            return Cache.Configuraciones.pais == "URU";
        }
        /// <summary>
        /// Reads position 2 of Cache.IVAs, which in the arrays ObtenerIVAs builds holds the highest
        /// rate.
        /// </summary>
        public static decimal ObtenerIva1ByPais()
        {
            return Cache.IVAs.ElementAt(2);
        }
        /// <summary>
        /// Each array is { 0, lower rate, higher rate }, the same slot order
        /// SetearImporteIVAEnSeniaByPais writes into importeIVA; unknown codes get the "ARG" rates.
        /// </summary>
        public static decimal[] ObtenerIVAs()
        {
            switch (Cache.Configuraciones.pais)
            {
                case "MEX":
                    return new decimal[] { (decimal)0, (decimal)11, (decimal)16 };
                case "ARG":
                    return new decimal[] { (decimal)0, (decimal)10.5, (decimal)21 };
                case "COL":
                    return new decimal[] { (decimal)0, (decimal)14, (decimal)16 };
                case "URU":
                    return new decimal[] { (decimal)0, (decimal)14, (decimal)22 };
                default:
                    return new decimal[] { (decimal)0, (decimal)10.5, (decimal)21 
                    };
            }
        }
        /// <summary>
        /// Only "MEX" and "COL" return true; "URU" and unknown codes fall to the default false.
        /// </summary>
        public static bool MostrarIvaLabelsByPais()
        {
            switch (Cache.Configuraciones.pais)
            {
                case "MEX":
                    return true;
                case "ARG":
                    return false;
                case "COL":
                    return true;
                default:
                    return false;
            }
        }
        /// <summary>
        /// "MEX", "COL" and "URU" return 2, the slot of the higher rate in the ObtenerIVAs arrays;
        /// "ARG" and unknown codes return 0, the zero-rate slot.
        /// </summary>
        public static int ObtenerIvaIndexByPais()
        {
            switch (Cache.Configuraciones.pais)
            {
                case "MEX":
                case "COL":
                case "URU":
                    return 2;
                case "ARG":
                    return 0;
            }
            return 0;
        }
        /// <summary>
        /// esPersona only matters for "COL"; "URU" is not listed here, so it falls to the default
        /// "CUIT:".
        /// </summary>
        public static string GetNombreCuitByPais(bool esPersona)
        {
            switch (Cache.Configuraciones.pais)
            {
                case "MEX":
                    return "RFC:";
                case "ARG":
                    return "CUIT:";
                case "COL":
                    if (esPersona)
                        return "RUT:";
                    return "NIT:";
            }
            return "CUIT:";

        }
        /// <summary>
        /// Same choice as GetNombreCuitByPais without the colon, but "URU" is listed and returns
        /// "RUT".
        /// </summary>
        public static string ObtenerValorDataTemplateHeaderByPais(bool esPersona)
        {
            switch (Cache.Configuraciones.pais)
            {
                case "MEX":
                    return "RFC";
                case "ARG":
                    return "CUIT";
                case "COL":
                    if (esPersona)
                        return "RUT";
                    return "NIT";
                case "URU":
                    return "RUT";
            }
            return "CUIT";
        }
        /// <summary>
        /// Only "ARG" and unknown country codes return true.
        /// </summary>
        public static bool RequiereValidarDatosClienteByPais()
        {
            switch (Cache.Configuraciones.pais)
            {
                case "MEX":
                case "COL":
                case "URU":
                    return false;
                case "ARG":
                    return true;
            }
            return true;

        }
        public static bool RequiereValidarCuitClienteByPais()
        {
            switch (Cache.Configuraciones.pais)
            {
                case "MEX":
                case "COL":
                case "URU":
                    return false;
                case "ARG":
                    return true;
            }
            return true;
        }
        /// <summary>
        /// Lists only "MEX" and "URU" as false, so "COL" falls to the default and returns true, as
        /// "ARG" does.
        /// </summary>
        public static bool RequiereValidarCuitProveedorByPais()
        {
            switch (Cache.Configuraciones.pais)
            {
                case "MEX":
                case "URU":
                    return false;
                case "ARG":
                    return true;
            }
            return true;
        }
        /// <summary>
        /// Unknown codes get "Estado:", the "MEX" label.
        /// </summary>
        public static string GetNombreProvinciaByPais()
        {
            switch (Cache.Configuraciones.pais)
            {
                case "MEX":
                    return "Estado:";
                case "ARG":
                    return "Provincia:";
                case "COL":
                case "URU":
                    return "Departamento:";
            }
            return "Estado:";
        }
        /// <summary>
        /// Takes the country as a parameter instead of reading the cache, so it can be asked about
        /// a country other than the configured one; unknown codes get key "PA".
        /// </summary>
        public static List<ItemConfiguracionVO> ObtenerMonedasByPais(string pais)
        {
            switch (pais)
            {
                case "MEX":
                    return new List<ItemConfiguracionVO>()
                    { new ItemConfiguracionVO(){Key = "PM", Value = "Peso Méxicano"}};
                case "ARG":
                    return new List<ItemConfiguracionVO>()
                    { new ItemConfiguracionVO(){Key = "PA", Value = "Peso Argentino"}};
                case "COL":
                    return new List<ItemConfiguracionVO>()
                    { new ItemConfiguracionVO(){Key = "PC", Value = "Pesos ($)"}};
                case "URU":
                    return new List<ItemConfiguracionVO>()
                    { new ItemConfiguracionVO(){Key = "PU", Value = "Pesos ($)"}};
            }

            return new List<ItemConfiguracionVO>()
                    { new ItemConfiguracionVO(){Key = "PA", Value = "Pesos ($)"}};
        }
        /// <summary>
        /// Returns only enabled cards ordered by id; outside "ARG" four cards are also excluded by
        /// exact name.
        /// </summary>
        public static ResultadoOperacionGenerica<List<Tarjeta>> ObtenerTarjetasTodasByPais()
        {
            try
            {
                List<Tarjeta> tarjetas = null;

                // The name filter runs as part of the query, so those cards are never loaded for
                // other countries.
                if (Cache.Configuraciones.pais != "ARG")
                {
                    tarjetas = GlobalEntities.Modelo.Tarjeta.Where(f => f.Habilitada && f.nombre != "Tarjeta Shopping" && f.nombre != "Tarjeta Naranja" && f.nombre != "cabal" && f.nombre != "Link").OrderBy(f => f.id).ToList();
                }
                else
                {
                    tarjetas = GlobalEntities.Modelo.Tarjeta.Where(f => f.Habilitada).OrderBy(f => f.id).ToList();
                }

                return new ResultadoOperacionGenerica<List<Tarjeta>>("Las tarjetas se han obtenido correctamente", tarjetas);
            }
            catch (Exception ex)
            {
                return new ResultadoOperacionGenerica<List<Tarjeta>>(true, "No se han podido obtener las tarjetas.", ex);
            }
        }
        /// <summary>
        /// Same filtering as ObtenerTarjetasTodasByPais, narrowed further to cards with esCredito
        /// set.
        /// </summary>
        public static ResultadoOperacionGenerica<List<Tarjeta>> ObtenerTarjetasCreditoByPais()
        {
            try
            {
                List<Tarjeta> tarjetas = null;

                if (Cache.Configuraciones.pais != "ARG")
                {
                    tarjetas = GlobalEntities.Modelo.Tarjeta.Where(f => f.esCredito && f.Habilitada && f.nombre != "Tarjeta Shopping" && f.nombre != "Tarjeta Naranja" && f.nombre != "cabal" && f.nombre != "Link").OrderBy(f => f.id).ToList();
                }
                else
                {
                    tarjetas = GlobalEntities.Modelo.Tarjeta.Where(f=> f.esCredito && f.Habilitada).OrderBy(f=>f.id).ToList();
                }

                return new ResultadoOperacionGenerica<List<Tarjeta>>("Las tarjetas de crédito se han obtenido correctamente", tarjetas);
            }
            catch (Exception ex)
            {
                return new ResultadoOperacionGenerica<List<Tarjeta>>(true, "No se han podido obtener las tarjetas de crédito.", ex);
            }
        }
        /// <summary>
        /// Unlike the other card queries this one has no Habilitada filter, so disabled cards are
        /// included, and it has no try block, so query errors reach the caller.
        /// </summary>
        public static IEnumerable<TarjetaVO> ObtenerTarjetasByPais()
        {
            var tarjetas = new List<TarjetaVO>();

            List<Tarjeta> _tarjetas = null;

            if (Cache.Configuraciones.pais != "ARG")
            {
                // Include loads CuotaTarjeta with each card so ObtenerTarjetaVO can read the
                // installments; sorting runs in memory after the first ToList. LINQ ordering is
                // stable, so the final list puts credit cards first and keeps name order within
                // each group.
                _tarjetas = GlobalEntities.Modelo.Tarjeta.Include("CuotaTarjeta").Where(t => t.nombre != "Tarjeta Shopping" && t.nombre != "Tarjeta Naranja" && t.nombre != "cabal" && t.nombre != "Link").ToList().OrderBy(o => o.nombre).OrderByDescending(o => o.esCredito).ToList();
            }
            else {
                _tarjetas = GlobalEntities.Modelo.Tarjeta.Include("CuotaTarjeta").ToList().OrderBy(o => o.nombre).OrderByDescending(o => o.esCredito).ToList();
            }
            


            _tarjetas.ForEach(t => 
            {
                tarjetas.Add(ObtenerTarjetaVO(t));
            });

            return tarjetas;
        }

        static Tarjeta ObtenerTarjeta(TarjetaVO tarjetaVO)
        {
            return new Tarjeta { nombre = tarjetaVO.NombreTarjeta, esCredito = tarjetaVO.Escredito, Habilitada = tarjetaVO.EsHabilitada };
        }
        /// <summary>
        /// Copies the card fields into a TarjetaVO and, when the card has installment rows, fills
        /// InteresesCuotas with one text per installment count from 1 to 36.
        /// </summary>
        static TarjetaVO ObtenerTarjetaVO(Tarjeta tarjeta)
        {
            var t = new TarjetaVO { IdTarjeta = tarjeta.id, NombreTarjeta = tarjeta.nombre, Escredito = tarjeta.esCredito, EsHabilitada = tarjeta.Habilitada };

            // Cards with no installment rows leave InteresesCuotas unset.
            if (tarjeta.CuotaTarjeta.Any())
            {
                t.InteresesCuotas = new string[36];

                for (int i = 0; i < 36; i++)
                {
                    // Slot i holds installment number i + 1; installment numbers above 36 are
                    // ignored, and slots with no row or a null interes stay null.
                    var listaCuotasTarjeta = tarjeta.CuotaTarjeta.Where(c => c.cuota == i + 1);

                    if (listaCuotasTarjeta.Any())
                    {
                        // SingleOrDefault throws if two rows share the same cuota number.
                        if (listaCuotasTarjeta.SingleOrDefault().interes.HasValue)
                        {
                            // Rounds the interest to at most four decimal places before turning it
                            // into text with the current culture.
                            var interes = listaCuotasTarjeta.SingleOrDefault().interes == null ? string.Empty : Math.Round((decimal)listaCuotasTarjeta.SingleOrDefault().interes, 4).ToString();

                            // The separator test and the suffix follow the current culture, the
                            // same one OrquestadorTarjeta.ActualizarInteresCuota parses with.
                            var separador = System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
                            // A value that prints with a separator keeps its digits, so 2.5
                            // becomes "2.5 %" in a culture using a dot; a value that prints with
                            // none, such as 5, is padded to "5.0000 %".
                            if (interes.Contains(separador)) { t.InteresesCuotas[i] = string.Format("{0} %", interes); } else { t.InteresesCuotas[i] = string.Format("{0}{1}0000 %", interes, separador); }
                        }
                    }
                }
            }

            return t;
        }
        /// <summary>
        /// Unknown codes, including "URU", get the image used for "ARG" and "COL".
        /// </summary>
        public static string ObtenerImagenContratacionByPais()
        {
            switch (Cache.Configuraciones.pais)
            {
                case "MEX":
                    return "calltoactiondemomexico.jpg";
                case "ARG":
                case "COL":
                    return "calltoactionargentina.jpg";
            }
            return "calltoactionargentina.jpg";
        }
        /// <summary>
        /// Unknown codes, including "URU", get the same link as "ARG" and "COL".
        /// </summary>
        public static string ObtenerUrlContratacionByPais()
        {
            switch (Cache.Configuraciones.pais)
            {
                case "MEX":
                    return "http://www.tienda-gestion.example/pageprecioyaltamexico.html";
                case "ARG":
                case "COL":
                    return "http://www.tienda-gestion.example/pageprecioyalta.html";
            }
            return "http://www.tienda-gestion.example/pageprecioyalta.html";
        }
        /// <summary>
        /// Takes the country as a parameter like ObtenerMonedasByPais; unknown codes get the same
        /// two entries as "ARG".
        /// </summary>
        public static List<ItemConfiguracionVO> ObtenerCondicionFiscalesByPais(string pais)
        {
            switch (pais)
            {
                case "MEX":
                    // Both "MEX" entries share the key "Responsable" and differ only in the
                    // displayed value.
                    return new List<ItemConfiguracionVO>()
                    { new ItemConfiguracionVO(){Key = "Responsable", Value = "Persona Moral"},
                      new ItemConfiguracionVO(){Key = "Responsable", Value = "Persona Física"}};
                case "ARG":
                    return new List<ItemConfiguracionVO>()
                    { new ItemConfiguracionVO(){Key = "Responsable", Value = "Responsable"},
                      new ItemConfiguracionVO(){Key = "Monotributista", Value = "Monotributista"}};
                case "COL":
                    return new List<ItemConfiguracionVO>()
                    { new ItemConfiguracionVO(){Key = "Responsable", Value = "Responsable"}};
            }

            return new List<ItemConfiguracionVO>()
                    { new ItemConfiguracionVO(){Key = "Responsable", Value = "Responsable"},
                      new ItemConfiguracionVO(){Key = "Monotributista", Value = "Monotributista"}};
        }
        /// <summary>
        /// Only "ARG" and unknown country codes return true.
        /// </summary>
        public static bool MestraLeyandaCABA()
        {
            switch (Cache.Configuraciones.pais)
            {
                case "MEX":
                case "COL":
                case "URU":
                    return false;
                case "ARG":
                    return true;
            }
            return true;
        }
        /// <summary>
        /// True only when the configured country is exactly "ARG"; unknown codes return false here,
        /// unlike most other flags in this class.
        /// </summary>
        public static bool FacturaElectronica()
        {
            if(Cache.Configuraciones.pais == "ARG")
                return true;

            return false;
        }
    }
}
