/*
 * Allows one copy per machine and working directory through a named event. The first process
 * creates the event and waits on it. Later ones signal it and exit, and the signal brings the
 * first window forward.
 */
#region

using System;
using System.Windows;
using System.Threading;

#endregion

namespace PuntoDeVenta
{
    public static class WpfSingleInstance
    {
        #region constructores y methods

        #region *** Operaciones ***

        internal static void EnsureSingleInstance(string uniqueName, Application app)
        {
            EventWaitHandle ewh = null;
            // C:\Apps\Pos becomes C:-Apps-Pos, because a backslash in a kernel object name marks a
            // namespace.
            string fullEventName = Environment.MachineName + Strings.MinusSign + Environment.CurrentDirectory.Replace('\\', '-') + Strings.MinusSign + uniqueName;
            bool createdNew = false;
            try
            {
                ewh = EventWaitHandle.OpenExisting(fullEventName);
            }
            catch
            {
                // Any failure to open counts as no other instance.
                createdNew = true;
            }

            if (createdNew)
            {
                ewh = new EventWaitHandle(false, EventResetMode.AutoReset, fullEventName);
                // The wait repeats forever, so every later launch reactivates the window.
                ThreadPool.RegisterWaitForSingleObject(ewh, ExistingProcessActivate, app, -1, false);
                ewh.Close();
            }
            else
            {
                ewh.Set();
                Environment.Exit(0);
            }
        }

        #endregion

        private delegate void ActivateCallback();

        /// <summary>
        /// Runs on a thread-pool thread, so activation is queued to the dispatcher.
        /// </summary>
        private static void ExistingProcessActivate(object state, bool timeOut)
        {
            ((Application) state).Dispatcher.BeginInvoke((ActivateCallback) (() => Application.Current.MainWindow.Activate()));
        }

        #endregion
    }
}
