/*
 * Wraps a TextBox whose Text getter passes the stored text through Util.ReplaceDecimalSeparator
 * with the point setting and writes the result back. Losing focus calls Refresh, which reads and
 * reassigns Text so that whatever the user typed is converted in place.
 */
using System.Windows.Controls;

namespace Wpf.Library
{
    public class DecimalTextBox : TextBox
    {

        #region atributos
        DecimalSeparatorEnum decimalSeparator;
        #endregion
        #region constructor

        public DecimalTextBox()
        {
            try
            {
                decimalSeparator = DecimalSeparatorEnum.Point;
            }
            catch { }
        }
        #endregion

        #region propiedades
        public new string Text
        {
            get
            {
                string text = Util.ReplaceDecimalSeparator(decimalSeparator, base.Text);
                base.Text = text;
                return text;

            }
            set
            {
                base.Text = value;
            }

        }
        #endregion

        #region metodos
        protected override void OnLostFocus(System.Windows.RoutedEventArgs e)
        {
            // Refresh runs before the base handler, so the text is already converted when the
            // LostFocus event is raised.
            Refresh();
            base.OnLostFocus(e);
        }
        public void Refresh()
        {
            this.Text = this.Text;
        }
        #endregion
    }
}
