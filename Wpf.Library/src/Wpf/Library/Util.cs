/*
 * Gathers the static helpers the WPF screens call: modal message boxes, popup construction, a wait
 * window and progress windows, keyboard and mouse tests, and number and code validation. Every
 * message helper builds a MessageWindow or ScrollMessageWindow and hands it to Mostrar. Mostrar
 * parents the window to the application's main window when that window is loaded, otherwise
 * centres it on the screen, and then blocks in ShowDialog. The result-evaluation helpers sit on
 * top of these: they log through BaseUtil and then show a warning or an info box. The only shared
 * state is the wait window held between Wait and StopWait, so those two calls must be paired and
 * made on the thread that owns the window.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using BaseLibrary;

namespace Wpf.Library
{
    /// <summary>
    /// Mensajes, popups, esperas y validaciones comunes a las pantallas.
    /// </summary>
    public static class Util
    {
        // Held as object so that the helpers without windows also load where WPF is missing.
        private static object _wait;

        #region Mensajes

        public static void ShowWarning(string titulo, string mensaje)
        {
            // The warning, info and question helpers differ only in the alert type and the third
            // argument. The TopMost twins pass true to Mostrar so the box stays above other
            // windows.
            Mostrar(new MessageWindow(mensaje, titulo, false, AlertType.Warning), false);
        }

        public static void ShowWarningTopMost(string titulo, string mensaje)
        {
            Mostrar(new MessageWindow(mensaje, titulo, false, AlertType.Warning), true);
        }

        public static void ShowInfo(string mensaje)
        {
            ShowInfo("Información", mensaje);
        }

        public static void ShowInfo(string titulo, string mensaje)
        {
            Mostrar(new MessageWindow(mensaje, titulo, false, AlertType.Information), false);
        }

        public static void ShowInfoTopMost(string titulo, string mensaje)
        {
            Mostrar(new MessageWindow(mensaje, titulo, false, AlertType.Information), true);
        }

        public static void ShowInfoScroll(string titulo, string mensaje)
        {
            Mostrar(new ScrollMessageWindow(mensaje, titulo, false, AlertType.Information), false);
        }

        public static void ShowInfoScrollTopMost(string titulo, string mensaje)
        {
            Mostrar(new ScrollMessageWindow(mensaje, titulo, false, AlertType.Information), true);
        }

        public static bool ShowQuestion(string mensaje)
        {
            return ShowQuestion("Confirmar", mensaje);
        }

        public static bool ShowQuestion(string titulo, string mensaje, IThirdButton thirdButton = null)
        {
            // Gives true only when the window closes with DialogResult true. Any other way of
            // closing it counts as a no.
            return Mostrar(new MessageWindow(mensaje, titulo, true, AlertType.Question, thirdButton), false);
        }

        public static bool ShowQuestionTopMost(string titulo, string mensaje, IThirdButton thirdButton = null)
        {
            return Mostrar(new MessageWindow(mensaje, titulo, true, AlertType.Question, thirdButton), true);
        }

        /// <summary>
        /// Logs the exception and shows its message; the error stays with the user, not the caller.
        /// </summary>
        public static void HandleException(this Exception ex)
        {
            // The exception is logged before the box is shown, because Mostrar blocks in
            // ShowDialog until the user closes it.
            BaseUtil.LogException(ex);
            string mensaje = ex.Message;
            // An ApplicationException shows only its own message. Any other exception also gets
            // its inner exception's message on a new line. For example, an
            // InvalidOperationException "A" wrapping "B" shows "A", a line break, then "B".
            if (!(ex is ApplicationException) && ex.InnerException != null)
                mensaje += Environment.NewLine + ex.InnerException.Message;
            Mostrar(new MessageWindow(mensaje, "Error", false, AlertType.Error), true);
        }

        /// <summary>
        /// A failed operation shows its message and gives false; a successful one gives true
        /// without a message.
        /// </summary>
        public static bool EvaluarResultadoOperacionSinOk(this ResultadoOperacion resultado, string titulo)
        {
            // A null result gives false with no message and nothing logged.
            if (resultado == null)
                return false;
            if (!resultado.HuboError)
                return true;
            // Logging happens only when an exception is attached, but the warning shows
            // resultado.Mensaje either way, even when it is empty.
            if (resultado.Excepcion != null)
                BaseUtil.LogException(resultado.Excepcion);
            ShowWarning(titulo, resultado.Mensaje);
            return false;
        }

        /// <summary>
        /// Like EvaluarResultadoOperacionSinOk, and a success with a message shows it.
        /// </summary>
        public static bool EvaluarResultadoOperacion(ResultadoOperacion resultado, string titulo)
        {
            // A null resultado already gave false in the call above, so resultado is non-null from
            // here on.
            if (!EvaluarResultadoOperacionSinOk(resultado, titulo))
                return false;
            // A success with an empty or null message stays silent and still gives true.
            if (!string.IsNullOrEmpty(resultado.Mensaje))
                ShowInfo(titulo, resultado.Mensaje);
            return true;
        }

        private static bool Mostrar(Window ventana, bool topMost)
        {
            // Topmost must be set before ShowDialog, because ShowDialog does not return until the
            // window closes.
            ventana.Topmost = topMost;
            Window owner = Application.Current != null ? Application.Current.MainWindow : null;
            // The main window becomes the owner only when it is loaded and is not the window being
            // shown. A window cannot own itself, and an owner that has not been shown cannot be
            // assigned. In every other case the box centres on the screen instead.
            if (owner != null && owner != ventana && owner.IsLoaded)
                ventana.Owner = owner;
            else
                ventana.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            // ShowDialog gives a nullable bool, so both false and null become false here.
            return ventana.ShowDialog() == true;
        }

        public static string StringValue(string clave)
        {
            // When the lookup gives null for a key, the key itself is returned, so a missing entry
            // shows its key rather than nothing.
            return RS.ResourceManager.GetString(clave, RS.Culture) ?? clave;
        }

        public static string Item(string texto)
        {
            return BaseUtil.Item(texto);
        }

        public static string ObtenerValorFormateado(decimal? valor)
        {
            // Null prints as zero. N2 uses the current culture with two decimals, so 1234.5 gives
            // "1.234,50" under es-AR and "1,234.50" under en-US.
            return (valor ?? 0).ToString("N2");
        }

        #endregion

        #region Popups

        /// <summary>
        /// Builds the popup without showing it; the caller shows it. Manual sizing keeps the given
        /// width and height. Each interface the control implements adds one link: a close request
        /// from the child, a close notice to the child, the video name, typed text, and resizing.
        /// </summary>
        public static Popup CrearPopup(string titulo, double ancho, double alto, UIElement control, bool OcultarBotonesMaximizarMinimizar = false, bool EsPopUpConUsoCorrecto = false, bool showButtonsBar = true)
        {
            Popup popup = new Popup();
            popup.Titulo = titulo;
            popup.SizeToContent = SizeToContent.Manual;
            popup.Width = ancho;
            popup.Height = alto;
            popup.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            if (OcultarBotonesMaximizarMinimizar)
                popup.ResizeMode = ResizeMode.NoResize;
            popup.ConfirmarESC = EsPopUpConUsoCorrecto;
            if (!showButtonsBar)
                popup.spTitulo.Visibility = Visibility.Collapsed;

            popup.spContenido.Children.Add(control);

            if (control is IPopupChildClose)
                ((IPopupChildClose)control).DebeCerrar += popup.DebeCerrar;
            if (control is IPopupParentClose)
                popup.PopupCerrado += ((IPopupParentClose)control).PopupCerrado;
            if (control is IPopupVideo)
                popup.Video = ((IPopupVideo)control).NombreVideo;
            if (control is IPopupKeyboard)
                popup.TextInput += ((IPopupKeyboard)control).ProcessTextInput;
            if (control is IResizeControl)
            {
                IResizeControl resize = (IResizeControl)control;
                resize.WindowWidth = ancho;
                // Later Resize events change only the popup's width; the height stays as given.
                resize.Resize += (s, e) => popup.Width = e.Valor;
            }

            Window owner = Application.Current != null ? Application.Current.MainWindow : null;
            // Unlike Mostrar, there is no fallback here. A popup with no owner keeps the
            // CenterScreen set above.
            if (owner != null && owner.IsLoaded)
                popup.Owner = owner;
            return popup;
        }

        public static Popup CrearWhitePopup(string titulo, double ancho, double alto, UIElement control)
        {
            Popup popup = CrearPopup(titulo, ancho, alto, control);
            popup.Background = Brushes.White;
            return popup;
        }

        /// <summary>
        /// A popup without title bar covering the given size, for the help videos.
        /// </summary>
        public static Popup CrearPopupMaxVideo(double ancho, double alto, UIElement control)
        {
            Popup popup = CrearPopup(string.Empty, ancho, alto, control, true, false, false);
            // CrearPopup set CenterScreen, which would make the window ignore Left and Top.
            // Switching to Manual lets the popup sit at the work area's top-left corner.
            popup.WindowStartupLocation = WindowStartupLocation.Manual;
            popup.Left = SystemParameters.WorkArea.Left;
            popup.Top = SystemParameters.WorkArea.Top;
            return popup;
        }

        public static double PopupMaxWidth
        {
            // Leaves a 40-pixel margin, so a 1920-pixel-wide work area gives 1880.
            get { return SystemParameters.WorkArea.Width - 40; }
        }

        public static double PopupMaxHeight
        {
            get { return SystemParameters.WorkArea.Height - 40; }
        }

        public static double WindowMaxWidth
        {
            get { return SystemParameters.WorkArea.Width; }
        }

        public static double WindowMaxHeight
        {
            get { return SystemParameters.WorkArea.Height; }
        }

        public static double WindowCenterLeft(double ancho)
        {
            // With a work area at Left 0 and Width 1920, a width of 800 gives (1920 - 800) / 2 =
            // 560. A width larger than the work area gives a position left of the work area's
            // edge.
            return SystemParameters.WorkArea.Left + (SystemParameters.WorkArea.Width - ancho) / 2;
        }

        public static double WindowCenterTop(double alto)
        {
            return SystemParameters.WorkArea.Top + (SystemParameters.WorkArea.Height - alto) / 2;
        }

        /// <summary>
        /// Screens narrower than 1280 use the compact layout.
        /// </summary>
        public static bool UseResponsive
        {
            get { return SystemParameters.WorkArea.Width < 1280; }
        }

        public static void SetNoResize(Window ventana)
        {
            ventana.ResizeMode = ResizeMode.NoResize;
        }

        public static void SetWidthHeight(FrameworkElement elemento, double ancho, double alto)
        {
            elemento.Width = ancho;
            elemento.Height = alto;
        }

        public static ImageSource GetImage(string nombre)
        {
            if (string.IsNullOrEmpty(nombre))
                return null;
            try
            {
                // Looks the name up in the Images folder of the Wpf.Library assembly through a
                // pack URI. Any exception while building the image is logged and gives null, so
                // the caller gets no image rather than a crash.
                return new BitmapImage(new Uri("pack://application:,,,/Wpf.Library;component/Images/" + nombre, UriKind.Absolute));
            }
            catch (Exception ex)
            {
                BaseUtil.LogException(ex);
                return null;
            }
        }

        #endregion

        #region Espera y progreso

        public static void Wait()
        {
            // Only one wait window exists at a time. A second Wait while one is shown does
            // nothing, and a single StopWait closes it however many times Wait was called.
            if (_wait != null)
                return;
            Wait espera = new Wait { Topmost = true, WindowStartupLocation = WindowStartupLocation.CenterScreen, ShowInTaskbar = false };
            // Show, unlike ShowDialog, returns at once, so the caller's work runs while the window
            // stays up.
            espera.Show();
            _wait = espera;
        }

        public static void StopWait()
        {
            if (_wait == null)
                return;
            ((Window)_wait).Close();
            _wait = null;
        }

        public static Progress Progress(int total, IProgressControl control, bool topMost)
        {
            // The window is shown without blocking. The caller keeps the returned instance and
            // later hands it to StopProgress, which accepts null.
            Progress progress = new Progress(total, control) { Topmost = topMost };
            progress.Show();
            return progress;
        }

        public static void StopProgress(Progress progress)
        {
            if (progress != null)
                progress.Close();
        }

        #endregion

        #region Teclado y mouse

        public static bool Enter(KeyEventArgs e)
        {
            return e.Key == Key.Enter;
        }

        /// <summary>
        /// Enter on a DecimalTextBox also normalises its decimal separator before the caller reads
        /// the text.
        /// </summary>
        public static bool Enter(KeyEventArgs e, Control control)
        {
            bool enter = Enter(e);
            if (enter && control is DecimalTextBox)
                ((DecimalTextBox)control).Refresh();
            return enter;
        }

        /// <summary>
        /// A left double click that did not land on a header or scroll bar.
        /// </summary>
        public static bool DobleClick(MouseButtonEventArgs e)
        {
            // ClickCount counts quick successive clicks, so a triple click (3) also passes. Single
            // clicks and clicks with other buttons give false.
            if (e.ChangedButton != MouseButton.Left || e.ClickCount < 2)
                return false;
            DependencyObject origen = e.OriginalSource as DependencyObject;
            while (origen != null)
            {
                if (origen is ScrollBar || origen is DataGridColumnHeader)
                    return false;
                // Walks up from the element actually hit until there is no parent.
                // VisualTreeHelper.GetParent throws for anything that is not a Visual or Visual3D,
                // such as a text Run, so those elements step up through the logical tree instead.
                // A ScrollBar or DataGridColumnHeader anywhere on the way cancels the double
                // click.
                origen = origen is Visual || origen is System.Windows.Media.Media3D.Visual3D ? VisualTreeHelper.GetParent(origen) : LogicalTreeHelper.GetParent(origen);
            }
            return true;
        }

        #endregion

        #region Numeros y validaciones

        public static decimal Parse(string numero)
        {
            return BaseUtil.Parse(numero);
        }

        public static decimal ParseIntelligent(string numero)
        {
            return BaseUtil.ParseIntelligent(numero);
        }

        public static bool EsDecimal(string numero)
        {
            decimal valor;
            // TryParse uses the current culture, so "1,5" is accepted under es-AR. Null or empty
            // text gives false.
            return decimal.TryParse(numero, out valor);
        }

        public static bool EsDecimalPositivo(string numero)
        {
            decimal valor;
            // Zero passes, because the test is >= 0; negative values fail.
            return decimal.TryParse(numero, out valor) && valor >= 0;
        }

        public static bool EsEntero(string numero)
        {
            long valor;
            // Accepts whole numbers in the long range only, so "12.0" and "12,5" fail.
            return long.TryParse(numero, out valor);
        }

        public static bool EsNombreValido(string nombre)
        {
            return !string.IsNullOrWhiteSpace(nombre);
        }

        /// <summary>
        /// Eleven digits (dashes and spaces allowed) whose last one is the modulo 11 check digit.
        /// </summary>
        public static bool EsCUITValido(string cuit)
        {
            if (string.IsNullOrEmpty(cuit))
                return false;
            string digitos = cuit.Replace("-", string.Empty).Replace(" ", string.Empty);
            // Dashes and spaces are removed first, so "20-12345678-6" and "20123456786" are
            // checked the same way. Any other character fails the digit test.
            if (digitos.Length != 11 || !digitos.All(char.IsDigit))
                return false;
            int[] pesos = { 5, 4, 3, 2, 7, 6, 5, 4, 3, 2 };
            int suma = 0;
            for (int i = 0; i < pesos.Length; i++)
                suma += (digitos[i] - '0') * pesos[i];
            // The first ten digits are multiplied by their weights and summed. For 2012345678 the
            // sum is 148, 148 % 11 = 5, and 11 - 5 = 6, so the eleventh digit must be 6. A
            // remainder of 0 gives 11, which becomes 0.
            int verificador = 11 - suma % 11;
            if (verificador == 11)
                verificador = 0;
            // A remainder of 1 gives 10, which no single digit can equal, so such numbers always
            // fail.
            return verificador != 10 && verificador == digitos[10] - '0';
        }

        /// <summary>
        /// Digits, optionally in groups joined by dashes, e.g. 00001234 or 0001-00001234.
        /// </summary>
        public static bool EsCodigoFacturaValido(string codigo)
        {
            // Surrounding spaces are trimmed before matching. A leading, trailing or doubled dash
            // fails, as in "-1", "0001-" or "0001--2". Text of only spaces trims to empty and
            // fails too.
            return !string.IsNullOrEmpty(codigo) && Regex.IsMatch(codigo.Trim(), @"^[0-9]+(-[0-9]+)*$");
        }

        public static string ReplaceDecimalSeparator(DecimalSeparatorEnum separador, string texto)
        {
            if (string.IsNullOrEmpty(texto))
                return texto;
            // Every comma, or every point, is swapped, not only the last one. For example, Point
            // turns "3,75" into "3.75".
            return separador == DecimalSeparatorEnum.Point ? texto.Replace(",", ".") : texto.Replace(".", ",");
        }

        #endregion
    }
}
