/*
 * Drives back-office jobs end to end against a real database through the orchestrator classes,
 * then reads the stored rows back with the shared model to check them. Each test builds the rows
 * it needs, either with small static helpers (a supplier, a customer, a sale with its credit note,
 * a date shift) or by adding entities straight to GlobalEntities.Modelo and saving. The shared
 * state is the database reset in the constructor, plus the static Cache and Global holders, which
 * every orchestrator call here reads. Checks mostly follow a write with
 * GlobalEntities.RefreshModel before reading back, and several assert worked figures (balances,
 * stock, totals) that follow from the amounts set up in the same test.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ElleVex.Entities;
using ElleVex.Entities.ValueObjects;
using ElleVex.Modelo;
using ElleVex.Modelo.Entities;
using Xunit;

namespace PuntoDeVenta.Tests
{
    /// <summary>
    /// Back office jobs (purchases, customers and suppliers, accounts, vouchers, big cash box,
    /// sellers) through the orchestrators their screens call, on a fresh database.
    /// </summary>
    [Collection("BaseDeDatos")]
    public class AdministracionTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so this setup runs before every test: the
        /// database fixture is wiped, the configuration replaced with defaults, and a user stored
        /// as the current one. Tests that set idUsuario from Global.Usuario.id depend on that user
        /// having been saved here first. The BaseDeDatos collection keeps these tests from running
        /// in parallel with others that share the same database.
        /// </summary>
        public AdministracionTests(BaseDeDatos db)
        {
            db.Reiniciar();
            Cache.Configuraciones = new ConfiguracionesVO();
            // Global.Usuario is the user the orchestrators stamp on what they write; the undo test
            // later expects its id on the voided account movement.
            Global.Usuario = new Usuario { nombre = "Encargado", nombreUsuario = "encargado", password = "1" };
            GlobalEntities.Modelo.AddToUsuario(Global.Usuario);
            GlobalEntities.SaveChanges();
        }

        /// <summary>
        /// Stores a supplier through the same orchestrator the supplier screen uses and fails the
        /// test if saving reports an error. Every call gives the same name "Textil Sur", which the
        /// merge test relies on to get two duplicates.
        /// </summary>
        static Proveedor NuevoProveedor()
        {
            var proveedor = new Proveedor { nombre = "Textil Sur", razonSocial = "Textil Sur SA" };
            Assert.False(new OrquestadorProveedores().Guardar(proveedor).HuboError);
            return proveedor;
        }

        /// <summary>
        /// The customer starts with an account balance of 500; the account tests work their
        /// expected balances from that figure (500 - 200 = 300, and back to 500 after an undo or a
        /// cancelled sale).
        /// </summary>
        static Cliente NuevoCliente()
        {
            var cliente = new Cliente { razonSocial = "Ana Perez", nombre = "Ana", saldoCtaCte = 500 };
            Assert.False(new OrquestadorClientes().Guardar(cliente).HuboError);
            return cliente;
        }

        /// <summary>ControlComprasIndumentaria: the user declines the price update.</summary>
        [Fact]
        public void Compra_SubeElStockYLaCuentaDelProveedor_SinTocarElPrecio()
        {
            Proveedor proveedor = NuevoProveedor();
            // Stock starts at 2 and the price at 1000; the purchase below adds 3 units at 500, so
            // stock must become 5 while the price stays 1000 because the last argument, false, is
            // the declined update.
            var producto = new Producto { codigo = "R-M-AZ", descripcion = "Remera M azul", precio = 1000, costoPromedio = 400, stock = 2, activo = true };
            GlobalEntities.Modelo.AddToProducto(producto);
            GlobalEntities.SaveChanges();

            // Paying by account (CtaCte) puts the purchase total on the supplier's account, so its
            // account row must show a balance of 1500.
            new OrquestadorCompra().IngresarFacturaCompra(new FacturaCompraVO { Proveedor = proveedor, NumeroFactura = "0001-00000010",
                FechaCompra = DateTime.Today, Total = 1500, IdTipoPago = (int)TipoPagoEnum.CtaCte,
                Productos = new List<IngresoProductoVO> { new IngresoProductoVO { Producto = producto, Cantidad = 3, PrecioUnitario = 500, Total = 1500 } } }, null, false);

            GlobalEntities.RefreshModel();
            Producto leido = GlobalEntities.Modelo.Producto.Single(p => p.codigo == "R-M-AZ");
            Assert.Equal(5, leido.stock);
            Assert.Equal(1000, leido.precio);
            Assert.Equal(1500, GlobalEntities.Modelo.CtaCteProveedor.Single(m => m.Proveedor.id == proveedor.id).saldo);
        }

        /// <summary>ControlCompras: a purchase entered with the type "No Especificado" (id -1) is stored with no type.</summary>
        [Fact]
        public void Compra_SinTipoDeComprobante_SeGuardaSinTipo()
        {
            Proveedor proveedor = NuevoProveedor();
            // The purchase-type list is asked for with true and must hold exactly one entry with
            // id -1, the "No Especificado" choice the screen offers; Single fails if it is absent.
            TipoFactura sinTipo = new OrquestadorFacturacion().ObtenerTiposFacturaCompra(true).Valores.Single(t => t.id == -1);

            // A blank invoice number, zero total and no products are enough to store the purchase;
            // only its type is under test.
            new OrquestadorCompra().IngresarFacturaCompra(new FacturaCompraVO { Proveedor = proveedor, NumeroFactura = " ", FechaCompra = DateTime.Today, Total = 0,
                IdTipoPago = (int)TipoPagoEnum.CtaCte, TipoFactura = sinTipo, Productos = new List<IngresoProductoVO>() }, null, false);

            // Include loads the TipoFactura navigation, so a null here means no type was stored,
            // not merely that it was left unloaded.
            Assert.Null(GlobalEntities.Modelo.FacturaCompra.Include("TipoFactura").Single().TipoFactura);
        }

        /// <summary>EditorFacturaCompra: the purchase is cancelled, its stock left as it is.</summary>
        [Fact]
        public void AnularCompra_MarcaSuNumeroYSuMovimientoComoAnulados()
        {
            Proveedor proveedor = NuevoProveedor();
            // The product is only added to the context, not saved; the purchase call that follows
            // is expected to store it along with the purchase.
            var producto = new Producto { codigo = "P-1", descripcion = "Pantalon", activo = true };
            GlobalEntities.Modelo.AddToProducto(producto);
            new OrquestadorCompra().IngresarFacturaCompra(new FacturaCompraVO { Proveedor = proveedor, NumeroFactura = "0001-00000011",
                FechaCompra = DateTime.Today, Total = 800, IdTipoPago = (int)TipoPagoEnum.CtaCte,
                Productos = new List<IngresoProductoVO> { new IngresoProductoVO { Producto = producto, Cantidad = 1, PrecioUnitario = 800, Total = 800 } } }, null, false);
            FacturaCompra compra = GlobalEntities.Modelo.FacturaCompra.Single();

            // The cancel call is given the purchase's id, number and supplier as read from the
            // model just stored.
            new OrquestadorCompra().AnularFacturaCompra(compra.id, compra.numero, compra.Proveedor, false, null);

            GlobalEntities.RefreshModel();
            // A cancelled purchase keeps its row but gets " (ANULADA)" appended to its number, and
            // the supplier account gains a movement described with that marked number.
            Assert.Equal("0001-00000011 (ANULADA)", GlobalEntities.Modelo.FacturaCompra.Single().numeroFactura);
            Assert.Contains("FACTURA 0001-00000011 (ANULADA)", GlobalEntities.Modelo.CtaCteProveedor.Select(m => m.descripcion));
        }

        /// <summary>The boxes ControlClientes and ControlProveedores bind are stored and read back.</summary>
        [Fact]
        public void ClienteYProveedor_GuardanSusDatosDeContacto()
        {
            // Every contact field the customer and supplier screens bind gets a distinct value so
            // that a field swapped or dropped on save shows up in the comparison below.
            var cliente = new Cliente { razonSocial = "Ana Perez", telefono = "4444-1234", codigoPostal = "1405", observacion = "Paga los viernes", email = "ana@example.com" };
            var proveedor = new Proveedor { nombre = "Textil Sur", direccion = "Av. Siempreviva 742", codigoPostal = "5000", telefono = "351-555", email = "ventas@example.com", web = "textilsur.example" };
            Assert.False(new OrquestadorClientes().Guardar(cliente).HuboError);
            Assert.False(new OrquestadorProveedores().Guardar(proveedor).HuboError);

            GlobalEntities.RefreshModel();
            Cliente c = GlobalEntities.Modelo.Cliente.Single(x => x.id == cliente.id);
            Proveedor p = GlobalEntities.Modelo.Proveedor.Single(x => x.id == proveedor.id);
            // Comparing arrays checks all fields in one assertion, and the order of each array
            // must match the order of the properties listed beside it.
            Assert.Equal(new[] { "4444-1234", "1405", "Paga los viernes", "ana@example.com" }, new[] { c.telefono, c.codigoPostal, c.observacion, c.email });
            Assert.Equal(new[] { "Av. Siempreviva 742", "5000", "351-555", "ventas@example.com", "textilsur.example" }, new[] { p.direccion, p.codigoPostal, p.telefono, p.email, p.web });
        }

        /// <summary>
        /// ControlIngresoPagoCtaCte: the payment writes the account and the big box rows, and its
        /// undo voids the account movement and restores the balance, leaving the cash row alone.
        /// </summary>
        [Fact]
        public void PagoCtaCte_YSuDeshacer_TocanLasFilasCorrectas()
        {
            Cliente cliente = NuevoCliente();
            var orqCtaCte = new OrquestadorCtaCte();
            var orqCaja = new OrquestadorCaja();
            // The big box is opened at 0 before the payment's cash row is written into it.
            orqCaja.IngresarMovimientoCajaGrande(orqCaja.CrearMovimientoCajaGrande(0, "Apertura", TipoCajaEnum.Apertura));
            Caja mov = orqCaja.CrearMovimientoCajaGrande(200, "Pago Cta. Cte. Ana Perez", TipoCajaEnum.Ingreso);
            // true marks the movement as a payment; it is linked to the customer object as well as
            // the id before being stored.
            CtaCte c = orqCtaCte.CrearMovimiento(true, 200, "Pago", cliente.id, null);
            c.Cliente = cliente;
            Assert.False(orqCtaCte.IngresarMovimiento(c, true).HuboError);
            Assert.False(orqCaja.IngresarMovimientoCajaGrande(mov, true).HuboError);
            // The payment lowers the customer balance from 500 to 300.
            Assert.Equal(300, GlobalEntities.Modelo.Cliente.Single(x => x.id == cliente.id).saldoCtaCte);

            // Undoing the last movement must put the balance back to 500, stamp the current user
            // as the one who voided it, and leave the big-box row not voided.
            Assert.False(orqCtaCte.AnularUltimoMovimiento(c.id).HuboError);

            GlobalEntities.RefreshModel();
            Assert.Equal(500, GlobalEntities.Modelo.Cliente.Single(x => x.id == cliente.id).saldoCtaCte);
            Assert.Equal(Global.Usuario.id, GlobalEntities.Modelo.CtaCte.Single(x => x.id == c.id).idUsuarioAnula);
            Assert.False(GlobalEntities.Modelo.Caja.Single(x => x.id == mov.id).anulado);
            // With the single movement voided, the customer's account listing must come back
            // empty, so voided movements are not listed.
            Assert.Empty(orqCtaCte.ListarMovimientos(null, null, cliente.id).Valores);
        }

        /// <summary>ControlComprobantes' filter: unsettled card payments, one row per batch.</summary>
        [Fact]
        public void FiltroDeComprobantes_DevuelveLosPagosConTarjetaGuardados()
        {
            // Three card payments in two batches: L7 holds 100 and 250, L8 holds 80, so the
            // grouped filter must give 350 and 80.
            var visa = new Tarjeta { nombre = "Visa", esCredito = true, Habilitada = true };
            DateTime hoy = DateTime.Today.AddHours(10);
            foreach (var pago in new[] { Tarjeta(visa, hoy, 100, "C1", "L7"), Tarjeta(visa, hoy, 250, "C2", "L7"), Tarjeta(visa, hoy, 80, "C3", "L8") })
                GlobalEntities.Modelo.AddToPago(pago);
            GlobalEntities.SaveChanges();

            // Empty strings, card id 0 and the full DateTime range stand for "no filter" on each
            // field, leaving only the unsettled condition (Recaudado false) to select rows.
            var filtro = new PagoVO { Recaudado = false, NumeroComprobante = "", NumeroLote = "", BuscarNumeroLoteORComprobante = true, IdTarjeta = 0,
                FechaDesde = DateTime.MinValue, FechaHasta = DateTime.MaxValue };
            // The result is sorted here by batch number so the assertions do not depend on the
            // order the orchestrator returns.
            var lotes = new OrquestadorPagos().GetComprobantesByFiltrosAgrupados(filtro).OrderBy(p => p.NumeroLote).ToList();

            Assert.Equal(new[] { "L7", "L8" }, lotes.Select(p => p.NumeroLote));
            Assert.Equal(new[] { 350m, 80m }, lotes.Select(p => p.Importe));
            Assert.All(lotes, p => Assert.Equal("Visa", p.NombreTarjeta));
        }

        /// <summary>
        /// Builds an unsaved credit-card payment on the given card; the caller adds and saves it.
        /// </summary>
        static Pago Tarjeta(Tarjeta tarjeta, DateTime fecha, decimal importe, string comprobante, string lote)
        {
            return new Pago { Tarjeta = tarjeta, Fecha = fecha, Importe = importe, IdTipoPago = (int)TipoPagoEnum.Credito, numeroComprobante = comprobante, numeroLote = lote };
        }

        /// <summary>ControlCajaGrande: open, take movements, close on the counted amount.</summary>
        [Fact]
        public void CajaGrande_AbreRecibeMovimientosYCierraConLoContado()
        {
            var orq = new OrquestadorCaja();
            // On a freshly reset database the big box starts closed; the Apertura movement is what
            // opens it.
            Assert.False(orq.EstaCajaGrandeAbierta());
            orq.IngresarMovimientoCajaGrande(orq.CrearMovimientoCajaGrande(100, "Apertura", TipoCajaEnum.Apertura));
            Assert.True(orq.EstaCajaGrandeAbierta());
            orq.IngresarMovimientoCajaGrande(orq.CrearMovimientoCajaGrande(50, "Venta", TipoCajaEnum.Ingreso));
            orq.IngresarMovimientoCajaGrande(orq.CrearMovimientoCajaGrande(30, "Luz", TipoCajaEnum.Egreso));
            // 100 opening + 50 income - 30 expense = 120.
            Assert.Equal(120, orq.ObtenerSaldoCajaGrande());

            // ReconcileCashBalance with 100 counted: the shortage, then the close.
            orq.IngresarMovimientoCajaGrande(orq.CrearMovimientoCajaGrande(20, "", TipoCajaEnum.DisminucionAnulacionCierre));
            // Counted 100 against a balance of 120, so a 20 shortage row brings the balance to 100
            // before the close.
            Assert.Equal(100, orq.ObtenerSaldoCajaGrande());
            // Closing on the counted 100 leaves the balance at 100 and the box closed.
            orq.IngresarMovimientoCajaGrande(orq.CrearMovimientoCajaGrande(100, "", TipoCajaEnum.CierreStatico));

            Assert.Equal(100, orq.ObtenerSaldoCajaGrande());
            Assert.False(orq.EstaCajaGrandeAbierta());
        }

        /// <summary>
        /// ControlVendedores: a new seller's user with the role chosen logs in as the login asks;
        /// a user named later for a seller who had none is stored and linked.
        /// </summary>
        [Fact]
        public void Vendedor_SuUsuarioNuevoPuedeIngresar()
        {
            var orq = new OrquestadorVendedores();
            // The role is read from the seeded Rol table by its enum id; it must exist in a fresh
            // database.
            Rol supervisor = GlobalEntities.Modelo.Rol.Single(r => r.id == (int)RolesEnum.Supervisor);
            var nuevo = new VendedorVO { Vendedor = new Vendedor { nombre = "Juan" }, Usuario = new Usuario { nombreUsuario = "juan", password = "clave" } };
            var usuarioRol = new UsuarioRol();
            // Setting the EntityKey links the user-role row to the existing role by key, without
            // attaching the loaded role object to the new graph.
            usuarioRol.RolReference.EntityKey = supervisor.EntityKey;
            nuevo.Usuario.Roles.Add(usuarioRol);
            Assert.False(orq.Guardar(nuevo).HuboError);
            // Luis is stored first without a user, so the second save covers naming a user for a
            // seller who had none.
            var luis = new Vendedor { nombre = "Luis" };
            GlobalEntities.Modelo.AddToVendedor(luis);
            GlobalEntities.SaveChanges();
            Assert.False(orq.Guardar(new VendedorVO { Vendedor = luis, Usuario = new Usuario { nombreUsuario = "luis", password = "clave" } }).HuboError);

            GlobalEntities.RefreshModel();
            // Logging in with the same name and password must succeed, and the same password in
            // upper case must fail, so the password check is case-sensitive.
            var ingreso = new OrquestadorUsuarios().ObtenerUsuarioAutenticado(new Usuario { nombreUsuario = "juan", password = "clave" });
            Assert.False(ingreso.HuboError);
            Assert.True(new OrquestadorUsuarios().ObtenerUsuarioAutenticado(new Usuario { nombreUsuario = "juan", password = "CLAVE" }).HuboError);
            // The supervisor role given on creation must reach the authenticated user.
            Assert.True(Global.EsUsuarioRolOMayor(ingreso.Valores, RolesEnum.Supervisor));
            // The save must have written the new user's id into Luis's idUsuario.
            Assert.Equal("luis", GlobalEntities.Modelo.Usuario.Single(u => u.id == luis.idUsuario).nombreUsuario);
        }

        /// <summary>ControlCtaCte on a supplier: after an undo the next payment builds on the balance the undo left.</summary>
        [Fact]
        public void CtaCteProveedor_ElPagoTrasUnDeshacerPartaDelSaldoRestaurado()
        {
            Proveedor proveedor = NuevoProveedor();
            var orq = new OrquestadorCtaCte();
            // A 1815 invoice charge, then a 500 payment that is undone, so the balance returns to
            // 1815.
            Assert.False(orq.IngresarMovimiento(orq.CrearMovimientoProveedor(false, 1815, "Factura", proveedor.id, null, proveedor)).HuboError);
            CtaCteProveedor pago = orq.CrearMovimientoProveedor(true, 500, "Pago", proveedor.id, null, proveedor);
            Assert.False(orq.IngresarMovimiento(pago).HuboError);
            Assert.False(orq.AnularUltimoMovimientoProveedor(pago.id).HuboError);

            // The next 200 payment must start from the restored 1815: 1815 - 200 = 1615 on both
            // the movement row and the supplier.
            CtaCteProveedor otro = orq.CrearMovimientoProveedor(true, 200, "Pago", proveedor.id, null, proveedor);
            Assert.False(orq.IngresarMovimiento(otro).HuboError);

            GlobalEntities.RefreshModel();
            Assert.Equal(1615, GlobalEntities.Modelo.CtaCteProveedor.Single(m => m.id == otro.id).saldo);
            Assert.Equal(1615, GlobalEntities.Modelo.Proveedor.Single(p => p.id == proveedor.id).saldoCtaCte);
        }

        /// <summary>ControlCtaCte: the account payment's big-box row, saved with the movement, runs on from the box's balance.</summary>
        [Fact]
        public void CajaGrande_ElMovimientoDesdeLaCuentaSigueElSaldo()
        {
            Cliente cliente = NuevoCliente();
            var orqCaja = new OrquestadorCaja();
            var orqCtaCte = new OrquestadorCtaCte();
            orqCaja.IngresarMovimientoCajaGrande(orqCaja.CrearMovimientoCajaGrande(1000, "Apertura", TipoCajaEnum.Apertura));
            // false here and the explicit SaveChanges below store the account movement and its
            // cash row together.
            CtaCte c = orqCtaCte.CrearMovimiento(true, 200, "Pago", cliente.id, null);
            c.Cliente = cliente;
            Assert.False(orqCtaCte.IngresarMovimiento(c, false).HuboError);
            Caja mov = orqCaja.CrearMovimientoCajaGrande(200, "Pago", TipoCajaEnum.Ingreso, null);
            Assert.False(orqCaja.IngresarMovimientoCajaGrande(mov, false).HuboError);
            GlobalEntities.SaveChanges();

            // 1000 opening + 200 payment = 1200 in the big box; the customer drops from 500 to
            // 300.
            Assert.Equal(1200, orqCaja.ObtenerSaldoCajaGrande());
            Assert.Equal(300, GlobalEntities.Modelo.Cliente.Single(x => x.id == cliente.id).saldoCtaCte);
        }

        /// <summary>ControlCtaCte's "Ver" and "Editar" links: the invoice with its lines and payments, the purchase with its lines.</summary>
        [Fact]
        public void CtaCte_LasConsultasDeVerYEditarCargan()
        {
            // The invoice has one line and one payment, both on the account, which the "Ver" link
            // loads.
            var factura = new Factura { numero = "0001-00000005", fecha = DateTime.Today, subtotal = 300, total = 300, importeIva = 52.07m, idUsuario = Global.Usuario.id };
            factura.Detalles.Add(new FacturaDetalle { nombreProducto = "Remera", cantidad = 1, precio = 300, total = 300 });
            factura.Pago.Add(new Pago { Fecha = DateTime.Today, Importe = 300, IdTipoPago = (int)TipoPagoEnum.CtaCte });
            GlobalEntities.Modelo.AddToFactura(factura);
            GlobalEntities.SaveChanges();
            Proveedor proveedor = NuevoProveedor();
            var producto = new Producto { codigo = "P-1", descripcion = "Pantalon", precio = 900, stock = 0, activo = true };
            GlobalEntities.Modelo.AddToProducto(producto);
            GlobalEntities.SaveChanges();
            new OrquestadorCompra().IngresarFacturaCompra(new FacturaCompraVO { Proveedor = proveedor, NumeroFactura = "0001-00000011",
                FechaCompra = DateTime.Today, Total = 800, IdTipoPago = (int)TipoPagoEnum.CtaCte,
                Productos = new List<IngresoProductoVO> { new IngresoProductoVO { Producto = producto, Cantidad = 2, PrecioUnitario = 400, Total = 800 } } }, null, false);
            GlobalEntities.RefreshModel();
            int idCompra = GlobalEntities.Modelo.FacturaCompra.Single().id;

            // The queries mirror the links: Include eagerly loads the invoice lines and payments
            // and the purchase's lines before they are read.
            Factura venta = GlobalEntities.Modelo.Factura.Include("Detalles").Include("Pago").Where(c => c.id == factura.id).FirstOrDefault();
            FacturaCompra compra = GlobalEntities.Modelo.FacturaCompra.Include("Compra").Where(c => c.id == idCompra).FirstOrDefault();

            Assert.Equal("Remera", venta.ObtenerDetallesYDescuentos().Single().nombreProducto);
            Assert.Equal(300, venta.Pago.Single().Importe);
            // The purchase was entered with 2 units, so its single line must carry quantity 2.
            Assert.Equal(2, compra.Compra.Single().cantidad);
        }

        /// <summary>Unificar (general settings): the surviving supplier's balance is its rebuilt account's.</summary>
        [Fact]
        public void Unificar_ElProveedorQueQuedaTieneElSaldoDeSusMovimientos()
        {
            // Both suppliers get the same name, so merging must leave exactly one "Textil Sur",
            // which Single checks.
            Proveedor uno = NuevoProveedor(), dos = NuevoProveedor();
            var orq = new OrquestadorCtaCte();
            Assert.False(orq.IngresarMovimiento(orq.CrearMovimientoProveedor(false, 600, "Factura", uno.id, null, uno)).HuboError);
            var pago = orq.CrearMovimientoProveedor(true, 500, "Pago", uno.id, null, uno);
            // The || stops at the first error, so the undo only runs after the payment was stored;
            // either failure fails the assertion.
            Assert.False(orq.IngresarMovimiento(pago).HuboError || orq.AnularUltimoMovimientoProveedor(pago.id).HuboError); // an undone payment
            // Supplier one holds 600 (its 500 payment undone) and supplier two holds 100, so the
            // merged supplier must show 600 + 100 = 700.
            Assert.False(orq.IngresarMovimiento(orq.CrearMovimientoProveedor(false, 100, "Factura", dos.id, null, dos)).HuboError);

            OrquestadorProveedores.Unificar();

            GlobalEntities.RefreshModel();
            Proveedor queda = GlobalEntities.Modelo.Proveedor.Single(p => p.nombre == "Textil Sur");
            // The latest movement by id carries the rebuilt running balance, and the supplier's
            // own balance must agree with it.
            Assert.Equal(700, GlobalEntities.Modelo.CtaCteProveedor.Where(m => m.Proveedor.id == queda.id).OrderByDescending(m => m.id).First().saldo);
            Assert.Equal(700, queda.saldoCtaCte);
        }

        /// <summary>ControlReportes' purchase reports on a new database: the purchases totalled by supplier.</summary>
        [Fact]
        public void ReporteDeCompras_TotalizaLasComprasPorProveedor()
        {
            Proveedor proveedor = NuevoProveedor();
            var producto = new Producto { codigo = "P-1", descripcion = "Pantalon", activo = true };
            GlobalEntities.Modelo.AddToProducto(producto);
            new OrquestadorCompra().IngresarFacturaCompra(new FacturaCompraVO { Proveedor = proveedor, NumeroFactura = "0001-00000012",
                FechaCompra = DateTime.Today, Total = 800, IdTipoPago = (int)TipoPagoEnum.CtaCte,
                Productos = new List<IngresoProductoVO> { new IngresoProductoVO { Producto = producto, Cantidad = 1, PrecioUnitario = 800, Total = 800 } } }, null, false);

            // A null supplier filter asks for all suppliers over today's date range.
            var compras = new OrquestadorCompra().ObtenerFacturasComprasTotalizadas(DateTime.Today, DateTime.Today, null);

            // The second argument is the orchestrator's message, shown if the call reports an
            // error.
            Assert.False(compras.HuboError, compras.Mensaje);
            Assert.Equal(800, compras.Valores.Single(c => c.ProveedorNombre == "Textil Sur").Total);
        }

        /// <summary>ControlReportes' detailed sales report: each line sold, with its product and document type.</summary>
        [Fact]
        public void ReporteDeVentasDetallado_ListaLasLineasVendidas()
        {
            // The product is not saved separately; it is stored with the invoice line that
            // references it.
            var producto = new Producto { codigo = "R-1", descripcion = "Remera", precio = 300, activo = true };
            var factura = new Factura { numero = "00000005", fecha = DateTime.Today, subtotal = 300, total = 300, idUsuario = Global.Usuario.id,
                TipoFactura = GlobalEntities.Modelo.TipoFactura.Single(t => t.id == (int)TipoFacturaEnum.B) };
            factura.Detalles.Add(new FacturaDetalle { Producto = producto, nombreProducto = "R-1", cantidad = 2, precio = 150, descuento = 0, total = 300 });
            GlobalEntities.Modelo.AddToFactura(factura);
            GlobalEntities.SaveChanges();

            // The report must return exactly one line, with the document type code "B" and the
            // product's code and description.
            FacturaDetalleVO linea = new OrquestadorFacturacion().ObtenerFacturasCompletas2(DateTime.Today, DateTime.Today, false, false).Single();

            Assert.Equal(new[] { "B", "R-1", "Remera" }, new[] { linea.codFac, linea.codigo, linea.descripcion });
            Assert.Equal(300, linea.total);
        }

        /// <summary>General settings' Stock.ContrapartidaStock: the stock the administrator loaded by hand is undone, and the back office sees it.</summary>
        [Fact]
        public void ContrapartidaStock_AsientaElControlYDejaElStockEnCero()
        {
            // The product's stock of 12 matches a hand-loaded stock row of 12 with origin "Carga".
            var producto = new Producto { codigo = "J-1", descripcion = "Jean", precio = 900, stock = 12, activo = true };
            GlobalEntities.Modelo.AddToStockProducto(new StockProducto { fecha = DateTime.Today, Producto = producto, cantidad = 12, stockActual = 12,
                idTipoStock = (int)TipoStockEnum.Ingreso, idUsuario = Global.Usuario.id, nombreUsuario = "admin", origen = "Carga" });
            GlobalEntities.SaveChanges();

            new OrquestadorStock().ContrapartidaStock();
            // The cache is refreshed after the stock reversal so the cached product reflects the
            // stock it left, 0.
            Cache.RefrescarCacheProductos(false); // as the settings action does

            Assert.Equal(0, Cache.GetProductos().Single(p => p.codigo == "J-1").stock);
            GlobalEntities.RefreshModel();
            // The reversal leaves a row with origin "Control Stock" whose quantity is read back as
            // 0.
            Assert.Equal(0, GlobalEntities.Modelo.StockProducto.Single(s => s.origen == "Control Stock").cantidad);
        }

        /// <summary>MELIVentas sends a MercadoLibre sale to the branch chosen in its combo (SelectedValuePath "IdSucursal").</summary>
        [Fact]
        public void VentaMELI_SeTransfiereALaSucursalElegida()
        {
            // A unique temporary folder stands for the shared branch folder; branch "2" gets its
            // own subfolder, while the branch in use is "1".
            string dropbox = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "AdministracionTests." + Guid.NewGuid());
            System.IO.Directory.CreateDirectory(System.IO.Path.Combine(dropbox, ElleVex.Modelo.Sucursales.CarpetaSucursales, "2"));
            Cache.Configuraciones = new ConfiguracionesVO { dropbox = dropbox, SucursalEnUso = "1" };
            var producto = new Producto { codigo = "M-1", descripcion = "Campera", stock = 5, activo = true };
            GlobalEntities.Modelo.AddToProducto(producto);
            GlobalEntities.SaveChanges();
            // MercadoLibre is enabled on the fresh database before the sale row is inserted.
            Cache.RefrescarCacheProductos();
            OrquestadorMELI.HabilitarMELI();
            // The sale row is inserted directly with a parameter for the product id; the test uses
            // 1 as the id of this first sale.
            OrquestadorDB.EjecutarScriptNoCatch("INSERT INTO MELIPublicacionVenta (idMELI, cantidad, idProducto) VALUES ('MLA9', 2, @id)", new { id = producto.id });

            Sucursal sucursal = ElleVex.Modelo.Sucursales.ObtenerSucursales().Single();
            // TypeDescriptor reads IdSucursal by name, the same way a combo with SelectedValuePath
            // "IdSucursal" does, so renaming that property breaks this test.
            new OrquestadorMELI().TransferirItemASucursal(1, (int)System.ComponentModel.TypeDescriptor.GetProperties(sucursal)["IdSucursal"].GetValue(sucursal));

            // The transfer must write exactly one file into branch 2's transfer folder and record
            // branch 2 on the sale.
            Assert.Single(System.IO.Directory.GetFiles(System.IO.Path.Combine(dropbox, ElleVex.Modelo.Sucursales.CarpetaTransferencias, "2")));
            Assert.Equal(2, new OrquestadorMELI().ObtenerVenta(1).nroSucursal);
        }

        /// <summary>
        /// ControlReportes' seller commissions with the filter's first item, "(Todos los vendedores)"
        /// (ListarVendedoresCombo): every seller's sales, net of VAT, with the commission.
        /// </summary>
        [Fact]
        public void ComisionesPorVendedor_ConTodosLosVendedoresListaLasVentasDeCadaUno()
        {
            // Juan earns a 10% commission and his sales are those whose idUsuarioVenta is his
            // user.
            GlobalEntities.Modelo.AddToVendedor(new Vendedor { nombre = "Juan", idUsuario = Global.Usuario.id, porcentajeComision = 10 });
            // The sale totals 1210 with 210 VAT, so its net amount is 1000 and 10% of that is 100.
            GlobalEntities.Modelo.AddToFactura(new Factura { numero = "00000007", fecha = DateTime.Today, subtotal = 1210, total = 1210, importeIva = 210,
                idUsuario = Global.Usuario.id, idUsuarioVenta = Global.Usuario.id, TipoFactura = GlobalEntities.Modelo.TipoFactura.Single(t => t.id == (int)TipoFacturaEnum.B) });
            GlobalEntities.SaveChanges();
            Vendedor todos = new OrquestadorVendedores().ListarVendedoresCombo().Valores.First();

            FacturacionVendedorVO fila = new OrquestadorFacturacion().ComisionesPorVendedor(DateTime.Today, DateTime.Today, todos, false, false).Valores.Single();

            Assert.Equal(new object[] { "Juan", 1000m, 100m }, new object[] { fila.NombreVendedor, fila.Importe, fila.TotalConsolidado });
        }

        /// <summary>
        /// Stock counts (OrquestadorStock.ControlStock, as the stock import and the settings' actions
        /// run it, and the settings' clearing of negative stock) are read back by ControlReportes'
        /// RFID control report: 8 before and 5 counted, -2 before and 0 after.
        /// </summary>
        [Fact]
        public void ControlDeStock_ElInformeDeControlMuestraLoContadoYLaDiferencia()
        {
            // C-1 goes from 8 to a count of 5, so its difference is -3 and at cost 200 that is
            // -600.
            var producto = new Producto { codigo = "C-1", descripcion = "Campera", costoPromedio = 200, stock = 8, activo = true };
            GlobalEntities.Modelo.AddToProducto(producto);
            // C-2 starts at -2; clearing negative stock takes it to 0, a difference of 2, at cost
            // 100 that is 200.
            GlobalEntities.Modelo.AddToProducto(new Producto { codigo = "C-2", descripcion = "Chaleco", costoPromedio = 100, stock = -2, activo = true });
            GlobalEntities.SaveChanges();

            new OrquestadorStock().ControlStock(producto, 5);
            new OrquestadorStock().EliminarStock(true, true);

            var filas = new OrquestadorProductos().ListarControlStockPorProductoRFID(DateTime.Today, DateTime.Today).OrderBy(f => f.codigo).ToList();
            // Each product contributes four values in order: stock before, stock counted,
            // difference in units and difference in money at average cost, with rows sorted by
            // code.
            Assert.Equal(new[] { 8m, 5m, -3m, -600m, -2m, 0m, 2m, 200m }, filas.SelectMany(f => new[] { f.stockAnterior, f.stock.Value, f.diferencia, f.diferenciaPesos }));
            Assert.Equal(5, GlobalEntities.Modelo.Producto.Single(p => p.codigo == "C-1").stock);
        }
    

        /// <summary>
        /// ControlReportes' VAT sales book (BuildSalesIvaTable): each invoice's PROVINCIA column is
        /// its customer's province.
        /// </summary>
        [Fact]
        public void LibroIVAVentas_MuestraLaProvinciaDelCliente()
        {
            // The province is created together with the customer and the invoice below points at
            // the customer by id.
            var cliente = new Cliente { razonSocial = "Ana Perez", nombre = "Ana", Provincia = new Provincia { descripcion = "Córdoba", pais = "Argentina" } };
            GlobalEntities.Modelo.AddToCliente(cliente);
            GlobalEntities.SaveChanges();
            GlobalEntities.Modelo.AddToFactura(new Factura { numero = "00000009", fecha = DateTime.Today, subtotal = 1210, total = 1210, importeIva = 210,
                idUsuario = Global.Usuario.id, idCliente = cliente.id, TipoFactura = GlobalEntities.Modelo.TipoFactura.Single(t => t.id == (int)TipoFacturaEnum.B) });
            GlobalEntities.SaveChanges();

            var libro = new OrquestadorFacturacion().ObtenerIVAVentas(DateTime.Today, DateTime.Today);

            Assert.False(libro.HuboError, libro.Mensaje);
            Assert.Equal("Córdoba", libro.Valores.Single().Provincia);
        }

        /// <summary>ControlCajaGrande's grid after the box is closed and opened again: only the reopened box's movements.</summary>
        [Fact]
        public void CajaGrande_AlReabrirListaSoloLosMovimientosDeLaNuevaApertura()
        {
            var orq = new OrquestadorCaja();
            // The first box opens at 100, takes 50 and closes on 150; the second opening carries
            // 150 and takes a 20 expense.
            orq.IngresarMovimientoCajaGrande(orq.CrearMovimientoCajaGrande(100, "Apertura 1", TipoCajaEnum.Apertura));
            orq.IngresarMovimientoCajaGrande(orq.CrearMovimientoCajaGrande(50, "Venta", TipoCajaEnum.Ingreso));
            orq.IngresarMovimientoCajaGrande(orq.CrearMovimientoCajaGrande(150, "", TipoCajaEnum.CierreStatico));
            orq.IngresarMovimientoCajaGrande(orq.CrearMovimientoCajaGrande(150, "Apertura 2", TipoCajaEnum.Apertura));
            orq.IngresarMovimientoCajaGrande(orq.CrearMovimientoCajaGrande(20, "Luz", TipoCajaEnum.Egreso));

            var lista = orq.ListarMovimientosCajaGrande();

            Assert.False(lista.HuboError, lista.Mensaje);
            // Only the movements since the latest opening are listed, and the balance is 150 - 20
            // = 130.
            Assert.Equal(new[] { "Apertura 2", "Luz" }, lista.Valores.Select(c => c.descripcion));
            Assert.Equal(130, orq.ObtenerSaldoCajaGrande());
        }

        /// <summary>
        /// ControlChequesRecibidos and ControlCheques filtered from a date with the end date left
        /// empty (DateTime.MaxValue): the cheques issued from then on.
        /// </summary>
        [Fact]
        public void Cheques_FiltroSoloDesdeUnaFecha()
        {
            var orq = new OrquestadorCheques();
            // One cheque is marked received and the other issued, so each filter must return only
            // its own kind.
            orq.AgregarCheque(new Cheque { numero = "123", importe = 500, fechaEmision = DateTime.Today, fechaVencimiento = DateTime.Today.AddDays(30), recibido = true });
            orq.AgregarCheque(new Cheque { numero = "456", importe = 300, fechaEmision = DateTime.Today, fechaVencimiento = DateTime.Today.AddDays(30), emitido = true });
            // DateTime.MaxValue is what the screens pass when the end date is left empty.
            var filtro = new ChequeVO { fechaFiltroDesde = DateTime.Today, fechaFiltroHasta = DateTime.MaxValue };

            Assert.Equal("123", orq.ObtenerChequesRecibidosByFiltros(filtro).Single().numero);
            Assert.Equal("456", orq.ObtenerChequesEmitidosByFiltros(filtro).Single().numero);
        }

        /// <summary>ControlReportes' units per product: a product of season 1 is named as the season combos name 1.</summary>
        [Fact]
        public void VentasPorUnidades_NombraLaTemporada1ComoLosCombos()
        {
            // Season 1 must come back with the same name the season combos use for 1.
            var producto = new Producto { codigo = "R-1", descripcion = "Remera", precio = 300, temporada = 1, activo = true };
            var factura = new Factura { numero = "00000005", fecha = DateTime.Today, subtotal = 300, total = 300, idUsuario = Global.Usuario.id,
                TipoFactura = GlobalEntities.Modelo.TipoFactura.Single(t => t.id == (int)TipoFacturaEnum.B) };
            factura.Detalles.Add(new FacturaDetalle { Producto = producto, nombreProducto = "R-1", descripcion = "Remera", cantidad = 2, precio = 150, total = 300,
                fecha = DateTime.Today, idTipoFactura = (int)TipoFacturaEnum.B });
            GlobalEntities.Modelo.AddToFactura(factura);
            GlobalEntities.SaveChanges();

            var ventas = new OrquestadorEstrategias().ObtenerVentasProductoUnidades(DateTime.Today, DateTime.Today, false);

            Assert.False(ventas.HuboError, ventas.Mensaje);
            Assert.Equal("Otoño - Invierno", ventas.Valores.Single().Temporada);
            // With no start date the range is open: the sale is still listed.
            Assert.Single(new OrquestadorEstrategias().ObtenerVentasProductoUnidades(null, DateTime.Today, false).Valores);
        }

        /// <summary>Two R-1 sold to Ana Perez (B, cost 400 each) and one returned on a credit note (NCB), as the till stores them.</summary>
        static void VentaYNotaDeCredito()
        {
            // Both documents use the same number and customer; only their type tells the sale from
            // the credit note.
            Cliente cliente = NuevoCliente();
            var producto = new Producto { codigo = "R-1", descripcion = "Remera", precio = 1000, activo = true };
            foreach (var tipo in new[] { TipoFacturaEnum.B, TipoFacturaEnum.NCB })
            {
                // The sale is 2 units and the credit note 1 unit, each at 1000 with cost 400 and
                // profit 600 per unit.
                decimal cantidad = tipo == TipoFacturaEnum.B ? 2 : 1;
                var factura = new Factura { numero = "00000001", fecha = DateTime.Today, subtotal = 1000 * cantidad, total = 1000 * cantidad, idUsuario = Global.Usuario.id,
                    idCliente = cliente.id, TipoFactura = GlobalEntities.Modelo.TipoFactura.Single(t => t.id == (int)tipo) };
                factura.Detalles.Add(new FacturaDetalle { Producto = producto, nombreProducto = "R-1", descripcion = "Remera", cantidad = cantidad, precio = 1000, total = 1000 * cantidad,
                    costo = 400 * cantidad, ganancia = 600 * cantidad, fecha = DateTime.Today, idTipoFactura = (int)tipo });
                GlobalEntities.Modelo.AddToFactura(factura);
            }
            GlobalEntities.SaveChanges();
        }

        /// <summary>ControlReportes' credit notes and invoice detail reports: each document with its type and customer.</summary>
        [Fact]
        public void FacturasConNC_CadaComprobanteLlevaSuTipoYSuCliente()
        {
            VentaYNotaDeCredito();

            var comprobantes = new OrquestadorFacturacion().ObtenerFacturasCompletasConNC(DateTime.Today, DateTime.Today);

            Assert.False(comprobantes.HuboError, comprobantes.Mensaje);
            // Casting idTipoFactura to the enum gives its name, B or NCB, joined with the
            // customer's business name.
            Assert.Equal(new[] { "B Ana Perez", "NCB Ana Perez" }, comprobantes.Valores.Select(f => (TipoFacturaEnum)f.idTipoFactura + " " + f.razonSocial));
        }

        /// <summary>ControlReportes' profit per product and ranking: the credit note's line subtracts.</summary>
        [Fact]
        public void GananciaPorProducto_LaNotaDeCreditoResta()
        {
            VentaYNotaDeCredito();

            var ganancias = new OrquestadorFacturacion().ObtenerGanaciaPorProducto(DateTime.Today, DateTime.Today).Valores;

            // Net of the credit note: 2 - 1 = 1 unit, 2000 - 1000 = 1000 sold, 1200 - 600 = 600
            // profit.
            Assert.Equal(new[] { 1m, 1000m, 600m }, new[] { ganancias.Sum(g => g.Cantidad), ganancias.Sum(g => g.Total), ganancias.Sum(g => g.Ganancia) });
        }

        /// <summary>ControlReportes' detailed sales with cost: the credit note's line subtracts.</summary>
        [Fact]
        public void VentasDetalladasConCosto_LaNotaDeCreditoResta()
        {
            VentaYNotaDeCredito();

            var lineas = new OrquestadorFacturacion().ObtenerVentasDetalladasCosto(DateTime.Today, DateTime.Today);

            // Net of the credit note: 1 unit, cost 800 - 400 = 400, total 2000 - 1000 = 1000.
            Assert.Equal(new[] { 1m, 400m, 1000m }, new[] { lineas.Sum(l => l.Cantidad), lineas.Sum(l => l.costo), lineas.Sum(l => l.total) });
        }

        /// <summary>ControlReportes' customer list by seller, "(Todos los vendedores)", on a new database where no customer list was read yet.</summary>
        [Fact]
        public void ClientesPorVendedor_EnUnaBaseNuevaListaLosClientes()
        {
            // The customer is added directly, without going through the customer orchestrator.
            GlobalEntities.Modelo.AddToCliente(new Cliente { razonSocial = "Ana Perez", nombre = "Ana" });
            GlobalEntities.SaveChanges();

            // 0 is passed as the all-sellers entry's id.
            Assert.Equal("Ana Perez", new OrquestadorClientes().ObtenerClientesConListasyVendedores(0).Single().RazonSocial);
        }

        /// <summary>ControlCompras: a product scanned twice (two lines), the user accepts the price update.</summary>
        [Fact]
        public void Compra_UnProductoEnDosLineas_SubeSuPrecioUnaVez()
        {
            var producto = new Producto { codigo = "R-1", descripcion = "Remera", precio = 1000, costoPromedio = 400, stock = 2, activo = true };
            GlobalEntities.Modelo.AddToProducto(producto);
            GlobalEntities.SaveChanges();

            new OrquestadorCompra().IngresarFacturaCompra(new FacturaCompraVO { Proveedor = NuevoProveedor(), NumeroFactura = "0001 00000020", FechaCompra = DateTime.Today,
                Total = 1000, IdTipoPago = (int)TipoPagoEnum.CtaCte, Productos = new List<IngresoProductoVO> {
                    new IngresoProductoVO { Producto = producto, Cantidad = 1, PrecioUnitario = 500, Total = 500 },
                    new IngresoProductoVO { Producto = producto, Cantidad = 1, PrecioUnitario = 500, Total = 500 } } }, null, true);

            GlobalEntities.RefreshModel();
            Assert.Equal(1250, GlobalEntities.Modelo.Producto.Single().precio);
        }

        /// <summary>The documents stored so far, moved to the last day of the previous month, in the afternoon.</summary>
        static void AlUltimoDiaDelMesAnterior()
        {
            // For example, run on the 15th of March, the first of March minus a day gives the last
            // day of February, at 15:00; the afternoon time places the documents after midnight of
            // that day, so a range that ends at the day's start would miss them.
            OrquestadorDB.EjecutarScriptNoCatch("UPDATE Factura SET fecha = @fecha", new { fecha = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1).AddDays(-1).AddHours(15) });
        }

        /// <summary>ControlNovedades' profit of the previous month: the credit note of that month subtracts.</summary>
        [Fact]
        public void GananciaDelMesAnterior_LaNotaDeCreditoResta()
        {
            VentaYNotaDeCredito();
            AlUltimoDiaDelMesAnterior();

            // The previous month's profit is 1200 from the sale less 600 from the credit note,
            // 600.
            Assert.Equal(600, new OrquestadorEstrategias().ObtenerGananciaMesAnterior().Valor);
        }

        /// <summary>ControlNovedades' average sale of the previous month counts the sales of its last day.</summary>
        [Fact]
        public void VentaPromedioDelMesAnterior_CuentaSuUltimoDia()
        {
            VentaYNotaDeCredito();
            AlUltimoDiaDelMesAnterior();

            // The expected 2000 is the total of the B sale alone.
            Assert.Equal(2000, new OrquestadorEstrategias().ObtenerVentaPromedioAnterior());
        }

        /// <summary>
        /// ControlClientes on a new database: a responsable customer, whom the form does not save
        /// without a province, takes one from the form's province list.
        /// </summary>
        [Fact]
        public void ClienteResponsable_EnUnaBaseNuevaTomaSuProvinciaDeLaLista()
        {
            // The province is taken from the list the form offers for the configured country,
            // which must contain "Salta" on a fresh database.
            var cliente = new Cliente { razonSocial = "Textil Norte SA", cuit = "20-12345678-6", direccion = "Belgrano 10", localidad = "Salta",
                CondicionFiscal = GlobalEntities.Modelo.CondicionFiscal.Single(c => c.id == (int)CondicionFiscalEnum.Responsable),
                Provincia = new OrquestadorProvincias().GetProvincias(Cache.Configuraciones.pais).Single(p => p.descripcion == "Salta") };
            Assert.False(new OrquestadorClientes().Guardar(cliente).HuboError);

            GlobalEntities.RefreshModel();
            // The customer is read back by its CUIT and must keep the chosen province.
            Assert.Equal("Salta", new OrquestadorClientes().ObtenerCliente("20-12345678-6").Provincia.descripcion);
        }

        /// <summary>ControlReportes' customer account report with the filter's first item, "(Todos los clientes)" (ListarClientesCombo).</summary>
        [Fact]
        public void CtaCteDeClientes_ConTodosLosClientesListaLosMovimientos()
        {
            var orqCtaCte = new OrquestadorCtaCte();
            Cliente cliente = NuevoCliente();
            CtaCte movimiento = orqCtaCte.CrearMovimiento(true, 200, "Pago", cliente.id, null);
            movimiento.Cliente = cliente;
            Assert.False(orqCtaCte.IngresarMovimiento(movimiento, true).HuboError);
            Cliente todos = new OrquestadorClientes().ListarClientesCombo().Valores.First();

            // The single account movement is the 200 payment stored above, described "Pago".
            Assert.Equal("Pago", orqCtaCte.ObtenerCtaCteClientes(DateTime.Today, DateTime.Today, todos.id).Valores.Single().descripcion);
        }

        /// <summary>ControlReportes' credit notes by customer and by user with the filters' first items, "(Todos los clientes)" and "(Todos los usuarios)".</summary>
        [Fact]
        public void NotasDeCreditoPorClienteYPorUsuario_ConTodosListanLaNota()
        {
            VentaYNotaDeCredito();
            var facturacion = new OrquestadorFacturacion();
            // The first entries of the customer and user combos are the "all" items; each report
            // must list the one credit note.
            Cliente todos = new OrquestadorClientes().ListarClientesCombo().Valores.First();
            Usuario todosLosUsuarios = new OrquestadorUsuarios().ListarUsuariosCombo().Valores.First();

            Assert.Single(facturacion.ObtenerNotasCreditosByCliente(DateTime.Today, DateTime.Today, todos.id).Valores);
            Assert.Single(facturacion.ObtenerNotasCreditosByUsuario(DateTime.Today, DateTime.Today, todosLosUsuarios.id).Valores);
        }

        /// <summary>
        /// ControlCtaCte: a customer's account payment by cheque, drawn on a bank the payments window offers (it asks a
        /// cheque for one), is listed by the collected-cheques report with its bank.
        /// </summary>
        [Fact]
        public void ChequeRecibido_EnUnaBaseNuevaTomaSuBancoDeLaLista()
        {
            Cliente cliente = NuevoCliente();
            // The bank is the first one the bank list offers on a fresh database.
            Banco banco = new OrquestadorBancos().ObtenerBancos().First();
            var pago = new PagoVO { IdTipoPago = (int)TipoPagoEnum.Cheque, Importe = 300, NumeroComprobante = "777", EmisorEndosante = "Ana",
                FechaEmision = DateTime.Today, FechaVencimiento = DateTime.Today.AddDays(30), IdBanco = banco.id };
            // The cheque payment rides on an invoice value object, as the account payment window
            // builds it.
            var factura = new FacturaVO { fecha = DateTime.Now, Cliente = cliente, idCliente = cliente.id, Pagos = new List<PagoVO> { pago } };
            // Payments are registered first, then the received cheque from the same invoice, and
            // only the final SaveChanges stores them.
            new OrquestadorPagos().RegistrarPagosDesdeFactura(factura, 0, null, false);
            new OrquestadorCheques().RegistrarChequeRecibido(factura, null);
            GlobalEntities.SaveChanges();

            Assert.Equal(banco.nombre, new OrquestadorPagos().ObtenerCobranzasCheque(DateTime.Today, DateTime.Today).Single().banco);
        }

        /// <summary>ControlFacturasAnteriores cancels a sale made on the customer's account: the charge leaves the account.</summary>
        [Fact]
        public void AnularUnaVentaACuentaCorrienteLaSacaDeLaCuenta()
        {
            // The fiscal condition is set before the invoice is created.
            Cache.Configuraciones.condicionFiscal = "Monotributo";
            Cliente cliente = NuevoCliente();
            var facturacion = new OrquestadorFacturacion();
            FacturaVO venta = facturacion.CrearFactura((int)TipoFacturaEnum.B);
            var producto = new Producto { codigo = "R-1", descripcion = "Remera", precio = 1000, costoPromedio = 400, stock = 2, activo = true };
            GlobalEntities.Modelo.AddToProducto(producto);
            GlobalEntities.SaveChanges();
            facturacion.CrearFacturaDetalle(1, "Remera", venta, "R-1", 1000, producto, false, "Remera", null, 21);
            venta.Recalcular();
            // The whole 1000 is paid on the customer's account, raising the balance from 500 to
            // 1500 until the sale is cancelled.
            venta.Pagos = new List<PagoVO> { new PagoVO { IdTipoPago = (int)TipoPagoEnum.CtaCte, Importe = 1000 } };
            venta.idCliente = cliente.id;
            int id = facturacion.AgregarFactura(venta, null, "1").Id;

            facturacion.AnularFactura(id);

            // Cancelling the sale must take the 1000 charge back off the account, leaving the
            // starting 500.
            Assert.Equal(500, new OrquestadorCtaCte().ObtenerSaldo(cliente.id));
        }

        /// <summary>
        /// ControlReportes' supplier, category, user and price-list filters as the screen opens them, on their first
        /// entry ("(Todos los proveedores)", "(Todas las categorías)", "(Todos los usuarios)", the list "Principal", id 0).
        /// </summary>
        [Fact]
        public void Reportes_ConLaPrimeraEntradaDeSuFiltro_ListanComoSinFiltro()
        {
            Proveedor proveedor = NuevoProveedor();
            var categoria = new Categoria { descripcion = "Remeras" };
            var producto = new Producto { codigo = "P-1", descripcion = "Pantalon", activo = true, anio = 2026, temporada = 1, Categoria = categoria, idProveedor = proveedor.id };
            GlobalEntities.Modelo.AddToProducto(producto);
            // One A purchase and one NCA supplier credit note, each numbered with the type's enum
            // value appended so the numbers differ.
            foreach (var tipo in new[] { TipoFacturaEnum.A, TipoFacturaEnum.NCA })
                new OrquestadorCompra().IngresarFacturaCompra(new FacturaCompraVO { Proveedor = proveedor, NumeroFactura = "0001-0000002" + (int)tipo, FechaCompra = DateTime.Today,
                    Total = 800, IdTipoPago = (int)TipoPagoEnum.CtaCte, TipoFactura = GlobalEntities.Modelo.TipoFactura.Single(t => t.id == (int)tipo),
                    Productos = new List<IngresoProductoVO> { new IngresoProductoVO { Producto = producto, Cantidad = 1, PrecioUnitario = 800, Total = 800 } } }, null, false);
            VentaYNotaDeCredito();
            // The first sale line's product is put in the same category so the category-filtered
            // profit report finds a row.
            GlobalEntities.Modelo.FacturaDetalle.First().Producto.Categoria = categoria;
            var caja = new OrquestadorCaja();
            // Small-box movements: an opening of 100 and a difference of -50, for the per-user
            // cash and difference reports.
            caja.IngresarMovimiento(caja.CrearMovimiento(false, 100, "Apertura", TipoCajaEnum.Apertura));
            caja.IngresarMovimiento(caja.CrearMovimiento(false, -50, "Diferencia", TipoCajaEnum.Diferencia));
            GlobalEntities.SaveChanges();
            Cache.RefrescarCacheProductos(false);
            // Each filter's first combo entry is the "all" item the screen opens with; "Principal"
            // is the price list with id 0.
            Proveedor todos = new OrquestadorProveedores().ListarProveedoresComboOrderRazonSocial().Valores.First();
            Categoria todas = new OrquestadorCategorias().ListarCategoriasCombo().Valores.First();
            Usuario todosLosUsuarios = new OrquestadorUsuarios().ListarUsuariosCombo().Valores.First();
            ListaPrecios principal = new OrquestadorListaPrecios().ObtenerListasPreciosComboReportes().Valores.First();
            DateTime hoy = DateTime.Today;

            // Counts rows from each supplier-filtered report and the cached products passing the
            // filter; a null supplier passes a null id, meaning no filter.
            Func<Proveedor, int[]> porProveedor = p => { int? id = p?.id; return new[] { new OrquestadorCtaCte().ObtenerCtaCteProveedores(hoy, hoy, id).Valores.Count,
                new OrquestadorCompra().ObtenerFacturasComprasTotalizadas(hoy, hoy, id).Valores.Count, new OrquestadorCompra().ObtenerComprasProveedores(hoy, hoy, id).Count,
                new OrquestadorCompra().ObtenerNCsProveedores(hoy, hoy, id).Count(), Cache.GetProductos().Count(x => x.AplicaFiltro(p)) }; };
            Func<Categoria, int[]> porCategoria = c => new[] { new OrquestadorProductos().ObtenerProductosConCategoriaAnioTemporada(c?.id).Valores.Count,
                new OrquestadorFacturacion().ObtenerGananciaProductosCompleta(hoy, hoy, c).Count };
            Func<int?, int[]> porUsuario = id => new[] { new OrquestadorCaja().ObtenerMovimientosCajaPorUsuario(hoy, hoy, id).Count(),
                new OrquestadorCaja().ObtenerDiferenciaCajaPorUsuario(hoy, hoy, id).Valores.Count };
            Func<int?, int[]> porLista = id => new[] { new OrquestadorEstrategias().ObtenerVentasProducto(hoy, hoy, false, id).Valores.Count };

            // Every unfiltered count must be non-zero, so the equality checks below compare real
            // data rather than empty lists.
            Assert.DoesNotContain(0, porProveedor(null).Concat(porCategoria(null)).Concat(porUsuario(null)).Concat(porLista(null)));
            // Each filter's first entry must give exactly the counts of no filter at all.
            Assert.Equal(porProveedor(null), porProveedor(todos));
            Assert.Equal(porCategoria(null), porCategoria(todas));
            Assert.Equal(porUsuario(null), porUsuario(todosLosUsuarios.id));
            Assert.Equal(porLista(null), porLista(principal.id));
            // With no start date the range is open: the same sales are listed.
            Assert.Equal(porLista(null), new[] { new OrquestadorEstrategias().ObtenerVentasProducto(null, hoy, false, null).Valores.Count });
        }
    }
}
