/*
 * Records supplier purchase invoices and their purchase lines, moves stock in or out, posts
 * supplier current-account and cash movements, and links RFID tags to products. It also consumes
 * purchase lots when sales or delivery notes reduce stock, pricing each portion at its lot's unit
 * price. The lot order is either oldest-first ("PEPS") or newest-first, taken from configuration.
 * ObtenerComprasOrdenadas or ObtenerComprasOrdenadasDevolucion fills the shared comprasOrdenadas
 * list, and the Asentar methods then walk that list, so the fill must run first on the same
 * instance. Data access mixes the Entity Framework context in GlobalEntities.Modelo with Dapper
 * queries on fresh connections.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Linq;
using ElleVex.Entities;
using Dapper;
using System.Data;
using ElleVex.Entities.ValueObjects;
using BaseLibrary;
using ElleVex.Modelo.Entities.ValueObjects;
#region Documentation
/*
IMPORTANTE: CALCULO DE GANANCIAS CON PRECIO PONDERADO (en base a las compras del ultimo mes):
          1 - Multiplico (sumo, en el caso de muchas compras) La cantidad comprada por su precio unitario
          2 - Sumo las cantidades de las compras
          3 - Divido la sumatoria del primer paso por la del segundo
CUANDO SE CALCULA EL PRECIO PONDERADO DEBEN INCLUIRSE LAS COMPRAS DE TODA UNA TEMPORADA A LA VEZ
CON EL FIN DE REPARTIR EL COSTO DE FLETE Y DEMÁS GASTOS ADMINISTRATIVOS EQURITATIVAMENTE
COMO EN ESTE CASO NO HAY VALORES QUE REPRESENTEN EL FLETE NI LOS GASTOS ADMIN EN LA BASE
SIMPLEMENTE COMPLETO LA TEMPORADA Y CALCULO LA GANANCIA
EN CASO DE INCLUIR OTROS COSTOS COMO IVA O DTO HAY QUE SEGUIR OTROS PASOS PERO ES IGUAL EN ESE SENTIDO
*/
#endregion

namespace ElleVex.Modelo
{
    /// <summary>
    /// Usuario, inherited from OrquestadorBase, is set in the constructor and later written into
    /// RFID rows by AgregarTagRFID.
    /// </summary>
    public class OrquestadorCompra : OrquestadorBase
    {
        #region Declarations
        /// <summary>
        /// Read once in the constructor, so a configuration change made later is not seen by this
        /// instance. "PEPS" selects ascending invoice date, and any other value gives descending
        /// date.
        /// </summary>
        string ordenSalida;
        /// <summary>
        /// Overwritten by each ObtenerComprasOrdenadas or ObtenerComprasOrdenadasDevolucion call.
        /// The rows are tracked entities of GlobalEntities.Modelo, so changes to cantidadRestante
        /// reach the database only when that context is saved.
        /// </summary>
        List<Compra> comprasOrdenadas;
        /// <summary>
        /// Shared stock orchestrator used by the Asentar methods to write one stock movement per
        /// consumed lot. IngresarFacturaCompra creates its own instances instead.
        /// </summary>
        OrquestadorStock orq;
        #endregion

        #region Constructor
        public OrquestadorCompra()
        {
            // Copied from the global session user so that RFID rows record who created or
            // reassigned them.
            this.Usuario = Modelo.Global.Usuario;
            ordenSalida = Cache.Configuraciones.disminucionStock;
            orq = new OrquestadorStock();
        }
        #endregion

        #region Methods

        /// <summary>
        /// Both date bounds are inclusive and the list is newest first. Any exception is caught and
        /// returned inside the result object, with the error flag set, instead of being thrown.
        /// </summary>
        public ResultadoOperacionGenerica<List<FacturaCompra>> ObtenerFacturasCompletas(DateTime fechaDesde, DateTime fechaHasta)
        {
            try
            {
                // The end date is extended by DiaCompleto so that invoices later on that day are
                // included.
                fechaHasta = BaseUtil.DiaCompleto(fechaHasta);
                // The Include paths load purchases, their products and categories, invoice type
                // and supplier in the same query. Callers can then navigate these without further
                // loads.
                List<FacturaCompra> facturas = GlobalEntities.Modelo.FacturaCompra.Include("Compra")
                                                                                    .Include("TipoFactura")
                                                                                    .Include("Proveedor")
                                                                                    .Include("Compra.Producto")
                                                                                    .Include("Compra.Producto.Categoria")
                                                                                    .Where(f => f.fecha >= fechaDesde && f.fecha <= fechaHasta)
                                                                                    .OrderByDescending(f => f.fecha).ToList();
                return new ResultadoOperacionGenerica<List<FacturaCompra>>("Las facturas se han obtenido correctamente", facturas);
            }
            catch (Exception ex)
            {

                return new ResultadoOperacionGenerica<List<FacturaCompra>>(true, "No se han podido obtener las facturas.", ex);
            }
        }

        /// <summary>
        /// For an enum, GetHashCode returns the underlying integer, so the type id is compared with
        /// the numeric values of the three credit-note members. A null type counts as a regular
        /// invoice.
        /// </summary>
        private Boolean EsNotaCredito(TipoFactura tf)
        {
            if (tf == null)
            {
                return false;
            }

            if (tf.id == TipoFacturaEnum.NCA.GetHashCode() ||
                tf.id == TipoFacturaEnum.NCB.GetHashCode() ||
                tf.id == TipoFacturaEnum.NCC.GetHashCode())
                return true;
            else
                return false;
        }

        /// <summary>
        /// Matches only on supplier and invoice number, ignoring the invoice type. For example, an
        /// invoice and a credit note with the same number for the same supplier are treated as a
        /// duplicate here, though InsertarCompra's check would not treat them so.
        /// </summary>
        public bool ExisteFC(FacturaCompraVO facturaCompra)
        {
            bool existe = false;
            // The using block disposes the connection even if the query throws. The explicit Close
            // only matters on the normal path.
            using (var cn = GlobalEntities.Connection)
            {
                cn.Open();
                existe = cn.Query<int>("SELECT id FROM FacturaCompra where idProveedor = @id AND numeroFactura = @NumeroFactura",
                                        new { id = facturaCompra.Proveedor.id, NumeroFactura = facturaCompra.NumeroFactura }).Any();
                cn.Close();
            }
            return existe;
        }

        /// <summary>
        /// Steps run in a fixed order: insert the header and read its id, open the branch XML,
        /// write purchase lines (only for non-credit notes), move stock in or out, post
        /// current-account movements, post a cash payment for cash invoices, save perceptions, then
        /// close the XML. Stock and account steps are skipped entirely when the invoice has no
        /// products, as with an invoice that carries only perceptions.
        /// </summary>
        public FacturaCompraVO IngresarFacturaCompra(FacturaCompraVO facturaCompra, IEnumerable<FacturaPercepcionVO> percepciones = null,
                                                    Boolean actualizarPrecioUnitario = true, bool actualizarPrecioFinal = false)
        {
            // Collects every branch-sync XML fragment produced along the way. The result is
            // returned in XmlSucursales.
            StringBuilder sb = new StringBuilder();

            // If no number is given, a fixed all-zero number is used so the column always has a
            // value.
            var numeroFactura = (string.IsNullOrEmpty(facturaCompra.NumeroFactura)) ? "0000-00000000" : facturaCompra.NumeroFactura;
            var idProveedor = facturaCompra.Proveedor.id;
            // A missing purchase date becomes the current time for the header only. The stock
            // calls further down receive the original, possibly null, FechaCompra.
            var fecha = facturaCompra.FechaCompra.HasValue ? facturaCompra.FechaCompra.Value : DateTime.Now;
            // A missing type, or a type id of zero or less, is stored as NULL rather than as an
            // invalid foreign key.
            var idTipoFactura = facturaCompra.TipoFactura != null && facturaCompra.TipoFactura.id > 0 ? facturaCompra.TipoFactura.id : (int?)null;
            var total = facturaCompra.Total;
            var descuento = facturaCompra.Descuento;
            var iva = facturaCompra.IVA;
            var importeIva = facturaCompra.ImporteIVA;
            var otrosimpuestos = facturaCompra.OtrosImpuestos;
            var idtipopago = facturaCompra.IdTipoPago;
            // The branch-sync id is generated unless the caller already provided one. This lets a
            // record that arrives from a branch keep the id it had there.
            var facCSucId = !string.IsNullOrEmpty(facturaCompra.facCSucId) ? facturaCompra.facCSucId : Guid.NewGuid().ToString();
                                                   
            // The property names must match the @-parameters of the INSERT below, because Dapper
            // binds parameters by name from this object.
            var j = new
            {
                numeroFactura = numeroFactura,
                idProveedor = idProveedor,
                fecha = fecha,
                idTipoFactura = idTipoFactura,
                total = total,
                descuento = descuento,
                iva = iva,
                importeIva = importeIva,
                otrosimpuestos = otrosimpuestos,
                idtipopago = idtipopago,
                facCSucId = facCSucId
            };

            // The exact values about to be inserted are written to the log before the database is
            // touched.
            BaseUtil.LogText(Newtonsoft.Json.JsonConvert.SerializeObject(j), true);

            using (var cn = GlobalEntities.Connection)
            {
                cn.Open();
                // facCSucId is stored with the header so ObtenerFacturaCompra(string) can find
                // this invoice again by its sync id.
                cn.Execute(@"INSERT INTO FACTURACOMPRA (idProveedor, fecha, numeroFactura, idTipoFactura, total, otrosImpuestos, iva, idTipoPago, importeIVA, descuento, facCSucId) 
                                    VALUES (@idProveedor, @fecha, @numeroFactura, @idTipoFactura, @total, @otrosImpuestos, @iva, @idTipoPago, @importeIVA, @descuento, @facCSucId)", j);
                // @@IDENTITY is read on the same open connection, right after the insert, so it
                // returns the id that insert just created.
                facturaCompra.Id = (int)cn.Query("select @@IDENTITY as id").First().id;
                cn.Close();
            }

            // Decided once from the invoice type, this flag selects between the purchase path and
            // the credit-note path for lines, stock and account movements.
            bool notaCredito = EsNotaCredito(facturaCompra.TipoFactura);

            // The opening fragment is written before any line fragments so that lines and
            // perceptions end up inside it.
            if (Sucursales.Habilitado)
            {
                sb.AppendLine(Sucursales.AbrirXMLFacturaCompra(facturaCompra, percepciones, AccionSucursales.Agregar));
            }

            //si solamente se cargaron con una percepcion sin hacer la compra del prod
            if (facturaCompra.Productos != null && facturaCompra.Productos.Count > 0)
            {
                // IngresarCompras inserts one COMPRA row per product and appends each line's XML.
                // It then saves the EF context, which holds any RFID changes.
                if (!notaCredito)
                {
                    //si no es nota de credito registro las compras y descuento y aumento el stock y costo                    
                    IngresarCompras(facturaCompra.Productos, facturaCompra.Proveedor, facturaCompra, sb);
                }
                else
                {
                    //si es nota de credito siempre las cargo dado que no las descarge nunca
                    //de lo contrario lo que se descargara son compras con costo superiores                    
                    if (Sucursales.Habilitado)
                    {
                        // For a credit note, no COMPRA rows are inserted. Only line fragments are
                        // produced, so the branches receive the returned items.
                        for (int i = 0; i < facturaCompra.Productos.Count; i++)
                        {
                            var p = facturaCompra.Productos[i];
                            // Null entries and entries without a product are skipped, the same as
                            // in IngresarCompras.
                            if (p != null && p.Producto != null)
                            {
                                sb.AppendLine(Sucursales.GenerarXMLCompra(p.Cantidad, p.PrecioUnitario, p.Producto, p.Total, AccionSucursales.Agregar));
                            }
                        }
                    }
                }

                // A credit note removes the returned quantities from stock, labelled "NC". Entries
                // without a product are filtered out before the call.
                if (notaCredito)
                {
                    //cuando es una NC hay que descontar los productos devueltos
                    new OrquestadorStock().DescontarStock(facturaCompra.Productos.Where(p => p.Producto != null).ToList(), facturaCompra.FechaCompra, facturaCompra.Proveedor, "NC", actualizarPrecioUnitario, actualizarPrecioFinal);
                }
                else
                {
                    // A regular invoice adds the quantities to stock, labelled "Compra". The two
                    // flags decide whether unit and final prices are updated.
                    new OrquestadorStock().IngresarStock(facturaCompra.Productos.Where(p => p.Producto != null).ToList(), facturaCompra.FechaCompra, facturaCompra.Proveedor, "Compra", actualizarPrecioUnitario, actualizarPrecioFinal);
                }

                OrquestadorCtaCte ctacte = new OrquestadorCtaCte();
                // The two special supplier names still get the invoice movement. They are only
                // kept out of the cash-payment step below.
                Boolean ingresaCtaCte = facturaCompra.Proveedor.nombre != "Sin proveedor" && facturaCompra.Proveedor.nombre != "Propietario";

                // Posted for every invoice that has products. The credit-note flag is passed
                // straight through, and the description uses the caller's NumeroFactura, not the
                // "0000-00000000" substitute, so it reads "FACTURA " when no number was given.
                CtaCteProveedor movimiento = ctacte.CrearMovimientoProveedor(notaCredito, facturaCompra.Total, "FACTURA " + facturaCompra.NumeroFactura, facturaCompra.Proveedor.id, facturaCompra.Id, facturaCompra.Proveedor);
                ctacte.IngresarMovimiento(movimiento, true);

                // The payment movement and the cash withdrawal are made only for cash invoices,
                // never for credit notes or the two special suppliers. The payment movement uses
                // the opposite flag to the invoice movement, so the two entries offset each other.
                if (facturaCompra.IdTipoPago == TipoPagoEnum.Efectivo.GetHashCode() & ingresaCtaCte & !notaCredito)
                {
                    CtaCteProveedor movimientoPago = ctacte.CrearMovimientoProveedor(!notaCredito, facturaCompra.Total, "PAGO FACTURA " + facturaCompra.NumeroFactura, facturaCompra.Proveedor.id, facturaCompra.Id, facturaCompra.Proveedor);
                    ctacte.IngresarMovimiento(movimientoPago, true);

                    // The cash withdrawal is the full invoice Total, posted to the main cash box
                    // as an expense with the supplier name in its description.
                    OrquestadorCaja orqcaja = new OrquestadorCaja();
                    String desc = string.Format("EGRESO - PAGO Proveedor - {0}", facturaCompra.Proveedor.nombre);
                    Caja c = orqcaja.CrearMovimientoCajaGrande(facturaCompra.Total, desc, TipoCajaEnum.Egreso, null);
                    orqcaja.IngresarMovimientoCajaGrande(c, true);
                }
            }

            // The perception XML is appended whether or not branch sync is on, so it lands inside
            // the open/close fragments only when they were written.
            if (percepciones != null && percepciones.Count() > 0)
            {
                //si se agregaron percepciones las guardo
                new OrquestadorPercepciones().GuardarPercepcionesFactura(facturaCompra, percepciones);
                // GuardarPercepcionesFactura above already received facturaCompra with the Id set
                // by the header insert. Each perception then adds one XML line.
                foreach (FacturaPercepcionVO p in percepciones)
                {
                    sb.AppendLine(Sucursales.GenerarXML(p));
                }
            }


            if (Sucursales.Habilitado)
            {
                // The closing fragment comes last so it wraps everything appended since the
                // opening fragment.
                sb.AppendLine(Sucursales.CerrarXMLFacturaCompra(facturaCompra));
            }

            // With branch sync off and no perceptions, this is an empty string.
            facturaCompra.XmlSucursales = sb.ToString();
            return facturaCompra;
        }

        /// <summary>
        /// The orden given to each purchase is its one-based position in the list, counting skipped
        /// null entries. For example, [A, null, B] gives A orden 1 and B orden 3. The COMPRA
        /// inserts are committed by Dapper immediately, and SaveChanges only flushes EF-tracked
        /// changes such as RFID tags.
        /// </summary>
        private void IngresarCompras(List<IngresoProductoVO> productos, Proveedor proveedor, FacturaCompraVO fc, StringBuilder sb)
        {
            for (int i = 0; i < productos.Count; i++)
            {
                IngresoProductoVO t = productos[i];
                if (t != null && t.Producto != null)
                {
                    sb.AppendLine(IngresarCompra(t.Producto, t.PrecioUnitario, t.Cantidad, i + 1, proveedor, fc.Id, t.Total, t.TagsRFID));
                }
            }
            GlobalEntities.SaveChanges();

            // When the Repuestos setting is on, a fixed marker is written to the log after saving.
            if (Cache.Configuraciones.Repuestos)
                BaseUtil.LogText("REPUESTOS", false);
        }

        /// <summary>
        /// Only updates an existing COSTOSDTO row. If the product has no row, the UPDATE affects
        /// nothing and no row is created.
        /// </summary>
        public void ActualizarDto(int idProducto, decimal dto)
        {
            using (var cn = GlobalEntities.Connection)
            {
                cn.Open();
                cn.Execute("UPDATE COSTOSDTO SET dto = @dto WHERE idProducto = @idProducto", new { dto = dto, idProducto = idProducto });
                cn.Close();
            }
        }

        /// <summary>
        /// Marks the invoice and its account movements as cancelled, optionally takes the purchased
        /// quantities back out of stock, and posts a reversing account movement. The importe is
        /// read after the descriptions are updated, so the same rows are found either way.
        /// </summary>
        public void AnularFacturaCompra(int id, string numero, Proveedor proveedor, Boolean revertirStock, IEnumerable<IngresoProductoVO> compras)
        {
            OrquestadorCtaCte ctacte = new OrquestadorCtaCte();
            decimal total = 0;

            using (var cn = GlobalEntities.Connection)
            {
                cn.Open();
                cn.Execute("UPDATE CtaCteProveedor SET descripcion = descripcion + ' (ANULADA)' WHERE idFacturaCompra = @id", new { id = id });
                cn.Execute("UPDATE facturacompra SET numeroFactura = numeroFactura + ' (ANULADA)' WHERE id = @id", new { id = id });
                var dr = cn.Query<decimal>("SELECT importe FROM CTACTEPROVEEDOR WHERE idFacturaCompra = @id", new { id = id });
                // FirstOrDefault takes the first importe returned. If the invoice has no account
                // movement, the reversal is posted for 0.
                total = dr.FirstOrDefault();
                cn.Close();
            }

            if (revertirStock)
            {
                // The rows, for example from ObtenerFacturaCompraConDetalles, carry only
                // idProducto. The cached product is attached because DescontarStock works on
                // Producto.
                foreach (IngresoProductoVO ip in compras)
                {
                    ip.Producto = Cache.GetProducto(ip.idProducto);
                }

                // The date and supplier are passed as null. The unit price is updated and the
                // final price is not.
                new OrquestadorStock().DescontarStock(compras.ToList(), null, null, "anulación", true, false);
            }

            // The flag is hard-coded to true, the same value IngresarFacturaCompra passes for a
            // credit note, so the cancellation is posted in the credit-note direction.
            CtaCteProveedor m = ctacte.CrearMovimientoProveedor(true, total, "ANULACION FACTURA " + numero, proveedor.id, id, proveedor);
            ctacte.IngresarMovimiento(m, true);
        }

        /// <summary>
        /// The inner join drops COSTOSDTO rows whose product no longer exists. Dapper buffers
        /// results by default, so the list stays usable after the connection closes.
        /// </summary>
        public IEnumerable<IngresoProductoVO> ObtenerPreciosLista()
        {
            IEnumerable<IngresoProductoVO> lista;
            using (var cn = GlobalEntities.Connection)
            {
                cn.Open();
                lista = cn.Query<IngresoProductoVO>(@"SELECT precioCompra PrecioUnitario, dto, codigo, descripcion, costoPromedio 
                                                          FROM COSTOSDTO C
                                                          INNER JOIN PRODUCTO P ON P.id = C.idProducto");
                cn.Close();
            }
            return lista;
        }

        /// <summary>
        /// Returns 0 both when the product has no COSTOSDTO row and when its precioCompra is NULL.
        /// </summary>
        public decimal ObtenerPrecioLista(int idProducto)
        {
            decimal precio = 0;
            using (var cn = GlobalEntities.Connection)
            {
                cn.Open();
                decimal? dr = cn.Query<decimal?>("SELECT precioCompra FROM COSTOSDTO WHERE idProducto = @idProducto", new { idProducto = idProducto }).FirstOrDefault();
                if (dr != null)
                {
                    precio = dr.Value;
                }

                cn.Close();
            }
            return precio;
        }

        /// <summary>
        /// The column aliases map onto IngresoProductoVO's PrecioUnitario and dto. Returns null
        /// when the product has no COSTOSDTO row.
        /// </summary>
        public IngresoProductoVO ObtenerDto(int idProducto)
        {
            IngresoProductoVO i = null;
            using (var cn = GlobalEntities.Connection)
            {
                cn.Open();
                i = cn.Query<IngresoProductoVO>(@"SELECT preciocompra preciounitario, dto FROM COSTOSDTO WHERE idProducto = @idProducto", new { idProducto = idProducto }).FirstOrDefault();
                cn.Close();
            }
            return i;
        }

        /// <summary>
        /// Inserts one purchase lot whose cantidadRestante starts equal to cantidad. The Asentar
        /// methods later consume that remainder as sales happen. Each row gets a new compSucId
        /// GUID. Returns the line's branch XML, or an empty string when branch sync is off.
        /// </summary>
        public string IngresarCompra(Producto p, decimal precioUnitario, decimal cantidad, int orden, Proveedor proveedor, int idFacturaCompra, decimal total, List<TagRFID> tags = null)
        {
            using (var cn = GlobalEntities.Connection)
            {
                cn.Open();

                cn.Execute(@"INSERT INTO COMPRA (idProveedor, idProducto, cantidad, precioUnitario, total, idFacturaCompra, cantidadRestante, orden, compSucId) 
                                     VALUES (@idProveedor, @idProducto, @cantidad, @precioUnitario, @total, @idFacturaCompra, @cantidadRestante, @orden, @compSucId)",
                                 new
                                 {
                                     idProveedor = proveedor.id,
                                     idProducto = p.id,
                                     cantidad = cantidad,
                                     precioUnitario = precioUnitario,
                                     total = total,
                                     idFacturaCompra = idFacturaCompra,
                                     cantidadRestante = cantidad,
                                     orden = orden,
                                     compSucId = Guid.NewGuid().ToString()
                                 });
                cn.Close();
            }

            if (tags != null)
            {
                // Tag changes are only staged in the EF context here. They are written when the
                // context is saved, as IngresarCompras does after its loop.
                foreach (TagRFID tag in tags)
                {
                    AgregarTagRFID(p, tag.Tag);
                }
            }

            if (Sucursales.Habilitado)
            {
                return Sucursales.GenerarXMLCompra(cantidad, precioUnitario, p, total, AccionSucursales.Agregar);
            }

            return string.Empty;
        }

        /// <summary>
        /// If the product's stock column is NULL, it is first set to 0 before the purchase row is
        /// inserted. The same query also returns null for a missing product, and then the UPDATE
        /// changes nothing. This overload writes no RFID tags and no branch XML, and returns
        /// string.Empty in every case.
        /// </summary>
        public string IngresarCompra(int idProducto, decimal precioUnitario, decimal cantidad, int orden, Proveedor proveedor, int idFacturaCompra, decimal total, List<TagRFID> tags = null)
        {
            decimal? stock;

            using (var cn = GlobalEntities.Connection)
            {
                cn.Open();

                stock = cn.Query<decimal?>("SELECT stock FROM Producto WHERE id = @idProducto", new { idProducto = idProducto }).FirstOrDefault();
                if (stock == null)
                    cn.Execute("UPDATE Producto SET stock = 0 WHERE id = @id", new { id = idProducto });

                cn.Execute(@"INSERT INTO COMPRA (idProveedor, idProducto, cantidad, precioUnitario, total, idFacturaCompra, cantidadRestante, orden, compSucId) 
                                    VALUES (@idProveedor, @idProducto, @cantidad, @precioUnitario, @total, @idFacturaCompra, @cantidadRestante, @orden, @compSucId)",
                             new
                             {
                                 idProveedor = proveedor.id,
                                 idProducto = idProducto,
                                 cantidad = cantidad,
                                 precioUnitario = precioUnitario,
                                 total = total,
                                 idFacturaCompra = idFacturaCompra,
                                 cantidadRestante = cantidad,
                                 orden = orden,
                                 compSucId = Guid.NewGuid().ToString()
                             });
                cn.Close();
            }

            return string.Empty;
        }

        /// <summary>
        /// Copies only the tag text of each RFID row linked to the product. The result is an empty
        /// list when there are none.
        /// </summary>
        public List<TagRFID> ObtenerTagsRFIDProducto(int idProducto)
        {
            List<TagRFID> tags = new List<TagRFID>();
            foreach (RFID r in GlobalEntities.Modelo.RFID.Where(r => r.idProducto == idProducto).ToList())
            {
                tags.Add(new TagRFID() { Tag = r.tag });
            }

            return tags;
        }

        /// <summary>
        /// Upserts by tag text: an existing tag is reassigned to product p with a new creation
        /// time, otherwise a new RFID row is added. p.Categoria must be loaded, since its id is
        /// read in both branches.
        /// </summary>
        public void AgregarTagRFID(Producto p, string tag)
        {
            RFID rfid = GlobalEntities.Modelo.RFID.Where(r => r.tag == tag).FirstOrDefault();
            if (rfid != null)
            {
                rfid.codigo = p.codigo;
                rfid.fechaCreacion = DateTime.Now;
                rfid.idCategoria = p.Categoria.id;
                rfid.idColor = p.idColor;
                rfid.idProducto = p.id;
                rfid.idProductoPadre = p.idProductoPadre;
                rfid.idProveedor = p.idProveedor;
                rfid.idTalle = p.idTalle;
                rfid.idUsuario = Usuario.id;
                rfid.stockMinimo = p.stockMinimo;
                rfid.temporada = p.temporada;
            }
            else
            {
                RFID rfidNuevo = new RFID()
                {
                    codigo = p.codigo,
                    tag = tag,
                    fechaCreacion = DateTime.Now,
                    idCategoria = p.Categoria.id,
                    idColor = p.idColor,
                    idProducto = p.id,
                    idProductoPadre = p.idProductoPadre,
                    idProveedor = p.idProveedor,
                    idTalle = p.idTalle,
                    idUsuario = Usuario.id,
                    stockMinimo = p.stockMinimo,
                    temporada = p.temporada
                };

                // Only added to the context. It is persisted on the next SaveChanges.
                GlobalEntities.Modelo.AddToRFID(rfidNuevo);
            }
        }

        /// <summary>
        /// Weighted unit cost of the product over invoices dated within the last month from today.
        /// For example, lots of 10 at 100 and 30 at 120 give (1000 + 3600) / 40 = 115. With no such
        /// purchases, the supplied precioUnitario is returned unchanged.
        /// </summary>
        private decimal? ObtenerPrecioPonderado(int idProducto, decimal precioUnitario)
        {
            DateTime fechaMes = DateTime.Today.AddMonths(-1);
            var compras = GlobalEntities.Modelo.Compra.Where(c => c.Producto.id == idProducto && c.FacturaCompra.fecha >= fechaMes);
            if (compras.Count() > 0)
            {
                decimal sumaValores = compras.Sum(c => c.cantidad * c.precioUnitario);
                decimal cantidad = compras.Sum(c => c.cantidad);
                return sumaValores / cantidad;
            }
            else
            {
                return precioUnitario;
            }
        }

        /// <summary>
        /// Consumes cantidad from the ordered lots without writing stock movements or costs. For
        /// example, with remainders 5 and 8 and cantidad 7, the first lot drops to 0, cantidad
        /// becomes 2, and the second lot drops to 6.
        /// </summary>
        public void AsentarDisminucionComprasControlStock(Producto producto, decimal cantidad)
        {
            if (ObtenerComprasOrdenadas(producto.id) > 0)
            {
                Compra item = null;

                for (int i = 0; i < comprasOrdenadas.Count; i++)
                {
                    item = comprasOrdenadas[i];

                    if (item.cantidadRestante >= cantidad)
                    {
                        item.cantidadRestante -= cantidad;
                        cantidad = producto.StockReal.Value;
                        cantidad = 0;
                        break;
                    }
                    else
                    {
                        cantidad -= item.cantidadRestante;
                        item.cantidadRestante = decimal.Zero;
                    }
                }
            }
        }

        /// <summary>
        /// Walks the lots in configured order, writing one sale stock movement per lot touched and
        /// adding each portion's cost. For example, with lots 5 at 100 and 8 at 120, a sale of 7
        /// writes 5 at 100 (orden 1) and 2 at 120 (orden 2). Cost is 740, the second lot keeps 6,
        /// and ganancia = total - 740.
        /// </summary>
        public void AsentarDisminucionCompras(FacturaDetalle fd, decimal cantidad, Factura factura)
        {
            if (ObtenerComprasOrdenadas(fd.Producto.id) > 0)
            {
                Compra item = null;
                decimal costo = 0;
                int i;

                for (i = 0; i < comprasOrdenadas.Count; i++)
                {
                    item = comprasOrdenadas[i];

                    // A purchase that covers everything still owed takes the whole remainder and
                    // ends the loop. If it cannot cover it, the purchase is used up and the loop
                    // goes on to the next one.
                    if (item.cantidadRestante >= cantidad)
                    {
                        costo += cantidad * item.precioUnitario;

                        item.cantidadRestante -= cantidad;
                        orq.DoIngresarStock(fd, cantidad, TipoStockEnum.Venta, factura, item.precioUnitario, i + 1, "Venta");
                        cantidad = 0;
                        break;
                    }
                    else
                    {
                        costo += item.cantidadRestante * item.precioUnitario;
                        cantidad -= item.cantidadRestante;
                        orq.DoIngresarStock(fd, item.cantidadRestante, TipoStockEnum.Venta, factura, item.precioUnitario, i + 1, "Venta");
                        item.cantidadRestante = decimal.Zero;
                    }
                }

                // Only lots with remainder above zero are loaded, so a leftover here means the
                // sale exceeded all remaining lots. The loop ran to the end, so i equals the lot
                // count and item is the last lot. The excess is priced at that lot's unit price
                // with orden count + 1.
                if (cantidad > decimal.Zero)
                {
                    // si queda algo de cantidad es porque todas las compras tienen un restante en cero, entonces se utiliza el ultimo precio
                    orq.DoIngresarStock(fd, cantidad, TipoStockEnum.Venta, factura, item.precioUnitario, i + 1, "Venta");
                    costo += cantidad * item.precioUnitario;
                }

                // A zero cost, as with zero-priced lots, leaves fd.costo at its previous value.
                // The profit below is then computed from that value.
                if (costo > decimal.Zero)
                {
                    fd.costo = costo;
                }

                // Profit is set only when lots exist. The fallback branch below leaves costo and
                // ganancia untouched.
                fd.ganancia = fd.total - fd.costo;
            }
            else
            {
                // With no open lots, the whole quantity is recorded in one movement at the
                // product's average cost, orden 1.
                orq.DoIngresarStock(fd, cantidad, TipoStockEnum.Venta, factura, fd.Producto.costoPromedio, 1, "Venta");
            }
        }

        /// <summary>
        /// Same lot walk as the invoice overload, but for a delivery-note line. It tracks no cost
        /// or profit and passes the related invoice id on to each stock movement.
        /// </summary>
        public void AsentarDisminucionCompras(RemitoDetalle fd, decimal cantidad, int? idFacturaARelacionar)
        {
            if (ObtenerComprasOrdenadas(fd.Producto.id) > 0)
            {
                Compra item = null;

                for (int i = 0; i < comprasOrdenadas.Count; i++)
                {
                    item = comprasOrdenadas[i];

                    if (item.cantidadRestante >= cantidad)
                    {
                        item.cantidadRestante -= cantidad;
                        orq.DoIngresarStock(fd, cantidad, TipoStockEnum.Venta, item.precioUnitario, i + 1, idFacturaARelacionar, "Venta");
                        cantidad = 0;
                        break;
                    }
                    else
                    {
                        cantidad -= item.cantidadRestante;
                        orq.DoIngresarStock(fd, item.cantidadRestante, TipoStockEnum.Venta, item.precioUnitario, i + 1, idFacturaARelacionar, "Venta");
                        item.cantidadRestante = decimal.Zero;
                    }
                }

                if (cantidad > decimal.Zero)
                {
                    // si queda algo de cantidad es porque todas las compras tienen un restante en cero, entonces se utiliza el ultimo precio
                    orq.DoIngresarStock(fd, cantidad, TipoStockEnum.Venta, item.precioUnitario, comprasOrdenadas.Count + 1, idFacturaARelacionar, "Venta");
                }
            }
            else
            {
                orq.DoIngresarStock(fd, cantidad, TipoStockEnum.Venta, fd.Producto.costoPromedio, 1, idFacturaARelacionar, "Venta");
            }
        }

        /// <summary>
        /// The returned quantity is added back to the first lot in the configured order: the oldest
        /// under "PEPS", the newest otherwise. The stock movement uses that lot's price and the
        /// caller's orden.
        /// </summary>
        public void AsentarDevolucionCompra(Producto producto, decimal cantidad, int orden, Factura factura)
        {
            if (ObtenerComprasOrdenadasDevolucion(producto.id) > 0) //solamente continuo si hay compras anteriores
            {
                // ObtenerComprasOrdenadasDevolucion does not filter on the remainder, so a fully
                // consumed lot can receive the return.
                Compra item = comprasOrdenadas.FirstOrDefault();
                item.cantidadRestante += cantidad;
                orq.DoIngresarStock(producto, cantidad, TipoStockEnum.Ingreso, factura, item.precioUnitario, orden, "Devolución");
            }
            else //si no hay stock original utilizo el ultimo precio
            {
                orq.DoIngresarStock(producto, cantidad, TipoStockEnum.Ingreso, factura, producto.costoPromedio, orden, "Devolución");
            }
        }

        /// <summary>
        /// Loads every lot of the product with a positive remainder, then sorts in memory by
        /// invoice date, ascending or descending. Ties on date are broken by orden ascending. The
        /// count lets callers skip the walk when there are no lots.
        /// </summary>
        public int ObtenerComprasOrdenadas(int idProducto)
        {
            comprasOrdenadas = GlobalEntities.Modelo.Compra.Include("FacturaCompra")
                                                            .Where(c => c.cantidadRestante > 0 && c.Producto.id == idProducto)
                                                            .ToList();

            if (ordenSalida == "PEPS")
            {
                comprasOrdenadas = comprasOrdenadas.OrderBy(c => c.FacturaCompra.fecha).ThenBy(c => c.orden).ToList();
            }
            else
            {
                comprasOrdenadas = comprasOrdenadas.OrderByDescending(c => c.FacturaCompra.fecha).ThenBy(c => c.orden).ToList();
            }

            return comprasOrdenadas.Count;
        }

        //Obtiene las compras en orden ascendente para cuando sea una devolucion tenga preferencia en sumar al stock original
        public int ObtenerComprasOrdenadasDevolucion(int idProducto)
        {
            // Unlike ObtenerComprasOrdenadas, this includes lots with zero remainder, and the sort
            // runs in the database query.
            var compras = GlobalEntities.Modelo.Compra.Where(c => c.Producto.id == idProducto);

            if (ordenSalida == "PEPS")
            {
                comprasOrdenadas = compras.OrderBy(c => c.FacturaCompra.fecha).ThenBy(c => c.orden).ToList();
            }
            else
            {
                comprasOrdenadas = compras.OrderByDescending(c => c.FacturaCompra.fecha).ThenBy(c => c.orden).ToList();
            }

            return comprasOrdenadas.Count;
        }

        /// <summary>
        /// Picks the latest invoice date and, within it, the highest orden. Returns null when the
        /// product was never purchased.
        /// </summary>
        public Compra ObtenerUltimaCompra(int idProducto)
        {
            var compras = GlobalEntities.Modelo.Compra.Where(c => c.Producto.id == idProducto);
            return compras.OrderByDescending(c => c.FacturaCompra.fecha).ThenByDescending(c => c.orden).FirstOrDefault();
        }

        /// <summary>
        /// Chooses by highest COMPRA id, not by invoice date, so it can differ from
        /// ObtenerUltimaCompra when invoices are entered out of date order. Returns 0 when there
        /// are none.
        /// </summary>
        public decimal ObtenerPrecioUltimaCompra(int idProducto)
        {
            decimal precio = 0;
            using (var cn = GlobalEntities.Connection)
            {
                cn.Open();
                precio = cn.Query<decimal>("SELECT TOP 1 precioUnitario FROM COMPRA WHERE idProducto = @idProducto ORDER BY id desc", new { idProducto = idProducto }).FirstOrDefault();
                cn.Close();
            }
            return precio;
        }

        public List<Compra> ObtenerComprasProveedores(DateTime fechaDesde, DateTime fechaHasta, int? idProveedor)
        {
            fechaHasta = BaseUtil.DiaCompleto(fechaHasta);
            // The placeholder supplier is looked up so its purchases can be excluded from the
            // results.
            int sinProveedor = new OrquestadorProveedores().ObtenerSinProveedor().id;
            var compras = from c in GlobalEntities.Modelo.Compra.Include("Producto")
                                                                .Include("Proveedor")
                                                                .Include("FacturaCompra")
                                                                .Include("FacturaCompra.TipoFactura")
                          where c.FacturaCompra.fecha >= fechaDesde && c.FacturaCompra.fecha <= fechaHasta && c.Proveedor.id != sinProveedor
                          select c;

            // A null or zero idProveedor means all suppliers.
            if (idProveedor != null && idProveedor != 0)
            {
                compras = compras.Where(c => c.Proveedor.id == idProveedor);
            }

            return compras.ToList();
        }

        /// <summary>
        /// Sums purchased quantities per parent product for one supplier and date range. Purchases
        /// of products without a parent are filtered out.
        /// </summary>
        public List<FacturaDetalleVO> ObtenerComprasProveedoresPorProductoPadre(DateTime fechaDesde, DateTime fechaHasta, int idProveedor)
        {
            fechaHasta = BaseUtil.DiaCompleto(fechaHasta);
            var facturas = GlobalEntities.Modelo.Compra.Include("Proveedor")
                                                    .Where(c => c.FacturaCompra.fecha >= fechaDesde
                                                                && c.FacturaCompra.fecha <= fechaHasta
                                                                && c.Proveedor.id == idProveedor
                                                                && c.Producto.idProductoPadre != null);


            // The join with the cached product list supplies the parent's description and code.
            // Purchases whose parent id is not in the cache drop out of the result.
            var detalles = from f in facturas.ToList().Select(c => new { Compra = c, NombreProveedor = c.Proveedor.razonSocial, IdPadre = c.Producto.idProductoPadre.Value })
                           join p in Cache.GetProductos() on f.IdPadre equals p.id
                           select new { f = f, p = p };

            var detalle = from d in detalles
                          group d.f by new { d.f.IdPadre, d.f.NombreProveedor, d.p.descripcion, d.p.codigo} into g
                          select new FacturaDetalleVO
                          {
                              // The group key includes the supplier's razonSocial, parent
                              // description and code, so one result row is produced per parent
                              // product. Only identity, name, code, quantity and supplier name are
                              // filled.
                              idProducto = g.Key.IdPadre,
                              nombreProducto = g.Key.descripcion,
                              codigoProducto = g.Key.codigo,
                              cantidad = g.Sum(c => c.Compra.cantidad),
                              NombreProveedor = g.Key.NombreProveedor,
                          };

            return detalle.ToList();
        }

        public List<FacturaCompra> ObtenerFacturasCompraProveedores(DateTime fechaDesde, DateTime fechaHasta)
        {
            fechaHasta = BaseUtil.DiaCompleto(fechaHasta);
            // Invoices of the placeholder supplier are excluded, as in ObtenerComprasProveedores.
            var sinProveedor = new OrquestadorProveedores().ObtenerSinProveedor().id;
            var facturaCompras = from f in GlobalEntities.Modelo.FacturaCompra.Include("Proveedor")
                                                                             .Include("Compra")
                                                                             .Include("TipoFactura")
                                 where f.fecha >= fechaDesde && f.fecha <= fechaHasta && f.Proveedor.id != sinProveedor
                                 select f;

            return facturaCompras.ToList();
        }

        public FacturaCompra ObtenerFacturaCompra(string facCSucId)
        {
            // Looks up the invoice by the sync GUID stored at insert. Returns null when none
            // matches.
            return GlobalEntities.Modelo.FacturaCompra.Where(fc => fc.facCSucId == facCSucId).FirstOrDefault();
        }

        public FacturaCompra ObtenerFacturaCompra(string numero, int idTipoFactura, decimal total)
        {
            // Number, type and total must all match. Returns the first such invoice or null.
            var facturaCompras = GlobalEntities.Modelo.FacturaCompra.Where(fc => fc.numeroFactura == numero && fc.TipoFactura.id == idTipoFactura && fc.total == total);
            return facturaCompras.FirstOrDefault();
        }

        public ResultadoOperacionGenerica<List<FacturaCompra>> ObtenerFacturasCompras(DateTime fechaDesde, DateTime fechaHasta)
        {
            try
            {
                fechaHasta = BaseUtil.DiaCompleto(fechaHasta);
                // The range is sorted oldest first, and errors come back inside the result object
                // rather than as exceptions.
                var facturas = ObtenerFacturasCompraProveedores(fechaDesde, fechaHasta).OrderBy(fc => fc.fecha).ToList();
                return new ResultadoOperacionGenerica<List<FacturaCompra>>("Se han obtenido las facturas de compra correctamente", facturas);
            }
            catch (Exception ex)
            {
                return new ResultadoOperacionGenerica<List<FacturaCompra>>(true, "No se hah podido obtener las facturas de compra.", ex);
            }
        }

        /// <summary>
        /// Returns one row per supplier nombre with the net of total minus VAT, where credit notes
        /// count negative. Suppliers that share a nombre are merged into one row.
        /// </summary>
        public ResultadoOperacionGenerica<List<FacturaCompraVO>> ObtenerFacturasComprasTotalizadas(DateTime fechaDesde, DateTime fechaHasta, int? idProveedor)
        {
            try
            {
                List<FacturaCompraVO> facturas = new List<FacturaCompraVO>();
                List<FacturaCompra> facturaCompras = ObtenerFacturasCompraProveedores(fechaDesde, fechaHasta);
                if (idProveedor != null && idProveedor != 0)
                {
                    facturaCompras = facturaCompras.Where(p => p.Proveedor.id == idProveedor.Value).ToList();
                }

                facturaCompras.OrderBy(fc => fc.fecha);
                foreach (var g in (from fp in facturaCompras
                                   group fp by new { proveedor = fp.Proveedor.nombre }
                                            into ft
                                   select ft))
                {
                    // Credit notes are subtracted. Each invoice contributes its total minus its
                    // VAT. A supplier whose net is zero or below is reported as 0.
                    decimal? sum = g.Sum(f =>
                    {
                        // A type whose codigo contains "NC" counts negative. For example, an
                        // invoice of 1210 with VAT 210 plus a credit note of 121 with VAT 21 nets
                        // 1000 - 100 = 900.
                        int signo = f.TipoFactura != null && f.TipoFactura.codigo.Contains("NC") ? -1 : 1;
                        return (f.total - f.importeIva) * signo;
                    });
                    facturas.Add(new FacturaCompraVO { ProveedorNombre = g.Key.proveedor, Total = sum <= 0 ? 0 : sum.Value });
                }

                return new ResultadoOperacionGenerica<List<FacturaCompraVO>>("Se han obtenido las facturas de compra correctamente", facturas);
            }
            catch (Exception ex)
            {
                return new ResultadoOperacionGenerica<List<FacturaCompraVO>>(true, "No se hah podido obtener las facturas de compra.", ex);
            }
        }

        /// <summary>
        /// Returns the purchase lines of one invoice with the product id aliased as idProducto.
        /// This is the shape AnularFacturaCompra expects for reversing stock.
        /// </summary>
        public IEnumerable<IngresoProductoVO> ObtenerFacturaCompraConDetalles(int id)
        {
            IEnumerable<IngresoProductoVO> detalles = null;
            using (var cn = GlobalEntities.Connection)
            {
                cn.Open();
                detalles = cn.Query<IngresoProductoVO>(@"select Cantidad, codigo, descripcion, PrecioUnitario, Total, p.stock, p.id idProducto
                                                       from compra c
                                                       inner join producto p on p.id = c.idproducto
                                                       where idfacturacompra = @id", new { id = id });
                cn.Close();
            }
            return detalles;
        }

        /// <summary>
        /// Sums totals and VAT per supplier and invoice type. Invoices without a type are grouped
        /// under an empty code, and the BETWEEN bounds are inclusive.
        /// </summary>
        public IEnumerable<FacturaCompraVO> ObtenerFacturasCompraTipo(DateTime fechaDesde, DateTime fechaHasta)
        {
            IEnumerable<FacturaCompraVO> d = null;
            fechaHasta = BaseUtil.DiaCompleto(fechaHasta);
            using (var cn = GlobalEntities.Connection)
            {
                cn.Open();
                d = cn.Query<FacturaCompraVO>(@"SELECT P.nombre ProveedorNombre, p.razonSocial, COALESCE (TF.codigo,'') tipo, SUM(TOTAL) Total, sum(ImporteIVA) ImporteIVA 
                                                    FROM FACTURACOMPRA FC
                                                    LEFT JOIN PROVEEDOR P ON P.id = FC.idProveedor
                                                    LEFT JOIN TipoFactura TF ON TF.id = FC.idTipoFactura
                                                    WHERE fc.fecha BETWEEN @fechaDesde AND @fechaHasta
                                                    GROUP BY P.razonSocial, P.nombre, COALESCE (TF.codigo,'')
                                                    ORDER BY P.razonSocial, COALESCE (TF.codigo,'')",
                                                      new { fechaDesde = fechaDesde, fechaHasta = fechaHasta });
                cn.Close();
            }
            return d;
        }

        public bool ExisteFC(string numero, int idProveedor)
        {
            // This EF counterpart of the Dapper check also matches only supplier and number.
            // Invoices with no supplier never match.
            return GlobalEntities.Modelo.FacturaCompra.Where(f => f.numeroFactura == numero && f.Proveedor != null && f.Proveedor.id == idProveedor).Any();
        }

        /// <summary>
        /// Returns invoices of the listed type ids for a date range, each with the supplier's
        /// razonSocial as NombreProveedor. An idProveedor of 0 is sent as null, which the SQL
        /// treats as "all suppliers".
        /// </summary>
        public IEnumerable<FacturaCompra> ObtenerNCsProveedores(DateTime fechaDesde, DateTime fechaHasta, int? idProveedor)
        {
            IEnumerable<FacturaCompra> ncs = null;
            fechaHasta = BaseUtil.DiaCompleto(fechaHasta);
            using (var cn = GlobalEntities.Connection)
            {
                cn.Open();
                ncs = cn.Query<FacturaCompra>(@"select f.*, p.razonsocial NombreProveedor from facturacompra f 
                                                      inner join proveedor p on p.id = f.idproveedor
                                                      where idtipofactura in (7,8,9)
                                                      and (@idProveedor is null or idProveedor = @idProveedor) and fecha between @fechaDesde and @fechaHasta",
                                                      new { idProveedor = idProveedor == 0 ? null : idProveedor, fechaDesde = fechaDesde, fechaHasta = fechaHasta });
                cn.Close();
            }
            return ncs;
        }

        /// <summary>
        /// Inserts invoice headers only, with no purchase lines, stock or account movements, all
        /// inside one transaction. Otros impuestos and descuento are fixed at 0, and Dapper binds
        /// the other parameters by name from each FacturaCompraVO.
        /// </summary>
        public void InsertarCompra(List<FacturaCompraVO> compras)
        {
            using (var cn = GlobalEntities.Connection)
            {
                cn.Open();
                var tx = cn.BeginTransaction();

                try
                {
                    foreach (FacturaCompraVO compra in compras)
                    {
                        string q = @"SELECT ID FROM FACTURACOMPRA WHERE IDPROVEEDOR = @idProveedor 
                                            AND idTipoFactura = @idTipoFactura AND numerofactura = @NumeroFactura";
                        // The check runs inside the same transaction, so a repeated supplier, type
                        // and number within this batch is also caught.
                        if (cn.Query<int>(q, compra, tx).Any())
                        {
                            // The message shows the enum member name of the type id followed by
                            // the invoice number.
                            throw new ApplicationException(string.Format("La factura de compra {0}{1} ya ha sido ingresada para ese proveedor",
                                                                        Enum.GetName(typeof(TipoFacturaEnum), compra.IdTipoFactura), compra.NumeroFactura));
                        }

                        string query = @"INSERT INTO FACTURACOMPRA (idproveedor, idtipofactura, otrosimpuestos, descuento, fecha, numerofactura, total, iva, importeiva) 
                                      values (@idProveedor, @IdTipoFactura, 0, 0, @FechaCompra, @NumeroFactura, @Total, @IVA, @ImporteIVA)";
                        cn.Execute(query, compra, tx);
                    }

                    // Commit is reached only when every header in the list passed its duplicate
                    // check and was inserted.
                    tx.Commit();
                }
                catch (ApplicationException)
                {
                    throw;
                }
                catch (Exception ex)
                {
                    // Any other error is logged, the transaction is rolled back, and the exception
                    // is rethrown to the caller.
                    BaseUtil.LogException(ex);
                    tx.Rollback();
                    throw;
                }


                cn.Close();
            }
        }
        #endregion
    }
}
