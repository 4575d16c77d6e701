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
                case TipoFacturaEnum.R:
                    return "Remitos";
                case TipoFacturaEnum.RA:
                    return "Recibos";
                default:
                    return tipo.ToString();
            }
        }
    }
}
