/*
 * Reads the banks with Dapper over a connection from GlobalEntities.Connection, opened and
 * disposed on each call; the constructor takes the logged user from Global.Usuario.
 */
namespace ElleVex.Modelo
{
    using ElleVex.Entities;
    using ElleVex.Modelo.Entities;
    using Dapper;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;

    /// <summary>
    /// The banks that cheques are drawn on, read from the Banco table.
    /// </summary>
    public class OrquestadorBancos : OrquestadorBase
    {
        public OrquestadorBancos()
        {
            this.Usuario = Global.Usuario;
        }

        public IEnumerable<Banco> ObtenerBancos()
        {
            using (IDbConnection conn = GlobalEntities.Connection)
            {
                // ToList runs the query before the using block disposes the connection; banks come
                // sorted by name.
                return conn.Query<Banco>("SELECT id, nombre FROM Banco ORDER BY nombre").ToList();
            }
        }

        public Banco ObtenerBanco(int id)
        {
            using (IDbConnection conn = GlobalEntities.Connection)
            {
                // Returns null when no bank has that id.
                return conn.Query<Banco>("SELECT id, nombre FROM Banco WHERE id = @id", new { id }).FirstOrDefault();
            }
        }
    }
}
