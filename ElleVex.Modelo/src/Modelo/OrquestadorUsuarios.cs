/*
 * Manages user accounts and their roles through the shared entity model in GlobalEntities. Most
 * methods report failures as ResultadoOperacion objects instead of throwing. Most queries treat a
 * user with a non-null fechaAnulado as removed; ObtenerUsuarioConAnulados and ObtenerAdmin with an
 * id do not filter on it. GuardarUsuario only checks the user limit and name uniqueness before
 * calling SaveChanges, so the caller must already have added or changed the Usuario in
 * GlobalEntities.Modelo. Password checks compare stored values by plain equality, either through
 * LINQ or through a Dapper query on GlobalEntities.Connection.
 */
using ElleVex.Entities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.Objects.DataClasses;
using System.Linq.Expressions;
using BaseLibrary;
using Dapper;



namespace ElleVex.Modelo
{
    public class OrquestadorUsuarios : OrquestadorBase
    {
        #region Métodos

        public void BorrarRolUsuario(Usuario u)
        {
            // With no roles, nothing is deleted and no save happens.
            if (u.Roles.Count > 0)
            {
                // Only the first UsuarioRol is passed to DeleteObject. Copying to a list allows
                // indexing the collection.
                GlobalEntities.Modelo.DeleteObject(u.Roles.ToList()[0]);
                u.Roles.Clear();
                GlobalEntities.SaveChanges();
            }



        }
        public int ObtenerCantidadDeUsuarios()
        {
            // Counts only active users, so annulled accounts do not count toward the limit checked
            // below.
            return GlobalEntities.Modelo.Usuario.Where(u => u.fechaAnulado == null).Count();
        }



        public ResultadoOperacion GuardarUsuario(Usuario u)
        {
            try
            {
                // The check is strictly greater than 50. With 50 active users stored, 50 > 50 is
                // false and the save proceeds; it is refused only from 51 on.
                if (ObtenerCantidadDeUsuarios() > 50)
                    throw new ApplicationException("No se pueden crear más de 50 usuarios. Por favor comuníquese con nosotros por usuarios adicionales.");

                // UsuarioExiste excludes the user's own id, so re-saving an existing user under
                // its own name is not reported as a duplicate.
                if (UsuarioExiste(u))
                    throw new ApplicationException("El usuario ya existe. Elija otro nombre de usuario.");

                // Saves every pending change in the shared context, not just u.
                GlobalEntities.SaveChanges();

                // u.id is read after SaveChanges, so it reflects the value the save produced.
                return new ResultadoOperacion("El usuario se ha guardado correctamente.", u.id);

            }
            catch (ApplicationException ex)
            {
                // Messages from the checks above reach the caller as written. Any other exception
                // gets the generic message below.
                return new ResultadoOperacion(true, ex.Message, ex);
            }
            catch (Exception ex)
            {
                return new ResultadoOperacion(true, "No se ha podido guardar el usuario.", ex);
            }
        }


        public bool UsuarioExiste(Usuario usuario)
        {
            // Names are compared after Trim and ToUpper, so " ana " and "ANA" clash. Only active
            // users with a different id count.
            return GlobalEntities.Modelo.Usuario.Where(u => u.nombreUsuario.Trim().ToUpper() == usuario.nombreUsuario.Trim().ToUpper() && u.fechaAnulado == null && u.id != usuario.id).FirstOrDefault() != null;


        }

        public ResultadoOperacionGenerica<List<Usuario>> ListarUsuarios()
        {
            try
            {
                List<Usuario> usuarios = GlobalEntities.Modelo.Usuario.Include("Roles").Where(u => u.fechaAnulado == null).ToList();

                return new ResultadoOperacionGenerica<List<Usuario>>("Los usuarios se han obtenido correctamente", usuarios);
            }
            catch (Exception ex)
            {
                return new ResultadoOperacionGenerica<List<Usuario>>(true, "No se ha podido obtener los usuarios.", ex);
            }
        }


        public ResultadoOperacionGenerica<List<Usuario>> ListarUsuariosCombo()
        {
            try
            {
                List<Usuario> usuarios = GlobalEntities.Modelo.Usuario.Include("Roles").Where(u => u.fechaAnulado == null).ToList();
                // A new, unattached Usuario with only nombre set goes first in the list as the
                // "all users" choice. Callers must not treat it as a stored user.
                usuarios.Insert(0, new Usuario() { nombre = "(Todos los usuarios)" });


                return new ResultadoOperacionGenerica<List<Usuario>>("Los usuarios se han obtenido correctamente", usuarios);
            }
            catch (Exception ex)
            {
                return new ResultadoOperacionGenerica<List<Usuario>>(true, "No se ha podido obtener los usuarios.", ex);
            }
        }


        public ResultadoOperacionGenerica<List<Rol>> ListarRoles(EntityCollection<UsuarioRol> rolesUsuario)
        {
            try
            {
                // Takes the highest role id the user holds. A user holding roles 2 and 4 gets
                // every Rol with id ≤ 4. An empty collection makes Max throw, which ends in the
                // error result.
                var maxRolUsuario = rolesUsuario.Max(r => r.Rol.id);
                List<Rol> roles = GlobalEntities.Modelo.Rol.Where(u => u.id <= maxRolUsuario).ToList();



                return new ResultadoOperacionGenerica<List<Rol>>("Los roles se han obtenido correctamente", roles);
            }
            catch (Exception ex)
            {
                return new ResultadoOperacionGenerica<List<Rol>>(true, "No se ha podido obtener los roles.", ex);
            }
        }
        public ResultadoOperacionGenerica<List<Rol>> ListarRoles()
        {
            try
            {

                // Returns every Rol with no filtering.
                List<Rol> roles = GlobalEntities.Modelo.Rol.Select(u => u).ToList();



                return new ResultadoOperacionGenerica<List<Rol>>("Los roles se han obtenido correctamente", roles);
            }
            catch (Exception ex)
            {
                return new ResultadoOperacionGenerica<List<Rol>>(true, "No se ha podido obtener los roles.", ex);
            }
        }


        public Usuario ObtenerAdmin(int? id = null)
        {

            // With an id, the user is returned whatever their roles or annulment state. Without
            // one, the first active user holding the Duenio role is returned, or null.
            if (id != null)
                return GlobalEntities.Modelo.Usuario.Include("Roles").Include("Roles.Rol").Where(u => u.id == id).FirstOrDefault();
            else
                return GlobalEntities.Modelo.Usuario.Include("Roles").Include("Roles.Rol").Where(u => u.Roles.Any(r => r.Rol.id == (int)RolesEnum.Duenio) && u.fechaAnulado == null).FirstOrDefault();
        }


        public Usuario ObtenerUsuarioCompleto(int id)
        {
            // Loads the user's UsuarioRol entries together with each Rol, so callers can read role
            // details without further queries.
            return GlobalEntities.Modelo.Usuario.Include("Roles").Include("Roles.Rol").Where(u => u.id == id && u.fechaAnulado == null).FirstOrDefault();
        }



        public Usuario ObtenerUsuario(string nombre)
        {
            // Exact match on nombreUsuario, unlike the trimmed, case-insensitive matching in
            // UsuarioExiste.
            return GlobalEntities.Modelo.Usuario.Where(u => u.nombreUsuario == nombre && u.fechaAnulado == null).FirstOrDefault();
        }



        public ResultadoOperacionGenerica<Usuario> ObtenerUsuario(int id)
        {
            try
            {
                Usuario usuario = GlobalEntities.Modelo.Usuario.Where(u => u.id == id && u.fechaAnulado == null).FirstOrDefault();
                return new ResultadoOperacionGenerica<Usuario>("El usuario se ha obtenido correctamente", usuario);
            }
            catch (Exception ex)
            {
                return new ResultadoOperacionGenerica<Usuario>(true, "No se ha podido obtener el usuario.", ex);
            }
        }


        public ResultadoOperacionGenerica<Usuario> ObtenerUsuarioConAnulados(int id)
        {
            try
            {
                Usuario usuario = GlobalEntities.Modelo.Usuario.Where(u => u.id == id).FirstOrDefault();
                return new ResultadoOperacionGenerica<Usuario>("El usuario se ha obtenido correctamente", usuario);
            }
            catch (Exception ex)
            {
                return new ResultadoOperacionGenerica<Usuario>(true, "No se ha podido obtener el usuario.", ex);
            }
        }


        public ResultadoOperacionGenerica<Usuario> ObtenerUsuarioAutenticado(Usuario user)
        {
            try
            {
                // The name match ignores case via ToLower but does not trim spaces. The password
                // is checked separately below.
                Usuario usuario = GlobalEntities.Modelo.Usuario.Include("Roles").Where(u => u.nombreUsuario.ToLower() == user.nombreUsuario.ToLower() && u.fechaAnulado == null).FirstOrDefault();

                // Unknown name and wrong password produce different messages. In both cases the
                // result carries no exception.
                if (usuario == null)
                    return new ResultadoOperacionGenerica<Usuario>(true, "Usuario no válido: " + user.nombreUsuario, null);
                else if (usuario.password != user.password)
                    return new ResultadoOperacionGenerica<Usuario>(true, "Password no válido - Usuario: " + user.nombreUsuario, null);
                else
                {

                    // Include("Roles") brings the UsuarioRol rows only. Loading each RolReference
                    // makes r.Rol usable by callers.
                    foreach (var r in usuario.Roles)
                        r.RolReference.Load();


                    return new ResultadoOperacionGenerica<Usuario>("El usuario se ha obtenido correctamente", usuario);
                }
            }
            catch (Exception ex)
            {
                return new ResultadoOperacionGenerica<Usuario>(true, "No se ha podido obtener el usuario " + user.nombreUsuario, ex);
            }
        }


        public ResultadoOperacion ValidarPasswordSupervisor(string password)
        {
            try
            {
                // No user name is given. Any active user holding a role with id 3 or above whose
                // password matches is accepted.
                Usuario usuario = GlobalEntities.Modelo.UsuarioRol
                .Where(ur => ur.Rol.id >= 3 && ur.Usuario.password == password && ur.Usuario.fechaAnulado == null)
                .Select(ur => ur.Usuario)
                .FirstOrDefault();

                if (usuario == null)
                    throw new ApplicationException("Contraseña no válida.");
                else
                    return new ResultadoOperacion("Usuario autenticado.");
            }
            catch (ApplicationException ex)
            {
                return new ResultadoOperacion(true, ex.Message, ex);
            }
            catch (Exception ex)
            {
                return new ResultadoOperacion(true, "No se ha podido validar la contraseña.", ex);
            }
        }



        /// <summary>
        /// Runs the same checks as GuardarUsuario, but lets the ApplicationException reach the
        /// caller instead of wrapping it in a result.
        /// </summary>
        public bool EsValidoUsario(Usuario usuario)
        {
            if (ObtenerCantidadDeUsuarios() > 50)
                throw new ApplicationException("No se pueden crear más de 50 usuarios. Por favor comuníquese con nosotros por usuarios adicionales.");

            if (UsuarioExiste(usuario))
                throw new ApplicationException("El usuario ya existe. Elija otro nombre de usuario.");

            return true;
        }

        /// <summary>
        /// Static, and bypasses the entity model with a raw SQL query. It is true when any active
        /// user linked to role id 5 has exactly this password.
        /// </summary>
        public static Boolean VerificarPasswordDuenio(string pass)
        {
            // The using block disposes the connection from GlobalEntities.Connection even if Open
            // or the query throws.
            using (var cnn = GlobalEntities.Connection)
            {
                cnn.Open();
                // The password is sent as the @pass parameter, not concatenated into the SQL.
                // Any() only tests whether a row came back.
                var value = cnn.Query(@"SELECT U.id FROM USUARIO U INNER JOIN USUARIOROL UR ON UR.idUsuario = U.id
                                    WHERE FECHAANULADO IS NULL AND PASSWORD = @pass AND UR.idRol = 5", new { pass }).Any();
                cnn.Close();
                return value;
            }
        }
        #endregion
    }
}
