/*
 * Shows a small fixed-size window with a "step de total" text and a 0–100 bar, both fed by the
 * ProgressPercentage event of an IProgressControl. The handler is attached in the constructor and
 * detached when the window closes. Each event's values are applied through the window's
 * dispatcher, so the control may raise the event from a worker thread.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using BaseLibrary;

namespace Wpf.Library
{
    /// <summary>
    /// Ventana de avance de una tarea larga: muestra el paso y el porcentaje que el control
    /// informa por ProgressPercentage ({paso, porcentaje}), desde cualquier hilo.
    /// </summary>
    public class Progress : Window
    {
        private readonly ProgressBar _barra = new ProgressBar { Minimum = 0, Maximum = 100, Height = 20, Width = 300, Margin = new Thickness(10) };
        private readonly TextBlock _texto = new TextBlock { Margin = new Thickness(10, 10, 10, 0) };
        private readonly int _total;
        private readonly IProgressControl _control;

        public Progress(int total, IProgressControl control)
        {
            _total = total;
            _control = control;
            WindowStyle = WindowStyle.ToolWindow;
            ResizeMode = ResizeMode.NoResize;
            SizeToContent = SizeToContent.WidthAndHeight;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            StackPanel panel = new StackPanel();
            panel.Children.Add(_texto);
            panel.Children.Add(_barra);
            Content = panel;
            // Before the first event, the text reads 0 against the total.
            _texto.Text = string.Format("0 de {0}", total);
            if (_control != null)
                _control.ProgressPercentage += Control_ProgressPercentage;
            Closed += (s, e) => { if (_control != null) _control.ProgressPercentage -= Control_ProgressPercentage; };
        }

        private void Control_ProgressPercentage(object sender, GenericEventArgs<double[]> e)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                // Valor[0] is the step shown against the total and Valor[1] is the bar percentage;
                // for example, {3, 30} with a total of 10 shows 3 de 10 and a bar at 30.
                _texto.Text = string.Format("{0} de {1}", e.Valor[0], _total);
                _barra.Value = e.Valor[1];
            }));
        }
    }
}
