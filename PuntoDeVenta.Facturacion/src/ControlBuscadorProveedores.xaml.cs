/*
 * A WPF popup control for searching suppliers and reporting the one chosen. Enter in the text box,
 * or either button, runs LimpiarYBuscar, which asks the orchestrator for suppliers matching the
 * typed text and reloads them from the store. It binds them to the grid through a filtered
 * ListCollectionView and then raises the count event. Later typing only refilters that view. Enter
 * or a double-click on a grid row raises the selected-supplier event and then DebeCerrar, so the
 * host can close the popup.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using BaseLibrary;
using ElleVex.Entities;
using ElleVex.Modelo;
using Wpf.Library;

namespace PuntoDeVenta
{
  /// <summary>
  /// Lógica de interacción para ControlBuscadorProveedores.xaml
  /// </summary>
  public sealed partial class ControlBuscadorProveedores : IPopupChild, IPopupChildClose
  {
    /// <summary>
    /// Created in the parameterless constructor; Limpiar needs it set before the first search.
    /// </summary>
    OrquestadorProveedores _orquestador;

    #region Constructor

    /// <summary>
    /// Chains to the parameterless constructor first, so txtBusqueda exists before its text is set;
    /// no search runs here.
    /// </summary>
    public ControlBuscadorProveedores(string esto) : this() {
      txtBusqueda.Text = esto;
    }

    public ControlBuscadorProveedores(){
      try {
        InitializeComponent();

        _orquestador = new OrquestadorProveedores();

          this.UpdateLayout();
          txtBusqueda.Focus();
      }
      catch (Exception ex) {
        Util.HandleException(ex);
      }
    }

    #endregion 

    #region Eventos

    /// <summary>
    /// Raised by SalirEnter with the selected grid item; handlers are added and removed only
    /// through the two methods below.
    /// </summary>
    event EventHandler<GenericEventArgs<Proveedor>> m_ProductoSeleccionado;

    public void AgregarEventoProveedorSeleccionado(EventHandler<GenericEventArgs<Proveedor>> evento) {
      m_ProductoSeleccionado += evento;
    }

    public void QuitarEventoProveedorSeleccionado(EventHandler<GenericEventArgs<Proveedor>> evento) {
      m_ProductoSeleccionado -= evento;
    }

    /// <summary>
    /// Raised after each completed search with the number of suppliers returned, counted before the
    /// text filter is applied.
    /// </summary>
    event EventHandler<GenericEventArgs<int>> m_CantidadProductoSeleccionado;

    public void AgregarEventoCantidadProductosSeleccionado(EventHandler<GenericEventArgs<int>> evento) {
      m_CantidadProductoSeleccionado += evento;
    }

    public void QuitarEventoCantidadProductosSeleccionado(EventHandler<GenericEventArgs<int>> evento) {
      m_CantidadProductoSeleccionado -= evento;
    }

    /// <summary>
    /// Raised with true right after the selected supplier has been reported.
    /// </summary>
    public event EventHandler<GenericEventArgs<bool>> DebeCerrar; 

    #endregion

    void txtBusqueda_KeyDown(object sender, KeyEventArgs e) {
      if (!Util.Enter(e))
        return;
      // Searches without moving focus back to the text box when nothing is found; KeyUp then moves
      // focus to the grid if it has rows.
      LimpiarYBuscar(false);
    }

    #region Metodos

    public void SeleccionarPrimero() {
      // Acts only when the filtered view still has at least one row.
      if (apDataGrid.ItemsSource != null && ((ListCollectionView) apDataGrid.ItemsSource).Count > 0) {
        apDataGrid.SelectedIndex = 0;
        UpdateLayout();
        apDataGrid.Focus();
        Keyboard.Focus(apDataGrid);
        apDataGrid.ScrollIntoView(apDataGrid.Items[0]);
        // The row container can be missing if the grid has not generated it yet; focus is then
        // moved from StatusChanged.
        var row = (Microsoft.Windows.Controls.DataGridRow) apDataGrid.ItemContainerGenerator.ContainerFromItem(apDataGrid.Items[0]);
        if (row != null)
          row.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
        else {
          apDataGrid.ItemContainerGenerator.StatusChanged += ItemContainerGenerator_StatusChanged;
        }
      }
    }
     
    /// <summary>
    /// Detaches itself once the first row exists and has received focus, or when the grid is empty;
    /// otherwise it waits for the next status change.
    /// </summary>
    void ItemContainerGenerator_StatusChanged(object sender, System.EventArgs e)
    {
        if (apDataGrid.Items.Count == 0)
        {
            apDataGrid.ItemContainerGenerator.StatusChanged -= ItemContainerGenerator_StatusChanged;
            return;
        }
        Microsoft.Windows.Controls.DataGridRow row = (Microsoft.Windows.Controls.DataGridRow)apDataGrid.ItemContainerGenerator.ContainerFromItem(apDataGrid.Items[0]);
        if (row != null)
        {
            row.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
            apDataGrid.ItemContainerGenerator.StatusChanged -= ItemContainerGenerator_StatusChanged;
        }
    }

    

    void txtBusqueda_KeyUp(object sender, KeyEventArgs e) {
      if (!Util.Enter(e))
        return;
      if (apDataGrid.ItemsSource != null && ((ListCollectionView) apDataGrid.ItemsSource).Count > 0) {
        UpdateLayout();
        apDataGrid.Focus();
        Keyboard.Focus(apDataGrid);
        apDataGrid.SelectedIndex = 0;
      } 
    }

    public void LimpiarBusqueda() {
      txtBusqueda.Clear();
    }

    public void LimpiarYBuscar(bool cambiarFocoTxt) {
      try {
        Limpiar(cambiarFocoTxt);
      }
      catch (Exception ex) {
        Util.HandleException(ex);
      }
    }

    void Limpiar(bool cambiarFocoTxt) {
      try {
        // The grid is cleared first, so when the result is rejected below, the grid stays empty
        // rather than showing stale rows.
        apDataGrid.ItemsSource = null;
        var resultado = _orquestador.ObtenerProveedores(txtBusqueda.Text);

        if (!Util.EvaluarResultadoOperacionSinOk(resultado, "ControlBuscadorProveedores"))return;

        // Reloads the returned entities so that store values overwrite local changes before they
        // are shown.
        GlobalEntities.Modelo.Refresh(System.Data.Objects.RefreshMode.StoreWins, resultado.Valores);

        var itemsource = new ListCollectionView(resultado.Valores);

        // The filter reads txtBusqueda on every refresh, so later typing narrows this same result
        // set without a new query.
        itemsource.Filter += VerificarParametrosFiltroBusqueda;

        apDataGrid.ItemsSource = itemsource;

        UpdateLayout();

        // Uses the unfiltered count: three suppliers returned with none passing the filter still
        // calls SeleccionarPrimero, which does nothing because the view count is 0.
        if (resultado.Valores.Count > 0)
          SeleccionarPrimero();
        else
          if (cambiarFocoTxt)
            txtBusqueda.Focus();

        if (m_CantidadProductoSeleccionado != null) m_CantidadProductoSeleccionado(this, new GenericEventArgs<int>(resultado.Valores.Count));
      }
      catch (Exception ex) {
        Util.HandleException(ex);
      }
    }

    /// <summary>
    /// Searches, returning focus to the text box when nothing is found, then selects the first
    /// visible row.
    /// </summary>
    void btnBuscar_Click(object sender, RoutedEventArgs e) {
      LimpiarYBuscar(true);

      if (apDataGrid.ItemsSource != null && ((ListCollectionView) apDataGrid.ItemsSource).Count > 0) {
        UpdateLayout();
        apDataGrid.SelectedIndex = 0;
        apDataGrid.Focus();
      }
    }

    void SalirEnter(KeyEventArgs e) {
      if (Util.Enter(e) && apDataGrid.ItemsSource != null && apDataGrid.SelectedIndex >= 0)
        SalirEnter(true);
    }

    void SalirEnter(bool resultado) {
      // Indexes Items, which follows the filtered view; the bool argument is not read.
      Proveedor pro = apDataGrid.Items[apDataGrid.SelectedIndex] as Proveedor;

      if (m_ProductoSeleccionado != null)
        m_ProductoSeleccionado(this, new GenericEventArgs<Proveedor>(pro));
        
      if (this.DebeCerrar != null)
        DebeCerrar(this, new GenericEventArgs<bool>(true));
    }

    #endregion

    private void apDataGrid_PreviewKeyDown(object sender, KeyEventArgs e) {
      if (!Util.Enter(e))
        return;
      // Handled in the preview phase so the grid does not also process the Enter key.
      e.Handled = true;

      SalirEnter(e);
    }    

    void apDataGrid_KeyDown(object sender, KeyEventArgs e) {}

    void apDataGrid_PreviewKeyUp(object sender, KeyEventArgs e) {}

    void apDataGrid_KeyUp(object sender, KeyEventArgs e) {}

    /// <summary>
    /// Empty text keeps every row. Otherwise a row passes when razonSocial or nombre contains the
    /// text, ignoring case, or when cuit equals it exactly; for example, "sa" matches "Casa Norte",
    /// while cuit needs the whole value.
    /// </summary>
    bool VerificarParametrosFiltroBusqueda(object obj) {

      var texto = txtBusqueda.Text;

      var pro = (Proveedor) obj;

      if (!string.IsNullOrEmpty(texto)) {
        if ((pro.razonSocial != null && pro.razonSocial.ToLower().Contains(texto.ToLower())) || 
          (pro.nombre != null && pro.nombre.ToLower().Contains(texto.ToLower())) ||
          pro.cuit == texto
          ) {
                return true;
        }
        else
          return false;
      }
      else
          return true;
    }

    #region Manejo de eventos del apdatagrid

    void apDataGrid_LostFocus(object sender, RoutedEventArgs e) {}

    /// <summary>
    /// Same steps as btnBuscar_Click.
    /// </summary>
    void btnOk_Click(object sender, RoutedEventArgs e) {
      LimpiarYBuscar(true);
      if (apDataGrid.ItemsSource != null && ((ListCollectionView) apDataGrid.ItemsSource).Count > 0) {
        UpdateLayout();
        apDataGrid.SelectedIndex = 0;
        apDataGrid.Focus();
      }
    }

    #endregion

    private void apDataGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e) {
      // Only a double-click accepted by Util.DobleClick, with a row selected, reports the
      // supplier.
      if (!Util.DobleClick(e))
        return;
      if (apDataGrid.ItemsSource != null && apDataGrid.SelectedIndex >= 0) {
        SalirEnter(false);
      }
    }

    void UserControl_GotFocus(object sender, RoutedEventArgs e) {}


    /// <summary>
    /// Reapplies VerificarParametrosFiltroBusqueda to the last result; no new query runs until
    /// Enter or a button press.
    /// </summary>
    private void txtBusqueda_TextChanged(object sender, TextChangedEventArgs e) {
      if (apDataGrid.ItemsSource != null)
        ((ListCollectionView) apDataGrid.ItemsSource).Refresh();
    }
  }
}
