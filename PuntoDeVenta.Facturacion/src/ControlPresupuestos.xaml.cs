/*
 * A WPF control lists quotes in three grids (voided, invoiced and open) and lets the user create,
 * void, invoice and print the selected one. ObtenerPresupuestos reloads every quote from the
 * orchestrator, turns each row into a PresupuestoVO and puts it in exactly one of the three lists.
 * It runs at construction, after a create popup reports true, after a void and after the invoicing
 * popup raises its credit-note event. Setting PresupuestoSeleccionado reloads the full quote and
 * refills the detail grid through Detalles. Invoicing opens a ControlFacturacion popup whose
 * cash-register buttons follow whether the register is open.
 */
using PuntoDeVenta;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using BaseLibrary;
using ElleVex.Entities.ValueObjects;
using ElleVex.Modelo;
using Wpf.Library;
using ElleVex.Entities;
using System.Threading;

namespace PuntoDeVenta
{
    /// <summary>
    /// ControlPresupuestos.xaml 的交互逻辑
    /// </summary>
    public partial class ControlPresupuestos:IPopupChild,INotifyPropertyChanged
    {
        /// <summary>
        /// Starts as an empty PresupuestoVO rather than null, and the property setter ignores null,
        /// so the null checks in the handlers only trip after a void clears this field directly.
        /// </summary>
        private PresupuestoVO presupuestoSeleccionado = new PresupuestoVO();
        /// <summary>
        /// The three lists are replaced by new ones on each reload, and the grids are rebound to
        /// the new instances at the end of ObtenerPresupuestos.
        /// </summary>
        private List<PresupuestoVO> PresupuestosAbiertos=new List<PresupuestoVO>();
        private List<PresupuestoVO> PresupuestosFacturados = new List<PresupuestoVO>();
        private List<PresupuestoVO> PresupuestosAnulados = new List<PresupuestoVO>();
        private OrquestadorPresupuesto Orquestador;  

        public ControlPresupuestos()
        {
            InitializeComponent();
            try
            {
                Orquestador = new OrquestadorPresupuesto();
                this.DataContext = this;
                ObtenerPresupuestos();
            }
            catch (Exception exp)
            {
                Util.HandleException(exp);
            }
        }
        /// <summary>
        /// A null value, such as a grid clearing its selection, is ignored, so the previous quote
        /// stays selected.
        /// </summary>
        public PresupuestoVO PresupuestoSeleccionado
        {
            get
            {
                return presupuestoSeleccionado;
            }
            set
            {
                if (value != null)
                {
                    presupuestoSeleccionado = value;
                    NotifyPropertyChanged("PresupuestoSeleccionado");
                    NotifyPropertyChanged("Detalles");
                    // Clearing ItemsSource before assigning the new list makes the grid rebind.
                    // Detalles also replaces the backing field with the complete quote, without
                    // going back through this setter.
                    _grillaDetalle.ItemsSource = null;
                    _grillaDetalle.ItemsSource = Detalles();
                }
            }
        }
        /// <summary>
        /// Returns an empty list when nothing is selected or the Id is 0. Otherwise it swaps the
        /// field for the complete quote, takes the A lines when EsPresupuestoResponsable is true
        /// and the BC lines when it is not, then appends the general lines.
        /// </summary>
        public List<PresupuestoDetalleVO> Detalles()
        {
            var detallesCombinados = new List<PresupuestoDetalleVO>();

            if (presupuestoSeleccionado != null && presupuestoSeleccionado.Id > 0)
            {
                // Recargar el presupuesto seleccionado con sus detalles desde la base de datos
                presupuestoSeleccionado = Orquestador.ObtenerPresupuestoCompleto(presupuestoSeleccionado.Id);

                if (presupuestoSeleccionado.EsPresupuestoResponsable())
                {
                    detallesCombinados = presupuestoSeleccionado.ObtenerDetallesYDescuentosA();
                }
                else
                {
                    detallesCombinados = presupuestoSeleccionado.ObtenerDetallesYDescuentosBC();
                }

                // Agregar los detalles generales en ambos casos
                detallesCombinados.AddRange(presupuestoSeleccionado.ObtenerDetallesYDescuentosGenerales());
            }

            return detallesCombinados;
        }
        /// <summary>
        /// Discards its argument, so the detail list can only change through the selected quote.
        /// </summary>
        public void Detalles(List<PresupuestoDetalleVO> value)
        {
            return;
        }
        public List<PresupuestoVO> PresupuestosAbiertos_() 
        {
            return PresupuestosAbiertos;
        }

        /// <summary>
        /// Each of these setters replaces its list and raises PropertyChanged under the list's
        /// field name.
        /// </summary>
        public void PresupuestosAbiertos_(List<PresupuestoVO> value)
        {
            PresupuestosAbiertos = value;
            NotifyPropertyChanged("PresupuestosAbiertos");
        }
        public List<PresupuestoVO> PresupuestosFacturados_()
        {
            return PresupuestosFacturados;
        }

        public void PresupuestosFacturados_(List<PresupuestoVO> value)
        {
            PresupuestosFacturados = value;
            NotifyPropertyChanged("PresupuestosFacturados");
        }
        public List<PresupuestoVO> PresupuestosAnulados_()
        {
            return PresupuestosAnulados;
        }

        public void PresupuestosAnulados_(List<PresupuestoVO> value)
        {
            PresupuestosAnulados = value;
            NotifyPropertyChanged("PresupuestosAnulados");
        }
        private void ObtenerPresupuestos()
        {
            // If the result check at the next step fails, the method returns before the grids are
            // rebound, so the grids keep showing the lists they had before.
            PresupuestosAnulados_(new List<PresupuestoVO>());
            PresupuestosAbiertos_(new List<PresupuestoVO>());
            PresupuestosFacturados_(new List<PresupuestoVO>());
            var result=Orquestador.ObtenerPresupuestos();
            if (!Util.EvaluarResultadoOperacionSinOk(result, "Error al recuperar Presupuestos")) return;
            foreach (var presupuesto in result.Valores)
            {
                try
                {
                    // A client of null shows as "Mostrador" and a missing invoice type becomes 0.
                    // An exception while building one row goes to the catch below, so that quote
                    // is left out of every list and the loop goes on.
                    var vo = new PresupuestoVO
                    {
                        Id = presupuesto.id,
                        NombreCliente = presupuesto.Cliente != null ? presupuesto.Cliente.razonSocial : "Mostrador",
                        Cliente = presupuesto.Cliente,
                        Fecha = presupuesto.Fecha,
                        NroPresupuesto = presupuesto.NroPresupuesto,
                        Factura = presupuesto.Factura,
                        Active = presupuesto.Active,
                        idTipoPresupuesto = presupuesto.TipoFactura != null ? presupuesto.TipoFactura.id : 0,
                        subtotal =presupuesto.subtotal ,
                        total =presupuesto.total ,                       
                        importeIva = presupuesto.importeIva.Value,
                        importeIva105 = presupuesto.importeIva105.Value
                    };
                  
                    // Inactive is tested first, so a voided quote that also has a Factura lands in
                    // Anulados and not in Facturados.
                    if (!vo.Active)
                    {
                        PresupuestosAnulados_().Add(vo);
                    }
                    else if (vo.Factura != null)
                    {
                        PresupuestosFacturados_().Add(vo);
                    }
                    else
                    {
                        PresupuestosAbiertos_().Add(vo);
                    }                   
                }
                catch (Exception exp)
                {
                    Util.HandleException(exp);
                }
            }
            _dataGridPresupuestosAbiertos.ItemsSource = null;
            _dataGridPresupuestosAbiertos.ItemsSource = PresupuestosAbiertos_();
            _dataGridPresupuestosFacturados.ItemsSource = null;
            _dataGridPresupuestosFacturados.ItemsSource = PresupuestosFacturados_();
            _dataGridPresupuestosAnulados.ItemsSource = null;
            _dataGridPresupuestosAnulados.ItemsSource = PresupuestosAnulados_();
        }
        /// <summary>
        /// Opens the invoicing control in quote mode. DebeCerrar is attached before the modal
        /// ShowDialog, so the reload in PresupuestoCrearDebeCerrar runs while the popup is still
        /// open.
        /// </summary>
        private void PresupuestoCrear(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                var control = new ControlFacturacion(TipoFacturaEnum.P);
                var popup = Util.CrearPopup("Crear Presupuesto", Util.PopupMaxWidth, Util.PopupMaxHeight, control, false, false);
                control.DebeCerrar += PresupuestoCrearDebeCerrar;
                popup.ShowDialog();
            }
            catch (Exception exp)
            {
                Util.HandleException(exp);
            }
        }
        private void PresupuestoCrearDebeCerrar(object sender, GenericEventArgs<bool> e)
        {
            // Reloads only when the popup reports true. Closing with false leaves the grids as
            // they were.
            if (e.Valor)
            {
                ObtenerPresupuestos();
            }
        }
        private void PresupuestoModificar(object sender, System.Windows.RoutedEventArgs e)
        {
        }
        /// <summary>
        /// Voiding requires a selected, still-active quote and a confirmation.
        /// </summary>
        private void PresupuestoAnular(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                if (PresupuestoSeleccionado == null)
                {
                    Util.ShowInfo("Crear Presupuesto", "TIENE QUE SELECCIONAR UN PRESUPUESTO PARA ANULARLO");
                    return;
                }
                if (!PresupuestoSeleccionado.Active)
                {
                    Util.ShowInfo("Crear Presupuesto", "EL PRESUPUESTO QUE SELECCIONÓ YA ESTÁ ANULADO");
                    return;
                }
                if (Util.ShowQuestion("Crear Presupuesto", string.Format("Está seguro que desea anular el presupuesto seleccionado?")))
                {
                    Orquestador.EliminarPresupuesto(PresupuestoSeleccionado);
                    ObtenerPresupuestos();
                    // The field is cleared directly because the property setter ignores null. The
                    // notification lets bindings see the empty selection.
                    presupuestoSeleccionado = null;
                    NotifyPropertyChanged("PresupuestoSeleccionado");
                }
            }
            catch (Exception exp)
            {
                Util.HandleException(exp);
            }
        }

        /// <summary>
        /// An invoiced quote asks about a credit note, while an uninvoiced one asks for a plain
        /// confirmation. Either answer of yes reaches FacturarPresupuesto.
        /// </summary>
        private void PresupuestoFacturar(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                if (PresupuestoSeleccionado == null)
                {
                    Util.ShowInfo("Crear Presupuesto", "TIENE QUE SELECCIONAR UN PRESUPUESTO PARA FACTURARLO");
                    return;
                }
                if (!PresupuestoSeleccionado.Active)
                {
                    Util.ShowInfo("Crear Presupuesto", "EL PRESUPUESTO QUE SELECCIONÓ YA ESTÁ ANULADO");
                    return;
                }
                if (PresupuestoSeleccionado.Factura != null && !Util.ShowQuestion("Crear Presupuesto", "EL PRESUPUESTO YA ESTÁ FACTURADO, QUIERE GENERAR UNA NOTA DE CRÉDITO?"))
                {
                    return;
                }
                if (PresupuestoSeleccionado.Factura == null && !Util.ShowQuestion("Crear Presupuesto", string.Format("Está seguro que desea facturar el presupuesto seleccionado?")))
                {
                    return;
                }
                FacturarPresupuesto();
            }
            catch (Exception exp)
            {
                Util.HandleException(exp);
            }
        }
        /// <summary>
        /// Handlers are attached and the buttons set by the register state before the popup opens.
        /// The full quote is loaded just before CargarPresupuesto so the form receives every line and
        /// not only the summary row.
        /// </summary>
        private void FacturarPresupuesto()
        {
            var control = new ControlFacturacion();
            control.AbrirCaja(FacturarPresupuestoCajaNoAbierta);
            control.FormasPago(FacturarPresupuestoConCajaAbierta);
            FacturarPresupuestoVerifyCaja(control);
            var popup = Util.CrearPopup("Facturación", Util.PopupMaxWidth, Util.PopupMaxHeight, control, false, false);
            control.Desde(FacturarPresupuestoEventoNotasDeCreditoCreadas);
            // Going through the setter also rebinds the detail grid, and that calls Detalles,
            // which fetches the quote again.
            PresupuestoSeleccionado = Orquestador.ObtenerPresupuestoCompleto(PresupuestoSeleccionado.Id);
            control.CargarPresupuesto(PresupuestoSeleccionado);
            popup.ShowDialog();
        }
        #region "+ Eventos Facturar Presupuesto +"
        /// <summary>
        /// Este método verifica si la caja es controlada y está abierta
        /// para habilitar o deshabilitar los botones
        /// </summary>
        private void FacturarPresupuestoVerifyCaja(ControlFacturacion control)
        {
            // Exactly one of the two buttons is enabled: opening the register when it is closed,
            // and the payment-method button when it is open.
            var cajaAbierta = new OrquestadorCaja().EstaCajaAbierta();
            if (cajaAbierta)
            {
                control.btnAbrirCaja.IsEnabled = false;
                control.btnFormasPago.IsEnabled = true;
            }
            else
            {
                control.btnAbrirCaja.IsEnabled = true;
                control.btnFormasPago.IsEnabled = false;
            }
        }
        /// <summary>
        /// Este evento se lanza si la caja es controlada y está cerrada
        /// </summary>
        private void FacturarPresupuestoCajaNoAbierta(object sender, EventArgs e)
        {
            // Each click builds a new ControlCaja instance to open the register.
            new ControlCaja().AbrirCaja();
        }
        /// <summary>
        /// Este evento se lanza si la caja es controlada y está abierta
        /// </summary>
        private void FacturarPresupuestoConCajaAbierta(object sender, EventArgs e)
        {
            new ControlCaja().InicializarComponentes();
        }
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises the event only when a handler is subscribed.
        /// </summary>
        private void NotifyPropertyChanged(string value)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(value));
            }
        }
        /// <summary>
        /// The event carries an invoice id. That invoice is attached to the selected quote and
        /// saved, and the reload then moves the quote into the invoiced list.
        /// </summary>
        private void FacturarPresupuestoEventoNotasDeCreditoCreadas(object sender, GenericEventArgs<int> e)
        {
            PresupuestoSeleccionado.Factura = new OrquestadorFacturacion().ObtenerFactura(e.Valor);
            Orquestador.ActualizarPresupuesto(PresupuestoSeleccionado);
            ObtenerPresupuestos();
        }
        #endregion
        #region "+ Eventos Facturar Presupuesto +"
        /// <summary>
        /// The full quote is loaded on the UI thread before the print thread starts, and it is
        /// passed as the thread argument. With no selection, the .Id access throws and the catch
        /// reports it.
        /// </summary>
        private void PresupuestoImprimir(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {                
                Thread thread = new Thread(new ParameterizedThreadStart(PuntoDeVenta.ImpresionHelper.ImprimirPresupuestoTelerik));
                PresupuestoSeleccionado = Orquestador.ObtenerPresupuestoCompleto(PresupuestoSeleccionado.Id);                
                thread.Start(PresupuestoSeleccionado);
            }
            catch (Exception exp)
            {
                Util.HandleException(exp);
            }
        }
        /// <summary>
        /// Focus failures on load are swallowed, so a grid that loads without the button still
        /// shows.
        /// </summary>
        private void GridLoaded(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                button1.Focus();

            }
            catch
            {

            }

        }

        private void PresupuestoImprimirFormato2(object sender, RoutedEventArgs e)
        {
           
        }

        #endregion
    }
}
