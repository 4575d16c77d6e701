namespace PuntoDeVenta
{
    public partial class Splash
    {
        private sealed partial class ConnectionCheckContext
        {
            /// <summary>
            /// Shows the validation window with this machine's data; the connection counts as
            /// valid only when a code is accepted there.
            /// </summary>
            public void CheckConnection()
            {
                Validacion validacion = new Validacion(connectionInfo);
                validacion.Topmost = true;
                validacion.ShowDialog();
                isConnectionValid = validacion.Activated;
            }
        }
    }
}
