using System;
using System.Windows;
using System.Windows.Controls;
using mshtml;
using Wpf.Library;

namespace WPF_WYSIWYG_HTML_Editor
{
    /// <summary>
    /// Edits an HTML text: its source above and the page below. Images are inserted at the
    /// caret through the Image dialog. GetHTML gives the edited text once accepted, otherwise the
    /// text it was opened with.
    /// </summary>
    public partial class WebEditor : Window
    {
        private readonly string _htmlOriginal;
        private bool _aceptado;

        public WebEditor(string html)
        {
            InitializeComponent();
            _htmlOriginal = html ?? string.Empty;
            txtHtml.Text = _htmlOriginal;
        }

        public string GetHTML()
        {
            return _aceptado ? txtHtml.Text : _htmlOriginal;
        }

        private void txtHtml_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                wbVista.NavigateToString(string.IsNullOrEmpty(txtHtml.Text) ? "<html></html>" : txtHtml.Text);
            }
            catch (Exception ex)
            {
                BaseLibrary.BaseUtil.LogException(ex);
            }
        }

        private void btnImagen_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                int caret = txtHtml.CaretIndex;
                string despues = txtHtml.Text.Substring(caret);
                HTMLDocument doc = new HTMLDocumentClass();
                doc.body.innerHTML = txtHtml.Text.Substring(0, caret);

                Util.CrearPopup("Imagen", 420, 160, new Image(doc)).ShowDialog();

                txtHtml.Text = doc.body.innerHTML + despues;
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        private void btnAceptar_Click(object sender, RoutedEventArgs e)
        {
            _aceptado = true;
            Close();
        }
    }
}
