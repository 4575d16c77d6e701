namespace PuntoDeVenta
{
    using System.Collections.Generic;
    using System.Linq;
    using BaseLibrary;
    using ElleVex.Entities;
    using ElleVex.Entities.ValueObjects;
    using ElleVex.Modelo;
    using SpreadsheetLight;

    /// <summary>
    /// What the last step of the product migration (ControlMigracionProductosPaso3) takes from the
    /// sheet and applies: the rows read through the columns mapped in step 2, and the stock of each
    /// size or the price that step 1 chose to update, on the products with the row's code.
    /// </summary>
    public static class MigracionProductos
    {
        public static string Codigo { get { return StringTable.Lookup(-210814288); } }
        public static string Descripcion { get { return StringTable.Lookup(-210788370); } }
        public static string Categoria { get { return StringTable.Lookup(-210778045); } }
        public static string Precio { get { return StringTable.Lookup(-210815868); } }

        /// <summary>The option of step 2 (the stock list) for the column of a size.</summary>
        public static string StockTalle(string talle)
        {
            return string.Format(StringTable.Lookup(-210777430), talle);
        }

        /// <summary>
        /// The rows under the header row, each as option mapped in step 2 and the text of its cell,
        /// until the first row with none of the mapped columns filled. An option keeps the first
        /// column mapped to it, as step 2 keeps the first column of a repeated header.
        /// </summary>
        public static List<Dictionary<string, string>> LeerFilas(SLDocument documento, int filaEncabezados, Dictionary<string, string> mapeo)
        {
            var columnas = new Dictionary<string, string>();
            for (char c = 'A'; c < 'Z'; c++)
            {
                string encabezado = documento.GetCellValueAsString(c.ToString() + filaEncabezados), opcion;
                if (!string.IsNullOrEmpty(encabezado) && mapeo.TryGetValue(encabezado, out opcion) && !string.IsNullOrEmpty(opcion)
                    && opcion != StringTable.Lookup(-210796000) && !columnas.ContainsKey(opcion))
                    columnas.Add(opcion, c.ToString());
            }

            var filas = new List<Dictionary<string, string>>();
            for (int i = filaEncabezados + 1; ; i++)
            {
                var fila = columnas.ToDictionary(c => c.Key, c => documento.GetCellValueAsString(c.Value + i));
                if (fila.Values.All(string.IsNullOrEmpty))
                    return filas;
                filas.Add(fila);
            }
        }

        public static string Valor(Dictionary<string, string> fila, string opcion)
        {
            string valor;
            return fila.TryGetValue(opcion, out valor) && !string.IsNullOrWhiteSpace(valor) ? valor.Trim() : null;
        }

        /// <summary>
        /// Actualizar precios (Accion3): the row's price becomes the price of the product with its
        /// code. Actualizar stock (Accion2): each size column takes the stock of the product with
        /// that code and size (the product or one of its variants) to its value, with a control
        /// movement. Returns how many products changed.
        /// </summary>
        public static int Aplicar(List<Dictionary<string, string>> filas, MigrationStep accion)
        {
            var productos = new OrquestadorProductos();
            var stock = new OrquestadorStock();
            List<TalleVO> talles = new OrquestadorTalles().ObtenerTalles().ToList();
            int cambios = 0;
            foreach (var fila in filas.Where(f => Valor(f, Codigo) != null))
            {
                if (accion == MigrationStep.Accion3)
                {
                    if (Valor(fila, Precio) != null && productos.ActualizarPrecio(new ProductoVO { codigo = Valor(fila, Codigo), precio = BaseUtil.ParseIntelligent(Valor(fila, Precio)) }) != null)
                        cambios++;
                    continue;
                }

                List<Producto> variantes = productos.ObtenerProductoConHijos(Valor(fila, Codigo)).Valores;
                foreach (TalleVO talle in talles)
                {
                    Producto producto = variantes.FirstOrDefault(p => p.idTalle == talle.Id);
                    string cantidad = Valor(fila, StockTalle(talle.Descripcion));
                    if (producto != null && cantidad != null)
                    {
                        stock.ControlStock(producto, BaseUtil.ParseIntelligent(cantidad));
                        cambios++;
                    }
                }
            }
            Cache.RefrescarCacheProductos();
            return cambios;
        }
    }
}
