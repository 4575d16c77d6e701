using System.Windows.Input;

namespace PuntoDeVenta
{
    internal static class KeyEventArgsExtensions
    {
        /// <summary>
        /// True when the key pressed is Enter.
        /// </summary>
        public static bool Enter(this KeyEventArgs e)
        {
            return e.Key == Key.Enter;
        }
    }
}
