/*
 * Lists every seller that OrquestadorVendedores returns for an empty filter in grdVendedores, then
 * selects and focuses the first row. The user picks a seller by double-clicking or pressing Enter.
 * Both paths go through SeleccionarVendedor, which writes the seller's idUsuario into the optional
 * FacturaVO and then raises ObtenerVendedor followed by DebeCerrar, so listeners receive the
 * seller before being asked to close the popup. Exceptions from the constructor and the handlers
 * are passed to Util.HandleException.
 */
using BaseLibrary;
using ElleVex.Entities;
using ElleVex.Entities.ValueObjects;
using ElleVex.Modelo;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Wpf.Library
{
  public partial class ControlSeleccionarVendedor : UserControl, IPopupChild, IPopupChildClose
  {
    OrquestadorVendedores orq = new OrquestadorVendedores();
    public event EventHandler<GenericEventArgs<bool>> DebeCerrar;
    public event EventHandler<GenericEventArgs<Vendedor>> ObtenerVendedor;

    /// <summary>
    /// Null unless the FacturaVO constructor was used; when it is null, picking a seller only
    /// raises the two events.
    /// </summary>
    FacturaVO _factura;

    public ControlSeleccionarVendedor()
    {
      try
      {
        InitializeComponent();
        var vendedores = orq.ObtenerVendedores(string.Empty).Valores;
        grdVendedores.ItemsSource = vendedores;
        UpdateLayout();
        // Focus is attempted only when the list has rows, because FocoEnPrimerVendedor reads
        // Items[0].
        if (vendedores.Count > 0) FocoEnPrimerVendedor();
        grdVendedores.SelectedIndex = 0;
      }
      catch (Exception ex)
      {
        Util.HandleException(ex);
      }
    }

    /// <summary>
    /// Chains to the parameterless constructor, so the grid is already filled and focused before
    /// the invoice is stored.
    /// </summary>
    public ControlSeleccionarVendedor(FacturaVO factura) : this()
    {
      _factura = factura;
    }

    private void FocoEnPrimerVendedor()
    {
      grdVendedores.SelectedIndex = 0;
      UpdateLayout();

      grdVendedores.Focus();
      System.Windows.Input.Keyboard.Focus(grdVendedores);

      grdVendedores.ScrollIntoView(grdVendedores.Items[0]);
      // The row container is null while the grid has not yet generated rows; in that case focus is
      // retried from the generator's StatusChanged event.
      Microsoft.Windows.Controls.DataGridRow row = (Microsoft.Windows.Controls.DataGridRow)grdVendedores.ItemContainerGenerator.ContainerFromItem(grdVendedores.Items[0]);

      if (row != null) row.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
      else
      {
        grdVendedores.ItemContainerGenerator.StatusChanged += ItemContainerGenerator_StatusChanged;
      }
    }

    private void ItemContainerGenerator_StatusChanged(object sender, EventArgs e)
    {
      Microsoft.Windows.Controls.DataGridRow row = (Microsoft.Windows.Controls.DataGridRow)grdVendedores.ItemContainerGenerator.ContainerFromItem(grdVendedores.Items[0]);
      if (row != null)
      {
        row.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
        // The handler detaches itself once the first row exists, so focus moves only once even if
        // the generator status changes again.
        grdVendedores.ItemContainerGenerator.StatusChanged -= ItemContainerGenerator_StatusChanged;
      }
    }

    private void SeleccionarVendedor(Vendedor vendedor)
    {
      if (_factura != null) _factura.idUsuarioVendedor = vendedor.idUsuario;

      if (ObtenerVendedor != null) ObtenerVendedor(this, new GenericEventArgs<Vendedor>(vendedor));
      if (DebeCerrar != null) DebeCerrar(this, new GenericEventArgs<bool>(true));
    }

    private void grdVendedores_MouseDoubleClick(object sender, MouseButtonEventArgs e)
    {
      try
      {
        var vendedor = grdVendedores.SelectedItem as Vendedor;
        if (vendedor != null)
        {
          SeleccionarVendedor(vendedor);
        }
      }
      catch (Exception ex)
      {
        Util.HandleException(ex);
      }
    }

    private void grdVendedores_PreviewKeyDown(object sender, KeyEventArgs e)
    {
      try
      {
        if (Util.Enter(e))
        {
          // Marking the key handled in the preview phase keeps the grid from also processing Enter
          // itself.
          e.Handled = true;
          EvaluarENTER(e);
        }
      }
      catch (Exception ex)
      {
        Util.HandleException(ex);
      }
    }

    private void EvaluarENTER(KeyEventArgs e)
    {
      if (Util.Enter(e) && grdVendedores.ItemsSource != null && grdVendedores.SelectedIndex >= 0)
      {
        SeleccionarVendedor(grdVendedores.SelectedItem as Vendedor);
      }
    }
  }
}
