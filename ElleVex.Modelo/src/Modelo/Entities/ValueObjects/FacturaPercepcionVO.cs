using System;
using ElleVex.Entities;

namespace ElleVex.Modelo.Entities.ValueObjects
{
    /// <summary>
    /// Value Object para devolver los datos de un Percepcion
    /// y de su factura relacionada
    /// </summary>
    public class FacturaPercepcionVO
    {
        /// <summary>
        /// Joins a perception with its purchase invoice and supplier, so one row carries both the
        /// tax amount and the invoice identity.
        /// </summary>
        public Int32 id { get; set; }
        public Int32 idPercepcion { get; set; }
        public Int32 idFacturaCompra { get; set; }
        public Int32 idProveedor { get; set; }
        public String numero { get; set; }
        public String razonSocial { get; set; }
        public String cuit { get; set; }
        public String nombre { get; set; }
        public Decimal monto { get; set; }
        public DateTime fecha { get; set; }
        public Int32 idTipoFactura { get; set; }
        public Int32 idFactura { get; set; }
    }
}
