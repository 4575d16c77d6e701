/*
 * Models a sale document while it is being built and turns its detail lines, discounts, surcharges
 * and perceptions into per-rate VAT bases, VAT amounts, a subtotal and a total. Recalcular is the
 * main path. It calls RecalcularSubTotal, then CalcularBasesIVA, which applies discounts through
 * AplicarDtosBasesIVA and surcharges through AplicarRecargoGralProrrateado. It then calls
 * CalcularPercepciones and RecalculoTotales. The arrays below are indexed in step with IVAs, and
 * porcBaseIVA carries rate shares from one calculation to the next.
 * ObtenerTotalConPotencialRecargo runs the same pipeline on the t-prefixed fields to preview a
 * surcharge, and Traducir builds an instance from a stored Factura.
 */
using System;
using System.Collections.Generic;
using ElleVex.Modelo;
using BaseLibrary;
using System.Linq;
using ElleVex.Modelo.Entities.ValueObjects;
using System.ComponentModel;

namespace ElleVex.Entities.ValueObjects
{
    public class FacturaVO : INotifyPropertyChanged
    {
        private bool _seleccionada;
        /// <summary>
        /// The rate table, in percent. By default slot 0 is the exempt rate, slot 1 is 10.5 and
        /// slot 2 is 21. Every parallel array below has three slots, so each loop over IVAs.Length
        /// relies on IVAs keeping three entries.
        /// </summary>
        public Decimal[] IVAs = new Decimal[] { 0, new Decimal(10.5), 21 };
        /// <summary>
        /// Net taxable base for each IVAs slot, filled by CalcularBasesIVA and then reduced by
        /// discounts and raised by surcharges.
        /// </summary>
        public Decimal[] baseIVA = new Decimal[3];
        /// <summary>
        /// Share of each slot's base in the sum of baseIVA, such as 0.25/0/0.75. General discounts
        /// and surcharges are split across rates with these shares, and ObtenerValorSinIVA strips
        /// VAT with them.
        /// </summary>
        private Decimal[] porcBaseIVA = new Decimal[3];
        /// <summary>
        /// The t-prefixed arrays and totals mirror baseIVA, importeIVA, subtotal and total during a
        /// surcharge preview, so the committed figures stay as they were.
        /// </summary>
        private Decimal[] tbaseIVA = new Decimal[3];
        private Decimal[] timporteIVA = new Decimal[3];
        /// <summary>
        /// VAT amount per slot, computed by RecalculoTotales from baseIVA.
        /// </summary>
        public Decimal[] importeIVA = new Decimal[3];
        /// <summary>
        /// Per-slot text that is only read through SubtotalIVA1 and SubtotalIVA2 in this class.
        /// </summary>
        public String[] subtotalIVA = new String[3];

        public FacturaVO()
        {
            Pagos = new List<PagoVO>();
            RecargosFacturaDetalle = new List<FacturaDetalleVO>();
        }

        public DateTime fecha { get; set; }
        public String CAE { get; set; }
        public String CAEVto { get; set; }
        public String CodComprobante { get; set; }
        public String Duplicado { get; set; }
        public Boolean ImpresionF5 { get; set; }
        public String Response { get; set; }
        public String Tarjeta { get; set; }
        public String cantidadCuotas { get; set; }
        public Decimal TotalRecargos { get; set; }
        public Boolean EnviarEmail { get; set; }
        public Boolean PresupuestoA { get; set; }
        public String Provincia { get; set; }
        public string QR { get; set; }

        public string QRBase64SVG { get; set; }

        /// <summary>
        /// Returns zero when there are no lines. Lines without a Producto are skipped.
        /// </summary>
        public decimal ObtenerCantidadItems()
        {
            if (Detalles == null || Detalles.Count == 0) return decimal.Zero;

            // When scale barcodes carry weight and the product has grams, the quantity is taken as
            // grams and divided by 1000, so 1500 counts as 1.5 units. Otherwise it is divided by
            // one.
            var pesoBalanzaCodBarra = Cache.Configuraciones.PesoBalanzaCodigoBarras;
            return Detalles.Where(d => d.Producto != null).Sum(d => d.cantidad / (pesoBalanzaCodBarra && d.Producto.gramos > 0 ? 1000 : decimal.One));
        }

        /// <summary>
        /// Builds the numeric string from the CUIT (with dashes and spaces removed), the document
        /// code, the point of sale padded to four digits, the CAE and its due date, and appends a
        /// check digit.
        /// </summary>
        public string ObtenerCodigoBarras(string cuit, string codComp, int ptoVta, 
            string cae, string vtoCae)
        {
            int i = 0;
            // Every character is read as a digit by subtracting '0', so the parts are expected to
            // hold digits only.
            String numerosImpares = cuit.Replace("-","").Replace(" ", "") + codComp + ptoVta.ToString().PadLeft(4, '0') + cae + vtoCae;
            int sumaNumerosImpares;
            int sumaNumerosPares = 0;
            sumaNumerosImpares = 0;
            foreach (char c in numerosImpares)
            {
                // Characters at even zero-based positions go to sumaNumerosPares and the rest go
                // to sumaNumerosImpares. The names are used as they stand.
                if (i % 2 == 0)
                    sumaNumerosPares += c - '0';
                else
                    sumaNumerosImpares += c - '0';

                i++;
            }
            // The odd-position sum is weighted by three. For "1234", the even positions give 1+3=4
            // and the odd positions give (2+4)*3=18, for a total of 22.
            sumaNumerosImpares = 3 * sumaNumerosImpares;
            int sumaTotal = sumaNumerosPares + sumaNumerosImpares;
            // The check digit is 10 minus the last digit of the total, with 10 folded to 0. For a
            // total of 22 it is 8, so "1234" becomes "12348".
            int resto = 10 - (sumaTotal % 10);
            if (resto == 10)
                resto = 0;
            
            return numerosImpares + resto.ToString();
        }

        public String FechaSinHora { get { return fecha.ToString(BaseUtil.FormatoFechaSinHora); } }
        public Decimal subtotal { get; set; }
        public Decimal total { get; set; }
        public Decimal iva { get; set; }
        public Int32 idTipoPago { get; set; }
        public Int32 idTipoFactura { get; set; } // A/B/C/Remito
        public Int32 idTipoComprobante { get; set; } // Factura/Presupuesto
        public Int32 id { get; set; }
        public String numero { get; set; }
        public String numeroComprobante { get; set; }
        public String numeroLote { get; set; }
        public String nombreUsuario { get; set; }
        public Int32? idUsuarioVendedor { get; set; }
        public String Vendedor { get; set; }
        public Int32? idCliente { get; set; }
        public Int32? idCondicionFiscal { get; set; }
        public Cliente Cliente { get; set; }
        public Decimal TotalDto { get; set; }
        public Decimal CantidadTotal { get; set; }
        public String TextoAdicional { get; set; }
        public String TextoAdicionalTicketCambio { get; set; }
        public String TextoAdicionalNombreComercio1 { get; set; }
        public String TextoAdicionalNombreComercio2 { get; set; }
        public String TextoAdicionalNombreComercio3 { get; set; }
        public String TextoAdicionalNombreComercio4 { get; set; }
        public String TextoAdicionalNombreComercio5 { get; set; }
        public String TextoAdicionalNombreComercio6 { get; set; }
        public String TextoAdicionalNombreComercio7 { get; set; }
        /// <summary>
        /// Setting this raises PropertyChanged, so views bound to the selection state refresh.
        /// </summary>
        public Boolean seleccionada 
        {
            get
            {
                return _seleccionada;
            }
            set
            {
                _seleccionada = value;
                OnPropertyChanged("seleccionada");
            }
        }
        public String estado { get; set; }
        public Int32? idProvincia { get; set; }

        public string CodigoFactura { get; set; }

        public string direccion { get; set; }
        public string localidad { get; set; }
        public string codigopostal { get; set; }
        public string email { get; set; }
        public string telefono { get; set; }

        public decimal importeIva { get; set; }
        public decimal importeIva105 { get; set; }

        public decimal importebaseIva { get; set; }
        public decimal importebaseIva105 { get; set; }
        public decimal importebaseIva0 { get; set; }

        public string cuit { get; set; }
        public string razonSocial { get; set; }
        public decimal alicuotaPercepcionIIBB { get; set; }

        public TipoFactura TipoFactura { get; set; }
        public Boolean EsFactura { get; set; }
        public List<FacturaDetalleVO> Detalles { get; set; }
        public List<DescuentoVO> Descuentos { get; set; }
        public Int32 idPresupuestoFactura { get; set; }
        public Boolean esNotaDeCredito { get; set; }
        public Boolean esNotaDeDebito { get; set; }
        public Boolean vieneDePresupuesto { get; set; }
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(String name)
        {
            // The null check skips the event when no handler is attached.
            if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(name));
        }

        /// <summary>
        /// Convenience read-outs of slots 1 and 2, which hold the 10.5 and 21 rates with the
        /// default IVAs table.
        /// </summary>
        public Decimal ImporteIVA1 { get { return importeIVA[1]; } }
        public Decimal ImporteIVA2 { get { return importeIVA[2]; } }
        public String SubtotalIVA1 { get { return subtotalIVA[1]; } }
        public String SubtotalIVA2 { get { return subtotalIVA[2]; } }

        public Decimal tsubtotal { get; set; }
        public Decimal ttotal { get; set; }

        public bool ImprimirComoRemito { get; set; }

        public bool NCDevolverEfectivo { get; set; }
        public bool EsNCAFavor { get; set; }
        public IList<PagoVO> Pagos { get; set; }
        public bool PuedePagarCuentaCorriente { get; set; }
        public int TipoPagoClienteSeleccionado { get; set; }
        public bool NCDevuelveDineroAnulaTarjetas { get; set; }
        public decimal Vuelto { get; set; }
        public IList<FacturaDetalleVO> RecargosFacturaDetalle { get; set; }
        public List<int> idsSenias { get; set; }

        public decimal descuento { get; set; }

        public decimal TotalTipoPago { get; set; }

        /// <summary>
        /// Monto a devolver en efectivo (Monto solicitado + Un posible vuelto por error)
        /// </summary>
        public decimal Efectivo { get; set; }

        public decimal Tarjetas { get; set; }
        public decimal TotalCaja { get; set; }
        public decimal totalEfectivo { get; set; }

        public string ComprobanteOriginalImpresoraFiscal { get; set; }
        public Factura FacturaSenia { get; set; }
        public string DescripcionTipoComprobante { get; set; }
        public string origen { get; set; }
        public IVAEnum IVAFactura { get; set; }
        public bool EsNCDevolucionSenia { get; set; }
        public Factura FacturaAnularNC { get; set; }
        public bool DebeImprimir { get; set; }
        public Dictionary<PercepcionVO, decimal> Percepciones { get; set; }
        public decimal TotalPercepciones { get; set; }

        /// <summary>
        /// GetHashCode on an enum returns its underlying value, so these compare idTipoFactura with
        /// the enum's numeric ids. The responsable documents (A/NDA in the notes here) are A and
        /// its credit (NCA) and debit notes, priced without VAT as Factura.EsFacturaResponsable reads them.
        /// </summary>
        public bool EsFacturaResponsable()
        {
            return idTipoFactura == TipoFacturaEnum.A.GetHashCode() || idTipoFactura == TipoFacturaEnum.NCA.GetHashCode() || idTipoFactura == TipoFacturaEnum.NDA.GetHashCode();
        }
        public bool EsFacturaMonotributo()
        {
            return idTipoFactura == TipoFacturaEnum.B.GetHashCode() || idTipoFactura == TipoFacturaEnum.NDB.GetHashCode();
        }
        public Boolean EsRemitoResponsable()
        {
            return idTipoFactura == TipoFacturaEnum.RI.GetHashCode();
        }

        /// <summary>
        /// True only when at least one surcharge line exists. A null list counts as no surcharge.
        /// </summary>
        public bool TieneRecargo
        {
            get
            {
                return RecargosFacturaDetalle != null && RecargosFacturaDetalle.Any();
            }
            // The empty setter discards any assigned value, so the result always comes from
            // RecargosFacturaDetalle.
            private set { }
        }
        /// <summary>
        /// Sum of the surcharge lines' totals, or 0 without surcharges. The empty setter also
        /// ignores assignments, including the one in Traducir's initializer.
        /// </summary>
        public decimal ImporteRecargo
        {
            get
            {
                return TieneRecargo ? RecargosFacturaDetalle.Sum(s => s.total) : 0;
            }
            private set { }
        }

        /// <summary>
        /// Removes the line and then undoes the discount links that depended on it.
        /// </summary>
        public void EliminarDetalleFactura(FacturaDetalleVO fd)
        {
            Detalles.Remove(fd); 
            // For a discount line, or a line carrying a unit discount, this drops the discount
            // entries sharing its UniqueDescuento. It also clears the link on the remaining line
            // tied to that guid and resets that line's discounted total to its plain total.
            if (fd.EsDescuento || fd.dtoUnitario > 0)
            {
                if (Descuentos != null)
                    Descuentos.RemoveAll(d => d.UniqueDescuento == fd.UniqueDescuento); 

                var detalle = Detalles.Where(d => d.UniqueDescuento == fd.UniqueDescuento).FirstOrDefault();
                if (detalle != null)
                {
                    detalle.UniqueDescuento = Guid.Empty;
                    detalle.Descuentos.RemoveAll(d => d.UniqueDescuento == fd.UniqueDescuento);
                    detalle.totalConDtos = detalle.total;
                }
            }
            // Also drops every discount recorded against the removed line's product id, so no
            // orphaned product discount keeps lowering the bases.
            if (Descuentos != null && Descuentos.Count > 0 && fd.Producto != null)
            {
                Descuentos.RemoveAll(d => d.idProducto == fd.Producto.id);
            }
        }

        /// <summary>
        /// Builds a discount from a stored Descuento. Without a product, it gets idProducto 0,
        /// which makes it general, and the default VAT rate. Any type id other than the percentage
        /// one becomes Monto.
        /// </summary>
        public DescuentoVO CrearDescuento(FacturaVO factura, Descuento desc, Producto prod = null)
        {
            var d = new DescuentoVO
                {
                    UniqueDescuento = Guid.NewGuid(),
                    idTipoDescuento = desc.TipoDescuento.id,
                    valor = desc.valor,
                    idUsuario = desc.idUsuario,
                    descuento = desc.descuento,
                    importe = desc.importe,
                    idProducto = prod != null ? prod.id : 0,
                    iva = prod != null ? prod.GetIVA() : Cache.IvaDefault,
                    Tipo = desc.TipoDescuento.id == (int)TipoDescuentoEnum.Porcentaje ? TipoDescuentoEnum.Porcentaje : TipoDescuentoEnum.Monto
                };
            // The discount is only registered when a target invoice is given. That invoice can be
            // a different instance from this one.
            if (factura != null)
            {
                if (factura.Descuentos == null)
                    factura.Descuentos = new List<DescuentoVO>();
                factura.Descuentos.Add(d);
            }
            return d;
        }

        /// <summary>
        /// Creates a manual discount. Product-level discounts are tied to the line through
        /// CrearDescuentoProducto, while general ones get their amount here from the invoice passed
        /// in.
        /// </summary>
        public DescuentoVO CrearDescuento(FacturaVO factura, TipoDescuentoEnum tipoDescuento, 
            decimal valorDescuento, FacturaDetalleVO producto, int idUsuario)
        {
            var d = new DescuentoVO
                {
                    UniqueDescuento = Guid.NewGuid(),
                    Tipo = tipoDescuento,
                    idTipoDescuento = (int)tipoDescuento,
                    valor = valorDescuento,
                    idUsuario = idUsuario,
                    codigoProd = producto != null ? producto.Producto.codigo : ""
                };
            // The label reads "DTO." followed by the formatted amount or "N %" and, for a product
            // discount, "PROD" and the product code. The C2 and N2 formats follow the current
            // culture.
            d.descuento = String.Format("DTO. {0} {1}",
                tipoDescuento == TipoDescuentoEnum.Monto
                    ? valorDescuento.ToString("C2")
                    : String.Format("{0} %", valorDescuento.ToString("N2")),
                producto != null ? String.Format("PROD {0}", d.codigoProd) : string.Empty);
            // producto.Producto must be non-null whenever producto is given, because codigoProd
            // reads it above. A detail whose idProducto is not positive falls through to the
            // general branches.
            if (producto != null && producto.idProducto > 0)
            {
                CrearDescuentoProducto(d, producto, tipoDescuento, factura);
            }
            else if (tipoDescuento == TipoDescuentoEnum.Monto)
            {
                d.importe = d.valor;
            }
            else if (EsFacturaResponsable())
            {
                // The responsable check uses this instance's type, but the percentage is applied
                // to the passed invoice's net subtotal. For example, 10% of 1000 gives 100.
                d.importe = BaseUtil.Round(factura.subtotal * d.valor / 100);
            }
            else
            {
                // For other invoice types the percentage applies to the VAT-inclusive total.
                d.importe = BaseUtil.Round(factura.total * d.valor / 100);
            }

            if (factura.Descuentos == null)
                factura.Descuentos = new List<DescuentoVO>();
            factura.Descuentos.Add(d);
            return d;
        }

        /// <summary>
        /// Links the discount to the line and sets its amount from the line's already discounted
        /// total. The factura parameter is not read here.
        /// </summary>
        private void CrearDescuentoProducto(DescuentoVO descuento, FacturaDetalleVO detalle, TipoDescuentoEnum tipoDescuento, FacturaVO factura)
        {
            descuento.idProducto = detalle.idProducto;
            descuento.iva = detalle.Producto.GetIVA();
            descuento.codigoProd = detalle.Producto.codigo;
            // A line stores a single guid, so a later product discount replaces the link from an
            // earlier one. The discount is still appended to the line's own list.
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
                // A 100% discount takes the discounted total exactly, so rounding cannot leave a
                // residue on a fully discounted line.
                descuento.importe = detalle.totalConDtos;
            }
            else
            {
                // For example, 15% of a line at 200 gives 30.
                descuento.importe = BaseUtil.Round(descuento.valor * detalle.totalConDtos / 100);
            }
        }

        /// <summary>
        /// Builds the line list for responsable documents. Each product line is followed by its
        /// discount line, then come the general discounts and then the positive surcharges. Line
        /// totals and VAT amounts are updated along the way.
        /// </summary>
        public List<FacturaDetalleVO> ObtenerDetallesYDescuentosA()
        {
            var ret = new List<FacturaDetalleVO>();
            if (Detalles != null)
            {
                foreach (var d in Detalles)
                {
                    // VAT on the undiscounted price times quantity. A missing rate falls back to
                    // the default rate.
                    if (d.Producto != null) d.importeIva = CalcularImporteIVA(d.Producto.GetIVA(), d.precio, d.cantidad);
                    ret.Add(d);
                    var desc = ObtenerDescuento(d.UniqueDescuento);
                    if (desc != null)
                    {
                        // The line total is reset to subTotal first, because
                        // ObtenerDescuentoComoFacturaDetalle computes percentage amounts from
                        // det.total.
                        d.total = d.subTotal;
                        var fd = ObtenerDescuentoComoFacturaDetalle(desc, d);
                        ret.Add(fd);
                        // The discount line's total is negative, so Math.Abs turns it into an
                        // amount to subtract. For example, 250 - 25 gives 225.
                        d.totalConDtos = d.subTotal - Math.Abs(fd.total);
                        // VAT is recomputed on the discounted amount without rounding, which
                        // overwrites the value set before the discount lookup.
                        d.importeIva = d.totalConDtos * (d.Producto.GetIVA().HasValue ? d.Producto.GetIVA().Value : Cache.IvaDefault) / 100;
                    }
                }
                // Only general discounts (idProducto 0) are listed here. Ordering by Tipo
                // descending groups them by type.
                if (Descuentos != null)
                    foreach (var d in Descuentos.Where(d => d.idProducto == 0).OrderByDescending(d=>d.Tipo))
                    {
                        ret.Add(ObtenerDescuentoComoFacturaDetalle(d,null));
                    }
                if (TieneRecargo)
                {
                    // Surcharge lines are also appended to Detalles, so later sums over Detalles
                    // include them. EliminarRecargos removes them again. The Contains checks keep
                    // repeated calls from duplicating lines.
                    foreach (var r in RecargosFacturaDetalle.Where(r => r.total > 0))
                    {
                        if (!ret.Contains(r))
                            ret.Add(r);
                        if (!Detalles.Contains(r))
                            Detalles.Add(r);
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// Same assembly as ObtenerDetallesYDescuentosA, but VAT is neither computed nor changed on
        /// the lines. Line totals and totalConDtos are still updated, and surcharges are still
        /// copied into Detalles.
        /// </summary>
        public List<FacturaDetalleVO> ObtenerDetallesYDescuentosBC()
        {
            var ret = new List<FacturaDetalleVO>();
            if (Detalles != null)
            {
                foreach (var d in Detalles)
                {
                    ret.Add(d);
                    var desc = ObtenerDescuento(d.UniqueDescuento);
                    if (desc != null)
                    {
                        d.total = d.subTotal;
                        var fd = ObtenerDescuentoComoFacturaDetalle(desc, d);
                        ret.Add(fd);
                        d.totalConDtos = d.subTotal - Math.Abs(fd.total);
                    }
                }
                if (Descuentos != null)
                    foreach (var d in Descuentos.Where(d => d.idProducto == 0).OrderByDescending(d => d.Tipo))
                    {
                        ret.Add(ObtenerDescuentoComoFacturaDetalle(d,null));
                    }
                if (TieneRecargo)
                {
                    foreach (var r in RecargosFacturaDetalle.Where(r => r.total > 0))
                    {
                        if (!ret.Contains(r))
                            ret.Add(r);
                        if (!Detalles.Contains(r))
                            Detalles.Add(r);
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// Returns only the general discounts as negative lines, in the same order used by the full
        /// listings.
        /// </summary>
        public List<FacturaDetalleVO> ObtenerDetallesYDescuentosGenerales()
        {
            var ret = new List<FacturaDetalleVO>();
            if (Descuentos != null)
                foreach (var d in Descuentos.Where(d => d.idProducto == 0).OrderByDescending(d=>d.Tipo))
                {
                    ret.Add(ObtenerDescuentoComoFacturaDetalle(d,null));
                }
            return ret;
        }

        private DescuentoVO ObtenerDescuento(Guid guid)
        {
            if (Descuentos == null) return null;
            // Guid.Empty never matches, so lines without a linked discount give null. When several
            // discounts share a guid, only the first is used.
            return Descuentos.Where(d => d.UniqueDescuento == guid && d.UniqueDescuento != Guid.Empty).FirstOrDefault();
        }

        /// <summary>
        /// Turns a discount into a negative detail line. For product discounts it first refreshes
        /// the discount's stored amount.
        /// </summary>
        private FacturaDetalleVO ObtenerDescuentoComoFacturaDetalle(DescuentoVO desc, FacturaDetalleVO det)
        {
            if (desc.idProducto > 0)
            {
                // A percentage product discount is recomputed on det.total, so det must be the
                // product line. For example, 10% of 250 gives 25 and a line total of -25.
                desc.importe = desc.Tipo == TipoDescuentoEnum.Monto
                    ? desc.valor
                    : ObtenerValorDescuento(desc.valor, desc.idProducto, det);
            }
            // Discounts whose text contains "SEÑA" (set by SetearDtoSenia) are labelled as deposit
            // deductions. idSenia and iva are carried over so the line stays traceable to its
            // source.
            var ret = new FacturaDetalleVO
            {
                nombreProducto = "DTO." + (desc.descuento.Contains("SEÑA") ? " SEÑA" : string.Empty),
                descripcion = "DTO." +
                (desc.descuento.Contains("SEÑA") ? " SEÑA" : string.Empty) +
                String.Format(" {0} {1}", desc.Tipo == TipoDescuentoEnum.Monto
                    ? desc.valor.ToString("C2")
                    : String.Format("{0} %", desc.valor.ToString("N2")), desc.idProducto > 0 ? String.Format("PROD {0}", desc.codigoProd) : string.Empty),
                cantidad = 1,
                total = -1 * desc.importe,
                EsDescuento = true,
                UniqueDescuento = desc.UniqueDescuento,
                iva = desc.iva,
                idSenia = desc.idSenia
            };
            // The negative price is set with rate 0 on the line itself, while the discount's rate
            // travels in iva.
            ret.SetPrecio(-1 * desc.importe, 0);
            return ret;
        }

        /// <summary>
        /// Percentage of the invoice total for general discounts, or of the given line's total for
        /// product discounts. In this class it is only reached with a positive product id.
        /// </summary>
        private decimal ObtenerValorDescuento(decimal descuento, int idProducto, FacturaDetalleVO det)
        {
            if (idProducto == 0)
                return BaseUtil.Round(total * descuento / 100);
            return BaseUtil.Round(det.total * descuento / 100);
        }

        /// <summary>
        /// FacturaSenia must be set. It returns a single negative line for the deposit invoice's
        /// subtotal, carrying its VAT amount in iva.
        /// </summary>
        public FacturaDetalleVO ObtenerDetalleYSenia()
        {
            var ret = new FacturaDetalleVO
            {
                nombreProducto = "SEÑA.",
                descripcion = String.Format("SEÑA. {0}", FacturaSenia.subtotal),
                cantidad = 1,
                total = -1 * FacturaSenia.subtotal,
                EsDescuento = true,
                iva = FacturaSenia.iva,
            };
            ret.SetPrecio(-1 * FacturaSenia.subtotal, 0);
            return ret;
        }

        /// <summary>
        /// A null rate uses Cache.IvaDefault. For example, price 100, quantity 2 and rate 21 give
        /// 42.
        /// </summary>
        public decimal CalcularImporteIVA(decimal? iva, decimal precio, decimal cantidad)
        {
            if (!iva.HasValue) iva = Cache.IvaDefault;
            return BaseUtil.Round(precio * cantidad * iva.Value / 100);
        }

        /// <summary>
        /// Returns the net subtotal with general discounts removed and surcharges added, where
        /// potencialRecargo is an extra surcharge to preview. Without lines it zeroes total but
        /// leaves subtotal as it is.
        /// </summary>
        public decimal RecalcularSubTotal(decimal potencialRecargo)
        {
            if (Detalles == null)
            {
                total = 0;
                return 0;
            }

            // IMPORTANTE: Este metodo se llama para calcular Factura.subTotal

            var subT = BaseUtil.Round(Detalles.Where(d => !d.EsDescuento).Sum(d => d.NetoSinIVA));
            // General discounts are summed by their stored amounts. AplicarDtosBasesIVA refreshes
            // those amounts on each CalcularBasesIVA run.
            var resultadoDtoGeneral = Descuentos == null ? decimal.Zero : Descuentos.Where(d => d.idProducto == 0).Sum(d => d.importe);

            if (resultadoDtoGeneral > 0)
            {
                // On responsable documents, with discounts not taken from the final price, the
                // amounts are already net. Otherwise they include VAT and are stripped with the
                // current rate shares.
                if (EsFacturaResponsable() && !Cache.Configuraciones.DtoAFinal)
                    subT -= resultadoDtoGeneral;
                else
                    subT -= ObtenerValorSinIVA(resultadoDtoGeneral);
             }

            // Surcharges include VAT, so only their net part is added. This uses porcBaseIVA as
            // left by the previous CalcularBasesIVA run, since Recalcular calls this method first.
            if (ImporteRecargo > 0 || potencialRecargo > 0)
            {
                subT += this.ObtenerValorSinIVA(ImporteRecargo + potencialRecargo);
            }
            return subT;
        }

        /// <summary>
        /// Removes VAT from a gross amount by splitting it with porcBaseIVA. With shares 0/0/1, 121
        /// becomes 100. With shares 0.5/0/0.5, 242 becomes 242 - 21 = 221. When every share is
        /// zero, the amount comes back unchanged.
        /// </summary>
        private decimal ObtenerValorSinIVA(decimal importeTotal)
        {
            decimal valorSinIVA = importeTotal;
            for (int i = 0; i < IVAs.Length; i++)
            {
                if (IVAs[i] > 0)
                {
                    // Exempt slots are skipped, so their share of the amount stays whole.
                    decimal basePorcIva = importeTotal * porcBaseIVA[i];
                    decimal vsi = basePorcIva / (1 + (IVAs[i] / 100));
                    valorSinIVA -= basePorcIva - vsi;
                }
            }
            return valorSinIVA;
        }

        /// <summary>
        /// Strips a single rate, so 121 at 21 gives 100. The result is not rounded.
        /// </summary>
        private decimal ObtenerValorSinIVA(decimal importeTotal, decimal iva)
        {
            return importeTotal / (1 + (iva / 100));
        }

        /// <summary>
        /// B/C path. Negative figures reset both totals to zero. Otherwise fixed-amount and product
        /// discounts are subtracted and surcharges added to the current subtotal, so each call
        /// subtracts again. total is set to the same value.
        /// </summary>
        private void RecalcularTotalBC()
        {
            if (Detalles == null || subtotal < 0 || total < 0)
            {
                subtotal = 0;
                total = 0;
                return;
            }
            decimal importePorc = 0;
            if (Descuentos != null)
                importePorc = Descuentos.Where(d => d.Tipo != TipoDescuentoEnum.Porcentaje || d.idProducto != 0).Sum(d => d.importe);
            subtotal = BaseUtil.Round(subtotal - importePorc + ImporteRecargo);
            total = subtotal;
        }

        /// <summary>
        /// Computes VAT per slot from the bases and adds it, plus perceptions, to the subtotal. The
        /// temporal flag picks the preview fields. A negative subtotal or total zeroes both and
        /// returns without touching VAT.
        /// </summary>
        public void RecalculoTotales(bool temporal)
        {
            if (temporal)
            {
                if (tsubtotal < 0 || ttotal < 0)
                {
                    tsubtotal = 0;
                    ttotal = 0;
                    return;
                }
                // The exempt slot is never written here, so it keeps its earlier value. For
                // example, a base of 1000 at 21 gives 210.
                for (int i = 0; i < IVAs.Length; i++)
                {
                    if (IVAs[i] > 0)
                        timporteIVA[i] = BaseUtil.Round(tbaseIVA[i] * IVAs[i] / 100);
                }

                // The invoice-wide VAT mode overrides the per-rate amounts. IVACero zeroes them,
                // and IVAMitad halves them without rounding, so 210 becomes 105.
                if (IVAFactura == IVAEnum.IVACero)
                {
                    for (int i = 0; i < IVAs.Length; i++)
                        timporteIVA[i] = 0;
                }
                else if (IVAFactura == IVAEnum.IVAMitad)
                {
                    for (int i = 0; i < IVAs.Length; i++)
                        timporteIVA[i] = timporteIVA[i] / 2;
                }

                // total = subtotal + every slot's VAT, so 1000 with 210 gives 1210.
                ttotal = tsubtotal;
                for (int i = 0; i < IVAs.Length; i++)
                    ttotal += timporteIVA[i];
                // Perceptions are only added on responsable documents when gross-income
                // perceptions are enabled for sales.
                if (Cache.Configuraciones.IngresosBrutosVentas && Percepciones != null && Percepciones.Count > 0 && EsFacturaResponsable())
                    ttotal += Percepciones.Sum(p => p.Value);
                ttotal = BaseUtil.Round(ttotal);
            }
            else
            {
                // Same steps as the preview branch, written to the committed fields.
                if (subtotal < 0 || total < 0)
                {
                    subtotal = 0;
                    total = 0;
                    return;
                }
                for (int i = 0; i < IVAs.Length; i++)
                {
                    if (IVAs[i] > 0)
                        importeIVA[i] = BaseUtil.Round(baseIVA[i] * IVAs[i] / 100);
                }
                if (IVAFactura == IVAEnum.IVACero)
                {
                    for (int i = 0; i < IVAs.Length; i++)
                        importeIVA[i] = 0;
                }
                else if (IVAFactura == IVAEnum.IVAMitad)
                {
                    for (int i = 0; i < IVAs.Length; i++)
                        importeIVA[i] = importeIVA[i] / 2;
                }

                total = subtotal;
                for (int i = 0; i < IVAs.Length; i++)
                    total += importeIVA[i];
                if (Cache.Configuraciones.IngresosBrutosVentas && Percepciones != null && Percepciones.Count > 0 && EsFacturaResponsable())
                    total += Percepciones.Sum(p => p.Value);
                total = BaseUtil.Round(total);
            }
        }

        /// <summary>
        /// Splits a net general discount across rates by porcBaseIVA, rounding each share, then
        /// re-sums the subtotal. With shares 0.25/0/0.75, a discount of 100 takes 25 and 75.
        /// </summary>
        private void AplicarDtoGralProrrateado(decimal dto, bool temporal)
        {
            if (temporal)
            {
                tsubtotal = 0;
                for (int i = 0; i < IVAs.Length; i++)
                {
                    // Rounding each share separately can leave the parts a cent off the whole
                    // discount.
                    tbaseIVA[i] -= BaseUtil.Round(dto * porcBaseIVA[i]);
                    tsubtotal += tbaseIVA[i];
                }
                tsubtotal = BaseUtil.Round(tsubtotal);
            }
            else
            {
                subtotal = 0;
                for (int i = 0; i < IVAs.Length; i++)
                {
                    baseIVA[i] -= BaseUtil.Round(dto * porcBaseIVA[i]);
                    subtotal += baseIVA[i];
                }
                subtotal = BaseUtil.Round(subtotal);
            }
        }

        /// <summary>
        /// Mirror of AplicarDtoGralProrrateado that adds a net surcharge to each rate's base by its
        /// share.
        /// </summary>
        private void AplicarRecargoGralProrrateado(decimal recargo, bool temporal)
        {
            if (temporal)
            {
                tsubtotal = 0;
                for (int i = 0; i < IVAs.Length; i++)
                {
                    tbaseIVA[i] += BaseUtil.Round(recargo * porcBaseIVA[i]);
                    tsubtotal += tbaseIVA[i];
                }
                tsubtotal = BaseUtil.Round(tsubtotal);
            }
            else
            {
                subtotal = 0;
                for (int i = 0; i < IVAs.Length; i++)
                {
                    baseIVA[i] += BaseUtil.Round(recargo * porcBaseIVA[i]);
                    subtotal += baseIVA[i];
                }
                subtotal = BaseUtil.Round(subtotal);
            }
        }

        /// <summary>
        /// Rebuilds the per-rate bases from the lines, then applies discounts and surcharges and
        /// refreshes the subtotal and rate shares. Detalles must not be null here.
        /// </summary>
        private void CalcularBasesIVA(bool temporal, decimal potencialRecargo)
        {
            // IMPORTANTE: Sumar el campo correcto de acuerdo si es un recargo temporal o no!

            if (temporal)
            {
                for (int i = 0; i < IVAs.Length; i++)
                {
                    // Only lines whose product rate equals the slot's rate count. Lines without a
                    // Producto, or with a rate absent from IVAs, add to no base.
                    tbaseIVA[i] = BaseUtil.Round(Detalles.Where(
                        d => d.Producto != null && 
                            d.Producto.GetIVA() == IVAs[i]).Sum(
                            d => d.NetoSinIVA));
                }
            }
            else
            {
                for (int i = 0; i < IVAs.Length; i++)
                {
                    baseIVA[i] = BaseUtil.Round(Detalles.Where(
                        d => d.Producto != null &&
                             d.Producto.GetIVA() == IVAs[i]).Sum(
                                 d => d.NetoSinIVA));
                }
            }
            // The shares are taken from baseIVA in both modes. The surcharge below is prorated
            // with them.
            CalcularPorcentajesBaseIVA();
            if (Descuentos != null && Descuentos.Count > 0)
            {
                AplicarDtosBasesIVA(temporal);
            }
            // Existing and previewed surcharges include VAT, so their net value is prorated onto
            // the bases.
            if (ImporteRecargo + potencialRecargo > 0)
            {
                AplicarRecargoGralProrrateado(this.ObtenerValorSinIVA(ImporteRecargo + potencialRecargo), temporal);
            }
            if (temporal)
            {
                tsubtotal = 0;
                for (int i = 0; i < IVAs.Length; i++)
                {
                    tsubtotal += tbaseIVA[i];
                }
                tsubtotal = BaseUtil.Round(tsubtotal);
            }
            else
            {
                subtotal = 0;
                for (int i = 0; i < IVAs.Length; i++)
                {
                    subtotal += baseIVA[i];
                }
                subtotal = BaseUtil.Round(subtotal);
            }

            //Volvemos a calcular los porcentajes después de haber aplicado dtos y rec.

            CalcularPorcentajesBaseIVA();
            
        }

        /// <summary>
        /// Applies product discounts to the base of their rate, then recalculates totals so general
        /// percentage discounts can be priced. Finally it prorates every general discount across
        /// the bases.
        /// </summary>
        private void AplicarDtosBasesIVA(bool temporal)
        {
            if (temporal)
            {
                for (int i = 0; i < IVAs.Length; i++)
                {
                    // On responsable documents, and always for the exempt slot, discount amounts
                    // are treated as net unless DtoAFinal is set. Otherwise VAT is removed at the
                    // slot's rate first.
                    if (EsFacturaResponsable() || IVAs[i] == 0)
                    {
                        if (!Cache.Configuraciones.DtoAFinal)
                        {
                            tbaseIVA[i] -= Descuentos == null ? decimal.Zero : Descuentos.Where(d => d.idProducto > 0 && d.iva == IVAs[i]).Sum(d => d.importe);
                        }
                        else tbaseIVA[i] -= Descuentos == null ? decimal.Zero : Descuentos.Where(d => d.idProducto > 0 && d.iva == IVAs[i]).Sum(d => ObtenerValorSinIVA(d.importe, IVAs[i]));
                    }
                    else tbaseIVA[i] -= Descuentos == null ? decimal.Zero : Descuentos.Where(d => d.idProducto > 0 && d.iva == IVAs[i]).Sum(d => ObtenerValorSinIVA(d.importe, IVAs[i]));
                }
            }
            else
            {
                for (int i = 0; i < IVAs.Length; i++)
                {
                    if (EsFacturaResponsable() || IVAs[i] == 0)
                    {
                        if (!Cache.Configuraciones.DtoAFinal)
                        {
                            baseIVA[i] -= Descuentos == null ? decimal.Zero : Descuentos.Where(d => d.idProducto > 0 && d.iva == IVAs[i]).Sum(d => d.importe);
                        }
                        else baseIVA[i] -= Descuentos == null ? decimal.Zero : Descuentos.Where(d => d.idProducto > 0 && d.iva == IVAs[i]).Sum(d => ObtenerValorSinIVA(d.importe, IVAs[i]));
                    }
                    else baseIVA[i] -= Descuentos == null ? decimal.Zero : Descuentos.Where(d => d.idProducto > 0 && d.iva == IVAs[i]).Sum(d => ObtenerValorSinIVA(d.importe, IVAs[i]));
                }
            }

            // The subtotal must be refreshed before RecalculoTotales, because the totals and the
            // percentages below read it.
            if (temporal)
            {
                tsubtotal = 0;
                for (int i = 0; i < IVAs.Length; i++)
                {
                    tsubtotal += tbaseIVA[i];
                }
                tsubtotal = BaseUtil.Round(tsubtotal);
            }
            else
            {
                subtotal = 0;
                for (int i = 0; i < IVAs.Length; i++)
                {
                    subtotal += baseIVA[i];
                }
                subtotal = BaseUtil.Round(subtotal);
            }

            // Gives a current total/ttotal, so gross percentage discounts are priced on the figure
            // after product discounts.
            RecalculoTotales(temporal);

            if (Descuentos != null)
            {
                // Stored amounts of general percentage discounts are rewritten in both modes, so a
                // preview also changes these amounts. For example, 10% of a net 1000 gives 100.
                if (Descuentos.Any(d => d.idTipoDescuento == (int)TipoDescuentoEnum.Porcentaje && d.idProducto == 0))
                {
                    foreach (var d in Descuentos.Where(d => d.idTipoDescuento == (int)TipoDescuentoEnum.Porcentaje && d.idProducto == 0))
                    {
                        if (EsFacturaResponsable() && !Cache.Configuraciones.DtoAFinal)
                            d.importe = BaseUtil.Round((temporal ? tsubtotal : subtotal) * d.valor / 100);
                        else
                            d.importe = BaseUtil.Round((temporal ? ttotal : total) * d.valor / 100);
                    }
                }
            }
            // Every general discount, fixed or percentage, is prorated onto the bases. Gross
            // amounts are converted to net first.
            foreach (var d in Descuentos.Where(d => d.idProducto == 0))
            {
                if (EsFacturaResponsable() && !Cache.Configuraciones.DtoAFinal)
                    AplicarDtoGralProrrateado(d.importe, temporal);
                else
                    AplicarDtoGralProrrateado(ObtenerValorSinIVA(d.importe), temporal);
            }
        }

        /// <summary>
        /// Computes each slot's share of the rounded base sum. For bases 250/0/750 this gives
        /// 0.25/0/0.75. The shares are not rounded.
        /// </summary>
        private void CalcularPorcentajesBaseIVA()
        {
            Decimal a = 0;
            for (int i = 0; i < IVAs.Length; i++)
            {
                a += baseIVA[i];
            }
            a = BaseUtil.Round(a);
            // A zero sum sets every share to zero instead of dividing by zero, which makes
            // proration and ObtenerValorSinIVA leave amounts untouched.
            if (a == 0)
            {
                for (int i = 0; i < IVAs.Length; i++)
                {
                    porcBaseIVA[i] = 0;
                }
                return;
            }
            for (int i = 0; i < IVAs.Length; i++)
            {
                porcBaseIVA[i] = baseIVA[i] / a;
            }
        }

        /// <summary>
        /// B/C total. Negative figures reset both totals to zero. Otherwise RecalcularTotalBC runs
        /// first, and then each general percentage discount is taken from the running total.
        /// </summary>
        public void AplicarDescuentosGeneralesYRecalculoTotalesBC()
        {
            if (subtotal < 0 || total < 0)
            {
                subtotal = 0;
                total = 0;
                return;
            }
            RecalcularTotalBC();
            if (Descuentos != null && Descuentos.Count > 0)
            {
                // The percentages compound. A total of 1000 with 10% and then 5% loses 100, then
                // 45, leaving 855. Each amount is stored back on its discount.
                foreach (var d in Descuentos.Where(d => d.idProducto == 0 && d.Tipo == TipoDescuentoEnum.Porcentaje))
                {
                    if (d.Tipo == TipoDescuentoEnum.Porcentaje)
                        d.importe = BaseUtil.Round(total * d.valor / 100);
                    total -= d.importe;
                }
            }
            // The total is clamped at zero so large discounts cannot make it negative.
            if (total < 0) total = 0;
        }

        /// <summary>
        /// Sums the totals of the lines whose product has the given rate, so lines without a
        /// product never count.
        /// </summary>
        public decimal GetSubTotal(decimal iva)
        {
            var ret = BaseUtil.Round(Detalles.Where(d => d.Producto != null && 
                d.Producto.GetIVA() == iva).Sum(d => d.total));
            return ret;
        }

        /// <summary>
        /// Subtracts the summed VAT and adds each slot's VAT back. With three IVAs entries the two
        /// cancel, and the result is total rounded.
        /// </summary>
        public decimal GetTotalConIVA()
        {
            decimal t = total - importeIVA.Sum();
            for (int i = 0; i < IVAs.Length; i++)
                t += importeIVA[i];
            return BaseUtil.Round(t);
        }

        /// <summary>
        /// Subtracts all general discount amounts from the subtotal, rounded. Without discounts it
        /// returns the subtotal as is.
        /// </summary>
        private decimal ObtenerSubtotalConDescuentosGeneralesAplicados()
        {
            if (Descuentos == null || Descuentos.Count == 0) return subtotal;
            var importePorc = Descuentos.Where(d => d.idProducto == 0).Sum(d => d.importe);
            return BaseUtil.Round(subtotal - importePorc);
        }

        /// <summary>
        /// Adds both general and product discounts, using whatever amounts were last stored on
        /// them.
        /// </summary>
        public Decimal TotalDescuentos
        {
            get
            {
                if (Descuentos == null) return 0;
                return BaseUtil.Round(Descuentos.Sum(d => d.importe));
            }
        }
        public Decimal TotalDtoInforme { get; set; }
        public Decimal TotalDescuentoProd { get; set; }

        /// <summary>
        /// Pagos is created in the constructor, so this works on any new instance unless the list
        /// is replaced with null.
        /// </summary>
        public void AgregarDetallePago(PagoVO pago)
        {
            Pagos.Add(pago);
        }

        /// <summary>
        /// The order matters. RecalcularSubTotal uses the previous rate shares, CalcularBasesIVA
        /// overwrites subtotal and refreshes the shares, perceptions are computed on that net
        /// subtotal, and only then are the totals added up.
        /// </summary>
        public void Recalcular()
        {
            subtotal = RecalcularSubTotal(0);
            CalcularBasesIVA(false, 0);
            if (Cache.Configuraciones.IngresosBrutosVentas && Percepciones != null && Percepciones.Count > 0)
                CalcularPercepciones();
            RecalculoTotales(false);
            // Non-responsable documents show prices with VAT, so their subtotal is made equal to
            // the final total.
            if (!EsFacturaResponsable()) subtotal = total;
        }

        /// <summary>
        /// Rebuilds the perception amounts on the current subtotal. Each perception starts at 0 and
        /// stays there unless one rule below applies. The first matching rule wins through continue
        /// or the else chain.
        /// </summary>
        private void CalcularPercepciones()
        {
            // A new dictionary is filled and swapped in at the end, because the loop reads the
            // keys of the current one.
            var percepciones = new Dictionary<PercepcionVO, decimal>();
            foreach (var p in Percepciones.Keys)
            {
                percepciones.Add(p, 0);
                // Dots are removed and the text is upper-cased, so a name like "Ing. Brutos"
                // becomes "ING BRUTOS" and matches "BRUTOS".
                string nom = p.nombre.ToUpper().Replace(".", "");
                if (nom.Contains("IIBB") || nom.Contains("BRUTOS"))
                {
                    // A positive gross-income rate set on the invoice overrides the perception's
                    // own rate, and it is written onto the key object too.
                    if (alicuotaPercepcionIIBB > 0)
                    {
                        p.porcentaje = alicuotaPercepcionIIBB;
                        percepciones[p] = subtotal * (alicuotaPercepcionIIBB / 100);
                        continue;
                    }
                }

                decimal porcentaje = p.porcentaje;
                var esMisiones = Cache.Configuraciones.IIBBMisiones;
                var esJujuy = Cache.Configuraciones.IIBBJjujuy;
                var esNinguno = !esMisiones && !esJujuy;

                // Misiones rule: above a subtotal of 1511, on responsable or P documents, for a
                // responsable client without an IIBB id, a fixed 3.31% applies. For example, 2000
                // gives 66.2.
                if (esMisiones && subtotal > 1511)
                {
                    if (EsFacturaResponsable() || idTipoFactura == (int)TipoFacturaEnum.P)
                    {
                        if (this.Cliente != null && this.Cliente.IdIIBB == 0)
                        {
                            if (this.Cliente.CondicionFiscal.id == (int)CondicionFiscalEnum.Responsable)
                            {
                                porcentaje = 3.31M;
                                percepciones[p] = subtotal * (porcentaje / 100);
                                continue;
                            }
                        }
                    }
                }

                // Jujuy rule: for clients without an IIBB id, whatever their invoice type, the
                // checks below overwrite one another in order. Without a match, the perception's
                // own rate stays. CondicionFiscal must be set.
                if (esJujuy && this.Cliente != null && this.Cliente.IdIIBB == 0)
                {
                    if (this.Cliente.CondicionFiscal.id == (int)CondicionFiscalEnum.Responsable)
                    {
                        porcentaje = 3;
                    }
                    // The Convenio Multilateral rate replaces the responsable rate when both
                    // apply.
                    if (this.Cliente.ConvenioMultilateral == 1)
                    {
                        porcentaje = 1.5M;
                    }
                    if (this.Cliente.CondicionFiscal.id == (int)CondicionFiscalEnum.ConsumidorFinal)
                    {
                        porcentaje = 6;//Cf
                    }
                    // The amount is not rounded here. RecalculoTotales rounds the final total.
                    percepciones[p] = subtotal * (porcentaje / 100);
                }
                else if (EsFacturaResponsable() && this.Cliente != null && this.Cliente.IdIIBB == 0 && esNinguno)
                {
                    // Default rule: when neither province setting is active, the perception's own
                    // rate applies on responsable documents for clients without an IIBB id. When
                    // only ARBA is enabled, the client's province id must also be 1.
                    if ((!Cache.Configuraciones.IIBBSoloARBA ||
                         (Cache.Configuraciones.IIBBSoloARBA && this.Cliente.Provincia != null && this.Cliente.Provincia.id == 1)))
                        percepciones[p] = subtotal * (porcentaje / 100);
                }
            }
            // The new dictionary reuses the same key objects, so any overridden porcentaje stays
            // on them.
            Percepciones = percepciones;
        }

        private void DebugTotales(bool temporales, decimal potencialRecargo)
        {
            
        }

        public void EliminarDetallePago(PagoVO pago)
        {
            Pagos.Remove(pago);
        }

        public void EliminarDetallesDePago()
        {
            Pagos.Clear();
        }

        /// <summary>
        /// Sum of the current payment amounts, rounded. A null list gives 0.
        /// </summary>
        public Decimal TotalPagos 
        {
            get 
            { 
                if (Pagos == null) return 0; 
                return BaseUtil.Round(Pagos.Sum(d => d.Importe)); 
            }
        }

        /// <summary>
        /// Same as TotalPagos but over each payment's original amount.
        /// </summary>
        public Decimal TotalPagosImporteOriginal
        {
            get
            {
                if (Pagos == null) return 0;
                return BaseUtil.Round(Pagos.Sum(d => d.ImporteOriginal));
            }
        }

        /// <summary>
        /// Adds a card-installment surcharge computed from the paid amount and percentage. The
        /// recargo argument is not read. The line only joins Detalles when
        /// ObtenerDetallesYDescuentosA or BC runs.
        /// </summary>
        public void EstablecerRecargoFacturaDetalle(Int32 cuota, String tarjeta, Decimal recargo, int itemPagoNumero, decimal importe, decimal porcentaje)
        {
            string textoPlural = cuota == 1 ? "Cuota" : "Cuotas";
            // The surcharge includes VAT. For example, 1000 at 10% gives 100.
            decimal importeRecargo = importe*porcentaje/100;
            // The net value depends on porcBaseIVA from the last base calculation.
            decimal recargoSinIVa = ObtenerValorSinIVA(importeRecargo);
            var fd = new FacturaDetalleVO
                {
                    cantidad = 1,
                    total = importeRecargo,
                    totalConDtos = importeRecargo,
                    nombreProducto = "Recargo",
                    descripcion = string.Format("Recargo {0} {1} {2}", tarjeta, cuota, textoPlural),
                    ItemPagoNumero = itemPagoNumero,
                    esRecaudoInformativo = true,
                    porcentajeRecargo = porcentaje,
                    importeRecargo = importe
                };
            fd.SetPrecio(importeRecargo, Cache.IvaDefault);
            fd.precioSinIva = (double)recargoSinIVa;
            // Adding to this list raises ImporteRecargo, which every later recalculation includes.
            RecargosFacturaDetalle.Add(fd);
        }

        /// <summary>
        /// Adds a surcharge for a given amount. The label shows the absolute percentage when it is
        /// non-zero, such as "Recargo 5.00%", or the amount as currency when it is zero.
        /// </summary>
        public void EstablecerRecargoFacturaDetalle(decimal recargo, decimal porcentaje)
        {
            string descripcion = String.Format("Recargo {0}", porcentaje != 0 ? Math.Abs(porcentaje).ToString("N2") + "%" : recargo.ToString("C2"));
            var fd = new FacturaDetalleVO
                {
                    cantidad = 1,
                    total = recargo,
                    totalConDtos = recargo,
                    nombreProducto = descripcion,
                    descripcion = descripcion,
                    esRecaudoInformativo = true
                };
            fd.SetPrecio(recargo, Cache.IvaDefault);
            fd.precioSinIva = (double)ObtenerValorSinIVA(recargo);
            RecargosFacturaDetalle.Add(fd);
        }

        /// <summary>
        /// An unset type (0) is never a credit note. Only the NCA, NCB and NCC ids count.
        /// </summary>
        public bool EsNotaCredito()
        {
            return idTipoFactura != 0 && (idTipoFactura == TipoFacturaEnum.NCA.GetHashCode() ||
                idTipoFactura == TipoFacturaEnum.NCB.GetHashCode() ||
                idTipoFactura == TipoFacturaEnum.NCC.GetHashCode());
        }

        /// <summary>
        /// Detalles must be cleaned before the list is cleared, because the RemoveAll test looks
        /// lines up in RecargosFacturaDetalle.
        /// </summary>
        public void EliminarRecargos()
        {
            Detalles.RemoveAll(d => RecargosFacturaDetalle.Contains(d));
            RecargosFacturaDetalle.Clear();
        }

        /// <summary>
        /// Only runs when some discount exists. Deposit discounts are general too, so they are
        /// removed and then rebuilt from the stored deposits.
        /// </summary>
        public void EliminarDescuentosGenerales()
        {
            if (Descuentos != null && Descuentos.Count > 0)
            {
                // All general discounts, deposits included, are dropped.
                Descuentos.RemoveAll(d => d.idProducto == 0);
                // Deposits are fetched again by id and re-added at their stored amount
                // (montoFijo), so clearing general discounts never removes deposit deductions.
                if (idsSenias != null && idsSenias.Count > 0)
                {
                    var orq = new OrquestadorSenia();
                    var res = orq.ObtenerSenias(new SeniaVO {idsSenias = idsSenias.ToArray()});
                    if (res.Valores != null && res.Valores.Count() > 0)
                        foreach (var senia in res.Valores)
                        {
                            SetearDtoSenia(senia, true);
                        }
                }
            }
        }

        /// <summary>
        /// Registers a deposit as a fixed-amount general discount. The amount is the deposit's own
        /// amount when there is no deposit invoice or montoFijo is set. Otherwise it is the deposit
        /// invoice's subtotal for type A, or its total for other types.
        /// </summary>
        public void SetearDtoSenia(SeniaVO senia, bool montoFijo = false)
        {
            var monto = FacturaSenia == null || montoFijo
                            ? senia.monto
                            : idTipoFactura == TipoFacturaEnum.A.GetHashCode()
                                  ? FacturaSenia.subtotal
                                  : FacturaSenia.total;
            // Passing null as the product makes the discount general (idProducto 0), and
            // CrearDescuento adds it to this invoice's Descuentos.
            var des = CrearDescuento(this, TipoDescuentoEnum.Monto, monto, null, Global.Usuario.id);
            // The "SEÑA" marker is what ObtenerDescuentoComoFacturaDetalle uses to label the
            // deposit line.
            des.descuento = des.descuento.Replace("DTO.", "DTO. SEÑA");
            des.idSenia = senia.id.Value;
        }

        /// <summary>
        /// Previews the total with an extra surcharge, using the preview fields. It returns the
        /// stored total when the surcharge is not positive.
        /// </summary>
        public decimal ObtenerTotalConPotencialRecargo(decimal _recargo)
        {
            if (_recargo > 0)
            {
                // The preview still rewrites shared state, namely the stored amounts of general
                // percentage discounts and porcBaseIVA, even though subtotal and total stay as
                // they were.
                tsubtotal = RecalcularSubTotal(_recargo);
                CalcularBasesIVA(true, _recargo);
                RecalculoTotales(true);

                DebugTotales(true, _recargo);

                return ttotal;
            }
            return total;
        }

        public void SetearIdTipoFactura()
        {
            this.idTipoFactura = OrquestadorRegionalizacion.ObtenerIdTipoFacturaByPais();
        }
        /// <summary>
        /// Replaces the rate table with the cached one. The parallel arrays keep three slots
        /// whatever length it has.
        /// </summary>
        public void SetearIVAs()
        {
            this.IVAs = Cache.IVAs;
        }

        public bool SoloPDF { get; set; }

        /// <summary>
        /// Builds a VO from a stored Factura, copying totals, discounts and detail lines. The
        /// client is loaded when there is an id, and Pagos is created by the constructor. The
        /// ImporteRecargo assignment in the initializer is discarded by its empty setter.
        /// </summary>
        public static FacturaVO Traducir(Factura fvo)
        {
            var resultado = new FacturaVO
            {
                subtotal = fvo.subtotal,
                total = fvo.total,
                idTipoPago = fvo.idTipoPago.GetValueOrDefault(),
                idUsuarioVendedor = fvo.idUsuarioVenta,
                fecha = fvo.fecha,
                idCliente = fvo.idCliente,
                importeIVA = new Decimal[3],
                numero = fvo.numero,
                Vuelto = fvo.vuelto.GetValueOrDefault(),
                ImporteRecargo = fvo.recargo.GetValueOrDefault(),
                origen = fvo.origen,
                TipoFactura = fvo.TipoFactura,
                Cliente = fvo.idCliente.HasValue ? new OrquestadorClientes().ObtenerCliente(
                    fvo.idCliente.Value).Valores : null
            };
            // Slot 0 (the exempt rate) stays zero. Slot 1 takes the 10.5 VAT and slot 2 takes the
            // 21 VAT.
            resultado.importeIVA[1] = fvo.importeIva105.GetValueOrDefault();
            resultado.importeIVA[2] = fvo.importeIva.GetValueOrDefault();

            resultado.Descuentos = new List<DescuentoVO>();
            resultado.Detalles = new List<FacturaDetalleVO>();
            // resultado.descuento sums every stored discount. Only invoice-level ones (without a
            // detail) are copied, and with no product id they act as general discounts.
            if (fvo.Descuentos != null)
            {
                resultado.descuento = fvo.Descuentos.Sum(d => d.importe);
                foreach (var d in fvo.Descuentos.Where(d => d.FacturaDetalle == null))
                {
                    var nd = new DescuentoVO
                    {
                        descuento = d.descuento,
                        idUsuario = d.idUsuario,
                        Tipo = d.Tipo,
                        valor = d.valor,
                        importe = d.importe
                    };
                    resultado.Descuentos.Add(nd);
                }
            }

            // fvo.Detalles must not be null. Each line keeps its stored total as both total and
            // totalConDtos and gets its own empty discount list.
            foreach (var det in fvo.Detalles)
            {
                var fd = new FacturaDetalleVO
                {
                    cantidad = det.cantidad,
                    descripcion = det.descripcion,
                    EsDescuento = det.EsDescuento,
                    Factura = resultado,
                    fueSugerido = det.fueSugerido,
                    idProducto = det.idProducto,
                    nombreProducto = det.nombreProducto,
                    Producto = det.Producto,
                    ProductoDescripcion = det.ProductoDescripcion,
                    iva = det.Producto == null ? new decimal?() : det.Producto.GetIVA(),
                    importeIva = det.importeIva.GetValueOrDefault(),
                    totalConDtos = det.total,
                    total = det.total,
                    idListaPrecio = det.idListaPrecio == null ? new int?() : det.idListaPrecio,
                    Descuentos = new List<DescuentoVO>(),
                    fecha = fvo.fecha
                };
                // The price is set from the stored price and rate, in the same way the discount
                // and surcharge lines are priced.
                fd.SetPrecio(det.precio, det.iva);

                if (det.Descuentos != null)
                {
                    foreach (var d in det.Descuentos)
                    {
                        // A product discount is copied only if none exists yet for that product
                        // id. Later discounts on the same line, or on another line with the same
                        // product, are skipped. A line with discounts must have a Producto.
                        if (!resultado.Descuentos.Where(des => des.idProducto == fd.Producto.id).Any())
                        {
                            var nd = new DescuentoVO
                            {
                                descuento = d.descuento,
                                idUsuario = d.idUsuario,
                                idProducto = fd.Producto.id,
                                Tipo = d.Tipo,
                                valor = d.valor,
                                importe = d.importe
                            };
                            fd.Descuentos.Add(nd);
                            resultado.Descuentos.Add(nd);
                        }
                    }
                    // The line's discount equals the sum of the discounts kept on it, which is 0
                    // when all were skipped.
                    fd.descuento = fd.Descuentos.Sum(d => d.importe);
                }
                resultado.Detalles.Add(fd);
            }
            return resultado;
        }
    }
}
