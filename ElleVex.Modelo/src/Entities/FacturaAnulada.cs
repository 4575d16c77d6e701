/*
 * Plain data holder pairing a Factura with the Usuario stored as UsuarioAnula.
 */
namespace ElleVex.Entities
{
    public class FacturaAnulada
    {
        public Factura Factura { get; set; }
        public Usuario UsuarioAnula { get; set; }
    }
}
