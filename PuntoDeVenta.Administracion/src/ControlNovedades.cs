/*
 * Builds a supervisor dashboard of monthly sales, profit, daily averages and a restock alert, plus
 * links and buttons that open detail popups. For users below Supervisor the constructor stops
 * right after InitializeComponent, so nothing is loaded. Otherwise it adds two links, shows a wait
 * indicator and starts a BackgroundWorker that runs the orchestrator queries in sequence. Each
 * query runs on the worker thread and sends its label text back through Dispatcher.Invoke. The
 * refresh button reruns the same sequence on the UI thread, and the click handlers fetch detail
 * lists and show them in modal popups.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Threading;
using BaseLibrary;
using ElleVex.Entities;
using ElleVex.Entities.ValueObjects;
using ElleVex.Modelo;
using static ElleVex.Modelo.Cache;
using Wpf.Library;

namespace PuntoDeVenta
{
    /// <summary>
    /// Interaction logic for ControlNovedades.xaml
    /// </summary>
    public sealed partial class ControlNovedades : UserControl, IPopupChild
    {
        #region private\protected members

        /// <summary>
        /// Shared by the background load, the refresh button and the popup handlers. Created by the
        /// field initializers, which run before the constructor body.
        /// </summary>
        private OrquestadorProductos orquestadorProductos = new OrquestadorProductos();
        private OrquestadorEstrategias orquestadorEstrategias = new OrquestadorEstrategias();

        #endregion

        #region constructor

        /// <summary>
        /// Constructor de la clase
        /// </summary>
        public ControlNovedades() {
            try {
                this.InitializeComponent();

                // Below Supervisor the method returns before any link, wait indicator or worker is
                // set up, so the dashboard stays unfilled.
                if(!Global.EsUsuarioRolOMayor(RolesEnum.Supervisor)) {
                    return;
                }

                TitleLabel.Text = ReportResources.bienVenida();

                ObtenerVentasDiarias();
                ObtenerFacturasAnuladas();

                // The worker turns this indicator off in ObtenerNovedades(object,
                // DoWorkEventArgs), on both its success and failure paths, through the dispatcher.
                Util.Wait();

                // Only DoWork is attached, so everything that must follow the queries, including
                // StopWait, happens inside that handler.
                BackgroundWorker bwConsultarIdentidad = new BackgroundWorker();
                bwConsultarIdentidad.DoWork += ObtenerNovedades;
                bwConsultarIdentidad.RunWorkerAsync();
            }
            catch(Exception ex) {
                Util.HandleException(ex);
            }
        }
        #endregion

        #region events
        /// <summary>
        /// Runs on the worker thread. Exceptions are logged through BaseUtil.LogException instead
        /// of being shown, and StopWait is dispatched in both branches so the indicator does not
        /// stay on.
        /// </summary>
        private void ObtenerNovedades(object sender, DoWorkEventArgs e) {
            try {
                ObtenerNovedades();
                this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(Util.StopWait));
            }
            catch(Exception ex) {
                this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(Util.StopWait));
                BaseUtil.LogException(ex);
            }
        }

        /// <summary>
        /// The three calls do not share values. When the refresh button calls this on the UI
        /// thread, Dispatcher.Invoke runs each label update directly on that thread.
        /// </summary>
        private void ObtenerNovedades() {
            ObtenerCantidadFacturasMesActual();
            ObtenerVentasPromedio();
            MostrarProductosSinStock();
        }

        private void OnBotonActualizarClick(object sender, System.Windows.RoutedEventArgs e) {
            try {
                ObtenerNovedades();
            }
            catch(Exception ex) {
                Util.HandleException(ex);
            }
        }

        /// <summary>
        /// Both averages are fetched on the calling thread before a single dispatched update sets
        /// the value and its trend sentence.
        /// </summary>
        private void ObtenerVentasPromedio() {
            decimal promedioAnterior = orquestadorEstrategias.ObtenerVentaPromedioAnterior();
            decimal promedioActual = orquestadorEstrategias.ObtenerVentaPromedioActual();
            this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() => AsignarTextoVentasPromedio(promedioAnterior, promedioActual)));
        }

        /// <summary>
        /// Chains the monthly queries: previous-month sales become the baseline for the projection
        /// trend, and previous-month profit becomes the baseline for the projected-profit trend. A
        /// failed step returns zero, so the dependent trend is computed against zero. Any exception
        /// is handled here and yields null.
        /// </summary>
        private decimal? ObtenerCantidadFacturasMesActual() {
            try {
                var resultado = ObtenerCantidadFacturasMesActualAnterior();
                ObtenerCantidadFacturasMesActual(resultado);
                ObtenerProyeccionVentasMesActual(resultado);
                decimal gananciaMesAnterior = ObtenerGananciaMesAnterior();
                ObtenerGananciaProyectadaMesActual(gananciaMesAnterior);
                return ObtenerGananciaMesActual();
            }
            catch(Exception ex) {
                Util.HandleException(ex);
                return null;
            }
        }

        /// <summary>
        /// Fetches current-month sales and shows them in SalesCurrentMonthLabel. On a failed result
        /// the label is left as it was.
        /// </summary>
        private void ObtenerProyeccionVentasMesActual(decimal cantidadFacturasMesActual) {
            var resultado = orquestadorEstrategias.ObtenerVentasMesActual();
            if(!Util.EvaluarResultadoOperacionSinOk(resultado, "Error al obtener las ventas del mes actual."))
                return;

            this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() => AsignarTextoProyeccionVentasMesActual(resultado)));
        }

        /// <summary>
        /// Fetches the month's sales projection and shows it with a growth text computed against
        /// the previous-month sales passed in. Returns the projected value, or zero on failure.
        /// </summary>
        private decimal ObtenerCantidadFacturasMesActual(decimal cantidadFacturasMesAnterior) {
            var resultado = orquestadorEstrategias.ObtenerProyeccionVentasMesActual();
            if(!Util.EvaluarResultadoOperacionSinOk(resultado, "Error al obtener la proyeccion de venta del mes.")) {
                return decimal.Zero;
            }
            this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() => AsignarTextoVentasMesActualAnterior(resultado, cantidadFacturasMesAnterior)));
            return resultado.Valor;
        }

        /// <summary>
        /// Fetches previous-month sales, shows them in SalesPreviousMonthLabel and returns the
        /// value that becomes the projection baseline, or zero on failure.
        /// </summary>
        private decimal ObtenerCantidadFacturasMesActualAnterior() {
            var resultado = orquestadorEstrategias.ObtenerVentasMesAnterior();
            if(!Util.EvaluarResultadoOperacionSinOk(resultado, "Error al obtener las facturas del mes anterior.")) {
                return decimal.Zero;
            }
            this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() => AsignarTextoFacturasMesActual(resultado)));
            return resultado.Valor;
        }

        /// <summary>
        /// Previous-month profit is shown in ProfitPreviousMonthLabel and returned as the baseline
        /// for the projected-profit trend.
        /// </summary>
        private decimal ObtenerGananciaMesAnterior() {
            var resultado = orquestadorEstrategias.ObtenerGananciaMesAnterior();
            if(!Util.EvaluarResultadoOperacionSinOk(resultado, "Error al obtener la ganancia del mes anterior.")) {
                return decimal.Zero;
            }
            this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() => AsignarTextoGanancianMesAnteriorActual(resultado)));
            return resultado.Valor;
        }    

        /// <summary>
        /// Current-month profit is shown in ProfitCurrentMonthLabel.
        /// </summary>
        private decimal ObtenerGananciaMesActual() {
            var resultado = orquestadorEstrategias.ObtenerGananciaMesActual();
            if(!Util.EvaluarResultadoOperacionSinOk(resultado, "Error al obtener la ganancia del mes actual.")) {
                return decimal.Zero;
            }
            this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() => AsignarTextoProyeccionGanancias(resultado)));
            return resultado.Valor;
        }

        /// <summary>
        /// Projected profit is shown with a trend text against the previous month's profit passed
        /// in.
        /// </summary>
        private decimal ObtenerGananciaProyectadaMesActual(decimal gananciaMesAnterior) {
            var resultado = orquestadorEstrategias.ObtenerGananciaProyectadaMesActual();
            if(!Util.EvaluarResultadoOperacionSinOk(resultado, "Error al obtener la ganancia del mes actual.")) {
                return decimal.Zero;
            }
            this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() => AsignarTextoProyeccionGananciasActual(resultado, gananciaMesAnterior)));
            return resultado.Valor;
        }

        /// <summary>
        /// Equality is checked first, so 0 against 0 reads as equal rather than falling into the
        /// zero-baseline case. A zero baseline with any other value returns fixed text instead of
        /// dividing by zero. Otherwise the result is actual*100/anterior-100 with at most one
        /// decimal: 150 against 100 gives 50, and 110.5 against 100 gives 10.5 with the culture's
        /// decimal separator.
        /// </summary>
        private string ObtenerTextoCrecimiento(decimal actual, decimal anterior) {
            if(actual == anterior)
                return " igual al mes anterior";
            else if(anterior == 0)
                return " mucho más que el mes anterior";
            else
                return string.Format(" {0} por ciento más que el mes anterior", ((actual * 100 / anterior) - 100).ToString("0.#"));
        }

        private void OnBotonAyudaVentasDiariasClick(object sender, System.Windows.RoutedEventArgs e) {
            Util.ShowInfo("Ayuda", PrintResources.ventasDelDia());
        }

        private void OnBotonAyudaFaltanteDeCajaClick(object sender, System.Windows.RoutedEventArgs e) {
            Util.ShowInfo("Ayuda", PrintResources.faltanteCaja());
        }

        private void OnBotonVerDetalleFaltanteCajaClick(object sender, System.Windows.RoutedEventArgs e) {
            try {
                VerDetalleFaltanteCaja();
            }
            catch(Exception ex) {
                Util.HandleException(ex);
            }
        }

        /// <summary>
        /// Shows the cash-difference values returned by ObtenerFaltanteCaja in a 640 by 340 popup.
        /// A failed result returns before any popup is created.
        /// </summary>
        private void VerDetalleFaltanteCaja() {
            try {
                var resultado = orquestadorEstrategias.ObtenerFaltanteCaja();
                if(!Util.EvaluarResultadoOperacionSinOk(resultado, "Obtener faltantes de caja"))
                    return;
                ControlDetalleDiferenciaCaja control = new ControlDetalleDiferenciaCaja(resultado.Valores);
                Util.CrearPopup("Obtener faltantes de caja", 640, 340, control, false, false).ShowDialog();
            }
            catch(Exception ex) {
                Util.HandleException(ex);
            }
        }

        /// <summary>
        /// Clears CreditNotesPanel and then adds a single bold link, so a repeated call does not
        /// stack links.
        /// </summary>
        private void ObtenerVentasDiarias() {
            try {
                CreditNotesPanel.Children.Clear();
                ControlLink controlFaltantes = new ControlLink("", "Ver ventas realizadas");
                controlFaltantes.AgregarEventoClick(EventDetalleVentasHoy);
                controlFaltantes.CambiarGrosorFuente(FontWeights.Bold);
                CreditNotesPanel.Children.Add(controlFaltantes);
            }
            catch(Exception ex) {
                Util.HandleException(ex);
            }
        }

        /// <summary>
        /// Clears CancelledInvoicesPanel and then adds one bold link that opens the
        /// cancelled-invoices popup.
        /// </summary>
        private void ObtenerFacturasAnuladas() {
            try {
                CancelledInvoicesPanel.Children.Clear();
                ControlLink controlAnuladas = new ControlLink("", "Ver facturas anuladas");
                controlAnuladas.AgregarEventoClick(EventDetalleFacturasAnuladasHoy);
                controlAnuladas.CambiarGrosorFuente(FontWeights.Bold);
                CancelledInvoicesPanel.Children.Add(controlAnuladas);
            }
            catch(Exception ex) {
                Util.HandleException(ex);
            }
        }

        /// <summary>
        /// Opens the popup only when the result has at least one entry; an empty list shows an info
        /// message instead.
        /// </summary>
        private void EventDetalleFacturasAnuladasHoy(object sender, GenericEventArgs<int> e) {
            try {
                var resultado = orquestadorEstrategias.ObtenerFacturasAnuladas(0);
                if(!Util.EvaluarResultadoOperacionSinOk(resultado, "Error al obtener las facturas anuladas")) return;
                if(!resultado.Valores.Any()) {
                    Util.ShowInfo("Facturas anuladas", "No existen Facturas Anuladas.");
                    return;
                }
                Util.CrearPopup("Facturas anuladas del día de hoy", 800, 350, new ControlFacturasAnuladas(resultado.Valores), false, false).ShowDialog();
            }
            catch(Exception ex) {
                Util.HandleException(ex);
            }
        }

        /// <summary>
        /// Queries credit notes with today's date, time removed, as both the start and the end of
        /// the range. Each one is converted with FacturaVO.Traducir and listed in
        /// ControlNotasCreditoGeneradas.
        /// </summary>
        private void EventDetalleVentasHoy(object sender, GenericEventArgs<int> e) {
            try {
                DateTime hoy = DateTime.Now.Date;
                OrquestadorFacturacion orquestadorFacturacion = new OrquestadorFacturacion();
                var resultado = orquestadorFacturacion.ObtenerNotasCredito(hoy, hoy);
                if(!Util.EvaluarResultadoOperacionSinOk(resultado, "Error al obtener las facturas del día de hoy")) return;
                if(!resultado.Valores.Any()) {
                    Util.ShowInfo("Error al obtener las facturas del día de hoy", "No se han realizado facturas en el día de hoy.");
                    return;
                }
                Window w = Util.CrearPopup("Notas de crédito del día de hoy", 800, 350, new ControlNotasCreditoGeneradas(resultado.Valores.Select(FacturaVO.Traducir).ToList()), false, false);
                w.ShowDialog();
            }
            catch(Exception ex) {
                Util.HandleException(ex);
            }
        }

        private void OnBotonAyudaDescuentossRealizadosClick(object sender, System.Windows.RoutedEventArgs e) {
            try {
                BuscarDescuentosRealizadosMesActual();
            }
            catch(Exception ex) {
                Util.HandleException(ex);
            }
        }

        /// <summary>
        /// A failed result is reported and stops here. There is no empty check, so an empty list
        /// still opens the popup.
        /// </summary>
        private void BuscarDescuentosRealizadosMesActual() {
            var resultado = orquestadorEstrategias.ObtenerDescuentosRealizados();
            if(!Util.EvaluarResultadoOperacionSinOk(resultado, "Obtener descuentos realizados")) {
                return;
            }
            ControlFacturasDescuentos control = new ControlFacturasDescuentos(resultado.Valores);
            Util.CrearPopup("Obtener descuentos realizados", 640, 350, control, false, false).ShowDialog();
        }

        private void AyudaProductosAReponerClick(object sender, System.Windows.RoutedEventArgs e) {
            try {
                // An unset or empty utilizarStockMinimo setting means false. Any other value goes
                // through bool.Parse, so text other than True or False, in any case, throws and is
                // handled by the catch below.
                bool utilizarStockMinimo = !string.IsNullOrEmpty(Configuraciones.utilizarStockMinimo) && bool.Parse(Configuraciones.utilizarStockMinimo);
                var resultado = orquestadorEstrategias.ObtenerProductosAReponerConStock(utilizarStockMinimo);
                if(!Util.EvaluarResultadoOperacionSinOk(resultado, "Productos a reponer"))
                    return;
                MostrarVentanaEncuadre(resultado.Valores);
            }
            catch(Exception ex) {
                Util.HandleException(ex);
            }
        }

        /// <summary>
        /// Uses the largest popup size defined by Util.
        /// </summary>
        private void MostrarVentanaEncuadre(List<ProductoStockSeguridad> productos) {
            Window w = Util.CrearPopup("Productos a reponer", Util.PopupMaxWidth, Util.PopupMaxHeight, new ControlProductosAReponer(productos), false, false);
            w.ShowDialog();
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// During the initial load the stock query runs on the worker thread, and only the
        /// visibility change is dispatched. Hidden keeps the button's layout space. A bool.Parse
        /// failure propagates to the caller: it is logged on the background path and shown on the
        /// refresh path.
        /// </summary>
        private void MostrarProductosSinStock()
        {
            bool utilizarStockMinimo = !string.IsNullOrEmpty(Configuraciones.utilizarStockMinimo) && bool.Parse(Configuraciones.utilizarStockMinimo);
            bool hayProductosSinStock = orquestadorProductos.HayProductosSinStock(utilizarStockMinimo);
            this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
            {
                if(hayProductosSinStock)
                {
                    this.ReplenishmentButton.Visibility = Visibility.Visible;
                    return;
                }

                this.ReplenishmentButton.Visibility = Visibility.Hidden;
            }));
        }

        /// <summary>
        /// Uses the current culture's currency format. The sentence is completed by
        /// ObtenerTextoCrecimiento, whose text starts with a space.
        /// </summary>
        private void AsignarTextoVentasPromedio(decimal promedioAnterior, decimal promedioActual) {
            AverageSalesLabel.Text = string.Format("Venta promedio diaria: {0}", promedioActual.ToString("C"));
            SalesTrendLabel.Text = "La venta promedio es" + ObtenerTextoCrecimiento(promedioActual, promedioAnterior);
        }

        private void AsignarTextoFacturasMesActual(ResultadoOperacion ventasMesAnterior) {
            SalesPreviousMonthLabel.Text = string.Format("Ventas del mes anterior: {0}", ventasMesAnterior.Valor.ToString("C"));
        }

        private void AsignarTextoProyeccionVentasMesActual(ResultadoOperacion ventasMesActual) {
            SalesCurrentMonthLabel.Text = string.Format("Ventas del mes actual: {0}", ventasMesActual.Valor.ToString("C"));
        }

        /// <summary>
        /// Fills the projection label and compares the projection with previous-month sales.
        /// </summary>
        private void AsignarTextoVentasMesActualAnterior(ResultadoOperacion proyeccion, decimal ventasMesAnterior) {
            SalesProjectionLabel.Text = string.Format("Proyección de ventas del mes: {0}", proyeccion.Valor.ToString("C"));
            ProjectionTrendLabel.Text = "La proyección es" + ObtenerTextoCrecimiento(proyeccion.Valor, ventasMesAnterior);
        }

        private void AsignarTextoGanancianMesAnteriorActual(ResultadoOperacion gananciaMesAnterior) {
            ProfitPreviousMonthLabel.Text = string.Format("Ganancia del mes anterior: {0}", gananciaMesAnterior.Valor.ToString("C"));
        }

        private void AsignarTextoProyeccionGanancias(ResultadoOperacion gananciaMesActual) {
            ProfitCurrentMonthLabel.Text = string.Format("Ganancia del mes actual: {0}", gananciaMesActual.Valor.ToString("C"));
        }

        /// <summary>
        /// Fills the projected-profit label and its trend sentence, with the previous month's
        /// profit as the baseline.
        /// </summary>
        private void AsignarTextoProyeccionGananciasActual(ResultadoOperacion gananciaProyectada, decimal gananciaMesAnterior) {
            ProfitProjectionLabel.Text = string.Format("Ganancia proyectada del mes: {0}", gananciaProyectada.Valor.ToString("C"));
            ProfitTrendLabel.Text = "La ganancia proyectada es" + ObtenerTextoCrecimiento(gananciaProyectada.Valor, gananciaMesAnterior);
        }

        #endregion
    }
}
