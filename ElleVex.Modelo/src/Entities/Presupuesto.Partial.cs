/*
 * Turns an invoice value object into a new, unsaved Presupuesto graph: header totals, header-level
 * discounts, and line items, each with its own discounts. Related records such as invoice type,
 * client, source invoice, product and discount type are linked only by EntityKey, so nothing is
 * loaded from the database during the translation.
 */
using System.Linq;
using ElleVex.Entities.ValueObjects;
using System.Data;

namespace ElleVex.Entities
{
    public partial class Presupuesto
    {

        /// <summary>
        /// Reads only from facturaVo and returns a detached Presupuesto with id left at 0. Null
        /// Descuentos or Detalles give empty collections rather than an exception. Note the
        /// crosswise mapping: ImporteIVA2 goes to importeIva and ImporteIVA1 goes to importeIva105.
        /// </summary>
        public static Presupuesto Traducir(FacturaVO facturaVo)
        {
            var p = new Presupuesto
            {
                Active = true,
                subtotal = facturaVo.subtotal,
                total = facturaVo.total,
                idUsuarioVenta = facturaVo.idUsuarioVendedor,
              
                Fecha = facturaVo.fecha,
                importeIva = facturaVo.ImporteIVA2,
                importeIva105 = facturaVo.ImporteIVA1,
                NroPresupuesto = facturaVo.numero
            };

            // Setting EntityKey on the reference fills in the foreign key without fetching the
            // TipoFactura. The qualified set name must match the entity container used when
            // saving.
            p.TipoFacturaReference.EntityKey = new EntityKey("PuntoDeVentaEntities.TipoFactura", "id", facturaVo.idTipoFactura);
            if (facturaVo.Cliente != null)
                p.ClienteReference.EntityKey = new EntityKey("PuntoDeVentaEntities.Cliente", "id", facturaVo.Cliente.id);
            // An id of 0 or below means there is no source invoice, and FacturaReference is left
            // unset.
            if (facturaVo.idPresupuestoFactura > 0)
                p.FacturaReference.EntityKey = new EntityKey("PuntoDeVentaEntities.Factura", "id", facturaVo.idPresupuestoFactura);

            // Empty collections are assigned through the setters, which pass them to
            // InitializeRelatedCollection before anything is added.
            p.PresupuestoDescuento = new System.Data.Objects.DataClasses.EntityCollection<PresupuestoDescuento>();
            p.PresupuestoDetalle = new System.Data.Objects.DataClasses.EntityCollection<PresupuestoDetalle>();

            if (facturaVo.Descuentos != null)
            {
                // Only discounts with idProducto 0 become header discounts. For example, of three
                // discounts with idProducto 0, 0 and 7, two are added here and the third is
                // skipped at this level.
                foreach (var d in facturaVo.Descuentos.Where(d=> d.idProducto==0))
                {
                    var d2 = new PresupuestoDescuento
                    {
                        descuento = d.descuento,
                        idUsuario = d.idUsuario,
                        valor = d.valor,
                        importe = d.importe
                    };
                    d2.TipoDescuentoReference.EntityKey = new EntityKey("PuntoDeVentaEntities.TipoDescuento", "id", d.idTipoDescuento);
                    p.PresupuestoDescuento.Add(d2);
                }
            }

            if (facturaVo.Detalles != null)
            {
                foreach(var d in facturaVo.Detalles)
                {
                    var d2 = new PresupuestoDetalle
                    {
                        cantidad = d.cantidad,
                        descripcion = d.descripcion,
                        fueSugerido = d.fueSugerido,
                        nombreProducto = d.nombreProducto,
                        precio = d.precio,
                        total = d.total,
                        iva = d.Producto == null ? 0 : d.Producto.iva, 
                        importeIva = d.importeIva 
                        
                    };
                    if (d.Producto != null)
                        d2.ProductoReference.EntityKey = new EntityKey("PuntoDeVentaEntities.Producto", "id", d.Producto.id);
                   
                    if (d.Descuentos != null)
                    {
                        // Each line's own discounts go into that detail's PresupuestoDescuento
                        // collection, not into p.PresupuestoDescuento.
                        foreach (var dt in d.Descuentos)
                        {
                            var dt2 = new PresupuestoDescuento
                            {
                                descuento = dt.descuento,
                                idUsuario = dt.idUsuario,
                                valor = dt.valor,
                                importe = dt.importe
                            };
                            dt2.TipoDescuentoReference.EntityKey = new EntityKey("PuntoDeVentaEntities.TipoDescuento", "id", dt.idTipoDescuento);
                            d2.PresupuestoDescuento.Add(dt2);
                        }
                    }

                    p.PresupuestoDetalle.Add(d2);
                }
            }
            return p;
        }
    }
}
