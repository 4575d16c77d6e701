/*
 * Registers payments against a customer's or a supplier's current account and shows that party's
 * recent movements. IsSupplierAccount is set by the constructor and picks the supplier or customer
 * branch in each method that touches the account. The user picks a party through a search popup;
 * its selection handler stores cliente or proveedor and loads the last seven days.
 * btnAgregar_Click then validates the amount and calls procesar, which saves an account entry and
 * a matching cash movement, keeps the entry's Id in idMovimiento and raises the event registered
 * through AddPaymentRegistered. btnEliminar_Click voids that kept entry, and Enter and Down keys
 * move focus along the form.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using BaseLibrary;
using Wpf.Library;
using PuntoDeVenta.Resources;
using ElleVex.Modelo;
using ElleVex.Entities;
using System.Windows.Input;
using Microsoft.Windows.Controls;

namespace PuntoDeVenta
{
    public sealed partial class ControlIngresoPagoCtaCte : UserControl, IPopupChild
    {
        /// <summary>
        /// Created in the constructor and shared by the listing, saving and voiding calls.
        /// </summary>
        private OrquestadorCtaCte oCtaCte;
        private Cliente cliente;
        private Proveedor proveedor;
        /// <summary>
        /// Raised by procesar after a successful payment and grid reload; callers attach and detach
        /// through AddPaymentRegistered and RemovePaymentRegistered.
        /// </summary>
        private EventHandler CtaCteCambia;
        /// <summary>
        /// Set by the constructor from esProv. True selects proveedor, CtaCteProveedor and an
        /// outgoing cash movement; false selects cliente, CtaCte and an incoming one.
        /// </summary>
        public bool IsSupplierAccount;
        /// <summary>
        /// The Id of the account entry last saved here, which the undo voids. It stays 0 until a
        /// payment is registered in this control.
        /// </summary>
        private int idMovimiento = 0;

        public ControlIngresoPagoCtaCte(bool esProv)
        {
            InitializeComponent();

            IsSupplierAccount = esProv;

            try
            {
                // Makes this control the binding source for the panel, so bindings there can read
                // properties such as EsDuenioOGerente.
                PanelContainer.DataContext = this;

                oCtaCte = new OrquestadorCtaCte();

                if (IsSupplierAccount)
                {
                    LabelTitle.Text = "Proveedor";
                    ButtonManageAccounts.Content = ControlIngresoPagoCtaCteTerminado.TituloProveedor;
                }
            }
            catch (Exception ex)
            {
                // Errors are reported and swallowed, so construction still completes.
                Util.HandleException(ex);
            }
        }

        public void AddPaymentRegistered(EventHandler value)
        {
            CtaCteCambia += value;
        }

        public void RemovePaymentRegistered(EventHandler value)
        {
            CtaCteCambia -= value;
        }

        private void ShowPopupBuscadorClientes(ControlBuscadorClientes cbc)
        {
            // The selection handler is attached and the first search is run before ShowDialog,
            // because ShowDialog blocks until the popup closes.
            Popup p = Util.CrearPopup(TextoGeneral.ControlBuscadorClientes, 730, 410, cbc, false, false);
            cbc.AddClienteSelected(new EventHandler<GenericEventArgs<Cliente>>(clientesPopup_ClienteElegido));
            UpdateLayout();
            cbc.searchTextBox.Focus();
            cbc.Search(true);
            p.ShowDialog();
        }

        private void ShowPopupBuscadorProveedores(ControlBuscadorProveedores cbp)
        {
            Popup p = Util.CrearPopup(TextoGeneral.ControlBuscadorProveedores, 580, 410, cbp, false, false);
            cbp.SubscribeProveedorSelected(new EventHandler<GenericEventArgs<Proveedor>>(clientesPopup_ClienteElegido));
            UpdateLayout();
            cbp.textBoxSearch.Focus();
            cbp.Search(true);
            p.ShowDialog();
        }

        /// <summary>
        /// Supplier overload, chosen by the GenericEventArgs type argument. A null Valor leaves the
        /// current selection and the grid untouched.
        /// </summary>
        private void clientesPopup_ClienteElegido(object sender, GenericEventArgs<Proveedor> e)
        {
            if (e.Valor != null)
            {
                this.proveedor = e.Valor;
                this.TextSearch.Text = e.Valor.nombre;
                LoadMovements();
            }
        }

        /// <summary>
        /// Customer counterpart: it stores the customer, shows its razonSocial and reloads the grid
        /// for it.
        /// </summary>
        private void clientesPopup_ClienteElegido(object sender, GenericEventArgs<Cliente> e)
        {
            if (e.Valor != null)
            {
                this.cliente = e.Valor;
                this.TextSearch.Text = e.Valor.razonSocial;
                LoadMovements();
            }
        }

        /// <summary>
        /// Lists movements from seven days before now up to now and ignores the date pickers; a
        /// call at 10:00 covers from 10:00 seven days earlier. It reads proveedor.id or cliente.id,
        /// so a party must already be selected.
        /// </summary>
        public void LoadMovements()
        {
            DateTime desde, hasta;
            DateTime now = DateTime.Now;
            desde = now.AddDays(-7);
            hasta = DateTime.Now;

            if (IsSupplierAccount)
            {
                ResultadoOperacionGenerica<List<CtaCteProveedor>> r =
                    oCtaCte.ListarMovimientosProveedor(desde, hasta, proveedor.id);
                if (!Util.EvaluarResultadoOperacionSinOk(r, Constantes.TituloError))
                    return;
                // Clearing ItemsSource before assigning makes the grid drop its old rows and
                // rebind even if the same list instance comes back. On a failed result the method
                // returns first, and the old rows stay.
                this.GridMovements.ItemsSource = null;
                this.GridMovements.ItemsSource = r.Valores;
            }
            else
            {
                ResultadoOperacionGenerica<List<CtaCte>> r2 =
                    oCtaCte.ListarMovimientos(desde, hasta, cliente.id, false);
                if (!Util.EvaluarResultadoOperacionSinOk(r2, Constantes.TituloError))
                    return;
                this.GridMovements.ItemsSource = null;
                this.GridMovements.ItemsSource = r2.Valores;
            }
        }

        private void procesar(decimal monto)
        {
            // Checks the text box again: empty text, or text that Util.Parse reads as 0, throws,
            // and the catch in btnAgregar_Click reports it.
            if (TextAmount.Text.Length == 0 || Util.Parse(TextAmount.Text) == 0)
                throw new ApplicationException(TextoGeneral.DebeIngresarImporte);

            if (IsSupplierAccount)
            {
                // A false result means a save failed. Returning here keeps the description and
                // amount so the user can retry, and no event is raised.
                if (!ingresarPagoProveedor(monto))
                    return;
            }
            else
            {
                if (!ingresarPago(monto))
                    return;
            }

            Util.ShowInfo(TextoGeneral.LaOperacionFueExitosa, Constantes.TituloFelicitaciones);

            TextDescription.Clear();
            this.TextAmount.Clear();
            LoadMovements();

            // Raised after LoadMovements, so subscribers run when the grid already shows the new
            // entry; the event args are null.
            if (CtaCteCambia != null)
                CtaCteCambia(this, null);

            UpdateLayout();
            this.TextDescription.Focus();
        }

        private bool ingresarPago(decimal monto)
        {
            // The cash movement is built first but saved last. The account entry is saved, and
            // only if that succeeds is the incoming (Ingreso) cash movement saved, with the detail
            // PagoCtaCte followed by the customer name.
            OrquestadorCaja orq = new OrquestadorCaja();
            string det = TextoGeneral.PagoCtaCte + " " + cliente.razonSocial;
            Caja mov = orq.CrearMovimientoCajaGrande(monto, det, TipoCajaEnum.Ingreso, null);
            CtaCte c = oCtaCte.CrearMovimiento(true, monto, TextDescription.Text, cliente.id, null);
            c.Cliente = cliente;
            
            ResultadoOperacion ro = oCtaCte.IngresarMovimiento(c, true);
            if (!Util.EvaluarResultadoOperacionSinOk(ro, Constantes.TituloError))
                return false;

            ro = orq.IngresarMovimientoCajaGrande(mov, true);
            if (!Util.EvaluarResultadoOperacionSinOk(ro, Constantes.TituloError))
                return false;

            // Reached only when both saves succeeded, so idMovimiento changes only for a fully
            // registered payment; it takes the entry's id as it stands after IngresarMovimiento.
            idMovimiento = c.id;

            return true;
        }

        private bool ingresarPagoProveedor(decimal monto)
        {
            OrquestadorCaja orq = new OrquestadorCaja();
            string det = TextoGeneral.PagoCtaCte + " " + proveedor.nombre;
            // Supplier payments leave the cash box, hence Egreso; the save order and the
            // idMovimiento rule match ingresarPago.
            Caja mov = orq.CrearMovimientoCajaGrande(monto, det, TipoCajaEnum.Egreso, null);
            CtaCteProveedor c = oCtaCte.CrearMovimientoProveedor(true, monto, TextDescription.Text, proveedor.id, null, proveedor);

            ResultadoOperacion ro = oCtaCte.IngresarMovimiento(c, true);
            if (!Util.EvaluarResultadoOperacionSinOk(ro, Constantes.TituloError))
                return false;

            ro = orq.IngresarMovimientoCajaGrande(mov, true);
            if (!Util.EvaluarResultadoOperacionSinOk(ro, Constantes.TituloError))
                return false;

            idMovimiento = c.id;

            return true;
        }

        private void cargarGrilla()
        {
            try
            {
                DateTime temp;
                // Each picker's text is parsed on its own, and empty or unreadable text is passed
                // as null. Unlike LoadMovements, the seven-day window does not apply here, and the
                // grid is not cleared before it is reassigned.
                DateTime? desde = DateTime.TryParse(DatePickerFrom.Text, out temp) ? (DateTime?)temp : null;
                DateTime? hasta = DateTime.TryParse(DatePickerTo.Text, out temp) ? (DateTime?)temp : null;

                if (IsSupplierAccount)
                {
                    ResultadoOperacionGenerica<List<CtaCteProveedor>> r =
                        oCtaCte.ListarMovimientosProveedor(desde, hasta, proveedor.id);
                    if (!Util.EvaluarResultadoOperacionSinOk(r, "Cargar grilla"))
                        return;
                    GridMovements.ItemsSource = r.Valores;
                }
                else
                {
                    ResultadoOperacionGenerica<List<CtaCte>> r2 =
                        oCtaCte.ListarMovimientos(desde, hasta, cliente.id, false);
                    if (!Util.EvaluarResultadoOperacionSinOk(r2, "Cargar grilla"))
                        return;
                    GridMovements.ItemsSource = r2.Valores;
                }
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        /// <summary>
        /// True when the user's role is GerenteSucursal or higher; any exception is reported and
        /// read as false.
        /// </summary>
        public bool EsDuenioOGerente
        {
            get
            {
                try
                {
                    return Global.EsUsuarioRolOMayor(RolesEnum.GerenteSucursal);
                }
                catch (Exception ex)
                {
                    Util.HandleException(ex);
                    return false;
                }
            }
        }

        #region code behind

        private void txtIdTipo_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Any error while focusing is ignored.
                TextSearch.Focus();
            }
            catch
            {
            }
        }

        private void btnEliminar_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // After confirmation, voids the entry whose Id is idMovimiento, which is 0 until a
                // payment is registered in this control. The row selected in the grid plays no
                // part.
                if (Util.ShowQuestion(Constantes.TituloError, TextoGeneral.EstaSeguroQueDeseaEliminarLaOperacion))
                {
                    if (IsSupplierAccount)
                    {
                        if (!Util.EvaluarResultadoOperacionSinOk(oCtaCte.AnularUltimoMovimientoProveedor(idMovimiento), Constantes.TituloError))
                            return;
                    }
                    else
                        if (!Util.EvaluarResultadoOperacionSinOk(oCtaCte.AnularUltimoMovimiento(idMovimiento), Constantes.TituloError))
                            return;

                    Util.ShowInfo(Constantes.TituloError, TextoGeneral.OperacionExitosa);

                    // Reloads the last-seven-days view after the void.
                    LoadMovements();
                }
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        private void btnAgregar_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // A party must be chosen first, because procesar and LoadMovements read its id.
                if (IsSupplierAccount && proveedor == null)
                {
                    Util.ShowWarning(Constantes.TituloError, TextoGeneral.DebeSeleccionarProveedorParaContinuar);
                    return;
                }
                else if (!IsSupplierAccount && cliente == null)
                {
                    Util.ShowWarning(Constantes.TituloError, TextoGeneral.DebeSeleccionarClienteParaContinuar);
                    return;
                }

                decimal dec;
                // decimal.TryParse uses the current culture, and zero or negative amounts are
                // rejected, so "0" or "-5" show a warning and nothing is saved. Exceptions from
                // procesar, including its empty-amount check, reach the catch below.
                if (decimal.TryParse(TextAmount.Text, out dec) && dec > 0)
                    procesar(dec);
                else
                    Util.ShowWarning(Constantes.TituloError, TextoGeneral.DebeIngresarCodigoOImporte);
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        private void btnBuscar_Click(object sender, RoutedEventArgs e)
        {
            // Same selection check as btnAgregar_Click. There is no try here, but cargarGrilla
            // catches its own errors.
            if (IsSupplierAccount && proveedor == null)
            {
                Util.ShowWarning(Constantes.TituloError, TextoGeneral.DebeSeleccionarProveedorParaContinuar);
                return;
            }
            else if (!IsSupplierAccount && cliente == null)
            {
                Util.ShowWarning(Constantes.TituloError, TextoGeneral.DebeSeleccionarClienteParaContinuar);
                return;
            }

            cargarGrilla();
        }

        private void btnClientes_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Opens the full customer or supplier management screen modally; it does not
                // change cliente or proveedor.
                if (IsSupplierAccount)
                    ((Window)Util.CrearPopup(TextoGeneral.Proveedores, 1000, 650, new ControlProveedores(), false, false)).ShowDialog();
                else
                    ((Window)Util.CrearPopup(TextoGeneral.Clientes, 1000, 650, new ControlClientes(), false, false)).ShowDialog();
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        private void btnExaminarClienteProveedor_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (IsSupplierAccount)
                {
                    // The current search text goes to the finder as its starting text.
                    ControlBuscadorProveedores cbp = new ControlBuscadorProveedores(this.TextSearch.Text);
                    ShowPopupBuscadorProveedores(cbp);
                }
                else
                {
                    ControlBuscadorClientes cbc = new ControlBuscadorClientes(this.TextSearch.Text);
                    ShowPopupBuscadorClientes(cbc);
                }
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        private void txtRazonSocial_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                // Enter on an empty box opens the finder. Enter with text only moves focus to the
                // description, without searching or selecting a party.
                if (Util.Enter(e) && string.IsNullOrEmpty(this.TextSearch.Text))
                {
                    if(!IsSupplierAccount)
                    { 
                        ControlBuscadorClientes cbc = new ControlBuscadorClientes(this.TextSearch.Text);
                        ShowPopupBuscadorClientes(cbc);
                    }
                    else
                    {
                        ControlBuscadorProveedores cbp = new ControlBuscadorProveedores(this.TextSearch.Text);
                        ShowPopupBuscadorProveedores(cbp);
                    }

                }
                else if (Wpf.Library.Util.Enter(e) && !string.IsNullOrEmpty(this.TextSearch.Text))
                {
                    TextDescription.Focus();
                }
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        private void txtObenciones_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter or Down moves focus from the description to the amount. UpdateLayout runs
            // first so that the target is laid out before it takes focus.
            if (Wpf.Library.Util.Enter(e) || e.Key == Key.Down)
            {
                UpdateLayout();
                TextAmount.Focus();
            }
        }

        private void txtDecimal_KeyDown(object sender, KeyEventArgs e)
        {
            // Last step of the keyboard chain: Enter or Down moves focus to ButtonRegister.
            if (Wpf.Library.Util.Enter(e) || e.Key == Key.Down)
            {
                UpdateLayout();
                ButtonRegister.Focus();
            }
        }
        #endregion
    }
}
