/*
 * Builds the DataTable behind each sales, invoice and credit-note report of ControlReportes, one
 * builder method per report. Most builders first read both bounds from GetFechaDesde and
 * GetFechaHasta; if either is missing they show a warning and return null. Otherwise they define
 * the columns, fetch records from an orchestrator and add one row per record. Where the fetch
 * returns a wrapped result, Util.EvaluarResultadoOperacionSinOk is checked and a new DataTable
 * with no columns is returned on failure, so callers must tell null apart from an empty table.
 * Every Sucursal column is filled with an empty string.
 */
using BaseLibrary;
using ElleVex.Entities;
using ElleVex.Entities.ValueObjects;
using ElleVex.Modelo;
using System;
using System.Data;
using System.Linq;
using System.Windows.Controls;
using Wpf.Library;

namespace PuntoDeVenta
{
    public sealed partial class ControlReportes : UserControl, IPopupChild, IProgressControl
    {
        /// <summary>
        /// Lists credit notes from ObtenerNCs in the date range whose origen is not "Kiosko",
        /// looking up each note's client by id. BuildOriginCreditNotesReport builds the same
        /// columns from the same call with the opposite filter, so each note from that call lands
        /// in exactly one of the two reports.
        /// </summary>
        private DataTable BuildNonOriginCreditNotesReport()
        {
            
            // Both bounds are required. Returning null here means the warning was already shown,
            // which is not the same as the column-less table returned when the fetch fails.
            if (!this.GetFechaDesde().HasValue || !this.GetFechaHasta().HasValue)
            {
                Util.ShowWarning("Debe ingresar un rango de fechas", "Advertencia");
                return null;
            }

            //get nombre cliente
            OrquestadorClientes orqCli = new OrquestadorClientes();
            // Reused across loop iterations but reassigned for every note that is added, so no
            // client carries over from a previous row.
            Cliente cli = null;

            //crear resultado
            DataTable resultado = new DataTable("NC");
            resultado.Columns.Add("Sucursal", typeof(string));
            resultado.Columns.Add("Fecha", typeof(string));
            resultado.Columns.Add("Numero", typeof(string));
            resultado.Columns.Add("Cliente", typeof(string));
            resultado.Columns.Add("Importe", typeof(decimal));

            var facs = new OrquestadorFacturacion().ObtenerNCs(this.GetFechaDesde().Value, this.GetFechaHasta().Value);
            if (!Util.EvaluarResultadoOperacionSinOk(facs, "Error al obtener las notas de credito"))
            {
                // This table has no columns, unlike resultado, so a caller binding to named
                // columns sees none on failure.
                return new DataTable();
            }
            foreach (var f in facs.Valores)
            {
                // Ordinal, case-sensitive comparison: a null or differently cased origen counts as
                // non-Kiosko and is included here.
                if (f.origen != "Kiosko")
                {
                    // One ObtenerCliente call per included note that has a client id; notes
                    // without one show an empty Cliente cell.
                    cli = (f.idCliente.HasValue ? orqCli.ObtenerCliente(f.idCliente.Value).Valores : null);
                    string cod = f.TipoFactura.codigo.ToUpper();                   
                    // Fecha is stored as dd/MM/yyyy text, so the column sorts as a string. Importe
                    // is the note total as returned, with no sign change.
                    resultado.Rows.Add(string.Empty, f.fecha.ToString("dd/MM/yyyy"), f.numero, cli == null ? string.Empty : cli.razonSocial, f.total);
                }
            }

            return resultado;
        }

        /// <summary>
        /// Lists only the credit notes whose origen is exactly "Kiosko". Otherwise it matches
        /// BuildNonOriginCreditNotesReport step for step.
        /// </summary>
        private DataTable BuildOriginCreditNotesReport()
        {

            if (!this.GetFechaDesde().HasValue || !this.GetFechaHasta().HasValue)
            {
                Util.ShowWarning("Debe ingresar un rango de fechas", "Advertencia");
                return null;
            }

            //get nombre cliente
            OrquestadorClientes orqCli = new OrquestadorClientes();
            Cliente cli = null;

            //crear resultado
            DataTable resultado = new DataTable("NC");
            resultado.Columns.Add("Sucursal", typeof(string));
            resultado.Columns.Add("Fecha", typeof(string));
            resultado.Columns.Add("Numero", typeof(string));
            resultado.Columns.Add("Cliente", typeof(string));
            resultado.Columns.Add("Importe", typeof(decimal));

            var facs = new OrquestadorFacturacion().ObtenerNCs(this.GetFechaDesde().Value, this.GetFechaHasta().Value);
            if (!Util.EvaluarResultadoOperacionSinOk(facs, "Error al obtener las notas de credito"))
            {
                return new DataTable();
            }
            foreach (var f in facs.Valores)
            {
                if (f.origen == "Kiosko")
                {
                    cli = (f.idCliente.HasValue ? orqCli.ObtenerCliente(f.idCliente.Value).Valores : null);
                    string cod = f.TipoFactura.codigo.ToUpper();
                    resultado.Rows.Add(string.Empty, f.fecha.ToString("dd/MM/yyyy"), f.numero, cli == null ? string.Empty : cli.razonSocial, f.total);
                }
            }

            return resultado;
        }

        /// <summary>
        /// Lists invoices together with credit notes from ObtenerFacturasCompletasConNC, one row
        /// per document, with the type shown by name.
        /// </summary>
        private DataTable BuildInvoiceDetailReport()
        {
            if (!this.GetFechaDesde().HasValue || !this.GetFechaHasta().HasValue)
            {
                Util.ShowWarning("Debe ingresar un rango de fechas", "Advertencia");
                return null;
            }

            //crear resultado
            DataTable resultado = new DataTable("resultado");
            resultado.Columns.Add("Sucursal", typeof(string));
            resultado.Columns.Add("Fecha", typeof(string));
            resultado.Columns.Add("Tipo", typeof(string));
            resultado.Columns.Add("Numero", typeof(string));
            resultado.Columns.Add("Cliente", typeof(string));
            resultado.Columns.Add("Importe", typeof(decimal));

            var facs = new OrquestadorFacturacion().ObtenerFacturasCompletasConNC(this.GetFechaDesde().Value, this.GetFechaHasta().Value);
            if (!Util.EvaluarResultadoOperacionSinOk(facs, "Error al obtener las facturas"))
            {
                return new DataTable();
            }
            // Records whose idTipoFactura is zero or negative are dropped before any row is built.
            foreach (var f in facs.Valores.Where(f => f.idTipoFactura > 0))
            {
                string cliente = f.razonSocial;
                // Tipo is the TipoFacturaEnum member name for idTipoFactura. A number with no
                // matching member makes Enum.GetName return null for that cell.
                resultado.Rows.Add(string.Empty, f.fecha.ToString("dd/MM/yyyy"), Enum.GetName(typeof(TipoFacturaEnum), f.idTipoFactura), f.numero, cliente, f.total);
            }

            return resultado;
        }

        /// <summary>
        /// Builds one row per invoice detail line, with categoria included. Signs are chosen from
        /// codFac: codes starting with "NC" get the opposite sign to other documents.
        /// </summary>
        private DataTable BuildSalesDetailReport()
        {
            if (!this.GetFechaDesde().HasValue || !this.GetFechaHasta().HasValue)
            {
                Util.ShowWarning("Debe ingresar un rango de fechas", "Advertencia");
                return null;
            }

            DataTable resultado = new DataTable("resultado");
            resultado.Columns.Add("Sucursal", typeof(string));
            resultado.Columns.Add("Numero", typeof(string));
            resultado.Columns.Add("Fecha", typeof(string));
            resultado.Columns.Add("Tipo", typeof(string));
            resultado.Columns.Add("Cantidad", typeof(decimal));
            resultado.Columns.Add("Codigo", typeof(string));
            resultado.Columns.Add("Descripcion", typeof(string));
            resultado.Columns.Add("Categoria", typeof(string));
            resultado.Columns.Add("Descuento", typeof(decimal));
            resultado.Columns.Add("Importe", typeof(decimal));
            resultado.Columns.Add("Total", typeof(decimal));
            
            // No result check here: the returned sequence is enumerated directly.
            // BuildSalesDetailNetReport makes the same call with true as the third argument.
            var facs = new OrquestadorFacturacion().ObtenerFacturasCompletas2(this.GetFechaDesde().Value, this.GetFechaHasta().Value, false, false);
            foreach (FacturaDetalleVO d in facs)
            {
                // Matches lines carrying only a discount: zero quantity, zero total and a positive
                // discount.
                if (d.cantidad == decimal.Zero && d.total == decimal.Zero && d.descuento > decimal.Zero)
                {
                    // Discount-only row. With descuento 50, a code starting with "NC" gives
                    // Descuento 50 and Total 50; any other code, such as "FAA", gives -50 in both.
                    // Importe is 0. The "NC" suffix on the description is empty for other codes.
                    resultado.Rows.Add(string.Empty, string.Format("{0} {1}", d.codFac, d.numero), d.fecha.ToString("dd/MM/yyyy HH:mm:ss"), d.codFac, 0, string.Empty, ("Descuento (sin articulo) " + (d.codFac.StartsWith("NC") ? "NC" : string.Empty)), string.Empty, (d.codFac.StartsWith("NC")) ? d.descuento : (d.descuento * decimal.MinusOne), 0, (d.codFac.StartsWith("NC")) ? d.descuento : (d.descuento * decimal.MinusOne));
                }
                else
                {
                    // Item row. For an "NC" code, cantidad, Importe and Total are negated.
                    // Otherwise Importe is total, and Total adds importeIva only for "FAA": total
                    // 100 with importeIva 21 gives Importe 100 and Total 121. Descuento is rounded
                    // by Round2 and never negated.
                    resultado.Rows.Add(string.Empty, string.Format("{0} {1}", d.codFac, d.numero), d.fecha.ToString("dd/MM/yyyy HH:mm:ss"), d.codFac, (d.codFac.StartsWith("NC")) ? (d.cantidad * decimal.MinusOne) : d.cantidad, d.codigo, d.descripcion, d.categoria, BaseUtil.Round2(d.descuento), (d.codFac.StartsWith("NC")) ? (d.total * decimal.MinusOne) : d.total, (d.codFac.StartsWith("NC")) ? (d.total * decimal.MinusOne) : ((d.codFac == "FAA") ? d.total + d.importeIva : d.total));
                }
            }
            return resultado;
        }

        /// <summary>
        /// Same as BuildSalesDetailReport but without the Categoria column, and Total has the line
        /// discount taken off for documents that are not credit notes.
        /// </summary>
        private DataTable BuildSalesDetailNetReport()
        {
            if (!this.GetFechaDesde().HasValue || !this.GetFechaHasta().HasValue)
            {
                Util.ShowWarning("Debe ingresar un rango de fechas", "Advertencia");
                return null;
            }

            DataTable resultado = new DataTable("resultado");
            resultado.Columns.Add("Sucursal", typeof(string));
            resultado.Columns.Add("Numero", typeof(string));
            resultado.Columns.Add("Fecha", typeof(string));
            resultado.Columns.Add("Tipo", typeof(string));
            resultado.Columns.Add("Cantidad", typeof(decimal));
            resultado.Columns.Add("Codigo", typeof(string));
            resultado.Columns.Add("Descripcion", typeof(string));
            resultado.Columns.Add("Descuento", typeof(decimal));
            resultado.Columns.Add("Importe", typeof(decimal));
            resultado.Columns.Add("Total", typeof(decimal));

            // Differs from the gross report only in the true third argument.
            var facs = new OrquestadorFacturacion().ObtenerFacturasCompletas2(this.GetFechaDesde().Value, this.GetFechaHasta().Value, true, false);
            foreach (FacturaDetalleVO d in facs)
            {
                if (d.cantidad == decimal.Zero && d.total == decimal.Zero && d.descuento > decimal.Zero)
                {
                    // Discount-only row, built like the gross report minus the Categoria value.
                    // The order of values must follow the ten columns above.
                    resultado.Rows.Add(string.Empty, string.Format("{0} {1}", d.codFac, d.numero), d.fecha.ToString("dd/MM/yyyy HH:mm:ss"), d.codFac, 0, string.Empty, ("Descuento (sin articulo) " + (d.codFac.StartsWith("NC") ? "NC" : string.Empty)), (d.codFac.StartsWith("NC")) ? d.descuento : (d.descuento * decimal.MinusOne), 0, (d.codFac.StartsWith("NC")) ? d.descuento : (d.descuento * decimal.MinusOne));
                }
                else
                {
                    // Example of Total: "FAA" with total 100, importeIva 21 and descuento 10 gives
                    // 111. Another non-NC code with total 100 and descuento 10 gives 90. An "NC"
                    // code with total 100 gives -100, with no discount taken off. Total uses the
                    // unrounded descuento, while the Descuento column shows the rounded one.
                    resultado.Rows.Add(string.Empty, string.Format("{0} {1}", d.codFac, d.numero), d.fecha.ToString("dd/MM/yyyy HH:mm:ss"), d.codFac, (d.codFac.StartsWith("NC")) ? (d.cantidad * decimal.MinusOne) : d.cantidad, d.codigo, d.descripcion, BaseUtil.Round2(d.descuento), (d.codFac.StartsWith("NC")) ? (d.total * decimal.MinusOne) : d.total, (d.codFac.StartsWith("NC")) ? (d.total * decimal.MinusOne) : ((d.codFac == "FAA") ? d.total + d.importeIva - d.descuento : d.total - d.descuento));
                }
            }
            return resultado;
        }

        /// <summary>
        /// One row per element from ObtenerTicketsPromedio, showing the day, the count and the
        /// average ticket.
        /// </summary>
        private DataTable BuildAverageTicketReport()
        {
            if (!this.GetFechaDesde().HasValue || !this.GetFechaHasta().HasValue)
            {
                Util.ShowWarning("Debe ingresar un rango de fechas", "Advertencia");
                return null;
            }

            //crear resultado
            DataTable resultado = new DataTable("resultado");
            resultado.Columns.Add("Fecha", typeof(string));
            resultado.Columns.Add("Cantidad", typeof(string));
            // All three columns are string-typed, so Cantidad and the Round2 ticket average are
            // stored as text and sort as text.
            resultado.Columns.Add("TicketPromedio", typeof(string));

            var ventas = new OrquestadorFacturacion().ObtenerTicketsPromedio(this.GetFechaDesde().Value, this.GetFechaHasta().Value);
            foreach (var v in ventas)
            {
                // No result check: the returned sequence is enumerated as is.
                resultado.Rows.Add(v.FechaDate.ToString("dd/MM/yyyy"), v.Cantidad, BaseUtil.Round2(v.TicketPromedio));
            }

            return resultado;
        }

        /// <summary>
        /// Lists credit notes in the range through ObtenerNotasCreditosByCliente, optionally
        /// narrowed by the client selected in FilterComboBox.
        /// </summary>
        private DataTable BuildCreditNotesByClientReport()
        {
            if (!this.GetFechaDesde().HasValue || !this.GetFechaHasta().HasValue)
            {
                Util.ShowWarning("Debe ingresar un rango de fechas", "Advertencia");
                return null;
            }

            try
            {

                //crear resultado
                DataTable resultado = new DataTable("reporteVentasTotales");
                OrquestadorClientes orqCli = new OrquestadorClientes();
                resultado.Columns.Add("Sucursal", typeof(string));
                resultado.Columns.Add("Fecha", typeof(string));
                resultado.Columns.Add("Numero", typeof(string));
                resultado.Columns.Add("Cliente", typeof(string));
                resultado.Columns.Add("Total", typeof(decimal));

                string cliente = "";
                // If the selected item is not a Cliente, the as cast yields null, and null is
                // passed instead of a client id.
                Cliente c = this.FilterComboBox.SelectedItem as Cliente;
                var res = new OrquestadorFacturacion().ObtenerNotasCreditosByCliente(this.GetFechaDesde().Value, this.GetFechaHasta().Value, c == null ? (int?)null : c.id);
                if (!Util.EvaluarResultadoOperacionSinOk(res, "Error al obtener el reporte de notas de credito"))
                {
                    return new DataTable();
                }
                foreach (var n in res.Valores)
                {

                    // A note without a client id gets an empty Cliente cell with no lookup.
                    if (n.idCliente == null)
                    { cliente = string.Empty; }
                    else
                    {
                        Cliente cli = n.idCliente == null ? null : orqCli.ObtenerCliente(n.idCliente.Value).Valores;
                        if (cli == null)
                        { cliente = string.Empty; }
                        else
                        {
                            // The display name falls back to nombre when razonSocial is null or
                            // empty.
                            cliente = string.IsNullOrEmpty(cli.razonSocial) ? cli.nombre : cli.razonSocial;
                        }
                    }

                    // ToShortDateString follows the current culture, unlike the fixed dd/MM/yyyy
                    // format used by the other reports.
                    resultado.Rows.Add(string.Empty, n.fecha.ToShortDateString(), n.numero, cliente, n.total);
                }

                return resultado;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Same shape as BuildCreditNotesByClientReport, filtered by a Usuario selected in
        /// FilterComboBox and showing the user behind each note.
        /// </summary>
        private DataTable BuildCreditNotesByUserReport()
        {
            if (!this.GetFechaDesde().HasValue || !this.GetFechaHasta().HasValue)
            {
                Util.ShowWarning("Debe ingresar un rango de fechas", "Advertencia");
                return null;
            }

            try
            {
                //crear resultado
                DataTable resultado = new DataTable("reporteVentasTotales");
                OrquestadorUsuarios orqCli = new OrquestadorUsuarios();
                resultado.Columns.Add("Sucursal", typeof(string));
                resultado.Columns.Add("Fecha", typeof(string));
                resultado.Columns.Add("Numero", typeof(string));
                resultado.Columns.Add("Usuario", typeof(string));
                resultado.Columns.Add("Total", typeof(decimal));

                string usuario = "";
                Usuario u = this.FilterComboBox.SelectedItem as Usuario;
                var res = new OrquestadorFacturacion().ObtenerNotasCreditosByUsuario(this.GetFechaDesde().Value, this.GetFechaHasta().Value, u == null ? (int?)null : u.id);
                if (!Util.EvaluarResultadoOperacionSinOk(res, "Error al obtener el reporte de notas de credito"))
                {
                    return new DataTable();
                }
                foreach (var n in res.Valores)
                {

                    // idUsuario 0 is treated as having no user and gets an empty Usuario cell.
                    if (n.idUsuario == 0)
                    { usuario = string.Empty; }
                    else
                    {
                        // One ObtenerUsuario call per note with a nonzero user id.
                        Usuario un = new OrquestadorUsuarios().ObtenerUsuario(n.idUsuario).Valores;
                        if (un == null)
                        { usuario = string.Empty; }
                        else
                        {
                            // Falls back to nombreUsuario when nombre is null or empty.
                            usuario = string.IsNullOrEmpty(un.nombre) ? un.nombreUsuario : un.nombre;
                        }
                    }

                    resultado.Rows.Add(string.Empty, n.fecha.ToShortDateString(), n.numero, usuario, n.total);
                }

                return resultado;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// The Codigo column is filled from v.Nombre.
        /// </summary>
        public DataTable BuildDetailedSalesCostReport()
        {
            // Public, but it applies the same date-range check as the private builders.
            if (!this.GetFechaDesde().HasValue || !this.GetFechaHasta().HasValue)
            {
                Util.ShowWarning("Debe ingresar un rango de fechas", "Advertencia");
                return null;
            }

            DataTable resultado = new DataTable("resultado");
            OrquestadorUsuarios orqCli = new OrquestadorUsuarios();
            resultado.Columns.Add("Sucursal", typeof(string));
            resultado.Columns.Add("Fecha", typeof(string));
            resultado.Columns.Add("Cantidad", typeof(decimal));
            resultado.Columns.Add("Codigo", typeof(string));
            resultado.Columns.Add("Descripcion", typeof(string));
            resultado.Columns.Add("Costo", typeof(decimal));
            resultado.Columns.Add("Precio", typeof(decimal));
            resultado.Columns.Add("Descuento", typeof(decimal));
            resultado.Columns.Add("Total", typeof(decimal));


            // Not checked with EvaluarResultadoOperacionSinOk: each returned element becomes one
            // row.
            var resVenta = new OrquestadorFacturacion().ObtenerVentasDetalladasCosto(this.GetFechaDesde().Value, this.GetFechaHasta().Value);
            foreach (var v in resVenta)
            {
                // v.Fecha goes into the string Fecha column as given, without the dd/MM/yyyy
                // formatting used elsewhere.
                resultado.Rows.Add(string.Empty, v.Fecha, v.Cantidad, v.Nombre, v.Descripcion, v.costo, v.precio, v.descuento, v.total);
            }
            return resultado;

        }

        /// <summary>
        /// Average sales per day, rounded to 2 decimals.
        /// </summary>
        public DataTable BuildAverageDailySalesReport()
        {
            if (!this.GetFechaDesde().HasValue || !this.GetFechaHasta().HasValue)
            {
                Util.ShowWarning("Debe ingresar un rango de fechas", "Advertencia");
                return null;
            }

            DataTable resultado = new DataTable("resultado");
            OrquestadorUsuarios orqCli = new OrquestadorUsuarios();
            resultado.Columns.Add("Sucursal", typeof(string));
            resultado.Columns.Add("Fecha", typeof(string));
            resultado.Columns.Add("Importe", typeof(decimal));

            // The result is checked. On failure the caller gets a column-less table, while missing
            // dates give null.
            var vp = new OrquestadorFacturacion().ObtenerVentasPromedio(this.GetFechaDesde().Value, this.GetFechaHasta().Value);
            if (!Util.EvaluarResultadoOperacionSinOk(vp, "Error al obtener las ventas promedio"))
            {
                return new DataTable();
            }
            foreach (VentasVO v in vp.Valores)
            {
                // Math.Round with no mode rounds midpoints to even: 2.345 becomes 2.34 and 2.355
                // becomes 2.36.
                resultado.Rows.Add(string.Empty, v.Dia, Math.Round(v.Importe, 2));
            }
            return resultado;
        }

        /// <summary>
        /// Same as BuildAverageDailySalesReport, but fetches ObtenerVentasPromedioUnidades and
        /// fills the Importe column with average units rather than money.
        /// </summary>
        public DataTable BuildAverageDailyUnitsReport()
        {
            if (!this.GetFechaDesde().HasValue || !this.GetFechaHasta().HasValue)
            {
                Util.ShowWarning("Debe ingresar un rango de fechas", "Advertencia");
                return null;
            }

            DataTable resultado = new DataTable("resultado");
            OrquestadorUsuarios orqCli = new OrquestadorUsuarios();
            resultado.Columns.Add("Sucursal", typeof(string));
            resultado.Columns.Add("Fecha", typeof(string));
            resultado.Columns.Add("Importe", typeof(decimal));

            var vp = new OrquestadorFacturacion().ObtenerVentasPromedioUnidades(this.GetFechaDesde().Value, this.GetFechaHasta().Value);
            if (!Util.EvaluarResultadoOperacionSinOk(vp, "Error al obtener las ventas promedio"))
            {
                return new DataTable();
            }
            foreach (VentasVO v in vp.Valores)
            {
                // Unidades uses the same midpoint-to-even rounding to 2 decimals.
                resultado.Rows.Add(string.Empty, v.Dia, Math.Round(v.Unidades, 2));
            }
            return resultado;
        }

        /// <summary>
        /// No date check: ObtenerVentasMensual takes no range, and each returned month becomes one
        /// row with an unrounded Importe.
        /// </summary>
        private DataTable BuildMonthlySalesReport()
        {
            DataTable resultado = new DataTable("resultado");
            OrquestadorUsuarios orqCli = new OrquestadorUsuarios();
            resultado.Columns.Add("Sucursal", typeof(string));
            resultado.Columns.Add("Mes", typeof(string));
            resultado.Columns.Add("Importe", typeof(decimal));

            var vp = new OrquestadorFacturacion().ObtenerVentasMensual();
            if (!Util.EvaluarResultadoOperacionSinOk(vp, "Error al obtener las ventas mensuales"))
            {
                return new DataTable();
            }
            foreach (VentasVO v in vp.Valores)
            {
                resultado.Rows.Add(string.Empty, v.Fecha, v.Importe);
            }

            return resultado;
        }

        /// <summary>
        /// Builds one row per year and month found in either ObtenerGananciaMensual(false) or
        /// ObtenerGananciaMensual(true), summing each list's Importe and ImporteIva for that month.
        /// </summary>
        private DataTable BuildMonthlyProfitReport()
        {
            OrquestadorFacturacion orq = new OrquestadorFacturacion();

            DataTable resultado = new DataTable("reporteGMensual");
            OrquestadorUsuarios orqCli = new OrquestadorUsuarios();
            resultado.Columns.Add("Mes", typeof(string));
            resultado.Columns.Add("Ganancia Facturada", typeof(decimal));
            resultado.Columns.Add("Debito Fiscal", typeof(decimal));
            resultado.Columns.Add("Ganancia Neta", typeof(decimal));

            var lstGActual = orq.ObtenerGananciaMensual(false);
            var lstGCompleta = orq.ObtenerGananciaMensual(true);

            // Years and months are collected from both lists, so a month present in only one list
            // still gets a row, with zeros for the missing sums.
            foreach (var año in lstGActual.Union(lstGCompleta).Select(g => g.Anio).Distinct())
            {
                foreach (var mes in lstGActual.Union(lstGCompleta).Where(g => g.Anio == año).Select(g => g.Mes).Distinct())
                {
                    var gActuales = lstGActual.Where(g => g.Mes == mes && g.Anio == año);
                    var gCompletas = lstGCompleta.Where(g => g.Mes == mes && g.Anio == año);

                    var GMes = gActuales != null && gActuales.Count() > 0 ? gActuales.Sum(g => g.Importe) : 0;
                    // GAFIP is the true-list Importe minus the false-list ImporteIva, or 0 when
                    // the true list has nothing for the month. Example: false list Importe 1000,
                    // ImporteIva 100; true list Importe 1500, ImporteIva 210. GAFIP = 1500 - 100 =
                    // 1400, then GMes = 1000 + 1400 = 2400.
                    decimal GAFIP = gCompletas != null && gCompletas.Count() > 0 ? gCompletas.Sum(g => g.Importe) - (gActuales != null && gActuales.Count() > 0 ? gActuales.Sum(g => g.ImporteIva) : 0) : 0;
                    GMes = GMes + GAFIP;


                    var iActuales = lstGActual.Where(g => g.Mes == mes && g.Anio == año);
                    var iCompletas = lstGCompleta.Where(g => g.Mes == mes && g.Anio == año);

                    var iMes = iActuales != null && iActuales.Count() > 0 ? iActuales.Sum(g => g.ImporteIva) : 0;
                    // Continuing the example: iMes starts at 100, iAFIP = 210 - 100 = 110, then
                    // iMes = 210.
                    decimal iAFIP = iCompletas != null && iCompletas.Count() > 0 ? iCompletas.Sum(g => g.ImporteIva) - (iActuales != null && iActuales.Count() > 0 ? iActuales.Sum(g => g.ImporteIva) : 0) : 0;
                    iMes = iMes + iAFIP;


                    // Example row: Ganancia Facturada 2400 - 210 = 2190, Debito Fiscal 1400 - 110
                    // = 1290, Ganancia Neta 2400 - 210 - 1400 + 110 = 900. Ganancia Neta always
                    // reduces to the false list's Importe minus its ImporteIva.
                    resultado.Rows.Add(string.Format("{0}/{1}", año, mes), (GMes - iMes), GAFIP - iAFIP, GMes - iMes - GAFIP + iAFIP);
                }
            }


            return resultado;
        }

        /// <summary>
        /// Lists perceptions on invoices, one row per record from ObtenerPercepcionesFacturas.
        /// </summary>
        private DataTable BuildPerceptionsReport()
        {
            OrquestadorPercepciones orq = new OrquestadorPercepciones();

            //crear resultado
            DataTable resultado = new DataTable("resultado");
            resultado.Columns.Add("Fecha", typeof(string));
            resultado.Columns.Add("Numero", typeof(string));
            resultado.Columns.Add("Nombre", typeof(string));
            resultado.Columns.Add("Cliente", typeof(string));
            resultado.Columns.Add("CUIT cliente", typeof(string));
            resultado.Columns.Add("Monto", typeof(decimal));

            // No date check: both bounds are passed as nullable values, so either may be null, and
            // the third argument is null.
            var facs = orq.ObtenerPercepcionesFacturas(this.GetFechaDesde(), this.GetFechaHasta(), null);
            foreach (var f in facs)
            {
                resultado.Rows.Add(f.fecha.ToString("dd/MM/yyyy"), f.numero, f.nombre, f.razonSocial, f.cuit, f.monto);
            }

            return resultado;
        }
    }
}
