namespace PuntoDeVenta
{
    /// <summary>
    /// Folder and file names of the invoice documents, as the printing saves them.
    /// </summary>
    public static class ConstantesCC
    {
        public const string CarpetaPDF = "Comprobantes";
        public const string FacturaN = "Comprobante {0} {1}.pdf";
        public const string FacturaF5N = "Comprobante X {0} manual.pdf";
        public const string FacturaVistaPrevia = "Vista previa {0} {1}.pdf";
        public const string NombreArchivoFirmaEmail = "FirmaEmail.txt";
        public const string NombreArchivoDidista = "Didista.txt";
        public const string CodigoNotasDebito = "ND";
    }
}
