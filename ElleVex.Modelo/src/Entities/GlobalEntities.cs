using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Data.SqlServerCe;
using System.Data.EntityClient;
using System.Data.Objects;
using BaseLibrary;
using Dapper;

namespace ElleVex.Entities
{
    /// <summary>
    /// The one model every screen and orchestrator shares, and the plain connections for the SQL
    /// run with Dapper. Both follow BaseUtil.ConnectionString: the local .sdf file (SQL Server
    /// Compact) or the SQL Server database.
    /// </summary>
    public static class GlobalEntities
    {
        private const string ProveedorCE = "System.Data.SqlServerCe.4.0";
        private const string ProveedorSQLServer = "System.Data.SqlClient";
        private const string Metadatos = "res://*/PuntoDeVentaModel.csdl|res://*/PuntoDeVentaModel.ssdl|res://*/PuntoDeVentaModel.msl";

        private static PuntoDeVentaEntities modelo;
        private static PuntoDeVentaEntities modeloSucursal;
        private static string cadenaSucursal;
        private static bool sucursales;
        private static IDbConnection conexionScript;
        private static IDbTransaction transaccionScript;

        private static bool EsCE
        {
            get { return string.IsNullOrEmpty(BaseUtil.SQLServer) && !BaseUtil.UsarSQLServerLocal; }
        }

        private static string Proveedor
        {
            get { return EsCE ? ProveedorCE : ProveedorSQLServer; }
        }

        /// <summary>
        /// True while a report runs its queries branch by branch: Modelo then answers with a
        /// model of the branch selected at that moment and leaves the user's own model alone.
        /// </summary>
        public static bool Sucursales
        {
            get { return sucursales; }
            set
            {
                sucursales = value;
                if (modeloSucursal != null)
                {
                    modeloSucursal.Dispose();
                    modeloSucursal = null;
                }
            }
        }

        public static PuntoDeVentaEntities Modelo
        {
            get
            {
                if (sucursales)
                {
                    string cadena = BaseUtil.ConnectionString;
                    if (modeloSucursal == null || cadenaSucursal != cadena)
                    {
                        if (modeloSucursal != null)
                            modeloSucursal.Dispose();
                        modeloSucursal = CrearModelo();
                        cadenaSucursal = cadena;
                    }
                    return modeloSucursal;
                }
                if (modelo == null)
                    modelo = CrearModelo();
                return modelo;
            }
        }

        private static PuntoDeVentaEntities CrearModelo()
        {
            var cadena = new EntityConnectionStringBuilder
            {
                Provider = Proveedor,
                ProviderConnectionString = BaseUtil.ConnectionString,
                Metadata = Metadatos
            };
            return new PuntoDeVentaEntities(cadena.ConnectionString);
        }

        /// <summary>
        /// A new, closed connection to the current database; the caller disposes it.
        /// </summary>
        public static IDbConnection Connection
        {
            get
            {
                if (EsCE)
                    return new SqlCeConnection(BaseUtil.ConnectionString);
                return new SqlConnection(BaseUtil.ConnectionString);
            }
        }

        public static int SaveChanges()
        {
            return Modelo.SaveChanges();
        }

        /// <summary>
        /// Drops the model, so the next use reads everything again from the database that
        /// BaseUtil.DataDirectory and the server settings point at now.
        /// </summary>
        public static void RefreshModel()
        {
            Close();
            modelo = CrearModelo();
        }

        public static void Close()
        {
            if (modelo != null)
            {
                modelo.Dispose();
                modelo = null;
            }
        }

        public static int Execute(IDbConnection connection, string sql, object param = null)
        {
            return connection.Execute(sql, param);
        }

        /// <summary>
        /// Forgets the unsaved changes of one entity: a new one leaves the model, a changed or
        /// deleted one takes the database values again.
        /// </summary>
        public static void DeshacerCambios(object entidad)
        {
            ObjectStateEntry entrada;
            if (entidad == null || !Modelo.ObjectStateManager.TryGetObjectStateEntry(entidad, out entrada))
                return;
            switch (entrada.State)
            {
                case EntityState.Added:
                    Modelo.Detach(entidad);
                    break;
                case EntityState.Modified:
                case EntityState.Deleted:
                    Modelo.Refresh(RefreshMode.StoreWins, entidad);
                    break;
            }
        }

        /// <summary>
        /// Opens a connection of its own to the SQL Server Compact file of the given connection
        /// string and starts a transaction, for the lines of an update script.
        /// </summary>
        public static void OpenConnectionTransaction(string connectionString)
        {
            DbConnection conexion = new SqlCeConnection(connectionString);
            conexion.Open();
            conexionScript = conexion;
            transaccionScript = conexion.BeginTransaction();
        }

        public static void ExecuteScriptCE(string sql)
        {
            if (string.IsNullOrWhiteSpace(sql))
                return;
            conexionScript.Execute(sql, null, transaccionScript);
        }

        public static void CommitAndCloseConnection()
        {
            transaccionScript.Commit();
            CerrarConexionScript();
        }

        public static void RollbackAndCloseConnection()
        {
            if (transaccionScript != null)
                transaccionScript.Rollback();
            CerrarConexionScript();
        }

        private static void CerrarConexionScript()
        {
            if (transaccionScript != null)
                transaccionScript.Dispose();
            if (conexionScript != null)
                conexionScript.Dispose();
            transaccionScript = null;
            conexionScript = null;
        }
    }
}
