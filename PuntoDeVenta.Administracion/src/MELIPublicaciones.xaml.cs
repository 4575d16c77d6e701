/*
 * Lists the shop's MercadoLibre listings in a grid and runs the listing actions through one
 * OrquestadorMELI. On load it first makes sure a valid token is in Cache, opening MELILogin when
 * needed, and asks its host to close if none is obtained. Publishing a product takes several steps
 * in order: search by code to fill _producto, pick a category and photos, then publish. Each
 * action that can change listings reloads the grid afterwards, and every handler passes its
 * exceptions to Util.HandleException.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using BaseLibrary;
using BaseLibrary.MELI;
using ElleVex.Entities;
using ElleVex.Modelo;
using ElleVex.Modelo.Entities;
using Wpf.Library;

namespace PuntoDeVenta
{
    /// <summary>
    /// The MercadoLibre listings of this shop: the ones published (modify, relist, pause,
    /// remove) and the publishing of a product with its category and photos. Sales and settings
    /// open from here.
    /// </summary>
    public sealed partial class MELIPublicaciones : UserControl, IPopupChild, IPopupChildClose
    {
        /// <summary>
        /// One instance serves every action of this control, so all calls go through the same
        /// object.
        /// </summary>
        private readonly OrquestadorMELI _orquestador = new OrquestadorMELI();
        /// <summary>
        /// Set by BuscarProducto_Click and set back to null when a search finds nothing; the
        /// category, photo and publish actions refuse to run while it is null.
        /// </summary>
        private ProductoVO _producto;

        /// <summary>
        /// Raised with true when no valid MercadoLibre token can be obtained, so the popup that
        /// hosts this control can close it.
        /// </summary>
        public event EventHandler<GenericEventArgs<bool>> DebeCerrar;

        public MELIPublicaciones()
        {
            InitializeComponent();
            // The work runs on Loaded and not in the constructor, so the login dialog opens only
            // once the control is shown.
            Loaded += MELIPublicaciones_Loaded;
        }

        private void MELIPublicaciones_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // The token is checked before and after the login dialog: the first check decides
                // whether to ask the user to sign in, and the second shows whether that sign-in
                // worked.
                if (!Cache.IsMELITokenValid())
                    new MELILogin(false).ShowDialog();
                if (!Cache.IsMELITokenValid())
                {
                    if (DebeCerrar != null)
                        DebeCerrar(this, new GenericEventArgs<bool>(true));
                    return;
                }
                // Header/footer and favourites are set up before the listings are loaded.
                _orquestador.InicializarHeaderFooter();
                _orquestador.InicializarFavoritos();
                CargarPublicaciones();
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        private void CargarPublicaciones()
        {
            // ToList takes a snapshot of the listings; each reload replaces the grid's source with
            // a new list.
            PublicacionesGrid.ItemsSource = _orquestador.ObtenerPublicaciones().ToList();
        }

        /// <summary>
        /// Warns and returns null when no row is selected; every caller simply stops on null.
        /// </summary>
        private MELIPublicacion Seleccionada()
        {
            MELIPublicacion publicacion = PublicacionesGrid.SelectedItem as MELIPublicacion;
            if (publicacion == null)
                Util.ShowWarning("MercadoLibre", "Seleccione una publicación.");
            return publicacion;
        }

        private void Abrir(string titulo, UserControl control)
        {
            // ShowDialog blocks until the popup closes, so a reload placed after this call sees
            // what the popup changed.
            Util.CrearPopup(titulo, Util.PopupMaxWidth, Util.PopupMaxHeight, control, false, false).ShowDialog();
        }

        private void Modificar_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                MELIPublicacion publicacion = Seleccionada();
                if (publicacion == null)
                    return;
                Abrir("Modificar publicación", new MELIModify(publicacion));
                CargarPublicaciones();
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        private void Republicar_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                MELIPublicacion publicacion = Seleccionada();
                if (publicacion == null)
                    return;
                // The listing is fetched again by its idMELI, so MELIRelist gets fresh data and
                // not the grid row.
                Abrir("Republicar", new MELIRelist(_orquestador.GetListing(publicacion.idMELI)));
                CargarPublicaciones();
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        private void Pausar_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                MELIPublicacion publicacion = Seleccionada();
                if (publicacion == null)
                    return;
                // Shows the message that EjecutarAccionMELI returns, then reloads the list.
                Util.ShowInfo("MercadoLibre", _orquestador.EjecutarAccionMELI(new[] { publicacion }, publicacion.idMELI, 2));
                CargarPublicaciones();
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        private void Eliminar_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                MELIPublicacion publicacion = Seleccionada();
                // The null check comes first, so the title is read only for a real selection;
                // answering no to the question ends the handler without any change.
                if (publicacion == null || !Util.ShowQuestion("MercadoLibre", "¿Desea eliminar la publicación " + publicacion.titulo + "?"))
                    return;
                Util.ShowInfo("MercadoLibre", _orquestador.EjecutarAccionMELI(new[] { publicacion }, publicacion.idMELI, 3));
                // The local record is deleted only when the publication's estado is 3 after the
                // call; otherwise only the remote action and the reload take place.
                if (publicacion.estado == 3)
                    _orquestador.EliminarPublicacion(publicacion);
                CargarPublicaciones();
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        private void Ventas_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Abrir("Ventas MercadoLibre", new MELIVentas());
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        private void Configuracion_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Abrir("Configuración MercadoLibre", new MELIConfig());
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        private void CambiarUsuario_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Signing out first makes MELILogin ask for a new user; the list is reloaded only
                // if a valid token comes back, otherwise the grid keeps the previous user's rows.
                OrquestadorMELI.LogOut();
                new MELILogin(true).ShowDialog();
                if (Cache.IsMELITokenValid())
                    CargarPublicaciones();
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        private void BuscarProducto_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Searches with the trimmed text and keeps only the first product found with that
                // code.
                Producto producto = new OrquestadorProductos().ObtenerProductosCodigo(CodigoTextBox.Text.Trim()).FirstOrDefault();
                if (producto == null)
                {
                    _producto = null;
                    ProductoText.Text = "No se encontró el producto.";
                    return;
                }
                // A missing price becomes 0 in precioLista but stays null in precio, and a missing
                // stock becomes 0; for example precio null and stock 5 give precioLista 0,
                // cantidad 5, precio null.
                _producto = new ProductoVO
                {
                    id = producto.id,
                    codigo = producto.codigo,
                    descripcion = producto.descripcion,
                    precioLista = producto.precio ?? 0,
                    cantidad = producto.stock ?? 0,
                    precio = producto.precio
                };
                // The header/footer is loaded into the new product before the combo is bound to
                // it, and the notes of a previous publish are cleared.
                _orquestador.CargarHeaderFooter(_producto);
                TipoPublicacionCombo.DataContext = _producto;
                ProductoText.Text = producto.codigo + " - " + producto.descripcion;
                ObservacionesText.Text = string.Empty;
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        /// <summary>
        /// Warns when no product has been found yet; callers return on false.
        /// </summary>
        private bool HayProducto()
        {
            if (_producto == null)
                Util.ShowWarning("MercadoLibre", "Busque primero el producto a publicar.");
            return _producto != null;
        }

        private void Categoria_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!HayProducto())
                    return;
                MELICategorias categorias = new MELICategorias(0);
                // The handler is added before the popup opens, so a category picked in it reaches
                // Categoria_Seleccionada while the popup is still showing.
                categorias.AddCategorySelectedHandler(Categoria_Seleccionada);
                Abrir("Categoría MercadoLibre", categorias);
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        private void Categoria_Seleccionada(object sender, GenericEventArgs<Category> e)
        {
            // Stores the chosen category id on the current _producto, which HayProducto has
            // checked before the picker was opened.
            _orquestador.SetCategory(_producto, e.Valor.id);
        }

        private void Fotos_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!HayProducto())
                    return;
                Abrir("Fotos", new MELIFotos(_producto));
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        private void Publicar_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!HayProducto())
                    return;
                // Photos are uploaded before the listing itself; the notes that Upload leaves on
                // the product are then shown and the grid reloaded.
                _orquestador.UploadFotos(_producto);
                _orquestador.Upload(_producto);
                ObservacionesText.Text = _producto.MELIObservaciones;
                CargarPublicaciones();
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }
    }
}
