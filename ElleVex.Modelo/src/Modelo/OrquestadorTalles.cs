/*
 * Manages talle records, which are sizes or, when Cache.Configuraciones.Pintureria is set, litre
 * presentations. Reads go through Cache, while writes change entities and commit them with
 * GlobalEntities.SaveChanges. After a commit, when Sucursales.Habilitado is set, an XML line per
 * affected record is built with Sucursales.GenerarXML and returned in
 * ResultadoOperacion.XmlSucursales. BorrarTalle marks a record as annulled by setting
 * idUsuarioAnula to the current user's id instead of removing it.
 */
namespace ElleVex.Modelo
{
    using BaseLibrary;
    using ElleVex.Entities;
    using ElleVex.Entities.ValueObjects;
    using System;
    using System.Collections.Generic;
    using System.Data.Objects;
    using System.Linq;
    using System.Text;

    public class OrquestadorTalles : OrquestadorBase
    {
        public OrquestadorTalles()
        {
            // The user is captured once here, so every annulment stamp made by this instance uses
            // the user that was current at construction.
            this.Usuario = Global.Usuario;
        }

        public ResultadoOperacion CrearTalle(Talle Talle)
        {
            try
            {
                // The check skips the talle's own id and ignores case, so saving talle 5 as "m"
                // passes when "M" is its own description, but a new talle (id 0) named "m" fails
                // if any stored talle is "M".
                if (this.ExisteTalle(Talle.id, Talle.descripcion))
                    throw new ApplicationException(this.GetTalleNombre() + " ya existe.");

                var nuevo = false;
                var xmlSucursales = new StringBuilder();
                // An id of 0 marks a new entity that must be added to the context; a nonzero id is
                // only committed by the SaveChanges below.
                if (Talle.id == 0)
                {
                    // Any talleSucId the caller already set is kept, so a record arriving with a
                    // branch identifier keeps it.
                    if (string.IsNullOrEmpty(Talle.talleSucId))
                        Talle.talleSucId = Guid.NewGuid().ToString();

                    GlobalEntities.Modelo.AddToTalle(Talle);
                    nuevo = true;
                }

                // The commit comes before the XML and the result are built, so both use the saved
                // record and its id.
                GlobalEntities.SaveChanges();

                // The nuevo flag decides whether the branch XML says Agregar or Modificar.
                if (Sucursales.Habilitado)
                    xmlSucursales.AppendLine(Sucursales.GenerarXML(Talle, nuevo ? AccionSucursales.Agregar : AccionSucursales.Modificar, true));

                return new ResultadoOperacion(this.GetTalleNombre() + " se ha ingresado correctamente.", Talle.id)
                {
                    Sid = Talle.descripcion,
                    XmlSucursales = xmlSucursales.ToString()
                };
            }
            catch (ApplicationException ex)
            {
                // An ApplicationException, such as the duplicate error above, passes its message
                // through, while any other exception gets a generic message.
                return new ResultadoOperacion(true, ex.Message, ex);
            }
            catch (Exception ex)
            {
                return new ResultadoOperacion(true, "No se ha podido ingresar " + GetTalleNombre().ToLower(), ex);
            }
        }

        private string GetTalleNombre()
        {
            return Cache.Configuraciones.Pintureria ? "La presentación en litros" : "El talle";
        }

        public bool ExisteTalle(string talleDescripcion)
        {
            // Both sides are lowercased, so "XL" matches a stored "xl".
            return Cache.GetTalles().Where(t => t.descripcion.ToLower() == talleDescripcion.ToLower()).Any();
        }

        public bool ExisteTalle(int id, string talleDescripcion)
        {
            return Cache.GetTalles().Where(t => t.id != id && t.descripcion.ToLower() == talleDescripcion.ToLower()).Any();
        }

        public bool PuedeBorrarTalle(int idTalle)
        {
            // The result is true only when the talle has no CategoriaTalle links and no
            // non-annulled product with a non-null stock uses it.
            return (
                !Cache.GetTalles().Where(t => t.id == idTalle).FirstOrDefault().CategoriaTalle.Any()
                && !Cache.GetProductos().Where(p => p.idTalle == idTalle && p.stock != null && p.idUsuarioAnula == null).Any()
              );
        }

        public ResultadoOperacion EliminarTalle(Talle Talle)
        {
            try
            {
                // Only the changes already pending in the shared context are committed; the
                // argument supplies just the id for the message.
                GlobalEntities.SaveChanges();
                return new ResultadoOperacion(this.GetTalleNombre() + " se ha eliminado correctamente.", Talle.id);
            }
            catch (ApplicationException ex)
            {
                return new ResultadoOperacion(true, ex.Message, ex);
            }
            catch (Exception ex)
            {
                return new ResultadoOperacion(true, "No se ha podido eliminar " + GetTalleNombre().ToLower(), ex);
            }
        }

        /// <summary>
        /// The talle is not added to the context, and its id stays 0, so passing it to
        /// CrearTalle(Talle) inserts it as new.
        /// </summary>
        public Talle CrearTalle(string nombre)
        {
            var talle = new Talle()
            {
                descripcion = nombre,
                talleSucId = Guid.NewGuid().ToString()
            };

            return talle;
        }

        public ResultadoOperacion BorrarTalle(int idTalle)
        {
            var xmlSucursales = new StringBuilder();

            var talle = this.ObtenerTalleById(idTalle);
            // The talle is annulled by stamping the user rather than being deleted from the store.
            talle.idUsuarioAnula = Usuario.id;

            GlobalEntities.SaveChanges();

            if (Sucursales.Habilitado)
                xmlSucursales.AppendLine(Sucursales.GenerarXML(talle, AccionSucursales.Eliminar, true));

            return new ResultadoOperacion(this.GetTalleNombre() + " se ha eliminado correctamente.", idTalle)
            {
                XmlSucursales = xmlSucursales.ToString()
            };
        }

        public void BorrarProductosPorTalleEliminado(int idTalle)
        {
            // Every product with this talle is stamped, including ones already annulled. The list
            // is materialized first, and each product is committed separately.
            var productos = Cache.GetProductos().Where(p => p.idTalle == idTalle).ToList();
            foreach (var p in productos)
            {
                p.idUsuarioAnula = Usuario.id;
                GlobalEntities.SaveChanges();
            }
        }

        public Talle ObtenerTalleById(int id)
        {
            return Cache.GetTalle(id);
        }

        public Talle ObtenerTalleBySucId(string talleSucId)
        {
            return Cache.GetTalles().Where(t => t.talleSucId == talleSucId).FirstOrDefault();
        }

        public Talle ObtenerTalleByDescripcion(string codigo)
        {
            if (string.IsNullOrEmpty(codigo))
                return null;

            // Only the argument is trimmed, and the comparison is case-sensitive, so " M " finds
            // "M" but not "m".
            return Cache.GetTalles().Where(t => t.descripcion == codigo.Trim()).FirstOrDefault();
        }

        public IEnumerable<TalleVO> ObtenerTalles()
        {
            IList<TalleVO> talles = new List<TalleVO>();

            // Talles are sorted by description and numbered from 1, so three talles get NroItem 1,
            // 2 and 3.
            var data = Cache.GetTalles().OrderBy(t => t.descripcion).ToList();
            var count = data.Count;
            for (var i = 0; i < count; i++)
            {
                talles.Add(Traducir(i + 1, data.ElementAt(i)));
            }

            return talles;
        }

        private string GetNombreTalle()
        {
            return Cache.Configuraciones.Pintureria ? "litros" : "talles";
        }

        public ResultadoOperacionGenerica<List<Talle>> ListarTallesCombo()
        {
            try
            {
                var talles = Cache.GetTalles().OrderBy(p => p.descripcion).ToList();
                talles.Insert(0, new ElleVex.Entities.Talle() { descripcion = "(Todos los " + GetNombreTalle() + ")" });

                return new ResultadoOperacionGenerica<List<Talle>>("Los " + GetNombreTalle() + " se han obtenido correctamente", talles);
            }
            catch (Exception ex)
            {
                return new ResultadoOperacionGenerica<List<Talle>>(true, "No se han podido obtener los " + GetNombreTalle() + ".", ex);
            }
        }

        public IEnumerable<Talle> ObtenerTodosTalles()
        {
            return Cache.GetTalles();
        }

        public ResultadoOperacion GuardarCambiosTalles(IList<TalleVO> talles)
        {
            var xmlSucursales = new StringBuilder();

            // The edits are applied directly to the cached instances, and the single SaveChanges
            // below commits them.
            var talllesCache = Cache.GetTalles();
            var tallesParaActaulizar = new List<Talle>();

            foreach (var c in talllesCache)
            {
                foreach (var t in talles)
                {
                    // Only a talle whose id matches and whose description differs ignoring case is
                    // updated, so changing only the case, such as "m" to "M", is neither saved nor
                    // sent to branches.
                    if (c.id == t.Id && c.descripcion.ToLower() != t.Descripcion.ToLower())
                    {
                        c.descripcion = t.Descripcion;
                        tallesParaActaulizar.Add(c);
                    }
                }
            }

            GlobalEntities.SaveChanges();

            if (Sucursales.Habilitado)
            {
                foreach (var c in tallesParaActaulizar)
                {
                    xmlSucursales.AppendLine(Sucursales.GenerarXML(c, AccionSucursales.Modificar, true));
                }
            }

            return new ResultadoOperacion("Los " + GetNombreTalle() + " se han guardado correctamente.")
            {
                Sid = string.Join(" ", tallesParaActaulizar.Select(t => t.descripcion)),
                XmlSucursales = xmlSucursales.ToString()
            };
        }

        public ResultadoOperacion ActualizarTalle(Talle talle)
        {
            // The caller must already have modified the talle; this method only commits and
            // reports it.
            GlobalEntities.SaveChanges();

            var xmlSucursales = new StringBuilder();
            if (Sucursales.Habilitado)
                xmlSucursales.AppendLine(Sucursales.GenerarXML(talle, AccionSucursales.Modificar, true));

            return new ResultadoOperacion("Los " + GetNombreTalle() + " se han guardado correctamente.")
            {
                Sid = talle.descripcion,
                XmlSucursales = xmlSucursales.ToString()
            };
        }

        public IEnumerable<Talle> ObtenerTallesByProductoColor(string colorId, int productoPadre)
        {
            // Distinct removes repeats, so a parent with two live variants in size M for the color
            // yields M once.
            return Cache.GetProductos()
                .Where(p => p.idProductoPadre == productoPadre && p.idUsuarioAnula == null && p.idColor == colorId)
                .Select(p => p.Talle).Distinct().AsEnumerable();
        }

        private TalleVO Traducir(int nroItem, Talle talle)
        {
            return new TalleVO
            {
                NroItem = nroItem,
                Id = talle.id,
                Descripcion = talle.descripcion,
                talleSucId = talle.talleSucId
            };
        }
    }
}
