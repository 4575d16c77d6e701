/*
 * Carries one payment line as settable data: type, amount, card, cheque and invoice references,
 * plus date-range and flag properties. Only two members compute anything: FechaFormateada formats
 * Fecha, and EsActivo mirrors PuedeEliminarPago, so neither can be set on its own.
 */
using System;

namespace ElleVex.Entities.ValueObjects
{
    public class PagoVO
    {
        public int Id
        {
            get;
            set;
        }
        public int IdPago
        {
            get;
            set;
        }
        public int IdTipoPago
        {
            get;
            set;
        }
        public string TipoPagoNombre
        {
            get;
            set;
        }
        public decimal Importe
        {
            get;
            set;
        }
        public int ItemPagoNumero
        {
            get;
            set;
        }
        public string NumeroComprobante
        {
            get;
            set;
        }
        public string NumeroLote
        {
            get;
            set;
        }
        public int? IdTarjeta
        {
            get;
            set;
        }
        public string NombreTarjeta
        {
            get;
            set;
        }
        public DateTime Fecha
        {
            get;
            set;
        }
        public bool? Recaudado
        {
            get;
            set;
        }
        /// <summary>
        /// A string, unlike the DateTime date fields, so no date formatting is applied to it.
        /// </summary>
        public string FechaRecaudo
        {
            get;
            set;
        }
        /// <summary>
        /// Recomputed on each read from Fecha using the current culture's short date pattern; the
        /// empty private setter discards any assignment.
        /// </summary>
        public string FechaFormateada
        {
            get { return this.Fecha.ToShortDateString(); }
            private set { }
        }
        public DateTime FechaDesde
        {
            get;
            set;
        }
        public DateTime FechaHasta
        {
            get;
            set;
        }
        public bool PuedeSeleccionarPago
        {
            get;
            set;
        }
        /// <summary>
        /// Recargo and CantidadCuotas are nullable, so null marks an unset value rather than zero.
        /// </summary>
        public decimal? Recargo
        {
            get;
            set;
        }
        public int? CantidadCuotas
        {
            get;
            set;
        }
        public bool EsSenia
        {
            get;
            set;
        }

        public string NroFactura
        {
            get;
            set;
        }

        /// <summary>
        /// Stored separately from Importe; nothing here links the two.
        /// </summary>
        public decimal ImporteOriginal
        {
            get;
            set;
        }

        public bool PuedeEliminarPago { get; set; }

        public string EliminarDescripcion { get; set; }

        /// <summary>
        /// Read-only alias of PuedeEliminarPago, so changing that flag changes this value too.
        /// </summary>
        public bool EsActivo
        {
            get
            {
                return this.PuedeEliminarPago;
            }
        }

        public string CuotasAgrupadas
        {
            get;
            set;
        }

        public bool BuscarNumeroLoteORComprobante
        {
            get;
            set;
        }

        public bool EsDTOPorNC
        {
            get;
            set;
        }

        public string EmisorEndosante { get; set; }

        public DateTime? FechaEmision { get; set; }
        public DateTime? FechaVencimiento { get; set; }
        public int? IdBanco { get; set; }
        public int? IdCheque { get; set; }

        /// <summary>
        /// These lower-case members are separate from Fecha, IdPago and NroFactura; nothing here
        /// copies values between them, so fecha and Fecha can differ.
        /// </summary>
        public int idTipoFactura { get; set; }
        public string numero { get; set; }
        public DateTime fecha { get; set; }
        public string cuit { get; set; }
        public int idFactura { get; set; }
    }
}
