/*
 * Epson document kinds are numbered zero to three, so CUIT is the default value.
 */
namespace ElleVex.ImpresoraFiscal
{
    // pag. 7 del manual
    public enum TipoDocumentoEpson
    {
        CUIT = 0,
        CUIL = 1,
        DNI = 2,
        NDOC = 3
    }
}
