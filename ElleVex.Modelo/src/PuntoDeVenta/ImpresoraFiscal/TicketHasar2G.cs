/*
 * Turns an invoice into the ticket model for second-generation Hasar printers. Unlike the
 * first-generation version, it starts from a final-consumer tique with placeholder customer data
 * and overwrites each customer field separately when the client has it. It also keeps the invoice
 * subtotal. The invoice letter chooses between A, C and B documents. Only A gets net item prices,
 * perceptions and the monotributo legend, and an A invoice without a client fiscal condition
 * throws.
 */
using System.Collections.Generic;
using System.Linq;
using ElleVex.Entities.ValueObjects;
using ElleVex.ImpresoraFiscal;
using ElleVex.Modelo.Entities.ValueObjects;
using hfl.argentina;

namespace PuntoDeVenta.ImpresoraFiscal
{
    /// <summary>
    /// Ticket for the second-generation (RG 3561) Hasar printers, sent through
    /// HasarImpresoraFiscalRG3561.
    /// </summary>
    public class TicketHasar2G : Ticket
    {
        public HasarImpresoraFiscalRG3561.TiposComprobante TipoDocFiscal { get; set; }

        public HasarImpresoraFiscalRG3561.TiposDeResponsabilidadesCliente TipoIVA { get; set; }

        public string NombreCliente { get; set; }

        public string DocumentoCliente { get; set; }

        public string DireccionCliente { get; set; }

        public string ResolucionAFIPMonotributo { get; set; }

        public bool EsFacturaResponsable { get; set; }

        public decimal Subtotal { get; set; }

        public List<FacturaDetalleVO> Recargos { get; set; }

        public Dictionary<PercepcionVO, decimal> Percepciones { get; set; }

        /// <summary>
        /// The invoice letter picks the document (A, B or C, invoice or credit note); anything that
        /// is no invoice goes as a tique. Without a client the buyer is a final consumer.
        /// </summary>
        public static TicketHasar2G GetTicketFromFactura(FacturaVO fvo)
        {
            TicketHasar2G ticket = new TicketHasar2G();
            ticket.Percepciones = new Dictionary<PercepcionVO, decimal>();
            ticket.Descuentos = fvo.Descuentos ?? new List<DescuentoVO>();
            ticket.Recargos = fvo.TieneRecargo ? fvo.RecargosFacturaDetalle.ToList() : new List<FacturaDetalleVO>();
            ticket.EsFacturaResponsable = fvo.EsFacturaResponsable();
            // Kept unchanged from the invoice; TicketHasar has no such field.
            ticket.Subtotal = fvo.subtotal;
            // Placeholders for non-invoices and for any field the client does not supply: final
            // consumer, tique, document "0" and address "S/D".
            ticket.TipoIVA = HasarImpresoraFiscalRG3561.TiposDeResponsabilidadesCliente.ConsumidorFinal;
            ticket.TipoDocFiscal = HasarImpresoraFiscalRG3561.TiposComprobante.Tique;
            ticket.NombreCliente = "Consumidor Final";
            ticket.DocumentoCliente = "0";
            ticket.DireccionCliente = "S/D";

            // Stays empty for non-invoices, which then get TipoPrecio.T and skip every letter A
            // rule.
            string letra = string.Empty;
            if (fvo.EsFactura)
            {
                // "NC" is removed so a credit note code compares as its letter; for example, "NCC"
                // gives "C".
                letra = fvo.TipoFactura.codigo.Replace("NC", "");
                switch (letra)
                {
                    case "A":
                        ticket.TipoDocFiscal = fvo.esNotaDeCredito ? HasarImpresoraFiscalRG3561.TiposComprobante.NotaDeCreditoA : HasarImpresoraFiscalRG3561.TiposComprobante.FacturaA;
                        break;
                    case "C":
                        ticket.TipoDocFiscal = fvo.esNotaDeCredito ? HasarImpresoraFiscalRG3561.TiposComprobante.NotaDeCreditoC : HasarImpresoraFiscalRG3561.TiposComprobante.FacturaC;
                        break;
                    // Every letter other than A and C, including B, maps to the B documents.
                    default:
                        ticket.TipoDocFiscal = fvo.esNotaDeCredito ? HasarImpresoraFiscalRG3561.TiposComprobante.NotaDeCreditoB : HasarImpresoraFiscalRG3561.TiposComprobante.FacturaB;
                        break;
                }

                if (fvo.Cliente != null)
                {
                    // A cuit of any other length leaves DocumentoCliente at "0", while name and
                    // address may still be set. No document type is recorded on this ticket.
                    if (!string.IsNullOrEmpty(fvo.Cliente.cuit) && (fvo.Cliente.cuit.Length == 8 || fvo.Cliente.cuit.Length == 11))
                        ticket.DocumentoCliente = fvo.Cliente.cuit;
                    if (!string.IsNullOrEmpty(fvo.Cliente.razonSocial))
                        ticket.NombreCliente = ReemplazarAcentos(fvo.Cliente.razonSocial);
                    if (!string.IsNullOrEmpty(fvo.Cliente.direccion))
                        ticket.DireccionCliente = ReemplazarAcentos(fvo.Cliente.direccion);
                    // The 40-character cut also runs over the placeholders, which are shorter and
                    // stay unchanged.
                    if (ticket.NombreCliente.Length > 40)
                        ticket.NombreCliente = ticket.NombreCliente.Substring(0, 40);
                    if (ticket.DireccionCliente.Length > 40)
                        ticket.DireccionCliente = ticket.DireccionCliente.Substring(0, 40);

                    if (fvo.Cliente.CondicionFiscal != null)
                    {
                        // Ids 1, 2 and 3 set ResponsableInscripto, Exento and
                        // ResponsableMonotributo; any other id stays ConsumidorFinal.
                        switch (fvo.Cliente.CondicionFiscal.id)
                        {
                            case 1:
                                ticket.TipoIVA = HasarImpresoraFiscalRG3561.TiposDeResponsabilidadesCliente.ResponsableInscripto;
                                break;
                            case 2:
                                ticket.TipoIVA = HasarImpresoraFiscalRG3561.TiposDeResponsabilidadesCliente.Exento;
                                break;
                            case 3:
                                ticket.TipoIVA = HasarImpresoraFiscalRG3561.TiposDeResponsabilidadesCliente.ResponsableMonotributo;
                                if (letra == "A")
                                    ticket.ResolucionAFIPMonotributo = "Receptor del comprobante - Responsable Monotributo";
                                break;
                        }
                    }
                }
                // Checked after the client block, so for a letter A invoice both a missing client
                // and a missing fiscal condition stop the build.
                if (letra == "A" && (fvo.Cliente == null || fvo.Cliente.CondicionFiscal == null))
                {
                    throw new System.ApplicationException("El cliente debe tener condición fiscal.");
                }

                // Perceptions need letter A, the IngresosBrutosVentas setting and a non-empty
                // invoice dictionary, which is assigned by reference.
                if (letra == "A" && ElleVex.Modelo.Cache.Configuraciones.IngresosBrutosVentas && fvo.Percepciones != null && fvo.Percepciones.Count > 0)
                {
                    ticket.Percepciones = fvo.Percepciones;
                }
            }

            ticket.Items = ObtenerItems(fvo, letra == "A" ? TipoPrecio.B : TipoPrecio.T);
            ticket.Pagos = ObtenerPagos(fvo);
            return ticket;
        }
    }
}
