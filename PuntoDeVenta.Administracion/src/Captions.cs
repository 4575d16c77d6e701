namespace PuntoDeVenta
{
    /// <summary>
    /// Window and message titles of the back-office editors.
    /// </summary>
    internal static partial class Captions
    {
        public const string Cuentas = "Cuentas";
    }
}
