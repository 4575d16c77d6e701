/*
 * Entity Framework entity for an invoice: scalar columns with change notification, navigation
 * collections to details, discounts and linked documents, plus hand-written helpers. Traducir
 * builds a new Factura from a FacturaVO. It copies the header fields, turns the VO discounts into
 * Descuento entities linked to the invoice or to a detail, and works out per-line VAT, cost and
 * profit from the fiscal condition in Cache.Configuraciones. ObtenerDetallesYDescuentos goes the
 * other way. It flattens details and discounts into one list, and ObtenerDto turns each discount
 * into a synthetic "DTO." detail. The totals helpers read the Detalles and Descuentos collections,
 * so they only see what has been loaded into them or added to them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.Objects.DataClasses;
using System.Linq;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using ElleVex.Modelo;

namespace ElleVex.Entities {


    /* FACTURA */


    [global::System.Data.Objects.DataClasses.EdmEntityTypeAttribute(NamespaceName="PuntoDeVentaModel", Name="Factura")]
    [Serializable()]
    [DataContract(IsReference=true)]
    public partial class Factura : global::System.Data.Objects.DataClasses.EntityObject {
        #region Propiedades adicionales Factura
        /// <summary>
        /// RazonSocial and CUIT carry no EdmScalarProperty or DataMember attribute. Entity
        /// Framework therefore maps them to no column, and the DataContract serializer skips them,
        /// so their values live only on this in-memory instance.
        /// </summary>
        public string RazonSocial { get; set; }

        public string CUIT { get; set; }


        /// <summary>
        /// Each read builds a new List from Detalles. Adding to or removing from the returned list
        /// leaves the entity's own collection unchanged.
        /// </summary>
        public List<FacturaDetalle> DetallesList {
            get { return Detalles.ToList(); }
        }


        /// <summary>
        /// Same snapshot behaviour as DetallesList, over the Descuentos collection.
        /// </summary>
        public List<Descuento> DescuentosList {
            get { return Descuentos.ToList(); }
        }


        /// <summary>
        /// Returns true only when TipoFactura is loaded and its id equals TipoFacturaEnum.A or NCA.
        /// A reference that is unset or not loaded gives false instead of throwing.
        /// </summary>
        public bool EsFacturaResponsable() {
            return this.TipoFactura != null && (this.TipoFactura.id == (int)TipoFacturaEnum.A || this.TipoFactura.id == (int)TipoFacturaEnum.NCA);
        }

        /// <summary>
        /// Sums total over the details whose product reports exactly the given VAT rate, then
        /// passes the sum through BaseUtil.Round. Decimal equality ignores scale, so 21 matches
        /// 21.0. A rate that no detail uses gives a rounded 0.
        /// </summary>
        public decimal GetSubTotal(decimal iva) {
            return BaseLibrary.BaseUtil.Round(Detalles.Where(d => d.Producto.GetIVA() == iva)
                        .Sum(d => d.total));
        }

        /// <summary>
        /// Wraps the single TipoFactura in a one-element list. When the reference is not loaded,
        /// the list holds one null element rather than being empty.
        /// </summary>
        public List<TipoFactura> TiposList {
            get {
                return new List<TipoFactura>() { TipoFactura };
            }
        }

        /// <summary>
        /// Adds up total only for details that have no Descuento at all; a detail with even one
        /// discount is left out entirely. Example: details of 100 (no discount) and 50 (one
        /// discount) give 100. Empty Detalles gives 0.
        /// </summary>
        public decimal ObtenerTotalProductosSinDescuento() {
            decimal total = Detalles
                .Where(d => d.Descuentos.Count == 0)
                .Sum(d => d.total);

            return total;
        }

        /// <summary>
        /// True only when origen is exactly "impresora" (ordinal, case-sensitive) and
        /// idUsuarioAnulacion has no value. Any other origin, including null, gives false whatever
        /// the annulment state.
        /// </summary>
        public bool EsFacturaElectronicaParaDuplicar {
            get {
                if (this.origen == "impresora")
                    return !this.idUsuarioAnulacion.HasValue;

                return false;
            }
        }

        /// <summary>
        /// The null guard returns 0, which is also what Sum gives for an empty collection.
        /// </summary>
        public decimal TotalDescuentos {
            get {
                if (Descuentos == null)
                    return 0;

                return Descuentos.Sum(d => d.importe);
            }
        }

        // Los descuentos que se informan en los detalles para los DE
        // se incorporan como un detalle más.
        public List<FacturaDetalle> ObtenerDetallesYDescuentos() {
            // Details are copied in collection order, and each one is followed at once by its own
            // discount rows. The caller therefore gets each item immediately followed by its
            // discount line.
            var detalles = new List<FacturaDetalle>();

            foreach (FacturaDetalle d in Detalles) {
                detalles.Add(d);
                foreach (var desc in d.Descuentos) {
                    // A detail without a Producto passes 0, which switches off the duplicate check
                    // in ObtenerDto, so each of its discounts gets its own row.
                    ObtenerDto(detalles, desc, d.Producto == null ? 0 : d.Producto.id);
                }
            }

            // Discounts with no FacturaDetalle are invoice-level and are appended after every
            // detail. Example: detail A with one discount, detail B, and one invoice discount give
            // A, DTO.(A), B, DTO.(invoice).
            var descuentos = Descuentos.Where(d => d.FacturaDetalle == null);
            foreach (Descuento desc in descuentos)
                ObtenerDto(detalles, desc);

            return detalles;
        }

        #endregion


        #region Métodos
        /// <summary>
        /// Appends one synthetic detail standing for a discount. It has nombreProducto "DTO.", the
        /// discount text as descripcion, quantity 1, price and total both equal to the discount
        /// importe, and EsDescuento set. For idProducto &gt; 0 it first looks for an existing
        /// "DTO." row with that product id and returns without adding one if found. At most one
        /// discount row per product id is produced, even across several details or several
        /// discounts. With idProducto 0 no check is made.
        /// </summary>
        private void ObtenerDto(List<FacturaDetalle> detalles, Descuento desc, int idProducto = 0) {
            if (idProducto > 0 && detalles.Where(x => x.nombreProducto == "DTO."
                            && x.idProducto == idProducto).FirstOrDefault() != null)
                return;

            var d = new FacturaDetalle {
                nombreProducto = "DTO.", // Texto del Item
                descripcion = desc.descuento,  // Detalles del Descuento = Donde se explica
                cantidad = 1,
                precio = desc.importe,
                total = desc.importe,
                idProducto = idProducto,
                EsDescuento = true // Es importante el Flag
            };
            detalles.Add(d);
            // The new detail sits only in a plain List. If it nevertheless reports the Added
            // state, it is detached from GlobalEntities.Modelo so that a later SaveChanges on that
            // context does not insert it.
            if (d.EntityState == System.Data.EntityState.Added)
                ElleVex.Entities.GlobalEntities.Modelo.Detach(d);
        }

        private decimal ObtenerValorDescuento(decimal descuento) {
            return this.ObtenerTotalProductosSinDescuento() * descuento / 100;
        }

        /// <summary>
        /// Builds a new Factura that no context tracks. It sets the header fields first, then fresh
        /// empty Descuentos and Detalles collections, then the invoice-level discounts, then one
        /// FacturaDetalle per VO detail. When the fiscal condition is "responsable", it can
        /// overwrite fdvo.importeIva, so the passed value object is modified as well.
        /// </summary>
        public static Entities.Factura Traducir(ElleVex.Entities.ValueObjects.FacturaVO fvo) {
            // Divisor applied to line cost and profit only when PesoBalanzaCodigoBarras is on and
            // the product has gramos > 0.
            int GR_GAN_DIV_PARA_ACTUALIZAR_STOCK = 1000;
            // idTipoPago prefers TipoPagoClienteSeleccionado when it is positive; 0 or less falls
            // back to fvo.idTipoPago. importeIVA is read by index, 1 into importeIva105 and 2 into
            // importeIva, so the array needs at least three entries. fechaSinHora keeps only the
            // date part. idFacturaAnuladaNC stays null when FacturaAnularNC is not set.
            var factura = new Factura {
                subtotal = fvo.subtotal,
                total = fvo.total,
                idTipoPago = fvo.TipoPagoClienteSeleccionado > 0 ? fvo.TipoPagoClienteSeleccionado : fvo.idTipoPago,
                idUsuarioVenta = fvo.idUsuarioVendedor,
                fecha = fvo.fecha,
                fechaSinHora = fvo.fecha.Date,
                idCliente = fvo.idCliente,
                importeIva105 = fvo.importeIVA[1],
                importeIva = fvo.importeIVA[2],
                numero = fvo.numero
                ,
                vuelto = fvo.Vuelto,
                recargo = fvo.ImporteRecargo
                ,
                origen = fvo.origen,
                idFacturaAnuladaNC = fvo.FacturaAnularNC == null ? (int?)null : fvo.FacturaAnularNC.id
            };

            // Both collections are replaced with empty EntityCollections before anything is added,
            // so the loops below start from nothing.
            factura.Descuentos = new System.Data.Objects.DataClasses.EntityCollection<Descuento>();
            factura.Detalles = new System.Data.Objects.DataClasses.EntityCollection<FacturaDetalle>();

            if (fvo.Descuentos != null) {
                // descuento totals every discount in the VO, including product-level ones. Only
                // those with idProducto 0 become invoice-level entities here; product discounts
                // are created from each detail's own list in the detail loop.
                factura.descuento = fvo.Descuentos.Sum(d => d.importe);
                foreach (var d in fvo.Descuentos.Where(x => x.idProducto == 0)) {
                    Descuento desc = new Descuento {
                        descuento = d.descuento,
                        idUsuario = d.idUsuario,
                        Tipo = d.Tipo,
                        valor = d.valor,
                        importe = d.importe
                    };
                    // Only the EntityKey of the TipoDescuento reference is set. This links by id
                    // without loading or creating a TipoDescuento object.
                    desc.TipoDescuentoReference.EntityKey = new System.Data.EntityKey("PuntoDeVentaEntities.TipoDescuento", "id", d.idTipoDescuento);
                    factura.Descuentos.Add(desc);
                }
            }

            foreach (ElleVex.Entities.ValueObjects.FacturaDetalleVO fdvo in fvo.Detalles) {
                // totalSinIVA starts as the discounted line total. It changes only when the
                // configured condicionFiscal equals "responsable", compared case-insensitively.
                decimal totalSinIVA = fdvo.totalConDtos;

                if (Cache.Configuraciones.condicionFiscal.ToLower() == "responsable") {
                    if (!fvo.EsFacturaResponsable() && fdvo.Producto != null) {
                        // For a product line on an invoice that is not A or NCA, totalConDtos is
                        // treated as VAT-inclusive and the VAT part is extracted: total / (1 +
                        // iva/100) * (iva/100). Example: 121 at iva 21 gives 121 / 1.21 = 100,
                        // times 0.21 = 21. The result overwrites fdvo.importeIva and is then
                        // copied into the detail.
                        fdvo.importeIva = (fdvo.totalConDtos / (1 + (decimal)fdvo.iva / 100)) * ((decimal)fdvo.iva / 100);
                    }
                    // On an A or NCA invoice, a product line's total is taken as already net.
                    // Otherwise the net is the total minus importeIva, for example 121 - 21 = 100.
                    // Lines without a Producto always subtract whatever importeIva the VO carries.
                    totalSinIVA = (fvo.EsFacturaResponsable() && fdvo.Producto != null) ? fdvo.totalConDtos : fdvo.totalConDtos - fdvo.importeIva;

                }
                // cost = cantidad × costoPromedio and ganancia = totalSinIVA − cost. Example:
                // cantidad 2, costoPromedio 30 and totalSinIVA 100 give cost 60 and profit 40.
                // Lines without a product get null iva, cost and profit. A precioSenia of 0 or
                // less is stored as null.
                var detalle = new Entities.FacturaDetalle {
                    cantidad = fdvo.cantidad,
                    descripcion = fdvo.descripcion,
                    EsDescuento = fdvo.EsDescuento,
                    Factura = factura,
                    fueSugerido = fdvo.fueSugerido,
                    idProducto = fdvo.idProducto,
                    nombreProducto = fdvo.nombreProducto,
                    precio = fdvo.precio,
                    Producto = fdvo.Producto,
                    ProductoDescripcion = fdvo.ProductoDescripcion,
                    total = fdvo.totalConDtos,
                    iva = fdvo.Producto == null ? (decimal?)null : fdvo.Producto.GetIVA(),
                    importeIva = fdvo.importeIva,
                    idListaPrecio = fdvo.idListaPrecio ?? null,
                    fecha = fvo.fecha,
                    origen = fvo.origen,
                    costo = fdvo.Producto == null ? (decimal?)null : (fdvo.cantidad * fdvo.Producto.costoPromedio),
                    ganancia = fdvo.Producto == null ? (decimal?)null : totalSinIVA - (fdvo.cantidad * fdvo.Producto.costoPromedio),
                    precioSenia = fdvo.precioSenia > 0 ? (decimal?)fdvo.precioSenia : (decimal?)null,
                };

                if (Cache.Configuraciones != null && Cache.Configuraciones.PesoBalanzaCodigoBarras
                    && fdvo.Producto != null && fdvo.Producto.gramos > 0) {
                    // Cost and profit are recomputed with the cost divided by 1000. Example:
                    // cantidad 500 and costoPromedio 20 give cost 10, and with totalSinIVA 100 the
                    // profit is 90.
                    detalle.costo = fdvo.Producto == null ? (decimal?)null : fdvo.cantidad * fdvo.Producto.costoPromedio / GR_GAN_DIV_PARA_ACTUALIZAR_STOCK;
                    detalle.ganancia = fdvo.Producto == null ? (decimal?)null : totalSinIVA - (fdvo.cantidad * fdvo.Producto.costoPromedio / GR_GAN_DIV_PARA_ACTUALIZAR_STOCK);
                }


                if (fdvo.Descuentos != null) {
                    foreach (var d in fdvo.Descuentos) {
                        if (!factura.Descuentos.Where(d2 => d2.FacturaDetalle == detalle).Any()) {
                            Descuento desc = new Descuento {
                                descuento = d.descuento,
                                idUsuario = d.idUsuario,
                                Tipo = d.Tipo,
                                valor = d.valor,
                                importe = d.importe,
                            };
                            desc.TipoDescuentoReference.EntityKey = new System.Data.EntityKey("PuntoDeVentaEntities.TipoDescuento", "id", d.idTipoDescuento);
                            // The discount goes into both collections. It is tied to this detail
                            // and also appears in factura.Descuentos with FacturaDetalle set,
                            // which is how ObtenerDetallesYDescuentos tells detail discounts apart
                            // from invoice-level ones.
                            detalle.Descuentos.Add(desc);
                            factura.Descuentos.Add(desc);
                        }
                    }
                    // detalle.descuento sums every discount the VO lists for the line. It is
                    // computed from fdvo.Descuentos, not from the Descuento entities created
                    // above.
                    detalle.descuento = fdvo.Descuentos.Sum(d => d.importe);
                }

                // Each detail is added only after its cost, profit and discounts are final.
                factura.Detalles.Add(detalle);
            }

            return factura;
        }



        /// <summary>
        /// Crear un nuevo objeto factura.
        /// </summary>
        /// <param name="id">Propiedad escalar inicial de la id.</param>
        /// <param name="fecha">Valor inicial de la propiedad escalar fecha.</param>
        /// <param name="subtotal">Valor inicial de la propiedad escalar subtotal.</param>
        /// <param name="total">Valor inicial de la propiedad escalar total.</param>
        /// <param name="idUsuario">Valor inicial de la propiedad escalar idUsuario.</param>
        /// <param name="iva">Valor inicial de la propiedad escalar iva.</param>
        /// <param name="descuento">Valor inicial de la propiedad escalar descuento.</param>
        public static Factura CreateFactura(global::System.Int32 id, global::System.DateTime fecha, global::System.Decimal subtotal, global::System.Decimal total, global::System.Int32 idUsuario, global::System.Decimal iva, global::System.Decimal descuento) {
            // Fills exactly the columns marked IsNullable=false: id, fecha, subtotal, total,
            // idUsuario, iva and descuento. Every other property keeps its default.
            Factura factura = new Factura();
            factura.id = id;
            factura.fecha = fecha;
            factura.subtotal = subtotal;
            factura.total = total;
            factura.idUsuario = idUsuario;
            factura.iva = iva;
            factura.descuento = descuento;
            return factura;
        }
        #endregion


        #region Propiedades primitivas
        [EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Int32 id {
            get {
                return this._id;
            }
            set {
                // Unlike the other scalar setters, id raises its notifications only when the value
                // actually differs. The others report a change on every assignment, even of the
                // same value.
                if ((this._id != value)) {
                    this.Onidchanging(value);
                    // ReportPropertyChanging must come before the field write and
                    // ReportPropertyChanged after it, so the change tracker can record the
                    // original value and then the new one.
                    this.ReportPropertyChanging("id");
                    this._id = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                    this.ReportPropertyChanged("id");
                    this.Onidchanged();
                }
            }
        }
        private global::System.Int32 _id;
        /// <summary>
        /// If no part of the partial class implements these hooks, the calls to them do nothing.
        /// </summary>
        partial void Onidchanging(global::System.Int32 value);
        partial void Onidchanged();

        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public global::System.String numero {
            get {
                return this._numero;
            }
            set {
                this.onnumeroChanging(value);
                this.ReportPropertyChanging("numero");
                // The second argument true lets SetValidValue accept null; with false a null would
                // throw, so the flag must match IsNullable in the attribute.
                this._numero = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("numero");
                this.onnumeroChanged();
            }
        }
        private global::System.String _numero;
        partial void onnumeroChanging(global::System.String value);
        partial void onnumeroChanged();

        /// <summary>
        /// Non-nullable; Traducir also derives fechaSinHora from it.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.DateTime fecha {
            get {
                return this._fecha;
            }
            set {
                this.onfechaChanging(value);
                this.ReportPropertyChanging("fecha");
                this._fecha = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("fecha");
                this.onfechaChanged();
            }
        }
        private global::System.DateTime _fecha;
        partial void onfechaChanging(global::System.DateTime value);
        partial void onfechaChanged();

        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public global::System.String sucursal {
            get {
                return this._sucursal;
            }
            set {
                this.onsucursalChanging(value);
                this.ReportPropertyChanging("sucursal");
                this._sucursal = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("sucursal");
                this.onsucursalChanged();
            }
        }
        private global::System.String _sucursal;
        partial void onsucursalChanging(global::System.String value);
        partial void onsucursalChanged();

        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Decimal subtotal {
            get {
                return this._subtotal;
            }
            set {
                this.onsubtotalChanging(value);
                this.ReportPropertyChanging("subtotal");
                this._subtotal = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("subtotal");
                this.onsubtotalChanged();
            }
        }
        private global::System.Decimal _subtotal;
        partial void onsubtotalChanging(global::System.Decimal value);
        partial void onsubtotalChanged();

        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Decimal total {
            get {
                return this._total;
            }
            set {
                this.ontotalChanging(value);
                this.ReportPropertyChanging("total");
                this._total = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("total");
                this.ontotalChanged();
            }
        }
        private global::System.Decimal _total;
        partial void ontotalChanging(global::System.Decimal value);
        partial void ontotalChanged();

        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Int32 idUsuario {
            get {
                return this._idUsuario;
            }
            set {
                this.onidUsuarioChanging(value);
                this.ReportPropertyChanging("idUsuario");
                this._idUsuario = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("idUsuario");
                this.onidUsuarioChanged();
            }
        }
        private global::System.Int32 _idUsuario;
        partial void onidUsuarioChanging(global::System.Int32 value);
        partial void onidUsuarioChanged();

        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public Nullable<global::System.DateTime> fechaAnulacion {
            get {
                return this._fechaAnulacion;
            }
            set {
                this.onfechaAnulacionChanging(value);
                this.ReportPropertyChanging("fechaAnulacion");
                this._fechaAnulacion = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("fechaAnulacion");
                this.onfechaAnulacionChanged();
            }
        }
        private Nullable<global::System.DateTime> _fechaAnulacion;
        partial void onfechaAnulacionChanging(Nullable<global::System.DateTime> value);
        partial void onfechaAnulacionChanged();

        /// <summary>
        /// EsFacturaElectronicaParaDuplicar treats any value here as an annulled invoice.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public Nullable<global::System.Int32> idUsuarioAnulacion {
            get {
                return this._idUsuarioAnulacion;
            }
            set {
                this.onidUsuarioAnulacionChanging(value);
                this.ReportPropertyChanging("idUsuarioAnulacion");
                this._idUsuarioAnulacion = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("idUsuarioAnulacion");
                this.onidUsuarioAnulacionChanged();
            }
        }
        private Nullable<global::System.Int32> _idUsuarioAnulacion;
        partial void onidUsuarioAnulacionChanging(Nullable<global::System.Int32> value);
        partial void onidUsuarioAnulacionChanged();

        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Decimal iva {
            get {
                return this._iva;
            }
            set {
                this.onivaChanging(value);
                this.ReportPropertyChanging("iva");
                this._iva = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("iva");
                this.onivaChanged();
            }
        }
        private global::System.Decimal _iva;
        partial void onivaChanging(global::System.Decimal value);
        partial void onivaChanged();

        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public Nullable<global::System.Int32> idTipoPago {
            get {
                return this._idTipoPago;
            }
            set {
                this.onidTipoPagoChanging(value);
                this.ReportPropertyChanging("idTipoPago");
                this._idTipoPago = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("idTipoPago");
                this.onidTipoPagoChanged();
            }
        }
        private Nullable<global::System.Int32> _idTipoPago;
        partial void onidTipoPagoChanging(Nullable<global::System.Int32> value);
        partial void onidTipoPagoChanged();

        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public Nullable<global::System.Int32> idUsuarioVenta {
            get {
                return this._idUsuarioVenta;
            }
            set {
                this.onidUsuarioVentaChanging(value);
                this.ReportPropertyChanging("idUsuarioVenta");
                this._idUsuarioVenta = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("idUsuarioVenta");
                this.onidUsuarioVentaChanged();
            }
        }
        private Nullable<global::System.Int32> _idUsuarioVenta;
        partial void onidUsuarioVentaChanging(Nullable<global::System.Int32> value);
        partial void onidUsuarioVentaChanged();

        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public Nullable<global::System.Int32> idCliente {
            get {
                return this._idCliente;
            }
            set {
                this.onidClienteChanging(value);
                this.ReportPropertyChanging("idCliente");
                this._idCliente = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("idCliente");
                this.onidClienteChanged();
            }
        }
        private Nullable<global::System.Int32> _idCliente;
        partial void onidClienteChanging(Nullable<global::System.Int32> value);
        partial void onidClienteChanged();

        /// <summary>
        /// Non-nullable. Traducir sets it to the sum of all VO discounts, and CreateFactura
        /// requires it.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Decimal descuento {
            get {
                return this._descuento;
            }
            set {
                this.ondescuentoChanging(value);
                this.ReportPropertyChanging("descuento");
                this._descuento = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("descuento");
                this.ondescuentoChanged();
            }
        }
        private global::System.Decimal _descuento;
        partial void ondescuentoChanging(global::System.Decimal value);
        partial void ondescuentoChanged();

        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public Nullable<global::System.Decimal> importeIva {
            get {
                return this._importeIva;
            }
            set {
                this.onimporteIvaChanging(value);
                this.ReportPropertyChanging("importeIva");
                this._importeIva = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("importeIva");
                this.onimporteIvaChanged();
            }
        }
        private Nullable<global::System.Decimal> _importeIva;
        partial void onimporteIvaChanging(Nullable<global::System.Decimal> value);
        partial void onimporteIvaChanged();

        /// <summary>
        /// Traducir fills this from importeIVA[1], while importeIva takes importeIVA[2].
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public Nullable<global::System.Decimal> importeIva105 {
            get {
                return this._importeIva105;
            }
            set {
                this.onimporteIva105Changing(value);
                this.ReportPropertyChanging("importeIva105");
                this._importeIva105 = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("importeIva105");
                this.onimporteIva105Changed();
            }
        }
        private Nullable<global::System.Decimal> _importeIva105;
        partial void onimporteIva105Changing(Nullable<global::System.Decimal> value);
        partial void onimporteIva105Changed();

        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public Nullable<global::System.Decimal> vuelto {
            get {
                return this._vuelto;
            }
            set {
                this.onvueltoChanging(value);
                this.ReportPropertyChanging("vuelto");
                this._vuelto = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("vuelto");
                this.onvueltoChanged();
            }
        }
        private Nullable<global::System.Decimal> _vuelto;
        partial void onvueltoChanging(Nullable<global::System.Decimal> value);
        partial void onvueltoChanged();

        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public Nullable<global::System.Decimal> recargo {
            get {
                return this._recargo;
            }
            set {
                this.onrecargoChanging(value);
                this.ReportPropertyChanging("recargo");
                this._recargo = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("recargo");
                this.onrecargoChanged();
            }
        }
        private Nullable<global::System.Decimal> _recargo;
        partial void onrecargoChanging(Nullable<global::System.Decimal> value);
        partial void onrecargoChanged();

        /// <summary>
        /// Traducir stores fecha.Date here, so the time part is always midnight.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public Nullable<global::System.DateTime> fechaSinHora {
            get {
                return this._fechaSinHora;
            }
            set {
                this.onfechaSinHoraChanging(value);
                this.ReportPropertyChanging("fechaSinHora");
                this._fechaSinHora = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("fechaSinHora");
                this.onfechaSinHoraChanged();
            }
        }
        private Nullable<global::System.DateTime> _fechaSinHora;
        partial void onfechaSinHoraChanging(Nullable<global::System.DateTime> value);
        partial void onfechaSinHoraChanged();

        /// <summary>
        /// Compared against "impresora" in EsFacturaElectronicaParaDuplicar; Traducir also copies
        /// it onto each detail.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public global::System.String origen {
            get {
                return this._origen;
            }
            set {
                this.onorigenChanging(value);
                this.ReportPropertyChanging("origen");
                this._origen = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("origen");
                this.onorigenChanged();
            }
        }
        private global::System.String _origen;
        partial void onorigenChanging(global::System.String value);
        partial void onorigenChanged();

        /// <summary>
        /// Null unless Traducir received a FacturaAnularNC, in which case it holds that invoice's
        /// id.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public Nullable<global::System.Int32> idFacturaAnuladaNC {
            get {
                return this._idFacturaAnuladaNC;
            }
            set {
                this.onidFacturaAnuladaNCChanging(value);
                this.ReportPropertyChanging("idFacturaAnuladaNC");
                this._idFacturaAnuladaNC = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("idFacturaAnuladaNC");
                this.onidFacturaAnuladaNCChanged();
            }
        }
        private Nullable<global::System.Int32> _idFacturaAnuladaNC;
        partial void onidFacturaAnuladaNCChanging(Nullable<global::System.Int32> value);
        partial void onidFacturaAnuladaNCChanged();

        #endregion

        #region Propiedades de navegación

        /// <summary>
        /// The getter asks the RelationshipManager for the FK_Descuentos_Facturas collection on
        /// every read. The collection holds only discounts that were loaded or added.
        /// </summary>
        [XmlIgnoreAttribute()]
        [SoapIgnoreAttribute()]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("PuntoDeVentaModel", "FK_Descuentos_Facturas", "FacturaDescuento")]
        public global::System.Data.Objects.DataClasses.EntityCollection<Descuento> Descuentos {
            get {
                return ((global::System.Data.Objects.DataClasses.IEntityWithRelationships)(this)).RelationshipManager.GetRelatedCollection<Descuento>("PuntoDeVentaModel.FK_Descuentos_Facturas", "FacturaDescuento");
            }
            set {
                // Assigning null does nothing, so a collection cannot be cleared this way. A
                // non-null value goes to InitializeRelatedCollection, which is how Traducir
                // installs its empty collections.
                if ((value != null)) {
                    ((global::System.Data.Objects.DataClasses.IEntityWithRelationships)(this)).RelationshipManager.InitializeRelatedCollection<Descuento>("PuntoDeVentaModel.FK_Descuentos_Facturas", "FacturaDescuento", value);
                }
            }
        }


        /// <summary>
        /// Value is null until the reference has been loaded or set, which is why
        /// EsFacturaResponsable checks it first.
        /// </summary>
        [XmlIgnoreAttribute()]
        [SoapIgnoreAttribute()]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("PuntoDeVentaModel", "FK_Facturas_TiposFactura", "TipoFactura")]
        public TipoFactura TipoFactura {
            get {
                return ((global::System.Data.Objects.DataClasses.IEntityWithRelationships)(this)).RelationshipManager.GetRelatedReference<TipoFactura>("PuntoDeVentaModel.FK_Facturas_TiposFactura", "TipoFactura").Value;
            }
            set {
                ((global::System.Data.Objects.DataClasses.IEntityWithRelationships)(this)).RelationshipManager.GetRelatedReference<TipoFactura>("PuntoDeVentaModel.FK_Facturas_TiposFactura", "TipoFactura").Value = value;
            }
        }

        /// <summary>
        /// Exposes the reference object itself for Load calls or EntityKey assignment.
        /// Browsable(false) hides it from property grids.
        /// </summary>
        [BrowsableAttribute(false)]
        [DataMemberAttribute()]
        public global::System.Data.Objects.DataClasses.EntityReference<TipoFactura> TipoFacturaReference {
            get {
                return ((global::System.Data.Objects.DataClasses.IEntityWithRelationships)(this)).RelationshipManager.GetRelatedReference<TipoFactura>("PuntoDeVentaModel.FK_Facturas_TiposFactura", "TipoFactura");
            }
            set {
                if ((value != null)) {
                    ((global::System.Data.Objects.DataClasses.IEntityWithRelationships)(this)).RelationshipManager.InitializeRelatedReference<TipoFactura>("PuntoDeVentaModel.FK_Facturas_TiposFactura", "TipoFactura", value);
                }
            }
        }


        /// <summary>
        /// The collection that the totals helpers, ObtenerDetallesYDescuentos and Traducir all read
        /// or fill.
        /// </summary>
        [XmlIgnoreAttribute()]
        [SoapIgnoreAttribute()]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("PuntoDeVentaModel", "FK_FacturasDetalles_Facturas", "FacturaDetalle")]
        public global::System.Data.Objects.DataClasses.EntityCollection<FacturaDetalle> Detalles {
            get {
                return ((global::System.Data.Objects.DataClasses.IEntityWithRelationships)(this)).RelationshipManager.GetRelatedCollection<FacturaDetalle>("PuntoDeVentaModel.FK_FacturasDetalles_Facturas", "FacturaDetalle");
            }
            set {
                if ((value != null)) {
                    ((global::System.Data.Objects.DataClasses.IEntityWithRelationships)(this)).RelationshipManager.InitializeRelatedCollection<FacturaDetalle>("PuntoDeVentaModel.FK_FacturasDetalles_Facturas", "FacturaDetalle", value);
                }
            }
        }


        /// <summary>
        /// XmlIgnore and SoapIgnore keep this collection out of XML and SOAP serialization, while
        /// DataMember keeps it in DataContract serialization. The same attribute set is used on
        /// every collection in this region.
        /// </summary>
        [XmlIgnoreAttribute()]
        [SoapIgnoreAttribute()]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("PuntoDeVentaModel", "FK_CtaCte_Factura", "CtaCte")]
        public global::System.Data.Objects.DataClasses.EntityCollection<CtaCte> CtaCte {
            get {
                return ((global::System.Data.Objects.DataClasses.IEntityWithRelationships)(this)).RelationshipManager.GetRelatedCollection<CtaCte>("PuntoDeVentaModel.FK_CtaCte_Factura", "CtaCte");
            }
            set {
                if ((value != null)) {
                    ((global::System.Data.Objects.DataClasses.IEntityWithRelationships)(this)).RelationshipManager.InitializeRelatedCollection<CtaCte>("PuntoDeVentaModel.FK_CtaCte_Factura", "CtaCte", value);
                }
            }
        }


        /// <summary>
        /// Same pattern for FK_Presupuesto_Factura: a lazily resolved related collection whose
        /// setter ignores null.
        /// </summary>
        [XmlIgnoreAttribute()]
        [SoapIgnoreAttribute()]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("PuntoDeVentaModel", "FK_Presupuesto_Factura", "Presupuesto")]
        public global::System.Data.Objects.DataClasses.EntityCollection<Presupuesto> Presupuesto {
            get {
                return ((global::System.Data.Objects.DataClasses.IEntityWithRelationships)(this)).RelationshipManager.GetRelatedCollection<Presupuesto>("PuntoDeVentaModel.FK_Presupuesto_Factura", "Presupuesto");
            }
            set {
                if ((value != null)) {
                    ((global::System.Data.Objects.DataClasses.IEntityWithRelationships)(this)).RelationshipManager.InitializeRelatedCollection<Presupuesto>("PuntoDeVentaModel.FK_Presupuesto_Factura", "Presupuesto", value);
                }
            }
        }


        /// <summary>
        /// Same pattern for FK_Remito_Factura.
        /// </summary>
        [XmlIgnoreAttribute()]
        [SoapIgnoreAttribute()]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("PuntoDeVentaModel", "FK_Remito_Factura", "Remito")]
        public global::System.Data.Objects.DataClasses.EntityCollection<Remito> Remito {
            get {
                return ((global::System.Data.Objects.DataClasses.IEntityWithRelationships)(this)).RelationshipManager.GetRelatedCollection<Remito>("PuntoDeVentaModel.FK_Remito_Factura", "Remito");
            }
            set {
                if ((value != null)) {
                    ((global::System.Data.Objects.DataClasses.IEntityWithRelationships)(this)).RelationshipManager.InitializeRelatedCollection<Remito>("PuntoDeVentaModel.FK_Remito_Factura", "Remito", value);
                }
            }
        }


        /// <summary>
        /// Same pattern for FK_Recibo_Factura.
        /// </summary>
        [XmlIgnoreAttribute()]
        [SoapIgnoreAttribute()]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("PuntoDeVentaModel", "FK_Recibo_Factura", "Recibo")]
        public global::System.Data.Objects.DataClasses.EntityCollection<Recibo> Recibo {
            get {
                return ((global::System.Data.Objects.DataClasses.IEntityWithRelationships)(this)).RelationshipManager.GetRelatedCollection<Recibo>("PuntoDeVentaModel.FK_Recibo_Factura", "Recibo");
            }
            set {
                if ((value != null)) {
                    ((global::System.Data.Objects.DataClasses.IEntityWithRelationships)(this)).RelationshipManager.InitializeRelatedCollection<Recibo>("PuntoDeVentaModel.FK_Recibo_Factura", "Recibo", value);
                }
            }
        }


        /// <summary>
        /// Same pattern for FK_Pago_Factura. None of the helpers in this class read Pago, Recibo,
        /// Remito, Presupuesto or CtaCte.
        /// </summary>
        [XmlIgnoreAttribute()]
        [SoapIgnoreAttribute()]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("PuntoDeVentaModel", "FK_Pago_Factura", "Pago")]
        public global::System.Data.Objects.DataClasses.EntityCollection<Pago> Pago {
            get {
                return ((global::System.Data.Objects.DataClasses.IEntityWithRelationships)(this)).RelationshipManager.GetRelatedCollection<Pago>("PuntoDeVentaModel.FK_Pago_Factura", "Pago");
            }
            set {
                if ((value != null)) {
                    ((global::System.Data.Objects.DataClasses.IEntityWithRelationships)(this)).RelationshipManager.InitializeRelatedCollection<Pago>("PuntoDeVentaModel.FK_Pago_Factura", "Pago", value);
                }
            }
        }

        #endregion
    }
}
