using System;
using System.Text;
using System.Linq;
using System.Collections.Generic;
using BaseLibrary;
using ElleVex.Entities;
using System.Data.Objects;
using System.Data.Objects.DataClasses;
using System.Data;
using System.Transactions;
using ElleVex.Entities.ValueObjects;


namespace ElleVex.Modelo
{

    /// <summary>
    /// Creates, renames, deletes and lists materials, and builds branch XML for each change when
    /// branch sync is enabled.
    /// </summary>
    public class OrquestadorMateriales : OrquestadorBase
    {

        #region Metodos Publicos

        /// <summary>
        /// Metodo que se encarga de generar un material.
        /// </summary>
        /// <param name="material"></param>
        /// <returns></returns>
        public ResultadoOperacion CrearMaterial(Material material)
        {
            try
            {
                // The duplicate check runs before everything else and ignores case. It also
                // applies when saving an existing material (id not 0), but the material itself is
                // not counted.
                var idMaterial = material.id;
                var descripcion = material.descripcion.ToLower();
                if (GlobalEntities.Modelo.Material.Where(t => t.id != idMaterial && t.descripcion.ToLower() == descripcion).Any())
                {
                    throw new ApplicationException("El Material ya existe.");
                }
                var esAlta = false;
                StringBuilder sbXml = new StringBuilder();
                // An id of 0 marks a new entity, which is added to the context. Any other id is
                // assumed to be already tracked, and is simply saved and reported to the branches
                // as a modification.
                if (material.id == 0)
                {
                    // A branch id that is already set is kept, so materials received from a branch
                    // keep the same id everywhere.
                    if (string.IsNullOrEmpty(material.matSucId))
                    {
                        material.matSucId = Guid.NewGuid().ToString();
                    }
                    ElleVex.Entities.GlobalEntities.Modelo.AddToMaterial(material);
                    esAlta = true;
                }
                GlobalEntities.SaveChanges();

                if (Sucursales.Habilitado)
                {
                    sbXml.AppendLine(Sucursales.GenerarXML(material, esAlta ? AccionSucursales.Agregar : AccionSucursales.Modificar, true));
                }

                return new ResultadoOperacion("El Material ha sido ingresada correctamente.", material.id) { XmlSucursales = sbXml.ToString() };
            }
            catch (ApplicationException ex)
            {
                return new ResultadoOperacion(true, ex.Message, ex);
            }
            catch (Exception ex)
            {
                return new ResultadoOperacion(true, "No se ha podido ingresar El Material.", ex);
            }
        }

        /// <summary>
        /// Metodo que valida si un material ya existe.
        /// </summary>
        /// <param name="MaterialDescripcion">Descripcion que se valida contra los materiales existentes.</param>
        /// <returns></returns>
        public bool ExisteMaterial(string MaterialDescripcion)
        {
            // The comparison is case-insensitive, so "Cuero" and "cuero" count as the same
            // material.
            return GlobalEntities.Modelo.Material.Where(t => t.descripcion.ToLower() == MaterialDescripcion.ToLower()).Any();
        }

        public bool PuedeBorrarMaterial(int idMaterial)
        {
            // Any product blocks deletion, including annulled ones. This is stricter than the rule
            // for colours.
            return !Cache.GetProductos().Where(p => p.idMaterial == idMaterial).Any();
        }

        /// <summary>
        /// Metodo que se encarga de eliminar un material.
        /// </summary>
        /// <param name="Material"></param>
        /// <returns></returns>
        public ResultadoOperacion EliminarMaterial(Material Material)
        {
            try
            {
                // Only saves the pending changes. The caller must already have removed or changed
                // the entity in the context. No branch XML is produced.
                GlobalEntities.SaveChanges();
                return new ResultadoOperacion("El Material ha sido eliminada correctamente.", Material.id);
            }
            catch (ApplicationException ex)
            {
                return new ResultadoOperacion(true, ex.Message, ex);
            }
            catch (Exception ex)
            {
                return new ResultadoOperacion(true, "No se ha podido eliminar El Material.", ex);
            }

        }

        /// <summary>
        /// Metodo que se encarga de obtener un material nuevo con la descripcion indicada.
        /// </summary>
        /// <returns></returns>
        public Material CrearMaterial(string nombre)
        {
            // The material is not added to the context. It has id 0, so CrearMaterial(Material)
            // treats it as new.
            return new Material()
            {
                descripcion = nombre
            };
        }

        public ResultadoOperacion BorrarMaterial(int idMaterial)
        {
            StringBuilder sbXml = new StringBuilder();
            var material = ObtenerMaterialById(idMaterial);
            // This is a hard delete, unlike colours, which are annulled. The entity is still in
            // memory afterwards and is used to build the Eliminar XML.
            GlobalEntities.Modelo.DeleteObject(material);
            GlobalEntities.SaveChanges();

            if (Sucursales.Habilitado)
            {
                sbXml.AppendLine(Sucursales.GenerarXML(material, AccionSucursales.Eliminar, true));
            }

            return new ResultadoOperacion("El material se ha eliminado correctamente.", idMaterial)
            {
                XmlSucursales = sbXml.ToString()
            };
        }

        /// <summary>
        /// Metodo que se encarga de obtener el material por id.
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public Material ObtenerMaterialById(int id)
        {
            return GlobalEntities.Modelo.Material.Where(t => t.id == id).FirstOrDefault();
        }

        public Material ObtenerMaterialByDescripcion(string descripcion)
        {
            return GlobalEntities.Modelo.Material.Where(t => t.descripcion == descripcion).FirstOrDefault();
        }

        public Material ObtenerMaterialBySucId(string matSucId)
        {
            return GlobalEntities.Modelo.Material.Where(t => t.matSucId == matSucId).FirstOrDefault();
        }
        /// <summary>
        /// Metodo que se encarga de obtener todos los materiales.
        /// </summary>
        /// <returns></returns>
        public IEnumerable<MaterialVO> ObtenerMateriales()
        {
            IList<MaterialVO> materiales = new List<MaterialVO>();

            // The rows are loaded first and then sorted in memory, so the order follows .NET
            // string comparison rather than the database collation.
            var materials = GlobalEntities.Modelo.Material.ToList().OrderBy(t => t.descripcion).ToList();
            var max = materials.Count;

            for (int i = 0; i < max; i++)
            {
                // NroItem is a 1-based row number in description order. For example, three
                // materials get 1, 2 and 3. It is not the database id.
                materiales.Add(Traducir(i + 1, materials.ElementAt(i)));
            }
            return materiales;
        }
        /// <summary>
        /// Metodo que se encarga de obtener todos los materiales.
        /// </summary>
        /// <returns></returns>
        public List<Material> ObtenerTodosMateriales()
        {
            return GlobalEntities.Modelo.Material.ToList();
        }

        /// <summary>
        /// Metodo que se encarga de guardar los cambios realizados en la grilla de Materiales.
        /// </summary>
        /// <param name="Materials">Materiales que se han modificado, pueden ser nuevos y/o editados.</param>
        /// <returns></returns>
        public ResultadoOperacion GuardarCambiosMateriales(IList<MaterialVO> Materials)
        {
            StringBuilder sbXml = new StringBuilder();
            var MaterialOrigin = GlobalEntities.Modelo.Material;
            List<Material> materialesModificados = new List<Material>();

            // Looks at every material in the database and matches each one to an incoming row by
            // id. Rows whose id does not exist, including new ones with id 0, are ignored here.
            foreach (var item in MaterialOrigin)
            {
                foreach (var itemMaterials in Materials)
                {
                    if (item.id == itemMaterials.Id)
                    {
                        // Case-insensitive, so a change in letter case alone is not saved or sent
                        // to the branches. No duplicate check is made against other materials.
                        if (item.descripcion.ToLower() != itemMaterials.Descripcion.ToLower())
                        {
                            item.descripcion = itemMaterials.Descripcion;
                            materialesModificados.Add(item);
                        }
                    }
                }
            }

            // One save covers every rename. The XML is built only after it succeeds.
            GlobalEntities.SaveChanges();

            if (Sucursales.Habilitado)
            {
                foreach (var item in materialesModificados)
                {
                    sbXml.AppendLine(Sucursales.GenerarXML(item, AccionSucursales.Modificar, true));
                }
            }

            return new ResultadoOperacion("Los materiales se han guardado correctamente.")
            {
                XmlSucursales = sbXml.ToString()
            };
        }

        #endregion



        #region Metodos Privados

        /// <summary>
        /// Metodo que se encarga de traducir la informacion de la entidad Material a MaterialVo.
        /// </summary>
        /// <param name="nroItem"></param>
        /// <param name="material"></param>
        /// <returns></returns>
        private MaterialVO Traducir(int nroItem, Material material)
        {
            return new MaterialVO()
            {
                NroItem = nroItem,
                Id = material.id,
                Descripcion = material.descripcion,
                EsModificable = material.esModificable,
                matSucId = material.matSucId
            };
        }

        #endregion
    }
}
