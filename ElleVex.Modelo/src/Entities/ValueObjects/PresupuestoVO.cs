/*
 * Holds a quote's header, lines and discounts, creates discounts and builds the rows to show.
 * CrearDescuento adds each discount to Descuentos and, for a line discount, also to the line's own
 * Descuentos, tying the two through UniqueDescuento. The ObtenerDetallesYDescuentos methods later
 * find each line's discount by that Guid and put it right after the line as a negative
 * PresupuestoDetalleVO. General discounts, with idProducto 0, are listed apart by
 * ObtenerDetallesYDescuentosGenerales.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BaseLibrary;
using ElleVex.Modelo;

namespace ElleVex.Entities.ValueObjects
{
    /// <summary>
    /// Quote on screen with its lines and discounts. Lines and discounts work as on FacturaVO: a
    /// line discount is linked to its line by UniqueDescuento, a general one has idProducto 0.
    /// </summary>
    public class PresupuestoVO
    {
        public int Id { get; set; }
        public DateTime Fecha { get; set; }
        public string NroPresupuesto { get; set; }
        public bool Active { get; set; }
        public int idTipoPresupuesto { get; set; }
        public int? idCliente { get; set; }
        public string NombreCliente { get; set; }
        public Cliente Cliente { get; set; }
        public int? idFactura { get; set; }
        public Factura Factura { get; set; }
        public int idUsuarioVenta { get; set; }
        public decimal subtotal { get; set; }
        public decimal total { get; set; }
        public decimal importeIva { get; set; }
        public decimal importeIva105 { get; set; }
        public List<PresupuestoDetalleVO> Detalles { get; set; }
        public List<DescuentoVO> Descuentos { get; set; }

        /// <summary>
        /// A type A quote, whose prices are stored without VAT.
        /// </summary>
        public bool EsPresupuestoResponsable()
        {
            // GetHashCode on an enum value returns its underlying integer, so this compares the
            // stored type id with the numeric value of TipoFacturaEnum.A.
            return idTipoPresupuesto == TipoFacturaEnum.A.GetHashCode();
        }

        /// <summary>
        /// A line discount when a line with a product is given, otherwise a general one: the
        /// fixed value, or a percentage of the subtotal on A and of the total elsewhere.
        /// </summary>
        public DescuentoVO CrearDescuento(PresupuestoVO presupuesto, TipoDescuentoEnum tipoDescuento,
            decimal valorDescuento, PresupuestoDetalleVO producto, int idUsuario)
        {
            // The new Guid is what later ties this discount to its line and lets ObtenerDescuento
            // find it; codigoProd reads producto.Producto, so a line passed in must carry its
            // Producto.
            var d = new DescuentoVO
                {
                    UniqueDescuento = Guid.NewGuid(),
                    Tipo = tipoDescuento,
                    idTipoDescuento = (int)tipoDescuento,
                    valor = valorDescuento,
                    idUsuario = idUsuario,
                    codigoProd = producto != null ? producto.Producto.codigo : ""
                };
            // Example: a 10 percent discount on product X1 gives "DTO. 10.00 % PROD X1", with the
            // number format of the current culture; a general discount leaves a trailing space
            // after the value.
            d.descuento = String.Format("DTO. {0} {1}",
                tipoDescuento == TipoDescuentoEnum.Monto
                    ? valorDescuento.ToString("C2")
                    : String.Format("{0} %", valorDescuento.ToString("N2")),
                producto != null ? String.Format("PROD {0}", d.codigoProd) : string.Empty);
            // A line with idProducto 0 or less falls through to the general cases, so its label
            // still says PROD but it is not linked to the line.
            if (producto != null && producto.idProducto > 0)
            {
                CrearDescuentoProducto(d, producto, tipoDescuento);
            }
            else if (tipoDescuento == TipoDescuentoEnum.Monto)
            {
                // An amount discount is taken as given, with no check against the quote's total.
                d.importe = d.valor;
            }
            else if (EsPresupuestoResponsable())
            {
                // Example: subtotal 1000 and valor 10 give importe 100, rounded by BaseUtil.Round.
                // The type is read from this instance while the amounts come from the presupuesto
                // passed in.
                d.importe = BaseUtil.Round(presupuesto.subtotal * d.valor / 100);
            }
            else
            {
                d.importe = BaseUtil.Round(presupuesto.total * d.valor / 100);
            }

            // Created on first use, so a quote loaded without discounts can still take one.
            if (presupuesto.Descuentos == null)
                presupuesto.Descuentos = new List<DescuentoVO>();
            presupuesto.Descuentos.Add(d);
            return d;
        }

        /// <summary>
        /// Links discount and line both ways. A line holds a single UniqueDescuento, so a second
        /// discount on the same line replaces the link and only the last one is found by
        /// ObtenerDescuento.
        /// </summary>
        private void CrearDescuentoProducto(DescuentoVO descuento, PresupuestoDetalleVO detalle, TipoDescuentoEnum tipoDescuento)
        {
            descuento.idProducto = detalle.idProducto;
            // The discount carries the product's rate, so its row has the same VAT as the line it
            // reduces.
            descuento.iva = detalle.Producto.GetIVA();
            descuento.codigoProd = detalle.Producto.codigo;
            detalle.UniqueDescuento = descuento.UniqueDescuento;
            if (detalle.Descuentos == null)
                detalle.Descuentos = new List<DescuentoVO>();
            detalle.Descuentos.Add(descuento);
            if (tipoDescuento == TipoDescuentoEnum.Monto)
            {
                descuento.importe = descuento.valor;
            }
            else if (descuento.valor == 100)
            {
                // A 100 percent discount takes totalConDtos as it is, skipping rounding, so the
                // line nets to exactly zero.
                descuento.importe = detalle.totalConDtos;
            }
            else
            {
                // Example: valor 15 on a totalConDtos of 200 gives importe 30; totalConDtos must
                // already hold the line's amount when the discount is created.
                descuento.importe = BaseUtil.Round(descuento.valor * detalle.totalConDtos / 100);
            }
        }

        /// <summary>
        /// Each line followed by its own discount as a negative line, with the line VAT worked
        /// out again on the discounted total.
        /// </summary>
        public List<PresupuestoDetalleVO> ObtenerDetallesYDescuentosA()
        {
            var ret = new List<PresupuestoDetalleVO>();
            if (Detalles != null)
            {
                // Each call writes total, totalConDtos and importeIva back onto the lines in
                // Detalles, not only onto the returned list.
                foreach (var d in Detalles)
                {
                    // VAT from full price times quantity, with Cache.IvaDefault when the product
                    // has no rate; a line without Producto keeps its importeIva.
                    if (d.Producto != null) d.importeIva = CalcularImporteIVA(d.Producto.GetIVA(), d.precio, d.cantidad);
                    ret.Add(d);
                    var desc = ObtenerDescuento(d.UniqueDescuento);
                    if (desc != null)
                    {
                        // total is set to subTotal first because ObtenerDescuentoComoDetalle
                        // computes a percentage discount from det.total.
                        d.total = d.subTotal;
                        var pd = ObtenerDescuentoComoDetalle(desc, d);
                        ret.Add(pd);
                        // Example: subTotal 200 with a 10 percent discount gives a row of -20 and
                        // totalConDtos 180; at 21 percent the VAT becomes 37.8, not rounded here.
                        // This step reads d.Producto, so a discounted line needs its Producto.
                        d.totalConDtos = d.subTotal - Math.Abs(pd.total);
                        d.importeIva = d.totalConDtos * (d.Producto.GetIVA().HasValue ? d.Producto.GetIVA().Value : Cache.IvaDefault) / 100;
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Same as the A version, except the VAT is not worked out again.
        /// </summary>
        public List<PresupuestoDetalleVO> ObtenerDetallesYDescuentosBC()
        {
            var ret = new List<PresupuestoDetalleVO>();
            if (Detalles != null)
            {
                foreach (var d in Detalles)
                {
                    ret.Add(d);
                    var desc = ObtenerDescuento(d.UniqueDescuento);
                    if (desc != null)
                    {
                        // Same order as in the A version: total reset, discount row built from it,
                        // then totalConDtos reduced by the row's amount.
                        d.total = d.subTotal;
                        var pd = ObtenerDescuentoComoDetalle(desc, d);
                        ret.Add(pd);
                        d.totalConDtos = d.subTotal - Math.Abs(pd.total);
                    }
                }
            }
            return ret;
        }

        public List<PresupuestoDetalleVO> ObtenerDetallesYDescuentosGenerales()
        {
            var ret = new List<PresupuestoDetalleVO>();
            if (Descuentos != null)
                foreach (var d in Descuentos.Where(d => d.idProducto == 0).OrderByDescending(d => d.Tipo))
                {
                    ret.Add(ObtenerDescuentoComoDetalle(d, null));
                }
            return ret;
        }

        private DescuentoVO ObtenerDescuento(Guid guid)
        {
            if (Descuentos == null) return null;
            // Guid.Empty is excluded so a line that never got a discount does not match a discount
            // whose Guid was never set.
            return Descuentos.Where(d => d.UniqueDescuento == guid && d.UniqueDescuento != Guid.Empty).FirstOrDefault();
        }

        private PresupuestoDetalleVO ObtenerDescuentoComoDetalle(DescuentoVO desc, PresupuestoDetalleVO det)
        {
            // Line discounts are recomputed from det.total each time the rows are built, so
            // importe follows the line's current total; general ones keep the importe set by
            // CrearDescuento.
            if (desc.idProducto > 0)
            {
                desc.importe = desc.Tipo == TipoDescuentoEnum.Monto
                    ? desc.valor
                    : BaseUtil.Round(det.total * desc.valor / 100);
            }
            var ret = new PresupuestoDetalleVO
            {
                nombreProducto = "DTO.",
                descripcion = "DTO." +
                String.Format(" {0} {1}", desc.Tipo == TipoDescuentoEnum.Monto
                    ? desc.valor.ToString("C2")
                    : String.Format("{0} %", desc.valor.ToString("N2")), desc.idProducto > 0 ? String.Format("PROD {0}", desc.codigoProd) : string.Empty),
                cantidad = 1,
                total = -1 * desc.importe,
                EsDescuento = true,
                UniqueDescuento = desc.UniqueDescuento,
                iva = desc.iva,
                Presupuesto = this
            };
            // The unit price is set to the same negative amount, matching the total at cantidad 1.
            ret.SetPrecio(-1 * desc.importe, 0);
            return ret;
        }

        private decimal CalcularImporteIVA(decimal? iva, decimal precio, decimal cantidad)
        {
            if (!iva.HasValue) iva = Cache.IvaDefault;
            // Example: precio 100, cantidad 2 and iva 21 give 42.00.
            return BaseUtil.Round(precio * cantidad * iva.Value / 100);
        }
    }
}
