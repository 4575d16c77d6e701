using ElleVex.Entities;

namespace PuntoDeVenta
{
    public static class TipoFacturaEnumExtensions
    {
        /// <summary>
        /// Name of a document type as the list screens title it.
        /// </summary>
        public static string NombreMostrar(this TipoFacturaEnum tipo)
        {
            switch (tipo)
            {
                case TipoFacturaEnum.Remito:
                    return "Remitos";
                case TipoFacturaEnum.Recibo:
                    return "Recibos";
                default:
                    return tipo.ToString();
            }
        }
    }
}
