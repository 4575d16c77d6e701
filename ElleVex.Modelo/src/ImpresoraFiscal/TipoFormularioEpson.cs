namespace ElleVex.ImpresoraFiscal
{
    /// <summary>
    /// Letter F stands for invoice B, not a form called F.
    /// </summary>
    public enum TipoFormularioEpson
    {
        A = 0,  // Factura A (Responsable Inscripto)
        F = 1,  // Factura B (Consumidor final)
        P = 2   // Formulario Punto de venta
    }
}
