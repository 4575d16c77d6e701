/*
 * Turns a document built on screen into a stored sale or credit note, and keeps stock, till and
 * customer accounts in step with it. CrearFactura and CrearFacturaDetalle build and price the
 * FacturaVO. AgregarFactura hands it to Guardar, which stores the Factura first so that the stock,
 * till, account and cheque movements can refer to its id, and then records the number it used. The
 * annulment methods undo the stock and account effects of a stored Factura, and ImprimirFiscal
 * replaces its number with the fiscal printer's. All entity work goes through the shared
 * GlobalEntities.Modelo context, while the reports query it with LINQ or run SQL text through
 * Dapper; the shopping and accounting sections write text lines from the same documents.
 */
namespace ElleVex.Modelo
{
    using BaseLibrary;
    using Dapper;
    using ElleVex.Entities;
    using ElleVex.Entities.ValueObjects;
    using ElleVex.ImpresoraFiscal;
    using ElleVex.Modelo.Entities.ValueObjects;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.Objects;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Text;

    /// <summary>
    /// Invoices, credit notes and their numbering. AgregarFactura saves the document with its
    /// lines and discounts, takes the goods out of (or back into) stock unless the delivery note
    /// does it, moves the till and the customer's account for the payments, and stores the number
    /// used. The numbers are kept in Parametro as nroFactura{code} (and
    /// nroFacturaImpresoraFiscal{code} for the fiscal printer).
    /// </summary>
    public class OrquestadorFacturacion : OrquestadorBase
    {
        /// <summary>
        /// The TipoFactura ids counted as invoices by CrearFactura and by the reports that select
        /// documents by type id. A type in neither this array nor NotasCredito is left out of those
        /// reports.
        /// </summary>
        private static readonly int[] Facturas = { 1, 2, 3 };
        /// <summary>
        /// The TipoFactura ids that reports negate or filter out as credit notes. Guardar and
        /// Anular test the type's code with EsNotaCredito instead, so the two tests agree only for
        /// types that are listed here and whose code also starts with "NC".
        /// </summary>
        private static readonly int[] NotasCredito = { 7, 8, 9 };

        public OrquestadorFacturacion()
        {
            // Usuario is read from Global.Usuario once, when the instance is built. Guardar,
            // Anular and DuplicarFactura take the user id from it; when it is null they store 0,
            // except DuplicarFactura, which keeps the original's user.
            this.Usuario = Global.Usuario;
        }

        private static bool EsNotaCredito(TipoFactura tipo)
        {
            // The test is case-insensitive, so codes "NCB" and "ncb" are both credit notes and "B"
            // is not. A null type or a null code counts as an invoice.
            return tipo != null && tipo.codigo != null && tipo.codigo.ToUpper().StartsWith("NC");
        }

        private static object Rango(DateTime? desde, DateTime? hasta)
        {
            // Builds the FechaDesde and FechaHasta parameters for the SQL run through Consulta and
            // ConsultaGanancias. hasta goes through BaseUtil.DiaCompleto only when it has a value;
            // a missing bound is sent as a null parameter.
            return new { FechaDesde = desde, FechaHasta = hasta.HasValue ? BaseUtil.DiaCompleto(hasta.Value) : hasta };
        }

        private static List<T> Consulta<T>(string sql, object parametros)
        {
            using (IDbConnection conn = GlobalEntities.Connection)
            {
                // The rows are read into a list inside the using block, before the connection is
                // disposed, so callers never enumerate over a closed connection. Dapper fills each
                // property of T from the column with the same name.
                return conn.Query<T>(sql, parametros).ToList();
            }
        }

        #region Tipos
        public ResultadoOperacionGenerica<TipoFactura> ObtenerTipoFactura(int id)
        {
            // FirstOrDefault yields null when no type has that id; CrearFactura stores that value
            // as the screen document's TipoFactura.
            return Resultado(() => GlobalEntities.Modelo.TipoFactura.FirstOrDefault(t => t.id == id), "El tipo de factura se ha obtenido correctamente.", "No se ha podido obtener el tipo de factura.");
        }

        public ResultadoOperacionGenerica<List<TipoFactura>> ObtenerTiposFactura()
        {
            return Resultado(() => GlobalEntities.Modelo.TipoFactura.OrderBy(t => t.id).ToList(), "Los tipos de factura se han obtenido correctamente.", "No se han podido obtener los tipos de factura.");
        }

        /// <summary>
        /// The documents a shop can issue: a responsable one issues A and B, any other C (and the
        /// matching credit notes when notaCredito).
        /// </summary>
        public ResultadoOperacionGenerica<List<TipoFactura>> ObtenerTiposFactura(CondicionFiscalEnum condicionFiscal, bool notaCredito)
        {
            // A Responsable shop asking for credit notes gets NCA and NCB, and without notaCredito
            // it gets A and B. Every other fiscal condition gets only NCC, or only C.
            int[] ids = condicionFiscal == CondicionFiscalEnum.Responsable
                ? (notaCredito ? new[] { (int)TipoFacturaEnum.NCA, (int)TipoFacturaEnum.NCB } : new[] { (int)TipoFacturaEnum.A, (int)TipoFacturaEnum.B })
                : (notaCredito ? new[] { (int)TipoFacturaEnum.NCC } : new[] { (int)TipoFacturaEnum.C });
            // Contains on the ids array becomes a filter on those ids inside the query, and the
            // list comes back ordered by id.
            return Resultado(() => GlobalEntities.Modelo.TipoFactura.Where(t => ids.Contains(t.id)).OrderBy(t => t.id).ToList(),
                "Los tipos de factura se han obtenido correctamente.", "No se han podido obtener los tipos de factura.");
        }

        /// <summary>
        /// Purchase documents: the country's list (OrquestadorRegionalizacion, with "No Especificado", id -1, which
        /// the purchase screens read as no type), with the credit notes when conNotasCredito.
        /// </summary>
        public ResultadoOperacionGenerica<List<TipoFactura>> ObtenerTiposFacturaCompra(bool conNotasCredito)
        {
            // The country list arrives already wrapped in a result and is returned as that same
            // object.
            var tipos = OrquestadorRegionalizacion.ObtenerTiposFacturaNegroByPais();
            var ids = NotasCredito;
            // The credit-note types (ids 7, 8 and 9) are appended after the country's list, in id
            // order, only when asked for and only when that list loaded without error. They are
            // never sorted in among the other types.
            if (conNotasCredito && !tipos.HuboError)
                tipos.Valores.AddRange(GlobalEntities.Modelo.TipoFactura.Where(t => ids.Contains(t.id)).OrderBy(t => t.id));
            return tipos;
        }

        public ResultadoOperacionGenerica<List<TipoPago>> ObtenerTiposPago()
        {
            return Resultado(() => GlobalEntities.Modelo.TipoPago.OrderBy(t => t.id).ToList(), "Los tipos de pago se han obtenido correctamente.", "No se han podido obtener los tipos de pago.");
        }

        /// <summary>The payment types a customer can have as default: all but the deposit (seña).</summary>
        public ResultadoOperacionGenerica<List<TipoPago>> ObtenerTiposPagoValidoClienteDefault()
        {
            // The deposit's id is read into a local before the query. Every other payment type is
            // returned, ordered by id.
            int senia = (int)TipoPagoEnum.Senia;
            return Resultado(() => GlobalEntities.Modelo.TipoPago.Where(t => t.id != senia).OrderBy(t => t.id).ToList(),
                "Los tipos de pago se han obtenido correctamente.", "No se han podido obtener los tipos de pago.");
        }
        #endregion

        #region Numeración
        /// <summary>
        /// Eight digits with leading zeros, so 42 becomes "00000042". A number of more than eight
        /// digits is written in full, not cut.
        /// </summary>
        private static string Formatear(int numero)
        {
            return numero.ToString("00000000");
        }

        private static int Numero(string valor)
        {
            int numero;
            // Keeps only the text after the last '-' and only its digits. "0001-00000042" gives
            // "00000042", which parses to 42, and "A 12" gives 12. A null value is treated as an
            // empty string.
            string digitos = new string((valor ?? string.Empty).Split('-').Last().Where(char.IsDigit).ToArray());
            // A value with no digits, or with more digits than an int can hold, parses as 0. A
            // number derived from it by adding one is then 1.
            return int.TryParse(digitos, out numero) ? numero : 0;
        }

        /// <summary>The number the next document of that code takes.</summary>
        public string ObtenerNroFactura(string codigo)
        {
            // Reads the last number stored under "nroFactura" plus the code, adds one and formats
            // it: a stored "00000041" gives "00000042". A stored value with no digits gives
            // "00000001". Nothing is written here; Guardar stores the number after the document is
            // saved.
            return Formatear(Numero(OrquestadorParametros.GetConfig("nroFactura" + codigo)) + 1);
        }

        public void GuardarUltimoNroFactura(string numero, string codigo)
        {
            // The number is stored in its eight-digit form whatever shape it comes in, so
            // "0003-00000150" is saved as "00000150" and the point of sale is dropped.
            OrquestadorParametros.GuardarConfiguracion("nroFactura" + codigo, Formatear(Numero(numero)));
        }

        public string ObtenerNroFacturaImpresoraFiscal(string codigo)
        {
            // Derived the same way as ObtenerNroFactura, but from the printer's parameter key.
            // Only the stored parameter is read here.
            return Formatear(Numero(ObtenerUltimoNroFacturaImpresoraFiscal(codigo)) + 1);
        }

        /// <summary>The last number the fiscal printer gave to a document of that code.</summary>
        public string ObtenerUltimoNroFacturaImpresoraFiscal(string codigo)
        {
            // The stored value goes through Numero and Formatear, so a value saved in any form
            // comes back as eight digits.
            return Formatear(Numero(OrquestadorParametros.GetConfig("nroFacturaImpresoraFiscal" + codigo)));
        }

        public void GuardarUltimoNroFacturaImpresoraFiscal(string numero, string codigo)
        {
            // Stored in the same eight-digit form as GuardarUltimoNroFactura, but under the
            // nroFacturaImpresoraFiscal key, which ObtenerNroFactura never reads.
            OrquestadorParametros.GuardarConfiguracion("nroFacturaImpresoraFiscal" + codigo, Formatear(Numero(numero)));
        }

        /// <summary>
        /// The number of a document AFIP authorized: the point of sale and the number AFIP gave
        /// it, as 0001-00000001.
        /// </summary>
        public static string ObtenerNroComprobanteSegunAFIP(int puntoVenta, int numero)
        {
            // The point of sale takes four digits and the number eight, so 3 and 150 give
            // "0003-00000150". ObtenerFacturasConPagos splits numbers of this form at the '-'.
            return string.Format("{0}-{1}", puntoVenta.ToString("0000"), Formatear(numero));
        }
        #endregion

        #region Comprobante en pantalla
        public FacturaVO CrearFactura(int idTipoFactura)
        {
            // The new document starts with no lines and no payments, dated now, with the current
            // user as seller when there is one. EsFactura covers both the invoice and the
            // credit-note ids, and esNotaDeCredito covers only the credit notes; a type in neither
            // array leaves both flags false.
            var factura = new FacturaVO
            {
                idTipoFactura = idTipoFactura,
                fecha = DateTime.Now,
                Detalles = new List<FacturaDetalleVO>(),
                Descuentos = new List<DescuentoVO>(),
                Pagos = new List<PagoVO>(),
                RecargosFacturaDetalle = new List<FacturaDetalleVO>(),
                // The catalogue's perceptions, worked out by Recalcular and kept with the invoice.
                Percepciones = Cache.Configuraciones.IngresosBrutosVentas ? new OrquestadorPercepciones().ObtenerPercepciones().ToDictionary(p => p, p => 0m) : new Dictionary<PercepcionVO, decimal>(),
                EsFactura = Facturas.Contains(idTipoFactura) || NotasCredito.Contains(idTipoFactura),
                esNotaDeCredito = NotasCredito.Contains(idTipoFactura),
                idUsuarioVendedor = Global.Usuario != null ? Global.Usuario.id : (int?)null,
                nombreUsuario = Global.Usuario != null ? Global.Usuario.nombreUsuario : null
            };
            // Only Valores is taken from the lookup's result; no error flag is checked here.
            factura.TipoFactura = ObtenerTipoFactura(idTipoFactura).Valores;
            factura.SetearIVAs();
            return factura;
        }

        /// <summary>
        /// Adds a line to the document on screen. The price given is the final one (VAT
        /// included); a responsable (A) document shows it without VAT. A product sold from a price
        /// list takes its price in that list, when the list has one.
        /// </summary>
        public FacturaDetalleVO CrearFacturaDetalle(decimal cantidad, string descripcion, FacturaVO factura, string nombreProducto, decimal precio,
            Producto producto, bool fueSugerido, string productoDescripcion, ListaPrecios lista, decimal? iva, string tagRFID = null)
        {
            // A list price replaces the price passed in only when the line has both a product and
            // a list. Even then GetPrecioFromLista returns the given price unchanged when the list
            // has no entry for that product.
            if (producto != null && lista != null)
                precio = GetPrecioFromLista(lista.id, producto.id, precio);
            // The rate falls back from the argument to the product's own rate, and then to
            // Cache.IvaDefault for a line with no product. Such a line also gets idProducto 0 and
            // no list id.
            var detalle = new FacturaDetalleVO
            {
                cantidad = cantidad,
                descripcion = descripcion,
                nombreProducto = nombreProducto,
                codigoProducto = nombreProducto,
                Producto = producto,
                idProducto = producto != null ? producto.id : 0,
                fueSugerido = fueSugerido,
                ProductoDescripcion = productoDescripcion,
                idListaPrecio = lista != null ? lista.id : (int?)null,
                iva = iva ?? (producto != null ? producto.GetIVA() : Cache.IvaDefault),
                TagRFID = tagRFID,
                Factura = factura,
                Descuentos = new List<DescuentoVO>(),
                fecha = factura.fecha
            };
            // SetPrecio receives the final, VAT-included price together with the line's rate.
            // ActualizarTotal, called below, works from the precio that SetPrecio leaves on the
            // line.
            detalle.SetPrecio(precio, detalle.iva);
            // precioSet keeps the final price as it arrived, after any list lookup, so that
            // ActualizarPrecioIVA can restore it for a line marked PrecioCustom.
            detalle.precioSet = precio;
            // Factura is already set in the initializer, so ActualizarTotal can compute the line's
            // importeIva as well as its totals.
            ActualizarTotal(detalle);
            // A FacturaVO that CrearFactura did not build may still have no list of lines.
            if (factura.Detalles == null)
                factura.Detalles = new List<FacturaDetalleVO>();
            // The line is added to the document here, so callers must not add the returned detalle
            // a second time.
            factura.Detalles.Add(detalle);
            return detalle;
        }

        /// <summary>Copies a line of an issued invoice onto the document on screen (a credit note that annuls it).</summary>
        public FacturaDetalleVO CrearFacturaDetalleFromDetalle(FacturaVO factura, FacturaDetalle detalle, Factura facturaOrigen)
        {
            // The line's total already has its own discount taken off.
            decimal precio = detalle.cantidad != 0 ? detalle.total / detalle.cantidad : detalle.precio;
            // An A invoice keeps its lines without VAT; the line takes the final price.
            if (facturaOrigen.TipoFactura.id == (int)TipoFacturaEnum.A)
                precio *= 1 + (detalle.iva ?? 0) / 100;
            // The price the invoice charged, not the list's price today.
            FacturaDetalleVO nuevo = CrearFacturaDetalle(detalle.cantidad, detalle.descripcion, factura, detalle.nombreProducto, precio, detalle.Producto,
                detalle.fueSugerido, detalle.ProductoDescripcion, null, detalle.iva);
            // No list was passed to CrearFacturaDetalle, so no list price was looked up; the list
            // id is copied only afterwards, and the line keeps a record of the list it was sold
            // from.
            nuevo.idListaPrecio = detalle.idListaPrecio;
            // A null deposit price on the issued line becomes 0.
            nuevo.precioSenia = detalle.precioSenia ?? 0;
            return nuevo;
        }

        /// <summary>Recomputes a line after its price or quantity changed.</summary>
        public void ActualizarTotal(FacturaDetalleVO detalle)
        {
            decimal precio = detalle.precio;
            // Example: 2 units at a precio of 50 give a subTotal of 100. A line discount of 10
            // then leaves 90 in both total and totalConDtos.
            detalle.subTotal = BaseUtil.Round(detalle.cantidad * precio);
            detalle.total = detalle.subTotal - detalle.descuento;
            detalle.totalConDtos = detalle.total;
            // A line with no Factura keeps its previous VAT amount, because the rate calculation
            // is done by the document.
            if (detalle.Factura != null)
                detalle.importeIva = detalle.Factura.CalcularImporteIVA(detalle.iva, precio, detalle.cantidad);
        }

        /// <summary>
        /// Prices the line from the list: its price in that list when there is one, the product's
        /// own price otherwise; a responsable document gets it without VAT.
        /// </summary>
        public void ActualizarPrecioIVA(FacturaDetalleVO detalle, ListaPrecios lista, int idTipoFactura)
        {
            // A line with no product keeps its price and totals untouched.
            if (detalle.Producto == null)
                return;
            // A price typed by hand (PrecioCustom) survives a change of list, because precioSet is
            // reused instead of the list price or the product's price.
            decimal precio = detalle.PrecioCustom ? detalle.precioSet : GetPrecioFromLista(lista, detalle.Producto, idTipoFactura);
            // The list id is updated even for a custom price, and it is cleared when lista is
            // null.
            detalle.idListaPrecio = lista != null ? lista.id : (int?)null;
            // The line's own rate wins over the product's rate.
            detalle.SetPrecio(precio, detalle.iva ?? detalle.Producto.GetIVA());
            ActualizarTotal(detalle);
        }

        /// <summary>The product's price in a list, or the given price when the list has none.</summary>
        public decimal GetPrecioFromLista(int idLista, int idProducto, decimal precio)
        {
            // The price comes from Cache, with no database query. When the list has no entry for
            // the product, the caller's price is returned as it came: 100 passed in stays 100.
            Precios_ListaPrecios precioLista = Cache.GetPrecioLista(idProducto, idLista, true);
            return precioLista != null ? precioLista.precio : precio;
        }

        public decimal GetPrecioFromLista(ListaPrecios lista, Producto producto, int idTipoFactura)
        {
            // A product with no price starts at 0. When a list is given and has an entry for the
            // product, that entry replaces it.
            decimal precio = producto.precio ?? 0;
            if (lista != null)
                precio = GetPrecioFromLista(lista.id, producto.id, precio);
            return precio;
        }
        #endregion

        #region Alta de comprobantes
        /// <summary>
        /// Saves the document on screen as a Factura of that type for the branch, and everything
        /// that follows from it (see the class summary). The result carries the new id.
        /// </summary>
        public ResultadoOperacion AgregarFactura(FacturaVO fvo, TipoFactura tipoFactura, string nroSucursal)
        {
            try
            {
                // Guardar throws ApplicationException for problems the user can correct, and that
                // text goes back as the message. Any other exception gets the generic text in the
                // second catch.
                Factura factura = Guardar(fvo, tipoFactura, nroSucursal);
                // The result carries the new id and the stored number, which Guardar may have
                // assigned itself.
                return new ResultadoOperacion("La factura ha sido ingresada correctamente.", factura.id, factura.numero);
            }
            catch (ApplicationException ex)
            {
                return new ResultadoOperacion(true, ex.Message, ex);
            }
            catch (Exception ex)
            {
                return new ResultadoOperacion(true, "No se ha podido ingresar la factura.", ex);
            }
        }

        /// <summary>
        /// An invoice that uses a deposit: the deposit is linked to it and its payment becomes
        /// the invoice's; iva is the rate the deposit was taken at.
        /// </summary>
        public ResultadoOperacion AgregarFacturaDesdeSenia(FacturaVO fvo, decimal iva, TipoFactura tipoFactura, string nroSucursal, Senia senia, SeniaVO seniaVO)
        {
            try
            {
                // Lines that came without a rate take the deposit's rate before saving; lines that
                // have their own rate keep it.
                if (fvo.Detalles != null)
                    foreach (FacturaDetalleVO d in fvo.Detalles.Where(d => !d.iva.HasValue))
                        d.iva = iva;
                // The goods leave the stock with the invoice that uses the deposit, not with this one.
                Factura factura = Guardar(fvo, tipoFactura, nroSucursal, false);
                // Both the entity and the screen copy of the deposit are pointed at the new
                // invoice; either one may be null.
                if (senia != null)
                    senia.idFactura = factura.id;
                if (seniaVO != null)
                    seniaVO.idFactura = factura.id;
                // If the till was open, MoverCaja created a movement for this invoice, and that
                // movement is now tagged with the deposit's id. When there is no movement or no
                // deposit entity, nothing is tagged.
                Caja movimiento = new OrquestadorCaja().ObtenerMovimientoFactura(factura.id);
                if (movimiento != null && senia != null)
                    movimiento.idSenia = senia.id;
                // Guardar has already saved the invoice; this second SaveChanges stores the
                // deposit links made afterwards.
                GlobalEntities.SaveChanges();
                return new ResultadoOperacion("La factura ha sido ingresada correctamente.", factura.id, factura.numero);
            }
            catch (Exception ex)
            {
                // Every failure, including Guardar's ApplicationException, is reported here with
                // the same generic text.
                return new ResultadoOperacion(true, "No se ha podido ingresar la factura.", ex);
            }
        }

        private Factura Guardar(FacturaVO fvo, TipoFactura tipoFactura, string nroSucursal, bool asentarStock = true)
        {
            // A type passed in wins over the one on the document; with neither, nothing is saved.
            tipoFactura = tipoFactura ?? fvo.TipoFactura;
            if (tipoFactura == null)
                throw new ApplicationException("Debe seleccionar el tipo de comprobante.");
            // A document without lines is rejected before any number is taken or stored.
            if (fvo.Detalles == null || fvo.Detalles.Count == 0)
                throw new ApplicationException("El comprobante no tiene items.");

            // The chosen type is written back to the VO, so the caller sees the type that was
            // actually saved.
            fvo.TipoFactura = tipoFactura;
            fvo.idTipoFactura = tipoFactura.id;
            // A VO whose date was never set still holds DateTime.MinValue, and it is dated now
            // instead.
            if (fvo.fecha == DateTime.MinValue)
                fvo.fecha = DateTime.Now;
            bool notaCredito = EsNotaCredito(tipoFactura);
            // Documents saved without printing are numbered apart, under the keys the till reads.
            string codigo = fvo.origen == "Sin Imprimir" ? (notaCredito ? "NC" : string.Empty) : tipoFactura.codigo;
            // Example: an A invoice whose origen is anything other than "Sin Imprimir" takes its
            // number from nroFacturaA. With origen "Sin Imprimir" the same invoice uses plain
            // nroFactura, and a credit note uses nroFacturaNC. A number that is already set is
            // kept.
            if (string.IsNullOrEmpty(fvo.numero))
                fvo.numero = ObtenerNroFactura(codigo);
            // The VAT array is given three slots. A shorter or missing array is replaced by zeros,
            // and whatever a shorter one held is dropped.
            if (fvo.importeIVA == null || fvo.importeIVA.Length < 3)
                fvo.importeIVA = new decimal[3];

            Factura factura = Factura.Traducir(fvo);
            // Setting the EntityKey links the invoice to the existing TipoFactura row by id,
            // without attaching the TipoFactura object itself to the context.
            factura.TipoFacturaReference.EntityKey = new System.Data.EntityKey("PuntoDeVentaEntities.TipoFactura", "id", tipoFactura.id);
            // With no current user, 0 is stored as the invoice's user.
            factura.idUsuario = Usuario != null ? Usuario.id : 0;
            factura.sucursal = nroSucursal;
            factura.iva = fvo.iva;
            // Each line gets the document's type and users of its own, because reports such as
            // ObtenerGananciaProductosCompleta read the type from the line.
            foreach (FacturaDetalle detalle in factura.Detalles)
            {
                detalle.idTipoFactura = tipoFactura.id;
                detalle.idUsuario = factura.idUsuario;
                detalle.idUsuarioVenta = factura.idUsuarioVenta;
            }
            // The first SaveChanges gives the invoice its id. The perceptions, stock, till and
            // account steps below all refer to it, so they must run after this save.
            GlobalEntities.Modelo.AddToFactura(factura);
            GlobalEntities.SaveChanges();
            fvo.id = factura.id;
            // Perceptions are stored only for an invoice that has a customer, set both as an id on
            // the entity and as an object on the VO.
            if (fvo.Percepciones != null && factura.idCliente.HasValue && fvo.Cliente != null)
                new OrquestadorPercepciones().GuardarPercepcionesFactura(factura, fvo);

            // A deposit's goods never left the stock, so the note that gives the deposit back
            // brings none in. A credit note has no delivery note, so it brings its goods back itself.
            if (asentarStock && !fvo.EsNCDevolucionSenia && (notaCredito || !Cache.Configuraciones.RemitoDescuentaStock))
                AsentarStock(factura, notaCredito);
            // The till and account movements run even when the stock step is skipped.
            MoverCaja(fvo, factura, notaCredito);
            MoverCuentaCorriente(fvo, factura, notaCredito);
            var cheques = new OrquestadorCheques();
            // Cheques are registered only for sales that have a payment by cheque; a null payment
            // list counts as no payments.
            if (!notaCredito && cheques.TieneUnPagoConCheque(fvo.Pagos ?? new List<PagoVO>()))
                cheques.RegistrarChequeRecibido(fvo);
            // A document whose origen is "Fiscal" leaves the nroFactura counter as it was. Any
            // other document stores its number under the same code used to obtain it, so the next
            // ObtenerNroFactura continues from it.
            if (fvo.origen != "Fiscal")
                GuardarUltimoNroFactura(factura.numero, codigo);
            // The second SaveChanges stores the movements and the product changes; the invoice
            // itself was stored by the first one.
            GlobalEntities.SaveChanges();
            return factura;
        }

        /// <summary>Sales take the goods out over the purchases they consume; credit notes bring them back.</summary>
        private static void AsentarStock(Factura factura, bool notaCredito)
        {
            var compras = new OrquestadorCompra();
            int orden = 1;
            // Lines without a product and discount lines move no stock. The loop runs over a list
            // copy of the lines that match.
            foreach (FacturaDetalle detalle in factura.Detalles.Where(d => d.Producto != null && !d.EsDescuento).ToList())
            {
                if (notaCredito)
                    compras.AsentarDevolucionCompra(detalle.Producto, detalle.cantidad, orden++, factura);
                else
                    compras.AsentarDisminucionCompras(detalle, detalle.cantidad, factura);
                // Sales and returns alike set the product's last sale date to the document's date.
                detalle.Producto.ultFechaVenta = factura.fecha;
            }
        }

        /// <summary>
        /// The till records the document with its payments split by kind; a credit note that went
        /// to the customer's account is recorded with no cash.
        /// </summary>
        private void MoverCaja(FacturaVO fvo, Factura factura, bool notaCredito)
        {
            var caja = new OrquestadorCaja();
            // With the till closed nothing is recorded, and the document is saved without any till
            // movement.
            if (!caja.EstaCajaAbierta())
                return;
            IList<PagoVO> pagos = fvo.Pagos ?? new List<PagoVO>();
            // What an exchange's credit note pays (EsDTOPorNC) is no cash; a cash payment is what
            // stays once the change (vuelto) is given back.
            Func<TipoPagoEnum, decimal> suma = t => pagos.Where(p => p.IdTipoPago == (int)t && !p.EsSenia && !p.EsDTOPorNC).Sum(p => p.Importe);
            // With no payments listed, the whole total minus the change counts as cash: a total of
            // 1000 with no change gives 1000. With payments of 600 in Efectivo and 400 in Credito,
            // efectivo is 600 here and montoCredito is 400 below.
            decimal efectivo = pagos.Count == 0 ? factura.total - (factura.vuelto ?? 0) : suma(TipoPagoEnum.Efectivo);
            // A credit note that gives no money back moves no cash, but its credit, debit and
            // cheque amounts are still filled in below.
            if (notaCredito && !fvo.NCDevuelveDineroAnulaTarjetas)
                efectivo = 0;

            // A negative cash figure is recorded as 0. A credit note is an Egreso and anything
            // else an Ingreso, and the movement is described by the type's description and the
            // number.
            Caja movimiento = caja.CrearMovimiento(false, Math.Max(efectivo, 0),
                string.Format("{0} {1}", factura.TipoFactura != null ? factura.TipoFactura.descripcion : fvo.TipoFactura.descripcion, factura.numero),
                notaCredito ? TipoCajaEnum.Egreso : TipoCajaEnum.Ingreso, factura);
            movimiento.montoCredito = suma(TipoPagoEnum.Credito);
            movimiento.montoDebito = suma(TipoPagoEnum.Debito);
            movimiento.montoCheque = suma(TipoPagoEnum.Cheque);
            movimiento.idCliente = fvo.idCliente;
            // A failure here does not undo the invoice: an exception carried in the result is
            // logged, and the method returns normally.
            ResultadoOperacion resultado = caja.IngresarMovimiento(movimiento);
            if (resultado.HuboError && resultado.Excepcion != null)
                BaseUtil.LogException(resultado.Excepcion);
        }

        /// <summary>
        /// What is paid on account becomes a charge (a credit for a credit note) on the customer's
        /// account; a note in the customer's favour that gives no money back credits its total.
        /// </summary>
        private void MoverCuentaCorriente(FacturaVO fvo, Factura factura, bool notaCredito)
        {
            // Only documents that have a customer touch an account.
            if (!fvo.idCliente.HasValue)
                return;
            // Only CtaCte payments are charged. A sale of 1000 paid 300 in cash and 700 on account
            // charges 700.
            decimal importe = (fvo.Pagos ?? new List<PagoVO>()).Where(p => p.IdTipoPago == (int)TipoPagoEnum.CtaCte).Sum(p => p.Importe);
            // A credit note in the customer's favour that gives no money back and has no CtaCte
            // payment credits its whole total, so a note of 500 credits 500.
            if (notaCredito && fvo.EsNCAFavor && !fvo.NCDevuelveDineroAnulaTarjetas && importe == 0)
                importe = factura.total;
            // No movement is written for an amount of zero.
            if (importe == 0)
                return;
            var ctaCte = new OrquestadorCtaCte();
            // The credit-note flag goes to CrearMovimiento to set the movement's direction. The
            // description is "FACTURA" or "NOTA DE CREDITO" followed by the number.
            CtaCte movimiento = ctaCte.CrearMovimiento(notaCredito, importe, string.Format("{0} {1}", notaCredito ? "NOTA DE CREDITO" : "FACTURA", factura.numero), fvo.idCliente.Value, factura);
            // The customer entity is loaded and set on the movement before the movement is
            // entered.
            movimiento.Cliente = GlobalEntities.Modelo.Cliente.FirstOrDefault(c => c.id == fvo.idCliente.Value);
            ctaCte.IngresarMovimiento(movimiento, false);
        }

        /// <summary>
        /// Fills the till amounts of an account collection from its payments, split by kind; with
        /// no payments detailed, the whole amount is cash. The caller registers the payments once
        /// the collection is saved.
        /// </summary>
        public void RegistrarPagos(FacturaVO factura, Recibo recibo, CajaVO caja)
        {
            // A null document or a null payment list is treated as no payments.
            IList<PagoVO> pagos = factura != null && factura.Pagos != null ? factura.Pagos : new List<PagoVO>();
            // Deposit payments are left out of every kind.
            Func<TipoPagoEnum, decimal> suma = t => pagos.Where(p => p.IdTipoPago == (int)t && !p.EsSenia).Sum(p => p.Importe);
            // With no payments, the whole caja.Monto is cash: 800 becomes a MontoEfectivo of 800,
            // and the other kinds are 0.
            caja.MontoEfectivo = pagos.Count == 0 ? caja.Monto : suma(TipoPagoEnum.Efectivo);
            caja.MontoCredito = suma(TipoPagoEnum.Credito);
            caja.MontoDebito = suma(TipoPagoEnum.Debito);
            caja.MontoCheque = suma(TipoPagoEnum.Cheque);
        }

        /// <summary>
        /// The credit note that gives back an invoice paid with a deposit: the same lines, total
        /// and payments (so a deposit taken by card goes back to the card, not out of the cash),
        /// for the same customer.
        /// </summary>
        public FacturaVO ObtenerNCDesdeFacturaSenia(Factura facturaSenia)
        {
            FacturaVO original = FacturaVO.Traducir(facturaSenia);
            // The note's type is found by putting "NC" before the invoice's code, so "B" gives
            // "NCB". When no such type exists, NCC is used.
            TipoFactura tipoNC = GlobalEntities.Modelo.TipoFactura.Where(t => t.codigo == "NC" + facturaSenia.TipoFactura.codigo).FirstOrDefault();
            FacturaVO nc = CrearFactura(tipoNC != null ? tipoNC.id : (int)TipoFacturaEnum.NCC);
            nc.idCliente = facturaSenia.idCliente;
            nc.Cliente = original.Cliente;
            nc.FacturaAnularNC = facturaSenia;
            nc.EsNCDevolucionSenia = true;
            // NCDevuelveDineroAnulaTarjetas makes MoverCaja record cash for the note and stops
            // MoverCuentaCorriente from crediting the total. EsNCDevolucionSenia stops Guardar
            // from moving stock.
            nc.NCDevuelveDineroAnulaTarjetas = true;
            // Payments are copied by type and amount only, so the till splits the refund the same
            // way the invoice was paid.
            nc.Pagos = facturaSenia.Pago.Select(p => new PagoVO { IdTipoPago = p.IdTipoPago, Importe = p.Importe }).ToList();
            // Each call adds its line to nc.Detalles itself, so the return value is not needed.
            foreach (FacturaDetalle detalle in facturaSenia.Detalles)
                CrearFacturaDetalleFromDetalle(nc, detalle, facturaSenia);
            // The totals are then set from the invoice itself, not from the copied lines.
            nc.subtotal = facturaSenia.subtotal;
            nc.total = facturaSenia.total;
            nc.iva = facturaSenia.iva;
            // Slot 1 takes importeIva105 and slot 2 takes importeIva; a missing amount becomes 0.
            nc.importeIVA[1] = facturaSenia.importeIva105 ?? 0;
            nc.importeIVA[2] = facturaSenia.importeIva ?? 0;
            return nc;
        }

        /// <summary>Saves a copy of an invoice under another number.</summary>
        public void DuplicarFactura(Factura original, string numero)
        {
            // The copy is built through FacturaVO, and with id set to 0 it is added as a new row.
            FacturaVO copia = FacturaVO.Traducir(original);
            copia.numero = numero;
            copia.id = 0;
            Factura factura = Factura.Traducir(copia);
            factura.TipoFacturaReference.EntityKey = new System.Data.EntityKey("PuntoDeVentaEntities.TipoFactura", "id", original.TipoFactura.id);
            // The current user is recorded, or the original's user when there is none.
            factura.idUsuario = Usuario != null ? Usuario.id : original.idUsuario;
            factura.sucursal = original.sucursal;
            factura.iva = original.iva;
            // Only the document is stored. No stock, till or account movement is made, and the
            // nroFactura counter is not advanced.
            GlobalEntities.Modelo.AddToFactura(factura);
            GlobalEntities.SaveChanges();
        }
        #endregion

        #region Anulación
        private void Anular(Factura factura)
        {
            // The invoice stays stored, marked by the annulment's date and user; the queries here
            // that skip annulled documents test fechaAnulacion.
            factura.fechaAnulacion = DateTime.Now;
            factura.idUsuarioAnulacion = Usuario != null ? Usuario.id : 0;
            foreach (FacturaDetalle detalle in factura.Detalles)
                detalle.idUsuarioAnulacion = factura.idUsuarioAnulacion;
            bool notaCredito = EsNotaCredito(factura.TipoFactura);
            // Stock is reversed under the same condition Guardar used to move it: for any credit
            // note, or for a sale when the delivery note does not take stock.
            if (notaCredito || !Cache.Configuraciones.RemitoDescuentaStock)
            {
                var stock = new OrquestadorStock();
                foreach (FacturaDetalle detalle in factura.Detalles.Where(d => d.Producto != null && !d.EsDescuento))
                    stock.DoIngresarStock(detalle.Producto, detalle.cantidad, notaCredito ? TipoStockEnum.Disminucion : TipoStockEnum.Ingreso, factura, detalle.Producto.costoPromedio, 0, "Anulación");
            }
            // Only the earliest account movement of the invoice that is not already annulled is
            // countered; when there is none, the account is left untouched.
            CtaCte cuenta = GlobalEntities.Modelo.CtaCte.Include("Cliente").Where(c => c.Factura.id == factura.id && c.idUsuarioAnula == null).OrderBy(c => c.id).FirstOrDefault();
            if (cuenta != null)
            {
                var ctaCte = new OrquestadorCtaCte();
                // The counter movement is created with the flag true, for the same amount and
                // customer, described as "ANULACION " followed by the original's text.
                CtaCte contra = ctaCte.CrearMovimiento(true, cuenta.importe, "ANULACION " + cuenta.descripcion, cuenta.Cliente.id, factura);
                contra.Cliente = cuenta.Cliente;
                ctaCte.IngresarMovimiento(contra, false);
            }
        }

        /// <summary>
        /// Annuls an invoice: it stays with the date and user of the annulment, its goods go back to
        /// stock, and what it put on the customer's account is taken off with a counter movement.
        /// </summary>
        public void AnularFactura(int idFactura)
        {
            Factura factura = ObtenerFacturaConDetalles(idFactura);
            // A missing invoice or one already annulled is left as it is, so a second call makes
            // no change.
            if (factura == null || factura.fechaAnulacion.HasValue)
                return;
            Anular(factura);
            GlobalEntities.SaveChanges();
        }

        /// <summary>Annuls the invoice with its payments; the text says what was done.</summary>
        public string AnularFacturaForce(int idFactura)
        {
            Factura factura = ObtenerFacturaConDetalles(idFactura);
            if (factura == null)
                return "No se encontró la factura.";
            // The payments are removed before the annulment. An invoice that is already annulled
            // is not skipped here.
            new OrquestadorPagos().EliminarPagosFactura(factura);
            Anular(factura);
            GlobalEntities.SaveChanges();
            // The message shows the stored number.
            return string.Format("Se anuló la factura {0}.", factura.numero);
        }

        /// <summary>
        /// Annuls the invoice whose till movement is being undone, and that movement with it; what
        /// the invoice put on the customer's account is taken off with a counter movement.
        /// </summary>
        public void AnularFacturaManual(Factura factura)
        {
            Anular(factura);
            // The invoice's till movement is marked anulado in the same SaveChanges as the
            // annulment. Without a movement, only the invoice is annulled.
            Caja movimiento = new OrquestadorCaja().ObtenerMovimientoFactura(factura.id);
            if (movimiento != null)
                movimiento.anulado = true;
            GlobalEntities.SaveChanges();
        }
        #endregion

        #region Consultas
        public Factura ObtenerFactura(int id)
        {
            return GlobalEntities.Modelo.Factura.Include("TipoFactura").FirstOrDefault(f => f.id == id);
        }

        public Factura ObtenerFacturaConDetalles(int id)
        {
            // Lines come loaded with their products, because Anular needs the products to move
            // stock.
            return GlobalEntities.Modelo.Factura.Include("TipoFactura").Include("Detalles.Producto").Include("Descuentos").FirstOrDefault(f => f.id == id);
        }

        public Factura ObtenerFacturaParaAnulacion(int id)
        {
            // Annulled invoices are not found here, and the payments are loaded as well.
            return GlobalEntities.Modelo.Factura.Include("TipoFactura").Include("Detalles.Producto").Include("Pago").FirstOrDefault(f => f.id == id && f.fechaAnulacion == null);
        }

        public Factura ObtenerFacturaPorNro(int idTipoFactura, string numero, string origen)
        {
            // A null origen matches any origin.
            return GlobalEntities.Modelo.Factura.FirstOrDefault(f => f.TipoFactura.id == idTipoFactura && f.numero == numero && (origen == null || f.origen == origen));
        }

        /// <summary>
        /// The stored electronic invoice as a document, with the CAE and expiry AFIP gave it, as the
        /// WSFEv1 client logged them in z_cae under its number (the expiry in AFIP's answer).
        /// </summary>
        public static FacturaVO ObtenerFacturaElectronicaExistente(int idFactura)
        {
            // The static method loads the invoice through a new instance.
            Factura factura = new OrquestadorFacturacion().ObtenerFacturaConDetalles(idFactura);
            if (factura == null)
                return null;
            FacturaVO fvo = FacturaVO.Traducir(factura);
            // The z_cae row must have the same number, the invoice's id or 0, and a date no
            // earlier than the invoice's. When several rows match, the earliest one is used.
            dynamic cae = Consulta<dynamic>("SELECT CAE, response FROM z_cae WHERE nro_factura = @numero AND idfactura IN (@id, 0) AND fecha >= @fecha ORDER BY fecha",
                new { numero = factura.numero, id = idFactura, fecha = factura.fecha }).FirstOrDefault();
            if (cae != null)
            {
                // The CAE is read straight from the column. The expiry is read from the stored
                // JSON answer at FeDetResp[0].CAEFchVto, and it is null when that path is absent.
                fvo.CAE = cae.CAE;
                fvo.CAEVto = (string)Newtonsoft.Json.Linq.JObject.Parse((string)cae.response).SelectToken("FeDetResp[0].CAEFchVto");
            }
            // Without a matching z_cae row, the document is returned with no CAE.
            return fvo;
        }

        /// <summary>Invoices between the dates, filtered by number or customer text (either may be empty).</summary>
        public ResultadoOperacionGenerica<List<Factura>> ObtenerFacturasAnteriores(DateTime desde, DateTime hasta, string numero, string filtro)
        {
            return Resultado(() =>
            {
                // The date range is applied in the database; the number and text filters run in
                // memory on the loaded list.
                DateTime fin = BaseUtil.DiaCompleto(hasta);
                var facturas = GlobalEntities.Modelo.Factura.Include("TipoFactura").Where(f => f.fecha >= desde && f.fecha <= fin).OrderByDescending(f => f.fecha).ToList();
                // The number is trimmed and then matched as a substring anywhere in the document's
                // number.
                if (!string.IsNullOrWhiteSpace(numero))
                    facturas = facturas.Where(f => f.numero != null && f.numero.Contains(numero.Trim())).ToList();
                if (!string.IsNullOrWhiteSpace(filtro))
                {
                    // The text is upper-cased and compared with upper-cased business names. A
                    // document matches when its number contains that text or when it belongs to a
                    // matching customer.
                    string texto = filtro.Trim().ToUpper();
                    var clientes = GlobalEntities.Modelo.Cliente.Where(c => c.razonSocial.ToUpper().Contains(texto)).Select(c => c.id).ToList();
                    facturas = facturas.Where(f => (f.numero != null && f.numero.Contains(texto)) || (f.idCliente.HasValue && clientes.Contains(f.idCliente.Value))).ToList();
                }
                return facturas;
            }, "Las facturas se han obtenido correctamente.", "No se han podido obtener las facturas.");
        }

        /// <summary>
        /// Invoices with that number, with their payments, to choose the one a credit note annuls;
        /// a number typed with its point of sale (0001-00000001) also finds one stored without it.
        /// </summary>
        public List<Factura> ObtenerFacturasConPagos(string numero)
        {
            // "0001-00000042" gives "00000042"; a number with no '-' stays whole.
            string sinPuntoDeVenta = numero.Split('-').Last();
            // An invoice matches when its number contains the typed text or equals the part after
            // the point of sale; annulled invoices are excluded inside the query.
            return GlobalEntities.Modelo.Factura.Include("TipoFactura").Include("Detalles.Producto").Include("Descuentos").Include("Pago")
                .Where(f => (f.numero.Contains(numero) || f.numero == sinPuntoDeVenta) && f.fechaAnulacion == null).ToList()
                .Where(f => !EsNotaCredito(f.TipoFactura)).ToList();
        }

        public ResultadoOperacionGenerica<List<Factura>> ObtenerNCs(DateTime desde, DateTime hasta)
        {
            return Resultado(() => NotasCreditoEntre(desde, hasta).ToList(), "Las notas de crédito se han obtenido correctamente.", "No se han podido obtener las notas de crédito.");
        }

        private static IEnumerable<Factura> NotasCreditoEntre(DateTime desde, DateTime hasta)
        {
            DateTime fin = BaseUtil.DiaCompleto(hasta);
            // Loaded first for the same reason, then kept only when EsNotaCredito holds, and
            // ordered by date.
            return GlobalEntities.Modelo.Factura.Include("TipoFactura").Where(f => f.fecha >= desde && f.fecha <= fin && f.fechaAnulacion == null).ToList()
                .Where(f => EsNotaCredito(f.TipoFactura)).OrderBy(f => f.fecha);
        }

        public ResultadoOperacionGenerica<List<Factura>> ObtenerNotasCredito(DateTime desde, DateTime hasta)
        {
            // Returns the same result as ObtenerNCs.
            return ObtenerNCs(desde, hasta);
        }

        public ResultadoOperacionGenerica<List<Factura>> ObtenerNotasCreditosByCliente(DateTime desde, DateTime hasta, int? idCliente)
        {
            // A null or 0 customer id returns every credit note of the period.
            return Resultado(() => NotasCreditoEntre(desde, hasta).Where(f => !idCliente.HasValue || idCliente == 0 || f.idCliente == idCliente).ToList(),
                "Las notas de crédito se han obtenido correctamente.", "No se han podido obtener las notas de crédito.");
        }

        public ResultadoOperacionGenerica<List<Factura>> ObtenerNotasCreditosByUsuario(DateTime desde, DateTime hasta, int? idUsuario)
        {
            // A null or 0 user id returns every credit note of the period.
            return Resultado(() => NotasCreditoEntre(desde, hasta).Where(f => !idUsuario.HasValue || idUsuario == 0 || f.idUsuario == idUsuario).ToList(),
                "Las notas de crédito se han obtenido correctamente.", "No se han podido obtener las notas de crédito.");
        }

        /// <summary>Invoices and credit notes of the period as documents, with the customer's name.</summary>
        public ResultadoOperacionGenerica<List<FacturaVO>> ObtenerFacturasCompletasConNC(DateTime desde, DateTime hasta)
        {
            return Resultado(() =>
            {
                DateTime fin = BaseUtil.DiaCompleto(hasta);
                // Only the ids in the two arrays are included; other document types are left out.
                var ids = Facturas.Concat(NotasCredito).ToArray();
                return GlobalEntities.Modelo.Factura.Include("TipoFactura").Where(f => f.fecha >= desde && f.fecha <= fin && f.fechaAnulacion == null && ids.Contains(f.TipoFactura.id))
                    .OrderBy(f => f.fecha).ToList().Select(f =>
                    {
                        FacturaVO vo = FacturaVO.Traducir(f);
                        // idTipoFactura comes from the loaded type. The business name comes from
                        // the VO's customer and is null when there is none.
                        vo.idTipoFactura = f.TipoFactura.id;
                        vo.razonSocial = vo.Cliente != null ? vo.Cliente.razonSocial : null;
                        return vo;
                    }).ToList();
            }, "Las facturas se han obtenido correctamente.", "No se han podido obtener las facturas.");
        }

        /// <summary>Every line sold in the period (with the price list name when porLista), with or without credit notes.</summary>
        public List<FacturaDetalleVO> ObtenerFacturasCompletas2(DateTime desde, DateTime hasta, bool porLista, bool conNotasCredito)
        {
            // The [[ORIGEN]] marker in the SQL text is replaced by nothing before the query runs.
            var lineas = Consulta<FacturaDetalleVO>((porLista ? SQL.InformeFacturasCompletasListas : SQL.InformeFacturasCompletas).Replace("[[ORIGEN]]", string.Empty), Rango(desde, hasta));
            // Without credit notes, lines whose codFac starts with "NC" in any case are dropped; a
            // line with a null codFac is kept.
            return conNotasCredito ? lineas : lineas.Where(l => l.codFac == null || !l.codFac.ToUpper().StartsWith("NC")).ToList();
        }

        /// <summary>Documents of the period that carry a discount, with the discount total.</summary>
        public List<FacturaVO> ObtenerFacturasDto(DateTime? desde, DateTime? hasta)
        {
            // With no start date the range begins at the earliest possible date, and with no end
            // date it runs through today.
            DateTime inicio = desde ?? DateTime.MinValue;
            DateTime fin = BaseUtil.DiaCompleto(hasta ?? DateTime.Today);
            // Only documents with a discount above 0 are listed, and TotalDto carries that
            // discount.
            return GlobalEntities.Modelo.Factura.Include("TipoFactura").Where(f => f.fecha >= inicio && f.fecha <= fin && f.fechaAnulacion == null && f.descuento > 0)
                .OrderBy(f => f.fecha).ToList()
                .Select(f =>
                {
                    FacturaVO vo = FacturaVO.Traducir(f);
                    vo.TotalDto = f.descuento;
                    return vo;
                }).ToList();
        }
        #endregion

        #region Informes de ventas
        private static List<FacturaVO> SinNotasCredito(List<FacturaVO> lista, bool incluirNotasCredito)
        {
            // Here credit notes are recognised by their type id: 7, 8 or 9.
            return incluirNotasCredito ? lista : lista.Where(f => !NotasCredito.Contains(f.idTipoFactura)).ToList();
        }

        public ResultadoOperacionGenerica<List<FacturaVO>> ObtenerFacturasEfectivo(DateTime? desde, DateTime? hasta, bool incluirNotasCredito)
        {
            // Each report in this group runs its SQL with the range from Rango and then drops
            // credit notes unless they were asked for.
            return Resultado(() => SinNotasCredito(Consulta<FacturaVO>(SQL.InformeVentasEfectivo, Rango(desde, hasta)), incluirNotasCredito),
                "Las facturas se han obtenido correctamente.", "No se han podido obtener las facturas.");
        }

        public ResultadoOperacionGenerica<List<FacturaVO>> ObtenerFacturasEfectivoCtaCte(DateTime? desde, DateTime? hasta, bool incluirNotasCredito)
        {
            return Resultado(() => SinNotasCredito(Consulta<FacturaVO>(SQL.InformeVentasEfectivoCtaCte, Rango(desde, hasta)), incluirNotasCredito),
                "Las facturas se han obtenido correctamente.", "No se han podido obtener las facturas.");
        }

        public ResultadoOperacionGenerica<List<FacturaVO>> ObtenerFacturasCtaCte(DateTime? desde, DateTime? hasta, bool incluirNotasCredito)
        {
            return Resultado(() => SinNotasCredito(Consulta<FacturaVO>(SQL.InformeVentasCtaCte, Rango(desde, hasta)), incluirNotasCredito),
                "Las facturas se han obtenido correctamente.", "No se han podido obtener las facturas.");
        }

        public ResultadoOperacionGenerica<List<FacturaVO>> ObtenerFacturasConTarjeta(DateTime? desde, DateTime? hasta, bool incluirNotasCredito)
        {
            return Resultado(() => SinNotasCredito(Consulta<FacturaVO>(SQL.InformeVentasTarjeta, Rango(desde, hasta)), incluirNotasCredito),
                "Las facturas se han obtenido correctamente.", "No se han podido obtener las facturas.");
        }

        public ResultadoOperacionGenerica<List<FacturaVO>> ObtenerFacturasConTarjetaE(DateTime? desde, DateTime? hasta, bool incluirNotasCredito)
        {
            return Resultado(() => SinNotasCredito(Consulta<FacturaVO>(SQL.InformeVentasTarjetaE, Rango(desde, hasta)), incluirNotasCredito),
                "Las facturas se han obtenido correctamente.", "No se han podido obtener las facturas.");
        }

        public ResultadoOperacionGenerica<List<Venta>> ObtenerFacturasConTarjetaDetallado(DateTime? desde, DateTime? hasta, bool incluirNotasCredito)
        {
            // Here the filter works on Venta.IdTipoFactura, with the same credit-note ids.
            return Resultado(() => Consulta<Venta>(SQL.InformeVentasTarjetaDetallada, Rango(desde, hasta)).Where(v => incluirNotasCredito || !NotasCredito.Contains(v.IdTipoFactura)).ToList(),
                "Las facturas se han obtenido correctamente.", "No se han podido obtener las facturas.");
        }

        public ResultadoOperacionGenerica<List<FacturaDetalleVO>> ObtenerFacturasEfectivoDetallado(DateTime? desde, DateTime? hasta, bool incluirNotasCredito)
        {
            return Resultado(() => Consulta<FacturaDetalleVO>(SQL.InformeVentasEfectivoDetallado, Rango(desde, hasta)),
                "Las facturas se han obtenido correctamente.", "No se han podido obtener las facturas.");
        }

        public List<Venta> ObtenerVentasHorario(DateTime? desde, DateTime? hasta)
        {
            return Consulta<Venta>(SQL.InformeVentasHora, Rango(desde, hasta));
        }

        public ResultadoOperacionGenerica<List<VentasVO>> ObtenerVentasPromedio(DateTime desde, DateTime hasta)
        {
            return Resultado(() => Consulta<VentasVO>(SQL.InformeVentasPromedio, Rango(desde, hasta)), "Las ventas se han obtenido correctamente.", "No se han podido obtener las ventas.");
        }

        public ResultadoOperacionGenerica<List<VentasVO>> ObtenerVentasPromedioUnidades(DateTime desde, DateTime hasta)
        {
            return Resultado(() => Consulta<VentasVO>(SQL.InformeVentasPromedioUnidades, Rango(desde, hasta)), "Las ventas se han obtenido correctamente.", "No se han podido obtener las ventas.");
        }

        /// <summary>Sales of each of the last twelve months.</summary>
        public ResultadoOperacionGenerica<List<VentasVO>> ObtenerVentasMensual()
        {
            return Resultado(() =>
            {
                // The range starts on the first day of the month eleven months back, so the
                // current month and the eleven before it make twelve.
                DateTime desde = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1).AddMonths(-11);
                // Totals are grouped in memory by year and month, with each credit note
                // subtracting its total. A month with no documents gives no row, and Fecha is
                // written as MM/yyyy.
                return GlobalEntities.Modelo.Factura.Where(f => f.fecha >= desde && f.fechaAnulacion == null && (Facturas.Contains(f.TipoFactura.id) || NotasCredito.Contains(f.TipoFactura.id)))
                    .Select(f => new { f.fecha.Year, f.fecha.Month, f.total, NC = NotasCredito.Contains(f.TipoFactura.id) }).ToList()
                    .GroupBy(f => new { f.Year, f.Month }).OrderBy(g => g.Key.Year).ThenBy(g => g.Key.Month)
                    .Select(g => new VentasVO { Fecha = string.Format("{0:00}/{1}", g.Key.Month, g.Key.Year), FechaDate = new DateTime(g.Key.Year, g.Key.Month, 1), Importe = g.Sum(f => f.NC ? -f.total : f.total) })
                    .ToList();
            }, "Las ventas se han obtenido correctamente.", "No se han podido obtener las ventas.");
        }

        public List<Venta> ObtenerTicketsPromedio(DateTime desde, DateTime hasta)
        {
            return Consulta<Venta>(SQL.InformeTicketPromedio, Rango(desde, hasta));
        }

        /// <summary>Each line sold in the period with its cost and discount; a credit note's lines subtract.</summary>
        public List<Venta> ObtenerVentasDetalladasCosto(DateTime desde, DateTime hasta)
        {
            DateTime fin = BaseUtil.DiaCompleto(hasta);
            // Lines of non-annulled documents only. A credit note's line has its quantity, cost,
            // discount and total negated, while its price stays positive, and a missing cost
            // counts as 0.
            return GlobalEntities.Modelo.FacturaDetalle.Include("Factura.TipoFactura").Where(d => d.Factura.fecha >= desde && d.Factura.fecha <= fin && d.Factura.fechaAnulacion == null)
                .OrderBy(d => d.Factura.fecha).ToList()
                .Select(d => new Venta
                {
                    Fecha = d.Factura.fecha.ToString(BaseUtil.FormatoFecha),
                    FechaDate = d.Factura.fecha,
                    Cantidad = NotasCredito.Contains(d.Factura.TipoFactura.id) ? -d.cantidad : d.cantidad,
                    Nombre = d.nombreProducto,
                    Descripcion = d.descripcion,
                    costo = NotasCredito.Contains(d.Factura.TipoFactura.id) ? -(d.costo ?? 0) : d.costo ?? 0,
                    precio = d.precio,
                    descuento = NotasCredito.Contains(d.Factura.TipoFactura.id) ? -d.descuento : d.descuento,
                    total = NotasCredito.Contains(d.Factura.TipoFactura.id) ? -d.total : d.total
                }).ToList();
        }

        /// <summary>Units and amount sold per parent product (or per product with the second query), by supplier name.</summary>
        public List<Venta> ObtenerVentasAgrupadasPadre(DateTime? desde, DateTime? hasta, string proveedor)
        {
            // The supplier name goes to both queries as the Nombre parameter, together with the
            // same date range.
            var parametros = new { FechaDesde = desde, FechaHasta = hasta.HasValue ? BaseUtil.DiaCompleto(hasta.Value) : hasta, Nombre = proveedor };
            var padres = Consulta<Venta>(SQL.InformeRankingVentasAgrupadas1, parametros);
            var sueltos = Consulta<Venta>(SQL.InformeRankingVentasAgrupadas2, parametros);
            // The two results are joined and sorted by units, highest first.
            return padres.Concat(sueltos).OrderByDescending(v => v.Cantidad).ToList();
        }

        public List<Venta> ProductosVendidosPorUnidades(DateTime? desde, DateTime? hasta)
        {
            // Missing bounds run from the earliest date through today.
            DateTime inicio = desde ?? DateTime.MinValue;
            DateTime fin = BaseUtil.DiaCompleto(hasta ?? DateTime.Today);
            // Lines without a product are left out. Rows are grouped in memory by product, and a
            // credit note's units subtract, so a product sold 5 times and returned twice shows 3.
            return GlobalEntities.Modelo.FacturaDetalle.Include("Producto.Proveedor")
                .Where(d => d.Producto != null && d.Factura.fecha >= inicio && d.Factura.fecha <= fin && d.Factura.fechaAnulacion == null)
                .Select(d => new { d.Producto, d.cantidad, NC = NotasCredito.Contains(d.Factura.TipoFactura.id) }).ToList()
                .GroupBy(d => d.Producto)
                .Select(g => new Venta
                {
                    Codigo = g.Key.codigo,
                    Descripcion = g.Key.descripcion,
                    Anio = g.Key.anio ?? 0,
                    Cantidad = g.Sum(d => d.NC ? -d.cantidad : d.cantidad),
                    Proveedor = g.Key.Proveedor != null ? g.Key.Proveedor.nombre : string.Empty,
                    stock = g.Key.stock ?? 0
                })
                .OrderByDescending(v => v.Cantidad).ToList();
        }

        public decimal ProductosVendidosPorUnidadesTotal(DateTime? desde, DateTime? hasta)
        {
            // The sum of net units, so returns reduce it.
            return ProductosVendidosPorUnidades(desde, hasta).Sum(v => v.Cantidad);
        }

        private ResultadoOperacionGenerica<List<FacturacionVendedorVO>> PorVendedor(DateTime? desde, DateTime? hasta, Vendedor vendedor, bool porCliente)
        {
            return Resultado(() =>
            {
                DateTime inicio = desde ?? DateTime.MinValue;
                DateTime fin = BaseUtil.DiaCompleto(hasta ?? DateTime.Today);
                var ids = Facturas.Concat(NotasCredito).ToArray();
                // Only invoices and credit notes that have a seller user are read. Each row
                // carries its total, its two VAT amounts added together, and whether it is a
                // credit note.
                var facturas = GlobalEntities.Modelo.Factura.Where(f => f.fecha >= inicio && f.fecha <= fin && f.fechaAnulacion == null && ids.Contains(f.TipoFactura.id) && f.idUsuarioVenta != null)
                    .Select(f => new { f.idUsuarioVenta, f.idCliente, f.total, iva = (f.importeIva ?? 0) + (f.importeIva105 ?? 0), NC = NotasCredito.Contains(f.TipoFactura.id) }).ToList();
                // A null vendedor, or one with id 0, means every seller.
                var vendedores = GlobalEntities.Modelo.Vendedor.ToList().Where(v => vendedor == null || vendedor.id == 0 || v.id == vendedor.id).ToList();
                // Customer names are loaded only when grouping by customer.
                var clientes = porCliente ? GlobalEntities.Modelo.Cliente.ToList().ToDictionary(c => c.id, c => c.razonSocial) : new Dictionary<int, string>();
                var lista = new List<FacturacionVendedorVO>();
                foreach (Vendedor v in vendedores)
                {
                    // A seller's documents are those whose idUsuarioVenta equals the seller's
                    // idUsuario.
                    var suyas = facturas.Where(f => f.idUsuarioVenta == v.idUsuario).ToList();
                    // Without porCliente, all of a seller's documents fall into one group with a
                    // null key. A seller with no documents gets no row.
                    foreach (var grupo in suyas.GroupBy(f => porCliente ? f.idCliente : null))
                    {
                        // The amount excludes VAT, and credit notes subtract: a sale of 1210
                        // carrying 210 of VAT adds 1000.
                        decimal importe = grupo.Sum(f => (f.NC ? -1 : 1) * (f.total - f.iva));
                        // The commission is the amount times the percentage over 100, rounded:
                        // 1000 at 5 gives 50. A seller with no percentage gets 0.
                        lista.Add(new FacturacionVendedorVO
                        {
                            NombreVendedor = v.nombre,
                            RazonSocial = grupo.Key.HasValue && clientes.ContainsKey(grupo.Key.Value) ? clientes[grupo.Key.Value] : string.Empty,
                            Objetivo = Convert.ToString(v.objetivoVentas),
                            Comision = v.porcentajeComision,
                            Importe = importe,
                            TotalConsolidado = v.porcentajeComision.HasValue ? BaseUtil.Round(importe * v.porcentajeComision.Value / 100) : 0
                        });
                    }
                }
                return lista;
            }, "Las ventas se han obtenido correctamente.", "No se han podido obtener las ventas.");
        }

        public ResultadoOperacionGenerica<List<FacturacionVendedorVO>> VentasPorVendedores(DateTime? desde, DateTime? hasta, bool conSenias)
        {
            // Every seller, with one row each.
            return PorVendedor(desde, hasta, null, false);
        }

        public ResultadoOperacionGenerica<List<FacturacionVendedorVO>> ComparativaObjectivoConVentasPorVendedor(DateTime? desde, DateTime? hasta, Vendedor vendedor, bool conSenias)
        {
            // The chosen seller, or all sellers when none is chosen, with one row each.
            return PorVendedor(desde, hasta, vendedor, false);
        }

        public ResultadoOperacionGenerica<List<FacturacionVendedorVO>> ComisionesPorVendedor(DateTime? desde, DateTime? hasta, Vendedor vendedor, bool porCliente, bool conSenias)
        {
            // The chosen seller's rows, split by customer when porCliente is set.
            return PorVendedor(desde, hasta, vendedor, porCliente);
        }
        #endregion

        #region Ganancias e IVA
        /// <summary>
        /// The profit rows of the daily and per-product queries, whose fechasinhora is the day as
        /// CONVERT's style 103 writes it (dd/mm/yyyy); a credit note's rows (types 7-9) subtract,
        /// as the other profit reports' SQL signs them.
        /// </summary>
        private static List<GananciaVO> ConsultaGanancias(string sql, DateTime? desde, DateTime? hasta)
        {
            using (IDbConnection conn = GlobalEntities.Connection)
            {
                // Dapper splits each row at the idtipofactura column: the columns before it become
                // the day text, and the rest fill a GananciaVO.
                return conn.Query<string, GananciaVO, GananciaVO>(sql, (dia, ganancia) =>
                {
                    // After trimming, the day text must be exactly dd/MM/yyyy; any other shape
                    // makes ParseExact throw a FormatException.
                    ganancia.FechaSinHora = DateTime.ParseExact(dia.Trim(), "dd/MM/yyyy", CultureInfo.InvariantCulture);
                    if (NotasCredito.Contains(ganancia.IdTipoFactura))
                    {
                        ganancia.Cantidad = -ganancia.Cantidad;
                        ganancia.Total = -ganancia.Total;
                        ganancia.Costos = -ganancia.Costos;
                        ganancia.Ganancia = -ganancia.Ganancia;
                        ganancia.Descuentos = -ganancia.Descuentos;
                    }
                    return ganancia;
                }, Rango(desde, hasta), splitOn: "idtipofactura").ToList();
            }
        }

        public List<GananciaVO> ObtenerGananciaDiaria(DateTime? desde, DateTime? hasta)
        {
            return ConsultaGanancias(SQL.InformeGananciaDiario, desde, hasta);
        }

        public ResultadoOperacionGenerica<List<GananciaVO>> ObtenerGanaciaPorProducto(DateTime? desde, DateTime? hasta)
        {
            return Resultado(() => ConsultaGanancias(SQL.InformeGananciaProducto, desde, hasta), "Las ganancias se han obtenido correctamente.", "No se han podido obtener las ganancias.");
        }

        public List<GananciaVO> ObtenerGanaciaPorProveedor(DateTime? desde, DateTime? hasta)
        {
            // Supplier and category profit rows are returned as the SQL gives them, with no sign
            // change made here.
            return Consulta<GananciaVO>(SQL.InformeGananciaProveedor, Rango(desde, hasta));
        }

        public List<GananciaVO> ObtenerGanaciaPorCategoria(DateTime? desde, DateTime? hasta)
        {
            return Consulta<GananciaVO>(SQL.InformeGananciaCategoria, Rango(desde, hasta));
        }

        /// <summary>
        /// Profit per month: with completa the general discounts of every document, without it the
        /// profit of the lines with the VAT they carried.
        /// </summary>
        public List<GananciaMensualVO> ObtenerGananciaMensual(bool completa)
        {
            // Neither query takes any parameters.
            return Consulta<GananciaMensualVO>(completa ? SQL.InformeGananciaMensualDTO : SQL.InformeGananciaMensual, null);
        }

        /// <summary>Profit of each product in the period, with its category, supplier and parent.</summary>
        public List<GananciaVO> ObtenerGananciaProductosCompleta(DateTime? desde, DateTime? hasta, Categoria categoria)
        {
            DateTime inicio = desde ?? DateTime.MinValue;
            DateTime fin = BaseUtil.DiaCompleto(hasta ?? DateTime.Today);
            // Lines are loaded for the period and then filtered by category in memory. A null
            // category or id 0 keeps every line, while a product without a category is dropped
            // when a category is chosen. Each line's sign comes from its own idTipoFactura, so a
            // line without one counts as a sale.
            return GlobalEntities.Modelo.FacturaDetalle.Include("Producto.Categoria").Include("Producto.Proveedor")
                .Where(d => d.Producto != null && d.Factura.fecha >= inicio && d.Factura.fecha <= fin && d.Factura.fechaAnulacion == null)
                .ToList()
                .Where(d => categoria == null || categoria.id == 0 || (d.Producto.Categoria != null && d.Producto.Categoria.id == categoria.id))
                .GroupBy(d => d.Producto)
                .Select(g => new GananciaVO
                {
                    Codigo = g.Key.codigo,
                    Producto = g.Key.descripcion,
                    Categoria = g.Key.Categoria != null ? g.Key.Categoria.descripcion : string.Empty,
                    Proveedor = g.Key.Proveedor != null ? g.Key.Proveedor.nombre : string.Empty,
                    ProductoPadre = g.Key.idProductoPadre.HasValue ? Cache.GetProducto(g.Key.idProductoPadre.Value) : null,
                    Cantidad = g.Sum(d => (NotasCredito.Contains(d.idTipoFactura ?? 0) ? -1 : 1) * d.cantidad),
                    Total = g.Sum(d => (NotasCredito.Contains(d.idTipoFactura ?? 0) ? -1 : 1) * d.total),
                    Ganancia = g.Sum(d => (NotasCredito.Contains(d.idTipoFactura ?? 0) ? -1 : 1) * (d.ganancia ?? 0)),
                    Costos = g.Sum(d => (NotasCredito.Contains(d.idTipoFactura ?? 0) ? -1 : 1) * (d.costo ?? 0)),
                    Ganancia2 = g.Sum(d => (NotasCredito.Contains(d.idTipoFactura ?? 0) ? -1 : 1) * (d.ganancia ?? 0))
                }).OrderBy(v => v.Categoria).ThenBy(v => v.Producto).ToList();
        }

        /// <summary>Cost of the goods sold in the period, per product: the lines' own cost, a credit note's subtracting.</summary>
        public ResultadoOperacionGenerica<List<CostoVentaVO>> ObtenerCostosVenta(DateTime? desde, DateTime? hasta, Categoria categoria)
        {
            // Reuses the profit rows, so the costs follow the same sign rules and category filter.
            return Resultado(() => ObtenerGananciaProductosCompleta(desde, hasta, categoria)
                .Select(g => new CostoVentaVO { Categoria = g.Categoria, NombreProducto = g.Producto, Cantidad = g.Cantidad, Costo = g.Costos }).ToList(),
                "Los costos se han obtenido correctamente.", "No se han podido obtener los costos.");
        }

        /// <summary>The VAT sales book: each invoice and credit note of the period with its taxed bases.</summary>
        public ResultadoOperacionGenerica<List<IVAVenta>> ObtenerIVAVentas(DateTime? desde, DateTime? hasta)
        {
            return Resultado(() =>
            {
                DateTime inicio = desde ?? DateTime.MinValue;
                DateTime fin = BaseUtil.DiaCompleto(hasta ?? DateTime.Today);
                var ids = Facturas.Concat(NotasCredito).ToArray();
                // Customers and perceptions are loaded once for the whole period and then looked
                // up for each invoice.
                var clientes = GlobalEntities.Modelo.Cliente.Include("Provincia").ToList().ToDictionary(c => c.id);
                var percepciones = PercepcionesVentas(inicio, fin);
                return GlobalEntities.Modelo.Factura.Include("TipoFactura")
                    .Where(f => f.fecha >= inicio && f.fecha <= fin && f.fechaAnulacion == null && ids.Contains(f.TipoFactura.id))
                    .OrderBy(f => f.fecha).ToList()
                    .Select(f =>
                    {
                        int signo = NotasCredito.Contains(f.TipoFactura.id) ? -1 : 1;
                        Cliente cliente = f.idCliente.HasValue && clientes.ContainsKey(f.idCliente.Value) ? clientes[f.idCliente.Value] : null;
                        // A lookup returns an empty sequence for an invoice with no perceptions,
                        // so its sum is 0.
                        decimal iva21 = f.importeIva ?? 0, iva105 = f.importeIva105 ?? 0, percepcion = percepciones[f.id].Sum(p => p.monto);
                        // The net bases are derived from the tax: 210 of VAT at 21 % gives 1000,
                        // and 105 at 10.5 % also gives 1000.
                        decimal neto21 = BaseUtil.Round(iva21 * 100 / 21), neto105 = BaseUtil.Round(iva105 * 100 / 10.5m);
                        // Total0 is what is left of the total after both taxes, both bases and the
                        // perceptions. A total of 1320 with 210 of VAT, a base of 1000 and 110 of
                        // perceptions leaves 0. Every amount is negated for a credit note.
                        return new IVAVenta
                        {
                            Fecha = f.fecha,
                            Factura = f.numero,
                            TipoFactura = f.TipoFactura.codigo,
                            IdCliente = f.idCliente,
                            CUIT = cliente != null ? cliente.cuit : null,
                            RazonSocial = cliente != null ? cliente.razonSocial : "Consumidor Final",
                            IVA_21 = signo * iva21,
                            IVA_105 = signo * iva105,
                            Neto21 = signo * neto21,
                            Neto105 = signo * neto105,
                            Total21 = signo * neto21,
                            Total105 = signo * neto105,
                            Total0 = signo * (f.total - iva21 - iva105 - neto21 - neto105 - percepcion),
                            Percepciones = signo * percepcion,
                            Neto = signo * (f.total - iva21 - iva105),
                            SubTotal = signo * f.subtotal,
                            Total = signo * f.total,
                            Provincia = cliente != null && cliente.Provincia != null ? cliente.Provincia.descripcion : null
                        };
                    }).ToList();
            }, "El libro de IVA ventas se ha obtenido correctamente.", "No se ha podido obtener el libro de IVA ventas.");
        }

        /// <summary>The VAT purchases book: each purchase invoice of the period with its VAT.</summary>
        public ResultadoOperacionGenerica<List<IVAComprasVO>> ObtenerIVACompras(DateTime? desde, DateTime? hasta)
        {
            return Resultado(() =>
            {
                DateTime inicio = desde ?? DateTime.MinValue;
                DateTime fin = BaseUtil.DiaCompleto(hasta ?? DateTime.Today);
                // When the perception table does not exist, every purchase invoice gets an empty
                // sequence from the lookup.
                var percepciones = (OrquestadorDB.ExisteTabla("FACTURACOMPRA_PERCEPCIONES") ? new OrquestadorPercepciones().ObtenerPercepcionesFacturas(inicio, fin)
                    : Enumerable.Empty<FacturaPercepcionVO>()).ToLookup(p => p.idFacturaCompra);
                // The purchase net is the total minus VAT and other taxes. The VAT goes into the
                // 21 or the 10.5 column only when the invoice's single rate is exactly that value,
                // and into neither column for any other rate.
                return GlobalEntities.Modelo.FacturaCompra.Include("Proveedor").Include("TipoFactura")
                    .Where(f => f.fecha >= inicio && f.fecha <= fin).OrderBy(f => f.fecha).ToList()
                    .Select(f => new IVAComprasVO
                    {
                        Fecha = f.fecha,
                        Factura = f.numeroFactura,
                        TipoFactura = f.TipoFactura != null ? f.TipoFactura.codigo : string.Empty,
                        IdProveedor = f.Proveedor != null ? f.Proveedor.id : (int?)null,
                        CUIT = f.Proveedor != null ? f.Proveedor.cuit : null,
                        RazonSocial = f.Proveedor != null ? f.Proveedor.razonSocial : null,
                        Neto = f.total - f.importeIva - f.otrosImpuestos,
                        OtrosImpuestos = f.otrosImpuestos,
                        Descuentos = f.descuento,
                        IVA = f.importeIva,
                        IVA_21 = f.iva == 21 ? f.importeIva : 0,
                        IVA_105 = f.iva == 10.5m ? f.importeIva : 0,
                        Total = f.total,
                        Percepciones = percepciones[f.id]
                    }).ToList();
            }, "El libro de IVA compras se ha obtenido correctamente.", "No se ha podido obtener el libro de IVA compras.");
        }

        /// <summary>The sales perceptions of the period by invoice; none while their table has not been created.</summary>
        private static ILookup<int, FacturaPercepcionVO> PercepcionesVentas(DateTime desde, DateTime hasta)
        {
            // The lookup is keyed by sales invoice id.
            return (OrquestadorDB.ExisteTabla("FACTURA_PERCEPCIONES") ? new OrquestadorPercepciones().ObtenerPercepcionesFacturasVenta(desde, hasta)
                : Enumerable.Empty<FacturaPercepcionVO>()).ToLookup(p => p.idFactura);
        }
        #endregion

        #region Impresora fiscal
        private static ConexionImpresora Conexion()
        {
            // The printer's settings are read from cached configuration each time a connection is
            // built.
            return new ConexionImpresora
            {
                Marca = Cache.Configuraciones.ImpresoraFiscalMarca,
                Modelo = Cache.Configuraciones.ImpresoraFiscalModelo,
                Puerto = Cache.Configuraciones.ImpresoraFiscalPuerto,
                Velocidad = Convert.ToInt32(Cache.Configuraciones.ImpresoraFiscalVelocidad)
            };
        }

        /// <summary>Prints the document on the configured fiscal printer; the number it gives becomes the document's.</summary>
        public void ImprimirFiscal(FacturaVO factura)
        {
            // The printer returns the number it gave the document. An empty answer, or a document
            // with no type, leaves everything unchanged.
            string numero = Impresora.ImprimirFactura(Conexion(), factura);
            if (string.IsNullOrEmpty(numero) || factura.TipoFactura == null)
                return;
            // The parameter keeps the number in eight digits, so a printer answer of "123" is
            // saved as "00000123".
            GuardarUltimoNroFacturaImpresoraFiscal(numero, factura.TipoFactura.codigo);
            if (factura.id > 0)
            {
                // An invoice that is already saved is reloaded and given exactly the number the
                // printer returned, "123" in that example.
                Factura guardada = ObtenerFactura(factura.id);
                if (guardada != null)
                {
                    guardada.numero = numero;
                    GlobalEntities.SaveChanges();
                }
            }
            // The screen document takes the same number last.
            factura.numero = numero;
        }

        /// <summary>The gift ticket of a delivery note, on the fiscal printer as a non-fiscal document.</summary>
        public void TicketCambio(Remito remito)
        {
            Impresora.ImprimirDocumentoNoFiscal(Conexion(), remito);
        }
        #endregion

        #region Shoppings
        private static string ArchivoShopping(DateTime fecha)
        {
            // The folder is created if it is absent; CreateDirectory does nothing when it already
            // exists.
            string carpeta = BaseUtil.ArchivoCarpetaCC("Shopping");
            Directory.CreateDirectory(carpeta);
            // There is one file per day of the document's own date, named ventas_yyyyMMdd.txt.
            return Path.Combine(carpeta, string.Format("ventas_{0:yyyyMMdd}.txt", fecha));
        }

        private static void EscribirShopping(DateTime fecha, string tipo, string numero, decimal neto, decimal iva, decimal percepciones, decimal total, string pagos, bool anulada)
        {
            // Each line holds the timestamp, type, number, net, VAT, perceptions, total, payments
            // and status, joined by ';'. Amounts have two decimals with '.' whatever the culture,
            // and AppendAllText creates the file on the first write.
            File.AppendAllText(ArchivoShopping(fecha), string.Join(";", new[]
            {
                fecha.ToString("yyyy-MM-dd HH:mm:ss"), tipo, numero,
                neto.ToString("0.00", CultureInfo.InvariantCulture), iva.ToString("0.00", CultureInfo.InvariantCulture),
                percepciones.ToString("0.00", CultureInfo.InvariantCulture), total.ToString("0.00", CultureInfo.InvariantCulture),
                pagos, anulada ? "ANULADA" : "VIGENTE"
            }) + Environment.NewLine);
        }

        /// <summary>Appends the document to the day's sales file that the shopping centre collects.</summary>
        public void GuardarDatosShopping(FacturaVO factura)
        {
            // The VAT is the sum of the array when there is one, otherwise fvo.iva. The net is the
            // total minus VAT and perceptions.
            decimal iva = factura.importeIVA != null ? factura.importeIVA.Sum() : factura.iva;
            // Payments are written as type:amount pairs joined by '|', for example
            // "1:600.00|3:400.00".
            EscribirShopping(factura.fecha, factura.TipoFactura != null ? factura.TipoFactura.codigo : factura.idTipoFactura.ToString(), factura.numero,
                factura.total - iva - factura.TotalPercepciones, iva, factura.TotalPercepciones, factura.total,
                string.Join("|", (factura.Pagos ?? new List<PagoVO>()).Select(p => string.Format(CultureInfo.InvariantCulture, "{0}:{1:0.00}", p.IdTipoPago, p.Importe))), false);
        }

        public void GuardarDatosShopping(Factura factura, List<FacturaPercepcionVO> percepciones, bool correccion)
        {
            // Takes the stored invoice's two VAT amounts; perceptions are 0 when none are passed.
            decimal iva = (factura.importeIva ?? 0) + (factura.importeIva105 ?? 0);
            decimal percep = percepciones != null ? percepciones.Sum(p => p.monto) : 0;
            EscribirShopping(factura.fecha, factura.TipoFactura != null ? factura.TipoFactura.codigo : string.Empty, factura.numero,
                factura.total - iva - percep, iva, percep, factura.total,
                string.Join("|", factura.Pago.Select(p => string.Format(CultureInfo.InvariantCulture, "{0}:{1:0.00}", p.IdTipoPago, p.Importe))), false);
        }

        public void AnularFacturaShopping(string numero, TipoFactura tipo, DateTime fecha, decimal neto, decimal iva, decimal percepciones, List<Pago> pagos, Cliente cliente, bool anulaFactura)
        {
            // The annulment is written as a line with every amount negated and the status ANULADA.
            // The total is -(neto + iva + percepciones), so 100, 21 and 0 give -121.
            EscribirShopping(fecha, tipo != null ? tipo.codigo : string.Empty, numero, -neto, -iva, -percepciones, -(neto + iva + percepciones),
                string.Join("|", (pagos ?? new List<Pago>()).Select(p => string.Format(CultureInfo.InvariantCulture, "{0}:{1:0.00}", p.IdTipoPago, p.Importe))), true);
        }

        /// <summary>Writes the shopping files of the period again from the documents; returns how many were written.</summary>
        public int RegenerarMovimientosShopping(DateTime desde, DateTime hasta)
        {
            DateTime fin = BaseUtil.DiaCompleto(hasta);
            // Every day's file from desde through the end date is deleted first, so no line is
            // written twice.
            for (DateTime dia = desde.Date; dia <= fin; dia = dia.AddDays(1))
            {
                if (File.Exists(ArchivoShopping(dia)))
                    File.Delete(ArchivoShopping(dia));
            }
            var ids = Facturas.Concat(NotasCredito).ToArray();
            // Annulled documents are not rewritten, so the regenerated files hold no ANULADA
            // lines; only invoice and credit-note types are included.
            var facturas = GlobalEntities.Modelo.Factura.Include("TipoFactura").Include("Pago").Where(f => f.fecha >= desde && f.fecha <= fin && f.fechaAnulacion == null && ids.Contains(f.TipoFactura.id)).ToList();
            foreach (Factura f in facturas)
                GuardarDatosShopping(f, null, false);
            // The count is the number of documents written.
            return facturas.Count;
        }
        #endregion

        #region Mantenimiento
        /// <summary>Fills the lines' own date, type and users from their invoice (data kept only on the invoice before).</summary>
        public bool ActualizarFacturasDetallesMigracion()
        {
            try
            {
                // Only lines missing their date or type are touched. Each one takes its date,
                // type, users and origin from its invoice.
                foreach (FacturaDetalle d in GlobalEntities.Modelo.FacturaDetalle.Include("Factura.TipoFactura").Where(d => d.fecha == null || d.idTipoFactura == null).ToList())
                {
                    d.fecha = d.Factura.fecha;
                    d.idTipoFactura = d.Factura.TipoFactura.id;
                    d.idUsuario = d.Factura.idUsuario;
                    d.idUsuarioVenta = d.Factura.idUsuarioVenta;
                    d.idUsuarioAnulacion = d.Factura.idUsuarioAnulacion;
                    d.origen = d.Factura.origen;
                }
                // A single SaveChanges covers every line; any failure is logged and reported as
                // false.
                GlobalEntities.SaveChanges();
                return true;
            }
            catch (Exception ex)
            {
                BaseUtil.LogException(ex);
                return false;
            }
        }

        /// <summary>Recomputes each line's cost and profit from its product's current average cost.</summary>
        public void UpdateCostosDetalles()
        {
            using (IDbConnection conn = GlobalEntities.Connection)
            {
                conn.Open();
                // Average costs are read once into a map, and a product with no average cost
                // counts as 0.
                var costos = GlobalEntities.Modelo.Producto.Select(p => new { p.id, p.costoPromedio }).ToList().ToDictionary(p => p.id, p => p.costoPromedio ?? 0);
                foreach (var d in conn.Query(SQL.FixGananciaDetallesSelect).ToList())
                {
                    // Lines with no product, or whose product is not in the map, are left as they
                    // are.
                    if (d.idProducto == null || !costos.ContainsKey((int)d.idProducto))
                        continue;
                    decimal total = (decimal)d.total;
                    // Example: 2 units at an average cost of 150 with a line total of 500 give a
                    // costo of 300 and a ganancia of 200.
                    decimal costo = (decimal)d.cantidad * costos[(int)d.idProducto];
                    conn.Execute(SQL.FixGananciaDetallesUpdate, new { total, ganancia = total - costo, costo, idFacturaDetalle = (int)d.id });
                }
            }
        }

        /// <summary>Demo data: the invoices of the last day with sales move to today.</summary>
        public void ModificarFacturasParaHoy()
        {
            // The latest date among non-annulled invoices; when there are none, nothing changes.
            DateTime? ultima = GlobalEntities.Modelo.Factura.Where(f => f.fechaAnulacion == null).OrderByDescending(f => f.fecha).Select(f => (DateTime?)f.fecha).FirstOrDefault();
            if (!ultima.HasValue)
                return;
            // The whole days between that day and today, for example 3 when the last sale was
            // three days ago.
            int dias = (DateTime.Today - ultima.Value.Date).Days;
            DateTime desde = ultima.Value.Date;
            // Every invoice dated from that day on, annulled or not, moves forward by that many
            // days, together with its date without time and its lines' dates.
            foreach (Factura f in GlobalEntities.Modelo.Factura.Include("Detalles").Where(f => f.fecha >= desde).ToList())
            {
                f.fecha = f.fecha.AddDays(dias);
                f.fechaSinHora = f.fecha.Date;
                foreach (FacturaDetalle d in f.Detalles)
                    d.fecha = f.fecha;
            }
            GlobalEntities.SaveChanges();
        }

        /// <summary>Every product and line at the default 21 % VAT.</summary>
        public void SetProductosIVA21()
        {
            // Every product is set to 21 whatever its rate was; invoice lines are left to
            // SetFacturasIVA21.
            foreach (Producto p in GlobalEntities.Modelo.Producto.ToList())
                p.iva = 21;
            GlobalEntities.SaveChanges();
            Cache.RefrescarCacheProductos(false);
        }

        public void SetFacturasIVA21()
        {
            // Only lines without a rate get 21; lines that have a rate keep it.
            foreach (FacturaDetalle d in GlobalEntities.Modelo.FacturaDetalle.Where(d => d.iva == null).ToList())
                d.iva = 21;
            GlobalEntities.SaveChanges();
        }

        /// <summary>Exempt shops: products and lines without VAT.</summary>
        public void SetProductosFacturasIVA0()
        {
            foreach (Producto p in GlobalEntities.Modelo.Producto.ToList())
                p.iva = 0;
            foreach (FacturaDetalle d in GlobalEntities.Modelo.FacturaDetalle.ToList())
            {
                // Every line loses its rate and its VAT amount, while the invoices' own VAT totals
                // are not changed here.
                d.iva = 0;
                d.importeIva = 0;
            }
            GlobalEntities.SaveChanges();
            Cache.RefrescarCacheProductos(false);
        }
        #endregion

        #region Exportación contable
        private IEnumerable<Factura> FacturasExportar(DateTime desde, DateTime hasta, List<int> ids)
        {
            DateTime fin = BaseUtil.DiaCompleto(hasta);
            // Non-annulled invoices of the period are loaded first, then filtered by type in
            // memory; a null or empty list of ids keeps every type.
            return GlobalEntities.Modelo.Factura.Include("TipoFactura").Include("Detalles").Include("Pago")
                .Where(f => f.fecha >= desde && f.fecha <= fin && f.fechaAnulacion == null).ToList()
                .Where(f => ids == null || ids.Count == 0 || ids.Contains(f.TipoFactura.id));
        }

        /// <summary>The invoices of the period for the accounting system, one line each, fields separated by ';'.</summary>
        public string ExportarFacturasBejerman(DateTime desde, DateTime hasta, string sucursal, List<int> idsTipoFactura)
        {
            var clientes = GlobalEntities.Modelo.Cliente.ToList().ToDictionary(c => c.id);
            var sb = new StringBuilder();
            foreach (Factura f in FacturasExportar(desde, hasta, idsTipoFactura))
            {
                Cliente c = f.idCliente.HasValue && clientes.ContainsKey(f.idCliente.Value) ? clientes[f.idCliente.Value] : null;
                // The fields are branch, type code, number, date as dd/MM/yyyy, CUIT, name
                // ("Consumidor Final" when there is no customer), subtotal, both VAT amounts
                // summed, and total.
                sb.AppendLine(string.Join(";", sucursal, f.TipoFactura.codigo, f.numero, f.fecha.ToString("dd/MM/yyyy"),
                    c != null ? c.cuit : string.Empty, c != null ? c.razonSocial : "Consumidor Final",
                    f.subtotal.ToString("0.00", CultureInfo.InvariantCulture), ((f.importeIva ?? 0) + (f.importeIva105 ?? 0)).ToString("0.00", CultureInfo.InvariantCulture),
                    f.total.ToString("0.00", CultureInfo.InvariantCulture)));
            }
            return sb.ToString();
        }

        /// <summary>The VAT rates of each invoice: base and tax per rate.</summary>
        public string ExportarItemsFacturasBejerman(DateTime desde, DateTime hasta, List<int> idsTipoFactura)
        {
            var sb = new StringBuilder();
            foreach (Factura f in FacturasExportar(desde, hasta, idsTipoFactura))
            {
                // Lines are grouped by rate, with a null rate counted as 0. The base is the lines'
                // totals minus their VAT: totals of 121 and 242 with VAT of 21 and 42 give a base
                // of 300 and a tax of 63.
                foreach (var alicuota in f.Detalles.GroupBy(d => d.iva ?? 0))
                {
                    decimal impuesto = alicuota.Sum(d => d.importeIva ?? 0);
                    sb.AppendLine(string.Join(";", f.TipoFactura.codigo, f.numero, alicuota.Key.ToString("0.00", CultureInfo.InvariantCulture),
                        (alicuota.Sum(d => d.total) - impuesto).ToString("0.00", CultureInfo.InvariantCulture), impuesto.ToString("0.00", CultureInfo.InvariantCulture)));
                }
            }
            return sb.ToString();
        }

        /// <summary>The payments of each invoice by means of payment.</summary>
        public string ExportarPagosBejerman(DateTime desde, DateTime hasta, List<int> idsTipoFactura)
        {
            var sb = new StringBuilder();
            foreach (Factura f in FacturasExportar(desde, hasta, idsTipoFactura))
                foreach (Pago p in f.Pago)
                    sb.AppendLine(string.Join(";", f.TipoFactura.codigo, f.numero, p.IdTipoPago, p.Importe.ToString("0.00", CultureInfo.InvariantCulture)));
            return sb.ToString();
        }

        /// <summary>The tax regimes of each invoice: one line per perception it carries.</summary>
        public string ExportarRegimenesBejerman(DateTime desde, DateTime hasta, List<int> idsTipoFactura)
        {
            var sb = new StringBuilder();
            // The end date goes through DiaCompleto here because PercepcionesVentas takes the
            // range as given. An invoice with no perceptions writes no line.
            var percepciones = PercepcionesVentas(desde, BaseUtil.DiaCompleto(hasta));
            foreach (Factura f in FacturasExportar(desde, hasta, idsTipoFactura))
                foreach (FacturaPercepcionVO p in percepciones[f.id])
                    sb.AppendLine(string.Join(";", f.TipoFactura.codigo, f.numero, p.idPercepcion, p.monto.ToString("0.00", CultureInfo.InvariantCulture)));
            return sb.ToString();
        }
        #endregion
    }
}
