using System;
using System.Windows;
using ElleVex.Entities;
using Wpf.Library;

namespace PuntoDeVenta
{
    /// <summary>
    /// Third button of the change-ticket question: prints the change ticket of the delivery note
    /// again.
    /// </summary>
    public sealed class BotonTicketCambio : IThirdButton
    {
        private readonly Remito _remito;

        public event EventHandler Close;

        public string ButtonText { get; set; }

        public BotonTicketCambio(Remito remito, string buttonText)
        {
            _remito = remito;
            ButtonText = buttonText;
        }

        public void ThirdButtonClick(object sender, RoutedEventArgs e)
        {
            if (_remito == null) return;

            ImpresionHelper.ImprimirTicketCambioTelerik(_remito);

            if (Close != null)
                Close(this, null);
        }
    }
}
