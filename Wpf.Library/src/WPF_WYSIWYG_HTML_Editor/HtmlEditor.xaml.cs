/*
 * Hosts an editor whose SpaceLine changes the line height of the document's first block only.
 */
using System.Windows.Controls;
using System.Windows.Documents;

namespace WPF_WYSIWYG_HTML_Editor
{
    /// <summary>
    /// Interaction logic for HtmlEditor.xaml
    /// </summary>
    public partial class HtmlEditor : UserControl
    {
        public HtmlEditor()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The first block must be a Paragraph; otherwise the cast gives null and the assignment
        /// throws.
        /// </summary>
        public void SpaceLine(int space)
        {
            Paragraph paragraph = Editor.Document.Blocks.FirstBlock as Paragraph;
            paragraph.LineHeight = space;
        }
    }
}
