namespace ElleVex.Modelo
{
    /// <summary>
    /// One row of the monthly profit queries (SQL.InformeGananciaMensual / InformeGananciaMensualDTO):
    /// year, month and document type with the summed profit and line discounts.
    /// </summary>
    public class GananciaMensualVO
    {
        /// <summary>Credit notes (7, 8, 9) subtract: the queries leave the sign to the caller.</summary>
        private static readonly int[] TiposNegativos = { 7, 8, 9 };

        /// <summary>Standard VAT rate the profit carries.</summary>
        private const decimal AlicuotaIVA = 0.21m;

        public int Anio { get; set; }

        public int Mes { get; set; }

        public int IdTipoFactura { get; set; }

        public decimal Subtotal { get; set; }

        public decimal Descuentos { get; set; }

        /// <summary>The profit less the discounts, with the sign of the document type.</summary>
        public decimal Importe
        {
            get
            {
                decimal neto = Subtotal - Descuentos;
                return System.Array.IndexOf(TiposNegativos, IdTipoFactura) >= 0 ? -neto : neto;
            }
        }

        /// <summary>The VAT contained in <see cref="Importe"/>.</summary>
        public decimal ImporteIva
        {
            get { return decimal.Round(Importe - Importe / (1 + AlicuotaIVA), 2); }
        }
    }

    /// <summary>One row of the cost-of-sales report: the cost of a product sold in the period.</summary>
    public class CostoVentaVO
    {
        public string Categoria { get; set; }

        public string NombreProducto { get; set; }

        public decimal Cantidad { get; set; }

        public decimal Costo { get; set; }
    }

    /// <summary>A product in stock with no sale in the recent weeks.</summary>
    public class ProductoSinVentaVO
    {
        public string descripcion { get; set; }

        /// <summary>Days since its last sale; for a product never sold, since its last purchase.</summary>
        public int DiasSinVenta { get; set; }

        /// <summary>Puts the products never sold first, then the longest without a sale.</summary>
        public int OrdenDiasSinVenta { get; set; }
    }
}
