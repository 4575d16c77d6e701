/*
 * Builds the data tables behind a set of reports, one builder per report, all with the same shape:
 * check the date filters, declare the columns, fetch records from a model or orchestrator call,
 * and append one row per record. Filter values are read from the date pickers, the check box and
 * the combo box through small helpers. Each helper runs its read on the control's dispatcher, so
 * the builders can be called off the UI thread. A builder returns null when validation fails or
 * the fetch returns nothing usable. The multi-branch card report changes the selected branch and a
 * global flag while it runs, then restores both.
 */
namespace PuntoDeVenta
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.IO;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Xml;
    using BaseLibrary;
    using ElleVex.Entities;
    using ElleVex.Entities.ValueObjects;
    using ElleVex.Modelo;
    using Wpf.Library;
    public sealed partial class ControlReportes {
        /// <summary>
        /// Lists every product moved by stock transfers in the picked range. Each transfer's file
        /// is parsed as XML: one user value is read per file, and each stock-movement node becomes
        /// one product. Products are priced from the cached average cost, then written out
        /// clustered by their origin/destination title.
        /// </summary>
        private DataTable BuildTransferenciasReport() {
            #region Validar
            // Both dates are required here. On failure the user gets a warning and null is
            // returned, so no table is built.
            if (GetFechaDesde() == null || GetFechaHasta() == null) {
                Util.ShowWarning(StringTable.nf(-210889273), StringTable.nf(-210889260));
                return null;
            }
            #endregion
            #region Columnas
            // The order of these columns must match the order of the values passed to Rows.Add
            // below, or values land under the wrong header or fail the decimal conversion. The
            // last column is added by name only, so it is a string column.
            System.Data.DataTable dtInforme = new System.Data.DataTable(StringTable.nf(-210883169));
            dtInforme.Columns.Add(StringTable.nf(-210887825), typeof(string));
            dtInforme.Columns.Add(StringTable.nf(-210814288), typeof(string));
            dtInforme.Columns.Add(StringTable.nf(-210814796), typeof(string));
            dtInforme.Columns.Add(StringTable.nf(-210795230), typeof(string));
            dtInforme.Columns.Add(StringTable.nf(-210802593), typeof(decimal));
            dtInforme.Columns.Add(StringTable.nf(-210889199), typeof(decimal));
            dtInforme.Columns.Add(StringTable.nf(-210887811), typeof(decimal));
            dtInforme.Columns.Add(StringTable.nf(-210785037));
            #endregion
            #region Crear Informe
            // The picked dates are passed unchanged. Unlike the remitos and presupuestos reports,
            // the end date is not run through DiaCompleto here.
            List<TransferenciaVO> listaTransferencias = ElleVex.Modelo.Sucursales.ObtenerTransferenciasRealizadas(GetFechaDesde().Value, GetFechaHasta().Value, null);
            List<TransferenciaProdVO> listaProds = new List<TransferenciaProdVO>();
            foreach (TransferenciaVO transf in listaTransferencias) {
                // Each transfer file is read whole into memory before it is parsed. If a file
                // cannot be opened or fails, the outer catch logs it and moves on to the next
                // transfer. Products already added from that file before the failure stay in the
                // list.
                try {
                    using (StreamReader fs = File.OpenText(transf.Archivo)) {
                        // The whole file is held as one string, so memory use grows with file
                        // size.
                        string xMLPrueba = fs.ReadToEnd();
                        XmlDocument doc = new XmlDocument();
                        // With no resolver, loading the document does not fetch external DTDs or
                        // entities referenced by the file.
                        doc.XmlResolver = null;
                        doc.LoadXml(xMLPrueba);
                        string usuario = string.Empty;
                        // The user is read in its own try, so a missing node or attribute only
                        // logs the exception and leaves usuario empty. The product nodes are still
                        // read.
                        try {
                            usuario = doc.SelectSingleNode(StringTable.nf(-210889180)).Attributes[StringTable.nf(-210889157)].InnerText;
                        } catch (Exception ex) {
                            BaseUtil.LogException(ex);
                        }
                        XmlNodeList movimientosStock = doc.SelectNodes(StringTable.nf(-210889143));
                        // Every attribute read here except proveedor is required. A missing one
                        // throws on InnerText, the outer catch logs it, and the rest of that
                        // file's nodes are skipped. proveedor falls back to an empty string when
                        // absent.
                        foreach (XmlNode itemStock in movimientosStock) {
                            // titulo is formatted from the origin and destination attributes, so
                            // products moved between the same pair of branches get the same title
                            // and fall into the same group below.
                            TransferenciaProdVO prod = new TransferenciaProdVO() {
                                usuario = usuario,
                                prodSucId = itemStock.Attributes[StringTable.nf(-210889115)].InnerText,
                                prod = itemStock.Attributes[StringTable.nf(-210889099)].InnerText,
                                codigo = itemStock.Attributes[StringTable.nf(-210777889)].InnerText,
                                sucursalOrigen = itemStock.Attributes[StringTable.nf(-210889088)].InnerText,
                                sucursalDestino = itemStock.Attributes[StringTable.nf(-210889067)].InnerText,
                                cantidad = Util.Parse(itemStock.Attributes[StringTable.nf(-210889045)].InnerText),
                                titulo = string.Format(StringTable.nf(-210889030), itemStock.Attributes[StringTable.nf(-210889088)].InnerText, itemStock.Attributes[StringTable.nf(-210889067)].InnerText),
                                proveedor = itemStock.Attributes[StringTable.nf(-210888981)] != null ? itemStock.Attributes[StringTable.nf(-210888981)].InnerText : string.Empty,
                            };
                            #region Costo
                            // costo keeps its default value when the product is not in the cache
                            // or has no average cost, so such rows still appear.
                            var prodSuc = Cache.GetProductoSuc(prod.prodSucId);
                            if (prodSuc != null && prodSuc.costoPromedio != null)
                                prod.costo = prodSuc.costoPromedio.Value;
                            #endregion
                            listaProds.Add(prod);
                        }
                    }
                } catch (Exception ex) {
                    BaseUtil.LogException(ex);
                }
            }
            // GroupBy keeps groups in the order their key first appears and keeps items in list
            // order within a group. For example, titles A, B, A produce rows A, A, B. Only the
            // order of rows changes; nothing is summed.
            foreach (var aux in listaProds.GroupBy(o => new { o.titulo })) {
                foreach (TransferenciaProdVO item in aux) {
                    // The first column takes the group key; the rest come from the item.
                    // costoTotal is read from the VO rather than computed here.
                    dtInforme.Rows.Add(
                        aux.Key.titulo,
                        item.codigo,
                        item.prod,
                        item.proveedor,
                        item.cantidad,
                        item.costo,
                        item.costoTotal,
                        item.usuario
                        );
                }
            }
            #endregion
            return dtInforme;
        }
        /// <summary>
        /// Dispatcher.Invoke blocks until the delegate has run on the UI thread, so the local holds
        /// the picker value on return. It is null when no start date is picked.
        /// </summary>
        private DateTime? GetFechaDesde() {
            DateTime? desde = null;
            Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)delegate { desde = FromDatePicker.SelectedDate; });
            return desde;
        }
        /// <summary>
        /// Same pattern as GetFechaDesde, for the end picker. Each call reads the picker again, so
        /// builders see its value at the moment of each call.
        /// </summary>
        private DateTime? GetFechaHasta() {
            DateTime? hasta = null;
            Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)delegate { hasta = EndDatePicker.SelectedDate; });
            return hasta;
        }
        /// <summary>
        /// Joins both dates, formatted alike, with separator pieces between them. Both pickers must
        /// have a date: SelectedDate.Value throws on an empty picker, and Dispatcher.Invoke passes
        /// that exception back to the caller.
        /// </summary>
        private string GetUiText() {
            string fechas = null;
            Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)delegate { fechas = (FromDatePicker.SelectedDate.Value.ToString(StringTable.nf(-210881116))
                     + StringTable.nf(-210889171) + StringTable.nf(-210800210) + StringTable.nf(-210889171) + EndDatePicker.SelectedDate.Value.ToString(StringTable.nf(-210881116))); });
            return fechas;
        }
        /// <summary>
        /// IsChecked is a nullable bool; .Value throws if the box is in its indeterminate state, so
        /// the caller needs it checked or unchecked.
        /// </summary>
        private Boolean GetIncludeFlag() {
            Boolean mostrarHora = false;
            Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)delegate { mostrarHora = IncludeDetailsCheckBox.IsChecked.Value; });
            return mostrarHora;
        }
        /// <summary>
        /// Returns the raw selected object, or null when nothing is selected. Callers cast it to
        /// the type they expect.
        /// </summary>
        private object GetSelectedItem(ComboBox cboCboBox = null) {
            object selectedCtrlCombo = null;
            // With no combo box given, the shared FilterComboBox is read.
            Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)delegate { selectedCtrlCombo = (cboCboBox ?? FilterComboBox).SelectedItem; });
            return selectedCtrlCombo;
        }
        /// <summary>
        /// Delivery-note lines for the picked range, one row per detail record. The end date goes
        /// through DiaCompleto before the query.
        /// </summary>
        private DataTable BuildRemitosReport() {
            #region Validar
            if (GetFechaDesde() == null || GetFechaHasta() == null) {
                Util.ShowWarning(StringTable.nf(-210889273), StringTable.nf(-210889260));
                return null;
            }
            #endregion
            #region Columnas
            System.Data.DataTable dtInforme = new System.Data.DataTable(StringTable.nf(-210885839));
            dtInforme.Columns.Add(StringTable.nf(-210828601), typeof(string));
            dtInforme.Columns.Add(StringTable.nf(-210889669), typeof(string));
            dtInforme.Columns.Add(StringTable.nf(-210800897), typeof(string));
            dtInforme.Columns.Add(StringTable.nf(-210888965), typeof(string));
            dtInforme.Columns.Add(StringTable.nf(-210802593), typeof(decimal));
            dtInforme.Columns.Add(StringTable.nf(-210814288), typeof(string));
            dtInforme.Columns.Add(StringTable.nf(-210888946), typeof(string));
            #endregion
            #region Crear Informe
            IEnumerable<FacturaDetalleVO> listaNominas = new OrquestadorRemitos().ObtenerInformeRemitos(GetFechaDesde().Value, GetFechaHasta().Value.DiaCompleto());

            // A null result returns null without a warning. An empty list returns the table with
            // its columns and no rows.
            if (listaNominas == null) return null;
            foreach (FacturaDetalleVO item in listaNominas) {
                dtInforme.Rows.Add(
                    item.fecha.ToString(BaseUtil.FormatoFechaSinHora),
                    item.numeroRemito,
                    item.numero,
                    item.razonSocial,
                    item.cantidad,
                    item.codigo,
                    item.descripcion);
            }
            #endregion
            return dtInforme;
        }
        /// <summary>
        /// One row per budget in the range. The invoice column stays empty when no invoice is
        /// linked, and the annulment column stays empty when fechaAnulacion has no value.
        /// </summary>
        private DataTable BuildPresupuestosReport() {
            #region Validar
            if (GetFechaDesde() == null || GetFechaHasta() == null) {
                Util.ShowWarning(StringTable.nf(-210889273), StringTable.nf(-210889260));
                return null;
            }
            #endregion
            #region Columnas
            System.Data.DataTable dtInforme = new System.Data.DataTable(StringTable.nf(-210894784));
            dtInforme.Columns.Add(StringTable.nf(-210828601), typeof(string));
            dtInforme.Columns.Add(StringTable.nf(-210889669), typeof(string));
            dtInforme.Columns.Add(StringTable.nf(-210828526), typeof(decimal));
            dtInforme.Columns.Add(StringTable.nf(-210888928), typeof(string));
            dtInforme.Columns.Add(StringTable.nf(-210888907), typeof(string));
            #endregion
            #region Crear Informe
            ResultadoOperacionGenerica<List<Presupuesto>> rtdo = new OrquestadorPresupuesto().ObtenerPresupuestos(GetFechaDesde().Value, GetFechaHasta().Value.DiaCompleto());
            // Only a null result is checked here. The rows come from rtdo.Valores.
            if (rtdo == null) return null;

            foreach (Presupuesto item in rtdo.Valores) {
                dtInforme.Rows.Add(
                    item.Fecha.ToString(BaseUtil.FormatoFechaSinHora),
                    item.NroPresupuesto,
                    item.total,
                    item.Factura != null ? item.Factura.numero : string.Empty,
                    item.fechaAnulacion.HasValue ? item.fechaAnulacion.Value.ToString(BaseUtil.FormatoFechaSinHora) : string.Empty
                    );
            }
            #endregion

            return dtInforme;
        }
        /// <summary>
        /// Credit notes from ObtenerNCs whose origen differs from one fixed value.
        /// BuildNotasCreditoOrigenReport uses the same call with the opposite test, so between them
        /// each record fetched goes to exactly one of the two reports.
        /// </summary>
        private DataTable BuildNotasCreditoReport() {
            #region Validar
            if (GetFechaDesde() == null || GetFechaHasta() == null) {
                Util.ShowWarning(StringTable.nf(-210889273), StringTable.nf(-210889260));
                return null;
            }
            #endregion
            #region Columnas
            System.Data.DataTable dtInforme = new System.Data.DataTable(StringTable.nf(-210769427));
            dtInforme.Columns.Add(StringTable.nf(-210887825), typeof(string));
            dtInforme.Columns.Add(StringTable.nf(-210828601), typeof(string));
            dtInforme.Columns.Add(StringTable.nf(-210889669), typeof(string));
            dtInforme.Columns.Add(StringTable.nf(-210828526), typeof(decimal));
            dtInforme.Columns.Add(StringTable.nf(-210888887), typeof(string));
            #endregion
            #region Crear Informe
            ResultadoOperacionGenerica<List<Factura>> rtdo = new OrquestadorFacturacion().ObtenerNCs(GetFechaDesde().Value, GetFechaHasta().Value);
            if (rtdo == null) return null;
            foreach (Factura item in rtdo.Valores) {
                // The first column is filled with an empty string in every row, here and in the
                // other reports that open with the same column.
                if (item.origen != StringTable.nf(-210794794))
                    dtInforme.Rows.Add(
                        string.Empty,
                        item.fecha.ToString(BaseUtil.FormatoFechaSinHora),
                        item.numero,
                        item.total,
                        item.fechaAnulacion.HasValue ? item.fechaAnulacion.Value.ToString(BaseUtil.FormatoFechaSinHora) : string.Empty
                        );
            }
            #endregion

            return dtInforme;
        }
        /// <summary>
        /// Counterpart of BuildNotasCreditoReport: same columns and same fetch, but it keeps only
        /// records whose origen equals the fixed value.
        /// </summary>
        private DataTable BuildNotasCreditoOrigenReport() {
            #region Validar
            if (GetFechaDesde() == null || GetFechaHasta() == null) {
                Util.ShowWarning(StringTable.nf(-210889273), StringTable.nf(-210889260));
                return null;
            }
            #endregion
            #region Columnas
            System.Data.DataTable dtInforme = new System.Data.DataTable(StringTable.nf(-210769427));
            dtInforme.Columns.Add(StringTable.nf(-210887825), typeof(string));
            dtInforme.Columns.Add(StringTable.nf(-210828601), typeof(string));
            dtInforme.Columns.Add(StringTable.nf(-210889669), typeof(string));
            dtInforme.Columns.Add(StringTable.nf(-210828526), typeof(decimal));
            dtInforme.Columns.Add(StringTable.nf(-210888887), typeof(string));
            #endregion
            #region Crear Informe
            ResultadoOperacionGenerica<List<Factura>> rtdo = new OrquestadorFacturacion().ObtenerNCs(GetFechaDesde().Value, GetFechaHasta().Value);
            if (rtdo == null) return null;
            foreach (Factura item in rtdo.Valores) {
                if (item.origen == StringTable.nf(-210794794))
                    dtInforme.Rows.Add(
                        string.Empty,
                        item.fecha.ToString(BaseUtil.FormatoFechaSinHora),
                        item.numero,
                        item.total,
                        item.fechaAnulacion.HasValue ? item.fechaAnulacion.Value.ToString(BaseUtil.FormatoFechaSinHora) : string.Empty
                        );
            }
            #endregion

            return dtInforme;
        }
        /// <summary>
        /// Supplier contact list. There is no date check, and the empty string passed as the filter
        /// argument is not taken from the UI.
        /// </summary>
        private DataTable BuildProveedoresReport() {
            #region Columnas
            System.Data.DataTable dtInforme = new System.Data.DataTable(StringTable.nf(-210816752));
            dtInforme.Columns.Add(StringTable.nf(-210814266), typeof(string));
            dtInforme.Columns.Add(StringTable.nf(-210828545), typeof(string));
            dtInforme.Columns.Add(StringTable.nf(-210822527), typeof(string));
            dtInforme.Columns.Add(StringTable.nf(-210888867), typeof(string));
            dtInforme.Columns.Add(StringTable.nf(-210807443), typeof(string));
            dtInforme.Columns.Add(StringTable.nf(-210888852), typeof(string));
            #endregion
            #region Crear Informe
            ResultadoOperacionGenerica<List<Proveedor>> rtdo = new OrquestadorProveedores().ObtenerProveedores(string.Empty);
            if (rtdo == null) return null;
            foreach (Proveedor item in rtdo.Valores) {
                dtInforme.Rows.Add(item.nombre, item.razonSocial, item.cuit, item.telefono, item.direccion, item.email);
            }
            #endregion

            return dtInforme;
        }
        /// <summary>
        /// One row per supplier returned by the debt query, with the current-account balance in the
        /// decimal column. No filters are read.
        /// </summary>
        private DataTable BuildProveedoresDeudaReport() {
            #region Columnas
            System.Data.DataTable dtInforme = new System.Data.DataTable(StringTable.nf(-210892777));
            dtInforme.Columns.Add(StringTable.nf(-210887825), typeof(string));
            dtInforme.Columns.Add(StringTable.nf(-210814266), typeof(string));
            dtInforme.Columns.Add(StringTable.nf(-210828545), typeof(string));
            dtInforme.Columns.Add(StringTable.nf(-210889295), typeof(decimal));
            #endregion
            #region Crear Informe
            ResultadoOperacionGenerica<List<Proveedor>> rtdo = new OrquestadorProveedores().ObtenerProveedoresConDeuda();
            if (rtdo == null) return null;
            foreach (Proveedor item in rtdo.Valores) {
                dtInforme.Rows.Add(
                    string.Empty,
                    item.nombre,
                    item.razonSocial,
                    item.saldoCtaCte
                    );
            }
            #endregion

            return dtInforme;
        }
        /// <summary>
        /// Purchase lines for the range, optionally narrowed to the supplier picked in
        /// FilterComboBox. The amount column is signed by invoice type.
        /// </summary>
        private DataTable BuildComprasReport() {
            #region Validar
            if (GetFechaDesde() == null || GetFechaHasta() == null) {
                Util.ShowWarning(StringTable.nf(-210889273), StringTable.nf(-210888840));
                return null;
            }
            #endregion
            #region Columnas
            System.Data.DataTable dtInforme = new System.Data.DataTable(StringTable.nf(-210888790));
            dtInforme.Columns.Add(StringTable.nf(-210887825), typeof(string));
            dtInforme.Columns.Add(StringTable.nf(-210814266), typeof(string));
            dtInforme.Columns.Add(StringTable.nf(-210828601), typeof(string));
            dtInforme.Columns.Add(StringTable.nf(-210814796), typeof(string));
            dtInforme.Columns.Add(StringTable.nf(-210802593), typeof(decimal));
            dtInforme.Columns.Add(StringTable.nf(-210888765), typeof(decimal));
            dtInforme.Columns.Add(StringTable.nf(-210828526), typeof(decimal));
            #endregion
            #region Crear Informe
            // The as cast yields null both when nothing is selected and when the selection is not
            // a Proveedor. In either case proveedorId is null.
            Proveedor prov = GetSelectedItem() as Proveedor;
            int? proveedorId = prov != null ? prov.id : (int?)null;
            List<Compra> rtdoCompra = new OrquestadorCompra().ObtenerComprasProveedores(GetFechaDesde().Value, GetFechaHasta().Value, proveedorId);
            // Unlike the other builders, a null result here returns an empty table with no columns
            // instead of null.
            if (rtdoCompra == null)
                return new System.Data.DataTable();
            string prodAnulado = string.Empty;
            foreach (Compra item in rtdoCompra) {
                // When the product has an annulling user, its description goes through a wrapping
                // format; otherwise the plain description is used. The variable is overwritten on
                // each pass.
                prodAnulado = item.Producto.idUsuarioAnula.HasValue ? string.Format(StringTable.nf(-210888743), item.Producto.descripcion) : item.Producto.descripcion;
                // The date column receives the raw fecha value, which the string column converts
                // to text. The total is negated when the invoice type code contains one fixed
                // string; for example, a total of 150 becomes -150.
                dtInforme.Rows.Add(
                    string.Empty,
                    item.Proveedor.nombre,
                    item.FacturaCompra.fecha,
                    string.Format(StringTable.nf(-210826131), item.Producto.codigo, prodAnulado),
                    item.cantidad,
                    item.precioUnitario,
                    ((item.FacturaCompra.TipoFactura != null) && (item.FacturaCompra.TipoFactura.codigo.Contains(StringTable.nf(-210769427))))
                    ? (item.total * -1)
                    : item.total
                    );
            }
            #endregion
            return dtInforme;
        }
        /// <summary>
        /// Daily profit lines. The nullable dates are passed straight through. Each amount is
        /// rounded with Round2 after it is computed.
        /// </summary>
        private DataTable BuildGananciaReport() {
            #region Validar
            if (GetFechaDesde() == null || GetFechaHasta() == null) {
                Util.ShowWarning(StringTable.nf(-210889273), StringTable.nf(-210888840));
                return null;
            }
            #endregion
            #region Columnas
            System.Data.DataTable dtInforme = new System.Data.DataTable(StringTable.nf(-210886660));
            dtInforme.Columns.Add(StringTable.nf(-210887825), typeof(string));
            dtInforme.Columns.Add(StringTable.nf(-210828601), typeof(string));
            dtInforme.Columns.Add(StringTable.nf(-210814796), typeof(string));
            dtInforme.Columns.Add(StringTable.nf(-210770944), typeof(decimal));
            dtInforme.Columns.Add(StringTable.nf(-210795269), typeof(decimal));
            dtInforme.Columns.Add(StringTable.nf(-210828526), typeof(decimal));
            dtInforme.Columns.Add(StringTable.nf(-210889640), typeof(decimal));
            dtInforme.Columns.Add(StringTable.nf(-210887793), typeof(decimal));
            #endregion
            #region Crear Informe
            // Both dates were checked non-null above, yet the calls here re-read the pickers and
            // pass nullable values.
            List<GananciaVO> listaNominas = new OrquestadorFacturacion().ObtenerGananciaDiaria(GetFechaDesde(), GetFechaHasta());
            if (listaNominas == null) return null;
            foreach (GananciaVO item in listaNominas) {
                // A MinValue date is shown as fixed text instead of a formatted date. The first
                // amount is Total + Descuentos; for example, Total 90 and Descuentos 10 give 100,
                // followed by 10 and 90 in the next two columns.
                dtInforme.Rows.Add(string.Empty, item.Fecha == DateTime.MinValue ? StringTable.nf(-210888721) : item.Fecha.ToString(StringTable.nf(-210879425)),
                    item.Producto, BaseUtil.Round2(item.Total + item.Descuentos), BaseUtil.Round2(item.Descuentos),
                    BaseUtil.Round2(item.Total), BaseUtil.Round2(item.Costos), BaseUtil.Round2(item.Ganancia));
            }
            #endregion

            return dtInforme;
        }
        /// <summary>
        /// Card sales from every branch in one table, with each row tagged by branch name. The
        /// model's selected branch is switched for each query and restored afterwards.
        /// </summary>
        private DataTable BuildVentasTarjetaSucursalesReport() {
            #region Validar
            // The warning appears only when both dates are empty. If just one is set, the other is
            // passed on as null.
            if (GetFechaDesde() == null && GetFechaHasta() == null) {
                Util.ShowWarning(StringTable.nf(-210889273), StringTable.nf(-210890741));
                return null;
            }
            #endregion
            #region Columnas
            System.Data.DataTable dtInforme = new System.Data.DataTable(StringTable.nf(-210894364));
            dtInforme.Columns.Add(StringTable.nf(-210887825), typeof(string));
            dtInforme.Columns.Add(StringTable.nf(-210828408), typeof(string));
            dtInforme.Columns.Add(StringTable.nf(-210889627), typeof(string));
            dtInforme.Columns.Add(StringTable.nf(-210889616), typeof(string));
            dtInforme.Columns.Add(StringTable.nf(-210890683), typeof(string));
            dtInforme.Columns.Add(StringTable.nf(-210828601), typeof(string));
            dtInforme.Columns.Add(StringTable.nf(-210889669), typeof(string));
            dtInforme.Columns.Add(StringTable.nf(-210889602), typeof(decimal));
            dtInforme.Columns.Add(StringTable.nf(-210889582), typeof(decimal));
            dtInforme.Columns.Add(StringTable.nf(-210887709), typeof(string));
            #endregion
            #region Crear Informe
            // The current branch is kept as text before the loop changes the selection, so it can
            // be restored at the end.
            string sucursalActual = Cache.Configuraciones.SucursalEnUso.Clone().ToString();
            List<Sucursal> listaSucursales = ElleVex.Modelo.Sucursales.ObtenerSucursales();
            // GlobalEntities.Sucursales is set for the whole loop and cleared after it. Both the
            // flag and the selected branch are shared state, changed here while the queries run.
            GlobalEntities.Sucursales = true;
            foreach (Sucursal sucursal in listaSucursales) {
                try {
                    // A failure while selecting a branch or querying it is logged with the branch
                    // name and message, and the loop moves on. Rows already added for that branch
                    // stay in the table.
                    ElleVex.Modelo.Sucursales.SeleccionarSucursal(sucursal.Id.ToString());
                    // The filters are read again through the dispatcher for every branch.
                    foreach (FacturaVO item in new OrquestadorFacturacion().ObtenerFacturasConTarjeta(GetFechaDesde(), GetFechaHasta(), GetIncludeFlag()).Valores) {
                        // The payment label is one of two values, chosen by whether idTipoPago is
                        // 2. The first amount is TotalTipoPago unless it is zero, in which case
                        // TotalCaja is used. For example, TotalTipoPago 0 and TotalCaja 500 show
                        // 500.
                        dtInforme.Rows.Add(string.Empty,
                            sucursal.NombreSucursal,
                            item.idTipoPago == 2 ? StringTable.nf(-210890656) : StringTable.nf(-210890670),
                            item.Tarjeta,
                            item.cantidadCuotas,
                            item.fecha == DateTime.MinValue ? StringTable.nf(-210890617) : item.fecha.ToString(StringTable.nf(-210890643)),
                            item.numero,
                            item.TotalTipoPago == 0 ? item.TotalCaja : item.TotalTipoPago,
                            item.total,
                            item.Vendedor);
                    }
                } catch (Exception ex) {
                    BaseUtil.LogText(string.Format(StringTable.nf(-210890605), sucursal.NombreSucursal, ex.Message), true);
                }
            }
            // The flag is cleared and the branch restored even when some branches failed, because
            // each failure was caught inside the loop.
            GlobalEntities.Sucursales = false;
            ElleVex.Modelo.Sucursales.SeleccionarSucursal(sucursalActual);
            #endregion

            return dtInforme;
        }
        /// <summary>
        /// Single-branch version of the card report with two extra columns, lot number and voucher
        /// number.
        /// </summary>
        private DataTable BuildFacturasTarjetaReport() {
            #region Validar
            if (GetFechaDesde() == null && GetFechaHasta() == null) {
                Util.ShowWarning(StringTable.nf(-210889273), StringTable.nf(-210890741));
                return null;
            }
            #endregion
            #region Columnas
            System.Data.DataTable dtInforme = new System.Data.DataTable(StringTable.nf(-210894364));
            dtInforme.Columns.Add(StringTable.nf(-210887825), typeof(string));
            dtInforme.Columns.Add(StringTable.nf(-210889627), typeof(string));
            dtInforme.Columns.Add(StringTable.nf(-210889616), typeof(string));
            dtInforme.Columns.Add(StringTable.nf(-210890683), typeof(string));
            dtInforme.Columns.Add(StringTable.nf(-210890562), typeof(string));
            dtInforme.Columns.Add(StringTable.nf(-210828589), typeof(string));
            dtInforme.Columns.Add(StringTable.nf(-210828601), typeof(string));
            dtInforme.Columns.Add(StringTable.nf(-210889669), typeof(string));
            dtInforme.Columns.Add(StringTable.nf(-210889602), typeof(decimal));
            dtInforme.Columns.Add(StringTable.nf(-210889582), typeof(decimal));
            dtInforme.Columns.Add(StringTable.nf(-210887709), typeof(string));
            #endregion
            #region Crear Informe
            ResultadoOperacionGenerica<List<FacturaVO>> listaNominas = new OrquestadorFacturacion().ObtenerFacturasConTarjeta(GetFechaDesde(), GetFechaHasta(), GetIncludeFlag());
            // When the result does not pass EvaluarResultadoOperacionSinOk, null is returned and
            // no rows are built.
            if (!Util.EvaluarResultadoOperacionSinOk(listaNominas, StringTable.nf(-210890551))) return null;

            foreach (FacturaVO item in listaNominas.Valores) {
                dtInforme.Rows.Add(string.Empty,
                    item.idTipoPago == 2 ? StringTable.nf(-210890656) : StringTable.nf(-210890670),
                    item.Tarjeta,
                    item.cantidadCuotas,
                    item.numeroLote,
                    item.numeroComprobante,
                    item.fecha == DateTime.MinValue ? StringTable.nf(-210890617) : item.fecha.ToString(StringTable.nf(-210890643)),
                    item.numero,
                    item.TotalTipoPago == 0 ? item.TotalCaja : item.TotalTipoPago,
                    item.total,
                    item.Vendedor);
            }
            #endregion

            return dtInforme;
        }
        /// <summary>
        /// Variant built on ObtenerFacturasConTarjetaE. The payment label comes from
        /// GetTipoPagoLabel, and the cash and card amounts get separate columns.
        /// </summary>
        private DataTable BuildFacturasTarjetaEReport() {
            #region Validar
            if (GetFechaDesde() == null && GetFechaHasta() == null) {
                Util.ShowWarning(StringTable.nf(-210889273), StringTable.nf(-210890741));
                return null;
            }
            #endregion
            #region Columnas
            System.Data.DataTable dtInforme = new System.Data.DataTable(StringTable.nf(-210894364));
            dtInforme.Columns.Add(StringTable.nf(-210887825), typeof(string));
            dtInforme.Columns.Add(StringTable.nf(-210889627), typeof(string));
            dtInforme.Columns.Add(StringTable.nf(-210889616), typeof(string));
            dtInforme.Columns.Add(StringTable.nf(-210890683), typeof(string));
            dtInforme.Columns.Add(StringTable.nf(-210828601), typeof(string));
            dtInforme.Columns.Add(StringTable.nf(-210889669), typeof(string));
            dtInforme.Columns.Add(StringTable.nf(-210889562), typeof(decimal));
            dtInforme.Columns.Add(StringTable.nf(-210889539), typeof(decimal));
            dtInforme.Columns.Add(StringTable.nf(-210887709), typeof(string));
            #endregion
            #region Crear Informe
            ResultadoOperacionGenerica<List<FacturaVO>> listaNominas = new OrquestadorFacturacion().ObtenerFacturasConTarjetaE(GetFechaDesde(), GetFechaHasta(), GetIncludeFlag());
            if (!Util.EvaluarResultadoOperacionSinOk(listaNominas, StringTable.nf(-210890551))) return null;

            foreach (FacturaVO item in listaNominas.Valores) {
                dtInforme.Rows.Add(string.Empty,
                    GetTipoPagoLabel(item.idTipoPago),
                    item.Tarjeta,
                    item.cantidadCuotas,
                    item.fecha == DateTime.MinValue ? StringTable.nf(-210890617) : item.fecha.ToString(StringTable.nf(-210890643)),
                    item.numero,
                    new int[] { 7, 8, 9 }.Contains(item.idTipoFactura) ? item.TotalCaja : item.Efectivo,
                    item.Tarjetas,
                    item.Vendedor);
            }
            #endregion

            return dtInforme;
        }
        /// <summary>
        /// Maps payment ids 1, 2 and 3 to their labels. Any other id, including 0 and negative
        /// values, gets the default label. The labels for 2 and 3 are the same strings the other
        /// card reports choose between.
        /// </summary>
        private string GetTipoPagoLabel(int tipoPago) {
            switch (tipoPago) {
                case 1:
                    return StringTable.nf(-210890516);
                case 2:
                    return StringTable.nf(-210890656);
                case 3:
                    return StringTable.nf(-210890670);
                default:
                    return StringTable.nf(-210769427);
            }
        }
        /// <summary>
        /// One row per sold line paid by card, with code, product, quantity, price and the card
        /// total.
        /// </summary>
        private DataTable BuildVentasTarjetaDetalladoReport() {
            #region Validar
            if (GetFechaDesde() == null && GetFechaHasta() == null) {
                Util.ShowWarning(StringTable.nf(-210889273), StringTable.nf(-210890741));
                return null;
            }
            #endregion
            #region Columnas
            System.Data.DataTable dtInforme = new System.Data.DataTable(StringTable.nf(-210894364));
            dtInforme.Columns.Add(StringTable.nf(-210887825), typeof(string));
            dtInforme.Columns.Add(StringTable.nf(-210828601), typeof(string));
            dtInforme.Columns.Add(StringTable.nf(-210889669), typeof(string));
            dtInforme.Columns.Add(StringTable.nf(-210814288), typeof(string));
            dtInforme.Columns.Add(StringTable.nf(-210814796), typeof(string));
            dtInforme.Columns.Add(StringTable.nf(-210802593), typeof(decimal));
            dtInforme.Columns.Add(StringTable.nf(-210888765), typeof(decimal));
            dtInforme.Columns.Add(StringTable.nf(-210828526), typeof(decimal));
            dtInforme.Columns.Add(StringTable.nf(-210887709), typeof(string));
            #endregion
            #region Crear Informe
            ResultadoOperacionGenerica<List<Venta>> listaNominas = new OrquestadorFacturacion().ObtenerFacturasConTarjetaDetallado(GetFechaDesde(), GetFechaHasta(), GetIncludeFlag());
            if (!Util.EvaluarResultadoOperacionSinOk(listaNominas, StringTable.nf(-210890551))) return null;

            foreach (Venta item in listaNominas.Valores) {
                dtInforme.Rows.Add(string.Empty,
                    item.FechaDate > DateTime.MinValue ? item.FechaDate.ToString(StringTable.nf(-210890643)) : string.Empty,
                    item.numero,
                    item.Codigo,
                    item.Producto,
                    item.Cantidad,
                    item.precio,
                    item.totalTarjeta,
                    item.Nombre);
            }
            #endregion

            return dtInforme;
        }
        /// <summary>
        /// Current-account invoices for the range. The first amount falls back to total when
        /// TotalTipoPago is zero; the next columns hold totalEfectivo and total.
        /// </summary>
        private DataTable BuildCtaCteReport() {
            #region Validar
            if (GetFechaDesde() == null && GetFechaHasta() == null) {
                Util.ShowWarning(StringTable.nf(-210889273), StringTable.nf(-210890741));
                return null;
            }
            #endregion
            #region Columnas
            System.Data.DataTable dtInforme = new System.Data.DataTable(StringTable.nf(-210894364));
            dtInforme.Columns.Add(StringTable.nf(-210887825), typeof(string));
            dtInforme.Columns.Add(StringTable.nf(-210890501), typeof(string));
            dtInforme.Columns.Add(StringTable.nf(-210889669), typeof(string));
            dtInforme.Columns.Add(StringTable.nf(-210795163), typeof(decimal));
            dtInforme.Columns.Add(StringTable.nf(-210889517), typeof(decimal));
            dtInforme.Columns.Add(StringTable.nf(-210828526), typeof(decimal));
            dtInforme.Columns.Add(StringTable.nf(-210887709), typeof(string));
            #endregion
            #region Crear Informe
            ResultadoOperacionGenerica<List<FacturaVO>> listaNominas = new OrquestadorFacturacion().ObtenerFacturasCtaCte(this.GetFechaDesde(), this.GetFechaHasta(), this.GetIncludeFlag());
            if (!Util.EvaluarResultadoOperacionSinOk(listaNominas, StringTable.nf(-210890551))) return null;

            foreach (FacturaVO item in listaNominas.Valores) {
                dtInforme.Rows.Add(string.Empty,
                    item.fecha == DateTime.MinValue ? StringTable.nf(-210890617) : item.fecha.ToString(StringTable.nf(-210890643)),
                    item.numero,
                    item.TotalTipoPago == 0 ? (item.total) : item.TotalTipoPago,
                    item.totalEfectivo,
                    item.total,
                    item.Vendedor);
            }
            #endregion

            return dtInforme;
        }
    }
}
