/*
 * Modal password prompt showing a message and title set by the caller. Pressing Enter in the
 * password box or clicking the accept button sets DialogResult true, closes the window and raises
 * InputOk with the typed password, which GetInputField also returns. It installs the same
 * WM_GETOBJECT hook as DatesWindow, answering those requests itself with zero. Cancel sets
 * DialogResult false, while the close rectangle and the drag handler only close or move the
 * window.
 */
using BaseLibrary;
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;

namespace Wpf.Library
{
  public partial class PasswordWindow : Window
  {
    private enum WindowMessage
    {
      WM_GETOBJECT = 0x003D,
    }
    public event EventHandler<GenericEventArgs<string>> InputOk;

    public PasswordWindow(string message, string title)
    {
      InitializeComponent();
      Util.SetNoResize(this);

      txtMessage.Text = message;
      txtTitle.Text = title;

      UpdateLayout();

      txtInputField.Focus();
    }

    protected override void OnSourceInitialized(EventArgs e)
    {
      base.OnSourceInitialized(e);
      HwndSource source = PresentationSource.FromVisual(this) as HwndSource;
      source.AddHook(WndProc);
    }

    private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
    {
      if (msg == (int)WindowMessage.WM_GETOBJECT)
      {
        handled = true;
      }
      return IntPtr.Zero;
    }

    public string GetInputField()
    {
      return txtInputField.Password;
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
      // The password is read after Close; the control still holds the text, so InputOk receives
      // what was typed.
      if (InputOk != null) InputOk(this, new GenericEventArgs<string>(txtInputField.Password));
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

    private void txtInputField_KeyDown(object sender, KeyEventArgs e)
    {
      // Enter accepts directly, giving DialogResult true without the button being pressed.
      if (Util.Enter(e, txtInputField)) Aceptar();
    }
  }
}
