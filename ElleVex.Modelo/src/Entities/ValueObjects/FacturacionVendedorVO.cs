namespace ElleVex.Entities.ValueObjects
{
    /// <summary>
    /// Sales of one salesperson (per client for the commissions), with the salesperson's target
    /// and commission rate.
    /// </summary>
    public class FacturacionVendedorVO
    {
        public string NombreVendedor { get; set; }
        public string RazonSocial { get; set; }
        public string Objetivo { get; set; }
        public decimal? Comision { get; set; }
        public decimal Importe { get; set; }
        public decimal TotalConsolidado { get; set; }
    }
}
