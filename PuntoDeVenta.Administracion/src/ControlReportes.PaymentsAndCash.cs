/*
 * Builds the DataTables behind the report control's payment, cheque, cash-box, stock and
 * multi-branch sales reports. Each builder declares its columns first and then adds one row per
 * record returned by an orchestrator, usually queried with the date range read from the control,
 * so the order of values in each row array must match the column order. The two multi-branch
 * builders switch the selected branch and set GlobalEntities.Sucursales while they query each
 * branch. They then restore both before pivoting the collected entries into one decimal column per
 * branch. Builders that check a ResultadoOperacionGenerica return null when that check fails, and
 * the sales builders also return null when both date arguments are null.
 */
using BaseLibrary;
using ElleVex.Entities;
using ElleVex.Entities.ValueObjects;
using ElleVex.Modelo;
using ElleVex.Modelo.Entities;
using Microsoft.Win32;
using SpreadsheetLight;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Wpf.Library;
using ModeloCache = ElleVex.Modelo.Cache;

namespace PuntoDeVenta
{
    /// <summary>
    /// Lógica de interacción para ControlReportes.xaml
    /// </summary>
    public sealed partial class ControlReportes : UserControl, IPopupChild, IProgressControl
    {
        /// <summary>
        /// Pivots unit sales across branches into one row per product code: the code and product
        /// name, then one decimal column per branch holding the units from that branch's entry for
        /// the code, or 0 when the branch returned none.
        /// </summary>
        private DataTable BuildSalesByProductUnitsTable(DateTime? pFechaDesde, DateTime? pFechaHasta)
        {
            // Only a pair of null arguments aborts the report; the queries below take their dates
            // from GetFechaDesde and GetFechaHasta, not from these parameters.
            if (pFechaDesde == null && pFechaHasta == null)
            {
                Util.ShowWarning("Debe indicar fecha desde y/o hasta", "Campos vacíos");
                return null;
            }

            string esPorUnidades = GetUiText();

            // Flat buffer of per-branch results, each entry laid out as {branch id, empty string,
            // product code, product name, units}; the pivot below reads these slots by position,
            // so the layout and the indexes must change together.
            List<object[]> varios = new List<object[]>();

            DataTable dt = new DataTable("ReporteVentasPorSucursal");
            dt.Columns.Add("Codigo", typeof(string));
            dt.Columns.Add("Producto", typeof(string));

            List<Dictionary<string, List<decimal>>> diccionario = new List<Dictionary<string, List<decimal>>>();

            // Remembers the branch selected before the loop, because the loop selects every branch
            // in turn and the original must be reselected afterwards.
            string vSucursal = ModeloCache.Configuraciones.SucursalEnUso.Clone().ToString();

            List<Sucursal> sucursalesList = ElleVex.Modelo.Sucursales.ObtenerSucursales();

            // Set for the whole branch loop and cleared right after it, around the per-branch
            // queries.
            GlobalEntities.Sucursales = true;

            foreach (var sucursal in sucursalesList)
            {
                try
                {
                    // The column is added before the query runs, so a branch whose query throws
                    // still gets a column, and its cells fall back to 0 in the pivot.
                    dt.Columns.Add(sucursal.NombreSucursal, typeof(decimal));
                    // The sales query on the next line runs while this branch is selected.
                    ElleVex.Modelo.Sucursales.SeleccionarSucursal(sucursal.Id.ToString());
                    ResultadoOperacionGenerica<List<Venta>> resSucursal = new OrquestadorEstrategias().ObtenerVentasProductoUnidades(this.GetFechaDesde(), this.GetFechaHasta(), false, esPorUnidades);
                    // Entries are buffered only when the result evaluates as successful; otherwise
                    // this branch adds nothing and shows 0 for every product.
                    if (Util.EvaluarResultadoOperacionSinOk(resSucursal, "Obtener Reporte Sucursales."))
                    {
                        foreach (var venta in resSucursal.Valores)
                        {
                            varios.Add(new object[] { sucursal.Id, string.Empty, venta.Codigo, venta.Producto, venta.Unidades });
                        }
                    }
                }
                catch (Exception e)
                {
                    // A failing branch is logged and skipped, so the remaining branches are still
                    // queried.
                    BaseUtil.LogText(String.Format("Se produjo un error al consultar sucursal {0}. Error: {1}", sucursal.NombreSucursal, e.Message), true);
                }
            }

            GlobalEntities.Sucursales = false;
            // Reselects the branch saved before the loop, once GlobalEntities.Sucursales is
            // cleared.
            ElleVex.Modelo.Sucursales.SeleccionarSucursal(vSucursal);

            // Each distinct value in slot 2 produces one output row.
            foreach (var idPuntoVenta in varios.Select((x) => x[2])
                                    .Distinct())
            {
                try
                {
                    // Collects this code's entries from all branches; if one branch returned the
                    // same code more than once, only its first entry is used below.
                    List<object[]> varaiosProd = varios.Where((fila) => fila[2].Equals(idPuntoVenta)).ToList();
                    if (varaiosProd.Count > 0)
                    {
                        List<object> filaDatos = new List<object>();
                        // Code and name come from the first matching entry, which belongs to the
                        // earliest branch in sucursalesList that returned this code.
                        filaDatos.Add(varaiosProd.FirstOrDefault()[2]);
                        filaDatos.Add(varaiosProd.FirstOrDefault()[3]);
                        // Cells are appended in the same branch order used to add the columns, so
                        // each value lands under its own branch. Example: branches A and B, code X
                        // sold 3 units in B only, gives the row [X, name, 0, 3].
                        foreach (Sucursal sucursal in sucursalesList)
                        {
                            var valores = varaiosProd.Where((fila) => fila[0].Equals(sucursal.Id)).FirstOrDefault();
                            // The 0 fallback is a boxed int, which the decimal branch column
                            // accepts as a number.
                            filaDatos.Add(valores?[4] ?? 0);
                        }
                        dt.Rows.Add(filaDatos.ToArray());
                    }
                }
                catch (Exception e)
                {
                    // An exception while building one row is logged and that row is left out; the
                    // other rows are still added.
                    BaseUtil.LogText(String.Format("Excepcion en obtencion de Venta por Punto de Venta. Msg:{0}.", e.Message), true);
                }
            }

            return dt;
        }

        /// <summary>
        /// Pivots sales amounts by day across branches: one row per formatted date, one decimal
        /// column per branch holding the Importe of the first entry that branch returned for that
        /// date, or 0 when it returned none.
        /// </summary>
        private DataTable BuildSalesByDateTable(DateTime? pFechaDesde, DateTime? pFechaHasta)
        {
            if (pFechaDesde == null && pFechaHasta == null)
            {
                Util.ShowWarning("Debe indicar fecha desde y/o hasta", "Campos vacíos");
                return null;
            }

            // Entries are {branch id, empty string, date formatted without time, Importe, full
            // DateTime}; slot 4 is read only by the OrderBy below.
            List<object[]> varios = new List<object[]>();

            DataTable dt = new DataTable("ReporteVentasPorSucursal");
            dt.Columns.Add(" ", typeof(string));
            dt.Columns.Add("Fecha", typeof(string));

            List<Dictionary<string, List<decimal>>> diccionario = new List<Dictionary<string, List<decimal>>>();
            string vSucursal = ModeloCache.Configuraciones.SucursalEnUso.Clone().ToString();
            List<Sucursal> sucursales = ElleVex.Modelo.Sucursales.ObtenerSucursales();

            GlobalEntities.Sucursales = true;
            foreach (var sucursal in sucursales)
            {
                try
                {
                    // Added before the query, so a branch that fails still has a column whose
                    // cells become 0.
                    dt.Columns.Add(sucursal.NombreSucursal, typeof(decimal));
                    ElleVex.Modelo.Sucursales.SeleccionarSucursal(sucursal.Id.ToString());
                    // Unlike the unit report, this query also receives the control's include flag.
                    ResultadoOperacionGenerica<List<Venta>> resSucursal = new OrquestadorEstrategias().ObtenerVentas(this.GetFechaDesde(), this.GetFechaHasta(), this.GetIncludeFlag());
                    if (Util.EvaluarResultadoOperacionSinOk(resSucursal, "Obtener Reporte Sucursales."))
                    {
                        foreach (var venta in resSucursal.Valores)
                        {
                            varios.Add(new object[] { sucursal.Id, string.Empty, venta.FechaDate.ToString(BaseUtil.FormatoFechaSinHora), venta.Importe, venta.FechaDate });
                        }
                    }
                }
                catch (Exception e)
                {
                    BaseUtil.LogText(String.Format("Se produjo un error al consultar sucursal {0}. Error: {1}", sucursal.NombreSucursal, e.Message), true);
                }
            }

            GlobalEntities.Sucursales = false;
            ElleVex.Modelo.Sucursales.SeleccionarSucursal(vSucursal);
            // Ordering by the full DateTime before Distinct gives chronological rows, since
            // Distinct keeps first occurrences in order; grouping uses the date string in slot 2,
            // so sales at different times on the same day share one row.
            foreach (var idPuntoVenta in varios.OrderBy(v => (DateTime)v[4])
                                    .Select(x => x[2])
                                    .Distinct())
            {
                try
                {
                    List<object[]> varaiosProd = varios.Where((fila) => fila[2].Equals(idPuntoVenta)).ToList();
                    if (varaiosProd.Count > 0)
                    {
                        List<object> filaDatos = new List<object>();
                        // Slot 1 is always the empty string, which fills the blank leading column.
                        filaDatos.Add(varaiosProd.FirstOrDefault()[1]);
                        filaDatos.Add(varaiosProd.FirstOrDefault()[2]);
                        foreach (Sucursal sucursal in sucursales)
                        {
                            var valores = varaiosProd.Where((fila) => fila[0].Equals(sucursal.Id)).FirstOrDefault();
                            // Example: a date on which branch A has one sale of 100 and branch B
                            // has none gives ["", date, 100, 0].
                            filaDatos.Add(valores?[3] ?? 0);
                        }
                        dt.Rows.Add(filaDatos.ToArray());
                    }
                }
                catch (Exception e)
                {
                    BaseUtil.LogText(String.Format("Excepcion en obtencion de Venta por Punto de Venta. Msg:{0}.", e.Message), true);
                }
            }

            return dt;
        }

        /// <summary>
        /// Lists products returned as short of stock, with the stock, the minimum and the
        /// shortfall; the Talle and Color columns exist only when ModeloCache.EsIndumentaria is
        /// set.
        /// </summary>
        private DataTable BuildOutOfStockTable()
        {
            DataTable dt = new DataTable("Stock");
            dt.Columns.Add(" ", typeof(string));
            dt.Columns.Add("Codigo", typeof(string));
            dt.Columns.Add("Producto", typeof(string));
            if (ModeloCache.EsIndumentaria)
            {
                dt.Columns.Add(this.GetTalleColumnName(), typeof(string));
                dt.Columns.Add("Color", typeof(string));
            }
            dt.Columns.Add("Stock", typeof(decimal));
            dt.Columns.Add("Stock Mínimo", typeof(decimal));
            dt.Columns.Add("Faltante", typeof(decimal));

            // Minimum stock is used only when the setting is non-empty and parses as true;
            // bool.Parse throws on a non-empty value other than true or false in any letter case.
            bool operarConStockMinimo = !string.IsNullOrEmpty(ModeloCache.Configuraciones.utilizarStockMinimo) && bool.Parse(ModeloCache.Configuraciones.utilizarStockMinimo);
            ResultadoOperacionGenerica<List<Producto>> res = new OrquestadorStock().ListarFaltanteStock(operarConStockMinimo);
            if (Util.EvaluarResultadoOperacionSinOk(res, "Obtener Reporte Productos en Faltante.") == false)
            {
                return null;
            }

            foreach (var producto in res.Valores)
            {
                // Each branch must match the column layout chosen above: the EsIndumentaria layout
                // carries two extra cells, with N/A when the product has no Talle or Color.
                if (ModeloCache.EsIndumentaria)
                {
                    dt.Rows.Add(new object[] { string.Empty, producto.codigo, producto.descripcion, producto.Talle == null ? "N/A" : producto.Talle.descripcion, producto.Color == null ? "N/A" : producto.Color.descripcion, producto.stock.Value, producto.stockMinimo.GetValueOrDefault(), producto.stockMinimo.GetValueOrDefault() - producto.stock.Value });
                }
                else
                {
                    // Faltante is the minimum minus the stock: a minimum of 10 and a stock of 4
                    // give 6, and a missing minimum counts as 0, so the same stock gives -4.
                    dt.Rows.Add(new object[] { string.Empty, producto.codigo, producto.descripcion, producto.stock.Value, producto.stockMinimo.GetValueOrDefault(), producto.stockMinimo.GetValueOrDefault() - producto.stock.Value });
                }
            }

            return dt;
        }

        /// <summary>
        /// Lists the cheque payments in the selected date range, one row per Cheque, with the same
        /// column layout as the collected-cheques table.
        /// </summary>
        private DataTable BuildChecksPaidTable()
        {
            DataTable dt = new DataTable("ReporteChequesRecibidos");
            dt.Columns.Add(" ", typeof(string));
            dt.Columns.Add("Fecha", typeof(string));
            dt.Columns.Add("Numero", typeof(string));
            dt.Columns.Add("Importe", typeof(decimal));
            dt.Columns.Add("Emisor/Endosante", typeof(string));
            dt.Columns.Add("Proveedor/Cliente", typeof(string));
            dt.Columns.Add("Banco", typeof(string));

            List<Cheque> chequesList = new OrquestadorPagos().ObtenerPagosCheque(this.GetFechaDesde(), this.GetFechaHasta()).ToList();
            foreach (var cheque in chequesList)
            {
                dt.Rows.Add(new object[] { string.Empty, cheque.fecha, cheque.numero, cheque.importe, cheque.emisorEndosante, cheque.razonSocialProveedor, cheque.banco });
            }

            return dt;
        }

        /// <summary>
        /// Same layout and row mapping as the paid-cheques table, filled from
        /// ObtenerCobranzasCheque instead of ObtenerPagosCheque.
        /// </summary>
        private DataTable BuildChecksCollectedTable()
        {
            DataTable dt = new DataTable("ReporteChequesRecibidos");
            dt.Columns.Add(" ", typeof(string));
            dt.Columns.Add("Fecha", typeof(string));
            dt.Columns.Add("Numero", typeof(string));
            dt.Columns.Add("Importe", typeof(decimal));
            dt.Columns.Add("Emisor/Endosante", typeof(string));
            dt.Columns.Add("Proveedor/Cliente", typeof(string));
            dt.Columns.Add("Banco", typeof(string));

            List<Cheque> chequesList = new OrquestadorPagos().ObtenerCobranzasCheque(this.GetFechaDesde(), this.GetFechaHasta()).ToList();
            foreach (var cheque in chequesList)
            {
                dt.Rows.Add(new object[] { string.Empty, cheque.fecha, cheque.numero, cheque.importe, cheque.emisorEndosante, cheque.razonSocialProveedor, cheque.banco });
            }

            return dt;
        }

        /// <summary>
        /// Lists the collections in the date range; Fecha and Fecha Factura are DateTime columns,
        /// so the values placed there must convert to DateTime, unlike the string date columns of
        /// the cheque reports.
        /// </summary>
        private DataTable BuildCollectionsTable()
        {
            DataTable dt = new DataTable("ReporteCobranzas");
            dt.Columns.Add(" ", typeof(string));
            dt.Columns.Add("Fecha", typeof(DateTime));
            dt.Columns.Add("Recibo", typeof(string));
            dt.Columns.Add("Cliente", typeof(string));
            dt.Columns.Add("Fecha Factura", typeof(DateTime));
            dt.Columns.Add("Factura", typeof(string));
            dt.Columns.Add("Importe", typeof(decimal));
            dt.Columns.Add("Medio de pago", typeof(string));

            List<CobranzasPagosVO> cobranzasList = new OrquestadorPagos().ObtenerCobranzas(this.GetFechaDesde(), this.GetFechaHasta()).ToList();
            foreach (var cobranza in cobranzasList)
            {
                // Cell order follows the columns: blank, date, receipt, customer name, invoice
                // date, invoice, amount, payment method.
                dt.Rows.Add(new object[] { string.Empty, cobranza.fecha, cobranza.recibo, cobranza.razonSocial, cobranza.fechaFactura, cobranza.factura, cobranza.importe, cobranza.medioPago });
            }

            return dt;
        }

        /// <summary>
        /// Lists supplier invoice payments in the range; same shape as the collections table
        /// without the Recibo column, with the supplier's name under Proveedor.
        /// </summary>
        private DataTable BuildInvoicePaymentsTable()
        {
            DataTable dt = new DataTable("ReportePagosFC");
            dt.Columns.Add(" ", typeof(string));
            dt.Columns.Add("Fecha", typeof(DateTime));
            dt.Columns.Add("Proveedor", typeof(string));
            dt.Columns.Add("Fecha Factura", typeof(DateTime));
            dt.Columns.Add("Factura", typeof(string));
            dt.Columns.Add("Importe", typeof(decimal));
            dt.Columns.Add("Medio de pago", typeof(string));


            List<CobranzasPagosVO> pagosList = new OrquestadorPagos().ObtenerPagosFC(this.GetFechaDesde(), this.GetFechaHasta()).ToList();
            foreach (var pago in pagosList)
            {
                dt.Rows.Add(new object[] { string.Empty, pago.fecha, pago.razonSocial, pago.fechaFactura, pago.factura, pago.importe, pago.medioPago });
            }

            return dt;
        }

        /// <summary>
        /// Lists received cheques in the range; bank names come from one bank list fetched up front
        /// and matched on idBanco, and Estado shows Cobrado or En Cartera from the cobrado flag.
        /// </summary>
        private DataTable BuildReceivedChecksTable()
        {
            DataTable dt = new DataTable("ReporteChequesRecibidos");
            dt.Columns.Add(" ", typeof(string));
            dt.Columns.Add("Fecha", typeof(string));
            dt.Columns.Add("Vencimiento", typeof(string));
            dt.Columns.Add("Número", typeof(string));
            dt.Columns.Add("Emisor", typeof(string));
            dt.Columns.Add("Banco", typeof(string));
            dt.Columns.Add("Estado", typeof(string));
            dt.Columns.Add("Importe", typeof(decimal));

            // Value throws InvalidOperationException when either date is unset, so this report
            // needs both dates.
            ChequeVO chequeVo = new ChequeVO()
            {
                fechaFiltroDesde = this.GetFechaDesde().Value,
                fechaFiltroHasta = this.GetFechaHasta().Value,
            };

            var bancos = new OrquestadorBancos().ObtenerBancos();
            var chequesList = new OrquestadorCheques().ObtenerChequesRecibidosByFiltros(chequeVo);

            foreach (var cheque in chequesList)
            {
                // The bank cell is null when no bank in the list matches the cheque's idBanco.
                dt.Rows.Add(new object[] { string.Empty, cheque.fechaEmision, cheque.fechaVencimiento, cheque.numero, cheque.emisorEndosante, bancos.Where(b => b.id == cheque.idBanco).FirstOrDefault()?.nombre, cheque.cobrado ? "Cobrado" : "En Cartera", cheque.importe });
            }

            return dt;
        }

        /// <summary>
        /// Lists issued cheques in the range; same as the received-cheques table but without the
        /// Emisor column.
        /// </summary>
        private DataTable BuildIssuedChecksTable()
        {
            DataTable dt = new DataTable("ReporteChequesRecibidos");
            dt.Columns.Add(" ", typeof(string));
            dt.Columns.Add("Fecha", typeof(string));
            dt.Columns.Add("Vencimiento", typeof(string));
            dt.Columns.Add("Número", typeof(string));
            dt.Columns.Add("Banco", typeof(string));
            dt.Columns.Add("Estado", typeof(string));
            dt.Columns.Add("Importe", typeof(decimal));

            ChequeVO chequeVo = new ChequeVO()
            {
                fechaFiltroDesde = this.GetFechaDesde().Value,
                fechaFiltroHasta = this.GetFechaHasta().Value,
            };

            // The banks are fetched once and looked up per cheque by idBanco, giving a null name
            // when none matches.
            var bancos = new OrquestadorBancos().ObtenerBancos();
            var chequesList = new OrquestadorCheques().ObtenerChequesEmitidosByFiltros(chequeVo);

            foreach (var cheque in chequesList)
            {
                dt.Rows.Add(new object[] { string.Empty, cheque.fechaEmision, cheque.fechaVencimiento, cheque.numero, bancos.Where(b => b.id == cheque.idBanco).FirstOrDefault()?.nombre, cheque.cobrado ? "Cobrado" : "En Cartera", cheque.importe });
            }

            return dt;
        }

        /// <summary>
        /// Lists Ingreso movements of the main cash box in the range, showing ingresoTotal as the
        /// amount; returns null when the result check fails.
        /// </summary>
        private DataTable BuildCashIncomeTable()
        {
            DataTable dt = new DataTable("ReporteCajaGrande");
            dt.Columns.Add(" ", typeof(string));
            dt.Columns.Add("Fecha", typeof(string));
            dt.Columns.Add("Detalle", typeof(string));
            dt.Columns.Add("Importe", typeof(decimal));

            ResultadoOperacionGenerica<List<Caja>> res = new OrquestadorCaja().ObtenerMovimientosIngresoCajaGrande(this.GetFechaDesde(), this.GetFechaHasta(), (int)TipoCajaEnum.Ingreso);
            if (Util.EvaluarResultadoOperacionSinOk(res, "Obtener Reporte Ingresos Caja Grande.") == false)
            {
                return null;
            }

            foreach (var caja in res.Valores)
            {
                dt.Rows.Add(new object[] { string.Empty, caja.fecha, caja.descripcion, caja.ingresoTotal });
            }

            return dt;
        }

        /// <summary>
        /// Lists Egreso movements of the main cash box in the range; returns null when the result
        /// check fails.
        /// </summary>
        private DataTable BuildCashExpenseTable()
        {
            DataTable dt = new DataTable("ReporteCajaGrande");
            dt.Columns.Add(" ", typeof(string));
            dt.Columns.Add("Fecha", typeof(string));
            dt.Columns.Add("Detalle", typeof(string));
            dt.Columns.Add("Importe", typeof(decimal));

            ResultadoOperacionGenerica<List<Caja>> res = new OrquestadorCaja().ObtenerMovimientosEgresoCajaGrande(this.GetFechaDesde(), this.GetFechaHasta(), (int)TipoCajaEnum.Egreso);
            if (Util.EvaluarResultadoOperacionSinOk(res, "Obtener Reporte Egresos Caja Grande.") == false)
            {
                return null;
            }

            foreach (var caja in res.Valores)
            {
                // Importe adds cash, cheque, credit and debit amounts, counting missing ones as 0:
                // 100 + null + 50 + null gives 150.
                dt.Rows.Add(new object[] { string.Empty, caja.fecha, caja.descripcion, caja.monto + (caja.montoCheque ?? 0) + (caja.montoCredito ?? 0) + (caja.montoDebito ?? 0) });
            }

            return dt;
        }

        /// <summary>
        /// Lists cash outflows in the range together with the user; only MontoEfectivo is shown,
        /// and the date is formatted down to the minute.
        /// </summary>
        private DataTable BuildCashOutflowDetailTable()
        {
            DataTable dt = new DataTable("ReporteCajaGrande");
            dt.Columns.Add(" ", typeof(string));
            dt.Columns.Add("Fecha", typeof(string));
            dt.Columns.Add("Detalle", typeof(string));
            dt.Columns.Add("Importe", typeof(decimal));
            dt.Columns.Add("Usuario", typeof(string));

            var cajas = new OrquestadorCaja().ObtenerMovimientosEgresoCajas(this.GetFechaDesde(), this.GetFechaHasta());
            foreach (var caja in cajas)
            {
                dt.Rows.Add(new object[] { string.Empty, caja.Fecha.ToString("dd/MM/yyyy HH:mm"), caja.Descripcion, caja.MontoEfectivo, caja.Usuario });
            }

            return dt;
        }

        /// <summary>
        /// Lists main cash-box expenses with the supplier's details; every supplier cell falls back
        /// to an empty string when the movement has no Proveedor.
        /// </summary>
        private DataTable BuildSupplierPaymentsTable()
        {
            DataTable dt = new DataTable("ReporteCajaGrande");
            dt.Columns.Add(" ", typeof(string));
            dt.Columns.Add("Fecha", typeof(string));
            dt.Columns.Add("Detalle", typeof(string));
            dt.Columns.Add("Importe", typeof(decimal));
            dt.Columns.Add("Proveedor", typeof(string));
            dt.Columns.Add("Cuit", typeof(string));
            dt.Columns.Add("CondFiscal", typeof(string));
            dt.Columns.Add("Direccion", typeof(string));
            dt.Columns.Add("Telefono", typeof(string));
            dt.Columns.Add("Tipo pago", typeof(string));

            var res = new OrquestadorCaja().ObtenerMovimientosEgresoCajaGrandeConProveedores(this.GetFechaDesde(), this.GetFechaHasta());
            if (Util.EvaluarResultadoOperacionSinOk(res, "Obtener Reporte Egresos Caja Grande.") == false)
            {
                return null;
            }

            foreach (var caja in res.Valores)
            {
                // Same sum as the expense report: the cash amount plus cheque, credit and debit
                // amounts, with missing ones counted as 0.
                decimal importe = caja.Monto + caja.MontoCheque.GetValueOrDefault() + caja.MontoCredito.GetValueOrDefault() + caja.MontoDebito.GetValueOrDefault();
                // Tipo pago is looked up in Traductor.TipoPagoDescripciones only when the supplier
                // has an idTipoPago; otherwise the cell is empty.
                dt.Rows.Add(string.Empty, caja.Fecha, caja.Descripcion, importe, caja.Proveedor != null ? caja.Proveedor.razonSocial : string.Empty, caja.Proveedor != null ? caja.Proveedor.cuit : string.Empty, caja.Proveedor != null ? caja.Proveedor.CondicionFiscal.descripcion : string.Empty, caja.Proveedor != null ? caja.Proveedor.direccion : string.Empty, caja.Proveedor != null ? caja.Proveedor.telefono : string.Empty, caja.Proveedor != null && caja.Proveedor.idTipoPago.HasValue ? Traductor.TipoPagoDescripciones[caja.Proveedor.idTipoPago.Value] : string.Empty);
            }

            return dt;
        }


        /// <summary>
        /// Lists cash movements per user in the range, signs outgoing types as negative, and adds a
        /// marker row after each cash-close movement.
        /// </summary>
        private DataTable BuildCashByUserTable()
        {
            DataTable dt = new DataTable("ReporteEconomico");
            OrquestadorUsuarios orquestadorUsuarios = new OrquestadorUsuarios();
            dt.Columns.Add(" ", typeof(string));
            dt.Columns.Add("Fecha", typeof(string));
            dt.Columns.Add("Usuario", typeof(string));
            dt.Columns.Add("Detalle", typeof(string));
            dt.Columns.Add("Importe", typeof(decimal));

            int? idUsuario = null;
            // When the selected item is not a Usuario, idUsuario stays null and is passed to the
            // query as null.
            var itemUsuario = GetSelectedItem(null) as Usuario;
            if(itemUsuario != null)
                idUsuario = itemUsuario.id;

            var cajaList = new OrquestadorCaja().ObtenerMovimientosCajaPorUsuario(GetFechaDesde(), GetFechaHasta(), idUsuario);
            // Egreso and DiferenciaEnContra movements are shown negated: an expense of 80 cash
            // plus 20 debit becomes -100.
            int[] operacionesNegativas = new int[] { (int)TipoCajaEnum.Egreso, (int)TipoCajaEnum.DiferenciaEnContra };

            foreach (var caja in cajaList)
            {
                var total = caja.MontoEfectivo + caja.MontoCheque.GetValueOrDefault() + caja.MontoCredito.GetValueOrDefault() + caja.MontoDebito.GetValueOrDefault();
                if (operacionesNegativas.Contains(caja.IdTipoCaja))
                {
                    total = (-1) * total;
                }

                dt.Rows.Add(new object[] { string.Empty, caja.Fecha, caja.Usuario, caja.Descripcion, total });

                // Contains is case-sensitive; each matching movement is followed by an EFECTIVO EN
                // CAJA row whose Importe is 0.
                if (caja.Descripcion.Contains("CAJA CIERRE"))
                {
                    dt.Rows.Add(new object[] { string.Empty, string.Empty, string.Empty, "EFECTIVO EN CAJA", 0 });
                }
            }

            return dt;
        }
    }
}
