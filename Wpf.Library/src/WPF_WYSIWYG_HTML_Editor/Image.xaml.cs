/*
 * Popup that inserts an image into an MSHTML document. On OK it pastes an img tag, using the link
 * box text as src, at the current selection and then raises DebeCerrar. Cancel only raises
 * DebeCerrar.
 */
using BaseLibrary;
using Wpf.Library;
using mshtml;
using System;
using System.Windows;
using System.Windows.Controls;

namespace WPF_WYSIWYG_HTML_Editor
{
    /// <summary>
    /// Interaction logic for Image.xaml
    /// </summary>
    public partial class Image : UserControl, IPopupChild, IPopupChildClose
    {
        public HTMLDocument doc;

        public Image(HTMLDocument Doc)
        {
            InitializeComponent();

            this.doc = Doc;
        }

        private void ButtonOK_Click(object sender, RoutedEventArgs e)
        {
            // With no document, OK does nothing and the popup stays open.
            if (doc != null)
            {
                object selection =  ((DispHTMLDocument)doc).selection.createRange();
                // createRange is typed as object here, so pasteHTML is called late-bound through
                // reflection.
                selection.GetType().InvokeMember("pasteHTML", System.Reflection.BindingFlags.InvokeMethod, null, selection, new object[] { string.Format("<img src=\"{0}\">", link.Text) });
                
                if (DebeCerrar != null)
                    DebeCerrar(this, new GenericEventArgs<bool>(true));
            }
        }

        private void ButtonCancel_Click(object sender, RoutedEventArgs e)
        {
            if (DebeCerrar != null)
                DebeCerrar(this, new GenericEventArgs<bool>(true));
        }

        public event EventHandler<GenericEventArgs<bool>> DebeCerrar;
    }
}
