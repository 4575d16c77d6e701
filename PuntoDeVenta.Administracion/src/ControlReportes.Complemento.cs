/*
 * Builds DataTables for the reports screen: customer lists, debtors by days since their last
 * payment, and card sales in the chosen date range, grouped by card, by day and card, or by card
 * and instalments. Each builder asks an orchestrator for the data and adds one row per customer or
 * group, leaving the "#" column empty. When the query fails, or no date is given, it returns null
 * after the message is shown. The card builders share ObtenerFacturasConTarjeta for the query and
 * ImporteTarjeta for the amount.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Controls;
using BaseLibrary;
using ElleVex.Entities;
using ElleVex.Entities.ValueObjects;
using ElleVex.Modelo;
using Wpf.Library;

namespace PuntoDeVenta
{
    /// <summary>
    /// The report builders and members that BuildReport(bool) names and no other ControlReportes
    /// file holds.
    /// </summary>
    public sealed partial class ControlReportes : UserControl, IPopupChild, IProgressControl
    {
        bool showDetails;

        private sealed partial class DelegateCache
        {
            /// <summary>
            /// Which columns of the per-branch stock tables are summed: every branch column, not
            /// the product columns nor Total (added last by the caller).
            /// </summary>
            internal static class ColumnPredicates
            {
                /// <summary>
                /// Only the three named columns are excluded, so any other column counts as a
                /// branch. For example, Codigo, Descripcion, Centro, Norte and Total give Centro
                /// and Norte.
                /// </summary>
                internal static bool IncludeBranchColumn(string columna)
                {
                    return columna != "Codigo" && columna != "Descripcion" && columna != "Total";
                }

                /// <summary>
                /// Also leaves out Año and Temporada, so a supplier table with those columns sums
                /// only the remaining ones.
                /// </summary>
                internal static bool IncludeSupplierColumn(string columna)
                {
                    return IncludeBranchColumn(columna) && columna != "Año" && columna != "Temporada";
                }
            }
        }

        /// <summary>
        /// Both customer tables run the same query with an empty filter. On failure
        /// EvaluarResultadoOperacionSinOk shows the message and null is returned instead of a
        /// partial table.
        /// </summary>
        private DataTable BuildClientesTable()
        {
            var dt = new DataTable("Clientes");
            dt.Columns.Add("#", typeof(string));
            dt.Columns.Add("Razón social", typeof(string));
            dt.Columns.Add("CUIT", typeof(string));
            dt.Columns.Add("Teléfono", typeof(string));
            dt.Columns.Add("Email", typeof(string));

            var op = new OrquestadorClientes().ObtenerClientes(string.Empty);
            if (!Util.EvaluarResultadoOperacionSinOk(op, "Error al obtener los clientes"))
            {
                return null;
            }

            foreach (var cliente in op.Valores)
            {
                dt.Rows.Add(string.Empty, cliente.razonSocial, cliente.cuit, cliente.telefono, cliente.email);
            }

            return dt;
        }

        /// <summary>
        /// Same customers and query as the short list, with address, contact and note columns
        /// added.
        /// </summary>
        private DataTable BuildClientesDetalleTable()
        {
            var dt = new DataTable("Clientes");
            dt.Columns.Add("#", typeof(string));
            dt.Columns.Add("Razón social", typeof(string));
            dt.Columns.Add("CUIT", typeof(string));
            dt.Columns.Add("Dirección", typeof(string));
            dt.Columns.Add("Localidad", typeof(string));
            dt.Columns.Add("Código postal", typeof(string));
            dt.Columns.Add("Teléfono", typeof(string));
            dt.Columns.Add("Email", typeof(string));
            dt.Columns.Add("Contacto", typeof(string));
            dt.Columns.Add("Observación", typeof(string));

            var op = new OrquestadorClientes().ObtenerClientes(string.Empty);
            if (!Util.EvaluarResultadoOperacionSinOk(op, "Error al obtener los clientes"))
            {
                return null;
            }

            foreach (var cliente in op.Valores)
            {
                dt.Rows.Add(string.Empty, cliente.razonSocial, cliente.cuit, cliente.direccion, cliente.localidad, cliente.codigoPostal,
                    cliente.telefono, cliente.email, cliente.contacto, cliente.observacion);
            }

            return dt;
        }

        /// <summary>
        /// Customers with a current-account debt whose last payment is more than the given days
        /// old; 0 lists every debtor.
        /// </summary>
        private DataTable BuildClientesPorDiasTable(int dias)
        {
            var dt = new DataTable("Deudas");
            dt.Columns.Add("#", typeof(string));
            dt.Columns.Add("Cliente", typeof(string));
            dt.Columns.Add("Monto", typeof(decimal));
            dt.Columns.Add("Telefono", typeof(string));
            dt.Columns.Add("Días Desde Último Pago", typeof(int));

            // Keeps debts at least dias days old. With dias 30, a debt last paid 30 days ago is
            // kept and one paid 29 days ago is not; with 0, every non-negative count passes.
            foreach (DeudaVO deuda in new OrquestadorCtaCte().ListarDeudaClientes().Where(d => d.DíasDesdeUltimoPago >= dias))
            {
                dt.Rows.Add(string.Empty, deuda.RazonSocial, deuda.Monto, deuda.Telefono, deuda.DíasDesdeUltimoPago);
            }

            return dt;
        }

        private List<FacturaVO> ObtenerFacturasConTarjeta()
        {
            // At least one end of the range is needed. A missing end is passed to the query as
            // null.
            if (GetFechaDesde() == null && GetFechaHasta() == null)
            {
                Util.ShowWarning("Debe ingresar al menos una fecha del rango de fechas para realizar la busqueda", "No se ha ingresado ninguna fecha");
                return null;
            }

            var op = new OrquestadorFacturacion().ObtenerFacturasConTarjeta(GetFechaDesde(), GetFechaHasta(), GetIncludeFlag());
            if (!Util.EvaluarResultadoOperacionSinOk(op, "Error al obtener las facturas con tarjeta"))
            {
                return null;
            }

            return op.Valores;
        }

        /// <summary>
        /// Uses the amount paid with the card unless it is 0, and then falls back to the till
        /// total. For example, TotalTipoPago 0 with TotalCaja 1500 gives 1500, while TotalTipoPago
        /// 800 gives 800. Facturado sums total separately, so the two columns can differ.
        /// </summary>
        private static decimal ImporteTarjeta(FacturaVO factura)
        {
            return factura.TotalTipoPago == 0 ? factura.TotalCaja : factura.TotalTipoPago;
        }

        private DataTable BuildTarjetaTotalesReport()
        {
            var facturas = ObtenerFacturasConTarjeta();
            if (facturas == null)
            {
                return null;
            }

            var dt = new DataTable("Tarjetas");
            dt.Columns.Add("#", typeof(string));
            dt.Columns.Add("Tarjeta", typeof(string));
            dt.Columns.Add("Operaciones", typeof(int));
            dt.Columns.Add("Importe", typeof(decimal));
            dt.Columns.Add("Facturado", typeof(decimal));

            // One row per card, in card order. Operaciones counts invoices, Importe sums
            // ImporteTarjeta and Facturado sums the invoice totals.
            foreach (var grupo in facturas.GroupBy(f => f.Tarjeta).OrderBy(g => g.Key))
            {
                dt.Rows.Add(string.Empty, grupo.Key, grupo.Count(), grupo.Sum(f => ImporteTarjeta(f)), grupo.Sum(f => f.total));
            }

            return dt;
        }

        private DataTable BuildTarjetaResumenReport()
        {
            var facturas = ObtenerFacturasConTarjeta();
            if (facturas == null)
            {
                return null;
            }

            var dt = new DataTable("Tarjetas");
            dt.Columns.Add("#", typeof(string));
            dt.Columns.Add("Fecha", typeof(string));
            dt.Columns.Add("Tarjeta", typeof(string));
            dt.Columns.Add("Importe", typeof(decimal));
            dt.Columns.Add("Facturado", typeof(decimal));

            // Grouping on the date part puts all of a day's sales of one card in one row, ordered
            // by day and then card. The day is stored as text formatted with
            // BaseUtil.FormatoFechaSinHora.
            foreach (var grupo in facturas.GroupBy(f => new { f.fecha.Date, f.Tarjeta }).OrderBy(g => g.Key.Date).ThenBy(g => g.Key.Tarjeta))
            {
                dt.Rows.Add(string.Empty, grupo.Key.Date.ToString(BaseUtil.FormatoFechaSinHora), grupo.Key.Tarjeta, grupo.Sum(f => ImporteTarjeta(f)), grupo.Sum(f => f.total));
            }

            return dt;
        }

        private DataTable BuildTarjetaCuotasReport()
        {
            var facturas = ObtenerFacturasConTarjeta();
            if (facturas == null)
            {
                return null;
            }

            var dt = new DataTable("Tarjetas");
            dt.Columns.Add("#", typeof(string));
            dt.Columns.Add("Tarjeta", typeof(string));
            dt.Columns.Add("Cuotas", typeof(string));
            dt.Columns.Add("Operaciones", typeof(int));
            dt.Columns.Add("Importe", typeof(decimal));

            // One row per card and number of instalments, ordered by card and then by instalments;
            // Operaciones counts the invoices of each pair.
            foreach (var grupo in facturas.GroupBy(f => new { f.Tarjeta, f.cantidadCuotas }).OrderBy(g => g.Key.Tarjeta).ThenBy(g => g.Key.cantidadCuotas))
            {
                dt.Rows.Add(string.Empty, grupo.Key.Tarjeta, grupo.Key.cantidadCuotas, grupo.Count(), grupo.Sum(f => ImporteTarjeta(f)));
            }

            return dt;
        }
    }
}
