using System;
using System.Windows;

namespace Wpf.Library
{
    // Interface que la ventana padre debe colocar al control.
    public interface IThirdButton
    {
        string ButtonText { get; set; }
        /// <summary>
        /// Signature matches RoutedEventHandler, so it can be attached directly to a button's
        /// Click.
        /// </summary>
        void ThirdButtonClick(object sender, RoutedEventArgs e);
        event EventHandler Close;
    }
}
