/*
 * Edits one product in a popup form. The constructor copies each field into its box or combo, with
 * amounts at two decimals and stock values at up to two, and fills the combos from Cache. Saving
 * writes the boxes back onto that same object, turning empty amounts into null, and passes it to
 * OrquestadorProductos.GuardarProducto before raising DebeCerrar.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using BaseLibrary;
using ElleVex.Entities;
using ElleVex.Modelo;
using Wpf.Library;

namespace PuntoDeVenta
{
    /// <summary>
    /// The data of one product: a new one (no argument) or the one given, whose changes are
    /// saved in the shared context. Stock is only shown; it moves with purchases and sales.
    /// </summary>
    public sealed partial class ControlInfoProducto : UserControl, IPopupChild, IPopupChildClose
    {
        private readonly Producto _producto;

        public event EventHandler<GenericEventArgs<bool>> DebeCerrar;

        public ControlInfoProducto() : this(null)
        {
        }

        public ControlInfoProducto(Producto producto)
        {
            InitializeComponent();
            // A new product starts active, and every other field is empty until saved.
            _producto = producto ?? new Producto { activo = true };
            CodigoTextBox.Text = _producto.codigo;
            DescripcionTextBox.Text = _producto.descripcion;
            PrecioTextBox.Text = _producto.precio.HasValue ? _producto.precio.Value.ToString("0.00") : string.Empty;
            CostoTextBox.Text = _producto.costoPromedio.HasValue ? _producto.costoPromedio.Value.ToString("0.00") : string.Empty;
            StockMinimoTextBox.Text = _producto.stockMinimo.HasValue ? _producto.stockMinimo.Value.ToString("0.##") : string.Empty;
            // A product with no stock shows 0 here, while a missing minimum stock shows a blank
            // box.
            StockText.Text = _producto.stock.HasValue ? _producto.stock.Value.ToString("0.##") : "0";
            CategoriaCombo.ItemsSource = Cache.GetCategorias();
            // SelectedItem must match an item of the Cache list, so a value not found there leaves
            // the combo without a selection.
            CategoriaCombo.SelectedItem = _producto.Categoria;
            ProveedorCombo.ItemsSource = Cache.GetProveedores();
            ProveedorCombo.SelectedItem = _producto.Proveedor;
            IvaCombo.ItemsSource = Cache.IVAs;
            IvaCombo.SelectedItem = _producto.iva;
            TalleCombo.ItemsSource = Cache.GetTalles();
            TalleCombo.SelectedItem = _producto.Talle;
            ColorCombo.ItemsSource = Cache.GetColores();
            ColorCombo.SelectedItem = _producto.Color;
        }

        /// <summary>
        /// A blank box gives null, so clearing a price removes it instead of setting 0. Any other
        /// text goes through BaseUtil.ParseIntelligent, and errors thrown there are shown by the
        /// save handler's catch.
        /// </summary>
        private static decimal? LeerImporte(TextBox textBox)
        {
            string texto = textBox.Text.Trim();
            return texto.Length == 0 ? (decimal?)null : BaseUtil.ParseIntelligent(texto);
        }

        private void Guardar_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Only code and description are required; every other field may be left empty.
                if (string.IsNullOrWhiteSpace(CodigoTextBox.Text) || string.IsNullOrWhiteSpace(DescripcionTextBox.Text))
                {
                    Util.ShowWarning("Producto", "Ingrese el código y la descripción.");
                    return;
                }
                _producto.codigo = CodigoTextBox.Text.Trim();
                _producto.descripcion = DescripcionTextBox.Text.Trim();
                _producto.precio = LeerImporte(PrecioTextBox);
                _producto.costoPromedio = LeerImporte(CostoTextBox);
                _producto.stockMinimo = LeerImporte(StockMinimoTextBox);
                _producto.Categoria = CategoriaCombo.SelectedItem as Categoria;
                _producto.Proveedor = ProveedorCombo.SelectedItem as Proveedor;
                // The VAT combo holds decimal values, so the selection is unboxed to decimal?, and
                // no selection gives null.
                _producto.iva = IvaCombo.SelectedItem as decimal?;
                _producto.Talle = TalleCombo.SelectedItem as Talle;
                _producto.Color = ColorCombo.SelectedItem as Color;
                // The fields are written onto the object before the save, so if the save throws,
                // the object keeps the edited values.
                new OrquestadorProductos().GuardarProducto(_producto);

                Util.ShowInfo("Producto", "El producto se guardó correctamente.");
                if (DebeCerrar != null)
                    DebeCerrar(this, new GenericEventArgs<bool>(true));
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }
    }
}
