using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;

using BaseLibrary;
using ElleVex.Entities.ValueObjects;
using ElleVex.Entities;
using Dapper;

namespace ElleVex.Modelo
{
    /// <summary>
    /// Handles account (Cuenta) records through the shared GlobalEntities context: saving with a
    /// duplicate-name check, soft deletion, filtered listings, and a report of cash movements read
    /// with Dapper SQL. Every public method returns a result object and does not throw, so callers
    /// must check its error flag.
    /// </summary>
    public class OrquestadorCuentas : OrquestadorBase
    {
        /// <summary>
        /// Captures the current Global.Usuario once, when the object is built; EliminarCuenta later
        /// writes that user's id into the record it cancels.
        /// </summary>
        public OrquestadorCuentas()
        {
            Usuario = Global.Usuario;
        }

        /// <summary>
        /// Rejects a duplicate description, adds a new account to the context, and then commits.
        /// SaveChanges commits every pending change in the shared context, not only this account.
        /// An ApplicationException message is shown to the caller as is; any other failure gets a
        /// generic message.
        /// </summary>
        public ResultadoOperacion GuardarCuenta(Cuenta Cuenta)
        {
            try
            {
                // Calls the private Cuenta overload, which ignores case and surrounding spaces and
                // skips the record's own row when editing.
                if (ExisteCuenta(Cuenta))
                {
                    throw new ApplicationException("La cuenta ya existe.");
                }

                // Id 0 marks a new account. A nonzero Id is not added again, so its edits are
                // saved only if the context already tracks that entity.
                if (Cuenta.Id == 0)
                {
                    GlobalEntities.Modelo.AddToCuenta(Cuenta);
                }

                GlobalEntities.SaveChanges();

                var error = Sucursales.Habilitado;

                // Cuenta.Id is read after SaveChanges, so for a new account it holds the key
                // assigned on saving.
                return new ResultadoOperacion("La cuenta ha sido ingresada correctamente.", Cuenta.Id);
            }
            catch (ApplicationException excepcion)
            {
                return new ResultadoOperacion(true, excepcion.Message, excepcion);
            }
            catch (Exception excepcion)
            {
                return new ResultadoOperacion(true, "No se ha podido ingresar la cuenta.", excepcion);
            }
        }

        /// <summary>
        /// Compares the description exactly as given, with no trimming or upper-casing, and ignores
        /// cancelled accounts.
        /// </summary>
        public bool ExisteCuenta(string descripcion)
        {
            return GlobalEntities.Modelo.Cuenta.Where(c => c.Descripcion == descripcion && c.idUsuarioAnula == null).Any();
        }

        /// <summary>
        /// Soft delete: the row stays in place and idUsuarioAnula is set to the current user, which
        /// makes every listing below skip it. The change is saved only if this cuenta is tracked by
        /// GlobalEntities.
        /// </summary>
        public ResultadoOperacion EliminarCuenta(Cuenta cuenta)
        {
            try
            {
                cuenta.idUsuarioAnula = Usuario.id;
                GlobalEntities.SaveChanges();

                return new ResultadoOperacion("La cuenta ha sido eliminada correctamente.", cuenta.Id);
            }
            catch (ApplicationException excepcion)
            {
                return new ResultadoOperacion(true, excepcion.Message, excepcion);
            }
            catch (Exception excepcion)
            {
                return new ResultadoOperacion(true, "No se ha podido eliminar la cuenta.", excepcion);
            }
        }

        public ResultadoOperacionGenerica<List<Cuenta>> ListarCuentas()
        {
            try
            {
                // An account counts as active while idUsuarioAnula has no value. The results are
                // sorted by description.
                var cuentas = GlobalEntities.Modelo.Cuenta.Where(c => !c.idUsuarioAnula.HasValue).OrderBy(p => p.Descripcion).ToList();

                return new ResultadoOperacionGenerica<List<Cuenta>>("Las cuentas se han obtenido correctamente.", cuentas);
            }
            catch (Exception excepcion)
            {
                return new ResultadoOperacionGenerica<List<Cuenta>>(true, "No se han podido obtener las cuentas.", excepcion);
            }
        }

        public ResultadoOperacionGenerica<List<Cuenta>> ListarCuentasPorTipo(bool esIngreso)
        {
            try
            {
                // esIngreso chooses between income accounts and expense accounts.
                var cuentas = GlobalEntities.Modelo.Cuenta.Where(p => p.EsIngreso == esIngreso && !p.idUsuarioAnula.HasValue).OrderBy(p => p.Descripcion).ToList();

                return new ResultadoOperacionGenerica<List<Cuenta>>("Las cuentas se han obtenido correctamente.", cuentas);
            }
            catch (Exception excepcion)
            {
                return new ResultadoOperacionGenerica<List<Cuenta>>(true, "No se han podido obtener las cuentas.", excepcion);
            }
        }

        public ResultadoOperacionGenerica<List<Cuenta>> ListarCuentasPorTipoCajaVendedor(bool esIngreso)
        {
            try
            {
                // Adds the EsVisibleCajaVendedor flag to the type filter, so accounts hidden from
                // that cash desk are left out.
                var cuentas = GlobalEntities.Modelo.Cuenta.Where(p => p.EsIngreso == esIngreso && p.EsVisibleCajaVendedor && !p.idUsuarioAnula.HasValue).OrderBy(p => p.Descripcion).ToList();

                return new ResultadoOperacionGenerica<List<Cuenta>>("Las cuentas se han obtenido correctamente.", cuentas);
            }
            catch (Exception excepcion)
            {
                return new ResultadoOperacionGenerica<List<Cuenta>>(true, "No se han podido obtener las cuentas.", excepcion);
            }
        }

        /// <summary>
        /// Builds the list for a selector by wrapping the active accounts in two placeholder
        /// entries with the default Id 0. For example, 3 active accounts give 5 items: "(Todas las
        /// cuentas)" first, then the 3 sorted accounts, then "Otros ingresos/egresos".
        /// ObtenerMovimientos tells the placeholders apart by their Id and description.
        /// </summary>
        public ResultadoOperacionGenerica<List<Cuenta>> ListarCuentasCombo()
        {
            try
            {
                var cuentas = GlobalEntities.Modelo.Cuenta.Where(p => !p.idUsuarioAnula.HasValue).OrderBy(cuenta => cuenta.Descripcion).ToList();
                cuentas.Insert(0, new Cuenta
                {
                    Descripcion = "(Todas las cuentas)"
                });

                cuentas.Add(new Cuenta
                {
                    Descripcion = "Otros ingresos/egresos"
                });

                return new ResultadoOperacionGenerica<List<Cuenta>>("Las cuentas se han obtenido correctamente.", cuentas);
            }
            catch (Exception excepcion)
            {
                return new ResultadoOperacionGenerica<List<Cuenta>>(true, "No se han podido obtener las cuentas.", excepcion);
            }
        }

        private bool ExisteCuenta(Cuenta Cuenta)
        {
            // Both sides are trimmed and upper-cased, so " ventas" matches "VENTAS". For a new
            // account (Id 0), any active match counts. For an existing account, only matches with
            // a different Id count, so saving an account under its own name passes.
            var catPelg = from c in GlobalEntities.Modelo.Cuenta
                          where c.Descripcion.Trim().ToUpper() == Cuenta.Descripcion.Trim().ToUpper() &&
                          (Cuenta.Id == 0 || c.Id != Cuenta.Id) && c.idUsuarioAnula == null
                          select c;

            return catPelg.FirstOrDefault() != null;
        }

        /// <summary>
        /// Picks one of three SQL queries based on cuenta. Null or Id 0 lists the movements of all
        /// accounts, the "Otros ingresos/egresos" placeholder lists movements with no account, and
        /// any other account lists only its own movements.
        /// </summary>
        public ResultadoOperacionGenerica<List<MovimientoCuentaVO>> ObtenerMovimientos(DateTime? fechaDesde, DateTime? fechaHasta, Cuenta cuenta)
        {
            try
            {
                // fechaHasta goes through BaseUtil.DiaCompleto before the query. BETWEEN includes
                // both ends of the range. A null date reaches SQL as NULL, and BETWEEN against
                // NULL matches no rows.
                if (fechaHasta.HasValue)
                {
                    fechaHasta = BaseUtil.DiaCompleto(fechaHasta.Value);
                }

                var lstMovimientos = new List<MovimientoCuentaVO>();
                // The using block disposes of the connection even when a query throws; the
                // exception then goes to the catch block below.
                using (var dbCn = GlobalEntities.Connection)
                {
                    dbCn.Open();

                    if (cuenta != null)
                    {
                        // Matched by description in lower case, because the placeholder has Id 0
                        // just like "(Todas las cuentas)". A null Descripcion throws here and
                        // comes back as the error result.
                        if (cuenta.Descripcion.ToLower() == "otros ingresos/egresos")
                        {
                            // Takes cash rows with neither an account nor an invoice and type 1 or
                            // 2. Type 1 is labelled INGRESO and any other type EGRESO, and rows
                            // whose description starts with the excluded prefix are dropped.
                            lstMovimientos =
                                dbCn.Query<MovimientoCuentaVO>(@"SELECT CASE WHEN IDTIPOCAJA = 1 THEN 'INGRESO' ELSE 'EGRESO' END Tipo, 
                    fecha, descripcion, monto Importe, nombreUsuario, 'Otros ingresos/egresos' Cuenta
                    FROM CAJA
                    WHERE IDCUENTA IS NULL AND IDFACTURA IS NULL AND IDTIPOCAJA IN (1,2)
                    AND DESCRIPCION NOT LIKE 'APERTURA CAJA CHICA EMPLEADO%'
                    AND ANULADO = 0 AND FECHA BETWEEN @FechaDesde AND @FechaHasta
                    ORDER BY FECHA", new { FechaDesde = fechaDesde, FechaHasta = fechaHasta }).ToList();
                        }
                        else
                        {
                            // Here Tipo comes from the account's ESINGRESO flag. The inner join
                            // drops rows without an account. IdCuenta 0 (the "(Todas las cuentas)"
                            // placeholder) disables the account filter.
                            lstMovimientos =
                                dbCn.Query<MovimientoCuentaVO>(@"SELECT CASE WHEN ESINGRESO = 1 THEN 'INGRESO' ELSE 'EGRESO' END Tipo, 
                    fecha, CA.descripcion, monto Importe, nombreUsuario, CU.descripcion Cuenta
                    FROM CAJA CA
                    INNER JOIN CUENTA CU ON CU.ID = CA.IDCUENTA
                    WHERE (@IdCuenta = 0 OR CA.IDCUENTA = @IdCuenta) AND ANULADO = 0
                    AND CA.FECHA BETWEEN @FechaDesde AND @FechaHasta
                    ORDER BY FECHA", new { FechaDesde = fechaDesde, FechaHasta = fechaHasta, IdCuenta = cuenta.Id }).ToList();
                        }
                    }
                    else
                    {
                        // A null cuenta runs the same query with IdCuenta fixed at 0, so it
                        // returns every movement that has an account.
                        lstMovimientos =
                                dbCn.Query<MovimientoCuentaVO>(@"SELECT CASE WHEN ESINGRESO = 1 THEN 'INGRESO' ELSE 'EGRESO' END Tipo, 
                    fecha, CA.descripcion, monto Importe, nombreUsuario, CU.descripcion Cuenta
                    FROM CAJA CA
                    INNER JOIN CUENTA CU ON CU.ID = CA.IDCUENTA
                    WHERE (@IdCuenta = 0 OR CA.IDCUENTA = @IdCuenta) AND ANULADO = 0
                    AND CA.FECHA BETWEEN @FechaDesde AND @FechaHasta
                    ORDER BY FECHA", new { FechaDesde = fechaDesde, FechaHasta = fechaHasta, IdCuenta = 0 }).ToList();
                    }


                    dbCn.Close();
                }

                // The list can be empty when no rows match.
                return new ResultadoOperacionGenerica<List<MovimientoCuentaVO>>("El reporte de movimientos de cuenta se ha obtenido correctamente", lstMovimientos);
            }
            catch (Exception excepcion)
            {
                return new ResultadoOperacionGenerica<List<MovimientoCuentaVO>>(true, "No se ha podido obtener el reporte de movimientos de cuenta.", excepcion);
            }
        }
    }
}
