/*
 * The method's signature matches a WPF text input handler, so it can be attached directly.
 */
using System.Windows;
using System.Windows.Input;

namespace Wpf.Library
{
    public interface IPopupKeyboard
    {
        void ProcessTextInput(object sender, TextCompositionEventArgs e);
    }
}
