/*
 * Reads and writes customer and supplier current-account movements and their running balances
 * through the shared Entity Framework context `GlobalEntities.Modelo`, with Dapper queries on
 * `GlobalEntities.Connection` for some reports. `CrearMovimiento` and `CrearMovimientoProveedor`
 * build an unsaved movement whose `saldo` is the previous balance plus the signed amount.
 * `IngresarMovimiento` then adds it and copies that `saldo` onto the customer or supplier. Voiding
 * puts back the movement's `saldoAnterior`. Customer balance changes are written as XML to a temp
 * file and copied to the other branches' folders when balance sync is on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ElleVex.Entities;
using BaseLibrary;
using System.Data.Entity;
using System.Xml.Serialization;
using System.IO;
using ElleVex.Entities.ValueObjects;
using Dapper;

namespace ElleVex.Modelo
{
    /// <summary>
    /// Every operation stamps movements with the `Usuario` captured at construction. Most methods
    /// return their result wrapped in a `ResultadoOperacion` type instead of throwing.
    /// </summary>
    public class OrquestadorCtaCte : OrquestadorBase
    {
        #region Constructores
        public OrquestadorCtaCte()
            : base()
        {
            // Captured once, so a later change to `Global.Usuario` does not reach an existing
            // instance.
            this.Usuario = Global.Usuario;
        }
        #endregion

        #region Métodos Públicos

        /// <summary>
        /// Lists one customer's non-voided movements, newest id first. `incluirFacturas` only
        /// decides whether the `Factura` navigation is eager-loaded with each row; the rows
        /// returned are the same either way.
        /// </summary>
        public ResultadoOperacionGenerica<List<ElleVex.Entities.CtaCte>> ListarMovimientos(DateTime? fechaDesde, DateTime? fechaHasta,
            int idCliente, bool incluirFacturas = false)
        {
            try
            {
                // `fechaHasta` goes through `BaseUtil.DiaCompleto` before the inclusive `<=`
                // comparison below. A null bound on either side drops that side of the filter,
                // because `!HasValue` short-circuits the comparison.
                if (fechaHasta.HasValue)
                    fechaHasta = BaseUtil.DiaCompleto(fechaHasta.Value);

                List<CtaCte> ctacte;
                if (incluirFacturas)
                {
                    // `Cliente.id` is compared through the navigation property, so the filter runs
                    // in the database query and `Cliente` itself is not loaded.
                    ctacte = GlobalEntities.Modelo.CtaCte.Include("Factura").Where(p =>
                        p.idUsuarioAnula == null &&
                        (!fechaDesde.HasValue || p.fecha >= fechaDesde.Value) &&
                        (!fechaHasta.HasValue || p.fecha <= fechaHasta.Value) && p.Cliente.id == idCliente).OrderByDescending(p => p.id).ToList();
                }
                else
                {
                    ctacte = GlobalEntities.Modelo.CtaCte.Where(p =>
                    p.idUsuarioAnula == null &&
                    (!fechaDesde.HasValue || p.fecha >= fechaDesde.Value) &&
                    (!fechaHasta.HasValue || p.fecha <= fechaHasta.Value) && p.Cliente.id == idCliente).OrderByDescending(p => p.id).ToList();
                }
                return new ResultadoOperacionGenerica<List<ElleVex.Entities.CtaCte>>("Los movimientos de Cta. Cte. se han obtenido correctamente.", ctacte);
            }
            catch (Exception e)
            {
                // Any exception, including a database failure, becomes an error result carrying
                // the exception rather than propagating to the caller.
                return new ResultadoOperacionGenerica<List<CtaCte>>(true, "No se han podido obtener los movimientos de Cta. Cte.", e);
            }
        }

        /// <summary>
        /// Same date filter as above, but across all customers and restricted to movements entered
        /// by the current `Usuario`. `Cliente` and `Factura` are eager-loaded so callers can show
        /// both.
        /// </summary>
        public ResultadoOperacionGenerica<List<ElleVex.Entities.CtaCte>> ListarMovimientos(DateTime? fechaDesde, DateTime? fechaHasta)
        {
            try
            {
                if (fechaHasta.HasValue)
                    fechaHasta = BaseUtil.DiaCompleto(fechaHasta.Value);

                var ctacte = GlobalEntities.Modelo.CtaCte.Include("Cliente").Include("Factura").Where(p =>
                    p.idUsuarioAnula == null && 
                    p.idUsuario == Usuario.id &&
                    (!fechaDesde.HasValue || p.fecha >= fechaDesde.Value) &&
                    (!fechaHasta.HasValue || p.fecha <= fechaHasta.Value)).OrderByDescending(p => p.id).ToList();

                return new ResultadoOperacionGenerica<List<ElleVex.Entities.CtaCte>>("Los movimientos de Cta. Cte. se han obtenido correctamente.", ctacte);
            }
            catch (Exception e)
            {
                return new ResultadoOperacionGenerica<List<CtaCte>>(true, "No se han podido obtener los movimientos de Cta. Cte.", e);
            }
        }

        /// <summary>
        /// Like the overload above, but without the user filter: it returns non-voided movements of
        /// every customer entered by anyone in the date range.
        /// </summary>
        public ResultadoOperacionGenerica<List<CtaCte>> ListarMovimientosClientes(DateTime? fechaDesde, DateTime? fechaHasta)
        {
            try
            {
                if (fechaHasta.HasValue)
                    fechaHasta = BaseUtil.DiaCompleto(fechaHasta.Value);

                var ctacte = GlobalEntities.Modelo.CtaCte.Include("Cliente").Include("Factura").Where(p =>
                    p.idUsuarioAnula == null &&
                    (!fechaDesde.HasValue || p.fecha >= fechaDesde.Value) &&
                    (!fechaHasta.HasValue || p.fecha <= fechaHasta.Value)).OrderByDescending(p => p.id).ToList();

                return new ResultadoOperacionGenerica<List<ElleVex.Entities.CtaCte>>("Los movimientos de Cta. Cte. se han obtenido correctamente.", ctacte);
            }
            catch (Exception e)
            {
                return new ResultadoOperacionGenerica<List<CtaCte>>(true, "No se han podido obtener los movimientos de Cta. Cte.", e);
            }
        }

        /// <summary>
        /// Supplier counterpart of the per-customer listing. It eager-loads nothing and filters on
        /// `Proveedor.id` inside the query.
        /// </summary>
        public ResultadoOperacionGenerica<List<ElleVex.Entities.CtaCteProveedor>> ListarMovimientosProveedor(
            DateTime? fechaDesde, DateTime? fechaHasta, int idProveedor)
        {
            try
            {
                if (fechaHasta.HasValue)
                    fechaHasta = BaseUtil.DiaCompleto(fechaHasta.Value);

                var ctacte = GlobalEntities.Modelo.CtaCteProveedor.Where(p =>
                    p.idUsuarioAnula == null &&
                    (!fechaDesde.HasValue || p.fecha >= fechaDesde.Value) &&
                    (!fechaHasta.HasValue || p.fecha <= fechaHasta.Value) &&
                    p.Proveedor.id == idProveedor).OrderByDescending(p => p.id).ToList();
                return new ResultadoOperacionGenerica<List<ElleVex.Entities.CtaCteProveedor>>("Los movimientos de Cta. Cte. se han obtenido correctamente.", ctacte);
            }
            catch (Exception e)
            {
                return new ResultadoOperacionGenerica<List<CtaCteProveedor>>(true, "No se han podido obtener los movimientos de Cta. Cte.", e);
            }
        }


        /// <summary>
        /// Non-voided supplier movements entered by the current user, with `Proveedor` and
        /// `FacturaCompra` loaded.
        /// </summary>
        public ResultadoOperacionGenerica<List<ElleVex.Entities.CtaCteProveedor>> ListarMovimientosProveedor(
            DateTime? fechaDesde, DateTime? fechaHasta)
        {
            try
            {
                if (fechaHasta.HasValue)
                    fechaHasta = BaseUtil.DiaCompleto(fechaHasta.Value);
                var ctacte = GlobalEntities.Modelo.CtaCteProveedor.
                    Include("Proveedor").Include("FacturaCompra").Where(p =>
                    p.idUsuarioAnula == null &&
                    p.idUsuario == Usuario.id &&
                    (!fechaDesde.HasValue || p.fecha >= fechaDesde.Value) &&
                    (!fechaHasta.HasValue || p.fecha <= fechaHasta.Value)).OrderByDescending(p => p.id).ToList();

                return new ResultadoOperacionGenerica<List<ElleVex.Entities.CtaCteProveedor>>("Los movimientos de Cta. Cte. se han obtenido correctamente.", ctacte);
            }
            catch (Exception e)
            {
                return new ResultadoOperacionGenerica<List<CtaCteProveedor>>(true, "No se han podido obtener los movimientos de Cta. Cte.", e);
            }
        }

        /// <summary>
        /// Non-voided supplier movements from every user in the range, with `Proveedor` and
        /// `FacturaCompra` loaded.
        /// </summary>
        public ResultadoOperacionGenerica<List<ElleVex.Entities.CtaCteProveedor>> ListarMovimientosProveedores(
            DateTime? fechaDesde, DateTime? fechaHasta)
        {
            try
            {
                if (fechaHasta.HasValue)
                    fechaHasta = BaseUtil.DiaCompleto(fechaHasta.Value);

                var ctacte = GlobalEntities.Modelo.CtaCteProveedor.
                    Include("Proveedor").Include("FacturaCompra").Where(p =>
                    p.idUsuarioAnula == null && 
                    (!fechaDesde.HasValue || p.fecha >= fechaDesde.Value) &&
                    (!fechaHasta.HasValue || p.fecha <= fechaHasta.Value)).OrderByDescending(p => p.id).ToList();

                return new ResultadoOperacionGenerica<List<ElleVex.Entities.CtaCteProveedor>>("Los movimientos de Cta. Cte. se han obtenido correctamente.", ctacte);
            }
            catch (Exception e)
            {
                return new ResultadoOperacionGenerica<List<CtaCteProveedor>>(true, "No se han podido obtener los movimientos de Cta. Cte.", e);
            }
        }

        /// <summary>
        /// Builds one debt row per customer from the stored balance.
        /// </summary>
        public ResultadoOperacionGenerica<List<DeudaVO>> ListarDeudas(DateTime? fechaDesde, DateTime? fechaHasta)
        {
            try
            {
                if (!fechaDesde.HasValue) fechaDesde = DateTime.Today;
                if (!fechaHasta.HasValue) fechaHasta = DateTime.Today;
                if (fechaHasta.HasValue)
                    fechaHasta = BaseUtil.DiaCompleto(fechaHasta.Value);

                // Only customers not voided whose cached `saldoCtaCte` is non-null and strictly
                // positive appear. `Monto` is that stored balance, not a sum of movements.
                var deuda = GlobalEntities.Modelo.Cliente.Where(p => p.fechaAnulado == null && p.saldoCtaCte != null && p.saldoCtaCte > 0)
                    .Select(p => new DeudaVO()
                    {
                        RazonSocial = p.razonSocial,
                        CUIT = p.cuit,
                        Monto = p.saldoCtaCte.Value,
                        Telefono = p.telefono
                    }).ToList();

                return new ResultadoOperacionGenerica<List<DeudaVO>>("Los movimientos de Cta. Cte. se han obtenido correctamente.", deuda);
            }
            catch (Exception e)
            {
                return new ResultadoOperacionGenerica<List<DeudaVO>>(true, "No se han podido obtener los movimientos de Cta. Cte.", e);
            }
        }

        /// <summary>
        /// Raw-SQL debt report sorted by days since last payment, then days since last movement,
        /// both descending.
        /// </summary>
        public IEnumerable<DeudaVO> ListarDeudaClientes()
        {
            IEnumerable<DeudaVO> query;
            using (var cn = GlobalEntities.Connection)
            {
                cn.Open();
                // The self join pairs each customer's movements with that customer's movements
                // that have no invoice. `max(cta2.fecha)` is therefore the latest invoice-less
                // movement, used here as the last payment. Customers are excluded by `razonSocial`
                // through the literal list. The `monto` alias feeds `DeudaVO.Monto`.
                query = cn.Query<DeudaVO>(@"select razonsocial, cuit, telefono, saldoctacte monto, max(cta.fecha) FechaUltimoMovimiento,
                max(cta2.fecha) FechaUltimoPago
                from ctacte cta
                left join ctacte cta2 on cta2.idcliente = cta.idcliente and cta2.idFactura is null
                inner join cliente c on c.id = cta.idcliente
                where fechaanulado is null and saldoctacte > 0 
                and razonSocial not in ('DEVOLUCION','CONSUMICION','CONSUMICION COCINA','DEGUSTACION','DESCARTE') 
                group by razonsocial, cuit, telefono, saldoctacte ");
                
                // Dapper's `Query` buffers rows into a list by default, so the values set in this
                // loop stay on the same objects that the final ordering sorts after the connection
                // is closed.
                foreach(var deuda in query)
                {
                    // Whole days, truncated by the `int` cast: a last movement 3 days and 20 hours
                    // ago gives 3.
                    deuda.DíasDesdeUltimoMovimiento = (int)DateTime.Now.Subtract(deuda.FechaUltimoMovimiento).TotalDays;
                    deuda.DíasDesdeUltimoPago = (int)DateTime.Now.Subtract(deuda.FechaUltimoPago).TotalDays;
                }
                cn.Close();
            }

            // The customer with the oldest last payment comes first. Ties are broken by the oldest
            // last movement.
            return query.OrderByDescending(r => r.DíasDesdeUltimoPago).ThenByDescending(r => r.DíasDesdeUltimoMovimiento);

            
        }

        /// <summary>
        /// Same stored-balance debt rows as `ListarDeudas`, but without `Telefono`.
        /// </summary>
        public ResultadoOperacionGenerica<List<DeudaVO>> ListarDeudaClientes(DateTime? fechaDesde, DateTime? fechaHasta)
        {
            try
            {
                if (!fechaDesde.HasValue) fechaDesde = DateTime.Today;
                if (!fechaHasta.HasValue) fechaHasta = DateTime.Today;
                if (fechaHasta.HasValue)
                    fechaHasta = BaseUtil.DiaCompleto(fechaHasta.Value);

                var deuda = GlobalEntities.Modelo.Cliente.Where(p => p.fechaAnulado == null && p.saldoCtaCte != null && p.saldoCtaCte > 0)
                    .Select(p => new DeudaVO()
                    {
                        RazonSocial = p.razonSocial,
                        CUIT = p.cuit,
                        Monto = p.saldoCtaCte.Value,
                    }).ToList();

                return new ResultadoOperacionGenerica<List<DeudaVO>>("Los movimientos de Cta. Cte. se han obtenido correctamente.", deuda);
            }
            catch (Exception e)
            {
                return new ResultadoOperacionGenerica<List<DeudaVO>>(true, "No se han podido obtener los movimientos de Cta. Cte.", e);
            }
        }
        
        /// <summary>
        /// All non-voided movements of one customer with no date limit, newest id first.
        /// </summary>
        public ResultadoOperacionGenerica<List<ElleVex.Entities.CtaCte>> ListarMovimientos(int idCliente)
        {
            try
            {
                var ctacte = GlobalEntities.Modelo.CtaCte.Where(p =>
                    p.idUsuarioAnula == null && p.Cliente.id == idCliente).OrderByDescending(p => p.id).ToList();
                return new ResultadoOperacionGenerica<List<ElleVex.Entities.CtaCte>>("Los movimientos de Cta Cte se han obtenido correctamente.", ctacte);
            }
            catch (Exception e)
            {
                return new ResultadoOperacionGenerica<List<CtaCte>>(true, "No se han podido obtener los movimientos de Cta Cte.", e);
            }
        }

        /// <summary>
        /// Adds a customer (`CtaCte`) or supplier (`CtaCteProveedor`) movement and overwrites the
        /// owner's cached `saldoCtaCte` with the movement's `saldo`. The movement therefore needs
        /// its `saldo` already computed, as `CrearMovimiento` does. It also needs its `Cliente` or
        /// `Proveedor` attached, since those are dereferenced here.
        /// </summary>
        public ResultadoOperacion IngresarMovimiento(IMovimientoCtaCte movimiento, bool save = true)
        {
            try
            {
                // Overrides whatever user the caller set, so every stored movement belongs to the
                // current `Usuario`.
                movimiento.idUsuario = Usuario.id;
                var sb = new StringBuilder();
                // Anything that is not a `CtaCte` is treated as a supplier movement. Only the
                // customer branch produces XML for the branches.
                if (movimiento is ElleVex.Entities.CtaCte)
                {
                    GlobalEntities.Modelo.AddToCtaCte(movimiento as ElleVex.Entities.CtaCte);
                    (movimiento as ElleVex.Entities.CtaCte).Cliente.saldoCtaCte = movimiento.saldo;
                    sb.AppendLine(Sucursales.GenerarXML((movimiento as ElleVex.Entities.CtaCte).Cliente, AccionSucursales.Modificar, true));
                }
                else
                {
                    GlobalEntities.Modelo.AddToCtaCteProveedor(movimiento as
                    ElleVex.Entities.CtaCteProveedor);
                    (movimiento as CtaCteProveedor).Proveedor.saldoCtaCte = movimiento.saldo;
                }

                // Passing `save` false leaves the changes pending in the shared context, so the
                // caller can commit them together with other changes through its own
                // `SaveChanges`.
                if (save)
                    GlobalEntities.SaveChanges();

                ResultadoOperacion ret = new ResultadoOperacion("El movimiento de Cta Cte ha sido ingresado correctamente.", movimiento.id);

                // `sb` is only non-empty for customer movements, so supplier movements never
                // create a temp file or publish.
                if (sb.ToString().Length > 0)
                {

                    // The file is named after the movement id from `ret`. `AppendAllText` adds to
                    // any existing content at that path.
                    var tempFile = BaseUtil.GetTempFile(string.Format("Cliente {0}.xml", ret.Id));
                    File.AppendAllText(tempFile, sb.ToString());
                    PublicarSucursales(tempFile);
                }
                return ret;
            }
            catch (ApplicationException e)
            {
                // An `ApplicationException` keeps its own message for the user. Any other
                // exception gets the generic message below.
                return new ResultadoOperacion(true, e.Message, e);
            }
            catch (Exception e)
            {
                return new ResultadoOperacion(true, "No se ha podido ingresar el movimiento de Cta Cte.", e);
            }
        }


        /// <summary>
        /// Copies a customer XML file into each other branch's `cc` subfolder under the configured
        /// `dropbox` path.
        /// </summary>
        private void PublicarSucursales(string fileName)
        {
            try
            {
                // With balance sync turned off in the configuration, nothing is copied.
                if (!Cache.Configuraciones.SincronizacionSaldoClientes)
                    return;

                // The current branch is skipped by comparing each `Id` as a string with
                // `nroSucursal`.
                foreach (var sucursal in Sucursales.ObtenerSucursales().Where(s => s.Id.ToString() != Cache.Configuraciones.nroSucursal))
                {
                    // Destination name is the timestamp, the two-digit branch number, then the
                    // file name. Branch "3" copying "Cliente 5.xml" gives "<date> <time> 03
                    // Cliente 5.xml", where the date and time use the format shown.
                    var destino = Path.Combine(Cache.Configuraciones.dropbox, "cc", sucursal.Id.ToString(), string.Format("{0} {1} {2}", DateTime.Now.ToString("yyyy-MM-dd HH-mm-ss"), Cache.Configuraciones.nroSucursal.PadLeft(2, '0'), Path.GetFileName(fileName)));
                    // Overwrites an existing file of the same name in the destination.
                    File.Copy(fileName, destino, true);
                }

            }
            catch (Exception e)
            {
                // Errors are only logged. A failed copy therefore never turns a movement or void
                // that was already saved into an error result.
                BaseUtil.LogException(e);
            }
        }

        /// <summary>
        /// Builds an unsaved customer movement. `idCliente` is only used to read the current
        /// balance, and no `Cliente` is attached here.
        /// </summary>
        public ElleVex.Entities.CtaCte CrearMovimiento(bool esPago, decimal importe, string descripcion, int idCliente, Factura factura)
        {
            // Amounts are stored signed: charges raise the balance and payments lower it.
            if (esPago)
            {
                // si el movimiento es un pago, el monto es el valor del importe en negativo
                importe = importe * -1;
            }
            ElleVex.Entities.CtaCte movimientoCtaCte = new ElleVex.Entities.CtaCte()
            {
                fecha = DateTime.Now,
                importe = importe,
                descripcion = descripcion,
                idUsuario = Usuario.id,
                Factura = factura
            };

            // The previous balance is the customer's cached `saldoCtaCte`, not a sum of movements.
            // Example: balance 1000 and a payment of 300 give `importe` -300, `saldoAnterior` 1000
            // and `saldo` 700.
            var saldo = ObtenerSaldo(idCliente);

            movimientoCtaCte.saldoAnterior = saldo;
            movimientoCtaCte.saldo = saldo + importe;
            return movimientoCtaCte;
        }
        /// <summary>
        /// Supplier counterpart of `CrearMovimiento`. Here the previous balance comes from the
        /// latest supplier movement row, not from the cached `Proveedor.saldoCtaCte`.
        /// </summary>
        public ElleVex.Entities.CtaCteProveedor CrearMovimientoProveedor(bool esPago, decimal importe,
            string descripcion, int idProveedor, int? idFacturaCompra, Proveedor proveedor)
        {
            if (esPago)
            {
                // si el movimiento es un pago, el monto es el valor del importe en negativo
                importe = importe * -1;
            }
            ElleVex.Entities.CtaCteProveedor movimientoCtaCteProveedor = new ElleVex.Entities.CtaCteProveedor()
            {
                fecha = DateTime.Now,
                importe = importe,
                descripcion = descripcion,
                idUsuario = Usuario.id,
                Proveedor = proveedor
            };

            // The purchase invoice is linked by setting the reference's `EntityKey` instead of
            // loading the entity. A null or non-positive id leaves the movement without an
            // invoice.
            if (idFacturaCompra != null && idFacturaCompra.Value > 0)
                movimientoCtaCteProveedor.FacturaCompraReference.EntityKey = new
                    System.Data.EntityKey("PuntoDeVentaEntities.FacturaCompra", "id", idFacturaCompra);

            // Example: last movement `saldo` 500 and a purchase of 200 (`esPago` false) give
            // `saldoAnterior` 500 and `saldo` 700.
            var saldo = ObtenerSaldoCtaCteProveedor(idProveedor);
            movimientoCtaCteProveedor.saldoAnterior = saldo;
            movimientoCtaCteProveedor.saldo = saldo + importe;
            return movimientoCtaCteProveedor;
        }

        /// <summary>
        /// Returns the saldo of the latest movement not voided, ordered by fecha, then id. A supplier with no
        /// movements gives 0 through FirstOrDefault, and a null saldo is turned into 0 by COALESCE.
        /// </summary>
        private decimal ObtenerSaldoCtaCteProveedor(int idProveedor)
        {
            decimal saldoActual=default(decimal);
            using(var cn = GlobalEntities.Connection)
            {
                cn.Open();
                // Ordering by `fecha` then `id` makes `FirstOrDefault` pick the newest movement,
                // and `id` breaks ties between movements with equal timestamps.
                saldoActual = cn.Query<decimal>(@"SELECT COALESCE(saldo, 0) FROM CTACTEPROVEEDOR WHERE idProveedor = @idProveedor AND idUsuarioAnula IS NULL order by fecha desc, id desc", new {idProveedor}).FirstOrDefault();

                cn.Close();
            }

            return saldoActual;
        }

        /// <summary>
        /// Marks a customer movement as voided and sets the customer's balance back to that
        /// movement's `saldoAnterior`. This matches the stored balance only when the movement is
        /// the customer's latest. Voiding an earlier one would also undo everything posted after
        /// it: voiding a 1000→700 payment sets the balance to 1000.
        /// </summary>
        public ResultadoOperacion AnularUltimoMovimiento(int idMovimiento)
        {
            try
            {
                // An unknown id leaves `movimiento` null, so the next line throws and the general
                // catch returns the error result.
                var movimiento = GlobalEntities.Modelo.CtaCte.Include("Cliente").Where(p => p.id == idMovimiento).FirstOrDefault();
                movimiento.idUsuarioAnula = Usuario.id;
                movimiento.Cliente.saldoCtaCte = movimiento.saldoAnterior;

                // Saves before publishing, so branches receive the restored balance only after it
                // is stored.
                GlobalEntities.SaveChanges();

                // Uses the same temp-file naming and publishing path as `IngresarMovimiento`, but
                // names the file by customer id.
                var tempFile = BaseUtil.GetTempFile(string.Format("Cliente {0}.xml", movimiento.Cliente.id));
                File.AppendAllText(tempFile, Sucursales.GenerarXML(movimiento.Cliente, AccionSucursales.Modificar, true));
                PublicarSucursales(tempFile);

                return new ResultadoOperacion("El movimiento ha sido anulado correctamente.");
            }
            catch (ApplicationException e)
            {
                return new ResultadoOperacion(true, e.Message, e);
            }
            catch (Exception e)
            {
                return new ResultadoOperacion(true, "No se ha podido anular el movimiento.", e);
            }
        }

        /// <summary>
        /// Supplier version of the void. It restores `saldoAnterior` on the `Proveedor` but
        /// publishes nothing to the branches.
        /// </summary>
        public ResultadoOperacion AnularUltimoMovimientoProveedor(int idMovimiento)
        {
            try
            {
                var movimiento = GlobalEntities.Modelo.CtaCteProveedor.Include("Proveedor")
                    .Where(p => p.id == idMovimiento).FirstOrDefault();
                movimiento.idUsuarioAnula = Usuario.id;
                // The latest-movement rule above applies here as well.
                // `ObtenerSaldoCtaCteProveedor` ignores voided rows, so the next balance it reads
                // comes from the movement before this one.
                movimiento.Proveedor.saldoCtaCte = movimiento.saldoAnterior;

                GlobalEntities.SaveChanges();

                return new ResultadoOperacion("El movimiento ha sido anulado correctamente.");
            }
            catch (ApplicationException e)
            {
                return new ResultadoOperacion(true, e.Message, e);
            }
            catch (Exception e)
            {
                return new ResultadoOperacion(true, "No se ha podido anular el movimiento.", e);
            }
        }

        /// <summary>
        /// Returns the customer's cached balance. An unknown customer and a null `saldoCtaCte` both
        /// give 0.
        /// </summary>
        public decimal ObtenerSaldo(int idCliente)
        {
            // Projecting to the nullable column makes `FirstOrDefault` yield null when no customer
            // matches, instead of throwing.
            var ret = GlobalEntities.Modelo.Cliente.Where(p => p.id == idCliente).Select(p => p.saldoCtaCte).FirstOrDefault();
            if (!ret.HasValue)
                return 0;
            return ret.Value;
        }

        /// <summary>
        /// Unlike ListarMovimientos, this query keeps voided movements. A null idCliente, or 0 (the
        /// customer combo's "(Todos los clientes)"), returns every customer.
        /// </summary>
        public ResultadoOperacionGenerica<List<CtaCte>> ObtenerCtaCteClientes(DateTime? fechaDesde, DateTime? fechaHasta, int? idCliente)
        {
            try
            {
                if (fechaHasta.HasValue)
                    fechaHasta = BaseUtil.DiaCompleto(fechaHasta.Value);

                // The date filter on its own selects every customer's movements, and the optional
                // customer filter below narrows the query before it runs.
                var query = GlobalEntities.Modelo.CtaCte.Include("Cliente").Include("Factura").Where(f => (f.fecha >= fechaDesde || fechaDesde == null) && (f.fecha <= fechaHasta || fechaHasta == null));
                if (idCliente.HasValue && idCliente != 0)
                    query = query.Where(c => c.Cliente.id == idCliente);

                return new ResultadoOperacionGenerica<List<CtaCte>>("La cta cte de clientes se ha obtenido correctamente",
                    query.OrderByDescending(o => o.fecha).ToList());
            }
            catch (Exception e)
            {
                return new ResultadoOperacionGenerica<List<CtaCte>>(true, "No se ha podido obtener la cta cte de clientes.", e);
            }
        }

        /// <summary>
        /// Supplier counterpart of `ObtenerCtaCteClientes`. It also keeps voided movements, and a
        /// null or 0 `idProveedor` returns every supplier.
        /// </summary>
        public ResultadoOperacionGenerica<List<CtaCteProveedor>> ObtenerCtaCteProveedores(DateTime? fechaDesde, DateTime? fechaHasta, int? idProveedor)
        {
            try
            {
                if (fechaHasta.HasValue)
                    fechaHasta = BaseUtil.DiaCompleto(fechaHasta.Value);

                var query = GlobalEntities.Modelo.CtaCteProveedor.Include("Proveedor").Include("FacturaCompra")
                    .Where(f => (f.fecha >= fechaDesde || fechaDesde == null) && (f.fecha <= fechaHasta || fechaHasta == null));
                if (idProveedor.HasValue && idProveedor != 0)
                    query = query.Where(cc => cc.Proveedor.id == idProveedor);

                // Grouped visually by supplier name, with each supplier's movements newest first.
                return new ResultadoOperacionGenerica<List<CtaCteProveedor>>("La cta cte de proveedores se ha obtenido correctamente",
                    query.OrderBy(o => o.Proveedor.razonSocial).ThenByDescending(o => o.fecha).ToList());
            }
            catch (Exception e)
            {
                return new ResultadoOperacionGenerica<List<CtaCteProveedor>>(true, "No se ha podido obtener la cta cte de proveedores.", e);
            }
        }

        /// <summary>
        /// Counts whole days since the customer's latest movement whose `saldo` was zero or in
        /// credit, that is, since the account last stood at no debt.
        /// </summary>
        public int ObtenerDiasSaldoDeudorCliente(int idCliente)
        {
            DateTime? fechaMaxima;
            using(var cn = GlobalEntities.Connection)
            {
                cn.Open();
                // This query has no void filter, so voided movements also count. `max` returns
                // null when no row matches.
                fechaMaxima = cn.Query<DateTime?>(@"select max(fecha) from ctacte where idcliente = @idCliente
                                                and saldo <= 0", new {idCliente}).FirstOrDefault();


                cn.Close();
            }

            // A last non-debt movement 10 days and 6 hours ago gives 10. A customer who never
            // reached a non-positive balance gives 0, the same as one settled today.
            if (fechaMaxima != null)
                return (int)DateTime.Now.Subtract(fechaMaxima.Value).TotalDays;

            return 0;
        }
        #endregion
    }
}
