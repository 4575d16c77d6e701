/*
 * Wraps a TextBlock so that reading Text normalizes its decimal separator: the getter passes the
 * stored text through Util.ReplaceDecimalSeparator with the point setting and writes the result
 * back before returning it.
 */
using System.Windows.Controls;

namespace Wpf.Library
{
    public class DecimalTextBlock : TextBlock
    {

        #region atributos
        DecimalSeparatorEnum decimalSeparator;
        #endregion
        #region constructor

        public DecimalTextBlock()
        {
            try
            {
                decimalSeparator = DecimalSeparatorEnum.Point;
            }
            catch { }
        }
        #endregion

        #region propiedades
        /// <summary>
        /// This hides TextBlock.Text rather than overriding it, so code holding the control as a
        /// plain TextBlock reads the unconverted text.
        /// </summary>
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

    }
}
