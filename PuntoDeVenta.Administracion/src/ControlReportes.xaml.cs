/*
 * Handles a report request from the reports panel: it validates the chosen report, the report
 * folder, the date range and, when extended security is on, a password, then hands the work to a
 * BackgroundWorker. The click handler always takes the branch that builds the report without the
 * quick Excel export. Worker failures are logged and the wait indicator is stopped on the UI
 * thread. An exception raised before the worker starts is reported to the user instead.
 */
using Microsoft.Win32;
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using ElleVex.Modelo;
using System.ComponentModel;
using Wpf.Library;

namespace PuntoDeVenta
{
    /// <summary>
    /// Interaction logic for ControlReportes.xaml
    /// </summary>
    public sealed partial class ControlReportes : UserControl, IPopupChild, IProgressControl
    {
        private void OnGenerateClick(object sender, RoutedEventArgs e)
        {
            // Passing false selects DispatchReportGenerationAlt, so no Excel export follows.
            StartReport(false);
        }
        private void StartReport(bool prnt)
        {
            try
            {
                // With no selection the cast yields null and the next line throws, which the catch
                // below reports.
                var report = ReportSelector.SelectedItem as ReporteItem;
                var query = report.ReporteReferencia;

                if (string.IsNullOrEmpty(query))
                {
                    Util.ShowWarning(ElleVex.Resources.Cannotexecutethisreportyet, ElleVex.Resources.Error);
                    return;
                }

                if (!Directory.Exists(reportDirectory))//verifica y agrega la carpeta Reportes
                {
                    Directory.CreateDirectory(reportDirectory);
                    // The folder is checked again because creating it may not have worked.
                    if (!Directory.Exists(reportDirectory))
                    {
                        Util.ShowWarning(ElleVex.Resources.Couldntcreatetheworkspace, string.Format(ElleVex.Resources.ThisoperationneedstocreateaSpacetheapplicationneedstocreateit, reportDirectory));
                        return;
                    }
                }
                if (DatePanel.Visibility == Visibility.Visible)
                {
                    if (FromDatePicker.SelectedDate != null)
                    {
                        if (EndDatePicker.SelectedDate != null)
                        {
                            // The check is strict. From the 10th to the 5th is rejected, while the
                            // same day for both passes. If either date is empty, nothing is
                            // checked.
                            if (EndDatePicker.SelectedDate < FromDatePicker.SelectedDate && FromDatePicker.Visibility == Visibility.Visible)
                            {
                                Util.ShowWarning(ElleVex.Resources.TheBeginningDateMustBeLowerThanFinalDate, ElleVex.Resources.WrongDateSelection);
                                return;
                            }
                        }
                    }
                }
                if (Cache.Configuraciones.UsaSeguridadExtendida && report.RequierePasssword())
                {
                    var pwbox = new PasswordWindow(ElleVex.Presentacion.Resources.ConfirmaOperacion, ElleVex.Resources.Password);
                    // A cancelled dialog and a wrong password are both rejected with the same
                    // warning.
                    if (!pwbox.ShowDialog().Value || pwbox.GetInputField() != Cache.Configuraciones.sepassword)
                    {
                        Util.ShowWarning(ElleVex.Resources.Password, ElleVex.Resources.PasswordIsIncorrect);
                        return;
                    }
                }
                // The reference is stored before the worker starts.
                pendingReport = query;
                Util.Wait();
                BackgroundWorker bw = new BackgroundWorker();
                if (prnt)
                {
                    // Only the print path also runs ExportToExcelQuick after building.
                    bw.DoWork += DispatchReportGeneration;
                }
                else
                {
                    bw.DoWork += DispatchReportGenerationAlt;
                }
                bw.RunWorkerAsync();
            }
            catch (Exception ex)
            {
                Util.StopWait();
                Util.HandleException(ex);
            }
        }

        void DispatchReportGeneration(object sender, DoWorkEventArgs e)
        {
            try
            {
                BuildReport(true);
                // The export runs through the Dispatcher because this handler runs on a worker
                // thread, not the UI thread.
                Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(ExportToExcelQuick));
            }
            catch (Exception ex)
            {
                // StopWait is marshalled to the UI thread. The exception is only logged and not
                // shown to the user.
                Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(delegate
                {
                    Util.StopWait();
                }));
                BaseLibrary.BaseUtil.LogException(ex);
            }
        }

        void DispatchReportGenerationAlt(object sender, DoWorkEventArgs e)
        {
            try
            {
                BuildReport(false);
            }
            catch (Exception ex)
            {
                Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(delegate
                {
                    Util.StopWait();
                }));
                BaseLibrary.BaseUtil.LogException(ex);
            }
        }
    }
}
