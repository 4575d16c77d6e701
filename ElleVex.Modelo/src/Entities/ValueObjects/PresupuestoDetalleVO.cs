/*
 * Represents one quote line that raises change notifications for precio, subTotal and total
 * through its NotifyPropertyChangedVO base. The line keeps a gross price in _precio and a net
 * price in precioSinIva, and SetPrecio fills both. The precio getter returns the net price when
 * the owning Presupuesto's EsPresupuestoResponsable() returns true and the line is not a discount.
 */
using System;
using System.Collections.Generic;

namespace ElleVex.Entities.ValueObjects
{
    public class PresupuestoDetalleVO : NotifyPropertyChangedVO
    {
        private decimal _precio;
        private decimal _subTotal;
        private decimal _total;
        public int Id { get; set; }
        public double precioSinIva { get; set; }
        public decimal cantidad { get; set; }
        public Producto Producto { get; set; }
        public String descripcion { get; set; }
        public string ProductoDescripcion { get; set; }
        public int idProducto { get; set; }
        public string nombreProducto { get; set; }
        public decimal? iva { get; set; }
        public decimal precio
        {
            get
            {
                // The net branch needs an attached Presupuesto; a null Presupuesto or a discount
                // line yields the stored _precio.
                if ((this.Presupuesto != null) && (this.Presupuesto.EsPresupuestoResponsable()) && (!this.EsDescuento))
                {
                    return Convert.ToDecimal(precioSinIva);
                }
                else
                {
                    return _precio;
                }
            }
            // Only _precio changes here and precioSinIva keeps its old value, so use SetPrecio
            // when both must agree.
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
        public bool fueSugerido { get; set; }
        public PresupuestoVO Presupuesto { get; set; }
        public bool EsDescuento { get; set; }
        public List<DescuentoVO> Descuentos { get; set; }
        public Guid UniqueDescuento { get; set; }
        public decimal dtoUnitario { get; set; }
        public decimal importeIva { get; set; }

        /// <summary>
        /// Does not raise PropertyChanged. For example, SetPrecio(121, 21) stores 121 and a net of
        /// 121 / 1.21 = 100.
        /// </summary>
        public void SetPrecio(decimal precio, decimal? iva)
        {
            _precio = precio;
            precioSinIva = Convert.ToDouble(ObtenerPrecioNeto(_precio, iva));
        }

        private decimal ObtenerPrecioNeto(decimal precio, decimal? iva)
        {
            // Missing VAT gives a net of zero; zero VAT leaves the gross price as the net.
            if (iva == null || precio == 0)
                return 0;
            return precio / (1 + iva.Value / 100);
        }

        public override string ToString()
        {
            // Uses precio, so it prints the net price whenever the getter takes that branch,
            // formatted N2.
            return string.Format("{0}   {1}                             {2}", this.cantidad, this.descripcion, this.precio.ToString("N2"));
        }
        public bool EsPromocion()
        {
            // Exact, case-sensitive match on descripcion.
            return descripcion == "PROMOCION";
        }
    }
}
