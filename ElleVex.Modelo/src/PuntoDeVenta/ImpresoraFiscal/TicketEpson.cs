/*
 * Turns a FacturaVO into a TicketEpson for the fiscal printer. GetTicketFromFactura is the entry
 * point: for invoices it fills buyer data and the document letter, it converts each detail into an
 * ItemTicket, and then it adds discounts, surcharges and payments. The segudaGenracion flag
 * decides whether discounts and surcharges travel as items and a discount list or as payment
 * lines. The private static helpers map configuration codes and fiscal-condition ids to enums and
 * build blank header and trailer blocks. Text properties cut their values to printer widths on
 * read, and the 2G methods translate stored values for callers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ElleVex.Entities.ValueObjects;
using ElleVex.Modelo;

using ElleVex.Modelo.Entities.ValueObjects;
using ElleVex.Entities;
using ElleVex.ImpresoraFiscal;

namespace PuntoDeVenta.ImpresoraFiscal
{
    public class TicketEpson : Ticket
    {
        /// <summary>
        /// Backing fields for the buyer and free-text lines. Each is read through a getter that
        /// passes null through and shortens values longer than 40 characters, or 11 for the
        /// document number.
        /// </summary>
        private string _nombreCompradorL1;
        private string _nombreCompradorL2;
        private string _numDocComprador;
        private string _domicilioCompradorL1;
        private string _domicilioCompradorL2;
        private string _domicilioCompradorL3;
        private string _textovariableL1;
        private string _textovariableL2;

        #region Propiedades
        /// <summary>
        /// Detalla el carácter del comprobante a registrar, 
        /// éste dato se obtiene al consultar el estado 
        /// del controlador fiscal 
        /// </summary>
        public TipoDocFiscalEpson TipoDocFiscal { get; set; }
        /// <summary>
        /// Detalla el carácter del comprobante a registrar, 
        /// éste dato conjuntamente con la propiedad 
        /// TipoDocFiscal, se obtienen al consultar el estado
        /// del controlador fiscal 
        /// </summary>
        public TipoSalidaImpresora TipoSalidaImpresora { get; set; }
        /// <summary>
        /// Detalla la letra de discriminación del documento 
        /// fiscal a registrar. El valor de esta variable 
        /// dependerá de lo establecido en el estado del 
        /// controlador fiscal (TipoDocFiscal) 
        /// </summary>
        public TipoLetraDocFiscalEpson LetraDocFiscal { get; set; }
        /// <summary>
        /// Indica la cantidad de copias para comprobantes 
        /// NO fiscales homologados. Si el valor se 
        /// establece 1, imprime un comprobante FACTURA "B",
        /// si el valor se establece en 2 imprime dos 
        /// comprobantes con la frase (duplicado en la 
        /// segunda copia). El rango de cantidad de copias
        /// es de 1 a 5 
        /// </summary>
        public string CantidadCopias { get; set; }
        /// <summary>
        /// Indica el tipo de formulario o comprovante 
        /// a registrar. El valor de esta variable se 
        /// obtiene de la consulta de estado del 
        /// controlador fiscal 
        /// </summary>
        public TipoFormularioEpson TipoFormulario { get; set; }
        /// <summary>
        /// Detalla la cantidad de caracteres de la 
        /// descripcion de una línea de detalle de un 
        /// comprobante fiscal. La cantidad máxima de 
        /// caracteres posibles de imprimir es 20. <p /> 
        /// Ej: Se desea imprimir una lìnea de detalle 
        /// con un máximo de caracteres posibles entonces
        /// el valor de esta variable debe ser 20 
        /// </summary>
        public string TamañoCaracteres { get; set; }

        /// <summary>
        /// Filled from the FacturaTipoIva configuration code through ObtenerTipoIva, so an unknown
        /// code becomes I.
        /// </summary>
        public TipoIVAEpson TipoIvaEmisor { get; set; }

        /// <summary>
        /// Set by GetTicketFromFactura from the client's fiscal condition, or to F when a B or C
        /// document has no client condition.
        /// </summary>
        public TipoIVAEpson TipoIvaComprador { get; set; }

        /// <summary>
        /// Chooses a document code string from three inputs. A tipoDocCliente of 0 ignores the
        /// letter and gives "110" for M and "83" otherwise. Any other value branches on M versus
        /// other types and then on letter A, B or C, and a letter outside those falls through to
        /// "950". Example: tipoDocCliente 5 with type T and letter B gives "82", and the same with
        /// type M gives "113". GetTicketFromFactura sets M for credit notes and T otherwise.
        /// </summary>
        public string GetTipoDocFiscal2G(int tipoDocCliente, TipoDocFiscalEpson tipoDoc, TipoLetraDocFiscalEpson letra)
        {
            if (tipoDocCliente == 0)
            {

                if (tipoDoc == TipoDocFiscalEpson.M) { return "110"; }

                else { return "83"; }

            }

            if (tipoDoc == TipoDocFiscalEpson.M)
            {
                if (letra == TipoLetraDocFiscalEpson.A)
                {
                    return "112";
                }
                else if (letra == TipoLetraDocFiscalEpson.B)
                {
                    return "113";
                }
                else if (letra == TipoLetraDocFiscalEpson.C)
                {
                    return "114";
                }
            }
                
            else
            {
                if (letra == TipoLetraDocFiscalEpson.A)
                {
                    return "81";
                }
                else if (letra == TipoLetraDocFiscalEpson.B)
                {
                    return "82";
                }
                else if (letra == TipoLetraDocFiscalEpson.C)
                {
                    return "111";
                }
            }
            return "950";
        }

        /// <summary>
        /// Maps the stored IVA letter to the 2G enum; R, N, S and any other value fall to
        /// NoCategorizado.
        /// </summary>
        public TipoIVAEpson2G GetTipoIvaComprador2G(TipoIVAEpson iva)
        {
            switch (iva)
            {
                case TipoIVAEpson.I:
                    return TipoIVAEpson2G.ResponsableInscripto;
                case TipoIVAEpson.M:
                    return TipoIVAEpson2G.Monotributista;
                case TipoIVAEpson.F:
                    return TipoIVAEpson2G.ConsumidorFinal;
                case TipoIVAEpson.E:
                    return TipoIVAEpson2G.Exento;
                default:
                    return TipoIVAEpson2G.NoCategorizado;
            }
        }

        public string NombreCompradorL1
        {
            get
            {
                if (_nombreCompradorL1 == null || _nombreCompradorL1.Length <= 40)
                {
                    return _nombreCompradorL1;
                }

                return _nombreCompradorL1.Substring(0, 39);

            }
            set
            {
                _nombreCompradorL1 = value;
            }
        }


        public string NombreCompradorL2
        {
            get
            {
                if (_nombreCompradorL2 == null || _nombreCompradorL2.Length <= 40)
                {
                    return _nombreCompradorL2;
                }

                return _nombreCompradorL2.Substring(0, 39);

            }
            set
            {
                _nombreCompradorL2 = value;
            }
        }

        public TipoDocumentoEpson TipoDocComprador { get; set; }

        public string NumDocComprador
        {
            get
            {
                // Document numbers are limited to 11 characters, the longest tax-id length
                // GetTicketFromFactura accepts; longer values are shortened on read.
                if (_numDocComprador == null || _numDocComprador.Length <= 11)
                {
                    return _numDocComprador;
                }

                return _numDocComprador.Substring(0, 10);

            }
            set
            {
                _numDocComprador = value;
            }
        }

        public string DomicilioCompradorL1
        {
            get
            {
                // IsNullOrEmpty has the same effect here as the plain null checks in the other
                // getters, since an empty string also fits within 40.
                if (string.IsNullOrEmpty(_domicilioCompradorL1) || _domicilioCompradorL1.Length <= 40)
                {
                    return _domicilioCompradorL1;
                }

                return _domicilioCompradorL1.Substring(0, 39);

            }
            set
            {
                _domicilioCompradorL1 = value;
            }
        }

        public string DomicilioCompradorL2
        {
            get
            {
                if (_domicilioCompradorL2 == null || _domicilioCompradorL2.Length <= 40)
                {
                    return _domicilioCompradorL2;
                }

                return _domicilioCompradorL2.Substring(0, 39);

            }
            set
            {
                _domicilioCompradorL2 = value;
            }
        }

        public string DomicilioCompradorL3
        {
            get
            {
                if (_domicilioCompradorL3 == null || _domicilioCompradorL3.Length <= 40)
                {
                    return _domicilioCompradorL3;
                }

                return _domicilioCompradorL3.Substring(0, 39);

            }
            set
            {
                _domicilioCompradorL3 = value;
            }
        }

        public string TextovariableL1
        {
            get
            {
                if (_textovariableL1 == null || _textovariableL1.Length <= 40)
                {
                    return _textovariableL1;
                }

                return _textovariableL1.Substring(0, 39);

            }
            set
            {
                _textovariableL1 = value;
            }
        }

        public string TextovariableL2
        {
            get
            {
                if (_textovariableL2 == null || _textovariableL2.Length <= 40)
                {
                    return _textovariableL2;
                }

                return _textovariableL2.Substring(0, 39);

            }
            set
            {
                _textovariableL2 = value;
            }
        }


        /// <summary>
        /// Encabezado and Cola are set only on the invoice path; for a plain ticket they stay null.
        /// </summary>
        public TicketEncabezado Encabezado { get; set; }

        public TicketCola Cola { get; set; }

        /// <summary>
        /// Starts as an empty dictionary and is replaced by the invoice's perceptions only for
        /// letter A with IngresosBrutosVentas enabled.
        /// </summary>
        public Dictionary<PercepcionVO, Decimal> Percepciones { get; set; }
        #endregion

        #region Métodos
        /// <summary>
        /// Builds the ticket in three stages: buyer and item data, then discounts and surcharges,
        /// then payments. When segudaGenracion is true, discounts go to Descuentos, surcharges
        /// become Recargo items and payments are copied one by one. Otherwise discounts and
        /// surcharges become D and R payments, and payments are grouped by type. Throws
        /// ApplicationException for an A document whose client or client fiscal condition is
        /// missing.
        /// </summary>
        public static TicketEpson GetTicketFromFactura(FacturaVO fvo, bool segudaGenracion = false)
        {
            TicketEpson ticket = new TicketEpson();
            ticket.Percepciones = new Dictionary<PercepcionVO, decimal>();

            // Shared by all item loops and carried between details. A detail with no usable rate,
            // on an invoice with no surcharge, keeps the rate of the previous detail, or this
            // cache default if it is the first.
            double ivaItemDefault = Convert.ToDouble(ElleVex.Modelo.Cache.IvaDefault);

            // The three lists start empty so later stages can add to them without null checks.
            ticket.Items = new List<ItemTicket>();
            ticket.Pagos = new List<Pago>();
            ticket.Descuentos = new List<DescuentoVO>();

            if (fvo.EsFactura == true)
            {
                // Fallback buyer data for invoices without a client or with missing client fields.
                string nroDoc = "20000000001";
                string nombre1 = "Consumidor Final";
                string domicilio1 = "S/D";
                if (fvo.Cliente != null)
                {
                    if (!string.IsNullOrEmpty(fvo.Cliente.cuit))
                    {
                        // Only 8- or 11-character tax ids replace the fallback number; any other
                        // length keeps it.
                        if ((fvo.Cliente.cuit.Length == 8) || (fvo.Cliente.cuit.Length == 11))
                        {
                            nroDoc = fvo.Cliente.cuit;
                        }
                    }
                    if (!string.IsNullOrEmpty(fvo.Cliente.razonSocial))
                    {
                        nombre1 = Ticket.ReemplazarAcentos(fvo.Cliente.razonSocial);
                    }
                    if (!string.IsNullOrEmpty(fvo.Cliente.direccion))
                    {
                        domicilio1 = Ticket.ReemplazarAcentos(fvo.Cliente.direccion);
                    }
                }

                // Cut to 40 here, so the value passes the 40-character getter limit unchanged.
                if (nombre1.Length > 40)
                {
                    nombre1 = nombre1.Substring(0, 40);
                }

                if (domicilio1.Length > 40)
                {
                    domicilio1 = domicilio1.Substring(0, 40);
                }


                // Header and trailer lines are filled with single spaces by the helpers at the end
                // of the class.
                ticket.Encabezado = ObtenerTicketEncabezado();
                ticket.Cola = ObtenerTicketCola();

                ticket.CantidadCopias = ElleVex.Modelo.Cache.Configuraciones.FacturasCantidadCopias;
                // Credit notes use document type M, which GetTipoDocFiscal2G later branches on.
                ticket.TipoDocFiscal = fvo.esNotaDeCredito ? TipoDocFiscalEpson.M : TipoDocFiscalEpson.T;
                // The length decides the buyer document type: 11 digits selects CUIT, anything else,
                // which can only be 8 digits, selects DNI.
                ticket.TipoDocComprador = nroDoc.Length == 11 ? TipoDocumentoEpson.CUIT : TipoDocumentoEpson.DNI;
                ticket.TipoFormulario = TipoFormularioEpson.P;
                ticket.TamañoCaracteres = "17";
                ticket.TipoIvaEmisor = ObtenerTipoIva(ElleVex.Modelo.Cache.Configuraciones.FacturaTipoIva);
                ticket.TipoSalidaImpresora = ObtenerTipoSalidaImpresora(ElleVex.Modelo.Cache.Configuraciones.TipoSalidaImpresora);
                ticket.NumDocComprador = nroDoc;
                ticket.NombreCompradorL1 = nombre1;
                ticket.DomicilioCompradorL1 = domicilio1;
                ticket.NombreCompradorL2 = string.Empty;
                ticket.DomicilioCompradorL2 = string.Empty;
                ticket.DomicilioCompradorL3 = string.Empty;
                ticket.TextovariableL1 = string.Empty;
                ticket.TextovariableL2 = string.Empty;

                // Removing "NC" makes a credit note share its invoice's letter, so "NCB" becomes
                // "B". A letter other than A, B or C matches neither branch below, so no items are
                // added and LetraDocFiscal keeps its default.
                string letraFactura = fvo.TipoFactura.codigo.Replace("NC", "");

                if (letraFactura.Equals(TipoLetraDocFiscalEpson.B.ToString()) || (letraFactura.Equals(TipoLetraDocFiscalEpson.C.ToString())))
                {
                    ticket.LetraDocFiscal = letraFactura.Equals(TipoLetraDocFiscalEpson.B.ToString()) ? TipoLetraDocFiscalEpson.B : TipoLetraDocFiscalEpson.C;
                    ticket.TextovariableL1 = "-";
                    ticket.TextovariableL2 = "-";

                    if (fvo.Cliente != null && fvo.Cliente.CondicionFiscal != null)
                    {
                        ticket.TipoIvaComprador = GetTipoIVAEpson(fvo, fvo.Cliente.CondicionFiscal.id);
                        ticket.DomicilioCompradorL2 = fvo.Cliente.localidad != null ? Ticket.ReemplazarAcentos(fvo.Cliente.localidad) : string.Empty;
                        ticket.DomicilioCompradorL3 = fvo.Cliente.Provincia != null ? Ticket.ReemplazarAcentos(fvo.Cliente.Provincia.descripcion) : string.Empty;
                    }
                    else
                    {
                        ticket.TipoIvaComprador = TipoIVAEpson.F;
                    }


                    //items
                    foreach (FacturaDetalleVO detalle in fvo.Detalles.Where(d => d.nombreProducto != "Recargo"))
                    {
                        // A product line with a rate uses that rate, and a line without a product
                        // on an invoice with a surcharge uses 0. Anything else keeps the previous
                        // value: a 21% product followed by a product whose iva is null gives both
                        // items 21.
                        if (detalle.Producto != null && detalle.iva != null)
                        {
                            ivaItemDefault = Convert.ToDouble(detalle.iva.Value);
                        }
                        else
                            if (detalle.Producto == null && fvo.TieneRecargo)
                            {
                                ivaItemDefault = 0;
                            }

                        
                        // On B and C documents a positive precioSenia replaces precio as is, with
                        // no IVA removed.
                        double montoSinIvaItemDefault = (double)detalle.precio;

                        //El precio de la seña es precio entero, no es precio sin IVA
                        if (detalle.precioSenia > 0)
                        {
                            montoSinIvaItemDefault = (double)detalle.precioSenia;
                        }

                        //Tema articulo que se venden por kg
                        if (ElleVex.Modelo.Cache.Configuraciones.PesoBalanzaCodigoBarras)
                        {
                            if (detalle.Producto != null && detalle.Producto.gramos > 0)
                            {
                                montoSinIvaItemDefault = montoSinIvaItemDefault * 1000;
                                detalle.cantidad = detalle.cantidad / 1000;
                            }
                        }


                        // Discount details become M items and all others X. The Descripcion20
                        // setter strips accents, and conceptoNoGravado travels as
                        // ImpuestosInternos.
                        ticket.Items.Add(new ItemTicket()
                        {
                            Cantidad = (double)detalle.cantidad,
                            Descripcion20 = detalle.descripcion,
                            Iva = ivaItemDefault,
                            Monto = montoSinIvaItemDefault,
                            NroBultos = 1,
                            Operacion = detalle.EsDescuento ? OperacionItem.M : OperacionItem.X,
                            ImpuestosInternos = detalle.conceptoNoGravado,
                        });
                    }

                }
                else if (letraFactura.Equals(TipoLetraDocFiscalEpson.A.ToString()))
                {
                    // Letter A requires a client; this throws before any client field is read.
                    if (fvo.Cliente == null) { throw new ApplicationException("El cliente no puede ser nulo."); }

                    // Perceptions are copied only when IngresosBrutosVentas is on and the invoice
                    // has at least one; otherwise the empty dictionary stays.
                    if (ElleVex.Modelo.Cache.Configuraciones.IngresosBrutosVentas && fvo.Percepciones.Count > 0)
                    {
                        ticket.Percepciones = fvo.Percepciones;
                    }

                    ticket.DomicilioCompradorL2 = fvo.Cliente.localidad != null ? Ticket.ReemplazarAcentos(fvo.Cliente.localidad) : string.Empty;
                    ticket.DomicilioCompradorL3 = fvo.Cliente.Provincia != null ? Ticket.ReemplazarAcentos(fvo.Cliente.Provincia.descripcion) : string.Empty;
                    
                    ticket.LetraDocFiscal = TipoLetraDocFiscalEpson.A;

                    if (fvo.Cliente.CondicionFiscal != null && fvo.Cliente.CondicionFiscal.id == (int)CondicionFiscalEnum.Monotributista)
                    {//segun segunda genracion
                        
                        
                        if (segudaGenracion)
                        {
                            ticket.DomicilioCompradorL2 = "Receptor del comprobante";
                            ticket.DomicilioCompradorL3 = "Responsable Monotributo";
                        }
                        else
                        {
                            ticket.TextovariableL1 = "Receptor del comprobante";
                            ticket.TextovariableL2 = "Responsable Monotributo";
                        }

                    }
                    else
                    {
                        ticket.TextovariableL1 = "-";
                        ticket.TextovariableL2 = "-";
                    }

                    // The branch above only skips the legend for a null condition, so the
                    // condition is checked here before GetTipoIVAEpson reads its id.
                    if (fvo.Cliente.CondicionFiscal == null) { throw new ApplicationException("El cliente debe tener condición fiscal."); }
                    ticket.TipoIvaComprador = GetTipoIVAEpson(fvo, fvo.Cliente.CondicionFiscal.id);

                    //items
                    foreach (FacturaDetalleVO detalle in fvo.Detalles.Where(d => d.nombreProducto != "Recargo"))
                    {
                        if (detalle.Producto != null && detalle.iva != null)
                        {
                            ivaItemDefault = Convert.ToDouble(detalle.iva.Value);
                        }
                        else
                            if (detalle.Producto == null && fvo.TieneRecargo)
                            {
                                ivaItemDefault = 0;
                            }



                        // Letter A also starts from precio but, unlike B and C, applies no weight
                        // scaling.
                        double montoSinIvaItemDefault = (double)detalle.precio;

                        //El precio de la seña es precio entero, no es precio sin IVA
                        if (detalle.precioSenia > 0)
                        {
                            if (detalle.iva != null)
                            {
                                // On letter A a seña price includes IVA, so the net amount is
                                // recovered and rounded to 4 decimals: precioSenia 121 at 21%
                                // gives 121 / 1.21 = 100.0000. If iva is null, the plain precio is
                                // kept.
                                montoSinIvaItemDefault = (double)Math.Round(detalle.precioSenia / (1 + detalle.iva.Value / 100), 4);
                            }
                        }




                        ticket.Items.Add(new ItemTicket()
                        {
                            Cantidad = (double)detalle.cantidad,
                            Descripcion20 = detalle.descripcion,
                            Iva = ivaItemDefault,
                            Monto = montoSinIvaItemDefault,
                            NroBultos = 1,
                            Operacion = detalle.EsDescuento ? OperacionItem.M : OperacionItem.X,
                            ImpuestosInternos = detalle.conceptoNoGravado,
                        });

                    }
                }



            }
            else
            { //es Ticket
                //items
                foreach (FacturaDetalleVO detalle in fvo.Detalles.Where(d => d.nombreProducto != "Recargo"))
                {
                    // Plain tickets carry no buyer, header or letter data. Each detail is sent at
                    // its precio with no seña or weight adjustment, using the same IVA carry-over
                    // as the invoice loops.
                    if (detalle.Producto != null && detalle.iva != null)
                    {
                        ivaItemDefault = Convert.ToDouble(detalle.iva.Value);
                    }
                    else
                        if (detalle.Producto == null && fvo.TieneRecargo)
                        {
                            ivaItemDefault = 0;
                        }


                    ticket.Items.Add(new ItemTicket()
                    {
                        Cantidad = (double)detalle.cantidad,
                        Descripcion20 = detalle.descripcion,
                        Iva = ivaItemDefault,
                        Monto = (double)detalle.precio,
                        NroBultos = 1,
                        Operacion = detalle.EsDescuento ? OperacionItem.M : OperacionItem.X, //Descuento : Item
                        ImpuestosInternos = detalle.conceptoNoGravado,
                    });
                }
            }


            #region Descuentos



            // A null Descuentos leaves both lists empty. With segudaGenracion the discount list is
            // passed through whole; otherwise each discount becomes a D payment line with its
            // description and amount.
            if (fvo.Descuentos != null)
            {
                if (segudaGenracion)
                {
                    ticket.Descuentos = fvo.Descuentos;
                }
                else
                {
                    foreach (DescuentoVO desc in fvo.Descuentos)
                    {
                        ticket.Pagos.Add(new Pago()
                        {
                            Descripcion = desc.descuento,
                            Monto = desc.importe,
                            Operacion = OperacionPago.D
                        });
                    }
                }
                
            }

            #endregion

            if (fvo.TieneRecargo)
            {
                foreach (FacturaDetalleVO recargo in fvo.RecargosFacturaDetalle) {
                    
                    // With segudaGenracion a surcharge becomes an item flagged Recargo, with
                    // quantity 1, IVA 0, operation M and its total as the amount. Otherwise it
                    // becomes an R payment line whose amount is the net price when
                    // EsFacturaResponsable is true and the total otherwise.
                    if (segudaGenracion)
                    {
                        //recargos
                        ticket.Items.Add(new ItemTicket()
                        {//Recargo en items
                            Recargo=true,
                            Cantidad = 1,
                            Descripcion20 = recargo.descripcion,
                            Iva = 0,
                            Monto = (double)recargo.total,
                            NroBultos = 1,
                            Operacion = OperacionItem.M
                        });
                    }
                    else
                    {
                        //recargos se asocian a la cta cte                        
                        ticket.Pagos.Add(new Pago()
                        {
                            Descripcion = recargo.descripcion,
                            Monto = (fvo.EsFacturaResponsable()) ? (decimal)recargo.precioSinIva : recargo.total,
                            Operacion = OperacionPago.R
                        });
                    }
                }                
            }

            //Avisamos en la orden de compra todos los pagos que se van a aplicar
            if (segudaGenracion && fvo.Pagos != null && fvo.Pagos.Where(p => p.IdTipoPago != TipoPagoEnum.Efectivo.GetHashCode()).Any())
            {
                // Reached only with segudaGenracion and at least one non-cash payment. Pagos is
                // still empty at this point, because discounts and surcharges went elsewhere, so
                // each payment, cash included, is copied as a T line with its own type id and
                // name.
                foreach (var resto in fvo.Pagos)
                {
                    ticket.Pagos.Add(
                    new Pago()
                    {                                
                           IdTipoPago = resto.IdTipoPago ,
                            Descripcion = resto.TipoPagoNombre,
                            Monto = resto.Importe,
                            Operacion = OperacionPago.T

                });
                }                            
                
                // Any shortfall against the total becomes a cash line: a total of 1000 with a 600
                // card payment adds 400 in cash.
                if (ticket.Pagos.Sum(p => p.Monto) < fvo.total)
                {
                    ticket.Pagos.Add(new Pago() { IdTipoPago = 1, Descripcion = "Efectivo", Monto = fvo.total - ticket.Pagos.Sum(p => p.Monto), Operacion = OperacionPago.T });
                }

            }
            else
            {

                // Otherwise payments are grouped into at most one line each for Cta Cte, credit
                // and debit, with fixed ids and descriptions, and cash is whatever remains of the
                // total. Example: a total of 1500 with 500 in debit gives a 500 debit line and
                // 1000 in cash. A remainder of zero or less adds no cash line, and any D or R
                // lines added above stay in Pagos alongside these.
                decimal pagoCtaCte = fvo.Pagos.Where(p => p.IdTipoPago == TipoPagoEnum.CtaCte.GetHashCode()).Sum(p => p.Importe);                        
                decimal pagoCredito = fvo.Pagos.Where(p => p.IdTipoPago == TipoPagoEnum.Credito.GetHashCode()).Sum(p => p.Importe);
                decimal pagoDebito = fvo.Pagos.Where(p => p.IdTipoPago == TipoPagoEnum.Debito.GetHashCode()).Sum(p => p.Importe);

                if (pagoCtaCte > 0) { ticket.Pagos.Add(new Pago() { IdTipoPago = 5, Descripcion = "Cta Cte", Monto = pagoCtaCte, Operacion = OperacionPago.T }); }
                if (pagoCredito > 0) { ticket.Pagos.Add(new Pago() { IdTipoPago = 3, Descripcion = "Tarjeta de crédito", Monto = pagoCredito, Operacion = OperacionPago.T }); }
                if (pagoDebito > 0) { ticket.Pagos.Add(new Pago() { IdTipoPago = 2, Descripcion = "Tarjeta de débito", Monto = pagoDebito, Operacion = OperacionPago.T }); }

                decimal pagoEfectivo = fvo.total - pagoCredito - pagoDebito - pagoCtaCte;
                if (pagoEfectivo > 0) { ticket.Pagos.Add(new Pago() { IdTipoPago = 1, Descripcion = "Efectivo", Monto = pagoEfectivo, Operacion = OperacionPago.T }); }
            }

            return (ticket);
        }

        private static TipoIVAEpson GetTipoIVAEpson(FacturaVO factura, int idCondicionFiscal)
        {
            switch (idCondicionFiscal)
            {
                case 1:
                    return TipoIVAEpson.I;
                case 2:
                    return TipoIVAEpson.E;
                case 3:
                    if (factura.TipoFactura.codigo.Replace("NC", "") == "A") { return TipoIVAEpson.I; }
                    else { return TipoIVAEpson.M; }
                case 4:
                    return TipoIVAEpson.F;
                default:
                    return TipoIVAEpson.S;
            }
        }

        /// <summary>
        /// Translates the one-letter configuration code to the enum member of the same name; an
        /// unknown or null code falls back to I.
        /// </summary>
        private static TipoIVAEpson ObtenerTipoIva(string tipo)
        {
            switch (tipo)
            {
                case "I":
                    return TipoIVAEpson.I;
                case "R":
                    return TipoIVAEpson.R;
                case "N":
                    return TipoIVAEpson.N;
                case "E":
                    return TipoIVAEpson.E;
                case "M":
                    return TipoIVAEpson.M;
                case "F":
                    return TipoIVAEpson.F;
                case "S":
                    return TipoIVAEpson.S;
                default:
                    return TipoIVAEpson.I;
            }
        }

        /// <summary>
        /// C and S map directly; anything else, null included, gives C.
        /// </summary>
        private static TipoSalidaImpresora ObtenerTipoSalidaImpresora(string tipo)
        {
            switch (tipo)
            {
                case "C":
                    return TipoSalidaImpresora.C;
                case "S":
                    return TipoSalidaImpresora.S;
                default:
                    return TipoSalidaImpresora.C;
            }
        }

        /// <summary>
        /// Builds the trailer with all four fiscal text lines set to a single space rather than
        /// left null.
        /// </summary>
        private static TicketCola ObtenerTicketCola()
        {
            return new TicketCola()
            {
                TextoFiscalVariableL1 = " ",
                TextoFiscalVariableL2 = " ",
                TextoFiscalVariableL3 = " ",
                TextoFiscalVariableL4 = " "
            };
        }

        /// <summary>
        /// Builds the header the same way: every name, address, start-date, legend and tax line is
        /// a single space.
        /// </summary>
        private static TicketEncabezado ObtenerTicketEncabezado()
        {
            return new TicketEncabezado()
            {
                DomicilioComercialL1 = " ",
                DomicilioComercialL2 = " ",
                DomicilioComercialL3 = " ",
                DomicilioFiscalL1 = " ",
                DomicilioFiscalL2 = " ",
                DomicilioFiscalL3 = " ",
                FechaInicioActividad = " ",
                LeyendaInteresComercialL1 = " ",
                LeyendaInteresComercialL2 = " ",
                LeyendaInteresComercialL3 = " ",
                NombreFantasiaL1 = " ",
                NombreFantasiaL2 = " ",
                NombreFantasiaL3 = " ",
                NombreFantasiaL4 = " ",
                NombreFantasiaL5 = " ",
                TributosL1 = " ",
                TributosL2 = " ",
                TributosL3 = " ",
                TributosL4 = " ",
                TributosL5 = " "
            };
        }
        #endregion
    }
}
