using System;

namespace ElleVex.Entities.ValueObjects
{
    /// <summary>
    /// Discount on screen, for the whole invoice or quote (idProducto 0) or for one line.
    /// </summary>
    public class DescuentoVO
    {
        public Guid UniqueDescuento { get; set; }
        public TipoDescuentoEnum Tipo { get; set; }
        public int idTipoDescuento { get; set; }
        public string descuento { get; set; }
        public decimal valor { get; set; }
        public decimal importe { get; set; }
        public int idUsuario { get; set; }
        public int idProducto { get; set; }
        public string codigoProd { get; set; }
        public decimal? iva { get; set; }
        public int? idSenia { get; set; }
        public int idPresupuestoDetalle { get; set; }
        public bool ImpresoEnFiscal { get; set; }
    }
}
