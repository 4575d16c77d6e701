/*
 * Builds the list of report entries, then exports reports to Excel files on a BackgroundWorker
 * thread, either every entry once or the first entry once per branch. Worker threads touch the
 * date pickers and the progress display only through Dispatcher.Invoke. Each export calls
 * BuildReport(false) first and then the overload that takes the shared fields reportData,
 * selectedColumns and groupColumns, so that order is kept. The constructor may also start the
 * local SQL Server instance when its service is stopped.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Management;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using BaseLibrary;
using ElleVex.Modelo;
using static ElleVex.Modelo.Cache;
using Wpf.Library;

namespace PuntoDeVenta {

	public sealed partial class ControlReportes : UserControl, IPopupChild, Wpf.Library.IProgressControl {

		/// <summary>
		/// Both background loops read this list by index, and the progress total is taken from its
		/// count.
		/// </summary>
		readonly List<ReporteItem> reportItems = new List<ReporteItem>();

		string reportDirectory;
		/// <summary>
		/// Name of the report being processed, written to the debug log on success or failure.
		/// </summary>
		string pendingReport = string.Empty;
		string reportTemplatePath = string.Empty;
		DataSet reportData;
		List<string> selectedColumns;
		List<string> groupColumns;
		List<Section> LastSections;
		bool IsHeadless;
		Progress progress;

		public ControlReportes(ReportKind modulo) {
			try {
				InitializeComponent();
				BuildReportItems(modulo);
				reportDirectory = System.IO.Path.GetTempPath();
				FechaDesdeParaMostrar.Text = PrintResources.FechaDesde();
				// The service name is "MSSQL$", plus "." when the configured server name contains
				// SQLSERVERLOCAL in any letter case.
				if (!String.IsNullOrWhiteSpace(BaseUtil.SQLServerLocal)) {
					string nombreDemonio = @"MSSQL$";
					if (BaseUtil.SQLServerLocal.ToUpper().Contains("SQLSERVERLOCAL")) {
						nombreDemonio += ".";
					}
					try {
						ManagementPath path = new ManagementPath(string.Format("Win32_Service.Name='{0}'", nombreDemonio));
						ManagementObject service = new ManagementObject(path);
						// Stops here when the service is disabled or already running; otherwise
						// SqlLocalDB.exe is launched with "i" and the name.
						if (service == null || service["StartMode"].ToString().ToLower() == "disabled" || service["State"].ToString().ToLower() == "running") {
							return;
						}
						System.Diagnostics.Process.Start("SqlLocalDB.exe", string.Format(@"i {0}", nombreDemonio));
					} catch (Exception ex) {
						BaseUtil.LogException(ex);
					}
				}
			} catch (Exception ex) {
				Util.HandleException(ex);
			}
		}

		/// <summary>
		/// Runs on every Loaded event and appends to the list without clearing it first.
		/// </summary>
		public void LoadReportItems() {
			reportItems.AddRange(BuildReportItems(ReportKind.Facturas));
			reportItems.AddRange(BuildReportItems(ReportKind.Remitos));
			reportItems.AddRange(BuildReportItems(ReportKind.Articulos));
			reportItems.AddRange(BuildReportItems(ReportKind.Proveedores));
			reportItems.AddRange(BuildReportItems(ReportKind.Presupuestos));
			reportItems.AddRange(BuildReportItems(ReportKind.NotasPedido));
			reportItems.AddRange(BuildReportItems(ReportKind.Clientes));
			reportItems.AddRange(BuildReportItems(ReportKind.OrdenCompra));
			reportItems.AddRange(BuildReportItems(ReportKind.Ingreso));
			reportItems.AddRange(BuildReportItems(ReportKind.Estadisticas));
			reportItems.AddRange(BuildReportItems(ReportKind.Caja));
			reportItems.AddRange(BuildReportItems(ReportKind.Garantias));
			reportItems.AddRange(BuildReportItems(ReportKind.CuentaCorriente));
			reportItems.AddRange(BuildReportItems(ReportKind.OrdenService));
			reportItems.AddRange(BuildReportItems(ReportKind.Vendedores));
			reportItems.AddRange(BuildReportItems(ReportKind.RemitosProveedor));
			reportItems.AddRange(BuildReportItems(ReportKind.Fiscal));
			reportItems.AddRange(BuildReportItems(ReportKind.Cheques));
			// Drops entries whose tooltip contains "SUCURSALES*", compared in upper case.
			reportItems.RemoveAll(o => { return !string.IsNullOrWhiteSpace(o.Tooltip) && o.Tooltip.ToUpper().Contains("SUCURSALES*"); });
			BackgroundWorker worker = new BackgroundWorker();
			worker.DoWork += ExportReportsInBackground;
			worker.RunWorkerAsync();
			// The progress display is sized from the list after the filter, so its total matches
			// the items the worker loops over.
			progress = Util.Progress(reportItems.Count, this, true);
		}

		public void AddSummaryItemAndRun() {
			ReporteItem item = new ReporteItem();
			item.SetValue("Recalcular Stock");
			item.Descripcion = "Recalcula el stock actual de los articulos.";
			reportItems.Add(item);
			var worker = new BackgroundWorker();
			worker.DoWork += ExportAllBranches;
			worker.RunWorkerAsync();
		}

		/// <summary>
		/// Raised from the worker thread, so handlers that touch WPF controls must dispatch
		/// themselves.
		/// </summary>
		public event EventHandler<GenericEventArgs<double[]>> ProgressPercentage;

		private void OnControlLoaded(object sender, RoutedEventArgs e) {
			LoadReportItems();
		}

		void ExportAllBranches(object sender, DoWorkEventArgs e) {
			try {
				// Always works on the first entry in the list, which is not the item
				// AddSummaryItemAndRun just appended unless the list was empty.
				SetReportView(reportItems[0].GetValue());
				DateTime hasta = DateTime.Today.AddDays(-1);
				this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() => {
					FromDatePicker.SelectedDate = hasta;
					EndDatePicker.SelectedDate = hasta;
				}));
				pendingReport = reportItems[0].GetValue();
				// The current branch is saved because the loop switches the selected branch, and
				// it is restored afterwards.
				string sucursalEnUso = Configuraciones.SucursalEnUso.Clone().ToString();
				foreach (Sucursal sucursal in ElleVex.Modelo.Sucursales.ObtenerSucursales()) {
					ElleVex.Modelo.Sucursales.SeleccionarSucursal(sucursal.Id.ToString());
					BuildReport(false);
					Report reporteSeleccionadoPDF = BuildReport(reportData, selectedColumns, groupColumns);
					// Names each file Reporte_<date as dd-MM-yyyy>_<branch name>.xlsx inside the
					// folder held in Configuraciones.googleDrive.
					string carpetaCloud = System.IO.Path.Combine(Configuraciones.googleDrive, string.Format("Reporte_{0}_{1}.xlsx", hasta.ToString("dd-MM-yyyy"), sucursal.NombreSucursal));
					reporteSeleccionadoPDF.ExportReportToExcel(carpetaCloud, reportData);
				}
				ElleVex.Modelo.Sucursales.SeleccionarSucursal(sucursalEnUso);
			} catch (Exception ex) {
				BaseUtil.LogDebugText(string.Format("Nombre reporte: {0} Error: {1}", pendingReport, ex.Message));
			}
		}

		void ExportReportsInBackground(object sender, DoWorkEventArgs e) {
			// Each entry has its own try block, so one failing report is logged and the loop moves
			// on.
			for (int i = 0; i < reportItems.Count; i++) {
				try {
					SetReportView(reportItems[i].GetValue());
					this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(SetDefaultDateRange));
					pendingReport = reportItems[i].GetValue();
					if (ProgressPercentage != null) {
						// Example: the third of 12 entries gives i = 2, so the event carries {3,
						// 25}.
						double percentage = ((i + 1d) / reportItems.Count) * 100;
						ProgressPercentage(this, new GenericEventArgs<double[]>(new double[] { i + 1, percentage }));
					}
					// The logged time covers only BuildReport(false), not the Excel export.
					var start = DateTime.Now;
					BuildReport(false);
					var end = DateTime.Now;
					BuildReport(reportData, selectedColumns, groupColumns).ExportReportToExcel(StringTable.Lookup(-210879141) + pendingReport + StringTable.Lookup(-210802212), reportData);
					BaseUtil.LogDebugText(string.Format("Nombre reporte: {0} Tiempo transcurrido: {1}", pendingReport, end.Subtract(start).TotalSeconds));
				} catch (Exception ex) {
					BaseUtil.LogDebugText(string.Format("Nombre reporte: {0} Error: {1}", pendingReport, ex.Message));
				}
			}
			this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(HideProgress));
		}

		bool ShowAdvancedReports() {
			// True only when branch controls are shown and extended security is either off or
			// cleared for branches.
			return ElleVex.Modelo.Sucursales.MostrarControlesSucursales && (!Configuraciones.UsaSeguridadExtendida || Configuraciones.UsaSeguridadExtendidaSucursalesOK);
		}
	}
}
