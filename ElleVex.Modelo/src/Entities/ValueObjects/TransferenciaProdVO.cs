/*
 * One product line of a branch-to-branch transfer: the product with its codes and supplier, the
 * quantity and unit cost, origin and destination branches, title, remito and user. Its total cost
 * is derived rather than stored.
 */
namespace ElleVex.Entities.ValueObjects
{
    /// <summary>
    /// A product sent from one branch to another, as written to and read from the transfer
    /// files.
    /// </summary>
    public class TransferenciaProdVO
    {
        public Producto Producto { get; set; }
        public string prodSucId { get; set; }
        public string prod { get; set; }
        public string codigo { get; set; }
        public string nombreProducto { get; set; }
        public bool esProductoPadre { get; set; }
        public string proveedor { get; set; }
        public decimal cantidad { get; set; }
        public decimal? stockInicialTransferencia { get; set; }
        public decimal costo { get; set; }
        /// <summary>
        /// Computed on every read: costo 12.50 and cantidad 4 give 50.00.
        /// </summary>
        public decimal costoTotal
        {
            get { return costo * cantidad; }
        }
        public string sucursalOrigen { get; set; }
        public string sucursalDestino { get; set; }
        public string titulo { get; set; }
        public int idRemito { get; set; }
        public int idUsuario { get; set; }
        public string usuario { get; set; }
    }
}
