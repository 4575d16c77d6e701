/*
 * Creates, looks up, renames and annuls color records, which are primary colors or child colors
 * linked to a parent through idColorPadre. Reads go through Cache and writes go through
 * GlobalEntities. Each method that saves also calls Sucursales.GenerarXML when
 * Sucursales.Habilitado is set, and returns that XML in a ResultadoOperacion. Child codes are the
 * parent code plus a number, and random codes are retried until unused. ObtenerColores keeps the
 * colors it read in _coloresObtenidos, and after that ObtenerColorById, and so EliminarColor,
 * searches that list instead of the cache.
 */
using System;
using System.Text;
using System.Linq;
using System.Collections.Generic;
using BaseLibrary;
using ElleVex.Entities;
using System.Data.Objects.DataClasses;
using System.Transactions;
using ElleVex.Entities.ValueObjects;
namespace ElleVex.Modelo 
{
    public class OrquestadorColores : OrquestadorBase
    {
        #region Atributos

        /// <summary>
        /// Stays null until ObtenerColores runs. After that call, lookups by id use only this list,
        /// so a color created later is not found through it.
        /// </summary>
        private List<Color> _coloresObtenidos;

        #endregion



        #region Constructor

        public OrquestadorColores()
        {
            // The user is captured once, at construction, and its id is what EliminarColor and
            // EliminarProductosPorColorEliminado store as the annulling user.
            Usuario = Global.Usuario;
        }

        #endregion



        #region Metodos Publicos

        /// <summary>
        /// Metodo que crea un color.
        /// </summary>
        /// <param name="color"></param>
        /// <returns></returns>
        public ResultadoOperacion CrearColor(Color color)
        {
            StringBuilder sbXml = new StringBuilder();
            // A color without colSucId gets a new GUID string before the duplicate check, so a
            // rejected color still keeps the generated value.
            if (string.IsNullOrEmpty(color.colSucId))
            {
                color.colSucId = Guid.NewGuid().ToString();
            }

            // Duplicates are detected by id only, not by description, against the cached colors.
            if (ExisteColor(color.id))
            {
                throw new ApplicationException(string.Format("El color que intenta agregar ya existe: {0} {1}", color.id, color.descripcion));
            }

            GlobalEntities.Modelo.AddToColor(color);
            // The XML is built only after the save succeeds. A failed save throws before any XML
            // is produced.
            GlobalEntities.SaveChanges();

            // When Sucursales.Habilitado is false, XmlSucursales is an empty string.
            if (Sucursales.Habilitado)
            {
                sbXml.AppendLine(Sucursales.GenerarXML(color, AccionSucursales.Agregar, true));
            }

            return new ResultadoOperacion("El color se ha generado correctamente") { Sid = color.id, XmlSucursales = sbXml.ToString() };
        }
        /// <summary>
        /// Metodo que recibe el identificador del color principal y devuelve el identificador disponible.
        /// </summary>
        /// <param name="idColorPadre"></param>
        /// <returns></returns>
        public string ObtenerIdentificadorDisponibleByColor(string idColorPadre)
        {
            
            // A child is any cached color whose idColorPadre equals the given code exactly, with
            // case counting.
            var coloresSecundarios = Cache.GetColores().Where(c => c.idColorPadre == idColorPadre);

            string resultado;

            if (!coloresSecundarios.Any())
            {
                // With no children, the first code is the parent plus "0", so parent "B" gives
                // "B0".
                resultado = string.Format("{0}{1}", idColorPadre, 0);
            }
            else
            {
                // Drops the parent code and parses the rest as an integer. With parent "A" and
                // children "A0", "A3" and "A12", the maximum is 12, so the result is "A13". Any
                // child code whose remainder is not numeric makes int.Parse throw.
                var total = coloresSecundarios.Where(c => c.idColorPadre == idColorPadre).Select(c => c.id.Substring(idColorPadre.Length)).ToList().Select(i=> int.Parse(i)).Max();
                // Gaps are never reused. With children "B0" and "B2", the next code is "B3" even
                // though "B1" is free.
                resultado = string.Format("{0}{1}", idColorPadre, (total + 1));
            }
            return resultado;
        }

        public bool TieneProductosAsociados(string idColor)
        {
            // Annulled products are counted too, because this check does not filter on
            // idUsuarioAnula, unlike PuedeBorrarColor.
            return Cache.GetProductos().Where(c => c.idColor == idColor).Any();
        }

        /// <summary>
        /// Valida si un color es primario.
        /// </summary>
        /// <param name="idColor"></param>
        /// <returns></returns>
        public bool EsColorPrimario(string idColor)
        {
            // A color is primary when it exists and its idColorPadre is null or empty. An unknown
            // id gives false.
            return Cache.GetColores().Where(c => c.id == idColor && string.IsNullOrEmpty(c.idColorPadre)).Any();
        }

        /// <summary>
        /// Valida si un color ya existe.
        /// </summary>
        /// <param name="descripcionColorSecundario"></param>
        /// <param name="idColorPadre"></param>
        /// <returns></returns>
        public bool ExisteColor(string descripcionColorSecundario, string idColorPadre)
        {
            // The description must match exactly, with case counting, and only colors under the
            // same parent are compared.
            return Cache.GetColores().Where(c => c.idColorPadre == idColorPadre && c.descripcion == descripcionColorSecundario).Any();
        }

        /// <summary>
        /// Valida si un identificador de color ya fue asignado.
        /// </summary>
        /// <param name="idAsignado"></param>
        /// <returns></returns>
        public bool ExisteColor(string idAsignado)
        {
            return Cache.GetColores().Where(c => c.id == idAsignado).Any();
        }

        public bool ExisteColorById(string idColor)
        {
            return Cache.GetColor(idColor) != null;
        }

        public bool ExisteColorByDescripcion(string descripcion)
        {
            return Cache.GetColores().Where(c => c.descripcion == descripcion).Any();
        }

        public bool ExisteColorByIdAndDescripcion(string id, string descripcion)
        {
            // Colors with the given id are excluded, so a color being edited is not reported as
            // clashing with its own description.
            return Cache.GetColores().Where(c => c.id != id && c.descripcion == descripcion).Any();
        }


        /// <summary>
        /// Metodo que se encarga de anular un color.
        /// </summary>
        /// <returns></returns>
        public ResultadoOperacion EliminarColor(string idColor)
        {
            try
            {
                StringBuilder sbXml = new StringBuilder();
                // The color is annulled rather than removed, by setting idUsuarioAnula and saving.
                // An empty id yields a new, unattached Color, whose change is not saved.
                var color = ObtenerColorById(idColor);
                color.idUsuarioAnula = Usuario.id;
                GlobalEntities.SaveChanges();

                if (Sucursales.Habilitado)
                {
                    sbXml.AppendLine(Sucursales.GenerarXML(color, AccionSucursales.Eliminar, true));
                }

                return new ResultadoOperacion("El color se ha eliminado correctamente") { Sid = idColor, XmlSucursales = sbXml.ToString() };
            }
            catch (Exception ex)
            {
                // The thrown exception wraps ex.InnerException, not ex, so a failure with no inner
                // exception carries no cause.
                throw new Exception("No se ha podido eliminar el Color.", ex.InnerException);
            }
        }
        public void EliminarProductosPorColorEliminado(string idColor)
        {
            // The matching products are copied to a list before the loop changes them.
            var productosSinColorDisponible = Cache.GetProductos().Where(p => p.idColor == idColor).ToList();

            foreach (var item in productosSinColorDisponible)
            {
                item.idUsuarioAnula = Usuario.id;
                // Each product's annulment is saved separately. If one save fails, the products
                // before it stay annulled.
                GlobalEntities.SaveChanges();
            }
        }

        /// <summary>
        /// Metodo que obtiene todos los colores.
        /// </summary>
        /// <returns>Colores.</returns>
        public IEnumerable<ColorVO> ObtenerColores()
        {
            IList<ColorVO> colores = new List<ColorVO>();

            // This call fills the shared list that ObtenerColorById prefers over the cache from
            // now on.
            _coloresObtenidos = Cache.GetColores().OrderBy(c => c.descripcion).ToList();

            foreach (var color in _coloresObtenidos)
            {
                colores.Add(Traducir(color));
            }

            return colores.OrderBy(c => c.Descripcion).ThenBy(c => c.Descripcion).ToList();
        }

        /// <summary>
        /// Metodo que obtiene un color en base a su codigo.
        /// </summary>
        /// <param name="codigo"></param>
        /// <returns></returns>
        public Color ObtenerColorByCodigo(string codigo)
        {
            return Cache.GetColores().Where(c => c.id == codigo).FirstOrDefault();
        }


        /// <summary>
        /// Metodo que se encarga de obtener un color a traves de su descripcion.
        /// </summary>
        /// <param name="descripcion"></param>
        /// <returns></returns>
        public Color ObtenerColorByDescripcion(string descripcion)
        {
            if (string.IsNullOrEmpty(descripcion))
                return null;

            // The match ignores case, and the argument is trimmed but the stored description is
            // not. A search for " rojo " finds "ROJO", but a stored "Rojo " is not found.
            return Cache.GetColores().Where(c => c.descripcion.ToUpper() == descripcion.ToUpper().Trim()).FirstOrDefault();
        }

        public Color ObtenerColorBySucId(string colSucId)
        {
            return Cache.GetColores().Where(c => c.colSucId == colSucId).FirstOrDefault();
        }

        public IEnumerable<Color> ObtenerTodosColores()
        {
            return Cache.GetColores().OrderBy(c => c.descripcion);
        }


        /// <summary>
        /// Metodo que se encarga de guardar los cambios en el color.
        /// </summary>
        /// <param name="colores"></param>
        /// <returns></returns>
        public ResultadoOperacion GuardarCambiosColores(IList<ColorVO> colores)
        {
            StringBuilder sbXml = new StringBuilder();
            // Only child colors are renamed, matched by IdColor. Primary colors in the list are
            // ignored, and a description differing only in case still counts as a change.
            var coloresExistentes = Cache.GetColores();
            List<Color> coloresModificados = new List<Color>();

            foreach (var item in coloresExistentes)
            {
                if (!String.IsNullOrEmpty(item.idColorPadre))
                {
                    foreach (var nuevoColor in colores)
                    {
                        if (item.id == nuevoColor.IdColor)
                        {
                            if (item.descripcion != nuevoColor.Descripcion)
                            {
                                item.descripcion = nuevoColor.Descripcion;
                                coloresModificados.Add(item);
                            }
                        }
                    }
                }
            }

            // A single save commits every rename together.
            GlobalEntities.SaveChanges();

            if (Sucursales.Habilitado)
            {
                foreach (var item in coloresModificados)
                {
                    sbXml.AppendLine(Sucursales.GenerarXML(item, AccionSucursales.Modificar, true));
                }
            }

            // Sid lists the new descriptions separated by spaces, and is empty when nothing
            // changed.
            return new ResultadoOperacion("El color se ha generado correctamente") { Sid = String.Join(" ", coloresModificados.Select(c => c.descripcion)), XmlSucursales = sbXml.ToString() };
        }

        public bool PuedeBorrarColor(string idColor)
        {
            // A color can be deleted unless an active product, one with no idUsuarioAnula and a
            // non-null stock, still uses it.
            return !Cache.GetProductos().Where(p => p.idColor == idColor && p.stock != null && p.idUsuarioAnula == null).Any();
        }

        public ResultadoOperacion ActualizarColor(Color color)
        {
            // The save commits whatever changes are pending in the shared context. The color
            // argument is used only for the XML and for Sid, so the caller must already have
            // edited the tracked entity.
            GlobalEntities.SaveChanges();

            StringBuilder sbXml = new StringBuilder();

            if (Sucursales.Habilitado)
            {
                sbXml.AppendLine(Sucursales.GenerarXML(color, AccionSucursales.Modificar, true));
            }

            return new ResultadoOperacion("El color se ha generado correctamente") { Sid = color.id, XmlSucursales = sbXml.ToString() };
        }

        #endregion



        #region Metodos Privados

        /// <summary>
        /// Metodo que se encarga de traducir el color.
        /// </summary>
        /// <param name="color"></param>
        /// <returns></returns>
        private ColorVO Traducir(Color color)
        {
            return new ColorVO()
                {
                    IdColor = color.id,
                    IdColorPadre = color.idColorPadre,
                    Descripcion = color.descripcion,
                    colSucId = color.colSucId
                };
        }

        /// <summary>
        /// Metodo que obtiene un color en base a su identificador.
        /// </summary>
        /// <param name="idColor"></param>
        /// <returns></returns>
        private Color ObtenerColorById(string idColor)
        {
            // An empty or null id returns a new, unsaved Color rather than null.
            if (string.IsNullOrEmpty(idColor))
            {
                return new Color();
            }
            if (_coloresObtenidos != null)
            {
                // Once the list is filled, an id missing from it returns null, even if the cache
                // has that color.
                return _coloresObtenidos.Where(c => c.id == idColor).FirstOrDefault();
            }
            return Cache.GetColor(idColor);
        }


        /// <summary>
        /// Metodo que obtiene un codigo random para el identificador del color.
        /// </summary>
        /// <returns></returns>
        public string ObtenerCodigoColorRandom(int tamanio)
        {
            int i = 0;
            string sb = new string(GetRandomBufffer(tamanio));
            // Each code is checked with ExisteColorById, and generation repeats until a code is
            // unused.
            while (ExisteColorById(sb))
            {
                sb = new string(GetRandomBufffer(tamanio));

                i++;
                //incremento de 1 caracter
                if (i > 999)
                {
                    tamanio++;
                    i = 0;
                }
            }



            return sb;
        }

        private static char[] GetRandomBufffer(int tamaño)
        {
            Random m_rand = new Random();
            string letras =
                "ABCDEFGHIJKLMNOPQRSTUVWXYZ";

            // Each position is an uppercase letter A to Z chosen by the Random above. A size of 0
            // gives an empty array, and so an empty code.
            char[] l_buf = new char[tamaño];
            for (int i = 0; i < tamaño; i++)
            {
                l_buf[i] = (letras[m_rand.Next(letras.Length)]);
            }
            return l_buf;
        }




        #endregion
    }
}
