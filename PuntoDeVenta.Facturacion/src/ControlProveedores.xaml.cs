/*
 * A WPF control keeps suppliers: a filterable grid, a detail form bound to the selected or a new
 * Proveedor, and save and delete through OrquestadorProveedores. ObtenerProveedores loads the
 * suppliers sorted by razonSocial and wraps them in a ListCollectionView whose filter is
 * FiltroGrilla. Buscar refreshes that view on each text change. Selecting a row stores the
 * supplier's original CUIT and business name, which EsProveedorValido uses to skip the duplicate
 * checks for unchanged values. Nuevo clears those stored values so a new supplier is always
 * checked.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using ElleVex.Entities;
using ElleVex.Entities.ValueObjects;
using ElleVex.Modelo;
using Wpf.Library;
using System.Linq;
using System.ComponentModel;
using System.Windows.Data;
using System.Windows;
using BaseLibrary;

namespace PuntoDeVenta
{
    public partial class ControlProveedores : UserControl, IPopupChild
    {
        List<Proveedor> Proveedores;
        ListCollectionView ProveedoresCV;
        OrquestadorProveedores Orquestador;
        /// <summary>
        /// Original CUIT of the supplier being edited, or null for a new one. EsProveedorValido
        /// compares the edited value against it.
        /// </summary>
        string proveedorCuit;
        /// <summary>
        /// Original business name of the supplier being edited, or null for a new one. It is
        /// compared case-insensitively during validation.
        /// </summary>
        string proveedorRazonSocial;

        public ControlProveedores()
        {
            InitializeComponent();
            Orquestador = new OrquestadorProveedores();
            InicializarControles();
            ObtenerProveedores();
            inicio.Text = "El valor mínimo de \"Respuesta Mínima(seg)\" es 3.";
        }

        private void InicializarControles()
        {
            try
            {
                _cbCondIva.ItemsSource = new OrquestadorCondicionFiscal().GetCondicionesFiscales(string.Empty);
                _cbProvincia.ItemsSource = new OrquestadorProvincias().GetProvincias(string.Empty);
                _cbTipoPago.ItemsSource = new OrquestadorFacturacion().ObtenerTiposPago().Valores;
                // Preselects the first payment type so a new supplier has one unless the user
                // changes it.
                _cbTipoPago.SelectedIndex = 0;
            }
            catch (Exception exp)
            {
                Util.HandleException(exp);
            }
        }

        /// <summary>
        /// On a failed result it returns before rebinding, so the grid keeps its previous view. A
        /// successful reload builds a new view, which attaches the filter and sort again.
        /// </summary>
        private void ObtenerProveedores()
        {
            try
            {
                var result = Orquestador.ObtenerProveedores(string.Empty);
                if (!Util.EvaluarResultadoOperacionSinOk(result, "Error al recuperar los proveedores")) return;
                Proveedores = result.Valores.OrderBy(x => x.razonSocial).ToList();
                ConfigurarCV();
                _proveedoresDataGrid.ItemsSource = ProveedoresCV;
                this.UpdateLayout();
                _textBuscar.Focus();
            }
            catch (Exception exp)
            {
                Util.HandleException(exp);
            }
        }
        
        #region "+ Grilla +"

        private void Buscar(object sender, TextChangedEventArgs e)
        {
            // The cast relies on ItemsSource being the ListCollectionView set in
            // ObtenerProveedores. Refresh runs FiltroGrilla again for every row.
            if (_proveedoresDataGrid.ItemsSource != null)
                ((ListCollectionView)_proveedoresDataGrid.ItemsSource).Refresh();
        }

        /// <summary>
        /// Case-insensitive substring match on nombre or razonSocial, and an empty filter shows
        /// every row. For example, "sa" keeps a supplier whose razonSocial is "Casa Norte".
        /// </summary>
        private bool FiltroGrilla(Object item)
        {
            string filtro = _textBuscar.Text;
            Proveedor proveedor = (Proveedor)item;
            if (string.IsNullOrEmpty(filtro) ||
                (proveedor.nombre != null && proveedor.nombre.ToLower().Contains(filtro.ToLower()) ||
                (proveedor.razonSocial != null && proveedor.razonSocial.ToLower().Contains(filtro.ToLower()))))
                return true;
            return false;
        }

        private void ConfigurarCV()
        {
            ProveedoresCV = new ListCollectionView(Proveedores);
            // The view sorts by razonSocial itself, so the grid order holds whatever order the
            // list has.
            ProveedoresCV.Filter = FiltroGrilla;
            ProveedoresCV.SortDescriptions.Add(new SortDescription("razonSocial", ListSortDirection.Ascending));
        }
        #endregion

        #region "+ Eventos +"

        private void Guardar(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                // The form must hold a Proveedor, whether from selection or from Nuevo, before
                // anything is saved.
                if (!(_grillaDetalles.DataContext is Proveedor))
                {
                    Util.ShowWarning("Proveedores", "No se ha seleccionado ningún proveedor a agregar/modificar");
                    return;
                }
                var proveedor = _grillaDetalles.DataContext as Proveedor;
                // Only new suppliers (id 0) count toward the demo limit. With 8 cached suppliers,
                // 8 + 1 = 9 > 8 blocks the save, while editing an existing one is never blocked.
                if (BaseUtil.EsDemo && proveedor.id == 0 && Cache.GetProveedores().Count + 1 > 8)
                {
                    Util.ShowWarningTopMost("Proveedores", "No puede crear más de 8 Proveedores con la versión Free.");
                    return;
                }
                #region Validaciones
                if (_txtNombre.Text.Trim().Length == 0)
                {
                    Util.ShowWarning("Proveedores", "Debe cargar el CUIT");
                    return;
                }
                if (!Util.EsNombreValido(_txtNombre.Text.Trim()))
                {
                    _txtNombre.Focus();
                    Util.ShowWarning("Proveedores", "La CUIT ingresada contiene caracteres inválidos");
                    return;
                }
                // An empty business name is filled from the _txtNombre text before it is
                // validated.
                if (_txtRazonSocial.Text.Trim().Length == 0)
                {
                    _txtRazonSocial.Text = _txtNombre.Text;
                }
                if (!Util.EsNombreValido(_txtRazonSocial.Text.Trim()))
                {
                    _txtNombre.Focus();
                    Util.ShowWarning("Proveedores", "El RIF/CUIT ingresado contiene caracteres inválidos");
                    return;
                }
                if (!EsProveedorValido(proveedor))
                {
                    return;
                }
                #endregion
                // Combo values are copied into the entity only after every check passes. The
                // fiscal condition is copied only when a CondicionFiscal is selected, while the
                // province is copied even when it is null.
                if (_cbCondIva.SelectedItem is CondicionFiscal)
                    proveedor.CondicionFiscal = _cbCondIva.SelectedItem as CondicionFiscal;
                proveedor.Provincia = _cbProvincia.SelectedItem as Provincia;
                if (_cbTipoPago.SelectedValue != null)
                    proveedor.idTipoPago = (int)_cbTipoPago.SelectedValue;
                // On success the form is cleared, the grid reloaded and the saved supplier object
                // reselected. On failure the form keeps its input.
                if (Util.EvaluarResultadoOperacion(Orquestador.Guardar(proveedor), "Error al guardar el proveedor"))
                {
                    Limpiar();
                    ObtenerProveedores();
                    _proveedoresDataGrid.SelectedItem = proveedor;
                }
            }
            catch (Exception exp)
            {
                Util.HandleException(exp);
            }
        }

        /// <summary>
        /// Each duplicate check runs only when the value differs from the original stored at
        /// selection. CUIT is compared exactly and the business name case-insensitively, so a new
        /// supplier, whose originals are null, is always checked.
        /// </summary>
        private bool EsProveedorValido(Proveedor proveedor)
        {
            OrquestadorProveedores op = new OrquestadorProveedores();
            if (proveedorCuit != proveedor.cuit && op.ExisteCUITProveedor(proveedor.cuit).Valores)
            {
                _txtCuit.Focus();
                Util.ShowWarning("Error al Guardar", "Ya existe un Proveedor con el CUIT ingresado");
                return false;
            }
            if ((proveedorRazonSocial == null || proveedorRazonSocial.ToLower() != proveedor.razonSocial.ToLower()) && op.ExisteRazonSocialProveedor(proveedor.razonSocial).Valores)
            {
                _txtRazonSocial.Focus();
                Util.ShowWarning("Error al Guardar", "Ya existe un proveedor con la Razón Social ingresada");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Clears the text boxes and the combos but leaves DataContext and the stored originals
        /// unchanged.
        /// </summary>
        private void Limpiar()
        {
            _txtCuit.Clear();
            _txtLocalidad.Clear();
            _txtNombre.Clear();
            _txtDireccion.Clear();
            _txtTelefono.Clear();
            _txtEmail.Clear();
            _txtDatosDeEnvio.Clear();
            _txtCodigoPostal.Clear();
            _textObservacion.Clear();
            _cbProvincia.SelectedItem = null;
            _cbCondIva.SelectedItem = null;            
            _cbTipoPago.SelectedItem = null;
           
        }

        private void SeleccionProveedor(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // A null selection, for example during a grid reload, leaves the form as it was.
                // The combos are set by hand from the supplier, and its CUIT and business name are
                // stored for validation.
                if (_proveedoresDataGrid.SelectedItem != null)
                {
                    _grillaDetalles.IsEnabled = true;
                    _grillaDetalles.DataContext = _proveedoresDataGrid.SelectedItem;
                    _cbCondIva.SelectedItem = (_proveedoresDataGrid.SelectedItem as Proveedor).CondicionFiscal;
                    _cbProvincia.SelectedItem = (_proveedoresDataGrid.SelectedItem as Proveedor).Provincia;
                    _cbTipoPago.SelectedValue = (_proveedoresDataGrid.SelectedItem as Proveedor).idTipoPago;
                    proveedorCuit = (_proveedoresDataGrid.SelectedItem as Proveedor).cuit;
                    proveedorRazonSocial = (_proveedoresDataGrid.SelectedItem as Proveedor).razonSocial;
                }
            }
            catch (Exception exp)
            {
                Util.HandleException(exp);
            }
        }

        private void Nuevo(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                _grillaDetalles.IsEnabled = true;
                // A fresh Proveedor with null originals makes both duplicate checks run on save.
                // The catch also resets the form to a new supplier.
                _grillaDetalles.DataContext = new Proveedor();
                proveedorCuit = null;
                proveedorRazonSocial = null;
                _txtRazonSocial.Focus();
            }
            catch (Exception exp)
            {
                _grillaDetalles.DataContext = new Proveedor();
                Util.HandleException(exp);
            }
        }
        
        private void Eliminar(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                if (_proveedoresDataGrid.SelectedItem == null)
                {
                    Util.ShowWarning("Proveedores", "No se ha seleccionado ningún proveedor a agregar/modificar");
                    return;
                }
                // Supplier id 1 is the reserved "Sin Identificar" entry and is refused. The id is
                // read from the form's DataContext, not from the grid selection.
                if ((_grillaDetalles.DataContext as Proveedor).id == 1)
                {
                    Util.ShowWarning("Proveedores", "El Proveedor Sin Identificar no puede ser eliminado");
                    return;
                }
                if (Util.ShowQuestion("Proveedores", "Está seguro que desea eliminar el proveedor?"))
                {
                    // The grid is reloaded and the form cleared whether or not the delete
                    // succeeded.
                    Util.EvaluarResultadoOperacion(Orquestador.EliminarProveedor(_grillaDetalles.DataContext as Proveedor), "Error al eliminar el proveedor");
                    ObtenerProveedores();
                    Limpiar();
                }
            }
            catch (Exception exp)
            {
                Util.HandleException(exp);
            }
        }
        #endregion

        
    }
}
