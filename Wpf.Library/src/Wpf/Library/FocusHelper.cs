/*
 * Sets logical and keyboard focus on an element later rather than immediately. A thread-pool work
 * item calls back onto the element's dispatcher with Invoke, so the focus calls run on the UI
 * thread after the caller has returned.
 */
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

namespace Wpf.Library
{
    internal static class FocusHelper
    {
        public static void Focus(UIElement element)
        {
            ThreadPool.QueueUserWorkItem(foo =>
            {
                UIElement elem = (UIElement)foo;
                elem.Dispatcher.Invoke(DispatcherPriority.Normal,
                    new MethodInvoker(() =>
                    {
                        elem.Focus();
                        Keyboard.Focus(elem);
                    }));
            }, element);
        }

        private delegate void MethodInvoker();
    }
}
