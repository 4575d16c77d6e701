/*
 * Keeps the PERCEPCIONES catalog and records perception amounts against sales invoices
 * (FACTURA_PERCEPCIONES) and purchase invoices (FACTURACOMPRA_PERCEPCIONES) through Dapper, over
 * connections taken from GlobalEntities.Connection. Each method opens its own connection and
 * closes it before returning, so no connection state is shared between calls. The catalog and
 * purchase tables are created on demand: when reading the catalog throws a DbException, the tables
 * and their index are created and the read is retried. The sales table is created only by
 * CrearTablasPercepcionesVentas, which also seeds an "Ing. Brutos" entry when none exists, and the
 * sales insert and queries depend on that table.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ElleVex.Modelo.Entities.ValueObjects;
using System.Data;
using Dapper;
using System.Data.Common;
using ElleVex.Entities;
using ElleVex.Entities.ValueObjects;
using BaseLibrary;

namespace ElleVex.Modelo
{
    public class OrquestadorPercepciones
    {
        /// <summary>
        /// Any DbException from the first read leads to the creation scripts, whatever its cause.
        /// An exception from those scripts or from the second read is not caught here and reaches
        /// the caller.
        /// </summary>
        public IEnumerable<PercepcionVO> ObtenerPercepciones()
        {
            try
            {
                return ObtenerPercepcionesInternal();
            }
            catch (DbException)
            {
                //no existe la tabla PERCEPCIONES
                OrquestadorDB.EjecutarScriptNoCatch(@"CREATE TABLE PERCEPCIONES(
                                                    [id] int IDENTITY (18,1) NOT NULL,
                                                    [nombre] nvarchar(250) NOT NULL,
                                                    [porcentaje] numeric(10,2) NULL);", null, true);

                // Each purchase row stores its own copy of the perception name and of the
                // provider's name and CUIT, so reports read these values from the row itself.
                OrquestadorDB.EjecutarScriptNoCatch(@"CREATE TABLE FACTURACOMPRA_PERCEPCIONES(
                                                [id] int IDENTITY (18,1) NOT NULL,
                                                [idFacturaCompra] int NOT NULL,
                                                [numero] nvarchar(50) NULL,
                                                [idPercepcion] int NOT NULL,
                                                [idProveedor] int NULL,
                                                [razonSocial] nvarchar(250) NULL,
                                                [cuit] nvarchar(50) NULL,
                                                [nombre] nvarchar(250) NOT NULL,
                                                [fecha] datetime NOT NULL,
                                                [monto] numeric(10,2) NOT NULL);", null, true);

                OrquestadorDB.EjecutarScriptNoCatch("CREATE INDEX [idxFacturaCompraPercepcion] ON [FACTURACOMPRA_PERCEPCIONES] ([idFacturaCompra] ASC)", null, true);

                return ObtenerPercepcionesInternal();
            }
        }

        /// <summary>
        /// The porcentaje argument is used only for the seeded "Ing. Brutos" entry. Calling
        /// ObtenerPercepciones here can also create the catalog and purchase tables as a side
        /// effect.
        /// </summary>
        public void CrearTablasPercepcionesVentas(decimal porcentaje)
        {
            OrquestadorDB.EjecutarScriptNoCatch(@"CREATE TABLE [Factura_Percepciones](
                                                   [id] INT IDENTITY (1,1) NOT NULL,
                                                   [idFactura] INT NOT NULL,
                                                   [idCliente] int NULL,
                                                   [razonSocial] nvarchar(250) NULL,
                                                   [cuit] nvarchar(50) NULL,
                                                   [numero] nvarchar(50) NULL,
                                                   [idPercepcion] int NOT NULL,
                                                   [fecha] datetime NOT NULL,
                                                   [monto] numeric(10,2) NOT NULL);", null, true);
            OrquestadorDB.EjecutarScriptNoCatch("CREATE INDEX [idxFacturaPercepcion] ON [Factura_Percepciones] ([idFactura] ASC)", null, true);

            // Stored names are lowercased before the comparison, so "ING. BRUTOS" counts as
            // present. Spaces and dots must still match exactly, unlike the looser matching used
            // when saving purchase perceptions.
            if (!ObtenerPercepciones().Where(p => p.nombre.ToLower() == "ing. brutos").Any())
            {
                AgregarPercepcion("Ing. Brutos", porcentaje);
            }
        }

        private IEnumerable<PercepcionVO> ObtenerPercepcionesInternal()
        {
            IEnumerable<PercepcionVO> percepciones;
            using (IDbConnection conn = GlobalEntities.Connection)
            {
                conn.Open();
                // Dapper's Query buffers its results by default, so the rows are fully read before
                // the connection is disposed.
                percepciones = conn.Query<PercepcionVO>(@"SELECT * FROM PERCEPCIONES ORDER BY NOMBRE");
                conn.Close();
            }
            return percepciones;
        }

        /// <summary>
        /// When porcentaje is null, the column is left out of the insert and takes the column's
        /// default, which is NULL in the table created above. The id comes from the identity
        /// column.
        /// </summary>
        public void AgregarPercepcion(string nombre, decimal? porcentaje = null)
        {
            using (IDbConnection conn = GlobalEntities.Connection)
            {
                conn.Open();

                if (porcentaje != null)
                {
                    GlobalEntities.Execute(conn, @"INSERT INTO PERCEPCIONES (NOMBRE, PORCENTAJE) VALUES (@nombre, @porcentaje)", new { nombre, porcentaje });
                }
                else
                {
                    GlobalEntities.Execute(conn, @"INSERT INTO PERCEPCIONES (NOMBRE) VALUES (@nombre)", new { nombre });
                }

                conn.Close();
            }
        }

        public void ModificarPercepcion(PercepcionVO percepcion)
        {
            using (IDbConnection conn = GlobalEntities.Connection)
            {
                conn.Open();

                // Only the name is updated, and any percentage on the object is ignored. Dapper
                // binds @nombre and @id from the object's properties.
                GlobalEntities.Execute(conn, @"UPDATE PERCEPCIONES SET NOMBRE = @nombre WHERE ID = @id", percepcion);

                conn.Close();
            }
        }

        /// <summary>
        /// Writes one row per entry in fvo.Percepciones, taking the key as the perception and the
        /// value as the amount. fac.idCliente.Value throws when the invoice has no client. Rows
        /// already inserted stay in place if a later insert fails, because no transaction is used.
        /// </summary>
        public void GuardarPercepcionesFactura(Factura fac, FacturaVO fvo)
        {
            using (IDbConnection conn = GlobalEntities.Connection)
            {
                conn.Open();

                foreach (var percepcion in fvo.Percepciones)
                {
                    GlobalEntities.Execute(conn, @"INSERT INTO FACTURA_PERCEPCIONES (IDFACTURA, IDPERCEPCION, MONTO, NUMERO, IDCLIENTE, RAZONSOCIAL, CUIT, FECHA) 
                                         VALUES (@idFactura, @idPercepcion, @monto, @numero, @idCliente, @razonSocial, @cuit, @fecha)",
                                 new
                                 {
                                     idFactura = fac.id,
                                     idPercepcion = percepcion.Key.id,
                                     monto = percepcion.Value,
                                     numero = fac.numero,
                                     idCliente = fac.idCliente.Value,
                                     razonSocial = fvo.Cliente.razonSocial,
                                     cuit = fvo.Cliente.cuit,
                                     fecha = fac.fecha
                                 });
                }

                conn.Close();
            }
        }

        /// <summary>
        /// Fills each item in place with the invoice's id, number and date and with the provider's
        /// data, so the caller's objects are changed. Without a provider, idProveedor becomes 0 and
        /// the name and CUIT become null. FechaCompra.Value throws when the purchase has no date.
        /// </summary>
        public void GuardarPercepcionesFactura(ElleVex.Entities.ValueObjects.FacturaCompraVO fc, IEnumerable<FacturaPercepcionVO> percepciones)
        {
            using (IDbConnection conn = GlobalEntities.Connection)
            {
                conn.Open();

                foreach (var percepcion in percepciones)
                {
                    percepcion.idFacturaCompra = fc.Id;
                    percepcion.numero = fc.NumeroFactura;
                    percepcion.idProveedor = fc.Proveedor != null ? fc.Proveedor.id : 0;
                    percepcion.razonSocial = fc.Proveedor != null ? fc.Proveedor.razonSocial : null;
                    percepcion.cuit = fc.Proveedor != null ? fc.Proveedor.cuit : null;
                    percepcion.fecha = fc.FechaCompra.Value;
                    // An item without an id is resolved by name. The first lookup uses the
                    // database's own string comparison; the second is a normalized match done in
                    // memory.
                    if (percepcion.idPercepcion == 0)
                    {
                        percepcion.idPercepcion = conn.Query<int>("SELECT ID FROM PERCEPCIONES WHERE NOMBRE = @nombre", percepcion).FirstOrDefault();

                        if (percepcion.idPercepcion == 0) //las busca sin importar mayusculas/minusculas
                        {
                            // Both names are lowercased and stripped of spaces and dots, so "Ing.
                            // Brutos" and "ING BRUTOS" both become "ingbrutos" and match. The
                            // whole catalog is loaded for each item that reaches this step.
                            PercepcionVO perc = conn.Query<PercepcionVO>("SELECT * FROM PERCEPCIONES").Where(p => p.nombre.ToLower()
                                                                            .Replace(" ", "").Replace(".", "") == percepcion.nombre.ToLower().Replace(" ", "").Replace(".", ""))
                                                                            .FirstOrDefault();
                            if (perc != null)
                            {
                                percepcion.idPercepcion = perc.id;
                            }
                        }
                    }

                    // An item whose perception is still unresolved is skipped without being saved
                    // or reported.
                    if (percepcion.idPercepcion > 0)
                    {
                        GlobalEntities.Execute(conn, @"INSERT INTO FACTURACOMPRA_PERCEPCIONES (IDFACTURACOMPRA, IDPERCEPCION, NOMBRE, MONTO, NUMERO, IDPROVEEDOR, RAZONSOCIAL, CUIT, FECHA) 
                                         VALUES (@idFacturaCompra, @idPercepcion, @nombre, @monto, @numero, @idProveedor, @razonSocial, @cuit, @fecha)", percepcion);
                    }
                }

                conn.Close();
            }
        }

        public IEnumerable<FacturaPercepcionVO> ObtenerPercepcionesFacturaVenta(int idfactura)
        {
            using (IDbConnection conn = GlobalEntities.Connection)
            {
                conn.Open();

                IEnumerable<FacturaPercepcionVO> asociadas = conn.Query<FacturaPercepcionVO>(@"SELECT * FROM FACTURA_PERCEPCIONES WHERE IDFACTURA = @idFactura", new { idFactura = idfactura });
                conn.Close();

                return asociadas;
            }
        }

        /// <summary>
        /// A null date is sent as SQL NULL, and BETWEEN with a NULL bound matches no rows, so both
        /// dates are needed for any result.
        /// </summary>
        public IEnumerable<FacturaPercepcionVO> ObtenerPercepcionesFacturasVenta(DateTime? fechaDesde, DateTime? fechaHasta)
        {
            if (fechaHasta != null)
            {
                fechaHasta = BaseUtil.DiaCompleto(fechaHasta.Value);
            }

            using (IDbConnection conn = GlobalEntities.Connection)
            {
                conn.Open();

                IEnumerable<FacturaPercepcionVO> percepciones = conn.Query<FacturaPercepcionVO>(@"SELECT * FROM FACTURA_PERCEPCIONES WHERE FECHA BETWEEN @fechaDesde AND @fechaHasta",
                    new { fechaDesde, fechaHasta });

                conn.Close();

                return percepciones;
            }
        }

        public IEnumerable<FacturaPercepcionVO> ObtenerPercepcionesFacturas(DateTime? fechaDesde, DateTime? fechaHasta, int? idProveedor = null)
        {
            if (fechaHasta != null)
            {
                fechaHasta = BaseUtil.DiaCompleto(fechaHasta.Value);
            }

            using (IDbConnection conn = GlobalEntities.Connection)
            {
                conn.Open();
                // The join excludes purchase invoices whose numeroFactura contains "anulada", and
                // the date filter uses the perception row's fecha.
                string script = @"SELECT * FROM FACTURACOMPRA_PERCEPCIONES FP 
                    INNER JOIN FACTURACOMPRA FC ON FC.ID = FP.idFacturaCompra 
                    WHERE FP.FECHA BETWEEN @fechaDesde AND @fechaHasta AND FC.numeroFactura NOT LIKE '%anulada%'";

                // The provider filter is added only for a positive id, so null or 0 returns
                // perceptions for all providers.
                if (idProveedor != null && idProveedor.Value > 0)
                {
                    script += " AND FP.idProveedor = @idProveedor";
                }

                IEnumerable<FacturaPercepcionVO> percepciones = conn.Query<FacturaPercepcionVO>(script,
                    new { fechaDesde, fechaHasta, idProveedor });

                conn.Close();

                return percepciones;
            }
        }

        /// <summary>
        /// Rows in the invoice perception tables that point to this id are left untouched.
        /// </summary>
        public void EliminarPercepcion(int id)
        {
            using (IDbConnection conn = GlobalEntities.Connection)
            {
                conn.Open();

                conn.Execute(@"DELETE FROM PERCEPCIONES WHERE ID=@id", new { id });

                conn.Close();
            }
        }
        
    }
}
