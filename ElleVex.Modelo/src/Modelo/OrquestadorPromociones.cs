/*
 * Reads, deactivates and saves promotions stored in a PROMOCIONES table and five child tables, and
 * can create that schema. Three child tables hold conditions (categories, providers, products) and
 * two hold actions (price lists, discounts). Reading loads every child row and attaches each one
 * to its promotion in memory. Saving writes the parent row, then deletes and reinserts all of its
 * children inside one transaction. Each method opens the connection from GlobalEntities.Connection
 * and disposes it through using, and GuardarPromocion stamps the id of the user assigned in the
 * constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ElleVex.Entities;
using ElleVex.Modelo.Entities.ValueObjects;
using Dapper;
using System.Data.SqlClient;

namespace ElleVex.Modelo
{
    public class OrquestadorPromociones : OrquestadorBase
    {
        public OrquestadorPromociones()
        {
            // GuardarPromocion reads the id of the user assigned here, so saving throws if no user
            // is set.
            Usuario = Global.Usuario;
        }

        /// <summary>
        /// Dates filter the result only when both bounds are given; a single bound is ignored.
        /// soloActivas adds activo = 1, either on its own or joined with AND.
        /// </summary>
        public IEnumerable<PromocionVO> ObtenerPromociones(DateTime? fechaDesde = null, DateTime? fechaHasta = null, bool soloActivas = false)
        {
            List<PromocionVO> listaPromos;
            using (var db = GlobalEntities.Connection)
            {
                db.Open();
                var sql = "SELECT * FROM PROMOCIONES";
                if (fechaDesde != null && fechaHasta != null)
                {
                    // Keeps promotions whose validity covers the whole requested range. With
                    // bounds 10 and 20 of a month, a promotion valid from 1 to 31 qualifies, and
                    // one starting on 15 does not. Rows with a null fechaVigenciaHasta fail the
                    // comparison in SQL and are left out.
                    sql += " WHERE fechaVigenciaDesde <= @FechaDesde AND fechaVigenciaHasta >= @FechaHasta";
                }

                if (soloActivas)
                {
                    // Picks AND or WHERE depending on whether the date clause was appended, so the
                    // SQL is valid in both cases.
                    sql += (fechaDesde != null && fechaHasta != null) ? " AND activo = 1" : " WHERE activo = 1";
                }

                // Dapper maps columns to PromocionVO members by name, so the table's column names
                // must match the property names.
                listaPromos = db.Query<PromocionVO>(sql, new { FechaDesde = fechaDesde, FechaHasta = fechaHasta }).ToList();

                // Each child table is read in full, with no filter, and matched to promotions in
                // memory below. The cost therefore grows with all child rows, not just the rows of
                // the promotions returned.
                var listaPromoCat = db.Query<PromocionCategoriaVO>("SELECT * FROM PROMOCIONESCATEGORIAS").ToList();
                var listaPromoProv = db.Query<PromocionProveedorVO>("SELECT * FROM PROMOCIONESPROVEEDORES").ToList();
                var listaPromoProd = db.Query<PromocionProductoVO>("SELECT * FROM PROMOCIONESPRODUCTOS").ToList();
                var listaPromoLisPre = db.Query<PromocionListaPreciosVO>("SELECT * FROM PROMOCIONESLISTAPRECIOS").ToList();
                var listaPromoDesc = db.Query<PromocionDescuentoVO>("SELECT * FROM PROMOCIONESDESCUENTOS").ToList();

                foreach (var promo in listaPromos)
                {
                    // Each promotion gets new lists, so one without children ends up with empty
                    // lists, not null. Conditions are added in the order categories, providers,
                    // products; actions in the order price lists, then discounts.
                    List<CondicionPromo> listaCondiciones = new List<CondicionPromo>();
                    List<AccionPromo> listaAcciones = new List<AccionPromo>();

                    listaCondiciones.AddRange(listaPromoCat.Where(p => p.idPromocion == promo.id));
                    listaCondiciones.AddRange(listaPromoProv.Where(p => p.idPromocion == promo.id));
                    listaCondiciones.AddRange(listaPromoProd.Where(p => p.idPromocion == promo.id));

                    listaAcciones.AddRange(listaPromoLisPre.Where(p => p.idPromocion == promo.id));
                    listaAcciones.AddRange(listaPromoDesc.Where(p => p.idPromocion == promo.id));

                    promo.Condiciones = listaCondiciones;
                    promo.Acciones = listaAcciones;
                }

                db.Close();
            }
            // The returned VOs have Condiciones and Acciones filled from the child tables.
            return listaPromos;
        }

        public void InhabilitarPromocion(int idPromocion)
        {
            using (var db = GlobalEntities.Connection)
            {
                db.Open();
                // Soft delete: the row and its children stay in place, and ObtenerPromociones with
                // soloActivas leaves it out.
                db.Execute("UPDATE PROMOCIONES SET ACTIVO = 0 WHERE ID = @id", new { id = idPromocion });
                db.Close();
            }
        }

        /// <summary>
        /// Writes the parent row and replaces all of its children. The passed object receives its
        /// id, the audit fields and activo = true.
        /// </summary>
        public void GuardarPromocion(PromocionVO promo)
        {
            using (var db = GlobalEntities.Connection)
            {
                db.Open();

                // These values are written onto the caller's object before the SQL runs, so the
                // caller sees them afterwards. Forcing activo to true means saving a promotion
                // that was disabled makes it active again.
                promo.fechaUltimaModificacion = DateTime.Now;
                promo.idUsuarioUltimaModificacion = Usuario.id;
                promo.activo = true; // por las dudas

                // An id above zero updates the existing row; zero or a negative id inserts a new
                // one.
                if (promo.id > 0)
                {
                    // Each parameter comes from the promo property of the same name, including id
                    // in the WHERE clause.
                    db.Execute(@"UPDATE PROMOCIONES SET nombre = @nombre, activo = @activo, fechaVigenciaDesde = @fechaVigenciaDesde,
                                   fechaVigenciaHasta = @fechaVigenciaHasta, idUsuarioUltimaModificacion = @idUsuarioUltimaModificacion,
                                   fechaUltimaModificacion = @fechaUltimaModificacion, cantidadMinima = @cantidadMinima,
                                   cantidadMaxima = @cantidadMaxima, montoMinimo = @montoMinimo, montoMaximo = @montoMaximo
                                   WHERE id = @id", promo);
                }
                else
                {
                    // id is not listed because the column is IDENTITY and the database assigns it.
                    promo.id = db.Execute(@"INSERT INTO PROMOCIONES (nombre, activo, fechaVigenciaDesde, fechaVigenciaHasta,
                                                 idUsuarioUltimaModificacion, fechaUltimaModificacion, cantidadMinima,
                                                 cantidadMaxima, montoMinimo, montoMaximo) VALUES (@nombre, @activo, 
                                                 @fechaVigenciaDesde, @fechaVigenciaHasta, @idUsuarioUltimaModificacion, 
                                                 @fechaUltimaModificacion, @cantidadMinima, @cantidadMaxima, @montoMinimo, 
                                                 @montoMaximo)", promo);
                    // SELECT @@IDENTITY returns the last identity value generated on this
                    // connection. That value is the new PROMOCIONES id, which the child rows below
                    // refer to.
                    promo.id = db.Query<int>("SELECT @@IDENTITY").First();
                }

                // Child rows are replaced, not merged: everything under this id is deleted and
                // then inserted again from Condiciones and Acciones. These statements share one
                // transaction, so a failure partway through leaves the previous children in place.
                var tx = db.BeginTransaction();
                db.Execute("DELETE FROM PROMOCIONESCATEGORIAS WHERE idPromocion = @id", promo, tx);
                db.Execute("DELETE FROM PROMOCIONESPROVEEDORES WHERE idPromocion = @id", promo, tx);
                db.Execute("DELETE FROM PROMOCIONESPRODUCTOS WHERE idPromocion = @id", promo, tx);

                db.Execute("DELETE FROM PROMOCIONESLISTAPRECIOS WHERE idPromocion = @id", promo, tx);
                db.Execute("DELETE FROM PROMOCIONESDESCUENTOS WHERE idPromocion = @id", promo, tx);

                // A null Condiciones or Acciones throws here and the deletes are not committed. A
                // condition of any type other than the three handled is skipped without being
                // saved.
                foreach (var condicion in promo.Condiciones)
                {
                    // The parent id is set on each child object before its insert, so the children
                    // of a new promotion point to the id just read. The caller's objects are
                    // changed as a result.
                    condicion.idPromocion = promo.id;

                    // The runtime type picks the target table, and each INSERT binds the
                    // properties named in its parameter list.
                    if (condicion is PromocionCategoriaVO)
                    {
                        db.Execute(@"INSERT INTO PROMOCIONESCATEGORIAS (idPromocion, cantidadMinima, cantidadMaxima, montoMinimo, montoMaximo, idCategoria) VALUES (@idPromocion, @cantidadMinima, @cantidadMaxima, @montoMinimo, @montoMaximo, @idCategoria)", condicion, tx);
                    }
                    else if (condicion is PromocionProveedorVO)
                    {
                        db.Execute(@"INSERT INTO PROMOCIONESPROVEEDORES (idPromocion, cantidadMinima, cantidadMaxima, montoMinimo, montoMaximo, idProveedor) VALUES (@idPromocion, @cantidadMinima, @cantidadMaxima, @montoMinimo, @montoMaximo, @idProveedor)", condicion, tx);
                    }
                    else if (condicion is PromocionProductoVO)
                    {
                        db.Execute(@"INSERT INTO PROMOCIONESPRODUCTOS (idPromocion, cantidadMinima, cantidadMaxima, montoMinimo, montoMaximo, idProducto) VALUES (@idPromocion, @cantidadMinima, @cantidadMaxima, @montoMinimo, @montoMaximo, @idProducto)", condicion, tx);
                    }
                }

                // Actions of any type other than the two handled below are skipped and not saved.
                foreach (var accion in promo.Acciones)
                {
                    accion.idPromocion = promo.id;

                    if (accion is PromocionListaPreciosVO)
                    {
                        db.Execute(@"INSERT INTO PROMOCIONESLISTAPRECIOS (idPromocion, montoMinimo, montoMaximo, idListaPrecios) VALUES (@idPromocion, @montoMinimo, @montoMaximo, @idListaPrecios)", accion, tx);
                    }
                    else if (accion is PromocionDescuentoVO)
                    {
                        db.Execute(@"INSERT INTO PROMOCIONESDESCUENTOS (idPromocion, montoMinimo, montoMaximo, idProducto, cantidad, porcDtoProducto, dtoProducto, porcDtoGeneral, dtoGeneral) VALUES (@idPromocion, @montoMinimo, @montoMaximo, @idProducto, @cantidad, @porcDtoProducto, @dtoProducto, @porcDtoGeneral, @dtoGeneral)", accion, tx);
                    }
                }
                
                // The deletes and inserts become visible together at this point. The parent UPDATE
                // or INSERT above ran outside this transaction.
                tx.Commit();
                db.Close();
            }
        }

        /// <summary>
        /// Creates the six tables. The child tables link to PROMOCIONES only through idPromocion,
        /// with no foreign key or cascade declared, so the code in this class is what keeps child
        /// rows tied to their promotion.
        /// </summary>
        public void CrearTablas()
        {
            // The columns match the PromocionVO members the queries bind. decimal(10,2) holds
            // values up to 99999999.99, rounded to two decimals, and fechaVigenciaHasta is the
            // only date that may be null.
            OrquestadorDB.EjecutarScriptNoCatch(@"CREATE TABLE [PROMOCIONES](
                                                   [id] INT IDENTITY (1,1) NOT NULL,
                                                   [nombre] nvarchar(250) NOT NULL,
                                                   [activo] BIT NOT NULL,
                                                   [fechaVigenciaDesde] datetime NOT NULL,
                                                   [fechaVigenciaHasta] datetime NULL,
                                                   [cantidadMinima] decimal(10,2) NULL,
                                                   [cantidadMaxima] decimal(10,2) NULL,
                                                   [montoMinimo] decimal(10,2) NULL,
                                                   [montoMaximo] decimal(10,2) NULL,
                                                   [idUsuarioUltimaModificacion] int NOT NULL,
                                                   [fechaUltimaModificacion] datetime NOT NULL);", null, true);

            OrquestadorDB.EjecutarScriptNoCatch(@"CREATE TABLE [PROMOCIONESCATEGORIAS](
                                                   [id] INT IDENTITY (1,1) NOT NULL,
                                                   [idPromocion] INT NOT NULL,
                                                   [cantidadMinima] decimal(10,2) NULL,
                                                   [cantidadMaxima] decimal(10,2) NULL,
                                                   [montoMinimo] decimal(10,2) NULL,
                                                   [montoMaximo] decimal(10,2) NULL,
                                                   [idCategoria] int NOT NULL);", null, true);

            OrquestadorDB.EjecutarScriptNoCatch(@"CREATE TABLE [PROMOCIONESPROVEEDORES](
                                                   [id] INT IDENTITY (1,1) NOT NULL,
                                                   [idPromocion] INT NOT NULL,
                                                   [cantidadMinima] decimal(10,2) NULL,
                                                   [cantidadMaxima] decimal(10,2) NULL,
                                                   [montoMinimo] decimal(10,2) NULL,
                                                   [montoMaximo] decimal(10,2) NULL,
                                                   [idProveedor] int NOT NULL);", null, true);

            OrquestadorDB.EjecutarScriptNoCatch(@"CREATE TABLE [PROMOCIONESPRODUCTOS](
                                                   [id] INT IDENTITY (1,1) NOT NULL,
                                                   [idPromocion] INT NOT NULL,
                                                   [cantidadMinima] decimal(10,2) NULL,
                                                   [cantidadMaxima] decimal(10,2) NULL,
                                                   [montoMinimo] decimal(10,2) NULL,
                                                   [montoMaximo] decimal(10,2) NULL,
                                                   [idProducto] int NOT NULL);", null, true);

            OrquestadorDB.EjecutarScriptNoCatch(@"CREATE TABLE [PROMOCIONESLISTAPRECIOS](
                                                   [id] INT IDENTITY (1,1) NOT NULL,
                                                   [idPromocion] INT NOT NULL,
                                                   [montoMinimo] decimal(10,2) NULL,
                                                   [montoMaximo] decimal(10,2) NULL,
                                                   [idListaPrecios] int NOT NULL);", null, true);

            // Discounts have both percentage and amount columns for the product discount and the
            // general discount, all of them nullable; idProducto is required.
            OrquestadorDB.EjecutarScriptNoCatch(@"CREATE TABLE [PROMOCIONESDESCUENTOS](
                                                   [id] INT IDENTITY (1,1) NOT NULL,
                                                   [idPromocion] INT NOT NULL,
                                                   [montoMinimo] decimal(10,2) NULL,
                                                   [montoMaximo] decimal(10,2) NULL,
                                                   [idProducto] int NOT NULL,
                                                   [cantidad] decimal(10,2) NULL,
                                                   [porcDtoProducto] decimal(10,2) NULL,
                                                   [dtoProducto] decimal(10,2) NULL,
                                                   [porcDtoGeneral] decimal(10,2) NULL,
                                                   [dtoGeneral] decimal(10,2) NULL);", null, true);
        }
    }
}
