/*
 * Exports invoice data for a chosen date range and a chosen set of branches into fixed-name text
 * files in a folder the user picks. The constructor builds one checkbox per branch, and the export
 * button turns the checked boxes into an id list for ExportarFacturasPorTienda. That method makes
 * each branch the active one in turn and collects four text blocks per branch from
 * OrquestadorFacturacion. It then restores the original branch and, only if every branch
 * succeeded, moves old output files aside and appends the blocks. A date-picker handler keeps the
 * end date from falling before the start date.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using BaseLibrary;
using ElleVex.Entities;
using ElleVex.Modelo;
using static ElleVex.Modelo.Cache;
using Microsoft.Windows.Controls;
using Wpf.Library;
using System.IO;
using System.Text;

namespace PuntoDeVenta
{
    /// <summary>
    /// Interaction logic for ControlBejerman.xaml
    /// </summary>
    public sealed partial class ControlBejerman : IPopupChild, IPopupChildClose
    {        
        public event EventHandler<GenericEventArgs<Boolean>> DebeCerrar;

        public ControlBejerman()
        {
            try
            {             
                InitializeComponent();
                foreach (Sucursal sucursal in ElleVex.Modelo.Sucursales.ObtenerSucursales())
                {
                    // CommandParameter carries the branch id as a string; BtnExportar_Click reads
                    // it back from each checked box to build the id list.
                    BranchPanel.Children.Add(new System.Windows.Controls.CheckBox() { Content = sucursal.NombreSucursal,  CommandParameter = sucursal.Id.ToString(), Margin = new Thickness(5) });
                }
            }
            catch (Exception exception)
            {
                Util.HandleException(exception);
            }
        }

     

        void BtnExportar_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                DateTime? fechaInicio= StartDatePicker.SelectedDate;
                DateTime? fechaFin = EndDatePicker.SelectedDate;
                // Both dates are required and the start may not be after the end; equal dates are
                // a valid one-day range.
                if (!fechaInicio.HasValue || !fechaFin.HasValue || fechaInicio.Value > fechaFin.Value)
                {
                    Util.ShowWarning("Bejerman", "Rango de fechas inválido");
                    return;
                }

                // Only the end date is adjusted; the start keeps the value from the picker.
                fechaFin = BaseUtil.DiaCompleto(fechaFin.Value);

                List<String> ids = new List<string>();

                foreach (Object children in BranchPanel.Children)
                {
                    System.Windows.Controls.CheckBox btn = children as System.Windows.Controls.CheckBox;
                    // IsChecked is nullable, and a null (indeterminate) box counts as not
                    // selected.
                    if (btn.IsChecked != null && (Boolean)btn.IsChecked)
                    {
                        ids.Add(btn.CommandParameter.ToString());
                    }
                }

                if (ids.Count == 0)
                {
                    Util.ShowWarning("Bejerman", "Seleccione al menos una tienda");
                    return;
                }
                
                this.ExportarFacturasPorTienda(ids, fechaInicio.Value, fechaFin.Value);
            }
            catch (Exception exception)
            {
                Util.HandleException(exception);
            }
        }

        void ExportarFacturasPorTienda(List<String> ids, DateTime fechaInicio, DateTime fechaFin)
        {
            // Each entry is { id, materia, alicuotas, pagos, regimenes }; the write loop relies on
            // this index order, which differs from the order of the export calls.
            List<String[]> lista = new List<string[]>();            

            Util.ShowInfo("Bejerman", "Elija la carpeta donde se exportaran los TXT");
            System.Windows.Forms.FolderBrowserDialog browser = new System.Windows.Forms.FolderBrowserDialog();
            // Cancelling returns before the active branch or GlobalEntities.Sucursales are
            // touched.
            if (browser.ShowDialog() != System.Windows.Forms.DialogResult.OK)
            {
                return;
            }
            
            // The current branch is saved because the loop selects each exported branch in turn,
            // and it must be selected again afterwards.
            String idSucursalOriginal = Configuraciones.SucursalEnUso.Clone().ToString();
            // This flag is true only while the per-branch loop runs and is set back to false
            // before the original branch is restored.
            GlobalEntities.Sucursales = true;
            OrquestadorFacturacion manager = new OrquestadorFacturacion();

            // One list instance is passed to every export call for every branch, so anything one
            // call adds is visible to all later calls.
            List<Int32> listaIdsFactura = new List<int>();
            bool exportoTodas = true;

            foreach (String id in ids)
            {
                // A failing branch is logged and marks the export as failed, so no file is written
                // after the loop and no success is reported.
                try
                {
                    ElleVex.Modelo.Sucursales.SeleccionarSucursal(id);

                    // The four exports run in this order for the branch just selected, and only
                    // the first one receives the branch id.
                    String materia = manager.ExportarFacturasBejerman(fechaInicio, fechaFin, id, listaIdsFactura);
                    String alicuotas = manager.ExportarItemsFacturasBejerman(fechaInicio, fechaFin, listaIdsFactura);
                    String regimenes = manager.ExportarRegimenesBejerman(fechaInicio, fechaFin, listaIdsFactura);
                    String pagos = manager.ExportarPagosBejerman(fechaInicio, fechaFin, listaIdsFactura);

                    lista.Add(new String[] { id, materia, alicuotas, pagos, regimenes });
                }
                catch (Exception exception)
                {
                    BaseUtil.LogText(String.Format("Sucursal {0} {1}", id, exception.Message), true);
                    exportoTodas = false;
                }
            }//fin foreach
            // Because each branch's errors are caught inside the loop, this reset and the restore
            // below always run once the loop has started.
            GlobalEntities.Sucursales = false;
            ElleVex.Modelo.Sucursales.SeleccionarSucursal(idSucursalOriginal);
            if (!exportoTodas)
            {
                Util.ShowWarning("Bejerman", "No se pudieron exportar todas las tiendas seleccionadas; no se generaron los TXT");
                return;
            }

            
            // A single empty id means one combined file set with all branches; the per-branch
            // answer adds the selected ids after it, so the combined set is still written first.
            List<String> tiendas = new List<string>() { String.Empty };
            // On yes, each selected id is written to its own file set after the combined one.
            if (Util.ShowQuestion("Bejerman", "¿Desea generar archivos además por tienda?"))
            {
                tiendas.AddRange(ids);
            }
            
            //Backup archivos
            String msNroComprobante = Path.Combine(browser.SelectedPath, "MS NRO COMPROBANTE.txt");
            String ivAlicuota = Path.Combine(browser.SelectedPath, "IV ALICUOTA.txt");
            String ccPagos = Path.Combine(browser.SelectedPath, "CC COBROS PENDIENTES.txt");
            String directorio = Path.Combine(browser.SelectedPath, "DIRECTORIO NUEVO.txt");
            if (File.Exists(msNroComprobante))
            {
                File.Move(msNroComprobante, msNroComprobante.Replace(".txt", Guid.NewGuid().ToString() + ".txt"));
            }
            if (File.Exists(ivAlicuota))
            {
                File.Move(ivAlicuota, ivAlicuota.Replace(".txt", Guid.NewGuid().ToString() + ".txt"));
            }
            if (File.Exists(ccPagos))
            {
                File.Move(ccPagos, ccPagos.Replace(".txt", Guid.NewGuid().ToString() + ".txt"));
            }
            if (File.Exists(directorio))
            {
                File.Move(directorio, directorio.Replace(".txt", Guid.NewGuid().ToString() + ".txt"));
            }


            // In the first pass (empty id), every branch's entries go to the unsuffixed files;
            // later passes filter to one branch.
            foreach (String idTienda in tiendas)
            {
                List<String[]> listaTienda = lista;
                if (idTienda.Length > 0)
                {
                    // Per-branch names put the id before the extension, so id "3" writes "IV
                    // ALICUOTA 3.txt"; any old file with that name is moved aside the same way.
                    listaTienda = lista.Where(r => r[0] == idTienda).ToList();
                    msNroComprobante = Path.Combine(browser.SelectedPath, "MS NRO COMPROBANTE " + idTienda + ".txt");
                    ivAlicuota = Path.Combine(browser.SelectedPath, "IV ALICUOTA " + idTienda + ".txt");
                    ccPagos = Path.Combine(browser.SelectedPath, "CC COBROS PENDIENTES " + idTienda + ".txt");
                    directorio = Path.Combine(browser.SelectedPath, "DIRECTORIO NUEVO " + idTienda + ".txt");

                    if (File.Exists(msNroComprobante))
                    {
                        File.Move(msNroComprobante, msNroComprobante.Replace(".txt", Guid.NewGuid().ToString() + ".txt"));
                    }
                    if (File.Exists(ivAlicuota))
                    {
                        File.Move(ivAlicuota, ivAlicuota.Replace(".txt", Guid.NewGuid().ToString() + ".txt"));
                    }
                    if (File.Exists(ccPagos))
                    {
                        File.Move(ccPagos, ccPagos.Replace(".txt", Guid.NewGuid().ToString() + ".txt"));
                    }
                    if (File.Exists(directorio))
                    {
                        File.Move(directorio, directorio.Replace(".txt", Guid.NewGuid().ToString() + ".txt"));
                    }
                }

                foreach (String[] strings in listaTienda)
                {
                    // AppendAllText creates a missing file, and ASCII encoding writes '?' for any
                    // character outside ASCII. Index 3 (pagos) goes to CC COBROS PENDIENTES and
                    // index 4 (regimenes) goes to DIRECTORIO NUEVO.
                    File.AppendAllText(msNroComprobante, strings[1], Encoding.ASCII);
                    File.AppendAllText(ivAlicuota, strings[2], Encoding.ASCII);
                    File.AppendAllText(ccPagos, strings[3], Encoding.ASCII);
                    File.AppendAllText(directorio, strings[4], Encoding.ASCII);
                }
            }

            Util.ShowInfo("Bejerman", "Proceso terminado satisfactoriamente");
        }

        /// <summary>
        /// Runs on date selection changes and only pulls the end date forward to the start date
        /// when both are set; the start date is never moved. Errors are logged, not shown.
        /// </summary>
        void BejermanDatePickers_Loaded(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                //Ini ajustes rangos
                //Do not trigger for nulls
                if (StartDatePicker.SelectedDate.HasValue)
                {
                    if (EndDatePicker.SelectedDate.HasValue)
                    {
                        if (EndDatePicker.SelectedDate.Value < StartDatePicker.SelectedDate.Value)
                        {
                            EndDatePicker.SelectedDate = StartDatePicker.SelectedDate;
                        }
                    }
                }
                //Fin ajustes rangos
            }
            catch (Exception ex)
            {
                BaseUtil.LogException(ex);
            }
        }   
    }
}
