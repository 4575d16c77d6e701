/*
 * Handles the report screen's filter setup, exports, email sending and frame navigation, all
 * driven by state shared with the rest of the partial class. Each Configure*Filter method fills a
 * combo box from one data source, selects an index and makes a filter panel visible. When a method
 * receives its own combo box, that box gets the list and a dedicated panel is shown; otherwise the
 * shared FilterComboBox and DefaultFilterPanel are used. The exports and the email depend on
 * report state set elsewhere: reportData, selectedColumns and groupColumns for the exports, and
 * reportTemplatePath and pendingReport for the email.
 */
using System;
using System.CodeDom.Compiler;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Markup;
using BaseLibrary;
using ElleVex.Entities;
using ElleVex.Entities.ValueObjects;
using ElleVex.Modelo;
using static ElleVex.Modelo.Cache;
using ElleVex.Modelo.Entities;
using ElleVex.Modelo.Entities.ValueObjects;
using Microsoft.Windows.Controls;
using Wpf.Library;
using Button = System.Windows.Controls.Button;
using ComboBox = System.Windows.Controls.ComboBox;
using ContextMenu = System.Windows.Controls.ContextMenu;
using DatePicker = Microsoft.Windows.Controls.DatePicker;
using Frame = System.Windows.Controls.Frame;
using MessageBox = System.Windows.MessageBox;
using TextBox = System.Windows.Controls.TextBox;
using UserControl = System.Windows.Controls.UserControl;
using WebBrowser = System.Windows.Controls.WebBrowser;

namespace PuntoDeVenta
{
    public sealed partial class ControlReportes : UserControl, IComponentConnector, IPopupChild, IProgressControl
    {
        private void SetDefaultDateRange()
        {
            // The default range covers the last 90 days and ends today, so both pickers hold a
            // value and the range starts in the right order.
            FromDatePicker.SelectedDate = DateTime.Today.AddDays(-90);
            EndDatePicker.SelectedDate = DateTime.Today;
        }

        private void HideProgress()
        {
            Util.StopProgress(progress);
        }

        private void ExportToExcelQuick()
        {
            var saveFileDialog = new SaveFileDialog { Filter = "Excel files (*.xls)|*.xls" };

            if (saveFileDialog.ShowDialog() == DialogResult.OK)
            {
                // A fresh export object is built on every call from the three shared report
                // fields, so it reflects the current column and grouping choices.
                var excelExport =
                    BuildReport(this.reportData, this.selectedColumns, this.groupColumns);
                excelExport.ExportReportToExcel(saveFileDialog.FileName, this.reportData);

                Util.ShowInfo("Control", "Reporte exportado");
            }
        }

        private void LoadDefaultPage()
        {
            try
            {
                // Navigation errors here are only logged, so a missing wait page leaves the frame
                // as it was instead of interrupting the user.
                this.ReportFrame.Navigate((object)Configuraciones.RutaReportes("wait"));
                this.UpdateLayout();
            }
            catch (Exception ex)
            {
                BaseUtil.LogException(ex);
            }
        }

        private void NavigateToReportFile()
        {
            try
            {
                Util.StopWait();

                // new Uri throws on a null or relative path; that exception is caught below and
                // logged, and the user is not shown a message.
                this.ReportFrame.Navigate(new Uri(reportTemplatePath));
            }
            catch (Exception ex)
            {
                BaseUtil.LogException(ex);
            }
        }

        private void SendReportByEmail(object sender, RoutedEventArgs e)
        {
            try
            {
                // Without loaded configuration there is no sender address, so the method stops
                // before touching the report file.
                if (Cache.Configuraciones == null)
                {
                    Util.ShowWarning(Constantes.CAPTION_MENSAJE,
                        Constantes.SISTEMA_SIN_CONFIG_CUENTA_EMAIL);
                    return;
                }

                // The check compares against string.Empty only; any other value of pendingReport
                // lets the send go ahead.
                if (this.pendingReport == string.Empty)
                {
                    Util.ShowWarning(Constantes.CAPTION_MENSAJE,
                        Constantes.DEBE_GENERAR_REPORTE_ENVIO_CONSULTA);
                    return;
                }
                string htmlContent = string.Empty;
                // The email body is the same HTML file that NavigateToReportFile shows in the
                // frame, read in full at the moment of sending.
                using (var streamReader = File.OpenText(this.reportTemplatePath))
                {
                    htmlContent = streamReader.ReadToEnd();
                }
                var nombreSucursal = string.Empty;
                if (ElleVex.Modelo.Sucursales.Habilitado)
                {
                    // When branches are enabled, the current branch name is inserted between the
                    // fixed subject prefix and pendingReport; otherwise the two are joined
                    // directly.
                    nombreSucursal = string.Format(" (Suc. <{0}>), ",
                        ElleVex.Modelo.Sucursales.ObtenerSucursalActualNombre());
                }
                var consultaEmail = new Email
                                        {
                                            FriendlyFrom = Cache.Configuraciones.emailFriendlyFrom,
                                            AddressesTo =
                                                Cache.ConfiguracionEmails.emailCuentas,
                                            HtmlMessage = htmlContent,
                                            Subject =
                                                EmailHelper.Subject(
                                                    "<DB_Point>: reportes por email" +
                                                    nombreSucursal + this.pendingReport),
                                        };

                EmailHelper.SendEmail(consultaEmail);

                Util.ShowInfo(Constantes.CAPTION_MENSAJE,
                    Constantes.CONSULTA_REPORTES_ENVIADO_CORRECTAMENTE);
            }
            catch (Exception ex)
            {
                // Unlike the navigation methods, failures here go through HandleException rather
                // than only being logged.
                Util.HandleException(ex);
            }
        }

        private void ConfigureCategoryFilter(ComboBox comboFiltros)
        {
            // The display path and label are always set on the shared FilterComboBox, even when
            // the list goes into comboFiltros.
            FilterComboBox.DisplayMemberPath = "Descripcion";
            FilterLabel.Text = Constantes.SELECCION_CATEGORIA;
            if (comboFiltros != null)
            {
                // The caller's combo box gets the items and the first entry, but its
                // DisplayMemberPath is not set by this method.
                comboFiltros.ItemsSource =
                    new OrquestadorCategorias().ListarCategoriasCombo().Valores;
                comboFiltros.SelectedIndex = 0;

                CategoryPanel.Visibility = Visibility.Visible;
            }
            else
            {
                FilterComboBox.ItemsSource =
                    new OrquestadorCategorias().ListarCategoriasCombo().Valores;
                FilterComboBox.SelectedIndex = 0;

                DefaultFilterPanel.Visibility = Visibility.Visible;
            }
        }

        private void ConfigureSellerFilter()
        {
            FilterComboBox.DisplayMemberPath = "Nombre";
            FilterLabel.Text = Constantes.SELECCION_VENDEDOR;
            FilterComboBox.ItemsSource =
                new OrquestadorVendedores().ListarVendedoresCombo().Valores;
            FilterComboBox.SelectedIndex = 0;

            DefaultFilterPanel.Visibility = Visibility.Visible;
        }

        private void ConfigureClientFilter()
        {
            FilterComboBox.DisplayMemberPath = "RazonSocial";
            // This filter uses the SELECCION_PROVEEDOR label text.
            FilterLabel.Text = Constantes.SELECCION_PROVEEDOR;
            FilterComboBox.ItemsSource =
                new OrquestadorClientes().ListarClientesCombo().Valores;
            FilterComboBox.SelectedIndex = 0;

            DefaultFilterPanel.Visibility = Visibility.Visible;
        }

        private void ConfigureAccountFilter()
        {
            FilterComboBox.DisplayMemberPath = "Descripcion";
            FilterLabel.Text = Constantes.SELECCION_COMPROBANTE;
            FilterComboBox.ItemsSource =
                new OrquestadorCuentas().ListarCuentasCombo().Valores;
            FilterComboBox.SelectedIndex = 0;

            DefaultFilterPanel.Visibility = Visibility.Visible;
        }

        private void ConfigureUserFilter(bool filtroNuevoUsuario)
        {
            FilterComboBox.DisplayMemberPath = "Nombre";
            FilterLabel.Text = Constantes.SELECCION_USUARIO;
            FilterComboBox.ItemsSource =
                new OrquestadorUsuarios().ListarUsuariosCombo().Valores;
            // When filtroNuevoUsuario is true the second entry is preselected instead of the
            // first; the list needs at least two entries for that index to point at an item.
            FilterComboBox.SelectedIndex = filtroNuevoUsuario ? 1 : 0;

            DefaultFilterPanel.Visibility = Visibility.Visible;
        }

        private void ConfigureSupplierFilter(bool filtroNuevoPassword, ComboBox comboBox)
        {
            FilterComboBox.DisplayMemberPath = "RazonSocial";
            FilterLabel.Text = Constantes.SELECCION_PROVEEDOR;
            var lista = new OrquestadorProveedores().ListarProveedoresComboOrderRazonSocial().Valores;

            // When filtroNuevoPassword is true, the first entry returned by the supplier list is
            // dropped before binding, and index 0 then selects what was the second entry.
            if (filtroNuevoPassword)
            {
                lista.RemoveAt(0);
            }
            if (comboBox != null)
            {
                comboBox.ItemsSource = lista;
                comboBox.SelectedIndex = 0;
                SupplierPanel.Visibility = Visibility.Visible;
            }
            else
            {
                FilterComboBox.ItemsSource = lista;
                FilterComboBox.SelectedIndex = 0;
            
                DefaultFilterPanel.Visibility = Visibility.Visible;
            }
        }
        
        private void ConfigureColorFilter(bool filtroNuevoPassword, ComboBox comboBox)
        {
            var lista = new OrquestadorColores().ObtenerColores().ToList();
            lista.Insert(0, new ColorVO
            {
                IdColor = string.Empty,
                Descripcion = Constantes.TODOS_ENTRE_SI.ToLower()
            });
            // This method sets neither the label nor the display path, and filtroNuevoPassword is
            // not read.
            if (comboBox != null)
            {
                comboBox.ItemsSource = lista;
                comboBox.SelectedIndex = 0;
                SupplierPanel.Visibility = Visibility.Visible;
            }
            else
            {
                FilterComboBox.ItemsSource = lista;
                FilterComboBox.SelectedIndex = 0;
                DefaultFilterPanel.Visibility = Visibility.Visible;
            }
        }

        private void ConfigurePriceListFilter()
        {
            FilterComboBox.DisplayMemberPath = "Nombre";
            FilterLabel.Text = Constantes.LISTAS_DE_PRECIOS_SELECCION;
            FilterComboBox.ItemsSource =
                new OrquestadorListaPrecios().ObtenerListasPreciosComboReportes().Valores;
            FilterComboBox.SelectedIndex = 0;

            DefaultFilterPanel.Visibility = Visibility.Visible;
        }

        private void ConfigureReportFileFilter()
        {
            FilterComboBox.DisplayMemberPath = "Name";
            FilterLabel.Text = Constantes.SELECCION_REPORTE_EXPORTADO;
            // The folder is looked up next to the application's base directory, under its parent.
            var dir =
                Path.Combine(BaseUtil.GetBasePath().Parent.FullName, Constantes.CARPETA_JASPER);
            // If the folder is missing, the method returns after changing the label and display
            // path but before binding items or showing the panel.
            if (!Directory.Exists(dir))
                return;

            // The items are FileInfo objects shown by their Name, which includes the extension. No
            // SelectedIndex is set, so nothing is preselected.
            var lista = new DirectoryInfo(dir).GetFiles().ToList();
            FilterComboBox.ItemsSource = lista;
            DefaultFilterPanel.Visibility = Visibility.Visible;
        }

        private void ExportToExcel(object sender, RoutedEventArgs e)
        {
            try
            {
                // With no report data yet, the click is handed to StartReport(true) and no save
                // dialog opens on this click.
                if (this.reportData == null)
                {
                    StartReport(true);
                }
                else
                {
                    var saveFileDialog =
                        new SaveFileDialog { Filter = Constantes.FILTRO_ARCHIVO_EXCEL };

                    if (saveFileDialog.ShowDialog() == DialogResult.OK)
                    {
                        var excelExport =
                            BuildReport(this.reportData, this.selectedColumns, this.groupColumns);
                        // The Excel export receives reportData a second time as an argument, while
                        // the CSV export below passes only the file name.
                        excelExport.ExportReportToExcel(saveFileDialog.FileName, this.reportData);

                        Util.ShowInfo(Constantes.CAPTION_MENSAJE,
                            Constantes.REPORTE_EXPORTADO_CORRECTAMENTE);
                    }
                }
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        private void ExportToCsv(object sender, RoutedEventArgs e)
        {
            try
            {
                // CSV export, unlike Excel export, does not start a report when data is missing;
                // it only warns and returns.
                if (this.reportData == null)
                {
                    Util.ShowWarning(Constantes.CAPTION_MENSAJE,
                        Constantes.DEBE_GENERAR_REPORTE_EXPORTAR);
                    return;
                }
                else
                {
                    var saveFileDialog = new SaveFileDialog { Filter = "CSV files (*.csv)|*.csv" };

                    if (saveFileDialog.ShowDialog() == DialogResult.OK)
                    {
                        var excelExport =
                            BuildReport(this.reportData, this.selectedColumns, this.groupColumns);
                        excelExport.ExportReportToCSV(saveFileDialog.FileName);

                        Util.ShowInfo(Constantes.CAPTION_MENSAJE,
                            Constantes.REPORTE_EXPORTADO_CORRECTAMENTE);
                    }
                }
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        private void OnFromDateChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // The end date is pulled forward only when both dates are set and the end is
                // before the start. For example, if the start moves to day 20 while the end is day
                // 15, the end becomes day 20. Equal dates are left alone.
                if (FromDatePicker.SelectedDate.HasValue && EndDatePicker.SelectedDate.HasValue && (EndDatePicker.SelectedDate.Value < FromDatePicker.SelectedDate.Value))
                {
                    EndDatePicker.SelectedDate = FromDatePicker.SelectedDate;
                }
            }
            catch (Exception ex)
            {
                // Errors here are logged silently so that a date change never shows an error
                // dialog.
                BaseUtil.LogException(ex);
            }
        }
    }
}
