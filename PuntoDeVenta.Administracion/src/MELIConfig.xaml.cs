using System;
using System.Windows;
using System.Windows.Controls;
using BaseLibrary;
using ElleVex.Modelo;
using Wpf.Library;
using WPF_WYSIWYG_HTML_Editor;

namespace PuntoDeVenta
{
    /// <summary>
    /// MELIConfig
    /// </summary>
    public sealed partial class MELIConfig : UserControl, IPopupChild, IPopupChildClose
    {
        private OrquestadorMELI orquestador = new OrquestadorMELI();

        public MELIConfig()
        {
            InitializeComponent();
        }

        public event EventHandler<GenericEventArgs<bool>> DebeCerrar;

        private void saveButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                orquestador.GuardarHeaderFooter();
                if (DebeCerrar != null)
                {
                    DebeCerrar(this, new GenericEventArgs<bool>(true));
                }
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        private void headerButton_Click(object sender, RoutedEventArgs e)
        {
            WebEditor editor = new WebEditor(Cache.MELIHeaderFooter.Header);
            editor.ShowDialog();
            Cache.MELIHeaderFooter.Header = editor.GetHTML();
        }

        private void footerButton_Click(object sender, RoutedEventArgs e)
        {
            WebEditor editor = new WebEditor(Cache.MELIHeaderFooter.Footer);
            editor.ShowDialog();
            Cache.MELIHeaderFooter.Footer = editor.GetHTML();
        }
    }
}
