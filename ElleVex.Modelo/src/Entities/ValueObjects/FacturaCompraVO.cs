/*
 * Holds data only, with no logic: the invoice header, its supplier, amounts and tax figures, plus
 * two lists that stay null until the code filling it assigns them.
 */
using System;
using System.Collections.Generic;
using ElleVex.Modelo.Entities.ValueObjects;

namespace ElleVex.Entities.ValueObjects
{
    /// <summary>
    /// Purchase invoice as typed, imported or received from a branch, with its lines; also the
    /// rows of the purchase reports.
    /// </summary>
    public class FacturaCompraVO
    {
        public int Id { get; set; }
        public string NumeroFactura { get; set; }
        public DateTime? FechaCompra { get; set; }
        public int idProveedor { get; set; }
        /// <summary>
        /// Both idProveedor and Proveedor name the supplier; provSucId names it by the id another
        /// branch uses.
        /// </summary>
        public Proveedor Proveedor { get; set; }
        public string provSucId { get; set; }
        public string ProveedorNombre { get; set; }
        public string RazonSocial { get; set; }
        /// <summary>
        /// The type comes as an entity, an id and a text; none is derived from another here.
        /// </summary>
        public TipoFactura TipoFactura { get; set; }
        public int IdTipoFactura { get; set; }
        public string tipo { get; set; }
        public int IdTipoPago { get; set; }
        public decimal Total { get; set; }
        public decimal Descuento { get; set; }
        public decimal IVA { get; set; }
        public decimal ImporteIVA { get; set; }
        public decimal OtrosImpuestos { get; set; }
        public string facCSucId { get; set; }
        public List<IngresoProductoVO> Productos { get; set; }
        public List<FacturaPercepcionVO> Percepciones { get; set; }
        public string XmlSucursales { get; set; }
    }
}
