/*
 * Manages a provider list and its detail form. The constructor reads the country setting, fills
 * the fiscal-condition, province and payment-type combos, and loads every provider into a grid
 * that the search box filters live. Selecting a row loads that provider into the form read-only,
 * while the new and duplicate buttons make the form editable. Saving validates the form, writes
 * the combo choices back into the entity, persists it, optionally publishes a branch-sync XML,
 * refreshes the provider cache and reloads the grid. Pending entity changes are undone whenever a
 * provider is selected and when the host popup closes, and a toggle switches between a compact and
 * an expanded layout, reporting the new width through the Resize event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Windows.Controls;
using System.Windows.Data;
using Wpf.Library;
using BaseLibrary;
using ElleVex.Entities;
using ElleVex.Modelo;

namespace PuntoDeVenta
{
    /// <summary>
    /// Interaction logic for ControlProveedores.xaml
    /// </summary>
    public sealed partial class ControlProveedores : UserControl, IPopupChild, IPopupParentClose, IPopupVideo, IResizeControl
    {
        /// <summary>
        /// Backing delegate for the Resize event; VerMenos and VerMas invoke it directly after
        /// changing the layout.
        /// </summary>
        private EventHandler<GenericEventArgs<double>> m_ResizeEvent;

        /// <summary>
        /// Width the host assigns through WindowWidth; VerMas reports it back as the expanded
        /// width.
        /// </summary>
        private double m_WindowWidth;

        /// <summary>
        /// Orchestrator created once in the constructor, before CargarProveedores needs it, and
        /// reused for loading, saving and deleting.
        /// </summary>
        OrquestadorProveedores BL;

        /// <summary>
        /// CUIT of the provider as it was when loaded into the form, and null after
        /// Nuevo_Proveedor. ValidarCondicionFiscal compares the entity against it to decide whether
        /// the uniqueness query must run.
        /// </summary>
        private string cuitAnterior;

        /// <summary>
        /// Counterpart of cuitAnterior for the business name; while it is null, the name-uniqueness
        /// query is skipped entirely.
        /// </summary>
        private string razonSocialAnterior;

        /// <summary>
        /// Defaults to false; only the bool constructor turns it on.
        /// </summary>
        private bool _abmCondicionesFiscales;

        /// <summary>
        /// Country code copied from the configuration cache in SetearModalidadPais. Load passes it
        /// to the combo loaders, so it must be set before Load runs.
        /// </summary>
        private string pais = string.Empty;

        /// <summary>
        /// Each of these flags is raised by a LostFocus validator and consumed by the matching
        /// Focus handler, which refocuses the box once and resets the flag.
        /// </summary>
        private bool m_FlagCuitIncorrecto;

        private bool m_FlagCamposComplementariosIncorrecto;

        private bool m_FlagMailIncorrecto;

        private bool m_FlagKeyUp2;

        private bool m_FlagSaldoInicialIncorrecto;

        /// <summary>
        /// Listeners are added and removed through AddPopupCloseListener and
        /// RemovePopupCloseListener.
        /// </summary>
        EventHandler<GenericEventArgs<bool>> m_evn_OcultarControl;

        /// <summary>
        /// Order matters: SetearModalidadPais fills pais, which Load uses for the combos, and BL
        /// must exist before CargarProveedores queries it. Load and CargarProveedores report their
        /// own exceptions, so construction continues with empty combos or an empty grid if a query
        /// fails.
        /// </summary>
        public ControlProveedores()
        {
            this.InitializeComponent();

            this.SetearModalidadPais();

            this.BL = new OrquestadorProveedores();

            this.Load();
            this.CargarProveedores();

            this.titleBlock.Text = ReportResources.TituloProveedores();
        }

        /// <summary>
        /// Runs the full parameterless setup first, then turns the flag on.
        /// </summary>
        public ControlProveedores(bool aparteTools)
            : this()
        {
            this._abmCondicionesFiscales = true;
        }

        /// <summary>
        /// Custom accessors make subscription lock-free. Each reads the current delegate, builds a
        /// combined or reduced copy, and publishes it with CompareExchange only if the field still
        /// holds the value it read. If another thread changed the field in the meantime, the loop
        /// retries with the newer delegate.
        /// </summary>
        public event EventHandler<GenericEventArgs<double>> Resize
        {
            add
            {
                EventHandler<GenericEventArgs<double>> handler = this.m_ResizeEvent;
                EventHandler<GenericEventArgs<double>> handler2;
                do
                {
                    handler2 = handler;
                    EventHandler<GenericEventArgs<double>> handler3 = (EventHandler<GenericEventArgs<double>>)Delegate.Combine(handler2, value);
                    handler = Interlocked.CompareExchange<EventHandler<GenericEventArgs<double>>>(ref this.m_ResizeEvent, handler3, handler2);
                }
                while (handler != handler2);
            }
            remove
            {
                EventHandler<GenericEventArgs<double>> handler = this.m_ResizeEvent;
                EventHandler<GenericEventArgs<double>> handler2;
                do
                {
                    handler2 = handler;
                    EventHandler<GenericEventArgs<double>> handler3 = (EventHandler<GenericEventArgs<double>>)Delegate.Remove(handler2, value);
                    handler = Interlocked.CompareExchange<EventHandler<GenericEventArgs<double>>>(ref this.m_ResizeEvent, handler3, handler2);
                }
                while (handler != handler2);
            }
        }

        /// <summary>
        /// Not computed here; the host stores the available width, which VerMas later announces
        /// through Resize.
        /// </summary>
        public double WindowWidth
        {
            get
            {
                return m_WindowWidth;
            }
            set
            {
                m_WindowWidth = value;
            }
        }

        /// <summary>
        /// Reads the configuration cache directly on each call rather than the pais field captured
        /// at construction.
        /// </summary>
        public string GetCountry()
        {
           return ElleVex.Modelo.Cache.Configuraciones.pais;
        }

     
        /// <summary>
        /// Caches the country and adapts the CUIT column header and label to it, using the
        /// converters' country-specific text.
        /// </summary>
        private void SetearModalidadPais()
        {
            pais = ElleVex.Modelo.Cache.Configuraciones.pais;

            this.cuitColumn.HeaderTemplate = new ValueDataTemplateHeaderConvert().ObtenerHeaderByPais(false);
            this.cuitLabel.Text = new ValueCuitConverter().ObtenerCuitNombreByPais(false);
        }

        // Seteo cbo condicion fiscal segun modalidad del pais
        private void Load()
        {
            // All three loads share one try block, so a failure in one query leaves the later
            // combos unfilled. The payment-type combo starts on its first entry and disabled;
            // _SetearEnabledPanelDetalle enables it only while the form is editable.
            try
            {
                //Cargo combo condicion fiscal segun modalidad del pais
                this.taxConditionCombo.ItemsSource = new OrquestadorCondicionFiscal().GetCondicionesFiscales(pais);

                // Cargo combo provincias segun modalidad del pais
                this.provinceCombo.ItemsSource = new OrquestadorProvincias().GetProvincias(pais);

                // Cargo combo tipo de pago
                this.paymentTypeCombo.ItemsSource = new OrquestadorFacturacion().ObtenerTiposPago().Valores;
                this.paymentTypeCombo.SelectedIndex = 0;
                this.paymentTypeCombo.IsEnabled = false;
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        /// <summary>
        /// Loads all providers by passing an empty search string, sorts them by business name and
        /// wraps them in a ListCollectionView whose filter is MyFilter. Typing then only needs a
        /// Refresh, not a new query. When the result check fails, the method returns early and the
        /// grid keeps its previous source.
        /// </summary>
        private void CargarProveedores()
        {
            try
            {
                var resultado = this.BL.ObtenerProveedores(string.Empty);
                if (!Util.EvaluarResultadoOperacionSinOk(resultado, "Cargar los proveedores"))
                {
                    return;
                }
                else
                {
                    ListCollectionView view = new ListCollectionView(resultado.Valores.OrderBy(o => o.razonSocial).ToList());
                    view.Filter = new Predicate<object>(this.MyFilter);

                    // Count reflects the filter, so the account button is enabled only if at least
                    // one provider passes the current search text.
                    if (view.Count > 0)
                    {
                        this.accountButton.IsEnabled = true;
                    }
                    else
                    {
                        this.accountButton.IsEnabled = false;
                    }

                    this.providersGrid.ItemsSource = view;
                    this.UpdateLayout();
                    // Focus returns to the search box after every reload, including those run
                    // after save, delete and cancel.
                    this.searchBox.Focus();
                }
                
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        /// <summary>
        /// Uses the same compare-and-swap loop as the Resize accessors, applied to the
        /// close-listener delegate.
        /// </summary>
        public void AddPopupCloseListener(EventHandler<GenericEventArgs<bool>> dele)
        {
            EventHandler<GenericEventArgs<bool>> handler = this.m_evn_OcultarControl;
            EventHandler<GenericEventArgs<bool>> handler2;
            do
            {
                handler2 = handler;
                EventHandler<GenericEventArgs<bool>> handler3 = (EventHandler<GenericEventArgs<bool>>)Delegate.Combine(handler2, dele);
                handler = Interlocked.CompareExchange<EventHandler<GenericEventArgs<bool>>>(ref this.m_evn_OcultarControl, handler3, handler2);
            }
            while (handler != handler2);
        }

        /// <summary>
        /// Removes a listener with the same retry loop; removing one that was never registered
        /// leaves the delegate unchanged.
        /// </summary>
        public void RemovePopupCloseListener(EventHandler<GenericEventArgs<bool>> dele)
        {
            EventHandler<GenericEventArgs<bool>> handler = this.m_evn_OcultarControl;
            EventHandler<GenericEventArgs<bool>> handler2;
            do
            {
                handler2 = handler;
                EventHandler<GenericEventArgs<bool>> handler3 = (EventHandler<GenericEventArgs<bool>>)Delegate.Remove(handler2, dele);
                handler = Interlocked.CompareExchange<EventHandler<GenericEventArgs<bool>>>(ref this.m_evn_OcultarControl, handler3, handler2);
            }
            while (handler != handler2);
        }

        /// <summary>
        /// Re-runs MyFilter over the existing list. The cast assumes the source is the view built
        /// in CargarProveedores, and nothing happens before that view exists.
        /// </summary>
        private void txt_filtroProveedor_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (providersGrid.ItemsSource != null)
            {
                (providersGrid.ItemsSource as ListCollectionView).Refresh();
            }
        }

        /// <summary>
        /// Does a case-insensitive substring match against either the fantasy name or the business
        /// name. An empty search accepts every row, and a null name is simply not matched. Example:
        /// the search "ab" keeps a provider whose business name is "Cabo SA", because "cabo sa"
        /// contains "ab".
        /// </summary>
        private bool MyFilter(object item)
        {
            String OBJfilter = this.searchBox.Text;
            Proveedor emp = (Proveedor)item;
            if (String.IsNullOrEmpty(OBJfilter) || ((emp.nombre != null && emp.nombre.ToLower().Contains(OBJfilter.ToLower())) || (emp.razonSocial != null && emp.razonSocial.ToLower().Contains(OBJfilter.ToLower()))))
                return true;
            else
                return false;
        }

        //Guarda o actualiza
        private void btnGuardar_Click(object sender, RoutedEventArgs e)
        {
            // Validation runs in a fixed order and stops at the first failure, focusing the
            // offending control; nothing is persisted until every check has passed.
            try
            {
                // A form without a Proveedor context means neither a new provider nor a selection
                // is active.
                if (this.formGrid.DataContext is Proveedor == false)
                {
                    this.nameBox.Focus();
                    Util.ShowWarning("Guardar", "No hay ningún proveedor seleccionado");
                    return;
                }

                Proveedor proveedor = this.formGrid.DataContext as Proveedor;

                // In demo mode, only providers not yet saved (id 0) count against the limit. With
                // 8 cached providers, 8 + 1 > 8 rejects the ninth, while edits to existing
                // providers still pass.
                if (BaseUtil.EsDemo)
                {
                    if (proveedor.id == 0)
                    {
                        if (Cache.GetProveedores().Count + 1 > 8)
                        {
                            Util.ShowWarningTopMost("Se ha alcanzado el máximo de proveedores para la versión de prueba", "Descuentos");
                            return;
                        }
                    }
                    
                }

                

                // nameBox holds the business name; blank or whitespace-only input is rejected
                // before the character check.
                if (this.nameBox.Text.Trim().Length == 0)
                {
                    this.nameBox.Focus();
                    Util.ShowWarning("Guardar", "La RAZON SOCIAL no puede estar vacia");
                    return;
                }

                if (!Util.EsNombreValido(this.nameBox.Text.Trim()))
                {
                    this.nameBox.Focus();
                    Util.ShowWarning("Guardar", "La RAZON SOCIAL no puede contener ninguno de los siguientes caracteres: \\ / : * ? \" < > |");
                    return;
                }

                // An empty fantasy name defaults to the business name, so nombre is never blank
                // once the business name has passed its checks.
                if (this.businessNameBox.Text.Trim().Length == 0)
                {
                    this.businessNameBox.Text = this.nameBox.Text;
                }

                if (!Util.EsNombreValido(this.businessNameBox.Text.Trim()))
                {
                    this.businessNameBox.Focus();
                    Util.ShowWarning("Guardar", "El NOMBRE DE FANTASIA no puede contener ninguno de los siguientes caracteres: \\ / : * ? \" < > |");
                    return;
                }

                // Assigned before validation because ValidarCondicionFiscal reads the condition
                // from the entity, not from the combo.
                proveedor.CondicionFiscal = this.taxConditionCombo.SelectedItem as CondicionFiscal;
                if (!ValidarCondicionFiscal(proveedor))
                {
                    return;
                }

                // Province may be null; no check here requires it.
                proveedor.Provincia = this.provinceCombo.SelectedItem as Provincia;
                proveedor.nombre = this.businessNameBox.Text;

                // Seteo el tipo de Pago
                if (this.paymentTypeCombo.SelectedValue != null)
                {
                    // SelectedValue is cast to int, so the combo's value must be an int.
                    // ValidarCondicionFiscal has already forced index 0 if nothing was selected.
                    proveedor.idTipoPago = (int)this.paymentTypeCombo.SelectedValue;
                }

                // The result exposes Id and XmlSucursales, which the success branch uses.
                var resultado = this.BL.Guardar(proveedor);

                if (Util.EvaluarResultadoOperacion(resultado, "Guardar"))
                {
                    // The sync XML is appended to a file relative to the working directory and
                    // then offered for publishing through a modal popup.
                    if (ElleVex.Modelo.Sucursales.Habilitado && !String.IsNullOrEmpty(resultado.XmlSucursales))
                    {
                        string rutaXMLAlta = String.Format("ProveedoresAlta.xml", resultado.Id);
                        System.IO.File.AppendAllText(rutaXMLAlta, resultado.XmlSucursales);
                        PublicarCambiosSincPopup(rutaXMLAlta);
                    }

                    // Refreshing the provider cache makes the demo limit check count the newly
                    // saved row.
                    Cache.RefrescarCacheProveedores(false);

                    // Clears the boxes, reloads the list and locks the form before reselecting the
                    // saved provider in the grid.
                    this.LimpiarControlesClientes();
                    this.CargarProveedores();
                    this._SetearEnabledPanelDetalle(false);
                    this.providersGrid.SelectedItem = proveedor;

                    // This is raised only after a successful save. Only an instance built with
                    // the bool constructor raises it, so its host popup closes.
                    if (m_evn_OcultarControl != null && _abmCondicionesFiscales)
                        m_evn_OcultarControl(this, new GenericEventArgs<bool>(true));
                }
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        /// <summary>
        /// Shows the publishing dialog only when branches are enabled and extended security is off.
        /// ShowDialog blocks until the user closes it, so the caller's cache refresh waits.
        /// </summary>
        private void PublicarCambiosSincPopup(string pRutaXmlSincronizacion)
        {
            try
            {
                if (ElleVex.Modelo.Sucursales.Habilitado && !Cache.Configuraciones.UsaSeguridadExtendida)
                {
                    ControlPublicarCambiosSucursales ctrl = new ControlPublicarCambiosSucursales(pRutaXmlSincronizacion, false);
                    System.Windows.Window w = Util.CrearPopup("Publicacion de cambios", 420, 400, ctrl, false, false);
                    w.ShowDialog();
                }

            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        /// <summary>
        /// Returns false after warning and focusing the first failing control. Besides the
        /// fiscal-condition and CUIT rules, it runs the database uniqueness queries and, as a side
        /// effect, defaults the payment-type combo to its first entry.
        /// </summary>
        private bool ValidarCondicionFiscal(Proveedor pProveedor)
        {
            // A fresh orchestrator used only for the existence queries; inside this method it
            // hides the BL field.
            var BL = new OrquestadorProveedores();

            if (pProveedor.CondicionFiscal == null)
            {
                this.taxConditionCombo.Focus();
                Util.ShowWarning("Guardar", "Falta especificar la CONDICION FISCAL del proveedor");
                return false;
            }

            // For an int-based enum, GetHashCode returns the underlying value, so this compares
            // the id with the Monotributista member's number. Only non-Monotributista providers
            // must supply a CUIT, and Util.EsCUITValido checks it only where the region requires
            // validation.
            if (pProveedor.CondicionFiscal.id != CondicionFiscalEnum.Monotributista.GetHashCode())
            {
                if (this.cuitBox.Text.Trim().Length == 0)
                {
                    this.cuitBox.Focus();
                    Util.ShowWarning("Guardar", "El CUIT no puede estar vacia");
                    return false;
                }

                if (OrquestadorRegionalizacion.RequiereValidarCuitProveedorByPais())
                {
                    if (!Util.EsCUITValido(this.cuitBox.Text))
                    {
                        this.cuitBox.Focus();
                        Util.ShowWarning("Guardar", "El CUIT es incorrecto");
                        return false;
                    }
                }

            }

            // The CUIT query runs only when the entity's CUIT differs from the one loaded. For a
            // new provider cuitAnterior is null, so any non-null CUIT is queried; an unchanged
            // CUIT skips the query, so a provider is not rejected as its own duplicate.
            if (this.cuitAnterior != pProveedor.cuit)
            {
                if (BL.ExisteCUITProveedor(pProveedor.cuit).Valores)
                {
                    this.cuitBox.Focus();
                    Util.ShowWarning("Guardar", "Ya existe otro proveedor con el mismo CUIT");
                    return false;
                }
            }

            // The comparison ignores case, so changing "Acme" to "ACME" skips the query. When
            // razonSocialAnterior is null, as after Nuevo_Proveedor, the query is not run at all.
            if (this.razonSocialAnterior != null && ((this.razonSocialAnterior.ToLower()) != (pProveedor.razonSocial.ToLower())))
            {
                if (BL.ExisteRazonSocialProveedor(pProveedor.razonSocial).Valores)
                {
                    this.nameBox.Focus();
                    Util.ShowWarning("Guardar", "Ya existe otro proveedor con la misma RAZON SOCIAL");
                    return false;
                }
            }

            // -1 means no selection; forcing index 0 ensures the payment type written back in
            // btnGuardar_Click comes from the first entry.
            if (this.paymentTypeCombo.SelectedIndex == -1)
            {
                this.paymentTypeCombo.SelectedIndex = 0;
            }

            return true;
        }

        /// <summary>
        /// Empties every input and combo but leaves formGrid.DataContext untouched; callers lock
        /// the panel or replace the context afterwards.
        /// </summary>
        private void LimpiarControlesClientes()
        {
            this.cuitBox.Clear();
            this.addressBox.Clear();
            this.businessNameBox.Clear();
            this.nameBox.Clear();
            this.extraNumberBox.Clear();
            this.secondaryNumberBox.Clear();
            this.webBox.Clear();
            this.emailBox.Clear();
            this.postalCodeBox.Clear();
            this.phoneBox.Clear();
            this.provinceCombo.SelectedItem = null;
            this.taxConditionCombo.SelectedItem = null;
            this.paymentTypeCombo.SelectedItem = null;
        }

        /// <summary>
        /// A plain selection loads the provider read-only; editing it requires the duplicate
        /// button.
        /// </summary>
        private void APdgClientes_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            this.Seleccionar_Proveedor(false);
        }

        private void btnNuevo_Click(object sender, RoutedEventArgs e)
        {
            this.Nuevo_Proveedor();
        }

        /// <summary>
        /// Starts a blank provider in an editable form. Clearing the stored CUIT and name makes
        /// ValidarCondicionFiscal treat it as new.
        /// </summary>
        private void Nuevo_Proveedor()
        {
            try
            {
                this._SetearEnabledPanelDetalle(true);
                this.formGrid.DataContext = new Proveedor();

                this.cuitAnterior = null;
                this.razonSocialAnterior = null;

                this.nameBox.Focus();

                // Seteo valores por defecto con config general
                bool defectoFisica = ElleVex.Modelo.Cache.Configuraciones.condicionFiscal == "F";
                // Index 0 is used when the general configuration holds "F", otherwise index 2, so
                // the default depends on the order in which GetCondicionesFiscales returns its
                // items.
                this.taxConditionCombo.SelectedIndex = defectoFisica ? 0 : 2;
            }
            catch (Exception ex)
            {
                // Falls back to an empty provider so the form still has a Proveedor context when
                // saving.
                this.formGrid.DataContext = new Proveedor();
                Util.HandleException(ex);
            }
        }

        /// <summary>
        /// One switch for the editable state: the form, the save and cancel buttons, and the
        /// payment-type label and combo.
        /// </summary>
        private void _SetearEnabledPanelDetalle(bool pBoolean)
        {
            this.formGrid.IsEnabled = pBoolean;
            this.saveButton.IsEnabled = pBoolean;
            this.cancelButton.IsEnabled = pBoolean;
            this.paymentTypeLabel.IsEnabled = pBoolean;
            this.paymentTypeCombo.IsEnabled = pBoolean;
        }

        /// <summary>
        /// Checks the grid selection but deletes the entity bound to the form, which
        /// Seleccionar_Proveedor keeps pointing at the selected row.
        /// </summary>
        private void btnEliminar_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (this.providersGrid.SelectedItem == null)
                {
                    Util.ShowWarning("Eliminar proveedor", "No se ha seleccionado ningún proveedor");
                    return;
                }

                Proveedor proveedor = this.formGrid.DataContext as Proveedor;

                if (proveedor.id == 1) // No se puede eliminar el proveedor Generico
                {
                    Util.ShowWarning("Eliminar proveedor", "El proveedor GENERICO no puede ser eliminado.");
                    return;
                }

                // Elimino el proveedor
                if (Util.ShowQuestion("Eliminar proveedor", "¿Esta seguro que desea eliminar el proveedor seleccionado?"))
                {
                    ResultadoOperacion resul = this.BL.EliminarProveedor(proveedor);

                    // On success, the same branch-sync publishing as a save runs. The cache and
                    // grid are then refreshed, and the form is emptied and locked.
                    if (Util.EvaluarResultadoOperacion(resul, "Se Eliminó el proveedor con éxito"))
                    {
                        if (ElleVex.Modelo.Sucursales.Habilitado && !String.IsNullOrEmpty(resul.XmlSucursales))
                        {
                            string rutaXMLAlta = String.Format("ProveedoresAlta.xml", resul.Id);
                            System.IO.File.AppendAllText(rutaXMLAlta, resul.XmlSucursales);
                            PublicarCambiosSincPopup(rutaXMLAlta);
                        }

                        Cache.RefrescarCacheProveedores(false);
                        this.CargarProveedores();
                        this.LimpiarControlesClientes();
                        this._SetearEnabledPanelDetalle(false);
                    }
                }

            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        /// <summary>
        /// Opens the current-account view for the selected provider in a modal popup at the maximum
        /// popup size.
        /// </summary>
        private void btnCuentaCorriente_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (this.providersGrid.SelectedItem == null)
                {
                    Util.ShowWarning("Ver Cuenta Corriente", "Seleccione un proveedor");
                    return;
                }

                ControlCtaCte cuenta = new ControlCtaCte(this.providersGrid.SelectedItem as Proveedor);
                var popup = Util.CrearPopup("Cuentas Corrientes Proveedores", Util.PopupMaxWidth, Util.PopupMaxHeight, cuenta, false, false);
                popup.ShowDialog();

            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        /// <summary>
        /// Loads the selected provider with the form enabled. The form is bound to the grid's own
        /// object, so edits apply to that object and its id is kept.
        /// </summary>
        private void btnDuplicar_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (this.providersGrid.SelectedItem == null)
                {
                    Util.ShowWarning("Clientes", "No se ha seleccionado ningún cliente");
                    return;
                }

                this.Seleccionar_Proveedor(true);
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        /// <summary>
        /// First rolls back unsaved changes on the previous context, then binds the selected row.
        /// The stored CUIT and name feed the uniqueness checks. The combos are set by hand because
        /// btnGuardar_Click reads the condition, province and payment type back from them.
        /// </summary>
        private void Seleccionar_Proveedor(bool pFlagDuplicar)
        {
            this.Control_DeshacerCambios();
            this._SetearEnabledPanelDetalle(pFlagDuplicar);

            // Datacontext debe quedar siempre en null, si no puedo modificar su contenido
            this.formGrid.DataContext = null;

            if (this.providersGrid.SelectedItem != null)
            {
                this.formGrid.DataContext = this.providersGrid.SelectedItem;
                var selecionado = this.providersGrid.SelectedItem as Proveedor;
                this.cuitAnterior = selecionado.cuit;               
                this.razonSocialAnterior = selecionado.razonSocial;
                this.taxConditionCombo.SelectedItem = (this.providersGrid.SelectedItem as Proveedor).CondicionFiscal;
                this.provinceCombo.SelectedItem = (this.providersGrid.SelectedItem as Proveedor).Provincia;
                this.paymentTypeCombo.SelectedValue = (this.providersGrid.SelectedItem as Proveedor).idTipoPago;
            }
        }

        /// <summary>
        /// Enter or Down moves focus through the form, and together the handlers define two orders.
        /// While the button reads "Más" (the compact layout set by VerMenos), focus moves from here
        /// to taxConditionCombo, cuitBox, addressBox, provinceCombo, postalCodeBox and saveButton.
        /// Otherwise it moves to businessNameBox, taxConditionCombo, cuitBox, extraNumberBox,
        /// addressBox, postalCodeBox, provinceCombo, secondaryNumberBox, webBox, emailBox,
        /// phoneBox, paymentTypeCombo and saveButton. UpdateLayout runs before Focus.
        /// </summary>
        private void txtRazonSocial_KeyDown(object sender, KeyEventArgs e)
        {
            if (Util.Enter(e) || e.Key == Key.Down)
            {
                this.UpdateLayout(); 

                if (this.toggleDetailsButton.Content.ToString() == "Más")
                {
                    this.taxConditionCombo.Focus();
                }
                else
                {
                    this.businessNameBox.Focus();
                }
            }
        }

        private void txtNombreFantasia_KeyDown(object sender, KeyEventArgs e)
        {
            if (Util.Enter(e) || e.Key == Key.Down)
            {
                this.UpdateLayout();
                this.taxConditionCombo.Focus();
            }
        }

        /// <summary>
        /// Combo handlers react only to Enter, leaving Down to change the combo's selection.
        /// </summary>
        private void cboCondicionFiscal_KeyDown(object sender, KeyEventArgs e)
        {
            if (Util.Enter(e))
            {
                this.UpdateLayout();
                this.cuitBox.Focus();
            }
        }

        private void txtCuit_KeyDown(object sender, KeyEventArgs e)
        {
            if (Util.Enter(e) || e.Key == Key.Down)
            {
                this.UpdateLayout();

                if (this.toggleDetailsButton.Content.ToString() == "Más")
                {
                    this.addressBox.Focus();
                }
                else
                {
                    this.extraNumberBox.Focus();
                }
            }
        }

        private void txtCantFacturacion_KeyDown(object sender, KeyEventArgs e)
        {
            if (Util.Enter(e) || e.Key == Key.Down)
            {
                this.UpdateLayout();
                this.addressBox.Focus();
            }
        }

        private void txtDireccion_KeyDown(object sender, KeyEventArgs e)
        {
            if (Util.Enter(e) || e.Key == Key.Down)
            {
                this.UpdateLayout();

                if (this.toggleDetailsButton.Content.ToString() == "Más")
                {
                    this.provinceCombo.Focus();
                }
                else
                {
                    this.postalCodeBox.Focus();
                }
            }
        }

        private void txtCodigoPostal_KeyDown(object sender, KeyEventArgs e)
        {
            if (Util.Enter(e) || e.Key == Key.Down)
            {
                this.UpdateLayout();

                if (this.toggleDetailsButton.Content.ToString() == "Más")
                {
                    this.saveButton.Focus();
                }
                else
                {
                    this.provinceCombo.Focus();
                }
            }
        }

        private void cboProvincia_KeyDown(object sender, KeyEventArgs e)
        {
            if (Util.Enter(e))
            {
                this.UpdateLayout();

                if (this.toggleDetailsButton.Content.ToString() == "Más")
                {
                    this.postalCodeBox.Focus();
                }
                else
                {
                    this.secondaryNumberBox.Focus();
                }
            }
        }

        private void txtNroTelefono_KeyDown(object sender, KeyEventArgs e)
        {
            if (Util.Enter(e) || e.Key == Key.Down)
            {
                this.UpdateLayout();
                this.webBox.Focus();
            }
        }

        private void txtPaginaWeb_KeyDown(object sender, KeyEventArgs e)
        {
            if (Util.Enter(e) || e.Key == Key.Down)
            {
                this.UpdateLayout();
                this.emailBox.Focus();
            }
        }
        
        private void txtMail_KeyDown(object sender, KeyEventArgs e)
        {
            if (Util.Enter(e) || e.Key == Key.Down)
            {
                this.UpdateLayout();
                this.phoneBox.Focus();
            }
        }

        private void txtTelefono_KeyDown(object sender, KeyEventArgs e)
        {
            if (Util.Enter(e) || e.Key == Key.Down)
            {
                this.UpdateLayout();
                this.paymentTypeCombo.Focus();
            }
        }

        private void comboBoxTipoPago_KeyDown(object sender, KeyEventArgs e)
        {
            if (Util.Enter(e))
            {
                this.UpdateLayout();
                this.saveButton.Focus();
            }
        }

        /// <summary>
        /// Puts the cursor in the business name box once the control is shown; any failure is
        /// ignored.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                this.nameBox.Focus();
            }
            catch { }
        }

        /// <summary>
        /// Called when the host popup closes; rolls back edits left unsaved on the bound provider.
        /// </summary>
        public void PopupCerrado(object pControl, GenericEventArgs<bool> e)
        {
            this.Control_DeshacerCambios();
        }

        private void Control_DeshacerCambios()
        {
            GlobalEntities.DeshacerCambios(this.formGrid.DataContext as Proveedor);
        }

        /// <summary>
        /// Warns only for non-empty text that Util.EsDecimal rejects, and sets the flag read by
        /// FocusCantFacturacion. The save itself never consults these flags.
        /// </summary>
        private void txtCantFacturacion_LostFocus(object sender, RoutedEventArgs e)
        {
            if (!String.IsNullOrEmpty(this.extraNumberBox.Text) && !Util.EsDecimal(this.extraNumberBox.Text))
            {
                this.m_FlagSaldoInicialIncorrecto = true;
                Util.ShowWarning("Guardar", "El saldo inicial debe ser un campo numérico");
                return;
            }
        }

        private void txtNroTelefono_LostFocus(object sender, RoutedEventArgs e)
        {
            if (!String.IsNullOrEmpty(this.secondaryNumberBox.Text) && !Util.EsDecimal(this.secondaryNumberBox.Text))
            {
                this.m_FlagCamposComplementariosIncorrecto = true;
                Util.ShowWarning("Guardar", "El campo debe ser un campo numérico");
                return;
            }
        }

        /// <summary>
        /// CUIT digits are checked only where the region requires CUIT validation.
        /// </summary>
        private void txtCuit_LostFocus(object sender, RoutedEventArgs e)
        {
            if (OrquestadorRegionalizacion.RequiereValidarCuitProveedorByPais() && !String.IsNullOrEmpty(this.cuitBox.Text) && !Util.EsDecimal(this.cuitBox.Text))
            {
                this.m_FlagCuitIncorrecto = true;
                Util.ShowWarning("Guardar", "El Cuit debe ser un campo numérico");
                return;
            }
        }

        private void txtMail_LostFocus(object sender, RoutedEventArgs e)
        {
            if (!String.IsNullOrEmpty(this.emailBox.Text) && !System.Text.RegularExpressions.Regex.IsMatch(this.emailBox.Text, @"^(([^<>()[\]\\.,;:\s@\""]+(\.[^<>()[\]\\.,;:\s@\""]+)*)|(\"".+\""))@((\[[0-9]{1,3}\.[0-9]{1,3}\.[0-9]{1,3}\.[0-9]{1,3}\])|(([a-zA-Z\-0-9]+\.)+[a-zA-Z]{2,}))$"))
            {
                this.m_FlagMailIncorrecto = true;
                Util.ShowWarning("Guardar", "El Email no es valido");
                return;
            }
        }

        /// <summary>
        /// Discards the form, reloads the grid, locks the panel and then selects the first row.
        /// </summary>
        private void btnCancelar_Click(object sender, RoutedEventArgs e)
        {
            this.LimpiarControlesClientes();
            this.CargarProveedores();
            this._SetearEnabledPanelDetalle(false);
            this.providersGrid.SelectedIndex = 0;
        }

        /// <summary>
        /// Returns focus to cuitBox once after a failed LostFocus check and clears the flag, so
        /// later calls do nothing.
        /// </summary>
        private void FocusCuit(object sender, RoutedEventArgs e)
        {
            if (this.m_FlagCuitIncorrecto)
            {
                this.cuitBox.Focus();
                this.m_FlagCuitIncorrecto = false;
                return;
            }
        }

        private void FocusCantFacturacion(object sender, RoutedEventArgs e)
        {
            if (this.m_FlagSaldoInicialIncorrecto)
            {
                this.extraNumberBox.Focus();
                this.m_FlagSaldoInicialIncorrecto = false;
                return;
            }
        }

        private void FocusNroTelefono(object sender, RoutedEventArgs e)
        {
            if (this.m_FlagCamposComplementariosIncorrecto)
            {
                this.secondaryNumberBox.Focus();
                this.m_FlagCamposComplementariosIncorrecto = false;
                return;
            }
        }

        private void FocusMail(object sender, RoutedEventArgs e)
        {
            if (this.m_FlagMailIncorrecto)
            {
                this.emailBox.Focus();
                this.m_FlagMailIncorrecto = false;
                return;
            }
        }

        /// <summary>
        /// Same pattern for phoneBox, driven by m_FlagKeyUp2.
        /// </summary>
        private void FocusTelefono(object sender, RoutedEventArgs e)
        {
            if (this.m_FlagKeyUp2)
            {
                this.phoneBox.Focus();
                this.m_FlagKeyUp2 = false;
                return;
            }
        }

        private void btnAvanzado_Click(object sender, RoutedEventArgs e)
        {
            // Lower-cases the caption so that "Más" goes to VerMas; the other caption set in this
            // class, "Ver Menos", goes to VerMenos.
            if (this.toggleDetailsButton.Content.ToString().ToLower() == "más")
            {
                this.VerMas();
            }
            else
            {
                this.VerMenos();
            }
        }

        /// <summary>
        /// VerMenos multiplies Width by this factor: a control 1000 wide reports 600 through
        /// Resize.
        /// </summary>
        public double ResizeFactor
        {
            get { return 0.6; }
        }

        /// <summary>
        /// Builds the compact layout. It hides the extra number, secondary number, email and
        /// payment-type controls, relabels the remaining ones, and sets the caption "Más" that the
        /// keyboard handlers and btnAvanzado_Click test. Errors are logged, not shown.
        /// </summary>
        public void VerMenos()
        {
            try
            {
                this.secondaryCuitLabel.Text = new ValueCuitConverter().ObtenerCuitNombreByPais(false);
                this.extraNumberBox.Visibility = Visibility.Collapsed;
                this.extraNumberLabel.Text = "Email";

                this.provinceLabel.Text = new ValueProvinciaConverter().Convert();
                this.secondaryNumberBox.Visibility = Visibility.Collapsed;

                this.secondaryNumberLabel.Text = "Página Web";
                this.emailBox.Visibility = Visibility.Collapsed;

                // The compact form moves the kept boxes into columns 0–1 and hides columns 2–3 by
                // giving them zero width. VerMas must restore both.
                this.cuitBox.SetValue(Grid.RowProperty, 2);
                this.cuitBox.SetValue(Grid.ColumnProperty, 1);
                this.addressBox.SetValue(Grid.RowProperty, 3);
                this.addressBox.SetValue(Grid.ColumnProperty, 1);
                this.provinceCombo.SetValue(Grid.RowProperty, 4);
                this.provinceCombo.SetValue(Grid.ColumnProperty, 1);
                this.postalCodeBox.SetValue(Grid.RowProperty, 5);
                this.paymentTypeLabel.Visibility = Visibility.Collapsed;
                this.paymentTypeCombo.Visibility = Visibility.Collapsed;
                this.formGrid.ColumnDefinitions[2].Width = new GridLength(0);
                this.formGrid.ColumnDefinitions[3].Width = new GridLength(0);

                this.toolbarGrid.ColumnDefinitions[0].Width = new GridLength(0);
                this.toolbarGrid.ColumnDefinitions[1].Width = new GridLength(0);

                this.detailsGroup.Visibility = Visibility.Collapsed;
                this.toggleDetailsButton.Content = "Más";

                if (this.m_ResizeEvent != null)
                    this.m_ResizeEvent(this, new GenericEventArgs<double>(this.Width * this.ResizeFactor));
            }
            catch (Exception ex)
            {
                BaseUtil.LogException(ex);
            }
        }

        /// <summary>
        /// Builds the expanded layout, undoing VerMenos. It shows the hidden controls, moves
        /// cuitBox, addressBox and provinceCombo back to column 3, and gives the form fixed
        /// 100-unit label columns with equal star-sized input columns. The secondary CUIT label
        /// comes from the string table.
        /// </summary>
        public void VerMas()
        {
            try
            {
                this.cuitLabel.Text = new ValueCuitConverter().ObtenerCuitNombreByPais(false);
                this.secondaryCuitLabel.Text = global::StringTable.Lookup(-210823809);
                this.extraNumberBox.Visibility = Visibility.Visible;
                this.extraNumberLabel.Text = "Página Web";

                this.provinceLabel.Text = "Número Teléfono";
                this.secondaryNumberBox.Visibility = Visibility.Visible;

                this.secondaryNumberLabel.Text = "Email";
                this.emailBox.Visibility = Visibility.Visible;

                this.cuitBox.SetValue(Grid.RowProperty, 1);
                this.cuitBox.SetValue(Grid.ColumnProperty, 3);
                this.addressBox.SetValue(Grid.RowProperty, 2);
                this.addressBox.SetValue(Grid.ColumnProperty, 3);

                this.provinceCombo.SetValue(Grid.RowProperty, 3);
                this.provinceCombo.SetValue(Grid.ColumnProperty, 3);

                this.postalCodeBox.SetValue(Grid.RowProperty, 3);
                this.paymentTypeLabel.Visibility = Visibility.Visible;
                this.paymentTypeCombo.Visibility = Visibility.Visible;
                this.formGrid.ColumnDefinitions[0].Width = new GridLength(100);
                this.formGrid.ColumnDefinitions[1].Width = new GridLength(100, GridUnitType.Star);
                this.formGrid.ColumnDefinitions[2].Width = new GridLength(100);
                this.formGrid.ColumnDefinitions[3].Width = new GridLength(100, GridUnitType.Star);

                this.toolbarGrid.ColumnDefinitions[0].Width = new GridLength(100);
                this.toolbarGrid.ColumnDefinitions[1].Width = new GridLength(1, GridUnitType.Star);

                this.detailsGroup.Visibility = Visibility.Visible;
                // This caption makes the keyboard handlers follow the expanded order.
                this.toggleDetailsButton.Content = "Ver Menos";

                // Reports WindowWidth, the width the host set, rather than a value computed from
                // this control.
                if (this.m_ResizeEvent != null)
                    this.m_ResizeEvent(this, new GenericEventArgs<double>(this.WindowWidth));
            }
            catch (Exception ex)
            {
                BaseUtil.LogException(ex);
            }
        }

        /// <summary>
        /// Fixed name returned for the video-popup interface; it does not depend on any state.
        /// </summary>
        public string NombreVideo
        {
            get
            {
                return "ControlCliente";
            }
        }
    }
}
