/*
 * Builds the printer-independent part of a fiscal ticket from an invoice: the item lines and the
 * payment lines. The printer-specific subclasses call these methods from their own
 * GetTicketFromFactura after choosing the document letter. Items keep the invoice's line order
 * without surcharge lines, and payments are collapsed to at most one line per kind.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ElleVex.Entities;
using ElleVex.Entities.ValueObjects;
using ElleVex.ImpresoraFiscal;

namespace PuntoDeVenta.ImpresoraFiscal
{
    /// <summary>
    /// What every fiscal printer ticket carries: items, payments and discounts, built from an
    /// invoice by each printer's GetTicketFromFactura.
    /// </summary>
    public class Ticket
    {
        public List<ItemTicket> Items { get; set; }

        public List<Pago> Pagos { get; set; }

        public List<DescuentoVO> Descuentos { get; set; }

        public static string ReemplazarAcentos(string texto)
        {
            return ItemTicket.ReemplazarAcentos(texto);
        }

        /// <summary>
        /// One item per invoice line except surcharges. On responsable (A) invoices the price goes
        /// without IVA (TipoPrecio.B), and a deposit price, which includes IVA, has it taken out.
        /// </summary>
        protected static List<ItemTicket> ObtenerItems(FacturaVO fvo, TipoPrecio tipoPrecio)
        {
            double ivaItemDefault = Convert.ToDouble(ElleVex.Modelo.Cache.IvaDefault);
            var items = new List<ItemTicket>();
            // Lines named "Recargo" are left out here; the subclasses take surcharges from
            // RecargosFacturaDetalle instead.
            foreach (FacturaDetalleVO detalle in fvo.Detalles.Where(d => d.nombreProducto != "Recargo"))
            {
                // The IVA rate is chosen in this order: the line's own rate, then 0 for a line
                // without a product on an invoice with a surcharge, then the cached default.
                double iva = ivaItemDefault;
                if (detalle.iva != null)
                {
                    iva = Convert.ToDouble(detalle.iva.Value);
                }
                else if (detalle.Producto == null && fvo.TieneRecargo)
                {
                    iva = 0;
                }

                double monto = (double)detalle.precio;
                // A deposit price replaces the list price. Example: precioSenia 121 with iva 21 on
                // a TipoPrecio.B ticket gives 121 / 1.21 = 100.0000. On TipoPrecio.T, or when the
                // line has no rate, 121 goes as it is.
                if (detalle.precioSenia > 0)
                {
                    monto = tipoPrecio == TipoPrecio.B && detalle.iva != null
                        ? (double)Math.Round(detalle.precioSenia / (1 + detalle.iva.Value / 100), 4)
                        : (double)detalle.precioSenia;
                }

                items.Add(new ItemTicket()
                {
                    codigo = detalle.nombreProducto,
                    Cantidad = (double)detalle.cantidad,
                    Descripcion20 = detalle.descripcion,
                    Iva = iva,
                    Monto = monto,
                    NroBultos = 1,
                    Operacion = detalle.EsDescuento ? OperacionItem.m : OperacionItem.M,
                    ImpuestosInternos = detalle.conceptoNoGravado,
                    TipoPrecio = tipoPrecio,
                    UniqueDescuento = detalle.UniqueDescuento
                });
            }
            return items;
        }

        /// <summary>
        /// Payments grouped by kind; cash is what the other kinds leave of the total.
        /// </summary>
        protected static List<Pago> ObtenerPagos(FacturaVO fvo)
        {
            var pagos = new List<Pago>();
            // GetHashCode on an enum returns its underlying value, so each sum matches payments by
            // the enum's number. A kind with no payments sums to 0 and adds no line.
            decimal pagoCtaCte = fvo.Pagos.Where(p => p.IdTipoPago == TipoPagoEnum.CtaCte.GetHashCode()).Sum(p => p.Importe);
            decimal pagoCredito = fvo.Pagos.Where(p => p.IdTipoPago == TipoPagoEnum.Credito.GetHashCode()).Sum(p => p.Importe);
            decimal pagoDebito = fvo.Pagos.Where(p => p.IdTipoPago == TipoPagoEnum.Debito.GetHashCode()).Sum(p => p.Importe);

            if (pagoCtaCte > 0) { pagos.Add(new Pago() { IdTipoPago = 5, Descripcion = "Cta Cte", Monto = pagoCtaCte, Operacion = OperacionPago.T }); }
            if (pagoCredito > 0) { pagos.Add(new Pago() { IdTipoPago = 3, Descripcion = "Tarjeta de crédito", Monto = pagoCredito, Operacion = OperacionPago.T }); }
            if (pagoDebito > 0) { pagos.Add(new Pago() { IdTipoPago = 2, Descripcion = "Tarjeta de débito", Monto = pagoDebito, Operacion = OperacionPago.T }); }

            // Cash is what is left of the total, so a payment of any other kind ends up inside it.
            // Example: a total of 1000 with 300 on credit and 200 on Cta Cte leaves 500 cash. If
            // the other kinds reach the total, no cash line is added.
            decimal pagoEfectivo = fvo.total - pagoCredito - pagoDebito - pagoCtaCte;
            if (pagoEfectivo > 0) { pagos.Add(new Pago() { IdTipoPago = 1, Descripcion = "Efectivo", Monto = pagoEfectivo, Operacion = OperacionPago.T }); }
            return pagos;
        }
    }
}
