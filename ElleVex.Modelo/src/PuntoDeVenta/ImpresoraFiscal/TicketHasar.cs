/*
 * Turns an invoice into the ticket model for first-generation Hasar printers. It picks the fiscal
 * document type and the buyer's IVA class from the invoice letter and the client, fills in
 * customer data, and then reuses the base class for items and payments. Only letter A tickets get
 * net prices, perceptions and the monotributo legend. A letter A invoice whose client has no
 * fiscal condition stops the build with an exception.
 */
using System.Collections.Generic;
using System.Linq;
using ElleVex.Entities.ValueObjects;
using ElleVex.ImpresoraFiscal;
using ElleVex.Modelo.Entities.ValueObjects;

namespace PuntoDeVenta.ImpresoraFiscal
{
    /// <summary>
    /// Ticket for the first-generation Hasar printers, sent through HasarTicket.
    /// </summary>
    public class TicketHasar : Ticket
    {
        public TipoDocFiscalHasar TipoDocFiscal { get; set; }

        public TipoIVAHasar TipoIVA { get; set; }

        public string NombreCliente { get; set; }

        public string DocumentoCliente { get; set; }

        /// <summary>Hasar document type code: "C" for a CUIT, "2" for a DNI.</summary>
        public string TipoDocumento { get; set; }

        public string DireccionCliente { get; set; }

        public string ResolucionAFIPMonotributo { get; set; }

        /// <summary>Number of the invoice that a credit note refers to.</summary>
        public string ComprobanteOriginal { get; set; }

        public bool EsFacturaResponsable { get; set; }

        public List<FacturaDetalleVO> Recargos { get; set; }

        public Dictionary<PercepcionVO, decimal> Percepciones { get; set; }

        /// <summary>
        /// Letter A invoices go as A (credit notes R), B and C as B (credit notes S), anything that
        /// is no invoice as T. Customer data is set only for an identified client.
        /// </summary>
        public static TicketHasar GetTicketFromFactura(FacturaVO fvo)
        {
            TicketHasar ticket = new TicketHasar();
            // Never null; it is replaced below only for letter A.
            ticket.Percepciones = new Dictionary<PercepcionVO, decimal>();
            ticket.Descuentos = fvo.Descuentos ?? new List<DescuentoVO>();
            ticket.Recargos = fvo.TieneRecargo ? fvo.RecargosFacturaDetalle.ToList() : new List<FacturaDetalleVO>();
            ticket.EsFacturaResponsable = fvo.EsFacturaResponsable();
            ticket.ComprobanteOriginal = fvo.ComprobanteOriginalImpresoraFiscal;
            // Defaults for anything that is not an invoice: document T and IVA class B, with no
            // customer data.
            ticket.TipoDocFiscal = TipoDocFiscalHasar.T;
            ticket.TipoIVA = TipoIVAHasar.B;

            bool esA = false;
            if (fvo.EsFactura)
            {
                // Removing "NC" makes a credit note code read as its letter; for example, "NCA"
                // becomes "A". The credit note itself is told apart by esNotaDeCredito.
                esA = fvo.TipoFactura.codigo.Replace("NC", "") == "A";
                if (esA)
                    ticket.TipoDocFiscal = fvo.esNotaDeCredito ? TipoDocFiscalHasar.R : TipoDocFiscalHasar.A;
                else
                    ticket.TipoDocFiscal = fvo.esNotaDeCredito ? TipoDocFiscalHasar.S : TipoDocFiscalHasar.B;

                // Only an 8- or 11-character cuit identifies the client: 11 gives document type
                // "C" and 8 gives "2". Any other length leaves all four customer fields null, even
                // when the client exists.
                if (fvo.Cliente != null && !string.IsNullOrEmpty(fvo.Cliente.cuit) && (fvo.Cliente.cuit.Length == 8 || fvo.Cliente.cuit.Length == 11))
                {
                    ticket.DocumentoCliente = fvo.Cliente.cuit;
                    ticket.TipoDocumento = fvo.Cliente.cuit.Length == 11 ? "C" : "2";
                    ticket.NombreCliente = string.IsNullOrEmpty(fvo.Cliente.razonSocial) ? "Consumidor Final" : ReemplazarAcentos(fvo.Cliente.razonSocial);
                    ticket.DireccionCliente = string.IsNullOrEmpty(fvo.Cliente.direccion) ? "S/D" : ReemplazarAcentos(fvo.Cliente.direccion);
                    // Name and address are cut to their first 40 characters after the fallbacks
                    // are applied.
                    if (ticket.NombreCliente.Length > 40)
                        ticket.NombreCliente = ticket.NombreCliente.Substring(0, 40);
                    if (ticket.DireccionCliente.Length > 40)
                        ticket.DireccionCliente = ticket.DireccionCliente.Substring(0, 40);
                }

                if (fvo.Cliente != null && fvo.Cliente.CondicionFiscal != null)
                {
                    // Ids 1, 2 and 3 set I, E and M; any other id keeps class B.
                    switch (fvo.Cliente.CondicionFiscal.id)
                    {
                        case 1:
                            ticket.TipoIVA = TipoIVAHasar.I;
                            break;
                        case 2:
                            ticket.TipoIVA = TipoIVAHasar.E;
                            break;
                        case 3:
                            ticket.TipoIVA = TipoIVAHasar.M;
                            if (esA)
                                ticket.ResolucionAFIPMonotributo = "Receptor del comprobante - Responsable Monotributo";
                            break;
                    }
                }
                else if (esA)
                {
                    // Also reached when there is no client at all, since the else branch covers a
                    // null client.
                    throw new System.ApplicationException("El cliente debe tener condición fiscal.");
                }

                if (esA && ElleVex.Modelo.Cache.Configuraciones.IngresosBrutosVentas && fvo.Percepciones != null && fvo.Percepciones.Count > 0)
                {
                    // The invoice's own dictionary is assigned, not a copy.
                    ticket.Percepciones = fvo.Percepciones;
                }
            }

            // Non-invoices always get TipoPrecio.T, because esA stays false for them.
            ticket.Items = ObtenerItems(fvo, esA ? TipoPrecio.B : TipoPrecio.T);
            ticket.Pagos = ObtenerPagos(fvo);
            return ticket;
        }
    }
}
