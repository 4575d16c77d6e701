using System;
using System.Collections.Generic;

namespace ElleVex.Entities.ValueObjects
{
    /// <summary>
    /// Invoice line on screen, before it is saved as FacturaDetalle: price, subtotal and total
    /// notify bound screens when set. Also carries the line rows of the sales reports.
    /// </summary>
    public class FacturaDetalleVO : NotifyPropertyChangedVO
    {
        private decimal _precio;
        private decimal _subTotal;
        private decimal _total;
        public int id { get; set; }
        public double precioSinIva { get; set; }
        public decimal cantidad { get; set; }
        public Producto Producto { get; set; }
        public string descripcion { get; set; }
        public string ProductoDescripcion { get; set; }
        public int idProducto { get; set; }
        public string nombreProducto { get; set; }
        public string codigoProducto { get; set; }
        public decimal? iva { get; set; }
        public decimal precio
        {
            get
            {
                // On an invoice to a registered VAT payer, non-discount lines show the net price.
                if ((this.Factura != null) && (this.Factura.EsFacturaResponsable()) && (!this.EsDescuento))
                {
                    return Convert.ToDecimal(precioSinIva);
                }
                else
                {
                    return _precio;
                }
            }
            set
            {
                _precio = value;
                NotifyPropertyChanged("precio");
            }
        }
        public decimal subTotal
        {
            get
            {
                return _subTotal;
            }
            set
            {
                _subTotal = value;
                NotifyPropertyChanged("subTotal");
            }
        }
        public decimal total
        {
            get
            {
                return _total;
            }
            set
            {
                _total = value;
                NotifyPropertyChanged("total");
            }
        }
        public decimal totalConDtos { get; set; }

        /// <summary>
        /// Quantity times the unit price without VAT, before discounts; a line priced without VAT
        /// counts its price as it is.
        /// </summary>
        public decimal NetoSinIVA
        {
            get { return cantidad * (precioSinIva != 0 ? Convert.ToDecimal(precioSinIva) : _precio); }
        }
        public decimal descuento { get; set; }
        public bool fueSugerido { get; set; }
        public FacturaVO Factura { get; set; }
        public bool EsDescuento { get; set; }
        public List<DescuentoVO> Descuentos { get; set; }
        public Guid UniqueDescuento { get; set; }
        public decimal dtoUnitario { get; set; }
        public decimal importeIva { get; set; }
        public int? idListaPrecio { get; set; }
        public int? idSenia { get; set; }
        public decimal precioSenia { get; set; }
        public decimal precioSet { get; set; }
        public bool PrecioCustom { get; set; }
        public string TagRFID { get; set; }
        public double conceptoNoGravado { get; set; }

        // Surcharge lines added for card instalments.
        public int ItemPagoNumero { get; set; }
        public int articuloNumero { get; set; }
        public int recargoNumero { get; set; }
        public bool esRecaudoInformativo { get; set; }
        public decimal porcentajeRecargo { get; set; }
        public decimal importeRecargo { get; set; }

        // Columns of the sales and purchases detail reports.
        public DateTime fecha { get; set; }
        public string numero { get; set; }
        public string codFac { get; set; }
        public string codigo { get; set; }
        public string categoria { get; set; }
        public string nombre { get; set; }
        public string razonSocial { get; set; }
        public string numeroRemito { get; set; }
        public string NombreProveedor { get; set; }
        public string Vendedor { get; set; }

        /// <summary>
        /// Keeps the gross and net price in step, and keeps the price set (precioSet, which a
        /// custom price is repriced from); assigning precio directly leaves precioSinIva unchanged.
        /// </summary>
        public void SetPrecio(decimal precio, decimal? iva = null)
        {
            _precio = precio;
            precioSet = precio;
            precioSinIva = Convert.ToDouble(ObtenerPrecioNeto(_precio, iva));
        }

        private decimal ObtenerPrecioNeto(decimal precio, decimal? iva)
        {
            if (iva == null || precio == 0)
                return 0;
            return precio / (1 + iva.Value / 100);
        }

        public override string ToString()
        {
            return string.Format("{0}   {1}                             {2}", this.cantidad, this.descripcion, this.precio.ToString("N2"));
        }
    }
}
