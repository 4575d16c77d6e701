/*
 * Provides a panel that builds the CITI sales and purchase reports in two stages. In the first
 * stage it switches through each checked branch, collects the VAT sales or purchase rows for the
 * chosen date range, and saves them as .xlsx sheets with SpreadsheetLight, optionally one file per
 * branch. In the second stage it reads spreadsheets picked by the user, whose column positions
 * match those exports, and turns each row into fixed-width text lines. These lines go to a main
 * file and a per-rate file in a chosen folder. RadioVentas picks sales or purchases in both
 * stages, and the archivosImportacion field carries the picked spreadsheets from the file picker
 * to the text generators.
 */
using BaseLibrary;
using ElleVex.Entities;
using ElleVex.Entities.ValueObjects;
using ElleVex.Modelo;
using Microsoft.Windows.Controls;
using SpreadsheetLight;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using Wpf.Library;
using CheckBox = System.Windows.Controls.CheckBox;
using UserControl = System.Windows.Controls.UserControl;

namespace PuntoDeVenta
{
    /// <summary>
    /// Interaction logic for ControlCITIAFIP.xaml
    /// </summary>
    public sealed partial class ControlCITIAFIP : UserControl, IPopupChild, IPopupChildClose
    {
        
        #region IPopunChildCerrar

        /// <summary>
        /// Raised with true when training mode blocks the export, so the hosting popup can close
        /// this control. Nothing is raised if no handler is attached.
        /// </summary>
        public event EventHandler<GenericEventArgs<bool>> DebeCerrar;

        #endregion
                
        /// <summary>
        /// Fills SucursalesPanel with CheckBoxes whose CommandParameter holds a branch identifier
        /// as text. EjecutarRetencionRG156 later reads those parameters back from the checked
        /// boxes. Any failure goes to Util.HandleException, which can leave the panel partly
        /// filled.
        /// </summary>
        public ControlCITIAFIP()
        {
            try
            {
                InitializeComponent();

                // With extended security a single checkbox is offered, bound to the branch number
                // from the configuration, so only that branch can be chosen.
                if (Cache.Configuraciones.UsaSeguridadExtendida)
                {
                    this.SucursalesPanel.Children.Add(new CheckBox 
                    {
                         Content = global::StringTable.Lookup(-210828980),
                          CommandParameter = Cache.Configuraciones.nroSucursal,
                           Margin = new Thickness(5)
                    });
                }
                else
                {
                    // Otherwise every branch returned by ObtenerSucursales gets a checkbox
                    // labelled with its name and carrying Id.ToString() as the parameter.
                    foreach (Sucursal sucursal in ElleVex.Modelo.Sucursales.ObtenerSucursales())
                    {
                        this.SucursalesPanel.Children.Add(new CheckBox 
                        {
                            Content = sucursal.NombreSucursal,
                            CommandParameter = sucursal.Id.ToString(),
                            Margin = new Thickness(5)
                        });
                    }
                }
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }
        
        #region Eventos Vista

        /// <summary>
        /// Handler for the finish button of the Excel stage. In training mode it warns, asks the
        /// host to close through DebeCerrar and returns without exporting.
        /// </summary>
        private void TerminarClickEventHandler(object sender, RoutedEventArgs e)
        {
            try
            {
                if (Cache.EsModoEntrenamiento)
                {
                    Util.ShowWarning("Retencion 344", "Esta funcionalidad no puede realizarse en modo entrenamiento.");
                    if (DebeCerrar != null)
                    {
                        DebeCerrar(this, new GenericEventArgs<bool>(true));
                    }
                    return;
                }

                // Outside training mode the validation and export run, and any exception they
                // throw ends up in Util.HandleException.
                this.EjecutarRetencionRG156();
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        /// <summary>
        /// Validates the form and dispatches to the sales or purchase Excel export. Each failed
        /// check shows a warning and returns before any dialog opens or any branch is switched.
        /// </summary>
        private void EjecutarRetencionRG156()
        {
            var archivoretencion = "RetencionRG156";
            // The folder checked is the configured dropbox path with RetencionRG156 appended, and
            // it must exist before anything else is validated.
            var dropbox = Path.Combine(Cache.Configuraciones.dropbox, archivoretencion);

            if (!Directory.Exists(dropbox))
            {
                Util.ShowWarning("Retencion 344", "No se encontró el directorio de dropbox en la configuración de sucursal.");
                return;
            }
                       
            var desde = this.FromDatePicker.SelectedDate;
            var hasta = this.ToDatePicker.SelectedDate;

            // Both pickers must hold a value. The export methods read the same nullable
            // SelectedDate values again when querying.
            if (!desde.HasValue || !hasta.HasValue)
            {
                Util.ShowWarning("Retencion 344", "Debe indicar un periodo de fechas.");
                return;
            }

            // The range must start and end in the same month, compared through the Month property
            // of each date.
            if (desde.Value.Month != hasta.Value.Month)
            {
                Util.ShowWarning("Retencion 344", "Los meses en el periodo indicado no coinciden.");
                return;
            }

            var sucursales = new List<string>();

            // Each child is cast with as and its IsChecked examined. A null (indeterminate) state
            // counts as not checked. The collected values are the CommandParameter strings set in
            // the constructor.
            foreach (var control in this.SucursalesPanel.Children)
            {
                var checkbox = control as CheckBox;

                if (checkbox.IsChecked.HasValue)
                {
                    if (checkbox.IsChecked.Value)
                    {
                        sucursales.Add(checkbox.CommandParameter.ToString());
                    }
                }
            }
			
			// With no branch checked the method stops here and nothing is exported.
			if (sucursales.Count == 0)
			{
				Util.ShowWarning("Control CITI", "No se ha seleccionado ninguna sucursal.");
                return;
			}

            // When RadioVentas is checked the sales rows are exported; otherwise the purchase
            // export runs with the same branch list.
            if (this.RadioVentas.IsChecked.Value)
            {
                this.GenerarRetencionYPercepcionTXT(sucursales);
            }
            else
            {
                this.GenerarComprasYPercepcionesTXT(sucursales);
            }
        }

        /// <summary>
        /// Exports VAT sales for the checked branches to one or more .xlsx files. It asks for the
        /// destination first, then selects each checked branch in turn, collects rows from
        /// ObtenerIVAVentas, restores the original branch and writes the sheets. Rows are held as
        /// object arrays whose index 12 holds the branch identifier, which drives the optional
        /// per-branch split.
        /// </summary>
        private void GenerarRetencionYPercepcionTXT(List<string> sucursales)
        {
            var ventasAExportar = new List<object[]>();

            var destinoArchivoRetecion = new SaveFileDialog
            {
                Filter = "Archivos Excel: (*.xlsx) |*.xlsx"
            };

            // Cancelling the save dialog returns before the global branch state or the flag is
            // touched.
            if (destinoArchivoRetecion.ShowDialog() != DialogResult.OK)
            {
                return;
            }

            // The current branch is captured as text before the loop so it can be selected again
            // once every branch has been queried.
            var sucursalSeleccionada = Cache.Configuraciones.SucursalEnUso.Clone().ToString();
            // GlobalEntities.Sucursales stays true for the whole multi-branch query and is set
            // back to false right after the loop.
            GlobalEntities.Sucursales = true;
            // One orchestrator instance serves every branch in the loop.
            OrquestadorFacturacion orquestador = new OrquestadorFacturacion();

            foreach (var sucursal in sucursales)
            {
                try
                {
                    // The active branch is switched before the query, so ObtenerIVAVentas runs
                    // with that branch selected.
                    ElleVex.Modelo.Sucursales.SeleccionarSucursal(sucursal);

                    // The date pickers are passed as nullable values; the earlier validation
                    // guarantees both are set.
                    var ivaVentas = orquestador.ObtenerIVAVentas(FromDatePicker.SelectedDate, ToDatePicker.SelectedDate);

                    if (!ivaVentas.HuboError)
                    {
                        foreach (var ivaventa in ivaVentas.Valores)
                        {
                            // Amounts are stored with Math.Abs, so negative amounts appear
                            // positive, and a null CUIT or business name becomes an empty string.
                            // Index order: date text, invoice type, invoice number, CUIT, name,
                            // total, base 21, VAT 21, base 10.5, VAT 10.5, base 0, perceptions,
                            // branch identifier.
                            ventasAExportar.Add(new object[] 
                            {
                                ivaventa.Fecha.ToString("dd/MM/yyyy"),
                                ivaventa.TipoFactura,
                                ivaventa.Factura,
                                ivaventa.CUIT ?? string.Empty,
                                ivaventa.RazonSocial ?? string.Empty,
                                Math.Abs(ivaventa.Total),
                                Math.Abs(ivaventa.Total21),
                                Math.Abs(ivaventa.IVA_21),
                                Math.Abs(ivaventa.Total105),
                                Math.Abs(ivaventa.IVA_105),
                                Math.Abs(ivaventa.Total0),
                                Math.Abs(ivaventa.Percepciones),
                                sucursal
                            });
                        }
                    }
                    else
                    {
                        // On a failed query the user is warned. When an exception is attached it
                        // is rethrown so the catch below logs it. Either way the loop goes on with
                        // the next branch.
                        Util.ShowWarning("Control CITI", string.Format("No se pudieron obtener los datos de ventas para la sucursal {0}: {1}", sucursal, ivaVentas.Excepcion != null ? ivaVentas.Excepcion.Message : string.Empty));

                        if (ivaVentas.Excepcion != null)
                        {
                            throw ivaVentas.Excepcion;
                        }
                    }
                }
                catch (Exception exception)
                {
                    // Failures are logged per branch and do not stop the export, so the output
                    // lacks rows for any branch that failed.
                    BaseUtil.LogText(String.Format("Error al obtener los datos para la sucursal {0}: {1}", sucursal, exception.Message), true);
                }
            }

            // Restores the global flag and the branch that was selected before the export.
            GlobalEntities.Sucursales = false;
            ElleVex.Modelo.Sucursales.SeleccionarSucursal(sucursalSeleccionada);

            // A list holding a single empty string means one combined file. The loop below treats
            // that empty entry as no filter.
            var sucursalesSeparadas = new List<String>()
            {
                string.Empty
            };

            // Answering yes replaces the list with the checked branch identifiers, producing one
            // file per branch instead of one combined file.
            if (Util.ShowQuestion("Control CITI", "¿Deseea generar un archivo Excel con un tab por sucursal?"))
            {
                sucursalesSeparadas = sucursales;
            }

            foreach (var sucursal in sucursalesSeparadas)
            {
                // Without a branch filter, the full collected list is written under the name
                // chosen in the dialog.
                var ventasAExportarSucursal = ventasAExportar;
                var nombreArchivo = destinoArchivoRetecion.FileName;

                if (sucursal.Length > 0)
                {
                    // Per-branch output keeps the rows whose index 12 matches the branch and
                    // appends _<id> to the file name. For example, report.xlsx and branch 3 give
                    // report_3.xlsx in the same folder.
                    ventasAExportarSucursal = ventasAExportar.Where(x => x[12].ToString() == sucursal).ToList();

                    nombreArchivo = Path.Combine(Path.GetDirectoryName(nombreArchivo), 
                        Path.GetFileNameWithoutExtension(nombreArchivo) + "_" + sucursal + Path.GetExtension(nombreArchivo));
                }

                // Rows are ordered by the dd/MM/yyyy date text, then invoice type, then invoice
                // number.
                var ventasAExportarOrdenadas = ventasAExportarSucursal.OrderBy(x => x[0])
                                    .ThenBy(x => x[1])
                                    .ThenBy(x => x[2]).ToList();

                // A fresh document is built for each output file, and the using block disposes it
                // after SaveAs.
                using (var archivoRetencion = new SLDocument())
	            {
		            // Row 1 holds the header labels, so data starts at row 2.
		            archivoRetencion.SetCellValue(1, 1, "Fecha");
	                archivoRetencion.SetCellValue(1, 2, "Tipo de Comprobante");
	                archivoRetencion.SetCellValue(1, 3, "Punto de Venta");
	                archivoRetencion.SetCellValue(1, 4, "Número de Comprobante");
                    archivoRetencion.SetCellValue(1, 5, "Tipo de Operación");
                    archivoRetencion.SetCellValue(1, 6, "Tipo de Código de Documento del Comprador");
                    archivoRetencion.SetCellValue(1, 7, "Nro. de Código de Documento del Comprador");
                    archivoRetencion.SetCellValue(1, 8, "Apellido y Nombre o Razón Social del Comprador");
                    archivoRetencion.SetCellValue(1, 9, "Importe Total de Operación");
                    archivoRetencion.SetCellValue(1, 10, "Percepción de IVA");
                    archivoRetencion.SetCellValue(1, 11, "Percepción de IIBB");
                    archivoRetencion.SetCellValue(1, 12, "Percepción de Impuestos Municipales");
                    archivoRetencion.SetCellValue(1, 13, "Percepción de Impuestos Internos");

                    // Array indexes 0 to 12 fill columns 1 to 13 in order. Index 3 is trimmed, and
                    // indexes 5 to 11 are unboxed as Decimal, so they must hold decimal values.
                    int rowExcel = 2;
                    foreach (var ventaAExportar in ventasAExportarOrdenadas)
                    {
                        archivoRetencion.SetCellValue(rowExcel, 1, ventaAExportar[0].ToString());
                        archivoRetencion.SetCellValue(rowExcel, 2, ventaAExportar[1].ToString());
                        archivoRetencion.SetCellValue(rowExcel, 3, ventaAExportar[2].ToString());
                        archivoRetencion.SetCellValue(rowExcel, 4, ventaAExportar[3].ToString().Trim());
                        archivoRetencion.SetCellValue(rowExcel, 5, ventaAExportar[4].ToString());
                        archivoRetencion.SetCellValue(rowExcel, 6, (Decimal)ventaAExportar[5]);
                        archivoRetencion.SetCellValue(rowExcel, 7, (Decimal)ventaAExportar[6]);
                        archivoRetencion.SetCellValue(rowExcel, 8, (Decimal)ventaAExportar[7]);
                        archivoRetencion.SetCellValue(rowExcel, 9, (Decimal)ventaAExportar[8]);
                        archivoRetencion.SetCellValue(rowExcel, 10, (Decimal)ventaAExportar[9]);
                        archivoRetencion.SetCellValue(rowExcel, 11, (Decimal)ventaAExportar[10]);
                        archivoRetencion.SetCellValue(rowExcel, 12, (Decimal)ventaAExportar[11]);
                        archivoRetencion.SetCellValue(rowExcel, 13, ventaAExportar[12].ToString());

                        rowExcel++;
                    }

                    archivoRetencion.SaveAs(nombreArchivo);
                }
            }

            // The message names only the file chosen in the dialog, even when per-branch files
            // were written with suffixed names.
            Util.ShowInfo("Control CITI", "El archivo se ha generado. Busque el mismo en " + Path.GetFileName(destinoArchivoRetecion.FileName));
        }

        /// <summary>
        /// Purchase counterpart of the sales export, with the same dialog, branch switching,
        /// restore and optional per-branch split. Rows come from ObtenerIVACompras and carry 14
        /// values: the branch identifier is again at index 12, and an extra amount sits at index
        /// 13.
        /// </summary>
        private void GenerarComprasYPercepcionesTXT(List<string> sucursales)
        {
            var comprasAExportar = new List<object[]>();

            var destinoArchivoRetecion = new SaveFileDialog
            {
                Filter = "Archivos Excel: (*.xlsx) |*.xlsx"
            };

            // Cancelling returns before any branch switching happens.
            if (destinoArchivoRetecion.ShowDialog() != DialogResult.OK)
            {
                return;
            }

            // As in the sales export, the current branch is saved and the global flag raised
            // before each checked branch is queried.
            var sucursalSeleccionada = Cache.Configuraciones.SucursalEnUso.Clone().ToString();
            GlobalEntities.Sucursales = true;
            OrquestadorFacturacion orquestador = new OrquestadorFacturacion();

            foreach (var sucursal in sucursales)
            {
                try
                {
                    ElleVex.Modelo.Sucursales.SeleccionarSucursal(sucursal);

                    var ivaCompras = orquestador.ObtenerIVACompras(FromDatePicker.SelectedDate, ToDatePicker.SelectedDate);

                    // Rows are added only when EvaluarResultadoOperacionSinOk accepts the result.
                    // A rejected result adds nothing for that branch, and the loop continues.
                    if (Util.EvaluarResultadoOperacionSinOk(ivaCompras, "Control CITI"))
                    {
                        foreach (var ivaCompra in ivaCompras.Valores)
                        {
                            // The table check runs for every purchase row. When
                            // COMPROBANTES_PROVEEDORES_IVA_BIS exists, indexes 9, 10 and 13 take
                            // the IIBB perception, the VAT perception and IVA_27. Nullable amounts
                            // default to 0 before Math.Abs.
                            if (OrquestadorDB.ExisteTabla("COMPROBANTES_PROVEEDORES_IVA_BIS"))
                            {
                                comprasAExportar.Add(new object[]
                                {
                                   ivaCompra.Fecha.ToString("dd/MM/yyyy"),
                                   ivaCompra.TipoFactura,
                                   ivaCompra.Factura,
                                   ivaCompra.CUIT ?? string.Empty,
                                   ivaCompra.RazonSocial ?? string.Empty,
                                   Math.Abs(ivaCompra.Total ?? 0),
                                   Math.Abs(ivaCompra.Neto ?? 0),
                                   Math.Abs(ivaCompra.IVA ?? 0),
                                   Math.Abs(ivaCompra.IVA_105 ?? 0),
                                   Math.Abs(ivaCompra.PercepIIBB),
                                   Math.Abs(ivaCompra.PercepIVA),
                                   Math.Abs(ivaCompra.NoGravadoExcelCITI),
                                   sucursal,
                                   Math.Abs(ivaCompra.IVA_27 ?? 0),
                                });
                            }
                            else
                            {
                                // Without that table, index 9 takes OtrosImpuestos and indexes 10
                                // and 13 are zero, so every row keeps the same 14-value shape
                                // either way.
                                comprasAExportar.Add(new object[]
                                {
                                   ivaCompra.Fecha.ToString("dd/MM/yyyy"),
                                   ivaCompra.TipoFactura,
                                   ivaCompra.Factura,
                                   ivaCompra.CUIT ?? string.Empty,
                                   ivaCompra.RazonSocial ?? string.Empty,
                                   Math.Abs(ivaCompra.Total ?? 0),
                                   Math.Abs(ivaCompra.Neto ?? 0),
                                   Math.Abs(ivaCompra.IVA ?? 0),
                                   Math.Abs(ivaCompra.IVA_105 ?? 0),
                                   Math.Abs(ivaCompra.OtrosImpuestos ?? 0),
                                   Decimal.Zero,
                                   Math.Abs(ivaCompra.NoGravadoExcelCITI),
                                   sucursal,
                                   Decimal.Zero,
                                });
                            }
                        }
                    }
                }
                catch (Exception exception)
                {
                    // Per-branch errors are only logged, and the loop moves on to the next branch.
                    BaseUtil.LogText(String.Format("Error al obtener los datos para la sucursal {0}: {1}", sucursal, exception.Message), true);
                }
            }

            // Restores the global flag and the previously selected branch before writing.
            GlobalEntities.Sucursales = false;
            ElleVex.Modelo.Sucursales.SeleccionarSucursal(sucursalSeleccionada);

            var sucursalesSeparadas = new List<String>()
            {
                string.Empty
            };

            // Yes writes one file per checked branch, suffixed with _<id>. No writes a single file
            // with every row.
            if (Util.ShowQuestion("Control CITI", "¿Deseea generar un archivo Excel con un tab por sucursal?"))
            {
                sucursalesSeparadas = sucursales;
            }

            foreach (var sucursal in sucursalesSeparadas)
            {
                var comprasAExportarSucursal = comprasAExportar;
                var nombreArchivo = destinoArchivoRetecion.FileName;

                if (sucursal.Length > 0)
                {
                    // Filters on index 12, the branch identifier, and builds the suffixed file
                    // name in the chosen folder.
                    comprasAExportarSucursal = comprasAExportar.Where(x => x[12].ToString() == sucursal).ToList();

                    nombreArchivo = Path.Combine(Path.GetDirectoryName(nombreArchivo),
                        Path.GetFileNameWithoutExtension(nombreArchivo) + "_" + sucursal + Path.GetExtension(nombreArchivo));
                }

                // Ordered by date text, invoice type and invoice number, as in the sales export.
                var comprasAExportarOrdenadas = comprasAExportarSucursal.OrderBy(x => x[0])
                                    .ThenBy(x => x[1])
                                    .ThenBy(x => x[2]).ToList();

                // Header labels go in row 1, and each output file gets its own disposed document.
                using (var archivoRetencion = new SLDocument())
                {
                    archivoRetencion.SetCellValue(1, 1, "Fecha");
                    archivoRetencion.SetCellValue(1, 2, "Tipo de Comprobante");
                    archivoRetencion.SetCellValue(1, 3, "Punto de Venta");
                    archivoRetencion.SetCellValue(1, 4, "Número de Comprobante");
                    archivoRetencion.SetCellValue(1, 5, "Tipo de Operación");
                    archivoRetencion.SetCellValue(1, 6, "Tipo de Código de Documento del Comprador");
                    archivoRetencion.SetCellValue(1, 7, "Nro. de Código de Documento del Comprador");
                    archivoRetencion.SetCellValue(1, 8, "Apellido y Nombre o Razón Social del Comprador");
                    archivoRetencion.SetCellValue(1, 9, "Importe Total de Operación");
                    archivoRetencion.SetCellValue(1, 10, "Neto Gravado del Comprobante");
                    archivoRetencion.SetCellValue(1, 11, "IVA 21%");
                    archivoRetencion.SetCellValue(1, 12, "IVA 10,5%");
                    archivoRetencion.SetCellValue(1, 13, "Percepción de Ingresos Brutos");
                    archivoRetencion.SetCellValue(1, 14, "Percepción de IVA");
                    
                    // Indexes 0 to 11 fill columns 1 to 12, the branch identifier goes to column
                    // 13 and index 13 lands in column 14. GenerarControl345 reads these positions
                    // back: 6 total, 7 net, 8, 9 and 14 VAT amounts, 10 to 12 other amounts.
                    int rowExcel = 2;
                                                            
                    foreach (var compraAExportar in comprasAExportarOrdenadas)
                    {
                        archivoRetencion.SetCellValue(rowExcel, 1, compraAExportar[0].ToString());
                        archivoRetencion.SetCellValue(rowExcel, 2, compraAExportar[1].ToString());
                        archivoRetencion.SetCellValue(rowExcel, 3, compraAExportar[2].ToString());
                        archivoRetencion.SetCellValue(rowExcel, 4, compraAExportar[3].ToString().Trim());
                        archivoRetencion.SetCellValue(rowExcel, 5, compraAExportar[4].ToString());
                        archivoRetencion.SetCellValue(rowExcel, 6, (Decimal)compraAExportar[5]);
                        archivoRetencion.SetCellValue(rowExcel, 7, (Decimal)compraAExportar[6]);
                        archivoRetencion.SetCellValue(rowExcel, 8, (Decimal)compraAExportar[7]);
                        archivoRetencion.SetCellValue(rowExcel, 9, (Decimal)compraAExportar[8]);
                        archivoRetencion.SetCellValue(rowExcel, 10, (Decimal)compraAExportar[9]);
                        archivoRetencion.SetCellValue(rowExcel, 11, (Decimal)compraAExportar[10]);
                        archivoRetencion.SetCellValue(rowExcel, 12, (Decimal)compraAExportar[11]);
                        archivoRetencion.SetCellValue(rowExcel, 13, compraAExportar[12].ToString());
                        archivoRetencion.SetCellValue(rowExcel, 14, (Decimal)compraAExportar[13]);
                        rowExcel++;
                    }

                    archivoRetencion.SaveAs(nombreArchivo);
                }
            }

            Util.ShowInfo("Control CITI", "El archivo se ha generado. Busque el mismo en " + Path.GetFileName(destinoArchivoRetecion.FileName));
        }

        /// <summary>
        /// Keeps the range ordered. When both dates are set and the end is before the start, the
        /// end is moved to the start date. Errors here are only logged.
        /// </summary>
        private void ControlCITIFecha_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                if (this.FromDatePicker.SelectedDate.HasValue)
                {
                    if (this.ToDatePicker.SelectedDate.HasValue)
                    {
                        if (this.ToDatePicker.SelectedDate.Value < this.FromDatePicker.SelectedDate.Value)
                        {
                            this.ToDatePicker.SelectedDate = this.FromDatePicker.SelectedDate;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                BaseUtil.LogException(ex);
            }
        }

        /// <summary>
        /// Handler for the text stage. It needs at least one spreadsheet picked through
        /// AgregarImportacionVentasClick, then builds the sales text files when RadioVentas is
        /// checked and the purchase text files otherwise.
        /// </summary>
        private void CITIVentasClickEventHandler(object sender, RoutedEventArgs e)
        {
            try
            {
                if (this.archivosImportacion == null || this.archivosImportacion.Count() == 0)
                {
                    Util.ShowWarning("Control CITI", "No se han encontrado archivos en el lugar indicado.");
                    return;
                }

                if (this.RadioVentas.IsChecked.Value)
                {
                    this.GenerarControl344();
                }
                else
                {
                    this.GenerarControl345();
                }
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        /// <summary>
        /// Builds the purchase text files from the picked spreadsheets. For each data row it adds
        /// one rate line per non-zero VAT column (8, 9 and 14) to the perceptions file, then one
        /// main line carrying how many rate lines the row produced. Lines from every file are
        /// gathered first and written only after all rows are formatted.
        /// </summary>
        private void GenerarControl345()
        {
            Util.ShowInfo("Control CITI Compras", "Seleccione el directorio donde desea guardar los archivos generados.");
            var destino = new FolderBrowserDialog();

            if (destino.ShowDialog() != DialogResult.OK)
            {
                return;
            }                     

            // Both output names are fixed, so every run targets the same two files in the chosen
            // folder.
            var nombreArchivoCompras = Path.Combine(destino.SelectedPath, "345_COMPRAS_WEB.txt");
            var nombreArchivoPercepciones = Path.Combine(destino.SelectedPath, "345_PERCEPCIONES_WEB.txt");

            // An existing output file is renamed by inserting a new GUID before .txt, so earlier
            // results are kept and the new file starts empty.
            if (File.Exists(nombreArchivoCompras))
            {
                File.Move(nombreArchivoCompras, nombreArchivoCompras.Replace(".txt", Guid.NewGuid().ToString() + ".txt"));
            }

            if (File.Exists(nombreArchivoPercepciones))
            {
                File.Move(nombreArchivoPercepciones, nombreArchivoPercepciones.Replace(".txt", Guid.NewGuid().ToString() + ".txt"));
            }

            // Each entry holds the column 1 and column 2 text as sort keys and the finished line
            // third.
            var lineasArchivoCompras = new List<string[]>();
            var lineasArchivoPercepciones = new List<string[]>();
        
            foreach (var archivo in this.archivosImportacion)
            {
                using (var archivoExcel = new SLDocument(archivo))
                {
                    var stats = archivoExcel.GetWorksheetStatistics();

                    // Row 1 is skipped as the header, and NumberOfRows from the worksheet
                    // statistics bounds the loop.
                    for (int filaActual = 2; filaActual <= stats.NumberOfRows; filaActual++)
                    {
                        try
                        {
                            // Counts the rate lines added for this row; the count becomes a field
                            // of the main line.
                            Int32 percepcionesPorFila = 0;
                            
                            // A non-zero column 8 adds a line from GeneraLineaCompraAlicuotaIVA.
                            if (Math.Abs(archivoExcel.GetCellValueAsDecimal(filaActual, 8)) > 0)
                            {
                                lineasArchivoPercepciones.Add(new string[]
                                {
                                    archivoExcel.GetCellValueAsString(filaActual, 1), 
                                    archivoExcel.GetCellValueAsString(filaActual, 2),
                                    this.GeneraLineaCompraAlicuotaIVA(archivoExcel, filaActual)
                                });

                                percepcionesPorFila++;
                            }

                            // A non-zero column 9 adds the 10.5 rate line.
                            if (Math.Abs(archivoExcel.GetCellValueAsDecimal(filaActual, 9)) > 0)
                            {
                                lineasArchivoPercepciones.Add(new string[]
                                {
                                    archivoExcel.GetCellValueAsString(filaActual, 1), 
                                    archivoExcel.GetCellValueAsString(filaActual, 2),
                                    this.GeneraLineaCompraAlicuotaIVA105(archivoExcel, filaActual)
                                });
                                percepcionesPorFila++;
                            }

                            // A non-zero column 14 adds the 27 rate line.
                            if (Math.Abs(archivoExcel.GetCellValueAsDecimal(filaActual, 14)) > 0)
                            {
                                        lineasArchivoPercepciones.Add(new string[]
                                        {
                                            archivoExcel.GetCellValueAsString(filaActual, 1),
                                            archivoExcel.GetCellValueAsString(filaActual, 2),
                                            this.GeneraLineaCompraAlicuotaIVA27(archivoExcel, filaActual)
                                        });
                                        percepcionesPorFila++;
                            }

                            // The main line is added for every row, including a row with no rate
                            // lines, in which case the count is 0.
                            lineasArchivoCompras.Add(new string[]
                            {
                                archivoExcel.GetCellValueAsString(filaActual, 1),
                                archivoExcel.GetCellValueAsString(filaActual, 2),
                                this.GeneraLineaCompraNetoGravado(archivoExcel, filaActual, percepcionesPorFila)
                            });
                            
                        }
                        catch
                        {
                            // Any failure while reading or formatting a row, such as comprobante
                            // text too short for Substring, names the row and file and aborts
                            // without writing either file. Files already renamed stay renamed.
                            Util.ShowWarning(
                                "Control CITI", 
                                string.Format(
                                    "No se han obtenido todos los campos necesarios de la fila {0} del archivo {1}", 
                                    filaActual, 
                                    Path.GetFileName(archivo)));
                            return;
                        }
                    }
                }
            }

            // ASCII encoding writes one byte per character and replaces characters outside ASCII
            // with '?'.
            using (StreamWriter outputFile = new StreamWriter(nombreArchivoCompras, false, Encoding.ASCII))
            {
                // Lines are sorted by the text of columns 1 and 2 across all imported files, and
                // only the formatted part is written.
                foreach (var linea in lineasArchivoCompras.OrderBy(x => x[0]).ThenBy(x => x[1]))
                {
                    outputFile.WriteLine(linea[2]);
                }
            }

            using (StreamWriter outputFile = new StreamWriter(nombreArchivoPercepciones, false, Encoding.ASCII))
            {
                foreach (var linea in lineasArchivoPercepciones.OrderBy(x => x[0]).ThenBy(x => x[1]))
                {
                    outputFile.WriteLine(linea[2]);
                }
            }

            Util.ShowInfo("Control CITI", "Los archivos se han generado correctamente.");

        }

        /// <summary>
        /// Builds the rate line for the column 8 tax, using code 5. Column 7 holds the row's net.
        /// When column 9 or 14 also has tax, the net for this line is derived from the tax instead:
        /// 210 of tax gives 210 / 0.21 = 1000.
        /// </summary>
        private string GeneraLineaCompraAlicuotaIVA(SLDocument archivoExcel, int numeroFila)
        {
            var tipoComprobante = archivoExcel.GetCellValueAsString(numeroFila, 3);
            var numeroComprobante = archivoExcel.GetCellValueAsString(numeroFila, 4);
            var neto = Math.Abs(archivoExcel.GetCellValueAsDecimal(numeroFila, 7));
            var totalIVA = Math.Abs(archivoExcel.GetCellValueAsDecimal(numeroFila, 8));
            var totalIVA27 = Math.Abs(archivoExcel.GetCellValueAsDecimal(numeroFila, 9));
            var totalIVA105 = Math.Abs(archivoExcel.GetCellValueAsDecimal(numeroFila, 14));

            if (totalIVA27 > 0 || totalIVA105 > 0)
            {
                neto = totalIVA / (Decimal)0.21;
            }

            // Arguments in order: comprobante letter from column 2, point of sale and 20-digit
            // number from column 3, document type and 20-character document from column 4, net,
            // rate code and tax. Amounts pass through FormatoNumeroCITI.
            return string.Format(
                global::StringTable.Lookup(-210821829),
                this.GeneraTipoComprobanteARCA(archivoExcel.GetCellValueAsString(numeroFila,2)),
                this.FormatoNumeroComprobanteCITI(tipoComprobante),
                this.RellenarCampoCITI(this.GeneraNumeroComprobanteCITI(tipoComprobante)),
                this.ObtenerTipoDocumentoARCA(numeroComprobante),
                this.RellenarCampoCITI(numeroComprobante),
                this.FormatoNumeroCITI(neto),
                "5",
                this.FormatoNumeroCITI(totalIVA));
        }

        /// <summary>
        /// Same as the column 8 line but for column 14 with code 9. When column 8 or 9 is non-zero,
        /// the net becomes the tax divided by 0.27, so 270 gives 1000.
        /// </summary>
        private string GeneraLineaCompraAlicuotaIVA27(SLDocument archivoExcel, int numeroFila)
        {
            var tipoComprobante = archivoExcel.GetCellValueAsString(numeroFila, 3);
            var numeroComprobante = archivoExcel.GetCellValueAsString(numeroFila, 4);
            var neto = Math.Abs(archivoExcel.GetCellValueAsDecimal(numeroFila, 7));
            var totalIVA = Math.Abs(archivoExcel.GetCellValueAsDecimal(numeroFila, 14));
            var totalIVA21 = Math.Abs(archivoExcel.GetCellValueAsDecimal(numeroFila, 8));
            var totalIVA105 = Math.Abs(archivoExcel.GetCellValueAsDecimal(numeroFila, 9));

            if (totalIVA21 > 0 || totalIVA105 > 0)
            {
                neto = totalIVA / (Decimal)0.27;
            }

            return string.Format(
                global::StringTable.Lookup(-210821829),
                this.GeneraTipoComprobanteARCA(archivoExcel.GetCellValueAsString(numeroFila, 2)),
                this.FormatoNumeroComprobanteCITI(tipoComprobante),
                this.RellenarCampoCITI(this.GeneraNumeroComprobanteCITI(tipoComprobante)),
                this.ObtenerTipoDocumentoARCA(numeroComprobante),
                this.RellenarCampoCITI(numeroComprobante),
                this.FormatoNumeroCITI(neto),
                "9",
                this.FormatoNumeroCITI(totalIVA));

        }

        /// <summary>
        /// Same shape for column 9 with code 4. When column 8 or 14 is non-zero, the net is the tax
        /// divided by 0.105, so 105 gives 1000.
        /// </summary>
        private string GeneraLineaCompraAlicuotaIVA105(SLDocument archivoExcel, int numeroFila)
        {
            var tipoComprobante = archivoExcel.GetCellValueAsString(numeroFila, 3);
            var numeroComprobante = archivoExcel.GetCellValueAsString(numeroFila, 4);
            var neto = Math.Abs(archivoExcel.GetCellValueAsDecimal(numeroFila, 7));
            var totalIVA = Math.Abs(archivoExcel.GetCellValueAsDecimal(numeroFila, 9));
            var totalIVA21 = Math.Abs(archivoExcel.GetCellValueAsDecimal(numeroFila, 8));
            var totalIVA27 = Math.Abs(archivoExcel.GetCellValueAsDecimal(numeroFila, 14));

            if (totalIVA21 > 0 || totalIVA27 > 0)
            {
                neto = totalIVA / (Decimal)0.105;
            }

            return string.Format(
                global::StringTable.Lookup(-210821829),
                this.GeneraTipoComprobanteARCA(archivoExcel.GetCellValueAsString(numeroFila, 2)),
                this.FormatoNumeroComprobanteCITI(tipoComprobante),
                this.RellenarCampoCITI(this.GeneraNumeroComprobanteCITI(tipoComprobante)),
                this.ObtenerTipoDocumentoARCA(numeroComprobante),
                this.RellenarCampoCITI(numeroComprobante),
                this.FormatoNumeroCITI(neto),
                "4",
                this.FormatoNumeroCITI(totalIVA));

        }

        /// <summary>
        /// Builds the main purchase line for one row. Amounts from columns 6, 12, 11 and 10 go to
        /// fixed slots with zeros elsewhere, the currency is the literal PES, and
        /// percepcionIVAPorFila fills the rate-count slot. Column 1 text is passed as read.
        /// </summary>
        private string GeneraLineaCompraNetoGravado(SLDocument archivoExcel, int numeroFila, Int32 percepcionIVAPorFila)
        {
            var tipoComprobante = archivoExcel.GetCellValueAsString(numeroFila, 3);
            var numeroComprobante = archivoExcel.GetCellValueAsString(numeroFila, 4);
           
            return string.Format(
                global::StringTable.Lookup(-210821570),
                archivoExcel.GetCellValueAsString(numeroFila, 1),
                this.GeneraTipoComprobanteARCA(archivoExcel.GetCellValueAsString(numeroFila, 2)),
                this.FormatoNumeroComprobanteCITI(tipoComprobante),
                this.RellenarCampoCITI(this.GeneraNumeroComprobanteCITI(tipoComprobante)),
                global::StringTable.Lookup(-210821473),
                this.ObtenerTipoDocumentoARCA(numeroComprobante),
                this.RellenarCampoCITI(numeroComprobante),
                this.FormatoRazonSocialCITI(archivoExcel.GetCellValueAsString(numeroFila, 5)),
                this.FormatoNumeroCITI(Math.Abs(archivoExcel.GetCellValueAsDecimal(numeroFila, 6))),
                this.FormatoNumeroCITI(Math.Abs(archivoExcel.GetCellValueAsDecimal(numeroFila, 12))),
                this.FormatoNumeroCITI(0),
                this.FormatoNumeroCITI(Math.Abs(archivoExcel.GetCellValueAsDecimal(numeroFila, 11))),
                this.FormatoNumeroCITI(0),
                this.FormatoNumeroCITI(Math.Abs(archivoExcel.GetCellValueAsDecimal(numeroFila, 10))),
                this.FormatoNumeroCITI(0),
                this.FormatoNumeroCITI(0),
                "PES",//Tipo de moneda
                global::StringTable.Lookup(-210821587),
                percepcionIVAPorFila.ToString(),//Cantidad de alicuotas
                "0",
                this.FormatoNumeroCITI(0),
                this.FormatoNumeroCITI(0),
                global::StringTable.Lookup(-210821450),
                this.FormatoRazonSocialCITI(string.Empty),
                this.FormatoNumeroCITI(0));
        }

        /// <summary>
        /// Builds the sales text files from the picked spreadsheets: one main line per row, plus a
        /// rate line for each non-zero amount in columns 8, 10 and 11. Output names come from the
        /// string table, and files are written only after every row of every file is formatted.
        /// </summary>
        private void GenerarControl344()
        {
            Util.ShowInfo("Control CITI", "Seleccione el directorio donde desea guardar los archivos generados.");
            var destino = new FolderBrowserDialog();

            if (destino.ShowDialog() != DialogResult.OK)
            {
                return;
            }

            var nombreArchivoVentas = Path.Combine(destino.SelectedPath, global::StringTable.Lookup(-210821765));
            var nombreArchivoAlicuotas = Path.Combine(destino.SelectedPath, global::StringTable.Lookup(-210821747));

            // Existing outputs are renamed with a GUID inserted before .txt, so the new files
            // start empty.
            if (File.Exists(nombreArchivoVentas))
            {
                File.Move(nombreArchivoVentas, nombreArchivoVentas.Replace(".txt", Guid.NewGuid().ToString() + ".txt"));
            }

            if (File.Exists(nombreArchivoAlicuotas))
            {
                File.Move(nombreArchivoAlicuotas, nombreArchivoAlicuotas.Replace(".txt", Guid.NewGuid().ToString() + ".txt"));
            }

            var lineasArchivoVentas = new List<string[]>();
            var lineasArchivoAlicuotas = new List<string[]>();

            // Every picked file is read in turn, and its lines join the same two lists.
            foreach (var archivo in this.archivosImportacion)
            {
                using (var archivoExcel = new SLDocument(archivo))
                {
                    var stats = archivoExcel.GetWorksheetStatistics();

                    // Data rows start at 2 because row 1 holds headers.
                    for (int filaActual = 2; filaActual <= stats.NumberOfRows; filaActual++)
                    {
                        try
                        {
                            // The main line goes in first for every row. Rate lines follow only
                            // for the non-zero columns that ObtenerCantidadAlicuotasVenta counts,
                            // so the declared count matches the lines written.
                            lineasArchivoVentas.Add(new string[]
                            {
                                archivoExcel.GetCellValueAsString(filaActual, 1),
                                archivoExcel.GetCellValueAsString(filaActual, 2),
                                this.GeneraLineaVentaCITI(archivoExcel, filaActual)
                            });

                            // Column 8, the 21 VAT amount, adds its rate line.
                            if (Math.Abs(archivoExcel.GetCellValueAsDecimal(filaActual, 8)) > 0)
                            {
                                lineasArchivoAlicuotas.Add(new string[]
                                {
                                    archivoExcel.GetCellValueAsString(filaActual, 1),
                                    archivoExcel.GetCellValueAsString(filaActual, 2),
                                    this.GeneraLineaVentaAlicuotaIVA(archivoExcel, filaActual)
                                });
                            }

                            // Column 10, the 10.5 VAT amount, adds its rate line.
                            if (Math.Abs(archivoExcel.GetCellValueAsDecimal(filaActual, 10)) > 0)
                            {
                                lineasArchivoAlicuotas.Add(new string[]
                                {
                                    archivoExcel.GetCellValueAsString(filaActual, 1),
                                    archivoExcel.GetCellValueAsString(filaActual, 2),
                                    this.GeneraLineaVentaAlicuotaIVA105(archivoExcel, filaActual)
                                });
                            }

                            // Column 11, the zero-rate base, adds its rate line.
                            if (Math.Abs(archivoExcel.GetCellValueAsDecimal(filaActual, 11)) > 0)
                            {
                                lineasArchivoAlicuotas.Add(new string[]
                                {
                                    archivoExcel.GetCellValueAsString(filaActual, 1),
                                    archivoExcel.GetCellValueAsString(filaActual, 2),
                                    this.GeneraLineaVentaAlicuotaExento(archivoExcel, filaActual)
                                });
                            }
                        }
                        catch
                        {
                            // One unreadable row aborts the whole run with a warning naming the
                            // row and file, and nothing is written.
                            Util.ShowWarning(
                                "Control CITI",
                                string.Format(
                                    "No se han obtenido todos los campos necesarios de la fila {0} del archivo {1}",
                                    filaActual,
                                    Path.GetFileName(archivo)));
                            return;
                        }
                    }
                }
            }

            // Both files are sorted on the column 1 and 2 text of each row and written in ASCII.
            using (StreamWriter outputFile = new StreamWriter(nombreArchivoVentas, false, Encoding.ASCII))
            {
                foreach (var linea in lineasArchivoVentas.OrderBy(x => x[0]).ThenBy(x => x[1]))
                {
                    outputFile.WriteLine(linea[2]);
                }
            }

            using (StreamWriter outputFile = new StreamWriter(nombreArchivoAlicuotas, false, Encoding.ASCII))
            {
                foreach (var linea in lineasArchivoAlicuotas.OrderBy(x => x[0]).ThenBy(x => x[1]))
                {
                    outputFile.WriteLine(linea[2]);
                }
            }

            Util.ShowInfo("Control CITI", "El archivo se ha generado correctamente, ya puede enviarse por WEB");
        }

        /// <summary>
        /// Formats the main sales line. The comprobante number from column 3 appears twice, the
        /// document type and number come from column 4, the total from column 6 and the perception
        /// amount from column 12. The other amount slots are zero, and the column 1 text fills both
        /// the first and last slots.
        /// </summary>
        private string GeneraLineaVentaCITI(SLDocument archivoExcel, int numeroFila)
        {
            var comprobante = archivoExcel.GetCellValueAsString(numeroFila, 3);
            var documento = archivoExcel.GetCellValueAsString(numeroFila, 4);

            return string.Format(
                global::StringTable.Lookup(-210821678),
                archivoExcel.GetCellValueAsString(numeroFila, 1),
                this.GeneraTipoComprobanteARCA(archivoExcel.GetCellValueAsString(numeroFila, 2)),
                this.FormatoNumeroComprobanteCITI(comprobante),
                this.RellenarCampoCITI(this.GeneraNumeroComprobanteCITI(comprobante)),
                this.RellenarCampoCITI(this.GeneraNumeroComprobanteCITI(comprobante)),
                this.ObtenerTipoDocumentoARCA(documento),
                this.RellenarCampoCITI(documento),
                this.FormatoRazonSocialCITI(archivoExcel.GetCellValueAsString(numeroFila, 5)),
                this.FormatoNumeroCITI(Math.Abs(archivoExcel.GetCellValueAsDecimal(numeroFila, 6))),
                this.FormatoNumeroCITI(0),
                this.FormatoNumeroCITI(0),
                this.FormatoNumeroCITI(0),
                this.FormatoNumeroCITI(0),
                this.FormatoNumeroCITI(Math.Abs(archivoExcel.GetCellValueAsDecimal(numeroFila, 12))),
                this.FormatoNumeroCITI(0),
                this.FormatoNumeroCITI(0),
                "PES",//Tipo de moneda
                global::StringTable.Lookup(-210821587),
                this.ObtenerCantidadAlicuotasVenta(archivoExcel, numeroFila),
                this.FormatoNumeroCITI(0),
                archivoExcel.GetCellValueAsString(numeroFila, 1));
        }

        /// <summary>
        /// Counts the non-zero amounts in columns 8, 10 and 11, each of which yields a rate line in
        /// GenerarControl344, and appends one of two string-table suffixes.
        /// </summary>
        private string ObtenerCantidadAlicuotasVenta(SLDocument archivoExcel, int numeroFila)
        {
            int cantidadAlicuotas = 0;

            if (Math.Abs(archivoExcel.GetCellValueAsDecimal(numeroFila, 8)) > 0)
            {
                cantidadAlicuotas++;
            }

            if (Math.Abs(archivoExcel.GetCellValueAsDecimal(numeroFila, 10)) > 0)
            {
                cantidadAlicuotas++;
            }

            // Column 11 decides the suffix. For example, amounts in columns 8 and 11 give count 2
            // with this suffix.
            if (Math.Abs(archivoExcel.GetCellValueAsDecimal(numeroFila, 11)) > 0)
            {
                cantidadAlicuotas++;
                return cantidadAlicuotas.ToString() + global::StringTable.Lookup(-210821432);
            }

            // Without a column 11 amount the other suffix is used, so column 8 alone gives count 1
            // with it.
            return cantidadAlicuotas.ToString() + global::StringTable.Lookup(-210814731);
        }

        /// <summary>
        /// Rate line for the column 8 tax over the column 7 base, with code 5. The format string is
        /// shared with the other two sales rate lines.
        /// </summary>
        private string GeneraLineaVentaAlicuotaIVA(SLDocument archivoExcel, int numeroFila)
        {
            var comprobante = archivoExcel.GetCellValueAsString(numeroFila, 3);

            return string.Format(
                global::StringTable.Lookup(-210821424),
                this.GeneraTipoComprobanteARCA(archivoExcel.GetCellValueAsString(numeroFila, 2)),
                this.FormatoNumeroComprobanteCITI(comprobante),
                this.RellenarCampoCITI(this.GeneraNumeroComprobanteCITI(comprobante)),
                this.FormatoNumeroCITI(Math.Abs(archivoExcel.GetCellValueAsDecimal(numeroFila, 7))),
                "5",
                this.FormatoNumeroCITI(Math.Abs(archivoExcel.GetCellValueAsDecimal(numeroFila, 8))));
        }

        /// <summary>
        /// Rate line for the column 10 tax over the column 9 base, with code 4.
        /// </summary>
        private string GeneraLineaVentaAlicuotaIVA105(SLDocument archivoExcel, int numeroFila)
        {
            var comprobante = archivoExcel.GetCellValueAsString(numeroFila, 3);

            return string.Format(
                global::StringTable.Lookup(-210821424),
                this.GeneraTipoComprobanteARCA(archivoExcel.GetCellValueAsString(numeroFila, 2)),
                this.FormatoNumeroComprobanteCITI(comprobante),
                this.RellenarCampoCITI(this.GeneraNumeroComprobanteCITI(comprobante)),
                this.FormatoNumeroCITI(Math.Abs(archivoExcel.GetCellValueAsDecimal(numeroFila, 9))),
                "4",
                this.FormatoNumeroCITI(Math.Abs(archivoExcel.GetCellValueAsDecimal(numeroFila, 10))));
        }

        /// <summary>
        /// Rate line that uses the column 11 amount as its base, a string-table code and a zero
        /// tax.
        /// </summary>
        private string GeneraLineaVentaAlicuotaExento(SLDocument archivoExcel, int numeroFila)
        {
            var comprobante = archivoExcel.GetCellValueAsString(numeroFila, 3);

            return string.Format(
                global::StringTable.Lookup(-210821424),
                this.GeneraTipoComprobanteARCA(archivoExcel.GetCellValueAsString(numeroFila, 2)),
                this.FormatoNumeroComprobanteCITI(comprobante),
                this.RellenarCampoCITI(this.GeneraNumeroComprobanteCITI(comprobante)),
                this.FormatoNumeroCITI(Math.Abs(archivoExcel.GetCellValueAsDecimal(numeroFila, 11))),
                global::StringTable.Lookup(-210821399),
                this.FormatoNumeroCITI(0));
        }

        /// <summary>
        /// Stores the full paths of the picked files for the text generators and lists their names
        /// in FilesLabel, one per line. Cancelling keeps the previous selection.
        /// </summary>
        private void AgregarImportacionVentasClick(object sender, RoutedEventArgs e)
        {
            var dlg = new OpenFileDialog
            {
                Multiselect = true
            };

            if (dlg.ShowDialog() == DialogResult.OK)
            {
                this.FilesLabel.Text = string.Join(Environment.NewLine, dlg.FileNames.Select(x => Path.GetFileName(x)));
                this.archivosImportacion = dlg.FileNames;
            }
        }

        /// <summary>
        /// Clears the selection, so CITIVentasClickEventHandler warns until new files are picked.
        /// </summary>
        private void LimpiarImportacionVentasClick(object sender, RoutedEventArgs e)
        {
            this.archivosImportacion = null;
            this.FilesLabel.Text = string.Empty;
        }

        #endregion

        /// <summary>
        /// Turns an amount into 15 characters with two implied decimals. For example, 1234.5 gives
        /// 000000000123450, and -12.3 pads to 0000000000-1230 and ends as -00000000001230.
        /// </summary>
        private String FormatoNumeroCITI(Decimal numero)
        {
    
            // Both possible separators are stripped, so the result is the same whichever decimal
            // mark the current culture uses.
            string numeroFormateado = numero.ToString("0.00").Replace(",", string.Empty).Replace(".", string.Empty).PadLeft(15, '0');
            // Padding puts zeros before a minus sign, so the sign is removed and reinserted at the
            // front.
            if (numeroFormateado.Contains("-"))
            {
                numeroFormateado = numeroFormateado.Replace("-", string.Empty);
                numeroFormateado = numeroFormateado.Insert(0, "-");
            }
            return numeroFormateado;
        }

        /// <summary>
        /// Takes the eight characters after the first five, so 00012-00001234 yields 00001234. Text
        /// shorter than 13 characters throws, which the row loops turn into a warning.
        /// </summary>
        private String GeneraNumeroComprobanteCITI(String numeroComprobante)
        {
            return numeroComprobante.Substring(5, 8);
        }

        /// <summary>
        /// Returns the point-of-sale part as five characters.
        /// </summary>
        private String FormatoNumeroComprobanteCITI(String numeroComprobante)
        {
            // A dash-split first part of exactly five characters is returned as is.
            if (numeroComprobante.Contains("-"))
            {
                string[] alDente = numeroComprobante.Split(new char[] { '-' });
                if (alDente[0].Length == 5)
                {
                    return alDente[0];
                }
            }
            // Otherwise a zero goes before the first four characters, so 0012-00001234 gives
            // 00012.
            return "0" + numeroComprobante.Substring(0, 4);
        }

        /// <summary>
        /// Normalises a field to exactly 20 characters.
        /// </summary>
        private String RellenarCampoCITI(String valor)
        {
            // Null or empty becomes 0, which pads to twenty zeros.
            if (String.IsNullOrEmpty(valor))
            {
                valor = "0";
            }

            // Longer text keeps its first 20 characters; shorter text is left-padded with zeros,
            // so 1234 becomes sixteen zeros followed by 1234.
            if (valor.Length > 20)
            {
                return valor.Substring(0, 20);
            }

            return valor.PadLeft(20, '0');
        }

        /// <summary>
        /// Fixes the name at 30 characters, cutting longer names and right-padding shorter ones
        /// with spaces.
        /// </summary>
        private String FormatoRazonSocialCITI(String razonSocial)
        {
            if (razonSocial.Length > 30)
            {
                return razonSocial.Substring(0, 30);
            }

            return razonSocial.PadRight(30, ' ');
        }

        /// <summary>
        /// Maps the comprobante description from column 2 to one letter. Matching is exact, so any
        /// other text, spelling or case becomes Z.
        /// </summary>
        private String GeneraTipoComprobanteARCA(String tipoComprobante)
        {
            switch (tipoComprobante)
            {
                case "Factura A":
                {
                    return "A";
                } 
                case "Factura B":
                {
                    return "B";
                } 
                case "Factura C":
                {
                    return "C";
                } 
                case "Recibo Factura A":
                {
                    return "R";
                } 
                case "Recibo Factura B":
                {
                    return "S";
                } 
                case "Ticket Factura A":
                {
                    return "T";
                } 
                default:
                {
                    return "Z";
                }
            }
        }

        /// <summary>
        /// Full paths from the last file pick; null until files are chosen and again after
        /// clearing.
        /// </summary>
        private String[] archivosImportacion = null;      

        /// <summary>
        /// Chooses the document type from the column 4 text. The result is boxed as object because
        /// it only feeds string.Format.
        /// </summary>
        private Object ObtenerTipoDocumentoARCA(String numeroCuit)
        {
            Int64 numeroAControlar;
            // Empty text, text that is not a whole number, or a value of zero gives 99.
            if (String.IsNullOrEmpty(numeroCuit) || !Int64.TryParse(numeroCuit, out numeroAControlar) || numeroAControlar == 0)
            {
                return 99;
            }
            else
            {
                // A valid number of 8 characters gives 96, one of 11 characters gives 80, and any
                // other length gives 99.
                if (numeroCuit.Length == 8)
                {
                    return 96;
                }
                else
                {
                    if (numeroCuit.Length == 11)
                    {
                        return 80;
                    }
                    else
                    {
                        return 99;
                    }
                }
            }
        }       
    }
}
