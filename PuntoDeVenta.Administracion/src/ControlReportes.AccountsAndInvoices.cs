/*
 * Builds the DataTables for the account, supplier, card-payment, purchase and sales reports of
 * ControlReportes. Each method reads the date range from GetFechaDesde and GetFechaHasta, which
 * return nullable dates, and some also read the selected client or supplier through
 * GetSelectedItem(null). It then calls one orchestrator query and, where the query returns a
 * result wrapper, checks it with Util.EvaluarResultadoOperacionSinOk. Each returned item is copied
 * into one row whose values follow the order of the Columns.Add calls. Missing dates or a rejected
 * result end the method early: most methods return null, but CardCommissionsReport,
 * PurchaseInvoiceDetailsReport and SalesCreditNotesReport return an empty DataTable instead.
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
    /// Interaction logic for ControlReportes.xaml
    /// </summary>
    public sealed partial class ControlReportes : UserControl, IPopupChild, IProgressControl
    {
        /// <summary>
        /// Builds the client ledger report. It filters by the selected client when one is chosen
        /// and does not check the dates first.
        /// </summary>
        private DataTable ClientAccountReport()
        {
            DataTable dt = new DataTable("Ventas por Cliente");
            OrquestadorUsuarios ousu = new OrquestadorUsuarios();
            // The order of these Columns.Add calls fixes the position of each value in the object
            // array given to Rows.Add below. Adding or reordering a column means changing that
            // array in step, or values land in the wrong column or fail type conversion.
            dt.Columns.Add("Fecha", typeof(string));
            dt.Columns.Add("Cliente", typeof(string));
            dt.Columns.Add("Descripción", typeof(string));
            dt.Columns.Add("Importe", typeof(decimal));
            dt.Columns.Add("Saldo", typeof(string));
            dt.Columns.Add("Saldo Anterior", typeof(string));

            // With no client selected, idCliente is null and the query is not limited to one
            // client.
            Cliente cli = GetSelectedItem(null) as Cliente;
            // Wrapping cli.id in new int? gives both branches of the conditional the type int?, so
            // the null branch compiles. Example: a client with id 7 gives 7, and no selection
            // gives null.
            int? idCliente = cli == null ? null : new int?(cli.id);

            // The dates go to the query as they are and may be null, because this report does not
            // require them. How an open bound is treated is decided inside ObtenerCtaCteClientes.
            ResultadoOperacionGenerica<List<CtaCte>> ret = new OrquestadorCtaCte().ObtenerCtaCteClientes(GetFechaDesde(), GetFechaHasta(), idCliente);
            // On failure the method returns null instead of an empty table, so callers must handle
            // null.
            if (!Util.EvaluarResultadoOperacionSinOk(ret, "No se pudieron recuperar las Ventas por Cliente"))
            {
                return null;
            }
            // One row is added per ledger entry, in the order the query returns them. No sorting
            // or totals are added here.
            foreach (CtaCte item in ret.Valores)
            {
                // The client shows business name, falls back to plain name when that is null or
                // empty, and is empty when there is no client. Saldo and Saldo Anterior go into
                // string columns, so they are stored as text.
                dt.Rows.Add(new object[]{   item.fecha.ToShortDateString(), 
                                            item.Cliente == null ? string.Empty : string.IsNullOrEmpty(item.Cliente.razonSocial) ? item.Cliente.nombre : item.Cliente.razonSocial, 
                                            item.descripcion,
                                            item.importe,
                                            item.saldo,
                                            item.saldoAnterior});
            }

            return dt;
        }
        /// <summary>
        /// Builds the supplier returns report. The query returns a plain sequence that is iterated
        /// directly, with no result wrapper to evaluate and no failure message.
        /// </summary>
        private DataTable SupplierReturnsReport()
        {
            DataTable dt = new DataTable("Devoluciones Proveedor");
            OrquestadorUsuarios ousu = new OrquestadorUsuarios();
            dt.Columns.Add("Fecha", typeof(string));
            dt.Columns.Add("Razón Social", typeof(string));
            dt.Columns.Add("Descripción", typeof(string));
            dt.Columns.Add("Cantidad", typeof(decimal));
            dt.Columns.Add("Importe", typeof(decimal));

            // The as cast yields null when the selected item is not a Proveedor. In that case
            // idProv is null and the query is not limited to one supplier.
            Proveedor prov = GetSelectedItem(null) as Proveedor;
            int? idProv = prov == null ? null : new int?(prov.id);

            foreach (var item in new OrquestadorStock().ObtenerDevolucionesProveedor(GetFechaDesde(), GetFechaHasta(), idProv))
            {
                // Dates use the shared BaseUtil format, while the ledgers use the culture short
                // date.
                dt.Rows.Add(new object[]{   item.FechaDate.ToString(BaseUtil.FormatoFecha),
                                            item.Nombre,
                                            item.Descripcion,
                                            item.Cantidad,
                                            item.Importe});
            }

            return dt;
        }
        /// <summary>
        /// Builds the report of supplier returns recorded as delivery notes. Unlike the other
        /// supplier reports, it filters by business name instead of id.
        /// </summary>
        private DataTable SupplierDeliveryNotesReturnsReport()
        {
            DataTable dt = new DataTable("Devoluciones Proveedor 2");
            OrquestadorUsuarios ousu = new OrquestadorUsuarios();
            dt.Columns.Add("Fecha", typeof(string));
            dt.Columns.Add("N° Comprobante", typeof(string));
            dt.Columns.Add("Razón Social", typeof(string));
            dt.Columns.Add("Descripción", typeof(string));
            dt.Columns.Add("Cantidad", typeof(decimal));
            dt.Columns.Add("Importe", typeof(decimal));

            Proveedor prov = GetSelectedItem(null) as Proveedor;
            // This query filters by supplier business name rather than by id. A supplier with no
            // razonSocial gives null, the same as no selection, as does "(Todos los proveedores)" (id 0).
            string razonSocial = prov == null || prov.id == 0 ? null : prov.razonSocial;

            // The dates are passed unchecked, possibly null, in the same way as in the other
            // supplier returns report.
            foreach (var item in new OrquestadorStock().ObtenerRemitosDevolucionesProveedor(GetFechaDesde(), GetFechaHasta(), razonSocial))
            {
                // The delivery note number is prefixed with "Remito: ". For example, numero 123
                // shows as "Remito: 123" in the N° Comprobante column.
                dt.Rows.Add(new object[]{   item.FechaDate.ToString(BaseUtil.FormatoFecha),
                                            "Remito: " + item.numero,
                                            item.Nombre,
                                            item.Descripcion,
                                            item.Cantidad,
                                            item.Importe});
            }

            return dt;
        }
        /// <summary>
        /// Builds the supplier ledger report. It follows the client ledger, filters by the selected
        /// supplier's id, and adds a voucher-number column.
        /// </summary>
        private DataTable SupplierAccountReport()
        {
            DataTable dt = new DataTable("Cuenta Corriente Proveedor");
            OrquestadorUsuarios ousu = new OrquestadorUsuarios();
            dt.Columns.Add("Fecha", typeof(string));
            dt.Columns.Add("Razón Social", typeof(string));
            dt.Columns.Add("Descripción", typeof(string));
            dt.Columns.Add("N° Comprobante", typeof(string));
            dt.Columns.Add("Importe", typeof(decimal));
            dt.Columns.Add("Saldo", typeof(string));
            dt.Columns.Add("Saldo Anterior", typeof(string));

            Proveedor prov = GetSelectedItem(null) as Proveedor;
            int? idProv = prov == null ? null : new int?(prov.id);

            // As in the client ledger, the dates are passed unchecked and a null idProv means all
            // suppliers.
            ResultadoOperacionGenerica<List<CtaCteProveedor>> ret = new OrquestadorCtaCte().ObtenerCtaCteProveedores(GetFechaDesde(), GetFechaHasta(), idProv);
            // A rejected result returns null, the same contract as ClientAccountReport, so the
            // caller must handle null.
            if (!Util.EvaluarResultadoOperacionSinOk(ret, "No se pudieron recuperar las Cuenta Corriente por Proveedor"))
            {
                return null;
            }
            foreach (CtaCteProveedor item in ret.Valores)
            {
                // Same name fallback as the client ledger. The voucher number is empty when the
                // entry has no purchase invoice.
                dt.Rows.Add(new object[]{   item.fecha.ToShortDateString(), 
                                            item.Proveedor == null ? string.Empty : string.IsNullOrEmpty(item.Proveedor.razonSocial) ? item.Proveedor.nombre : item.Proveedor.razonSocial, 
                                            item.descripcion,
                                            item.FacturaCompra == null ? string.Empty : item.FacturaCompra.numero,
                                            item.importe,
                                            item.saldo,
                                            item.saldoAnterior});
            }

            return dt;
        }
        /// <summary>
        /// Builds the card collections report from ObtenerTotalComprobantesCobrados. Unlike the
        /// ledgers, it requires both dates.
        /// </summary>
        private DataTable CardCollectionsReport()
        {
            // Both dates are required because .Value is read on each one when the filter object is
            // built below. Without this check, an empty picker would throw
            // InvalidOperationException there.
            if (!GetFechaDesde().HasValue || !GetFechaHasta().HasValue)
            {
                Util.ShowWarning("Rango de Fechas", "Por favor ingrese ambas Fechas");
                return null;
            }

            DataTable dt = new DataTable("Gestion Cobro");
            OrquestadorUsuarios ousu = new OrquestadorUsuarios();
            dt.Columns.Add("Criterios Aplicados", typeof(string));
            dt.Columns.Add("Fecha", typeof(string));
            dt.Columns.Add("Tarjeta", typeof(string));
            dt.Columns.Add("Importe", typeof(decimal));

            // Only the date range is set on this filter object.
            RecaudoTarjetaVO r = new RecaudoTarjetaVO 
            { 
                FechaDesde = GetFechaDesde().Value, 
                FechaHasta = GetFechaHasta().Value 
            };

            // The query takes the filter object rather than separate date arguments. Its result is
            // a list of the same value-object type, one item per row.
            ResultadoOperacionGenerica<List<RecaudoTarjetaVO>> ret = new OrquestadorPagos().ObtenerTotalComprobantesCobrados(r);
            if (!Util.EvaluarResultadoOperacionSinOk(ret, "No se pudieron recuperar los comprobantes pagados"))
            {
                return null;
            }
            // Each item becomes one row. A missing Tarjeta leaves the card name empty instead of
            // throwing.
            foreach (RecaudoTarjetaVO item in ret.Valores)
            {
                // Criterios Aplicados is left empty in each row.
                dt.Rows.Add(new object[] {  string.Empty, 
                                            item.FechaFormateada, 
                                            item.Tarjeta == null ? string.Empty : item.Tarjeta.nombre, 
                                            item.Monto});
            }
            return dt;
        }
        /// <summary>
        /// Builds the receivables report of payments by card, including the surcharge and the net
        /// amount of each one.
        /// </summary>
        private DataTable ReceivablesReport()
        {
            // Both dates are needed for the same reason as in CardCollectionsReport: .Value is
            // read when the filter is built.
            if (!GetFechaDesde().HasValue || !GetFechaHasta().HasValue)
            {
                Util.ShowWarning("Rango de Fechas", "Por favor ingrese ambas Fechas");
                return null;
            }

            DataTable dt = new DataTable("Gestion Cobrar");
            OrquestadorUsuarios ousu = new OrquestadorUsuarios();
            dt.Columns.Add("Criterios Aplicados", typeof(string));
            dt.Columns.Add("Fecha", typeof(string));
            dt.Columns.Add("N° Comprobante", typeof(string));
            dt.Columns.Add("Tarjeta", typeof(string));
            dt.Columns.Add("Comprobante", typeof(string));
            dt.Columns.Add("Importe", typeof(decimal));
            dt.Columns.Add("Recargo", typeof(string));
            dt.Columns.Add("Subtotal", typeof(decimal));

            // Besides the date range, the filter sets Recaudado to false.
            // ObtenerTotalComprobantesCobrar receives this value along with the dates.
            PagoVO r = new PagoVO 
            { 
                FechaDesde = GetFechaDesde().Value, 
                FechaHasta = GetFechaHasta().Value,
                Recaudado = false
            };

            ResultadoOperacionGenerica<List<PagoVO>> ret = new OrquestadorPagos().ObtenerTotalComprobantesCobrar(r);
            if (!Util.EvaluarResultadoOperacionSinOk(ret, "No se pudieron recuperar las comisiones a cobrar"))
            {
                return null;
            }
            foreach (var item in ret.Valores)
            {
                // A null Recargo counts as 0 in both the Recargo column and the subtraction.
                // Subtotal is Importe minus Recargo. For example, Importe 1000 with Recargo 50
                // gives 950, and Importe 1000 with no Recargo gives 1000.
                dt.Rows.Add(new object[] { string.Empty, 
                                            item.FechaFormateada, 
                                            item.NroFactura,
                                            item.NombreTarjeta,
                                            item.NumeroComprobante,
                                            item.Importe, 
                                            item.Recargo.GetValueOrDefault(),
                                            item.Importe - item.Recargo.GetValueOrDefault()});
            }
            return dt;
        }

        /// <summary>
        /// Builds the collected card commissions report. There is no date check here, so null dates
        /// go straight to ObtenerComisionesCobradas.
        /// </summary>
        private DataTable CardCommissionsReport()
        {
            DataTable dt = new DataTable("Gestion Cobradas");
            OrquestadorUsuarios ousu = new OrquestadorUsuarios();
            dt.Columns.Add("Criterios Aplicados", typeof(string));
            dt.Columns.Add("Periodo", typeof(string));
            dt.Columns.Add("Tarjeta", typeof(string));
            dt.Columns.Add("Importe", typeof(decimal));

            // The query receives the nullable dates as separate arguments, not as a filter object.
            ResultadoOperacionGenerica<List<RecaudoTarjetaVO>> ret = new OrquestadorPagos().ObtenerComisionesCobradas(GetFechaDesde(), GetFechaHasta());
            if (!Util.EvaluarResultadoOperacionSinOk(ret, "No se pudieron recuperar las Comisiones Cobradas"))
            {
                // On failure an empty table with no name or columns is returned instead of null,
                // unlike the ledger reports.
                return new DataTable();
            }
            // Each row carries the item's Periodo text and its Comision amount. A missing Tarjeta
            // gives an empty card name.
            foreach (RecaudoTarjetaVO item in ret.Valores)
            {
                dt.Rows.Add(new object[] {  string.Empty, 
                                            item.Periodo, 
                                            item.Tarjeta == null ? string.Empty : item.Tarjeta.nombre, 
                                            item.Comision});
            }
            return dt;
        }

        /// <summary>
        /// Builds a list of purchase invoices in the range with their tax, discount and net
        /// amounts, taken from ObtenerFacturasCompras.
        /// </summary>
        private DataTable PurchaseInvoicesReport()
        {
            if (!GetFechaDesde().HasValue || !GetFechaHasta().HasValue)
            {
                Util.ShowWarning("Rango de Fechas", "Por favor ingrese ambas Fechas");
                return null;
            }

            DataTable dt = new DataTable("Percepciones y Retenciones");
            OrquestadorUsuarios ousu = new OrquestadorUsuarios();
            dt.Columns.Add("Fecha", typeof(string));
            dt.Columns.Add("N° Factura", typeof(string));
            dt.Columns.Add("Razón Social", typeof(string));
            dt.Columns.Add("IVA", typeof(string));
            dt.Columns.Add("Importe IVA", typeof(string));
            dt.Columns.Add("Otros Impuestos", typeof(string));
            dt.Columns.Add("Descuento", typeof(string));
            dt.Columns.Add("Subtotal", typeof(decimal));

            PagoVO filters = new PagoVO
            {
                FechaDesde = GetFechaDesde().Value,
                FechaHasta = GetFechaHasta().Value,
                Recaudado = false

            };
            // The query gets the two dates directly; the filters object built above is not passed
            // to it.
            ResultadoOperacionGenerica<List<FacturaCompra>> ret = new OrquestadorCompra().ObtenerFacturasCompras(GetFechaDesde().Value, GetFechaHasta().Value);
            if (!Util.EvaluarResultadoOperacionSinOk(ret, "No se pudieron recuperar las retenciones y percepciones"))
            {
                return null;
            }
            foreach (FacturaCompra item in ret.Valores)
            {
                // Optional amounts that are null become empty text. The subtotal is total minus
                // IVA, with a missing IVA counted as 0, and is empty when total is null. For
                // example, total 121 and importeIva 21 give "100". The supplier name uses the same
                // razonSocial-then-nombre fallback as the ledgers.
                dt.Rows.Add(new object[] {  item.fecha.ToShortDateString(),
                                            item.numeroFactura, 
                                            item.Proveedor == null ? string.Empty : string.IsNullOrEmpty(item.Proveedor.razonSocial) ? item.Proveedor.nombre : item.Proveedor.razonSocial,
                                            item.iva,
                                            (item.importeIva.HasValue ? item.importeIva.Value.ToString() : string.Empty),
                                            (item.otrosImpuestos.HasValue ? item.otrosImpuestos.Value.ToString() : string.Empty),
                                            (item.descuento.HasValue ? item.descuento.Value.ToString() : string.Empty),
                                            (item.total.HasValue ? (item.total.Value - item.importeIva.GetValueOrDefault()).ToString() : string.Empty)});
            }
            return dt;
        }

        /// <summary>
        /// Builds the supplier credit notes report from ObtenerNCsProveedores. It can be filtered
        /// by the selected supplier's id.
        /// </summary>
        private DataTable SupplierCreditNotesReport()
        {
            if (!GetFechaDesde().HasValue || !GetFechaHasta().HasValue)
            {
                Util.ShowWarning("Rango de Fechas", "Por favor ingrese ambas Fechas");
                return null;
            }

            DataTable dt = new DataTable("Percepciones y Retenciones");
            OrquestadorUsuarios ousu = new OrquestadorUsuarios();
            dt.Columns.Add("Fecha", typeof(string));
            dt.Columns.Add("N° Factura", typeof(string));
            dt.Columns.Add("Razón Social", typeof(string));
            dt.Columns.Add("Importe IVA", typeof(string));
            dt.Columns.Add("Otros Impuestos", typeof(string));
            dt.Columns.Add("Descuento", typeof(string));
            dt.Columns.Add("Subtotal", typeof(decimal));
            Proveedor prov = GetSelectedItem(null) as Proveedor;
            int? idProv = prov == null ? null : new int?(prov.id);
            // The result is iterated with no check, so a null list throws here.
            List<FacturaCompra> lstNCs = new OrquestadorCompra().ObtenerNCsProveedores(GetFechaDesde().Value, GetFechaHasta().Value, idProv).ToList();
            // Each credit note becomes one row. Its supplier name is read from NombreProveedor
            // rather than from a Proveedor object.
            foreach (var item in lstNCs)
            {
                // Same null handling and total-minus-IVA subtotal as PurchaseInvoicesReport, for
                // example total 60.5 and importeIva 10.5 give "50". These amounts are not negated
                // here.
                dt.Rows.Add(new object[] {  item.fecha.ToShortDateString(),
                                            item.numeroFactura, 
                                            item.NombreProveedor,
                                            (item.importeIva.HasValue ? item.importeIva.Value.ToString() : string.Empty),
                                            (item.otrosImpuestos.HasValue ? item.otrosImpuestos.Value.ToString() : string.Empty),
                                            (item.descuento.HasValue ? item.descuento.Value.ToString() : string.Empty),
                                            (item.total.HasValue ? (item.total.Value - item.importeIva.GetValueOrDefault()).ToString() : string.Empty)});
            }
            return dt;
        }

        /// <summary>
        /// Builds per-supplier purchase totals from ObtenerFacturasComprasTotalizadas. It can be
        /// filtered by the selected supplier's id.
        /// </summary>
        private DataTable PurchaseInvoiceTotalsReport()
        {
            if (!GetFechaDesde().HasValue || !GetFechaHasta().HasValue)
            {
                Util.ShowWarning("Rango de Fechas", "Por favor ingrese ambas Fechas");
                return null;
            }

            DataTable dt = new DataTable("Totales Compras Mercaderia");
            OrquestadorUsuarios ousu = new OrquestadorUsuarios();
            dt.Columns.Add("Criterios Aplicados", typeof(string));
            dt.Columns.Add("Razón Social", typeof(string));
            dt.Columns.Add("Importe", typeof(decimal));
            Proveedor prov = GetSelectedItem(null) as Proveedor;
            int? idProv = prov == null ? null : new int?(prov.id);
            ResultadoOperacionGenerica<List<FacturaCompraVO>> ret = new OrquestadorCompra().ObtenerFacturasComprasTotalizadas(GetFechaDesde().Value, GetFechaHasta().Value, idProv);
            if (!Util.EvaluarResultadoOperacionSinOk(ret, "No se pudieron recuperar las Compras de Mercaderia"))
            {
                return null;
            }
            // One row per totalized item. Importe is Total minus ImporteIVA, so Total 1210 with
            // ImporteIVA 210 shows 1000.
            foreach (FacturaCompraVO item in ret.Valores)
            {
                dt.Rows.Add(new object[] {  string.Empty,
                                            item.ProveedorNombre, 
                                            (item.Total - item.ImporteIVA)});
            }
            return dt;
        }

        /// <summary>
        /// Builds purchase totals by invoice type. The query returns a sequence, which is
        /// materialized with ToList and not wrapped in a result to evaluate.
        /// </summary>
        private DataTable PurchaseInvoiceTypesReport()
        {
            if (!GetFechaDesde().HasValue || !GetFechaHasta().HasValue)
            {
                Util.ShowWarning("Rango de Fechas", "Por favor ingrese ambas Fechas");
                return null;
            }

            DataTable dt = new DataTable("Totales Compras Mercaderia");
            OrquestadorUsuarios ousu = new OrquestadorUsuarios();
            dt.Columns.Add("Criterios Aplicados", typeof(string));
            dt.Columns.Add("Razón Social", typeof(string));
            dt.Columns.Add("Proveedor", typeof(string));
            dt.Columns.Add("Tipo", typeof(string));
            dt.Columns.Add("Importe", typeof(decimal));
            dt.Columns.Add("IVA", typeof(decimal));
            dt.Columns.Add("Total", typeof(decimal));

            // These three values are declared outside the loop, but each iteration reassigns them
            // before use, so nothing carries over from one item to the next.
            decimal importe = 0;
            decimal iva = 0;
            decimal total = 0;
            List<FacturaCompraVO> ret = new OrquestadorCompra().ObtenerFacturasCompraTipo(GetFechaDesde().Value, GetFechaHasta().Value).ToList();


            foreach (FacturaCompraVO item in ret)
            {
                // Net amount is total minus IVA. When the type contains "NC", net, IVA and total
                // are all negated, so credit notes offset invoices in sums. Example: NC with total
                // 121 and IVA 21 gives -100, -21, -121.
                importe = item.Total - item.ImporteIVA;
                iva = item.ImporteIVA;
                total = item.Total;
                // tipo must not be null, or Contains throws.
                if (item.tipo.Contains("NC"))
                {
                    importe = importe * -1;
                    iva = iva * -1;
                    total = total * -1;
                }

                // The signed values computed above go into the row. A sum over Importe, IVA or
                // Total therefore nets credit notes against invoices.
                dt.Rows.Add(new object[] {  string.Empty,
                                            item.RazonSocial, 
                                            item.ProveedorNombre,
                                            item.tipo,
                                            importe,
                                            iva,
                                            total});
            }
            return dt;
        }  

        /// <summary>
        /// Builds one row per purchased line item of each purchase invoice in the range, including
        /// product, category and a signed subtotal.
        /// </summary>
        private DataTable PurchaseInvoiceDetailsReport()
        {
            // Both dates are required because .Value is read on each one below.
            if (!GetFechaDesde().HasValue || !GetFechaHasta().HasValue)
            {
                Util.ShowWarning("Rango de Fechas", "Por favor ingrese ambas Fechas");
                return null;
            }

            OrquestadorClientes ocli = new OrquestadorClientes();
            // These hold the per-invoice voucher label, type code and supplier name. They are set
            // once per invoice and shared by all of that invoice's lines.
            string compFactura;
            String codTipoFac;
            String razSoc;
            
            DataTable dt = new DataTable("Totales Compras Mercaderia");
            dt.Columns.Add("Criterios Aplicados", typeof(string));
            dt.Columns.Add("Codigo Fiscal", typeof(string));
            dt.Columns.Add("Razón Social", typeof(string));
            dt.Columns.Add("Fecha Comprobante", typeof(string));
            dt.Columns.Add("Cantidad", typeof(decimal));
            dt.Columns.Add("Descripción", typeof(string));
            dt.Columns.Add("Producto", typeof(string));
            dt.Columns.Add("Subtotal", typeof(decimal));
            

            // ObtenerFacturasCompletas returns each invoice together with its Compra lines, which
            // the inner loop below walks.
            ResultadoOperacionGenerica<List<FacturaCompra>> ret = new OrquestadorCompra().ObtenerFacturasCompletas(GetFechaDesde().Value, GetFechaHasta().Value);
            if (!Util.EvaluarResultadoOperacionSinOk(ret, "No se pudieron recuperar las Compras de Mercaderia"))
            {
                // A rejected result returns an empty DataTable, not null, so the caller sees a
                // table with no columns.
                return new DataTable();
            }
            foreach (FacturaCompra item in ret.Valores)
            {
                // A missing TipoFactura gives an empty type code. That disables the NC negation
                // below and leaves the category lookup unaffected.
                codTipoFac = item.TipoFactura == null ? string.Empty : item.TipoFactura.codigo;
                // The voucher label is the type code and number joined by a space. For example,
                // codigo "X" and numero "15" give "X 15", and with no type the label is " 15" with
                // a leading space.
                compFactura = String.Format("{0} {1}", codTipoFac, item.numero);
                // Unlike the other reports, there is no fallback to nombre when razonSocial is
                // empty.
                razSoc = item.Proveedor == null ? string.Empty : item.Proveedor.razonSocial;
                // descarticulo is reset for each invoice and then reassigned for every line before
                // that line's row is added.
                String descarticulo = string.Empty;
                // An invoice with three Compra lines produces three rows that repeat the same
                // voucher, supplier and date.
                foreach (Compra det in item.Compra)
                {
                    // det.Producto is used here before the null checks further down, so a line
                    // with no product throws here and never reaches them. Lines where
                    // idUsuarioAnula renders as a non-empty string get a "***" prefix.
                    descarticulo = string.IsNullOrEmpty(det.Producto.idUsuarioAnula.ToString()) ? det.Producto.descripcion : string.Format("*** {0}", det.Producto.descripcion);
                    // Descripción gets the product's category description, and Producto gets the
                    // possibly starred product description. Subtotal is negated when the type code
                    // contains "NC", so det.total 50 on such an invoice shows -50.
                    dt.Rows.Add(new object[] {  string.Empty,
                                            compFactura, 
                                            razSoc,
                                            item.fecha.ToShortDateString(),
                                            det.cantidad,
                                            det.Producto == null ? string.Empty : det.Producto.Categoria.descripcion, 
                                            det.Producto == null ? string.Empty : descarticulo, 
                                             codTipoFac != String.Empty && codTipoFac.Contains("NC") ? det.total * -1 : det.total});
                }
            }

            return dt;
        }  

        /// <summary>
        /// Builds the purchase tax report. It adds the invoice type column to the
        /// PurchaseInvoicesReport layout and signs the subtotal by type.
        /// </summary>
        private DataTable PurchaseInvoiceTaxReport()
        {
            if (!GetFechaDesde().HasValue || !GetFechaHasta().HasValue)
            {
                Util.ShowWarning("Rango de Fechas", "Por favor ingrese ambas Fechas");
                return null;
            }

            DataTable dt = new DataTable("Gestion Cobrar");
            OrquestadorUsuarios ousu = new OrquestadorUsuarios();
            dt.Columns.Add("Fecha", typeof(string));
            dt.Columns.Add("N° Factura", typeof(string));
            dt.Columns.Add("Tipo", typeof(string));
            dt.Columns.Add("Razón Social", typeof(string));
            dt.Columns.Add("IVA", typeof(string));
            dt.Columns.Add("Importe IVA", typeof(string));
            dt.Columns.Add("Otros Impuestos", typeof(string));
            dt.Columns.Add("Descuento", typeof(string));
            dt.Columns.Add("Subtotal", typeof(decimal));

            PagoVO filters = new PagoVO
            {
                FechaDesde = GetFechaDesde().Value,
                FechaHasta = GetFechaHasta().Value,
                Recaudado = false
            };

            // The query is the same ObtenerFacturasCompras call used by PurchaseInvoicesReport;
            // only the columns and the NC sign handling differ.
            ResultadoOperacionGenerica<List<FacturaCompra>> ret = new OrquestadorCompra().ObtenerFacturasCompras(GetFechaDesde().Value, GetFechaHasta().Value);
            if (!Util.EvaluarResultadoOperacionSinOk(ret, "No se pudieron recuperar las comisiones a cobrar"))
            {
                return null;
            }
            foreach (var item in ret.Valores)
            {
                // Subtotal is total minus IVA, negated when the type code contains "NC". For
                // example, total 121 and importeIva 21 give "100" for an invoice and "-100" for a
                // credit note. It is empty when total is null.
                dt.Rows.Add(new object[] {  
                    item.fecha.ToShortDateString(),
                    item.numeroFactura,
                    item.TipoFactura == null ? string.Empty : item.TipoFactura.codigo,
                    item.Proveedor == null ? string.Empty : string.IsNullOrEmpty(item.Proveedor.razonSocial) ? item.Proveedor.nombre : item.Proveedor.razonSocial, 
                    item.iva,
                    (item.importeIva.HasValue ? item.importeIva.Value.ToString() : string.Empty), 
                    (item.otrosImpuestos.HasValue ? item.otrosImpuestos.Value.ToString() : string.Empty),
                    (item.descuento.HasValue ? item.descuento.Value.ToString() : string.Empty),
                    (item.total.HasValue ? (item.TipoFactura != null && item.TipoFactura.codigo.Contains("NC") ? (item.total.Value - item.importeIva.GetValueOrDefault()) * -1 : item.total.Value - item.importeIva.GetValueOrDefault()).ToString() : string.Empty)
                });
            }
            return dt;
        }

        /// <summary>
        /// Builds the sales invoices with discount report from ObtenerFacturasDto, using whichever
        /// of the two dates are set.
        /// </summary>
        private DataTable SalesInvoicesReport()
        {
            // The warning appears only when both dates are empty. With one date set the query runs
            // with the other passed as null.
            if (!GetFechaDesde().HasValue && !GetFechaHasta().HasValue)
            {
                Util.ShowWarning("Rango de Fechas", "Por favor ingrese una Fecha");
                return null;
            }

            DataTable dt = new DataTable("Facturas con Descuento");
            dt.Columns.Add("Criterios Aplicados", typeof(string));
            dt.Columns.Add("N° Comprobante", typeof(string));
            dt.Columns.Add("Fecha", typeof(string));
            dt.Columns.Add("Cliente", typeof(string));
            dt.Columns.Add("Subtotal", typeof(decimal));
            dt.Columns.Add("Total", typeof(decimal));
            dt.Columns.Add("Total Descuento", typeof(decimal));

            // This query returns a plain list. A null list is treated as failure, without a
            // message.
            List<FacturaVO> lstFac = new OrquestadorFacturacion().ObtenerFacturasDto(GetFechaDesde(), GetFechaHasta());
            if (lstFac == null)
            {
                return null;
            }
            foreach (FacturaVO item in lstFac)
            {
                // The date is formatted with the fixed pattern dd/MM/yyyy, independent of culture.
                // The client name uses razonSocial only, with no fallback to nombre.
                dt.Rows.Add(new object[] {  string.Empty,
                                            item.numero,
                                            item.fecha.ToString("dd/MM/yyyy"),
                                            item.Cliente == null ? string.Empty : item.Cliente.razonSocial,
                                            item.subtotal,
                                            item.total,
                                            item.TotalDto
                });
            }
            return dt;
        }

        /// <summary>
        /// Builds the report of sales credit notes. Both dates are required, and only credit-note
        /// invoice types are kept.
        /// </summary>
        private DataTable SalesCreditNotesReport()
        {

            if (!GetFechaDesde().HasValue || !GetFechaHasta().HasValue)
            {
                Util.ShowWarning("Rango de Fechas", "Por favor ingrese ambas Fechas");
                return null;
            }

            DataTable dt = new DataTable("Facturas con NCs Imputadas");
            dt.Columns.Add("Criterios Aplicados", typeof(string));
            dt.Columns.Add("Fecha Comprobante", typeof(string));
            dt.Columns.Add("Tipo Código Fiscal", typeof(string));
            dt.Columns.Add("N° Comprobante", typeof(string));
            dt.Columns.Add("Cliente", typeof(string));
            dt.Columns.Add("Subtotal", typeof(decimal));

            // ObtenerFacturasCompletasConNC is given both dates via .Value, which the check above
            // makes available.
            ResultadoOperacionGenerica<List<FacturaVO>> ret = new OrquestadorFacturacion().ObtenerFacturasCompletasConNC(GetFechaDesde().Value, GetFechaHasta().Value);
            if (!Util.EvaluarResultadoOperacionSinOk(ret, "No se pudieron recuperar las Facturas de Venta"))
            {
                // As in PurchaseInvoiceDetailsReport, a rejected result gives an empty DataTable,
                // not null.
                return new DataTable();
            }
            // Only the credit-note invoice types listed here are kept. Any other type returned by
            // the query is dropped.
            foreach (FacturaVO item in ret.Valores.Where(x => (x.idTipoFactura == (int)TipoFacturaEnum.NCC || x.idTipoFactura == (int)TipoFacturaEnum.NCB || x.idTipoFactura == (int)TipoFacturaEnum.NCE || x.idTipoFactura == (int)TipoFacturaEnum.NCM || x.idTipoFactura == (int)TipoFacturaEnum.NCB_MiPyMEs || x.idTipoFactura == (int)TipoFacturaEnum.NCA_MiPyMEs || x.idTipoFactura == (int)TipoFacturaEnum.NCC_MiPyMEs)))
            {
                // The fiscal type column shows the TipoFacturaEnum member name for the numeric
                // idTipoFactura. The Subtotal column receives item.total.
                dt.Rows.Add(new object[] {  string.Empty, 
                                            item.fecha.ToString("dd/MM/yyyy"),
                                            Enum.GetName(typeof(TipoFacturaEnum), item.idTipoFactura),
                                            item.numero,
                                            item.razonSocial,                                          
                                            item.total 
                });
            }
            return dt;
        }

        /// <summary>
        /// Builds a per-line sales detail report from ObtenerFacturasCompletas2. Credit notes are
        /// negated, and discount-only lines are turned into separate discount rows.
        /// </summary>
        private DataTable SalesInvoiceDetailsReport()
        {

            if (!GetFechaDesde().HasValue || !GetFechaHasta().HasValue)
            {
                Util.ShowWarning("Rango de Fechas", "Por favor ingrese ambas Fechas");
                return null;
            }

            DataTable dt = new DataTable("Facturas con Descuentos de Articulos");
            dt.Columns.Add("Criterios Aplicados", typeof(string));
            dt.Columns.Add("N° Comprobante", typeof(string));
            dt.Columns.Add("Fecha", typeof(string));
            dt.Columns.Add("Código Fiscal", typeof(string));
            dt.Columns.Add("Cantidad", typeof(decimal));
            dt.Columns.Add("Código", typeof(string));
            dt.Columns.Add("Descripción", typeof(string));
            dt.Columns.Add("Descuento", typeof(decimal));
            dt.Columns.Add("Total", typeof(decimal));
            dt.Columns.Add("Subtotal", typeof(decimal));
            dt.Columns.Add("Cliente", typeof(string));

            OrquestadorFacturacion orq = new OrquestadorFacturacion();
            // codFac must be non-null for every returned line, because StartsWith is called on it
            // unguarded below.
            List<FacturaDetalleVO> lstFac = orq.ObtenerFacturasCompletas2(GetFechaDesde().Value, GetFechaHasta().Value, true, true);
            // lstFac is iterated without a null check. Each line yields exactly one row, either
            // the discount-only row or the regular row.
            foreach (FacturaDetalleVO item in lstFac)
            {
                // A line with zero quantity, zero total and a positive discount is shown as a
                // discount-only row. On NC types the discount stays positive, otherwise it is
                // negated, and the same value goes into both Descuento and Subtotal.
                if (item.cantidad == 0 && item.total == 0 && item.descuento > 0)//cuando es solo Descuento en Compra de Empaque 
                {
                    // Discount-only row: Cantidad and Total are 0, and Código and Cliente are
                    // empty. For example, descuento 10 on a type not starting with "NC" gives -10
                    // in Descuento and Subtotal, while an NC type gives +10 with the description
                    // "DescuentoNC".
                    dt.Rows.Add(new object[] {  
                        string.Empty, 
                        String.Format("{0} {1}", item.codFac, item.numero),
                        item.fecha.ToString("dd/MM/yyyy"),
                        item.codFac,
                        0, 
                        string.Empty,
                        "Descuento" + (item.codFac.StartsWith("NC") ? "NC" : string.Empty), 
                        item.codFac.StartsWith("NC") ? item.descuento : item.descuento * -1,
                        0,
                        item.codFac.StartsWith("NC") ? item.descuento : item.descuento * -1,
                        string.Empty
                    });
                    // Skips the regular row so a discount-only line is not added twice.
                    continue;
                }

                // Regular line. Quantity and total are negated for NC types. Subtotal: NC gives
                // -total; "COT" adds IVA then takes away the discount; others give total -
                // descuento. Example: total 100, importeIva 21, descuento 5 gives 116 for COT and
                // 95 otherwise.
                dt.Rows.Add(new object[] {  
                        string.Empty, 
                        String.Format("{0} {1}", item.codFac, item.numero),
                        item.fecha.ToString("dd/MM/yyyy"),
                        item.codFac,
                        item.codFac.StartsWith("NC") ? item.cantidad * -1 : item.cantidad, 
                        item.codigo,
                        item.descripcion, 
                        BaseUtil.Round2(item.descuento),
                        item.codFac.StartsWith("NC") ? item.total * -1 : item.total,
                        item.codFac.StartsWith("NC") ? item.total * -1 : (item.codFac == "COT" ? (item.total + item.importeIva) - item.descuento : item.total - item.descuento),
                        item.nombre
                    });
            }

            // Rows follow the order of lstFac. No totals row is added.
            return dt;
        }

    }
}
