/*
 * Builds the DataTables behind the cash and seller reports of ControlReportes. Each builder
 * declares its columns, then reads the date range, the selected item and the include flag from the
 * control's own getters. It queries an orquestador and copies each result into a row, in the same
 * order as the columns. The branch-wide builders change global state: they save the branch in use
 * from Cache, switch the active branch with Sucursales.SeleccionarSucursal for each branch in
 * turn, and restore the saved one at the end. While they run, the active branch is whichever one
 * is being read. On a failed query result, some builders return null and one returns an empty
 * table with no columns.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using BaseLibrary;
using ElleVex.Entities;
using ElleVex.Entities.ValueObjects;
using ElleVex.Modelo;
using Wpf.Library;

namespace PuntoDeVenta
{
    public sealed partial class ControlReportes : UserControl, IPopupChild, IProgressControl
    {
        /// <summary>
        /// Gathers cash closures from every branch into one table. For each branch it makes that
        /// branch active, reads its closures for the date range, and adds one row per closure. The
        /// first cell is left empty and the second holds the branch name. The closure date is
        /// written twice with two different format strings, then come the user, the four amounts
        /// and the total. Amounts go into string-typed columns, so DataTable stores them as their
        /// string form; only the last column is decimal.
        /// </summary>
        private DataTable BuildCashClosuresTable()
        {
            DataTable dataTable = new DataTable("{4FFBC7B4-B90F-450B-9090-98A6E28DA56A}");
            OrquestadorUsuarios orquestadorUsuarios = new OrquestadorUsuarios();
            dataTable.Columns.Add("{76218236-C093-49F6-AB9B-A420A4607FFB}", typeof(string));
            dataTable.Columns.Add("{E3DF154E-5D97-45F2-A676-587EFF4A1635}", typeof(string));
            dataTable.Columns.Add("{25812A0C-ED33-4F96-AA6D-79F76DDA463E}", typeof(string));
            dataTable.Columns.Add("{A4CFEFCE-E9AB-403C-AB10-BB97A09D53D3}", typeof(string));
            dataTable.Columns.Add("{558D084D-0817-468A-BF16-56FF6DAEB746}", typeof(string));
            dataTable.Columns.Add("{A647C612-7441-4936-8323-651E3694EDA3}", typeof(string));
            dataTable.Columns.Add("{611AE3FE-D36D-4191-95AC-479432A07C09}", typeof(string));
            dataTable.Columns.Add("{1178B13D-A347-4CA7-828A-78CBBD13C81E}", typeof(string));
            dataTable.Columns.Add("{2BF4314A-0A9C-42B0-9EC8-BD1535C61D73}", typeof(string));
            dataTable.Columns.Add("{02DF1DF3-8AC6-43C9-B0D6-B845BB865368}", typeof(decimal));
            Usuario usuario = GetSelectedItem(null) as Usuario;
            if (usuario != null)
            {
                int id = usuario.id;
            }
            // Snapshots the branch in use as a string before the loop starts switching branches,
            // so it can be passed back to SeleccionarSucursal afterwards.
            string sucursalOriginal = Cache.Configuraciones.SucursalEnUso.Clone().ToString();
            foreach (Sucursal sucursal in ElleVex.Modelo.Sucursales.ObtenerSucursales())
            {
                // Errors are caught per branch, so a failing branch is logged and skipped while
                // the others still contribute rows; rows already added from that branch stay.
                try
                {
                    ElleVex.Modelo.Sucursales.SeleccionarSucursal(sucursal.Id.ToString());
                    foreach (CajaVO cierre in new OrquestadorCaja().ObtenerCierresCaja(GetFechaDesde(), GetFechaHasta()))
                    {
                        dataTable.Rows.Add(string.Empty, sucursal.NombreSucursal, cierre.Fecha.ToString("{63574511-2BF7-4237-A863-7A6C905601F9}"), cierre.Fecha.ToString("{D45390C3-F4E5-45F7-988B-9F8B4A18C6AC}"), cierre.Usuario, cierre.MontoEfectivo, cierre.MontoDebito, cierre.MontoCredito, cierre.MontoCheque, cierre.Total);
                    }
                }
                catch (Exception exception)
                {
                    BaseUtil.LogException(exception);
                }
            }
            // Puts the branch saved before the loop back as the active one, so later queries are
            // not left pointing at the last branch visited.
            ElleVex.Modelo.Sucursales.SeleccionarSucursal(sucursalOriginal);
            return dataTable;
        }

        /// <summary>
        /// Lists cash differences for the date range, filtered to the selected user when the
        /// selection is a Usuario. Returns null, not an empty table, when the operation result does
        /// not pass Util.EvaluarResultadoOperacionSinOk, so callers must handle null.
        /// </summary>
        private DataTable BuildCashDifferenceTable()
        {
            DataTable dataTable = new DataTable("{488CD96F-B06A-442F-87E2-003499758A09}");
            OrquestadorUsuarios orquestadorUsuarios = new OrquestadorUsuarios();
            dataTable.Columns.Add("{76218236-C093-49F6-AB9B-A420A4607FFB}", typeof(string));
            dataTable.Columns.Add("{440F14E0-AC4C-4818-B896-7A41D58B7E17}", typeof(string));
            dataTable.Columns.Add("{558D084D-0817-468A-BF16-56FF6DAEB746}", typeof(string));
            dataTable.Columns.Add("{68EFB08C-7E56-493E-9291-7D3C87A7CFF3}", typeof(string));
            dataTable.Columns.Add("{A647C612-7441-4936-8323-651E3694EDA3}", typeof(string));
            dataTable.Columns.Add("{611AE3FE-D36D-4191-95AC-479432A07C09}", typeof(string));
            dataTable.Columns.Add("{1178B13D-A347-4CA7-828A-78CBBD13C81E}", typeof(string));
            dataTable.Columns.Add("{2BF4314A-0A9C-42B0-9EC8-BD1535C61D73}", typeof(string));
            dataTable.Columns.Add("{02DF1DF3-8AC6-43C9-B0D6-B845BB865368}", typeof(decimal));
            Usuario usuario = GetSelectedItem(null) as Usuario;
            // An empty int? is passed when nothing is selected or the selection is not a Usuario.
            int? idUsuario = (usuario != null) ? new int?(usuario.id) : new int?();
            ResultadoOperacionGenerica<List<Caja>> resultadoOperacionGenerica = new OrquestadorCaja().ObtenerDiferenciaCajaPorUsuario(GetFechaDesde(), GetFechaHasta(), idUsuario);
            if (!Util.EvaluarResultadoOperacionSinOk(resultadoOperacionGenerica, "{D8D4A0E0-4C64-453B-A87D-D59472920F5A}"))
            {
                return null;
            }
            foreach (Caja valor in resultadoOperacionGenerica.Valores)
            {
                // The accumulated value is built as cheque + monto, then + credit, then + debit,
                // with a missing cheque, credit or debit counted as 0. Example: monto 100, cheque
                // null, credit 50, debit 25 gives 0+100 = 100, 50+100 = 150, 25+150 = 175. The row
                // still shows the raw nullable amounts; only the last column uses these zero
                // defaults.
                decimal? montoCheque = valor.montoCheque;
                decimal? sumaChequeMonto = (montoCheque.HasValue ? valor.montoCheque : new decimal?(0m)) + valor.monto;
                decimal? montoCredito = valor.montoCredito;
                decimal? sumaConCredito = (montoCredito.HasValue ? valor.montoCredito : new decimal?(0m)) + sumaChequeMonto;
                decimal? montoDebito = valor.montoDebito;
                decimal? saldoAcumulado = (montoDebito.HasValue ? valor.montoDebito : new decimal?(0m)) + sumaConCredito;
                string nombreUsuario = string.Empty;
                // The user name is looked up once per row, and only for ids above zero. Otherwise,
                // or when the lookup yields no user, the cell stays empty.
                if (valor.idUsuario > 0)
                {
                    Usuario usuarioMovimiento = orquestadorUsuarios.ObtenerUsuario(valor.idUsuario).Valores;
                    if (usuarioMovimiento != null)
                    {
                        nombreUsuario = usuarioMovimiento.nombreUsuario;
                    }
                }
                // Values map by position onto the nine columns: an empty first cell, date, user
                // name, description, monto, debit, credit, cheque and the computed sum.
                dataTable.Rows.Add(string.Empty, valor.fecha, nombreUsuario, valor.descripcion, valor.monto, valor.montoDebito, valor.montoCredito, valor.montoCheque, saldoAcumulado);
            }
            return dataTable;
        }

        /// <summary>
        /// Builds the small-cash movements list for the date range. Each invoice movement expands
        /// into its product lines and general discounts, followed by a subtotal row. Other
        /// movements get a single row. Both date getters are unwrapped with Value, so both must
        /// have a value before this runs. The subtotal row for an invoice is written late: it is
        /// emitted only when the next movement differs, or after the loop ends. Because of this,
        /// the loop carries the previous movement's state in the variables declared before it.
        /// </summary>
        private DataTable BuildSmallCashMovementsTable()
        {
            DataTable dataTable = new DataTable("{488CD96F-B06A-442F-87E2-003499758A09}");
            OrquestadorUsuarios orquestadorUsuarios = new OrquestadorUsuarios();
            dataTable.Columns.Add("{440F14E0-AC4C-4818-B896-7A41D58B7E17}", typeof(string));
            dataTable.Columns.Add("{3C9E2B71-5D48-4A06-B2F1-8E7A6C0D4F93}", typeof(string));
            dataTable.Columns.Add("{68EFB08C-7E56-493E-9291-7D3C87A7CFF3}", typeof(string));
            dataTable.Columns.Add("{913A9A6C-FD8D-4A8D-82E2-747781977C52}", typeof(decimal));
            dataTable.Columns.Add("{558D084D-0817-468A-BF16-56FF6DAEB746}", typeof(string));
            dataTable.Columns.Add("{E35B206E-1933-457A-848C-D176485C406F}", typeof(string));
            dataTable.Columns.Add("{6903341F-198A-49BE-AA56-44108C9A0026}", typeof(string));
            dataTable.Columns.Add("{9A41D7C2-6E35-4B8F-A0C3-52F1E8B7D604}", typeof(string));
            OrquestadorEstrategias orquestadorEstrategias = new OrquestadorEstrategias();
            List<Venta> movimientosCajaChica = orquestadorEstrategias.ObtenerMovimientosCajaChica(GetFechaDesde().Value, GetFechaHasta().Value);
            // The id list is taken from every movement, so the zero id of non-invoice movements is
            // included too. One detail query and one discount query then serve the whole loop
            // instead of one query per invoice.
            List<int> idsFacturas = (from movimiento in movimientosCajaChica
                              select movimiento.IdFactura into idFactura
                              select idFactura).Distinct().ToList();
            List<Venta> movimientosCajaChicaDetalles = orquestadorEstrategias.ObtenerMovimientosCajaChicaDetalles(idsFacturas);
            List<Venta> descuentosGeneralesFacturas = orquestadorEstrategias.ObtenerDescuentosGeneralesFacturas(idsFacturas);
            // State of the previous movement, used to write its pending subtotal row: whether it
            // was an invoice, plus its description, subtotal, balance and invoice id.
            bool anteriorEsFactura = false;
            string descripcionAnterior = string.Empty;
            decimal subtotalAnterior = 0m;
            decimal saldoAnterior = 0m;
            int idFacturaAnterior = 0;
            foreach (Venta movimiento in movimientosCajaChica)
            {
                // The pending subtotal is written before the current movement's rows, but only if
                // the previous movement was an invoice and either the description or the invoice
                // id has changed. Consecutive movements with the same invoice and description
                // share one subtotal row at the end of the run. The label gets an extra suffix
                // when the previous description, lowercased, contains a given marker.
                if (anteriorEsFactura && (descripcionAnterior != movimiento.Descripcion || idFacturaAnterior != movimiento.IdFactura))
                {
                    dataTable.Rows.Add(string.Empty, string.Empty, "{F8B8BF27-8473-4548-8C85-A5CB49FBFA99}" + ((descripcionAnterior.ToLower().Contains("{FBF7075B-7922-43AC-A8D3-AAD8680D98B1}")) ? "{527B9BF7-B677-4B17-A78D-3801AADF666A}" : string.Empty), BaseUtil.Round2(subtotalAnterior), string.Empty, string.Empty, string.Empty, saldoAnterior.ToString("{BAAF3289-FE15-486E-BF95-FEC69712DCF4}"));
                }
                if (movimiento.IdFactura > 0)
                {
                    // Counts the rows written for this invoice. Only the first row (count 0)
                    // carries the date, code, type label and seller; later product rows leave
                    // those cells empty. Example: three product lines give one dated row and two
                    // rows showing only amount, units and product. An invoice with no detail lines
                    // gets no such header row at all.
                    int numeroLinea = 0;
                    // Product lines and discounts are matched on the movement's IdFactura, as the
                    // subtotal sum further down is (the detail query fills no Id).
                    foreach (Venta detalle in from n in movimientosCajaChicaDetalles
                                            where n.IdFactura == movimiento.IdFactura
                                            select n)
                    {
                        // The third cell shows the marker string itself when the invoice code
                        // contains it, and a second label otherwise.
                        dataTable.Rows.Add(numeroLinea == 0 ? movimiento.FechaDate.ToString(BaseUtil.FormatoFechaSegundos) : string.Empty, numeroLinea == 0 ? movimiento.Codigo : string.Empty, numeroLinea == 0 ? (movimiento.Codigo.Contains("{73626700-371B-45C6-9B36-EAF0F578563B}") ? "{73626700-371B-45C6-9B36-EAF0F578563B}" : "{C5E81F2A-47B9-4D30-9E6A-1B2F7D8C3A05}") : string.Empty, BaseUtil.Round2(detalle.ImporteProducto), numeroLinea == 0 ? movimiento.Vendedor : string.Empty, detalle.Unidades, detalle.Producto, string.Empty);
                        numeroLinea++;
                    }
                    // General discounts on the invoice follow its product lines, each as a row
                    // with only the discount name and its rounded amount.
                    foreach (Venta descuento in from n in descuentosGeneralesFacturas
                                            where n.IdFactura == movimiento.IdFactura
                                            select n)
                    {
                        dataTable.Rows.Add(string.Empty, string.Empty, descuento.Nombre, BaseUtil.Round2(descuento.ImporteProducto), string.Empty, string.Empty, string.Empty, string.Empty);
                    }
                }
                else
                {
                    // For a non-invoice movement, the amount column shows the balance when the
                    // description contains a given marker, and the movement's Importe otherwise.
                    // Both are rounded by BaseUtil.Round2.
                    decimal monto = movimiento.Descripcion.Contains("{2711B556-95F5-430E-964C-B448B99CA687}") ? BaseUtil.Round2(movimiento.Saldo) : BaseUtil.Round2(movimiento.Importe);
                    string fecha = movimiento.FechaDate.ToString(BaseUtil.FormatoFechaSegundos);
                    string descripcion = movimiento.Descripcion;
                    decimal saldo = movimiento.Saldo;
                    dataTable.Rows.Add(fecha, string.Empty, descripcion, monto, movimiento.Vendedor, string.Empty, string.Empty, saldo.ToString("{BAAF3289-FE15-486E-BF95-FEC69712DCF4}"));
                }
                // These assignments record the current movement as the previous one for the next
                // iteration's subtotal check, and for the row written after the loop.
                anteriorEsFactura = (movimiento.IdFactura > 0);
                descripcionAnterior = movimiento.Descripcion;
                // An invoice whose lowercased description contains a given marker takes its
                // subtotal from the sum of Importe over its detail lines. Any other movement uses
                // its own Importe. The product rows above show ImporteProducto instead, so the two
                // figures need not match.
                if (anteriorEsFactura && movimiento.Descripcion.ToLower().Contains("{25BBEA33-3A44-432A-A9A8-24DC1140E31A}"))
                {
                    subtotalAnterior = (from t in movimientosCajaChicaDetalles
                           where t.IdFactura == movimiento.IdFactura
                           select t).Sum((Venta n) => n.Importe);
                }
                else
                {
                    subtotalAnterior = movimiento.Importe;
                }
                saldoAnterior = movimiento.Saldo;
                idFacturaAnterior = movimiento.IdFactura;
            }
            // This flushes the subtotal of the last movement when it was an invoice; no later
            // movement exists to trigger it inside the loop.
            if (anteriorEsFactura)
            {
                dataTable.Rows.Add(string.Empty, string.Empty, "{F8B8BF27-8473-4548-8C85-A5CB49FBFA99}" + ((descripcionAnterior.ToLower().Contains("{FBF7075B-7922-43AC-A8D3-AAD8680D98B1}")) ? "{527B9BF7-B677-4B17-A78D-3801AADF666A}" : string.Empty), BaseUtil.Round2(subtotalAnterior), string.Empty, string.Empty, string.Empty, saldoAnterior.ToString("{BAAF3289-FE15-486E-BF95-FEC69712DCF4}"));
            }
            return dataTable;
        }

        /// <summary>
        /// Builds a detailed, twelve-column cash movement table for the date range. Each invoice
        /// gives a header row, one row per product line and one row per general discount. Each
        /// other movement gives a single row. Like the small-cash builder, it fetches details and
        /// discounts once for all ids, including the zero id of non-invoice movements, and unwraps
        /// both dates with Value.
        /// </summary>
        private DataTable BuildCashMovementDetailTable()
        {
            DataTable dataTable = new DataTable("{2F49D934-AF88-4D17-B5F3-564CDC73B7DA}");
            OrquestadorUsuarios orquestadorUsuarios = new OrquestadorUsuarios();
            dataTable.Columns.Add("{76218236-C093-49F6-AB9B-A420A4607FFB}", typeof(string));
            dataTable.Columns.Add("{440F14E0-AC4C-4818-B896-7A41D58B7E17}", typeof(string));
            dataTable.Columns.Add("{68EFB08C-7E56-493E-9291-7D3C87A7CFF3}", typeof(string));
            dataTable.Columns.Add("{3C9E2B71-5D48-4A06-B2F1-8E7A6C0D4F93}", typeof(string));
            dataTable.Columns.Add("{A647C612-7441-4936-8323-651E3694EDA3}", typeof(string));
            dataTable.Columns.Add("{611AE3FE-D36D-4191-95AC-479432A07C09}", typeof(string));
            dataTable.Columns.Add("{1178B13D-A347-4CA7-828A-78CBBD13C81E}", typeof(string));
            dataTable.Columns.Add("{8064CAED-303C-4E5A-949E-D4341AA44C83}", typeof(string));
            dataTable.Columns.Add("{6903341F-198A-49BE-AA56-44108C9A0026}", typeof(string));
            dataTable.Columns.Add("{913A9A6C-FD8D-4A8D-82E2-747781977C52}", typeof(decimal));
            dataTable.Columns.Add("{558D084D-0817-468A-BF16-56FF6DAEB746}", typeof(string));
            dataTable.Columns.Add("{9A41D7C2-6E35-4B8F-A0C3-52F1E8B7D604}", typeof(decimal));
            OrquestadorEstrategias orquestadorEstrategias = new OrquestadorEstrategias();
            List<Venta> movimientosCajaChica = orquestadorEstrategias.ObtenerMovimientosCajaChica(GetFechaDesde().Value, GetFechaHasta().Value);
            List<int> idsFacturas = (from movimiento in movimientosCajaChica
                              select movimiento.IdFactura into idFactura
                              select idFactura).Distinct().ToList();
            List<Venta> movimientosCajaChicaDetalles = orquestadorEstrategias.ObtenerMovimientosCajaChicaDetalles(idsFacturas);
            List<Venta> descuentosGeneralesFacturas = orquestadorEstrategias.ObtenerDescuentosGeneralesFacturas(idsFacturas);
            foreach (Venta movimiento in movimientosCajaChica)
            {
                if (movimiento.IdFactura > 0)
                {
                    // The invoice's Nombre is appended to the description, after a separator, only
                    // when it is not empty.
                    string descripcion = movimiento.Descripcion;
                    if (!string.IsNullOrEmpty(movimiento.Nombre))
                    {
                        descripcion = descripcion + "{A09459F8-ABCD-4215-8A5F-D82A105AEA4F}" + movimiento.Nombre;
                    }
                    // Every row is a twelve-slot array prefilled with empty strings, so only the
                    // cells that matter are set. Index 0 is never filled. Indices 9 and 11 are
                    // decimal columns and are assigned in every row shape, because an empty string
                    // would not convert to decimal. Any new row shape must fill them too.
                    object[] filaFactura = new object[12]
                    {
                        string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty,
                        string.Empty, string.Empty
                    };
                    // Header slots: 1 date with seconds, 2 description, 3 code, 4 to 6 monto,
                    // debit and credit formatted as strings, 9 rounded Importe, 10 seller, 11
                    // rounded balance.
                    filaFactura[1] = movimiento.FechaDate.ToString(BaseUtil.FormatoFechaSegundos);
                    filaFactura[2] = descripcion;
                    filaFactura[3] = movimiento.Codigo;
                    filaFactura[4] = movimiento.monto.ToString("{4702E63A-37BE-4491-A298-A70B629205D9}");
                    filaFactura[5] = movimiento.montoDebito.ToString("{4702E63A-37BE-4491-A298-A70B629205D9}");
                    filaFactura[6] = movimiento.montoCredito.ToString("{4702E63A-37BE-4491-A298-A70B629205D9}");
                    filaFactura[9] = BaseUtil.Round2(movimiento.Importe);
                    filaFactura[10] = movimiento.Vendedor;
                    filaFactura[11] = BaseUtil.Round2(movimiento.Saldo);
                    dataTable.Rows.Add(filaFactura);
                    using (IEnumerator<Venta> detalles = (from n in movimientosCajaChicaDetalles
                                                             where n.IdFactura == movimiento.IdFactura
                                                             select n).GetEnumerator())
                    {
                        while (detalles.MoveNext())
                        {
                            Venta detalle = detalles.Current;
                            string producto = detalle.Producto;
                            // A product line with a per-line discount above zero shows that
                            // discount, formatted, inside the product text between two fixed
                            // strings.
                            if (detalle.descuento > 0m)
                            {
                                producto = producto + "{95E053C3-CD40-46A2-A2BD-3B3E6350F934}" + detalle.descuento.ToString("{BAAF3289-FE15-486E-BF95-FEC69712DCF4}") + "{512CE9D4-F002-492C-AE53-1EB4E58455BE}";
                            }
                            // Product rows set only units, product, rounded ImporteProducto,
                            // seller and balance. Seller and balance are repeated from the invoice
                            // on every line.
                            dataTable.Rows.Add(string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, detalle.Unidades, producto, BaseUtil.Round2(detalle.ImporteProducto), movimiento.Vendedor, BaseUtil.Round2(movimiento.Saldo));
                        }
                    }
                    using (IEnumerator<Venta> descuentos = (from n in descuentosGeneralesFacturas
                                                             where n.IdFactura == movimiento.IdFactura
                                                             select n).GetEnumerator())
                    {
                        while (descuentos.MoveNext())
                        {
                            Venta descuento = descuentos.Current;
                            // Discount rows repeat the invoice date, seller and balance, and put
                            // the discount name and rounded amount in the product and amount
                            // slots.
                            object[] filaDescuento = new object[12]
                            {
                                string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty,
                                string.Empty, string.Empty
                            };
                            filaDescuento[1] = movimiento.FechaDate.ToString(BaseUtil.FormatoFechaSegundos);
                            filaDescuento[8] = descuento.Nombre;
                            filaDescuento[9] = BaseUtil.Round2(descuento.ImporteProducto);
                            filaDescuento[10] = movimiento.Vendedor;
                            filaDescuento[11] = BaseUtil.Round2(movimiento.Saldo);
                            dataTable.Rows.Add(filaDescuento);
                        }
                    }
                }
                else
                {
                    // A non-invoice row mirrors the header layout without a code. Its amount is
                    // the balance when the description contains a given marker, and the movement's
                    // Importe otherwise.
                    object[] filaMovimiento = new object[12]
                    {
                        string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty,
                        string.Empty, string.Empty
                    };
                    filaMovimiento[1] = movimiento.FechaDate.ToString(BaseUtil.FormatoFechaSegundos);
                    filaMovimiento[2] = movimiento.Descripcion;
                    filaMovimiento[4] = movimiento.monto.ToString("{4702E63A-37BE-4491-A298-A70B629205D9}");
                    filaMovimiento[5] = movimiento.montoDebito.ToString("{4702E63A-37BE-4491-A298-A70B629205D9}");
                    filaMovimiento[6] = movimiento.montoCredito.ToString("{4702E63A-37BE-4491-A298-A70B629205D9}");
                    filaMovimiento[9] = (movimiento.Descripcion.Contains("{2711B556-95F5-430E-964C-B448B99CA687}") ? BaseUtil.Round2(movimiento.Saldo) : BaseUtil.Round2(movimiento.Importe));
                    filaMovimiento[10] = movimiento.Vendedor;
                    filaMovimiento[11] = BaseUtil.Round2(movimiento.Saldo);
                    dataTable.Rows.Add(filaMovimiento);
                }
            }
            return dataTable;
        }

        /// <summary>
        /// Lists sales per seller for the date range and the include flag, one row per seller with
        /// an empty first cell. When the result does not pass evaluation, it returns a new
        /// DataTable with no columns instead of null.
        /// </summary>
        private DataTable BuildSellerSalesTable()
        {
            DataTable dataTable = new DataTable("{06250A0B-FE0A-4347-A76D-856EF942CCCA}");
            dataTable.Columns.Add("{76218236-C093-49F6-AB9B-A420A4607FFB}", typeof(string));
            dataTable.Columns.Add("{B7DB995C-1D3C-4136-A9A7-9D3C5B0DEA98}", typeof(string));
            dataTable.Columns.Add("{913A9A6C-FD8D-4A8D-82E2-747781977C52}", typeof(decimal));
            ResultadoOperacionGenerica<List<FacturacionVendedorVO>> resultadoOperacionGenerica = new OrquestadorFacturacion().VentasPorVendedores(GetFechaDesde(), GetFechaHasta(), GetIncludeFlag());
            if (!Util.EvaluarResultadoOperacionSinOk(resultadoOperacionGenerica, "{2B9804EE-2309-4BC9-BFC5-98276257E640}"))
            {
                return new DataTable();
            }
            foreach (FacturacionVendedorVO item in resultadoOperacionGenerica.Valores)
            {
                dataTable.Rows.Add(string.Empty, item.NombreVendedor, item.Importe);
            }
            return dataTable;
        }

        /// <summary>
        /// Lists sales per seller for every branch, with the branch name in the first column. It
        /// switches the active branch for each branch and restores the saved one afterwards.
        /// GlobalEntities.Sucursales is set to true only for the duration of the loop.
        /// </summary>
        private DataTable BuildBranchSellerSalesTable()
        {
            DataTable dataTable = new DataTable("{06250A0B-FE0A-4347-A76D-856EF942CCCA}");
            dataTable.Columns.Add("{E3DF154E-5D97-45F2-A676-587EFF4A1635}", typeof(string));
            dataTable.Columns.Add("{B7DB995C-1D3C-4136-A9A7-9D3C5B0DEA98}", typeof(string));
            dataTable.Columns.Add("{913A9A6C-FD8D-4A8D-82E2-747781977C52}", typeof(decimal));
            string sucursalOriginal = Cache.Configuraciones.SucursalEnUso.Clone().ToString();
            List<Sucursal> sucursales = ElleVex.Modelo.Sucursales.ObtenerSucursales();
            GlobalEntities.Sucursales = true;
            foreach (Sucursal sucursal in sucursales)
            {
                try
                {
                    ElleVex.Modelo.Sucursales.SeleccionarSucursal(sucursal.Id.ToString());
                    // The result is used without evaluation. Any exception from the query or from
                    // reading Valores lands in the catch below, where it is logged with the branch
                    // name and message; that branch is skipped and the others still contribute
                    // rows.
                    ResultadoOperacionGenerica<List<FacturacionVendedorVO>> resultadoOperacionGenerica = new OrquestadorFacturacion().VentasPorVendedores(GetFechaDesde(), GetFechaHasta(), GetIncludeFlag());
                    foreach (FacturacionVendedorVO ventasVendedor in resultadoOperacionGenerica.Valores)
                    {
                        dataTable.Rows.Add(sucursal.NombreSucursal, ventasVendedor.NombreVendedor, ventasVendedor.Importe);
                    }
                }
                catch (Exception ex)
                {
                    BaseUtil.LogText(string.Format("{2C09202D-E223-46E2-A81A-E09D417249FB}", sucursal.NombreSucursal, ex.Message), true);
                }
            }
            // The flag is reset and the saved branch restored after the loop. Both steps run once
            // every branch has been tried, even if some of them failed.
            GlobalEntities.Sucursales = false;
            ElleVex.Modelo.Sucursales.SeleccionarSucursal(sucursalOriginal);
            return dataTable;
        }

        /// <summary>
        /// Compares the objective with actual sales per seller. The selected item is passed as a
        /// Vendedor, which is null when it is of another type. Returns null when the result does
        /// not pass evaluation; otherwise it adds one row per seller with objective and amount.
        /// </summary>
        private DataTable BuildSellerObjectiveTable()
        {
            DataTable dataTable = new DataTable("{05F2E66C-7F77-4647-93CA-16B03B46E801}");
            dataTable.Columns.Add("{76218236-C093-49F6-AB9B-A420A4607FFB}", typeof(string));
            dataTable.Columns.Add("{B7DB995C-1D3C-4136-A9A7-9D3C5B0DEA98}", typeof(string));
            dataTable.Columns.Add("{B8B178DA-2A7E-49FD-BEA6-19C98C1F579F}", typeof(string));
            dataTable.Columns.Add("{71C71D91-0AD3-4313-A7BD-FB0D030CC719}", typeof(string));
            Vendedor vendedor = GetSelectedItem(null) as Vendedor;
            ResultadoOperacionGenerica<List<FacturacionVendedorVO>> resultadoOperacionGenerica = new OrquestadorFacturacion().ComparativaObjectivoConVentasPorVendedor(GetFechaDesde(), GetFechaHasta(), vendedor, GetIncludeFlag());
            if (!Util.EvaluarResultadoOperacionSinOk(resultadoOperacionGenerica, "{D470E647-094E-4D90-A700-6A7A46EF6799}"))
            {
                return null;
            }
            foreach (FacturacionVendedorVO item in resultadoOperacionGenerica.Valores)
            {
                dataTable.Rows.Add(string.Empty, item.NombreVendedor, item.Objetivo, item.Importe);
            }
            return dataTable;
        }

        /// <summary>
        /// Lists commissions per seller for the date range, the selected Vendedor (possibly null)
        /// and the include flag. mostrarNoCalculadas is forwarded unchanged to the query. Each row
        /// holds seller, business name, commission, amount and consolidated total. Returns null
        /// when the result does not pass evaluation.
        /// </summary>
        private DataTable BuildSellerCommissionTable(bool mostrarNoCalculadas)
        {
            DataTable dataTable = new DataTable("{84B0F270-ACB4-4E14-BB2F-8472160EC1EC}");
            dataTable.Columns.Add("{76218236-C093-49F6-AB9B-A420A4607FFB}", typeof(string));
            dataTable.Columns.Add("{B7DB995C-1D3C-4136-A9A7-9D3C5B0DEA98}", typeof(string));
            dataTable.Columns.Add("{E20F6647-7921-4821-9125-21ED926FCF62}", typeof(string));
            dataTable.Columns.Add("{C22D5EF3-7ED2-46A4-9C39-01C514995A15}", typeof(string));
            dataTable.Columns.Add("{71C71D91-0AD3-4313-A7BD-FB0D030CC719}", typeof(string));
            dataTable.Columns.Add("{4AD40672-6F4D-4CE4-B063-6C2F287443B2}", typeof(string));
            Vendedor vendedor = GetSelectedItem(null) as Vendedor;
            ResultadoOperacionGenerica<List<FacturacionVendedorVO>> resultadoOperacionGenerica = new OrquestadorFacturacion().ComisionesPorVendedor(GetFechaDesde(), GetFechaHasta(), vendedor, GetIncludeFlag(), mostrarNoCalculadas);
            if (!Util.EvaluarResultadoOperacionSinOk(resultadoOperacionGenerica, "{38530589-6293-4B9A-A30F-E19A2C3591D3}"))
            {
                return null;
            }
            foreach (FacturacionVendedorVO item in resultadoOperacionGenerica.Valores)
            {
                dataTable.Rows.Add(string.Empty, item.NombreVendedor, item.RazonSocial, item.Comision, item.Importe, item.TotalConsolidado);
            }
            return dataTable;
        }

        /// <summary>
        /// Branch-wide version of the commission table: it queries every branch with the same
        /// seller, flag and mostrarNoCalculadas, and puts the branch name first. It uses the same
        /// save, switch and restore sequence and the same GlobalEntities.Sucursales toggle as the
        /// branch sales builder. Failures are logged per branch instead of being evaluated.
        /// </summary>
        private DataTable BuildBranchCommissionTable(bool mostrarNoCalculadas)
        {
            DataTable dataTable = new DataTable("{84B0F270-ACB4-4E14-BB2F-8472160EC1EC}");
            dataTable.Columns.Add("{E3DF154E-5D97-45F2-A676-587EFF4A1635}", typeof(string));
            dataTable.Columns.Add("{B7DB995C-1D3C-4136-A9A7-9D3C5B0DEA98}", typeof(string));
            dataTable.Columns.Add("{E20F6647-7921-4821-9125-21ED926FCF62}", typeof(string));
            dataTable.Columns.Add("{C22D5EF3-7ED2-46A4-9C39-01C514995A15}", typeof(string));
            dataTable.Columns.Add("{71C71D91-0AD3-4313-A7BD-FB0D030CC719}", typeof(string));
            dataTable.Columns.Add("{4AD40672-6F4D-4CE4-B063-6C2F287443B2}", typeof(string));
            Vendedor vendedor = GetSelectedItem(null) as Vendedor;
            string sucursalOriginal = Cache.Configuraciones.SucursalEnUso.Clone().ToString();
            List<Sucursal> sucursales = ElleVex.Modelo.Sucursales.ObtenerSucursales();
            GlobalEntities.Sucursales = true;
            foreach (Sucursal sucursal in sucursales)
            {
                try
                {
                    ElleVex.Modelo.Sucursales.SeleccionarSucursal(sucursal.Id.ToString());
                    ResultadoOperacionGenerica<List<FacturacionVendedorVO>> resultadoOperacionGenerica = new OrquestadorFacturacion().ComisionesPorVendedor(GetFechaDesde(), GetFechaHasta(), vendedor, GetIncludeFlag(), mostrarNoCalculadas);
                    foreach (FacturacionVendedorVO comisionVendedor in resultadoOperacionGenerica.Valores)
                    {
                        dataTable.Rows.Add(sucursal.NombreSucursal, comisionVendedor.NombreVendedor, comisionVendedor.RazonSocial, comisionVendedor.Comision, comisionVendedor.Importe, comisionVendedor.TotalConsolidado);
                    }
                }
                catch (Exception ex)
                {
                    BaseUtil.LogText(string.Format("{2C09202D-E223-46E2-A81A-E09D417249FB}", sucursal.NombreSucursal, ex.Message), true);
                }
            }
            GlobalEntities.Sucursales = false;
            ElleVex.Modelo.Sucursales.SeleccionarSucursal(sucursalOriginal);
            return dataTable;
        }

        /// <summary>
        /// Lists detailed sales for the selected client, or an empty id when the selection is not a
        /// Cliente, within the date range and include flag. The table has six columns, or eight
        /// when Cache.EsIndumentaria is set; the two extra ones (size, under the name from
        /// GetTalleColumnName, and one more) sit between product and quantity.
        /// </summary>
        private DataTable BuildClientSalesTable()
        {
            DataTable dataTable = new DataTable("{F9C4153A-B115-40AF-AEEC-7F48DE31F998}");
            dataTable.Columns.Add("{E20F6647-7921-4821-9125-21ED926FCF62}", typeof(string));
            dataTable.Columns.Add("{440F14E0-AC4C-4818-B896-7A41D58B7E17}", typeof(string));
            dataTable.Columns.Add("{FA2C6B09-0573-45B1-AA48-4502269D1ABE}", typeof(string));
            if (Cache.EsIndumentaria)
            {
                dataTable.Columns.Add(GetTalleColumnName(), typeof(string));
                dataTable.Columns.Add("{76CB0A9D-CE3E-4B1C-AC86-7F06A5A5B36B}", typeof(string));
            }
            dataTable.Columns.Add("{E35B206E-1933-457A-848C-D176485C406F}", typeof(decimal));
            dataTable.Columns.Add("{5342C69B-FEC1-40CE-9A25-39192CBF0C33}", typeof(decimal));
            dataTable.Columns.Add("{913A9A6C-FD8D-4A8D-82E2-747781977C52}", typeof(decimal));
            Cliente cliente = GetSelectedItem(null) as Cliente;
            int? idCliente = (cliente != null) ? new int?(cliente.id) : new int?();
            foreach (Venta item in new OrquestadorEstrategias().ObtenerVentasDetalladasCliente(idCliente, GetFechaDesde(), GetFechaHasta(), GetIncludeFlag()))
            {
                // The row shape is chosen by the same flag that chose the columns, so each row's
                // values line up with the columns created above.
                if (Cache.EsIndumentaria)
                {
                    dataTable.Rows.Add(item.Nombre, item.FechaDate.ToString(BaseUtil.FormatoFecha), item.Producto, item.Talle, item.Color, item.Cantidad, item.precio, item.Importe);
                }
                else
                {
                    dataTable.Rows.Add(item.Nombre, item.FechaDate.ToString(BaseUtil.FormatoFecha), item.Producto, item.Cantidad, item.precio, item.Importe);
                }
            }
            return dataTable;
        }
    }
}
