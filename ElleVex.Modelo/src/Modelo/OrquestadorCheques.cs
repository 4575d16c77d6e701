/*
 * Records, queries and updates bank cheques in a Cheque table through Dapper, opening a fresh
 * connection from GlobalEntities for each operation and closing it before returning. Public entry
 * points wrap the private insert, registration and list helpers in a try/catch: on a DbException
 * they run CrearTabla to create the table and then repeat the call once, so the first use against
 * a database without the table can still succeed. RegistrarChequeConsiderandoFactura links cheques
 * to an invoice's cheque payments, either reusing and marking an existing cheque or inserting a
 * new one, and both registration entry points go through it. The filtered searches build their SQL
 * by appending a condition only for each filter field that is set, while always supplying the full
 * parameter object.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using ElleVex.Entities;
using ElleVex.Entities.ValueObjects;
using ElleVex.Modelo.Entities;
using System.Data.Common;
using Dapper;

namespace ElleVex.Modelo
{
    /// <summary>
    /// Coordinates cheque persistence on top of OrquestadorBase; the Usuario assigned in the
    /// constructor supplies idUsuarioCreacion for the cheques this class inserts.
    /// </summary>
    public class OrquestadorCheques : OrquestadorBase
    {
        public OrquestadorCheques() : base()
        {
            Usuario = Global.Usuario;
        }

        #region Metodos Cheque

        /// <summary>
        /// Stamps the cheque with the current user's id and inserts it; the returned object is the
        /// same instance that was passed in.
        /// </summary>
        public Cheque AgregarCheque(Cheque cheque)
        {
            try
            {
                cheque.idUsuarioCreacion = Usuario.id;
                return AddCheque(cheque);
            }
            catch (DbException ex)
            {
                // A database error is treated as the Cheque table not existing yet; after creating
                // it the insert is tried once more, and an exception from that second attempt
                // reaches the caller.
                CrearTabla();
                return AddCheque(cheque);                                                      
            }
        }

        /// <summary>
        /// Registers the invoice's cheque payments as received cheques; the supplier is optional
        /// and the count of processed payments is discarded.
        /// </summary>
        public void RegistrarChequeRecibido(FacturaVO factura, Proveedor proveedor = null)
        {
            try
            {
                RegistrarChequeConsiderandoFactura(factura, true, proveedor);
            }
            catch (DbException ex)
            { 
                CrearTabla();
                RegistrarChequeConsiderandoFactura(factura, true, proveedor); 
            }
        }

        /// <summary>
        /// Registers the invoice's cheque payments as cheques issued to the supplier and returns
        /// how many cheque payments were processed, including existing cheques that were only
        /// marked collected.
        /// </summary>
        public int RegistrarChequeHaciaProveedor(FacturaVO factura, Proveedor proveedor)
        {
            try
            {
                return RegistrarChequeConsiderandoFactura(factura, false, proveedor);
            }
            catch (DbException ex)
            { 
                CrearTabla();
                return RegistrarChequeConsiderandoFactura(factura, false, proveedor);
            }
        }

        /// <summary>
        /// True when at least one payment has the cheque payment type; an empty list gives false.
        /// For an int-based enum GetHashCode yields the underlying value, which is what IdTipoPago
        /// is compared against.
        /// </summary>
        public bool TieneUnPagoConCheque(IList<PagoVO> pagos)
        {
            int tipoPagoCheque = TipoPagoEnum.Cheque.GetHashCode();

            return pagos.Where(p => p.IdTipoPago == tipoPagoCheque).Any();
        }


        /// <summary>
        /// With both flags false every cheque is returned; otherwise the flags are matched together
        /// as described on GetCheques.
        /// </summary>
        public IEnumerable<Cheque> ObtenerCheques(bool emitidos, bool recibidos)
        {
            try
            {
                  return GetCheques(emitidos, recibidos);
            }
            catch (DbException ex)
            {
                CrearTabla();
                return GetCheques(emitidos, recibidos);
            }
        }

        /// <summary>
        /// Received cheques not yet collected: only verCobrados is set in the filter, so no number,
        /// issuer, bank or date condition is added.
        /// </summary>
        public IEnumerable<Cheque> ObtenerChequesRecibidos()
        {
            var cheques = ObtenerChequesRecibidosByFiltros(new ChequeVO() { verCobrados = false });

            if (!cheques.Any())
                return new List<Cheque>();

            return cheques.ToList();
        }

        /// <summary>
        /// Issued cheques not yet collected, through the issued search with only verCobrados set to
        /// false.
        /// </summary>
        public List<Cheque> ObtenerChequesEmitidos()
        {
            var cheques = ObtenerChequesEmitidosByFiltros(new ChequeVO() { verCobrados = false });

            if (!cheques.Any())
                return new List<Cheque>();

            return cheques.ToList();
        }

        /// <summary>
        /// Busqueda de Cheques Recibidos con sus filtros
        /// </summary>
        /// <param name="filtro">Filtros para la busqueda</param>
        /// <returns>Lista de cheques</returns>
        public IEnumerable<Cheque> ObtenerChequesRecibidosByFiltros(ChequeVO filtro)
        {
            IEnumerable<Cheque> cheques;
            // Each call gets its own connection from GlobalEntities and disposes it at the end of
            // the using block.
            using (var db = GlobalEntities.Connection)
            {
                db.Open();
                string selectSql = @"SELECT c.*, p.razonSocial razonSocialProveedor, cli.razonSocial razonSocialCliente
                            FROM cheque c
                            LEFT JOIN proveedor p on p.id = c.idProveedor
                            LEFT JOIN cliente cli on cli.id = c.idCliente
                            WHERE recibido = 1 ";

                // An empty number adds no condition; when set it is matched as a substring because
                // the parameter below is wrapped in % on both sides, so a filter of 12 matches
                // both 1234 and 5120.
                if (!string.IsNullOrEmpty(filtro.numero))
                    selectSql += " AND c.numero LIKE @numero ";

                if (!string.IsNullOrEmpty(filtro.emisorEndosante))
                    selectSql += " AND c.emisorEndosante LIKE @emisorEndosante ";

                // A null or zero bank id means any bank.
                if (filtro.idBanco != null && filtro.idBanco != 0)
                    selectSql += " AND c.idBanco = @idBanco ";

                // A null verCobrados returns collected and uncollected cheques alike; true or
                // false keeps only that state.
                if (filtro.verCobrados != null)
                    selectSql += " AND c.cobrado = @verCobrados ";

                DateTime fechaHasta = DateTime.MinValue;

                // The range filter only applies when Desde is set; fechaFiltroHasta is then
                // expected to be set too, or the upper bound falls on the day of
                // DateTime.MinValue.
                if (filtro.fechaFiltroDesde != DateTime.MinValue)
                {
                    selectSql += " AND c.fechaEmision BETWEEN @fechaFiltroDesde AND @fechaFiltroHasta ";
                    // The upper bound is moved to the end of its day so cheques issued at any hour
                    // of the last day match. For example, a Hasta of 10 March 15:30 becomes 10
                    // March 23:59:59; an empty Hasta (DateTime.MaxValue) stays the last day.
                    fechaHasta = BaseLibrary.BaseUtil.DiaCompleto(filtro.fechaFiltroHasta);
                }

                // The whole parameter object is supplied even when a condition was not appended;
                // those values are simply not referenced by the SQL. The lower bound is cut to
                // midnight, so a Desde of 1 March 14:00 still includes cheques issued that
                // morning.
                cheques = db.Query<Cheque>(selectSql, new
                {
                    numero = "%" + filtro.numero + "%",
                    idBanco = filtro.idBanco,
                    verCobrados = filtro.verCobrados,
                    fechaFiltroDesde = filtro.fechaFiltroDesde.Date,
                    fechaFiltroHasta = fechaHasta,
                    emisorEndosante = "%" + filtro.emisorEndosante + "%"
                });
                // Dapper's Query buffers rows by default, so the result can still be enumerated
                // after the connection is closed.
                db.Close();
            }

            // An empty result is swapped for a new empty list, so the return value is never null.
            if (!cheques.Any())
                return new List<Cheque>();

            return cheques;

        }

        /// <summary>
        /// Busqueda de Cheques Emitidos con sus filtros
        /// </summary>
        /// <param name="filtro">Filtros para la busqueda</param>
        /// <returns>Lista de cheques</returns>
        public IEnumerable<Cheque> ObtenerChequesEmitidosByFiltros(ChequeVO filtro)
        {
            IEnumerable<Cheque> cheques;
            using (var db = GlobalEntities.Connection)
            {
                db.Open();
                // Same search as for received cheques but restricted to emitido = 1, and with no
                // emisorEndosante condition or parameter.
                string selectSql = @"SELECT c.*, p.razonSocial razonSocialProveedor, cli.razonSocial razonSocialCliente
                            FROM cheque c
                            LEFT JOIN proveedor p on p.id = c.idProveedor
                            LEFT JOIN cliente cli on cli.id = c.idCliente
                            WHERE emitido = 1 ";

                if (!string.IsNullOrEmpty(filtro.numero))
                    selectSql += " AND c.numero LIKE @numero ";

                if (filtro.idBanco != null && filtro.idBanco != 0)
                    selectSql += " AND c.idBanco = @idBanco ";

                if (filtro.verCobrados != null)
                    selectSql += " AND c.cobrado = @verCobrados ";

                if (filtro.fechaFiltroDesde != DateTime.MinValue)
                    selectSql += " AND c.fechaEmision BETWEEN @fechaFiltroDesde AND @fechaFiltroHasta ";

                DateTime fechaHasta = DateTime.MinValue;
                if (filtro.fechaFiltroDesde != DateTime.MinValue)
                {
                    selectSql += " AND c.fechaEmision BETWEEN @fechaFiltroDesde AND @fechaFiltroHasta ";
                    // The upper bound is stretched to the end of its day, as in the received
                    // search.
                    fechaHasta = BaseLibrary.BaseUtil.DiaCompleto(filtro.fechaFiltroHasta);
                }

                cheques = db.Query<Cheque>(selectSql, new
                {
                    numero = "%" + filtro.numero + "%",
                    idBanco = filtro.idBanco,
                    verCobrados = filtro.verCobrados,
                    fechaFiltroDesde = filtro.fechaFiltroDesde.Date,
                    fechaFiltroHasta = fechaHasta
                });
                db.Close();
            }

            if (!cheques.Any())
                return new List<Cheque>();

            return cheques;

        }

        /// <summary>
        /// Busqueda de Cheque por id o por numero de cheque
        /// </summary>
        /// <param name="id">id del cheque a buscar</param>
        /// <param name="numero">numero del cheque a buscar</param>
        /// <returns>retorna el cheque buscado</returns>
        public Cheque ObtenerCheque(int id, string numero)
        {
            // Matches either by id or by number and keeps the first row; passing null as numero
            // makes c.numero = NULL never true in SQL, so only the id can match. The Banco join
            // fills the bank name. Returns null when nothing matches, and also after a database
            // error has led to creating the table.
            try
            {
                using (var db = GlobalEntities.Connection)
                {
                    db.Open();
                    var cheque = db.Query<Cheque>(@"SELECT ban.nombre banco, c.*, p.razonSocial razonSocialProveedor, cli.razonSocial razonSocialCliente
                                                    FROM cheque c
                                                    LEFT JOIN proveedor p on p.id = c.idProveedor
                                                    LEFT JOIN cliente cli on cli.id = c.idCliente
                                                    LEFT JOIN Banco ban on ban.id = c.idBanco
                                                    WHERE C.ID = @id OR c.numero = @numero", new
                                                                                             {
                                                                                                 id = id,
                                                                                                 numero = numero
                                                                                             }).FirstOrDefault();
                    db.Close();
                    return cheque;
                }
            }
            catch (DbException ex)
            {
                CrearTabla();
                return null;
            }

        }

        /// <summary>
        /// Only the cobrado flag changes; an id with no matching row changes nothing.
        /// </summary>
        public void MarcarChequeCobrado(int id)
        {
            using (var db = GlobalEntities.Connection)
            {
                db.Open();
                GlobalEntities.Execute(db, @"UPDATE CHEQUE SET cobrado = 1
                                     WHERE id = @id", new { id = id });
                db.Close();
            }
        }

        /// <summary>
        /// Overwrites whatever supplier the cheque already had.
        /// </summary>
        public void AsignarProveedor(int id, int idProveedor)
        {
            using (var db = GlobalEntities.Connection)
            {
                db.Open();
                GlobalEntities.Execute(db, @"UPDATE CHEQUE SET idProveedor = @idProveedor
                                     WHERE id = @id", new { id = id, idProveedor = idProveedor });
                db.Close();
            }
        }

        #endregion

        /// <summary>
        /// Verificamos que existe un cheque con el número de cheque
        /// </summary>
        /// <param name="numeroCheque">numero de cheque</param>
        /// <returns>verdadero si existe, falso si no</returns>
        public bool ExisteChequeByNumero(string numeroCheque)
        {
            // Any row with exactly this number counts, whether issued or received; on a database
            // error the table is created and false is returned.
            try
            {
                using (var db = GlobalEntities.Connection)
                {
                    db.Open();
                    var cheques = db.Query<Cheque>("SELECT * FROM Cheque WHERE numero = @numeroCheque", new
                                                                                                   {
                                                                                                       numeroCheque = numeroCheque
                                                                                                   });
                    db.Close();
                    return cheques.Any();
                }
            }
            catch (DbException ex)
            {
                CrearTabla();
                return false;
            }

        }

        /// <summary>
        /// Obtiene una lista de cheques de acuerdo a 2 criterios, si es recibo y/o emitido
        /// </summary>
        /// <param name="emitidos">es boolean</param>
        /// <param name="recibidos">es boolean</param>
        /// <returns>la lista de cheques de acuerdo a los 2 criterios</returns>
        IEnumerable<Cheque> GetCheques(bool emitidos, bool recibidos)
        {
            IEnumerable<Cheque> cheques;
            using (var db = GlobalEntities.Connection)
            {
                db.Open();
                string select = @"SELECT c.*, p.razonSocial razonSocialProveedor, cli.razonSocial razonSocialCliente
                            FROM cheque c
                            LEFT JOIN proveedor p on p.id = c.idProveedor
                            LEFT JOIN cliente cli on cli.id = c.idCliente ";

                // The two flags are combined with AND, not OR: emitidos true with recibidos false
                // returns only rows with emitido = 1 and recibido = 0, both true returns only rows
                // with both flags set, and both false adds no WHERE so every cheque comes back.
                if (emitidos || recibidos)
                {
                    select += " WHERE emitido = @emitidos AND recibido = @recibidos";
                }

                cheques = db.Query<Cheque>(select, new { emitidos = emitidos, recibidos = recibidos });
                db.Close();
            }

            return cheques;
        }

        /// <summary>
        /// Creamos la tabla cheque
        /// </summary>
        void CrearTabla()
        {
            // Definition used when the table is created on demand; emitido, recibido, cobrado,
            // fechaEmision and idUsuarioCreacion are NOT NULL, so every insert must supply them,
            // and ids are generated by the database.
            string scripCachear = @"CREATE TABLE [Cheque](
                                                   [id] INT NOT NULL IDENTITY (443,1),
                                                   [numero] NVARCHAR(50),
                                                   [emisorEndosante] NVARCHAR(50),
                                                   [importe] DECIMAL(10,2),
                                                   [fechaEmision] DATETIME NOT NULL,
                                                   [fechaVencimiento] DATETIME,
                                                   [idBanco] INT,
                                                   [idFactura] INT,
                                                   [idFacturaCompra] INT,
                                                   [idCliente] INT,
                                                   [idProveedor] INT,
                                                   [emitido] BIT NOT NULL,
                                                   [recibido] BIT NOT NULL,
                                                   [cobrado] BIT NOT NULL,                                                 
                                                   [fechaCobro] DATETIME,
                                                   [fecha] DATETIME,
                                                   [idUsuarioCreacion] INT NOT NULL);";

            OrquestadorDB.EjecutarScriptNoCatch(scripCachear, null, true);
        }

        /// <summary>
        /// Insertamos un cheque en la base de datos
        /// </summary>
        /// <param name="cheque">cheque a insertar</param>
        /// <returns>el cheque</returns>
        Cheque AddCheque(Cheque cheque)
        {
            using (var db = GlobalEntities.Connection)
            {
                db.Open();

                // Parameters are bound by name from the cheque's properties; the fecha column is
                // not part of the insert list.
                db.Execute(@"INSERT INTO Cheque (numero, emisorEndosante, importe , fechaEmision, fechaVencimiento , 
                                                                        idBanco, idFactura, idFacturaCompra, idCliente, idProveedor, emitido, recibido,cobrado, 
                                                                        fechaCobro ,idUsuarioCreacion)
                                                               VALUES  (@numero, @emisorEndosante, @importe , @fechaEmision, @fechaVencimiento , 
                                                                        @idBanco, @idFactura, @idFacturaCompra, @idCliente, @idProveedor, @emitido, @recibido ,@cobrado, 
                                                                        @fechaCobro , @idUsuarioCreacion)", cheque);
                db.Close();
            }

            // The generated id is not read back, so cheque.id keeps whatever value it had before
            // the insert.
            return cheque;
        }

        /// <summary>
        /// Registramos el cheque considerando la factura
        /// </summary>
        /// <param name="factura">factura</param>
        /// <param name="esRecibido">esRecibido</param>
        /// <param name="proveedor">proveedor</param>
        /// <returns></returns>
        int RegistrarChequeConsiderandoFactura(FacturaVO factura, bool esRecibido, Proveedor proveedor)
        {
            // Only payments of the cheque type are processed; other payment types on the invoice
            // are ignored, and an invoice with no cheque payments returns 0.
            int tipoPagoCheque = TipoPagoEnum.Cheque.GetHashCode();
            var pagoCheques = factura.Pagos.Where(p => p.IdTipoPago == tipoPagoCheque);

            int cantCheques = 0;
            foreach (var pago in pagoCheques)
            {
                Cheque chequeNuevo = null;

                // si tiene cheque es uno existente, lo marco cobrado
                if (pago.IdCheque != null)
                {
                    // The referenced cheque must exist: ObtenerCheque returns null when no row has
                    // this id, and the next line reads its id.
                    chequeNuevo = ObtenerCheque(pago.IdCheque.Value, null);
                    MarcarChequeCobrado(chequeNuevo.id);

                    // The cheque is reassigned only when a supplier is given, so a received
                    // payment without one leaves the stored supplier untouched.
                    if (proveedor != null)
                        AsignarProveedor(chequeNuevo.id, proveedor.id);
                }
                else //de no tener, creo uno nuevo y lo inserto
                {
                    // FechaEmision and FechaVencimiento must be set on the payment, since reading
                    // Value on an empty nullable throws InvalidOperationException. recibido and
                    // emitido are always opposite, the invoice id goes to idFactura, and the
                    // client comes from the invoice.
                    chequeNuevo = new Cheque
                                      {
                                          numero = pago.NumeroComprobante,
                                          emisorEndosante = pago.EmisorEndosante,
                                          fechaEmision = pago.FechaEmision.Value,
                                          fechaVencimiento = pago.FechaVencimiento.Value,
                                          importe = pago.Importe,
                                          idFactura = factura.id,
                                          idCliente = factura.idCliente,
                                          idProveedor = proveedor == null ? (int?) null : proveedor.id,
                                          idBanco = pago.IdBanco,
                                          recibido = esRecibido,
                                          emitido = !esRecibido,
                                          idUsuarioCreacion = Usuario.id
                                      };
                    AddCheque(chequeNuevo);
                }
                // Counts reused and newly inserted cheques alike.
                cantCheques++;
            }
            return cantCheques;
        }

    }
}
