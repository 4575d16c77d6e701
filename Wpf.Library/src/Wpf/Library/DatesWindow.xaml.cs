/*
 * Modal dialog that asks for a from-date and a to-date, showing a message and title set by the
 * caller. Accepting sets DialogResult true, closes the window and then raises InputOk. The caller
 * reads the chosen dates through GetInputFieldDateFrom and GetInputFieldDateTo, and either one may
 * be null. The two date pickers keep each other in order: whichever one changes pulls the other
 * along, so the to-date never ends up before the from-date. A window-procedure hook handles
 * WM_GETOBJECT itself.
 */
using BaseLibrary;
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;

namespace Wpf.Library
{
  public partial class DatesWindow : Window
  {
    private enum WindowMessage
    {
      WM_GETOBJECT = 0x003D,
    }

    public event EventHandler<GenericEventArgs<bool>> InputOk;

    public DatesWindow(string message, string title)
    {
      InitializeComponent();
      Util.SetNoResize(this);

      txtMessage.Text = message;
      txtTitle.Text = title;

      UpdateLayout();

      txtConsultaFechaDesde.Focus();
    }

    protected override void OnSourceInitialized(EventArgs e)
    {
      base.OnSourceInitialized(e);
      // The HwndSource exists only once the native window has been created, which is why the hook
      // is added here and not in the constructor.
      HwndSource source = PresentationSource.FromVisual(this) as HwndSource;
      source.AddHook(WndProc);
    }

    private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
    {
      if (msg == (int)WindowMessage.WM_GETOBJECT)
      {
        // Marking WM_GETOBJECT handled and returning zero answers accessibility object requests
        // with no object, in place of WPF's default response.
        handled = true;
      }
      return IntPtr.Zero;
    }

    public DateTime? GetInputFieldDateFrom()
    {
      return txtConsultaFechaDesde.SelectedDate;
    }

    public DateTime? GetInputFieldDateTo()
    {
      return txtConsultaFechaHasta.SelectedDate;
    }

    private void btnAceptar_Click(object sender, RoutedEventArgs e)
    {
      Aceptar();
    }

    private void btnCancelar_Click(object sender, RoutedEventArgs e)
    {
      DialogResult = false;
      Close();
    }

    private void Aceptar()
    {
      DialogResult = true;
      Close();
      // Raised after Close, so handlers run with the window already closed while its pickers can
      // still be read.
      if (InputOk != null) InputOk(this, new GenericEventArgs<bool>(true));
    }

    private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
      try
      {
        DragMove();
      }
      catch { }
    }

    private void closeButtonRectangle_Click(object sender, RoutedEventArgs e)
    {
      Close();
    }

    private void txtConsultaFechaDesde_SelectedDateChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
    {
      try
      {
        if (txtConsultaFechaDesde.SelectedDate.HasValue && txtConsultaFechaHasta.SelectedDate.HasValue && txtConsultaFechaHasta.SelectedDate.Value < txtConsultaFechaDesde.SelectedDate.Value)
        {
          // Example: a from-date of 10 March with a to-date of 5 March moves the to-date up to 10
          // March.
          txtConsultaFechaHasta.SelectedDate = txtConsultaFechaDesde.SelectedDate;
        }
      }
      catch (Exception ex) { BaseUtil.LogException(ex); }
    }

    private void txtConsultaFechaHasta_SelectedDateChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
    {
      try
      {
        if (txtConsultaFechaDesde.SelectedDate.HasValue && txtConsultaFechaHasta.SelectedDate.HasValue && txtConsultaFechaHasta.SelectedDate.Value < txtConsultaFechaDesde.SelectedDate.Value)
        {
          // Setting the from-date here fires its own handler, but the dates are then equal, so
          // nothing changes further.
          txtConsultaFechaDesde.SelectedDate = txtConsultaFechaHasta.SelectedDate;
        }
      }
      catch (Exception ex) { BaseUtil.LogException(ex); }
    }
  }
}
