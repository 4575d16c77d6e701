/*
 * Builds the DataTables behind the reports screen: a purchase IVA book, a per-invoice sales IVA
 * book, a sales IVA book grouped by day and invoice type, and a current-account movements summary.
 * It also reacts to a change of the selected report. Each builder first defines its columns, then
 * fetches data for the range given by GetFechaDesde and GetFechaHasta through an orchestrator,
 * then adds rows by position. Optional columns depend on whether a PERCEPCION table exists or on
 * Configuraciones.IngresosBrutosVentas, and each builder tests the same condition again when it
 * fills rows. On failure the purchase builder returns an empty table and the others return null.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Controls;
using BaseLibrary;
using ElleVex.Entities;
using ElleVex.Entities.ValueObjects;
using ElleVex.Modelo;
using static ElleVex.Modelo.Cache;
using ElleVex.Modelo.Entities.ValueObjects;
using Wpf.Library;

namespace PuntoDeVenta
{
    /// <summary>
    /// Interaction logic for ControlReportes.xaml
    /// </summary>
    public sealed partial class ControlReportes
    {   
        /// <summary>
        /// Rows are added as positional object arrays, so every row must list its values in exactly
        /// this column order and count. FECHA is always written as an empty string, and the
        /// purchase date goes into FECHA DE COMPRA.
        /// </summary>
        private DataTable BuildPurchaseIvaTable()
        {
            var dt = new DataTable("COMPRAS");

            dt.Columns.Add("FECHA", typeof(string));
            dt.Columns.Add("FECHA DE COMPRA", typeof(string));
            dt.Columns.Add("ORIGEN", typeof(string));
            dt.Columns.Add("TIPO", typeof(string));
            dt.Columns.Add("CUIT", typeof(string));
            dt.Columns.Add("RAZON SOCIAL", typeof(string));
            dt.Columns.Add("NETO", typeof(decimal));
            dt.Columns.Add("IVA", typeof(decimal));
            dt.Columns.Add("IVA 10,5%", typeof(decimal));
            dt.Columns.Add("No gravado", typeof(decimal));

            // Stays empty when the PERCEPCION table is missing; it is only read in the row branch
            // that checks the same table again.
            var lstpercepciones = new List<PercepcionVO>();
            if (OrquestadorDB.ExisteTabla("PERCEPCION"))
            { 
                lstpercepciones = new OrquestadorPercepciones().ObtenerPercepciones().ToList();

                foreach (var percepcion in lstpercepciones)
                {
                    // Adds one decimal column per perception, named by nombre, in the order the
                    // list was returned. The row loop walks the same list, so values line up with
                    // these columns. A nombre that equals an existing column name makes
                    // Columns.Add throw.
                    dt.Columns.Add(percepcion.nombre, typeof(decimal));
                }
            }
            else
            {
                // Without perceptions, this single column takes the place of all perception
                // columns and is filled from OtrosImpuestos.
                dt.Columns.Add("Otros impuestos", typeof(decimal));
            }

            // TOTAL is always the last column, after however many perception columns were added.
            dt.Columns.Add("TOTAL", typeof(decimal));

            var resultado = new OrquestadorFacturacion().ObtenerIVACompras(GetFechaDesde(), GetFechaHasta());

            // If the result check fails, a table with no columns is returned rather than null,
            // unlike the other builders.
            if (!Util.EvaluarResultadoOperacionSinOk(resultado, "No existen compras para el período seleccionado"))
            {
                return new DataTable();
            }

            foreach (var item in resultado.Valores)
            {
                if (OrquestadorDB.ExisteTabla("PERCEPCION"))
                {
                    // Ten fixed values come first, then one per perception, then TOTAL. For
                    // example, two perceptions give 10 + 2 + 1 = 13 values for 13 columns.
                    var row = new List<object>
                    {
                        string.Empty,
                        item.Fecha.ToString("d"),
                        item.Factura,
                        item.TipoFactura,
                        item.CUIT,
                        item.RazonSocial,
                        item.Neto,
                        item.IVA,
                        item.IVA_105,
                        item.NoGravado,
                    };

                    foreach (var percepcion in lstpercepciones)
                    {
                        var percep = percepcion;

                        // Only the first entry of the same perception counts. A perception the invoice
                        // doesn't carry is written as 0 so every cell of that column holds a
                        // decimal.
                        var percepcionVo = item.Percepciones.Where(x => x.idPercepcion == percep.id).FirstOrDefault();
                        row.Add(percepcionVo != null ? percepcionVo.monto : 0m);
                    }

                    // A null Total is written as 0 so the decimal column never holds DBNull.
                    row.Add(item.Total != null ? item.Total.Value : 0m);

                    dt.Rows.Add(row.ToArray());
                }
                else
                {
                    // Twelve values: the ten fixed columns, then OtrosImpuestos and the total.
                    dt.Rows.Add(new object[]
                    {
                        string.Empty,
                        item.Fecha.ToString("d"),
                        item.Factura,
                        item.TipoFactura,
                        item.CUIT,
                        item.RazonSocial,
                        item.Neto,
                        item.IVA,
                        item.IVA_105,
                        item.NoGravado,
                        item.OtrosImpuestos,
                        item.Total != null ? item.Total.Value : 0m
                    });
                }
            }

            return dt;
        }

        /// <summary>
        /// Yields one row per invoice returned for the date range.
        /// </summary>
        private DataTable BuildSalesIvaTable()
        {
            var dt = new DataTable("VENTAS");
            
            dt.Columns.Add("FECHA", typeof(string));
            dt.Columns.Add("FECHA CIERRE", typeof(string));
            dt.Columns.Add("ORIGEN", typeof(string));
            dt.Columns.Add("FACTURA", typeof(string));
            dt.Columns.Add("TIPO", typeof(string));
            dt.Columns.Add("CUIT", typeof(string));
            dt.Columns.Add("RAZON SOCIAL", typeof(string));
            dt.Columns.Add("TOTAL GRAVADO 21%", typeof(decimal));
            dt.Columns.Add("IVA 21%", typeof(decimal));
            dt.Columns.Add("TOTAL GRAVADO 105%", typeof(decimal));
            dt.Columns.Add("IVA 10,5%", typeof(decimal));
            dt.Columns.Add("TOTAL GRAVADO 0%", typeof(decimal));
            dt.Columns.Add("SUBTOTAL", typeof(decimal));
            dt.Columns.Add("TOTAL", typeof(decimal));                       
            // This flag is read again for every row. Both reads must agree, or the row length will
            // not match the column count.
            if (Configuraciones.IngresosBrutosVentas)
            {
                dt.Columns.Add("PERCEPCIONES", typeof(decimal)); //Agrego una columna para calcular las percepciones de ingresos brutos
            }
            // Added without a type, so the DataTable stores it as string.
            dt.Columns.Add("PROVINCIA");
            
            var result = new OrquestadorFacturacion().ObtenerIVAVentas(GetFechaDesde(), GetFechaHasta());
            
            // On error, any exception is logged and null is returned. An empty successful result
            // still yields a table that has columns but no rows.
            if (result.HuboError)
            {
                if (result.Excepcion != null)
                {
                    BaseUtil.LogException(result.Excepcion);
                }
                
                return null;
            }

            foreach (var item in result.Valores)
            {
                if (Configuraciones.IngresosBrutosVentas)
                {
                    // Sixteen values for the sixteen columns, with Percepciones placed just before
                    // Provincia.
                    dt.Rows.Add(new object[] { string.Empty, item.Fecha.ToString("d"), item.Fecha.ToString(BaseUtil.FormatoFecha), item.Factura, item.TipoFactura, item.CUIT, item.RazonSocial, item.Total21, item.IVA_21, item.Total105, item.IVA_105, item.Total0, item.SubTotal, item.Total, item.Percepciones, item.Provincia });    
                }
                else
                {
                    // Fifteen values: the same layout without Percepciones.
                    dt.Rows.Add(new object[] { string.Empty, item.Fecha.ToString("d"), item.Fecha.ToString(BaseUtil.FormatoFecha), item.Factura, item.TipoFactura, item.CUIT, item.RazonSocial, item.Total21, item.IVA_21, item.Total105, item.IVA_105, item.Total0, item.SubTotal, item.Total, item.Provincia });
                }                
            }
            
            return dt;
        }

        /// <summary>
        /// Collapses the same sales data into one row per calendar day and invoice type.
        /// </summary>
        private DataTable BuildGroupedSalesIvaTable()
        {
            var dt = new DataTable("VENTAS");

            dt.Columns.Add("FECHA", typeof(string));
            dt.Columns.Add("FECHA CIERRE", typeof(string));
            dt.Columns.Add("TIPO", typeof(string));
            dt.Columns.Add("MONTO BRUTO", typeof(string));
            dt.Columns.Add("DESCUENTO O RECARGO", typeof(string));
            dt.Columns.Add("TOTAL GRAVADO 21%", typeof(decimal));
            dt.Columns.Add("IVA 21%", typeof(decimal));
            dt.Columns.Add("TOTAL GRAVADO 105%", typeof(decimal));
            dt.Columns.Add("IVA 10,5%", typeof(decimal));
            dt.Columns.Add("TOTAL GRAVADO 0%", typeof(decimal));
            dt.Columns.Add("SUBTOTAL", typeof(decimal));
            dt.Columns.Add("TOTAL", typeof(decimal));

            if (Configuraciones.IngresosBrutosVentas)
            {
                dt.Columns.Add("PERCEPCIONES", typeof(decimal)); //Agrego una columna para calcular las percepciones de ingresos brutos
            }
            
            var result = new OrquestadorFacturacion().ObtenerIVAVentas(GetFechaDesde(), GetFechaHasta());

            if (result.HuboError)
            {
                if (result.Excepcion != null)
                {
                    BaseUtil.LogException(result.Excepcion);
                }

                return null;
            }

            // The key uses the short date string, so invoices with different times on the same day
            // fall into one group. For example, three type A invoices on one day with totals 100,
            // 50 and 25 become a single row with Total 175. Min and Max of Factura give the first
            // and last invoice of each group. Percepciones is summed even when the flag is off; it
            // is then simply not written.
            var groupedData = result.Valores.GroupBy(x => new { Fecha = x.Fecha.ToString("d"), x.TipoFactura, })
                                    .Select(g => new
                                    { 
                                        g.Key.Fecha,
                                        g.Key.TipoFactura,
                                        FacturaDesde = g.Min(x => x.Factura),
                                        FacturaHasta = g.Max(x => x.Factura),
                                        Total21 = g.Sum(x => x.Total21),
                                        IVA_21 = g.Sum(x => x.IVA_21),
                                        Total105 = g.Sum(x => x.Total105),
                                        IVA_105 = g.Sum(x => x.IVA_105),
                                        Total0 = g.Sum(x => x.Total0),
                                        SubTotal = g.Sum(x => x.SubTotal),
                                        Total = g.Sum(x => x.Total),
                                        Percepciones = g.Sum(x => x.Percepciones)
                                    });
          
            foreach (var item in groupedData)
            {
                if (Configuraciones.IngresosBrutosVentas)
                {
                    // Thirteen values, ending with the summed perceptions.
                    dt.Rows.Add(new object[] { string.Empty, item.Fecha, item.TipoFactura, item.FacturaDesde, item.FacturaHasta, item.Total21, item.IVA_21, item.Total105, item.IVA_105, item.Total0, item.SubTotal, item.Total, item.Percepciones });    
                }
                else
                {
                    // Twelve values for the twelve columns added when the flag is off.
                    dt.Rows.Add(new object[] { string.Empty, item.Fecha, item.TipoFactura, item.FacturaDesde, item.FacturaHasta, item.Total21, item.IVA_21, item.Total105, item.IVA_105, item.Total0, item.SubTotal, item.Total });
                }
            }

            return dt;
        }

        private DataTable BuildAccountMovementsTable()
        {
            // Either date alone is enough; the check only rejects the case where both are missing.
            if (!GetFechaDesde().HasValue && !GetFechaHasta().HasValue)
            {
                Util.ShowWarning("Debe seleccionar al menos una fecha", "Reportes");

                return null;
            }

            var dt = new DataTable("RESUMEN DE CUENTAS CORRIENTES");

            dt.Columns.Add("FECHA", typeof(string));
            dt.Columns.Add("TIPO", typeof(string));
            dt.Columns.Add("FECHA CIERRE", typeof(string));
            dt.Columns.Add("CUENTA", typeof(string));
            dt.Columns.Add("DESCRIPCION", typeof(string));
            dt.Columns.Add("USUARIO", typeof(string));
            dt.Columns.Add("IMPORTE DE CUENTA", typeof(decimal));

            var orquestador = new OrquestadorCuentas();

            // Casting null to ComboBox picks that overload of GetSelectedItem. A result that is
            // not a Cuenta becomes null and is passed to ObtenerMovimientos as is.
            var cuenta = GetSelectedItem((ComboBox)null) as Cuenta;

            var resultado = orquestador.ObtenerMovimientos(GetFechaDesde(), GetFechaHasta(), cuenta);

            // Both a failed query and one with no movements lead to null here, after the check has
            // run.
            if (!Util.EvaluarResultadoOperacionSinOk(resultado, "No existen movimientos para el período seleccionado"))
            {
                return null;
            }

            foreach (var movimiento in resultado.Valores)
            {
                // The date is written without a time part, and the first column is always left
                // empty.
                dt.Rows.Add(new object[] { string.Empty, movimiento.Tipo, movimiento.Fecha.ToString(BaseUtil.FormatoFechaSinHora), movimiento.Cuenta, movimiento.Descripcion, movimiento.NombreUsuario, movimiento.Importe }); 
            }

            return dt;
        }

        private void OnReportSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Selection events can fire while the XAML is still loading, before DatePanel is
            // assigned. This guard skips those events, as well as a cleared selection.
            if (DatePanel == null || ReportSelector.SelectedItem == null)
            {
                return;
            }

            // Every item in ReportSelector must be a ReporteItem. The as-cast yields null for any
            // other type, and reading ReporteReferencia would then throw.
            var reporte = (ReportSelector.SelectedItem as ReporteItem).ReporteReferencia;

            SetReportView(reporte);
        }
    }
}
