using System;
using System.Collections.Generic;
using System.Linq;
using ElleVex.Entities.ValueObjects;

namespace ElleVex.Entities
{
    /// <summary>
    /// What the product carries besides its columns: names for lists and reports, the tags read
    /// while editing it, and the ids by which another branch names its category, size, colour,
    /// material, supplier and parent when it sends the product.
    /// </summary>
    public partial class Producto
    {
        public string NombreCompleto
        {
            get { return String.Format("{0} - {1}", this.codigo, this.descripcion); }
        }

        public string CategoriaDescripcion
        {
            get { return this.Categoria != null ? this.Categoria.descripcion : string.Empty; }
        }

        public string ProveedorDescripcion
        {
            get { return this.Proveedor != null ? this.Proveedor.razonSocial : string.Empty; }
        }

        public string AnioString
        {
            get { return this.anio.HasValue ? this.anio.Value.ToString() : string.Empty; }
        }

        public List<TagRFID> TagsRFID { get; set; }

        /// <summary>
        /// Ticked in the product search grid.
        /// </summary>
        public bool Seleccionado { get; set; }

        public string catSucId { get; set; }
        public string colSucId { get; set; }
        public string matSucId { get; set; }
        public string provSucId { get; set; }
        public string talleSucId { get; set; }
        public string prodSucIdProductoPadre { get; set; }
        public string descProductoPadre { get; set; }

        /// <summary>
        /// A rate set on the invoice screen for this sale only, e.g. 0 for "price without VAT".
        /// </summary>
        public decimal? IVACustom { get; set; }

        /// <summary>
        /// How much of the rate this sale takes: all of it, half or none.
        /// </summary>
        public IVAEnum IVAProducto { get; set; }

        /// <summary>
        /// The rate that applies to this sale: the custom one when set, otherwise the product's
        /// rate as far as IVAProducto takes it; null when the product has no rate.
        /// </summary>
        public decimal? GetIVA()
        {
            if (this.IVACustom.HasValue)
                return this.IVACustom;
            if (!this.iva.HasValue)
                return null;
            switch (this.IVAProducto)
            {
                case IVAEnum.IVAMitad:
                    return this.iva / 2;
                case IVAEnum.IVACero:
                    return 0;
                default:
                    return this.iva;
            }
        }

        /// <summary>
        /// True for a product with a supplier, when no supplier is chosen (or "(Todos los proveedores)", id 0) or it is the chosen one.
        /// </summary>
        public bool AplicaFiltro(Proveedor proveedor)
        {
            return this.Proveedor != null && (proveedor == null || proveedor.id == 0 || this.Proveedor.id == proveedor.id);
        }
    }

    public static class ProductoExtensions
    {
        /// <summary>
        /// One row for a group of child products (one colour of a parent): the colour, and the
        /// sizes with the stock of each.
        /// </summary>
        public static ProductoVO CreateProductoVo<TClave>(this IGrouping<TClave, Producto> grupo)
        {
            var primero = grupo.First();
            var conTalle = grupo.Where(p => p.idTalle.HasValue).ToList();
            return new ProductoVO
            {
                idColor = primero.idColor,
                Color = primero.Color,
                color = primero.Color != null ? primero.Color.descripcion : primero.idColor,
                idTalles = conTalle.Select(p => p.idTalle.Value).ToArray(),
                stockTalles = conTalle.Select(p => p.stock ?? 0).ToArray()
            };
        }
    }
}
