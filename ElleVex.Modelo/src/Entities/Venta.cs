/*
 * Carries one sale-related record as a flat set of settable properties covering dates, amounts,
 * product, branch, seller, stock and payment figures, and callers fill whichever properties they
 * need. The only computation is ObtenerTotal, which reads ImporteProducto, ImporteIVA and
 * IdTipoFactura and adds tax only for some invoice types.
 */
using System;
using System.Linq;

namespace ElleVex.Entities
{
    public class Venta
    {
        public string Fecha { get; set; }
        public string numero { get; set; }
        public string descuentoString { get; set; }
        public DateTime FechaDate { get; set; }
        public decimal Importe { get; set; }
        public decimal ImporteIVA { get; set; }
        public decimal ImporteProducto { get; set; }
        /// <summary>
        /// Returns ImporteProducto plus ImporteIVA when IdTipoFactura is 1 or 7, else
        /// ImporteProducto alone; for example 100 and 21 give 121 for type 1 but 100 for type 6.
        /// Importe, Subtotal and total play no part in it.
        /// </summary>
        public decimal ObtenerTotal()
        {
            int[] TrueReferenceDates = { 1, 7 };
            // Contains comes from System.Linq, and the array is built anew on each call.
            if (TrueReferenceDates.Contains(IdTipoFactura))
            {
                return ImporteProducto + ImporteIVA;
            }
            else
            {
                return ImporteProducto;
            }
        }
        public decimal Saldo { get; set; }
        public decimal totalTarjeta { get; set; }
        public string Categoria { get; set; }
        public string Proveedor { get; set; }
        public decimal precio { get; set; }
        public int IdUsuario { get; set; }
        public string Codigo { get; set; }
        public int IdFactura { get; set; }
        public int IdSucursal { get; set; }
        public int Id { get; set; }
        public decimal Subtotal { get; set; }
        public string Sucursal { get; set; }
        public string Producto { get; set; }
        public string Descripcion { get; set; }
        public string Nombre { get; set; }
        public string Vendedor { get; set; }
        public decimal Unidades { get; set; }
        public bool EsProductoActivo { get; set; }
        public int Dia { get; set; }
        public int Mes { get; set; }
        public int Anio { get; set; }
        public string Temporada { get; set; }
        public decimal Descuentos { get; set; }
        public string CodFactura { get; set; }
        public decimal Cantidad { get; set; }
        public string Talle { get; set; }
        public string Color { get; set; }
        public string Origen { get; set; }
        public int IdTipoCaja { get; set; }

        /// <summary>
        /// Left at its default 0, this matches neither 1 nor 7, so ObtenerTotal leaves out
        /// ImporteIVA.
        /// </summary>
        public int IdTipoFactura { get; set; }
        public decimal monto { get; set; }

        public decimal montoDebito { get; set; }
        public decimal montoCredito { get; set; }
        public decimal costo { get; set; }
        public decimal percio { get; set; }
        public decimal descuento { get; set; }
        public decimal total { get; set; }

        public decimal TicketPromedio { get; set; }
        public string Lista { get; set; }
        public decimal stock { get; set; }
    }
}
