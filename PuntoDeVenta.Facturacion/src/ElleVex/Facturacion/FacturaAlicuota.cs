namespace ElleVex.Facturacion
{
    /// <summary>
    /// VAT rates an invoice type can carry.
    /// </summary>
    public enum FacturaAlicuota
    {
        Iva0,
        Iva105,
        Iva21,
        Iva27,
        IvaEx,
        IvaNrtOi,
        IvaNg
    }
}
