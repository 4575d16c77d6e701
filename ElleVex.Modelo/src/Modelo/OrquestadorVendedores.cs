/*
 * Stores and queries salespeople and the login users linked to them, all through the shared
 * GlobalEntities context. Guardar adds or updates a salesperson and creates its user when needed.
 * The listing methods return only salespeople without a fechaAnulado date, optionally filtered by
 * text. EliminarVendedor sets that date instead of removing the row. Most public methods catch
 * exceptions and return them inside a ResultadoOperacion or ResultadoOperacionGenerica, but
 * GetByIdUsuario, ExisteUnSoloDuenio and ExisteVendedorConMismoNombre have no handler and can
 * throw.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BaseLibrary;
using ElleVex.Entities;
using ElleVex.Entities.ValueObjects;

namespace ElleVex.Modelo
{
    public class OrquestadorVendedores : OrquestadorBase
    {
        public OrquestadorVendedores()
        {
            Usuario = Global.Usuario;
        }

        public ResultadoOperacion Guardar(VendedorVO vendedorUsuario)
        {
            try
            {
                // An id of 0 marks a new salesperson. The first SaveChanges runs before idUsuario
                // is copied, so a user added on the line above already has its generated id when
                // the salesperson is linked to it.
                if (vendedorUsuario.Vendedor.id == 0)
                {
                    if (new OrquestadorUsuarios().EsValidoUsario(vendedorUsuario.Usuario)) GlobalEntities.Modelo.AddToUsuario(vendedorUsuario.Usuario);

                    GlobalEntities.SaveChanges();

                    vendedorUsuario.Vendedor.idUsuario = vendedorUsuario.Usuario.id;

                    GlobalEntities.Modelo.AddToVendedor(vendedorUsuario.Vendedor);
                    GlobalEntities.SaveChanges();
                    
                    return new ResultadoOperacion("El Vendedor ha sido guardado correctamente.", vendedorUsuario.Vendedor.id);
                }
                else
                {
                    // Editing relies on the entity already being tracked by the shared context, so
                    // saving pending changes is enough; only a user named for a salesperson who had
                    // none is added and linked, as for a new salesperson.
                    if (vendedorUsuario.Usuario.id == 0 && !string.IsNullOrEmpty(vendedorUsuario.Usuario.nombreUsuario) && new OrquestadorUsuarios().EsValidoUsario(vendedorUsuario.Usuario))
                    {
                        GlobalEntities.Modelo.AddToUsuario(vendedorUsuario.Usuario);
                        GlobalEntities.SaveChanges();
                        vendedorUsuario.Vendedor.idUsuario = vendedorUsuario.Usuario.id;
                    }
                    // This call saves edits to the salesperson, including an idUsuario that was
                    // just assigned.
                    GlobalEntities.SaveChanges();
                    return new ResultadoOperacion("El Dueño ha sido guardado correctamente.", vendedorUsuario.Vendedor.id);
                }
            }
            catch (Exception e)
            {
                // The exception is returned as a failed result with its message and is not
                // rethrown.
                return new ResultadoOperacion(true, e.Message, e);
            }
        }

        public Vendedor GetByIdUsuario(int idUsuario)
        {
            // Returns null when no salesperson has this user id. Annulled salespeople are included
            // because fechaAnulado is not checked here.
            return GlobalEntities.Modelo.Vendedor.Where(v => v.idUsuario == idUsuario).FirstOrDefault();
        }

        public ResultadoOperacionGenerica<List<Vendedor>> ObtenerVendedores(string filtro)
        {
            try
            {
                // A null or empty filtro applies no text filter. Otherwise a record matches when
                // filtro appears as a substring of either nombre or cuil.
                var resultado = GlobalEntities.Modelo.Vendedor.Where(p => p.fechaAnulado == null);

                if (!string.IsNullOrEmpty(filtro)) resultado = resultado.Where(p => p.nombre.Contains(filtro) || p.cuil.Contains(filtro));

                return new ResultadoOperacionGenerica<List<Vendedor>>("Los Vendedores se han obtenido correctamente", resultado.ToList());
            }
            catch (Exception e)
            {
                return new ResultadoOperacionGenerica<List<Vendedor>>(true, "No se han podido obtener los Vendedores.", e);
            }
        }

        public ResultadoOperacionGenerica<List<Vendedor>> ListarVendedoresCombo()
        {
            try
            {
                var resultado = ObtenerVendedores(string.Empty).Valores;
                // A blank Vendedor whose only value is a display name is placed at index 0, ahead
                // of the real records, to act as the combo's "all" choice.
                resultado.Insert(0, new Vendedor { nombre = "(Todos los vendedores)" });
                return new ResultadoOperacionGenerica<List<Vendedor>>("Los vendedores se han obtenido correctamente.", resultado);
            }
            catch (Exception e)
            {
                return new ResultadoOperacionGenerica<List<Vendedor>>(true, "No se han podido obtener los vendedores.", e);
            }      
        }

        public ResultadoOperacionGenerica<List<VendedorVO>> ObtenerVendedoresUSuarios(string filtro)
        {
            try
            {
                List<VendedorVO> lista = new List<VendedorVO>();
                VendedorVO vendedorUsuario = null;

                var resultado = GlobalEntities.Modelo.Vendedor.Include("Provincia").Where(p => p.fechaAnulado == null);
                if (!string.IsNullOrEmpty(filtro)) resultado = resultado.Where(p => p.nombre.Contains(filtro) || p.cuil.Contains(filtro));

                // Runs one user query per salesperson and loads Roles eagerly. If no user matches
                // idUsuario, u is null and the entry is still added.
                foreach (var v in resultado)
                {
                   var usuarios = GlobalEntities.Modelo.Usuario.Include("Roles").Where(x => x.id == v.idUsuario);
                    Usuario u = usuarios.Any() ? usuarios.First() : null;

                   vendedorUsuario = new VendedorVO(){Vendedor = v, Usuario=u};
                   lista.Add(vendedorUsuario);
                }

                return new ResultadoOperacionGenerica<List<VendedorVO>>("Los Vendedores se han obtenido correctamente", lista);
            }
            catch (Exception e)
            {
               return new ResultadoOperacionGenerica<List<VendedorVO>>(true, "No se han podido obtener los Vendedores.", e);

            }
        }

        public int ExisteUnSoloDuenio()
        {
            // GetHashCode on the enum yields its underlying int value, which is compared against
            // Rol.id.
            int rolDuenio = RolesEnum.Duenio.GetHashCode();
            var resultado = GlobalEntities.Modelo.UsuarioRol.Where(u => u.Usuario.fechaAnulado == null && u.Rol.id == rolDuenio);
            // Returns that user's id only when exactly one row exists for a non-annulled user
            // holding the owner role. Zero rows or several rows both give -1.
            if (resultado.Count() == 1) return resultado.FirstOrDefault().Usuario.id;
            else return -1;
        }

        public bool ExisteVendedorConMismoNombre(string nombre)
        {
            // The match is case-insensitive because both sides are upper-cased. Annulled
            // salespeople also count as existing.
            return GlobalEntities.Modelo.Vendedor.Where(v => v.nombre.ToUpper() == nombre.ToUpper()).Any();
        }

        public ResultadoOperacion EliminarVendedor(Vendedor p)
        {
            try
            {
                // This is a soft delete: the row stays in the table but disappears from the
                // listings, which exclude records with fechaAnulado set.
                p.fechaAnulado = DateTime.Now;
                GlobalEntities.SaveChanges();
                return new ResultadoOperacion("El Vendedor ha sido eliminado correctamente.", p.id);
            }
            catch (Exception e)
            {
                return new ResultadoOperacion(true, "No se ha podido eliminar el Vendedor.", e);
            }
        }
    }
}
