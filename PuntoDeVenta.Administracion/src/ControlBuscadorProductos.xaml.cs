/*
 * Searches the cached product list with a text filter and optional category, provider, size, year,
 * season and annulled filters, shows the matches in a paged grid, and runs single or bulk actions
 * on them. The constructors fill the combos, set column visibility from Cache.Configuraciones and
 * bind the grid's ItemsSource one-way to PaginacionControl.ItemsSource. FillGrid stores a
 * FilterTagProductos in PaginacionControl.FilterTag, and GetTotalCount and GetRecordsBy count and
 * slice the same cache query. Chosen and selected products reach subscribers through the delegate
 * fields, and DebeCerrar asks a host to close. Actions picked in AccionesComboBox print labels,
 * edit RFID tags, delete or reactivate products, exchange prices with Excel files, or write XML
 * that ControlPublicarCambiosSucursales publishes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Input;
using ElleVex.Entities;
using ElleVex.Modelo;
using Wpf.Library;
using Microsoft.Windows.Controls;
using BaseLibrary;
using ElleVex;
using System.Data.Objects;
using ElleVex.Entities.ValueObjects;
using Accion = ElleVex.Modelo.Entities.ValueObjects.Accion;
using DataGridLength = Microsoft.Windows.Controls.DataGridLength;
using DataGridRow = Microsoft.Windows.Controls.DataGridRow;

namespace PuntoDeVenta
{
    public sealed partial class ControlBuscadorProductos : UserControl, IPopupChild, IPopupChildClose, IPageControlContract
    {
        #region Constructors

        /// <summary>
        /// Chains to the parameterless constructor first, so every combo, column and binding
        /// already exists. With true it hides the filter group, the actions combo, the select-all
        /// box and the first grid column, which the parameterless constructor had just made
        /// visible.
        /// </summary>
        public ControlBuscadorProductos(bool modoSeleccionar)
            : this()
        {
            if (modoSeleccionar)
            {
                // Changes double-click behaviour: in this mode a double-click adds the product
                // through Agregar instead of opening its information popup.
                _modoSeleccionar = true;
                FiltrosGroupBox.Visibility = Visibility.Collapsed;
                AccionesComboBox.Visibility = Visibility.Collapsed;
                SeleccionarTodoCheckBox.Visibility = Visibility.Collapsed;
                ProductosDataGrid.Columns[0].Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Presets the filter controls and then calls only FillGrid. That stores the filter tag on
        /// PaginacionControl but does not call Refresh, unlike EjecutarBusqueda.
        /// </summary>
        public ControlBuscadorProductos(bool modoSeleccionar, string filtro, Proveedor proveedor = null, Categoria categoria = null)
            : this(modoSeleccionar)
        {
            BuscarTextBox.Text = filtro;

            // A null proveedor clears the selection that FindCategories made, so FillGrid sends a
            // null IdProveedor and the provider filter is skipped. The same holds for a null
            // categoria.
            ProveedorComboBox.SelectedItem = proveedor;

            CategoriaComboBox.SelectedItem = categoria;

            FillGrid();
        }

        /// <summary>
        /// Everything runs inside one try block. If any step throws, the exception goes to
        /// Util.HandleException, the remaining setup is skipped and the constructor still returns a
        /// usable control. InitializeComponent must come first because the later steps touch named
        /// XAML elements.
        /// </summary>
        public ControlBuscadorProductos()
        {
            try
            {
                InitializeComponent();
                FindCategories();

                InicializarDatos();
                // Column 11 is shown only when RFID is enabled. FillAcciones reads the same flag
                // to decide whether to add the RFID action.
                if (Cache.Configuraciones.UtilizarRFID)
                {
                    ProductosDataGrid.Columns[11].Visibility = Visibility.Visible;
                }
                else
                {
                    ProductosDataGrid.Columns[11].Visibility = Visibility.Collapsed;
                }
                ProductosDataGrid.Columns[0].Visibility = Visibility.Visible;
                FillAcciones();

                if (Cache.Configuraciones.OcultarCostoAdmin)
                    ColumnaCostoAdmin.Visibility = Visibility.Collapsed;
                // With this setting the ColumnaAnio column is retitled and set to a fixed 90-unit
                // width.
                if (Cache.Configuraciones.AnioComoFechaPrecio)
                {
                    ColumnaAnio.Header = "Año";
                    ColumnaAnio.Width = new DataGridLength(90);
                }

                if (Cache.Configuraciones.VerProveedorBusquedaProductos)
                    ColumnaProveedor.Visibility = Visibility.Visible;
                else
                    ColumnaProveedor.Visibility = Visibility.Collapsed;


                // Clears the season combo's ItemsSource before assigning the new list. Index 0 is
                // then selected, and FillGrid turns index 0 into a Temporada of -1, which means
                // any season.
                TemporadaComboBox.ItemsSource = null;
                TemporadaComboBox.ItemsSource = new OrquestadorEntidadesSimples().ObtenerTemporadaValoresCombo2();
                TemporadaComboBox.SelectedIndex = 0;
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }

            // Searches are blocked until this point. Any SelectionChanged or Checked handlers that
            // fire while the controls are being filled call EjecutarBusqueda, and it returns
            // immediately while this flag is true.
            _cargandoControlesModoEdicion = false;
        }


        #endregion

        #region Events

        /// <summary>
        /// Adds a handler to the chosen-product delegate. Agregar invokes it only for a product
        /// that has a price. Delegate.Combine with a null field simply returns the new handler.
        /// </summary>
        public void AddProductoChosen(EventHandler<GenericEventArgs<Producto>> handler)
        {
            _addProducto = (EventHandler<GenericEventArgs<Producto>>)Delegate.Combine(_addProducto, handler);
        }

        /// <summary>
        /// Delegate.Remove drops the last matching registration of the handler, and it leaves the
        /// field null once no handlers remain.
        /// </summary>
        public void RemoveProductoChosen(EventHandler<GenericEventArgs<Producto>> handler)
        {
            _addProducto = (EventHandler<GenericEventArgs<Producto>>)Delegate.Remove(_addProducto, handler);
        }

        /// <summary>
        /// Handlers registered here run from dgDataGrid_SelectionChanged each time a grid row with
        /// an index of 0 or more becomes selected.
        /// </summary>
        public void AddProductoChanged(EventHandler<GenericEventArgs<Producto>> handler)
        {
            _selectedItemChanged = (EventHandler<GenericEventArgs<Producto>>)Delegate.Combine(_selectedItemChanged, handler);
        }
        public void RemoveProductoChanged(EventHandler<GenericEventArgs<Producto>> handler)
        {
            _selectedItemChanged = (EventHandler<GenericEventArgs<Producto>>)Delegate.Remove(_selectedItemChanged, handler);
        }

        /// <summary>
        /// Uses a compare-and-swap loop so that concurrent subscriptions are not lost. The loop
        /// builds a combined delegate from a snapshot and stores it only if _debeCerrar still holds
        /// that snapshot; otherwise it retries with the value another thread wrote.
        /// </summary>
        public event EventHandler<GenericEventArgs<bool>> DebeCerrar
        {
            add
            {
                EventHandler<GenericEventArgs<bool>> handler2 = _debeCerrar;
                EventHandler<GenericEventArgs<bool>> handler3;
                do
                {
                    handler3 = handler2;
                    EventHandler<GenericEventArgs<bool>> handler4 = (EventHandler<GenericEventArgs<bool>>)Delegate.Combine(handler3, value);
                    handler2 = Interlocked.CompareExchange(ref _debeCerrar, handler4, handler3);
                } while (handler2 != handler3);
            }
            // Mirrors add, but uses Delegate.Remove inside the same retry loop.
            remove
            {
                EventHandler<GenericEventArgs<bool>> handler2 = _debeCerrar;
                EventHandler<GenericEventArgs<bool>> handler3;
                do
                {
                    handler3 = handler2;
                    EventHandler<GenericEventArgs<bool>> handler4 = (EventHandler<GenericEventArgs<bool>>)Delegate.Remove(handler3, value);
                    handler2 = Interlocked.CompareExchange(ref _debeCerrar, handler4, handler3);
                } while (handler2 != handler3);
            }
        }
        #endregion

        #region Members

        private EventHandler<GenericEventArgs<Producto>> _addProducto;
        private EventHandler<GenericEventArgs<Producto>> _selectedItemChanged;
        private EventHandler<GenericEventArgs<bool>> _debeCerrar;
        /// <summary>
        /// The last product selected in the grid. Bulk selection does not touch it; it is reset to
        /// null after a single delete and is read by btnVer_Click and btnEliminar_Click.
        /// </summary>
        public Producto SelectedProducto = null;
        /// <summary>
        /// Created in InicializarDatos, which the parameterless constructor calls. Label printing,
        /// activation, image deletion and deletion all depend on it being set.
        /// </summary>
        private OrquestadorProductos _orquestador;
        /// <summary>
        /// Set when Enter in the search box produced rows. The next AgregarConEnter or
        /// add-by-double-click then skips adding once and clears the flag, so the Enter that
        /// started the search does not also pick a product.
        /// </summary>
        private bool _presionadoEnter;
        private bool _modoSeleccionar = false;
        /// <summary>
        /// The product whose RFID tags are open for editing. The tag-save handler writes to this
        /// product and does nothing while it is null.
        /// </summary>
        private Producto productoAEditar = null;

        private bool _cargandoControlesModoEdicion = true;

        #endregion

        #region Private Methods

        /// <summary>
        /// Builds the action list. Its first entry has an empty name, so index 0 means no action;
        /// cboAcciones_SelectionChanged ignores index 0 and returns to it after each action. Later
        /// entries depend on the clothing mode, mass updates, branches and RFID settings.
        /// </summary>
        private void FillAcciones()
        {
            List<Accion> lista = new List<Accion>()
            {
                new Accion() {Nombre = string.Empty,
                    Descripcion=@""},

                new Accion() {Nombre = "_Incorporar_Producto_Tienda",
                    Descripcion = "Incorporar Productos\nFaltantes en Tienda"},

                 new Accion() {Nombre = "_Imprimir_Etiquetas_en_Grilla",
                     Descripcion = "Imprimir Etiquetas\nde productos\nmostrados en\ngrilla"},
                  new Accion() {Nombre = "_Cambiar_Precio_Masivamente",
                        Descripcion ="Eliminar Imagenes"},

            };

            // The provider/category creation and bulk-assignment actions are offered only outside
            // clothing mode.
            if (!Cache.EsIndumentaria)
            {
                lista.Add(new Accion() {
                    Nombre = "_Crear_Productos_por_proveedor_o_categoria",
                    Descripcion = "Crear Productos\npor proveedor o categoria",
                });
                lista.Add(new Accion() {
                    Nombre = "_Asignar_Proveedor_o_Categoria_masivamente",
                    Descripcion = "Modificar Masivamente los Productos Seleccionados\na un Proveedor o Categoria Especifico",
                });
            }

            if (Cache.Configuraciones.UtilizarActualizacionesMasivas)
            {
                lista.Add(new Accion() { 
                    Nombre = "_Aumentar_Productos_masivamente",
                    Descripcion ="ES EL PODER DE\nREBASAJE DE LA APP\nAUMENTE O DISMINUYE\nPRECIOS MASIVAMENTE",
                });
            }

            // Publishing to branches is offered only when ElleVex.Modelo.Sucursales.Habilitado is
            // true.
            if (ElleVex.Modelo.Sucursales.Habilitado)
            {
                lista.Add(new Accion()
                {
                    Nombre = "_PublicarSeleccionados",
                    Descripcion="Publica Productos en Sucursales"
                });
            }
            if (Cache.Configuraciones.UtilizarRFID)
            {
                lista.Add(new Accion()
                {
                    Nombre = "_Asignar_Tag_RFID_a_producto_seleccionado",
                    Descripcion = "Venta Asigna RFID a Productos Seleccionados\nAsignar RFID a productos Seleccionados\nIncorporar todos los clientes a la BDD Master"
                });
            }
            if (lista.Count > 1)
            {
                AccionesComboBox.ItemsSource = lista;
                AccionesComboBox.SelectedIndex = 0;
            }
            else
            {
                AccionesComboBox.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Fills the category, provider and, in clothing mode, size combos and selects the first
        /// entry of each.
        /// </summary>
        private void FindCategories()
        {
            List<Categoria> categorias = new OrquestadorCategorias().ListarCategoriasCombo().Valores;

            // Appends a -1 category entry at the end of the list. ProductosDelFiltro filters on a
            // category only when its id is above 0, so choosing this entry lists every category.
            categorias.Add(new Categoria() { id = -1, descripcion = "(Todas las categorias)" });

            CategoriaComboBox.ItemsSource = categorias;
            CategoriaComboBox.SelectedIndex = 0;

            ProveedorComboBox.ItemsSource = new OrquestadorProveedores().ListarProveedoresCombo().Valores;
            ProveedorComboBox.SelectedIndex = 0;

            //Talles
            if (Cache.EsIndumentaria)
            {
                TalleComboBox.ItemsSource = new OrquestadorTalles().ListarTallesCombo().Valores;
                TalleComboBox.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// The hyperlink's CommandParameter carries the product id; an empty value returns without
        /// doing anything. The product is reloaded through _orquestador and converted to a
        /// ProductoVO. When it has a season, the season's description is looked up by matching Id.
        /// A modal label-printing popup then opens.
        /// </summary>
        private void btnImprimirCodigoBarras_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var o = (((Hyperlink)e.OriginalSource).CommandParameter);
                if (string.IsNullOrEmpty(o.ToString())) return;

                int idProducto = int.Parse(o.ToString());
                var p = _orquestador.ObtenerProducto(idProducto);
                ProductoVO prod = TranformToProduVO(p.Valores);
                if (prod.temporada != null)
                {
                    var lstTemporada = new OrquestadorEntidadesSimples().ObtenerTemporadaValores();
                    prod.temporadaDesc = lstTemporada.Where(item => item.Id == prod.temporada).FirstOrDefault().Descripcion;
                }


                Window w = Util.CrearPopup("IMPRIMIR ETIQUETA",
                                700,
                                620,
                                new ControlCodigoBarras(prod),
                                false, false);
                w.ShowDialog();
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }

        }

        /// <summary>
        /// Starts from Translator.Translate and then assigns the listed fields explicitly. The
        /// Talle and Color navigation properties become their descriptions, with an empty string
        /// when they are null.
        /// </summary>
        private ProductoVO TranformToProduVO(Producto input)
        {
            ProductoVO t = Translator.Translate<Producto, ProductoVO>(input);
            t.codigo = input.codigo;
            t.descripcion = input.descripcion;
            t.idProveedor = input.idProveedor;
            t.Categoria = input.Categoria;
            t.material = input.Material;
            t.temporada = input.temporada;
            t.anio = input.anio;
            t.idProductoPadre = input.idProductoPadre;
            t.costoPromedio = input.costoPromedio;

            t.idTalle = input.idTalle;
            t.talle = input.Talle == null ? string.Empty : input.Talle.descripcion;

            t.idColor = input.idColor;
            t.color = input.Color == null ? string.Empty : input.Color.descripcion;

            t.prodSucId = input.prodSucId;
            t.stock = input.stock;
            t.stockMinimo = input.stockMinimo;

            return t;

        }

        /// <summary>
        /// Gives the paging control this instance as its DataContext and binds the grid's
        /// ItemsSource one-way to PaginacionControl.ItemsSource, so the grid always shows whatever
        /// the paging control holds. It also creates _orquestador and focuses the search box.
        /// </summary>
        public void InicializarDatos()
        {
            ColumnaAcciones.Visibility = Visibility.Visible;
            PaginacionControl.Visibility = Visibility.Visible;
            PaginacionControl.DataContext = this;
            Binding b = new Binding("ItemsSource")
            {
                ElementName = "PaginacionControl",
                Mode = BindingMode.OneWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
            };

            ProductosDataGrid.SetBinding(ItemsControl.ItemsSourceProperty, b);
            _orquestador = new OrquestadorProductos();


            TituloTextBlock.Text = PrintResources.TituloBuscadorProductos();
            this.UpdateLayout();
            BuscarTextBox.Focus();
        }

        /// <summary>
        /// Public entry point for running the same search as the search button.
        /// </summary>
        public void Buscar()
        {
            EjecutarBusqueda();
        }

        /// <summary>
        /// True when the grid holds at least one row. This assumes the paging control exposes its
        /// rows as an ObservableCollection&lt;object&gt;.
        /// </summary>
        private bool Todos()
        {
            return ProductosDataGrid.ItemsSource != null &&
                   (ProductosDataGrid.ItemsSource as ObservableCollection<object>).Count > 0;
        }

        /// <summary>
        /// Enter runs the search, and when rows came back it sets _presionadoEnter so the same
        /// keystroke cannot also add a product.
        /// </summary>
        private void txtFiltro_KeyDown(object sender, KeyEventArgs e)
        {

            if (Util.Enter(e))
            {
                EjecutarBusqueda();

                if (Todos())
                    _presionadoEnter = true;
            }
        }

        /// <summary>
        /// Selects, focuses and scrolls to the first row. If that row's container has not been
        /// generated yet, it subscribes to StatusChanged so focus can be moved into the row once
        /// the container exists.
        /// </summary>
        public void FocusPrimerResultado()
        {
            if (Todos())
            {
                ProductosDataGrid.SelectedIndex = 0;
                this.UpdateLayout();
                ProductosDataGrid.Focus();
                Keyboard.Focus(ProductosDataGrid);
                ProductosDataGrid.ScrollIntoView(ProductosDataGrid.Items[0]);

                DataGridRow row = (DataGridRow)ProductosDataGrid.ItemContainerGenerator.ContainerFromItem(ProductosDataGrid.Items[0]);
                if (row != null)
                {
                    row.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                }
                else
                {
                    this.ProductosDataGrid.ItemContainerGenerator.StatusChanged += new EventHandler(ItemContainerGenerator_StatusChanged);
                }


            }


        }

        /// <summary>
        /// Waits until the first row's container exists, moves keyboard focus into it and
        /// unsubscribes. The new EventHandler removes the earlier subscription because delegates
        /// for the same target and method compare equal.
        /// </summary>
        void ItemContainerGenerator_StatusChanged(object sender, EventArgs e)
        {
            if (ProductosDataGrid.Items.Count == 0)
            {
                return;
            }
            DataGridRow row = (DataGridRow)ProductosDataGrid.ItemContainerGenerator.ContainerFromItem(ProductosDataGrid.Items[0]);
            if (row != null)
            {
                row.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                ProductosDataGrid.ItemContainerGenerator.StatusChanged -= new EventHandler(ItemContainerGenerator_StatusChanged);

            }
        }

        /// <summary>
        /// Enter on this element moves keyboard focus to the grid and selects the first row, but
        /// only when the grid has rows.
        /// </summary>
        private void btnSelectedFirstRow_KeyDown(object sender, KeyEventArgs e)
        {
            if (Util.Enter(e) && Todos())
            {
                this.UpdateLayout();
                ProductosDataGrid.Focus();
                Keyboard.Focus(ProductosDataGrid);
                ProductosDataGrid.SelectedIndex = 0;
            }
        }

        public void LimpiarBusqueda()
        {
            BuscarTextBox.Clear();
        }

        #endregion

        /// <summary>
        /// Reruns the search from the current filter controls. Failures are reported through
        /// Util.HandleException instead of propagating to the caller.
        /// </summary>
        public void RecargarBusqueda(bool modoSeleccionar, bool cargarPrimerProducto)
        {
            try
            {
                EjecutarBusqueda();
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }

        }

        /// <summary>
        /// Copies the filter controls into a FilterTagProductos. Size, year and season count only
        /// in clothing mode. A year that does not parse, such as "abc", becomes null, while "12"
        /// becomes 12. A season at index 0, or any season outside clothing mode, becomes -1.
        /// </summary>
        private void FillGrid()
        {
            int anio;
            FilterTagProductos filter = new FilterTagProductos()
            {
                Filtro = BuscarTextBox.Text,
                IdCategoria = CategoriaComboBox.SelectedItem == null ? null : (int?)(CategoriaComboBox.SelectedItem as Categoria).id,
                IdProveedor = ProveedorComboBox.SelectedItem == null ? null : (int?)(ProveedorComboBox.SelectedItem as Proveedor).id,
                IdTalle = !Cache.EsIndumentaria || TalleComboBox.SelectedItem == null ? null : (int?)(TalleComboBox.SelectedItem as Talle).id,
                Anio = Cache.EsIndumentaria && !string.IsNullOrEmpty(AnioTextBox.Text) && Int32.TryParse(AnioTextBox.Text, out anio) ? (int?)anio : null,
                Temporada = Cache.EsIndumentaria && TemporadaComboBox.SelectedIndex > 0 ? (int?)TemporadaComboBox.SelectedValue : -1,
                Eliminados = EliminadosCheckBox.IsChecked
            };
            // Only stores the filter. Results change when PaginacionControl is refreshed, which
            // EjecutarBusqueda does next.
            PaginacionControl.FilterTag = filter;
        }

        private void btnBuscar_Click(object sender, RoutedEventArgs e)
        {
            EjecutarBusqueda();

        }

        /// <summary>
        /// Ignored while the constructor is still filling the controls. FillGrid captures the
        /// search text before the optional clear, so the search still uses the text that was typed.
        /// </summary>
        private void EjecutarBusqueda()
        {
            if (_cargandoControlesModoEdicion)
                return;

            FillGrid();
            PaginacionControl.Refresh();

            if (Cache.Configuraciones.UsarBuscarProductosAdminLimpiar)
                BuscarTextBox.Clear();
        }

        /// <summary>
        /// Adds the selected row on Enter when the grid has rows, a row is selected and no search
        /// Enter is pending. The pending flag is cleared on every call, whether or not a product
        /// was added.
        /// </summary>
        private void AgregarConEnter(KeyEventArgs e)
        {

            if (Util.Enter(e) && ProductosDataGrid.ItemsSource != null && ProductosDataGrid.SelectedIndex >= 0 && !_presionadoEnter)
            {
                Agregar(true);
            }

            _presionadoEnter = false;
        }

        /// <summary>
        /// Reads the selected row by index, so callers must first make sure SelectedIndex is 0 or
        /// more. A product without a price shows a warning and sends focus back to the search box.
        /// A priced product is passed to the chosen handlers, and then DebeCerrar is raised with
        /// true when it has subscribers.
        /// </summary>
        private void Agregar(bool focus)
        {
            Producto p = null;
            p = ProductosDataGrid.Items[ProductosDataGrid.SelectedIndex] as Producto;

            if (p.precio.HasValue)
            {
                if (_addProducto != null)
                    _addProducto(this, new GenericEventArgs<Producto>(p));

                if (_debeCerrar != null)
                {
                    _debeCerrar(this, new GenericEventArgs<bool>(true));
                    return;
                }
            }
            else
            {
                Util.ShowWarning("Información", "Debe ingresar el precio de venta del producto.");
                this.UpdateLayout();
                BuscarTextBox.Focus();
            }
        }

        /// <summary>
        /// Marks Enter as handled before the grid processes it, so the grid's own Enter behaviour
        /// does not run; the key only triggers AgregarConEnter.
        /// </summary>
        private void dgDataGrid_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (Util.Enter(e))
            {
                e.Handled = true;
                AgregarConEnter(e);
            }
        }

        private void Seleccionar(object sender, KeyEventArgs e)
        {
        }

        private void Top5(object sender, KeyEventArgs e)
        {
        }

        private void MostrarTodos(object sender, KeyEventArgs e)
        {
        }

        /// <summary>
        /// Accepts everything when the search text is empty. Otherwise it matches NombreCompleto
        /// case-insensitively, either as typed or with all spaces removed from both strings, so
        /// "cocacola" matches "Coca Cola 500".
        /// </summary>
        private bool FiltrarProductos(object orig)
        {
            string filtro = BuscarTextBox.Text;
            Producto producto = (Producto)orig;

            if (!string.IsNullOrEmpty(filtro))
            {
                if (producto.NombreCompleto.ToLower().Contains(filtro.ToLower()) ||
                    producto.NombreCompleto.ToLower().Replace(" ", string.Empty).Contains(filtro.ToLower().Replace(" ", string.Empty)))
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Updates SelectedProducto and notifies the selection handlers only while some row is
        /// selected. A selection cleared to -1 leaves the previous SelectedProducto in place.
        /// </summary>
        private void dgDataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                if (ProductosDataGrid.SelectedIndex >= 0)
                {
                    SelectedProducto = ProductosDataGrid.SelectedItem as Producto;
                    if (_selectedItemChanged != null)
                        _selectedItemChanged(this, new GenericEventArgs<Producto>(SelectedProducto));
                }
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        private void dgDataGrid_LostFocus(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Returns unless Util.DobleClick accepts the event. Outside selection mode, a double-click
        /// on a selected row opens its information popup. In selection mode it adds the row through
        /// Agregar unless a search Enter is pending, and the pending flag is cleared either way.
        /// </summary>
        private void dgProductos_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (!Util.DobleClick(e))
                return;

            if (ProductosDataGrid.SelectedItem != null && !_modoSeleccionar)
            {
                AbrirInfoProducto(ProductosDataGrid.SelectedItem as Producto);
                return;
            }

            if (ProductosDataGrid.ItemsSource != null && ProductosDataGrid.SelectedIndex >= 0 && !_presionadoEnter)
            {
                Agregar(false);
            }

            _presionadoEnter = false;
        }

        private void UserControl_GotFocus(object sender, RoutedEventArgs e)
        {
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            var source = ProductosDataGrid.ItemsSource;
        }

        private void txtFiltro_TextChanged(object sender, TextChangedEventArgs e)
        {

        }

        /// <summary>
        /// Enter on a filter control reruns the search. Exceptions are shown through
        /// Util.HandleException.
        /// </summary>
        private void Filtrar_KeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            try
            {
                if (Util.Enter(e))
                {
                    EjecutarBusqueda();
                }
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        private void PaginacionControl_Loaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// The hyperlink's CommandParameter holds the product id; a value that does not parse goes
        /// to HandleException.
        /// </summary>
        private void btnAsignarTag_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                SeleccionarProductoParaTags(int.Parse((sender as Hyperlink).CommandParameter.ToString()));
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        /// <summary>
        /// Looks for the product only among the rows in the grid's ItemsSource. If the id is not
        /// there, productoAEditar becomes null and AsignarTags returns without opening anything.
        /// </summary>
        private void SeleccionarProductoParaTags(int idProducto)
        {
            productoAEditar = ProductosDataGrid.ItemsSource
                .Cast<Producto>()
                .Where(p => p.id == idProducto)
                .FirstOrDefault();
            AsignarTags();
        }

        /// <summary>
        /// Loads the product's existing tags and passes its stock as the quantity. The stock is
        /// truncated to an int and floored at 0, so 3.7 becomes 3, -2 becomes 0 and no stock
        /// becomes 0. Both the save handler and the delete handler are registered before the modal
        /// popup opens.
        /// </summary>
        private void AsignarTags()
        {
            if (productoAEditar == null)
                return;

            List<TagRFID> tags = new OrquestadorCompra().ObtenerTagsRFIDProducto(productoAEditar.id);
            int cantidad = productoAEditar.stock.HasValue ? (int)productoAEditar.stock.Value : 0;
            if (cantidad < 0)
                cantidad = 0;

            var controlRFID = new ControlTagsRFID(tags, cantidad, false, false, false, true);
            controlRFID.AddTagChangedHandler(control_RFIDGuardadoHandler);
            controlRFID.AddTagChangedHandler(control_RFIDEliminadoHandler);
            Window wd = Util.CrearPopup("RFID M10", 600, 550, controlRFID, false, false);
            wd.ShowDialog();
        }

        //Eventos
        void control_RFIDEliminadoHandler(object sender, GenericEventArgs<string> e)
        {
            try
            {
                // Deletes the stored RFID row whose tag equals the string the control reported,
                // then saves. When no row matches, nothing is written. Errors are logged, not
                // shown to the user.
                var rfid = GlobalEntities.Modelo.RFID.FirstOrDefault(p => p.tag == e.Valor);
                if (rfid != null)
                {
                    GlobalEntities.Modelo.DeleteObject(rfid);
                    GlobalEntities.SaveChanges();
                }
            }
            catch (Exception ex)
            {
                BaseUtil.LogException(ex);
            }
        }

        /// <summary>
        /// Replaces the product's tag list with the list the control returned, adds each tag
        /// through OrquestadorCompra and then saves once for the whole batch. A null list leaves
        /// nothing to save.
        /// </summary>
        void control_RFIDGuardadoHandler(object sender, GenericEventArgs<List<TagRFID>> e)
        {
            try
            {
                if (productoAEditar == null)
                    return;

                productoAEditar.TagsRFID = e.Valor;
                if (productoAEditar.TagsRFID != null)
                {
                    OrquestadorCompra orquestador = new OrquestadorCompra();
                    foreach (var valor in productoAEditar.TagsRFID)
                    {
                        orquestador.AgregarTagRFID(productoAEditar, valor.Tag);
                    }

                    ElleVex.Entities.GlobalEntities.SaveChanges();


                }

            }
            catch (Exception ex)
            {
                BaseUtil.LogException(ex);
            }
        }

        /// <summary>
        /// Does nothing under extended security. It collects the checked rows in the grid; with the
        /// select-all box checked, borrando true and a confirmation, it switches to every
        /// non-annulled cached product except TICKET_VENTA. The XML built here is handed to
        /// ExportProductos together with the count and a text listing.
        /// </summary>
        private void PublicarSeleccionados(bool changedSucursales, bool borrando)
        {
            if (Cache.Configuraciones.UsaSeguridadExtendida)
                return;

            IEnumerable<Producto> seleccionados = ProductosDataGrid.ItemsSource
                .Cast<Producto>()
                .Where(p => p.Seleccionado);

            int c = seleccionados.Count();
            if (c < 1)
            {
                Util.ShowWarning("Incorporar Producto Tienda", "No hay productos seleccionados.");
                return;
            }
            //Con el check de todos activado, se publican todos los productos existentes en la tienda.
            if ((SeleccionarTodoCheckBox.IsChecked.HasValue && SeleccionarTodoCheckBox.IsChecked.Value) && borrando
                && Util.ShowQuestion(StringTable.Lookup(-210814633), "Esta seguro de Incorporar TODOS los productos?"))
            {
                seleccionados = ElleVex.Modelo.Cache.GetProductos()
                    .Where(p => !p.idUsuarioAnula.HasValue && p.descripcion != null && p.descripcion != "TICKET_VENTA");
                c = seleccionados.Count();
            }

            var productos = new StringBuilder();
            StringBuilder lista = new StringBuilder();
            List<int> productosPadresEnviados = new List<int>();
            List<int> categoriasEnviadas = new List<int>();
            List<int> proveedoresEnviados = new List<int>();
            List<int?> tallesEnviados = new List<int?>();
            List<string> coloresEnviados = new List<string>();

            // With changedSucursales true the user must confirm the product count; declining ends
            // the call before any XML is built.
            if (changedSucursales && !Util.ShowQuestion("Publicar Producto Original", string.Format("Usted ha seleccionado {0} productos seleccionados.", c)))
                return;

            // Each product's XML is preceded by the XML of its non-null category, provider, size
            // and color. In clothing mode a variant is also preceded by its parent product, sent
            // only once per parent id as tracked in productosPadresEnviados.
            foreach (var producto in seleccionados)
            {
                if (producto.Categoria != null && !categoriasEnviadas.Contains(producto.Categoria.id))
                {
                    productos.AppendLine(ElleVex.Modelo.Sucursales.GenerarXML(producto.Categoria, AccionSucursales.Guardar, true));
                }
                if (producto.Proveedor != null && !proveedoresEnviados.Contains(producto.Proveedor.id))
                {
                    productos.AppendLine(ElleVex.Modelo.Sucursales.GenerarXML(producto.Proveedor, AccionSucursales.Guardar, true));
                }

                if (producto.Talle != null && !tallesEnviados.Contains(producto.Talle.id))
                {
                    productos.AppendLine(ElleVex.Modelo.Sucursales.GenerarXML(producto.Talle, AccionSucursales.Guardar, true, null));
                }

                if (producto.Color != null && !coloresEnviados.Contains(producto.Color.id))
                {
                    productos.AppendLine(ElleVex.Modelo.Sucursales.GenerarXML(producto.Color, AccionSucursales.Guardar, true));
                }

                if (Cache.EsIndumentaria && !producto.esProductoPadre)
                {
                    //Si es una variante, primero enviar al producto padre.
                    if (producto.idProductoPadre != null)
                    {
                        if (!productosPadresEnviados.Contains(producto.idProductoPadre.Value))
                        {
                            productos.AppendLine(ElleVex.Modelo.Sucursales.GenerarXML(Cache.GetProducto(producto.idProductoPadre.Value), AccionSucursales.Guardar, true, true));
                            productosPadresEnviados.Add(producto.idProductoPadre.Value);
                        }
                    }
                }
                productos.AppendLine(ElleVex.Modelo.Sucursales.GenerarXML(producto, AccionSucursales.Guardar, false, true));

                // Builds one "code - description - price" line per product. ExportProductos writes
                // these lines to the log when publishing succeeds.
                lista.AppendLine(string.Format("{0}     -     {1}    -    {2}", producto.codigo, producto.descripcion, producto.precio));
            }

            ExportProductos(productos.ToString(), c, lista.ToString());
        }

        /// <summary>
        /// Works only when branches are enabled and the XML is not empty. The XML is appended to
        /// ListaExportacion.xml in the working directory, and a modal publishing popup opens. When
        /// that dialog returns true, the user sees a success message and the listing is logged;
        /// otherwise the file is deleted.
        /// </summary>
        private void ExportProductos(string xml, int cantidad, string productosXmlDescripcion)
        {
            try
            {
                if (ElleVex.Modelo.Sucursales.Habilitado && !string.IsNullOrEmpty(xml))
                {
                    string archivo = "ListaExportacion.xml";
                    File.AppendAllText(archivo, xml);

                    ControlPublicarCambiosSucursales control = new ControlPublicarCambiosSucursales(archivo, false);
                    Window frm = Util.CrearPopup(StringTable.Lookup(-210820216),
                                420,
                                400,
                                control,
                                false, false);

                    bool? result = frm.ShowDialog();
                    if (result.HasValue && result.Value)
                    {
                        Util.ShowInfo("Incorporar Producto Tienda", string.Format("Se Publicó con exito {0} productos", cantidad));
                        BaseUtil.LogText(string.Format("{0}Publicación Sucursales:{0}{1}", Environment.NewLine, productosXmlDescripcion), true);
                    }
                    else
                        File.Delete(archivo);
                }
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        private void btnSeleccionarTodos_Click(object sender, RoutedEventArgs e)
        {
            SeleccionarTodos_Click();

        }


        /// <summary>
        /// Sets Seleccionado on every row in the grid's ItemsSource to the select-all box's state,
        /// so both buttons that call it select or clear according to that box. A null IsChecked
        /// throws, and the exception is only logged.
        /// </summary>
        private void SeleccionarTodos_Click()
        {
            try
            {
                foreach (var item in ProductosDataGrid.ItemsSource)
                {
                    (item as Producto).Seleccionado = SeleccionarTodoCheckBox.IsChecked.Value;
                }
            }
            catch (Exception ex)
            {
                BaseUtil.LogException(ex);
            }
        }


        private void btnDeseleccionarTodos_Click(object sender, RoutedEventArgs e)
        {
            SeleccionarTodos_Click();
        }

        /// <summary>
        /// Runs the action named by the selected Accion. Index 0 and blank names return at once.
        /// </summary>
        private void cboAcciones_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                var valores = AccionesComboBox.SelectedItem as Accion;
                if (AccionesComboBox.SelectedIndex == 0 || string.IsNullOrEmpty(valores.Nombre))
                    return;

                // The name decides what runs: "_Incorporar_Producto_Tienda" prints labels through
                // IncorporarFaltantesProductos, "_Imprimir_Etiquetas_en_Grilla" reactivates
                // through ActivarSeleccionados, "_Cambiar_Precio_Masivamente" deletes images
                // through KillSelected, and "_Asignar_Proveedor_o_Categoria_masivamente" imports
                // prices through ImportarPreciosExcel.
                switch (valores.Nombre)
                {
                    case "_PublicarSeleccionados":
                        PublicarSeleccionados(true, true);
                        break;
                    case "_Aumentar_Productos_masivamente":
                        var w = Util.CrearPopup("Actualizar Masivamente por Filtro",
                                400,
                                430,
                                new ControlActualizacionMasiva(),
                                false, false);
                        w.ShowDialog();
                        RecargarBusqueda(true, false);
                        break;
                    case "_Asignar_Tag_RFID_a_producto_seleccionado":
                        // Opens the RFID control with no product or quantity. Saved tags are
                        // written to productoAEditar, so nothing is stored unless a product was
                        // chosen through the row hyperlink.
                        ControlTagsRFID control = new ControlTagsRFID(null, 0, false, true, false, false);
                        control.AddTagChangedHandler(control_RFIDGuardadoHandler);
                        Window wRFID = Util.CrearPopup("RFID M10",
                            600,
                            550,
                            control,
                            false,
                            false);
                        wRFID.ShowDialog();
                        break;
                    case "_Incorporar_Producto_Tienda":

                        IncorporarFaltantesProductos();
                        break;

                    case "_Imprimir_Etiquetas_en_Grilla":
                        ActivarSeleccionados();
                        break;

                    case "_Cambiar_Precio_Masivamente":
                        KillSelected();
                        break;

                    case "_Crear_Productos_por_proveedor_o_categoria":
                        Crear_Productos_por_proveedor_o_categoria();
                        break;
                    case "_Asignar_Proveedor_o_Categoria_masivamente":
                        ImportarPreciosExcel();
                        break;
                    default:
                        break;
                }
                // Resetting to index 0 fires SelectionChanged again; that second call returns at
                // the index-0 check and runs nothing.
                AccionesComboBox.SelectedIndex = 0;

            }
            catch (Exception ex)
            {
                BaseUtil.LogException(ex);
            }
        }

        /// <summary>
        /// Exports the products that GetProductosExportar returns for the selected category and
        /// provider ids to an .xlsx file the user picks. Cancelling the dialog writes nothing. Bold
        /// headers go in the first row, and the product code, description, cost and price go in
        /// columns 1 to 4.
        /// </summary>
        private void Crear_Productos_por_proveedor_o_categoria()
        {
            int? idCategoria = null, idProveedor = null;
            if (CategoriaComboBox.SelectedItem != null) idCategoria = (CategoriaComboBox.SelectedItem as Categoria).id;
            if (ProveedorComboBox.SelectedItem != null) idProveedor = (ProveedorComboBox.SelectedItem as Proveedor).id;

            List<ProductoVO> productos = new OrquestadorProductos().GetProductosExportar(idCategoria, idProveedor);

             System.Windows.Forms.SaveFileDialog dlg = new System.Windows.Forms.SaveFileDialog()
                    {

                        DefaultExt = ".xls",
                        Filter = "Excel 2007 (*.xlsx)|*.xlsx",
                    };


                    if (dlg.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                        return;


                    using (SpreadsheetLight.SLDocument document = new SpreadsheetLight.SLDocument())
                    {
                        int i = 2;
                        document.SetCellValue("A1", "Codigo");
                        document.SetCellStyle("A1", new SpreadsheetLight.SLStyle()
                        {
                            Font = new SpreadsheetLight.SLFont() { Bold = true }
                        });

                        document.SetCellValue("B1", "Descripcion");
                        document.SetCellStyle("B1", new SpreadsheetLight.SLStyle()
                        {
                            Font = new SpreadsheetLight.SLFont() { Bold = true }
                        });

                        document.SetCellValue("C1", "Costo");
                        document.SetCellStyle("C1", new SpreadsheetLight.SLStyle()
                        {
                            Font = new SpreadsheetLight.SLFont() { Bold = true }
                        });

                        document.SetCellValue("D1", "Precio Venta");
                        document.SetCellStyle("D1", new SpreadsheetLight.SLStyle()
                        {
                            Font = new SpreadsheetLight.SLFont() { Bold = true }
                        });

                        document.SetCellValue(StringTable.Lookup(-210814204), StringTable.Lookup(-210814195));
                        document.SetCellStyle(StringTable.Lookup(-210814204), new SpreadsheetLight.SLStyle()
                        {
                            Font = new SpreadsheetLight.SLFont() { Bold = true }
                        });

                        document.SetCellValue(StringTable.Lookup(-210814185), StringTable.Lookup(-210814176));
                        document.SetCellStyle(StringTable.Lookup(-210814185), new SpreadsheetLight.SLStyle()
                        {
                            Font = new SpreadsheetLight.SLFont() { Bold = true }
                        });

                        // Values start at row 2 under the bold headers. A product without a cost
                        // or price (none bought yet) gets 0, which the import reads from an empty
                        // cell too.
                        foreach (var p in productos)
                        {                            
                            document.SetCellValue(i, 1, p.codigo);
                            document.SetCellValue(i, 2, p.descripcion);                          
                            document.SetCellValue(i, 3, p.costoPromedio ?? 0);
                            document.SetCellValue(i, 4, p.precio ?? 0);
                            i++;
                        }
                        document.SaveAs(dlg.FileName);

                    }
        }

        /// <summary>
        /// Imports prices from an .xlsx file in the layout that
        /// Crear_Productos_por_proveedor_o_categoria writes: code, description, cost and price in
        /// columns 1 to 4, starting at row 2. Each row is applied through ActualizarPrecio. Rows
        /// that fail can be saved to a new workbook, and the updated products can then be published
        /// to branches.
        /// </summary>
        private void ImportarPreciosExcel()
        {
            OrquestadorProductos orq = new OrquestadorProductos();
            int? idCategoria = null, idProveedor = null;
            if (CategoriaComboBox.SelectedItem != null) idCategoria = (CategoriaComboBox.SelectedItem as Categoria).id;
            if (ProveedorComboBox.SelectedItem != null) idProveedor = (ProveedorComboBox.SelectedItem as Proveedor).id;

            orq.GetProductosExportar(idCategoria, idProveedor);

            System.Windows.Forms.OpenFileDialog dlg = new System.Windows.Forms.OpenFileDialog()
            {
                DefaultExt = ".xls",
                Filter = "Excel 2007 (*.xlsx)|*.xlsx",
            };

            if (dlg.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                return;

            List<ProductoVO> noActualizados = new List<ProductoVO>();
            List<ProductoVO> leidos = new List<ProductoVO>();
            List<Producto> actualizados = new List<Producto>();

            using (SpreadsheetLight.SLDocument document = new SpreadsheetLight.SLDocument(dlg.FileName))
            {
                SpreadsheetLight.SLWorksheetStatistics estadisticas = document.GetWorksheetStatistics();
                // Files with more than 50,000 rows or more than 10 columns are rejected before any
                // row is read. Returning inside the using block still disposes the document.
                if (estadisticas.NumberOfRows > 50000)
                {
                    MessageBox.Show(StringTable.Lookup(-210814157), StringTable.Lookup(-210814096), MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                if (estadisticas.NumberOfColumns > 10)
                {
                    MessageBox.Show(StringTable.Lookup(-210814084), StringTable.Lookup(-210814096), MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                // Reads from row 2, below the header row, up to the last row the statistics
                // report.
                for (int fila = 2; fila <= estadisticas.NumberOfRows; fila++)
                {
                    ProductoVO p = new ProductoVO()
                    {
                        codigo = document.GetCellValueAsString(fila, 1),
                        descripcion = document.GetCellValueAsString(fila, 2),
                        costoPromedio = document.GetCellValueAsDecimal(fila, 3),
                        precio = document.GetCellValueAsDecimal(fila, 4)
                    };

                    // Reading stops at the first row with a blank code. With codes in rows 2 to 5,
                    // row 6 blank and another code in row 7, only four rows are read.
                    if (p.codigo == null || p.codigo.Trim().Length == 0)
                        break;

                    leidos.Add(p);
                }

                if (leidos.Count == 0)
                {
                    MessageBox.Show(StringTable.Lookup(-210814024), StringTable.Lookup(-210814096), MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                if (MessageBox.Show(string.Format(StringTable.Lookup(-210813960), leidos.Count), StringTable.Lookup(-210815949), MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes)
                    return;

                // ActualizarPrecio returns the updated product, or null when it did not update.
                // Null rows are kept in noActualizados and written out below.
                foreach (var p in leidos)
                {
                    Producto actualizado = orq.ActualizarPrecio(p);
                    if (actualizado != null)
                        actualizados.Add(actualizado);
                    else
                        noActualizados.Add(p);
                }

                // Refreshes the cached price lists once, after every row has been applied.
                Cache.RefrescarCachePreciosListas(false);
            }

            if (noActualizados.Count > 0)
            {
                MessageBox.Show(StringTable.Lookup(-210815924), StringTable.Lookup(-210815892), MessageBoxButton.OK, MessageBoxImage.Warning);

                System.Windows.Forms.SaveFileDialog dlgGuardar = new System.Windows.Forms.SaveFileDialog()
                {
                    DefaultExt = ".xls",
                    Filter = "Excel 2007 (*.xlsx)|*.xlsx",
                };

                // Cancelling this save dialog also skips the branch publishing prompt below,
                // because the method returns here.
                if (dlgGuardar.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                    return;

                using (SpreadsheetLight.SLDocument document = new SpreadsheetLight.SLDocument())
                {
                    int i = 2;
                    document.SetCellValue("A1", "Codigo");
                    document.SetCellStyle("A1", new SpreadsheetLight.SLStyle()
                    {
                        Font = new SpreadsheetLight.SLFont() { Bold = true }
                    });

                    document.SetCellValue("B1", "Descripcion");
                    document.SetCellStyle("B1", new SpreadsheetLight.SLStyle()
                    {
                        Font = new SpreadsheetLight.SLFont() { Bold = true }
                    });

                    document.SetCellValue("C1", "Costo");
                    document.SetCellStyle("C1", new SpreadsheetLight.SLStyle()
                    {
                        Font = new SpreadsheetLight.SLFont() { Bold = true }
                    });

                    document.SetCellValue("D1", StringTable.Lookup(-210815868));
                    document.SetCellStyle("D1", new SpreadsheetLight.SLStyle()
                    {
                        Font = new SpreadsheetLight.SLFont() { Bold = true }
                    });

                    foreach (var p in noActualizados)
                    {
                        document.SetCellValue(i, 1, p.codigo);
                        document.SetCellValue(i, 2, p.descripcion);
                        document.SetCellValue(i, 3, p.costoPromedio.Value);
                        document.SetCellValue(i, 4, p.precio.Value);
                        i++;
                    }
                    document.SaveAs(dlgGuardar.FileName);
                }
            }

            // Asks about publishing only when branches are enabled. Only the products that
            // ActualizarPrecio returned go into the XML.
            if (ElleVex.Modelo.Sucursales.Habilitado && MessageBox.Show(StringTable.Lookup(-210815855), StringTable.Lookup(-210815776), MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                StringBuilder productos = new StringBuilder();
                foreach (var producto in actualizados)
                {
                    productos.AppendLine(ElleVex.Modelo.Sucursales.GenerarXML(producto, AccionSucursales.Guardar, false, true));
                }

                // The file name is built from a looked-up format and the current time, and the XML
                // is appended to that file.
                string archivo = string.Format(StringTable.Lookup(-210815762), DateTime.Now.ToString(StringTable.Lookup(-210815738)));
                File.AppendAllText(archivo, productos.ToString());
                ControlPublicarCambiosSucursales control = new ControlPublicarCambiosSucursales(archivo, false);
                Window frm = Util.CrearPopup(StringTable.Lookup(-210820216),
                            420,
                            400,
                            control,
                            false, false);
                frm.ShowDialog();
            }
        }

        /// <summary>
        /// Reactivates checked rows. It requires the annulled filter to be on, so the grid is
        /// listing annulled products; a null IsChecked skips that check. After activation it clears
        /// the marks and reruns the search.
        /// </summary>
        private void ActivarSeleccionados()
        {
            if (EliminadosCheckBox.IsChecked.HasValue)
            {
                if (!EliminadosCheckBox.IsChecked.Value)
                {
                    Util.ShowWarning("Productos", StringTable.Lookup(-210815691));
                    return;
                }
            }

            // The query is lazy. The count, the activation call and the loop that clears marks
            // each enumerate the checked rows again.
            var where = ProductosDataGrid.ItemsSource
                .Cast<Producto>()
                .Where(p => p.Seleccionado);

            int c = where.Count();

            if (c < 1)
            {
                Util.ShowWarning("Productos", "No hay productos seleccionados.");
                return;
            }

            if (!Util.ShowQuestion("Productos", string.Format(StringTable.Lookup(-210815636), c)))
                return;

            _orquestador.ActivarProductos(where);
            Util.ShowInfo("Productos", string.Format("Se Activaron {0} productos con exito.", c));

            foreach (var item in where)
            {
                item.Seleccionado = false;
            }

            EjecutarBusqueda();
        }

        /// <summary>
        /// Deletes the images of the checked rows after a confirmation that shows their count, then
        /// clears the marks and reruns the search.
        /// </summary>
        private void KillSelected()
        {

            var where = ProductosDataGrid.ItemsSource
                .Cast<Producto>()
                .Where(p => p.Seleccionado);

            var c = (from productos in @where
                     where productos.Seleccionado
                     select productos.id).Count();

            if (c < 1)
            {
                Util.ShowWarning("Eliminar Imagenes", "No hay productos seleccionados.");
                return;
            }


            if (!Util.ShowQuestion("Eliminar Imagenes", string.Format("Usted ha seleccionado {0} producto(s).", c)))
                return;

            _orquestador.EliminarFoto(where);
            Util.ShowInfo("Eliminar Imagenes", string.Format("Se eliminaron {0} Imagenes con exito.", c));

            foreach (var item in where)
            {
                item.Seleccionado = false;

            }

            EjecutarBusqueda();
        }

        /// <summary>
        /// Returns the price from the list whose id is stored in segundoPrecioEtiqueta, or null
        /// when the setting is empty or that price is not above 0. It requires p.precio to have a
        /// value. Without decimals the "#,#" format rounds and groups, so 1234.5 becomes "1,235"
        /// under a culture that uses commas.
        /// </summary>
        private string CalcularSegundoPrecio(Producto p)
        {
            //Para cuando el precio esta indicado en la variable global de configuraciones.
            decimal precioOferta = 0m;
            if (!string.IsNullOrEmpty(ElleVex.Modelo.Cache.Configuraciones.segundoPrecioEtiqueta))
            {

                var lista2 = int.Parse(ElleVex.Modelo.Cache.Configuraciones.segundoPrecioEtiqueta);
                var of1 = new OrquestadorFacturacion();
                precioOferta = of1.GetPrecioFromLista(lista2, p.id, p.precio.Value);
            }

            if (!(precioOferta > 0m))
                return null;

            if (!ElleVex.Modelo.Cache.Configuraciones.EtiquetaPrecioSinDecimales)
                return precioOferta.ToString(StringTable.Lookup(-210815439));

            return precioOferta.ToString("#,#");
        }

        /// <summary>
        /// Only in clothing mode; otherwise, or without a size, the label gets null.
        /// </summary>
        private string CalcularTalle(Producto p)
        {
            if (!Cache.EsIndumentaria || p.Talle == null) return null;
            return p.Talle.descripcion;
        }

        private string CalcularColor(Producto p)
        {
            if (!Cache.EsIndumentaria || p.Color == null) return null;
            return p.Color.descripcion;
        }

        /// <summary>
        /// Builds the label data, with cantidad taken from stock. stock must have a value, which
        /// the queries in IncorporarFaltantesProductos ensure.
        /// </summary>
        private ProductoVO TransformToProductoVO(Producto input)
        {
            return new ProductoVO()
            {
                cantidad = input.stock.Value,
                descripcion = input.descripcion,
                codigo = input.codigo,
                precio = input.precio,
                precio2String = CalcularSegundoPrecio(input),
                talle = CalcularTalle(input),
                color = CalcularColor(input)
            };
        }

        /// <summary>
        /// Prints labels for checked rows with positive stock, excluding TICKET_VENTA. The quantity
        /// is the sum of their stock.
        /// </summary>
        private void IncorporarFaltantesProductos()
        {
            List<ProductoVO> productosVO = ProductosDataGrid.ItemsSource
                .Cast<Producto>()
                .Where(p => p.Seleccionado && p.stock.HasValue && p.stock.Value > decimal.Zero && p.descripcion != null && p.descripcion != "TICKET_VENTA")
                .Select(p => TransformToProductoVO(p))
                .ToList();

            decimal totalSeleccionados = productosVO.Sum(p => p.cantidad);

            // A sum under 1 stops here, before the select-all option is offered. Two products with
            // 0.5 each sum to 1 and pass; a single product with 0.4 is rejected.
            if (totalSeleccionados < 1)
            {
                Util.ShowWarning("Incorporar Productos\nFaltantes en Tienda", "No hay productos seleccionados para incorporar en el Local.");
                return;
            }
            //Con el check de todos activado, se toman todos los productos existentes en la tienda.
            if (SeleccionarTodoCheckBox.IsChecked.HasValue)
            {
                // With the select-all box checked and confirmed, the list becomes every
                // non-annulled cached product with positive stock except TICKET_VENTA, and the
                // total is recomputed.
                if (SeleccionarTodoCheckBox.IsChecked.Value && Util.ShowQuestion("Incorporar Productos\nFaltantes en Tienda", "Esta seguro de Incorporar TODOS los productos?"))
                {
                    productosVO = ElleVex.Modelo.Cache.GetProductos()
                           .Where(p => !p.idUsuarioAnula.HasValue && p.stock.HasValue && p.stock.Value > decimal.Zero && p.descripcion != null && p.descripcion != "TICKET_VENTA")
                           .Select(p => TransformToProductoVO(p))
                           .ToList();
                    totalSeleccionados = productosVO.Sum(p => p.cantidad);
                }
            }

            // Convert.ToInt32 rounds a midpoint to the even number, so a total of 2.5 is shown as
            // 2.
            if (!Util.ShowQuestion("Incorporar Productos\nFaltantes en Tienda", string.Format("Usted ha seleccionado {0} para incorporar en el Local.", System.Convert.ToInt32(totalSeleccionados))))
                return;

            ImpresionHelper.ImprimirVarias(productosVO);

        }

        /// <summary>
        /// Deletes the checked rows. The confirmation text differs depending on whether the
        /// select-all box is checked.
        /// </summary>
        private void DeleteAllSelected()
        {
            try
            {
                var where = ProductosDataGrid.ItemsSource
                    .Cast<Producto>()
                    .Where(p => p.Seleccionado);

                var c = where.Count();

                if (c < 1)
                {
                    Util.ShowWarning("Eliminar Productos", "No hay productos seleccionados.");
                    return;
                }

                if (SeleccionarTodoCheckBox.IsChecked.Value)
                {
                    if (!Util.ShowQuestion("Eliminar Productos", string.Format("Usted ha seleccionado {0} producto(s).", c)))
                        return;
                }
                else if (!Util.ShowQuestion("Eliminar Productos", string.Format("Usted ha seleccionado {0} producto(s) (CON STOCK 0). Esta Seguro que Quiere Eliminar este(estos) producto(s)?", c)))
                    return;

                // The string returned by EliminarProductos is passed to ExportProductos as XML,
                // together with a listing of the checked rows.
                string notDeleted = _orquestador.EliminarProductos(where);
                StringBuilder lista = new StringBuilder();
                foreach (var item in where)
                {
                    lista.AppendLine(string.Format("{0}     -     {1}    -    {2}", item.codigo, item.descripcion, item.precio));
                }

                ExportProductos(notDeleted, c, lista.ToString());

                // The product cache is refreshed only when not running on SQL Server, then the
                // search reruns.
                if (!Cache.UsandoSQLServer)
                {
                    Cache.RefrescarCacheProductos(false);
                }

                RecargarBusqueda(true, false);
            }
            catch (Exception ex)
            {
                BaseUtil.LogException(ex);
            }
        }

        /// <summary>
        /// Shows the category and provider combos, plus the size, year and season controls in
        /// clothing mode. It does not rerun the search.
        /// </summary>
        private void MostrarFiltros_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                BusquedaLabel.Visibility = Visibility.Collapsed;
                CategoriaComboBox.Visibility = Visibility.Visible;
                ProveedorComboBox.Visibility = Visibility.Visible;
                if (Cache.EsIndumentaria)
                {
                    TalleComboBox.Visibility = Visibility.Visible;
                    AnioTextBox.Visibility = Visibility.Visible;
                    AnioLabel.Visibility = Visibility.Visible;
                    TemporadaComboBox.Visibility = Visibility.Visible;
                }
            }
            catch (Exception ex)
            {
                BaseUtil.LogException(ex);
            }
        }

        /// <summary>
        /// Hides the extra filters, resets them to index 0 and an empty year, and then reruns the
        /// search, so hidden filters never narrow the results.
        /// </summary>
        private void OcultarFiltros_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                BusquedaLabel.Visibility = Visibility.Visible;
                CategoriaComboBox.Visibility = Visibility.Collapsed;
                ProveedorComboBox.Visibility = Visibility.Collapsed;
                CategoriaComboBox.SelectedIndex = 0;
                ProveedorComboBox.SelectedIndex = 0;
                if (Cache.EsIndumentaria)
                {
                    TalleComboBox.SelectedIndex = 0;
                    TalleComboBox.Visibility = Visibility.Collapsed;
                    AnioTextBox.Visibility = Visibility.Collapsed;
                    AnioTextBox.Text = string.Empty;
                    AnioLabel.Visibility = Visibility.Collapsed;
                    TemporadaComboBox.Visibility = Visibility.Collapsed;
                    TemporadaComboBox.SelectedIndex = 0;
                }
                EjecutarBusqueda();
            }
            catch (Exception ex)
            {
                BaseUtil.LogException(ex);
            }
        }

        private void btnInfo_Click(object sender, RoutedEventArgs e)
        {
            AbrirInfo();
        }

        /// <summary>
        /// Outside clothing mode the popup is half the maximum width, but at least 600: a maximum
        /// of 1000 gives 600, and 1600 gives 800.
        /// </summary>
        private void AbrirInfo()
        {
            try
            {
                double ancho = Util.PopupMaxWidth;
                if (!Cache.EsIndumentaria)
                    ancho = Util.PopupMaxWidth / 2 < 600 ? 600 : Util.PopupMaxWidth / 2;

                Window w = Util.CrearPopup(StringTable.Lookup(-210815158),
                                    ancho,
                                    Util.PopupMaxHeight,
                                    new ControlInfoProducto(),
                                    false, false);
                w.ShowDialog();
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        /// <summary>
        /// Checked rows take priority and go to DeleteAllSelected. Without any, the single selected
        /// row is deleted, with SelectedProducto filled from the grid if it is still null.
        /// TICKET_VENTA is refused after trimming and lowercasing its description.
        /// </summary>
        private void btnEliminar_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                int seleccionados = ProductosDataGrid.ItemsSource
                    .Cast<Producto>()
                    .Where(p => p.Seleccionado)
                    .Count();

                if (ProductosDataGrid.SelectedIndex < 0 && seleccionados == 0)
                {
                    Util.ShowWarning("Información", "Debe seleccionar el Producto a Eliminar.");
                    return;
                }

                if (seleccionados > 0)
                {
                    DeleteAllSelected();
                }
                else
                {
                    if (SelectedProducto == null && ProductosDataGrid.SelectedItem != null)
                    {
                        SelectedProducto = ProductosDataGrid.SelectedItem as Producto;
                    }

                    if (SelectedProducto.descripcion.Trim().ToLower() == "ticket_venta")
                    {
                        Util.ShowWarning("Eliminar Productos", "Producto sin acceso administrativo.");
                        return;
                    }

                    EliminarProducto(SelectedProducto);
                }

                e.Handled = true;
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        /// <summary>
        /// After confirmation, deletes the product and passes the result's branch XML on for
        /// publishing. It refreshes the cache when not on SQL Server, reloads the search and clears
        /// SelectedProducto.
        /// </summary>
        private void EliminarProducto(Producto producto)
        {
            string mensaje = string.Format("¿Está seguro que desea eliminar el producto {0}?",
                                               producto.codigo);

            if (Util.ShowQuestion("Eliminar Producto", mensaje))
            {

                try
                {
                    ResultadoOperacion result = _orquestador.EliminarProducto(producto);
                    XmlSucursalesBusquedaCancelada(result);

                    if (!Cache.UsandoSQLServer)
                    {
                        Cache.RefrescarCacheProductos(false);
                    }
                    RecargarBusqueda(true, false);
                    SelectedProducto = null;

                }
                catch (Exception ex)
                {
                    Util.HandleException(ex);
                }
            }
        }

        /// <summary>
        /// Publishes only when branches are enabled, the result carries XML and extended security
        /// is off. Each call appends to ListaPromoPrecio.xml in the working directory and opens a
        /// modal publishing popup.
        /// </summary>
        void XmlSucursalesBusquedaCancelada(ResultadoOperacion resultado)
        {
            try
            {
                if (ElleVex.Modelo.Sucursales.Habilitado && !string.IsNullOrEmpty(resultado.XmlSucursales)
                    && !Cache.Configuraciones.UsaSeguridadExtendida)
                {
                    string archivo = string.Format("ListaPromoPrecio.xml",
                                                resultado.Id);
                    File.AppendAllText(archivo, resultado.XmlSucursales);
                    ControlPublicarCambiosSucursales control = new ControlPublicarCambiosSucursales(archivo, false);



                    Window frm = Util.CrearPopup(StringTable.Lookup(-210820216),
                                420,
                                400,
                                control,
                                false, false);
                    frm.ShowDialog();
                }
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }


        /// <summary>
        /// Works from SelectedProducto, which SelectionChanged keeps up to date, and warns when no
        /// row has been selected.
        /// </summary>
        private void btnVer_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (SelectedProducto == null)
                {
                    Util.ShowWarning("VER", "Debe seleccionar un registro a editar.");
                    return;
                }
                AbrirInfoProducto(SelectedProducto);
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);

            }
        }


        /// <summary>
        /// Uses the same width rule as AbrirInfo. After the modal closes it reruns the search so
        /// any edits show up in the grid.
        /// </summary>
        private void AbrirInfoProducto(Producto producto)
        {
            double ancho = Util.PopupMaxWidth;
            if (!Cache.EsIndumentaria)
                ancho = Util.PopupMaxWidth / 2 < 600 ? 600 : Util.PopupMaxWidth / 2;

            Window w = Util.CrearPopup("INFORMACION DEL PRODUCTO",
                                ancho,
                                Util.PopupMaxHeight,
                                new ControlInfoProducto(producto),
                                false, false);
            w.ShowDialog();

            RecargarBusqueda(true, false);

        }

        /// <summary>
        /// Toggling the annulled filter reruns the search, because ProductosDelFiltro shows either
        /// annulled or active products, never both.
        /// </summary>
        private void chkEliminados_Checked(object sender, RoutedEventArgs e)
        {
            EjecutarBusqueda();
        }

        private void chkEliminados_Unchecked(object sender, RoutedEventArgs e)
        {
            EjecutarBusqueda();
        }

        #region IPageControlContract

        /// <summary>
        /// False hides parent products from the search. Changing it takes effect on the next count
        /// or page request.
        /// </summary>
        private bool _mostrarProductosPadre = false;

        /// <summary>
        /// With true the search also lists the parent articles of the variants.
        /// </summary>
        public void MostrarOcultarProductosPadre(bool mostrar)
        {
            _mostrarProductosPadre = mostrar;
        }

        /// <summary>
        /// Counts the whole filtered sequence. Together with GetRecordsBy it lets the paging
        /// control work out the number of pages.
        /// </summary>
        public int GetTotalCount(object filterTag)
        {
            return ProductosDelFiltro(filterTag as FilterTagProductos).Count();
        }

        public ICollection<object> GetRecordsBy(int startingIndex, int numberOfRecords, object filterTag)
        {
            // Reruns the full query and then skips and takes. A startingIndex of 40 with 20
            // records returns matches 41 to 60. A tag that is not a FilterTagProductos yields an
            // empty list.
            return ProductosDelFiltro(filterTag as FilterTagProductos).Skip(startingIndex).Take(numberOfRecords).Cast<object>().ToList();
        }

        /// <summary>
        /// The cached products that FillGrid's filter selects; ids 0 and -1 are the combos' "all"
        /// entries, and a Temporada of -1 means any season.
        /// </summary>
        private IEnumerable<Producto> ProductosDelFiltro(FilterTagProductos filtro)
        {
            // A missing tag yields no products, so the count is 0.
            if (filtro == null)
                return Enumerable.Empty<Producto>();

            string texto = (filtro.Filtro ?? string.Empty).ToLower();
            // A null Eliminados counts as false, so only active products are listed.
            bool eliminados = filtro.Eliminados == true;

            // Annulled status must equal the Eliminados flag exactly. Parent products are shown
            // only when enabled, and text matching follows FiltrarProductos. Category, provider
            // and size filter only for ids above 0, so null, 0 and -1 skip them. A null Anio skips
            // the year, and a Temporada of -1 accepts any season.
            return Cache.GetProductos().Where(p =>
                p.idUsuarioAnula.HasValue == eliminados
                && (_mostrarProductosPadre || !p.esProductoPadre)
                && (texto.Length == 0 || p.NombreCompleto.ToLower().Contains(texto)
                    || p.NombreCompleto.ToLower().Replace(" ", string.Empty).Contains(texto.Replace(" ", string.Empty)))
                && (!(filtro.IdCategoria > 0) || (p.Categoria != null && p.Categoria.id == filtro.IdCategoria))
                && (!(filtro.IdProveedor > 0) || p.idProveedor == filtro.IdProveedor)
                && (!(filtro.IdTalle > 0) || p.idTalle == filtro.IdTalle)
                && (!filtro.Anio.HasValue || p.anio == filtro.Anio)
                && (filtro.Temporada == -1 || p.temporada == filtro.Temporada));
        }

        #endregion
    }
}
