/*
 * Imports an order for a chosen client from an Excel sheet. The user first picks a client through
 * a search popup, which sets clienteSeleccionado. Only then can a file be chosen, and it must pass
 * an extension check and a layout check before the import starts. The import reads the sheet on a
 * BackgroundWorker, matches each row to a product by code or by name, and saves one Pedido with
 * its details through OrquestadorPedidos. UI work from the worker goes through the Dispatcher, and
 * on success DebeCerrar is raised to tell the host the import is done.
 */
namespace PuntoDeVenta
{
    using BaseLibrary;
    using ElleVex.Entities;
    using ElleVex.Modelo;
    using ElleVex.Modelo.Entities;
    using Microsoft.Win32;
    using SpreadsheetLight;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.IO;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Threading;
    using Wpf.Library;

    public sealed partial class ControlImportacionPedidos : UserControl, IPopupChild, IPopupChildClose
    {
        /// <summary>
        /// Written on the UI thread when a file is chosen, and read back from the worker through
        /// ObtenerRutaArchivo.
        /// </summary>
        private string rutaArchivo = string.Empty;
        /// <summary>
        /// Null until a client is picked in the search popup; cleared again when the client text
        /// box loses focus while empty.
        /// </summary>
        private Cliente clienteSeleccionado;
        private OrquestadorProductos orquestadorProductos;
        private OrquestadorPedidos orquestadorPedidos;
        private OrquestadorClientes orquestadorClientes;

        /// <summary>
        /// Raised with true after a successful import.
        /// </summary>
        public event EventHandler<GenericEventArgs<bool>> DebeCerrar;

        public ControlImportacionPedidos()
        {
            this.InitializeComponent();
            this.InicializarOrquestadores();
        }

        private void InicializarOrquestadores()
        {
            this.orquestadorProductos = new OrquestadorProductos();
            this.orquestadorPedidos = new OrquestadorPedidos();
            this.orquestadorClientes = new OrquestadorClientes();
        }

        private void btnImportar_Click(object sender, RoutedEventArgs e)
        {
            // Without a client there is nothing to attach the order to, so the file dialog is not
            // opened.
            if (this.clienteSeleccionado == null)
            {
                Util.ShowWarning("Importar Pedidos", "Primero debe elegir un cliente");
            }
            else
            {
                this.SeleccionarArchivo();
            }
        }

        private void SeleccionarArchivo()
        {
            try
            {
                OpenFileDialog dialog = new OpenFileDialog {
                    Filter = "Archivos de Excel|*.xls;*.xlsx"
                };
                bool? nullable = dialog.ShowDialog();
                // ShowDialog returns false or null when the dialog is cancelled, and both mean
                // nothing is imported.
                if (nullable.HasValue && nullable.Value)
                {
                    try
                    {
                        string extension = Path.GetExtension(dialog.FileName).ToLower();
                        // Two extensions are refused outright, before the file is opened.
                        if (extension == "<extension-no-admitida-1>" || extension == "<extension-no-admitida-2>")
                        {
                            Util.ShowWarning("Importar Pedidos", "<mensaje-extension-no-admitida>");
                            return;
                        }
                        // The path is stored before validation, so a file that fails the layout
                        // check still replaces the previous path.
                        this.rutaArchivo = dialog.FileName;
                        if (!this.ValidarFormatoArchivo(this.rutaArchivo))
                        {
                            Util.ShowWarning("Importar Pedidos", "<mensaje-formato-no-valido>");
                            return;
                        }
                        this.IniciarImportacion();
                    }
                    catch (Exception ex)
                    {
                        // Wrapping keeps the original error as InnerException while showing a
                        // file-reading message.
                        Util.HandleException(new ApplicationException("<mensaje-error-lectura-archivo>", ex));
                    }
                }
            }
            catch (Exception exception)
            {
                Util.HandleException(exception);
            }
        }

        /// <summary>
        /// Samples the top-left block, rows 1 to 9 and columns A to I, and counts the non-empty
        /// cells in each row. The file passes when more than one of those rows has three or more
        /// filled cells. For example, a header row with 4 filled cells plus one data row with 3
        /// passes, while a single filled row fails. FileShare.ReadWrite lets the file be read while
        /// another program keeps it open.
        /// </summary>
        private bool ValidarFormatoArchivo(string ruta)
        {
            using (FileStream stream = File.Open(ruta, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                SLDocument document = new SLDocument(stream);
                Dictionary<int, int> celdasLlenasPorFila = new Dictionary<int, int>();
                int celdasLlenas = 0;
                for (int i = 1; i < 10; i++)
                {
                    for (char ch = 'a'; ch < 'j'; ch = (char) (ch + '\x0001'))
                    {
                        if (!string.IsNullOrEmpty(document.GetCellValueAsString(ch.ToString().ToUpper() + i.ToString())))
                        {
                            celdasLlenas++;
                        }
                    }
                    celdasLlenasPorFila.Add(i, celdasLlenas);
                    celdasLlenas = 0;
                }
                return (celdasLlenasPorFila.Where<KeyValuePair<int, int>>(fila => fila.Value >= 3).Any<KeyValuePair<int, int>>() && (celdasLlenasPorFila.Where<KeyValuePair<int, int>>(fila => fila.Value >= 3).Count<KeyValuePair<int, int>>() > 1));
            }
        }

        private void IniciarImportacion()
        {
            // The wait indicator shown here is stopped by the worker path, either in
            // FinalizarImportacion, on the empty-sheet branch or in the catch blocks.
            Util.Wait();
            BackgroundWorker worker = new BackgroundWorker();
            worker.DoWork += new DoWorkEventHandler(this.worker_DoWork);
            worker.RunWorkerAsync();
        }

        private void worker_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                // The path is fetched through the Dispatcher because the field belongs to the
                // control owned by the UI thread.
                this.ImportarPedidos(this.ObtenerRutaArchivo());
            }
            catch (Exception exception)
            {
                // Errors are only logged, not shown. The wait indicator is stopped on the UI
                // thread so the screen is released.
                base.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() => Util.StopWait()));
                BaseUtil.LogException(exception);
            }
        }

        private void ImportarPedidos(string ruta)
        {
            try
            {
                string nombre = string.Empty;
                string codigo = string.Empty;
                int cantidad = 0;
                int filasLeidas = 0;
                decimal precio = 0M;
                List<PedidoDetalle> detalles = new List<PedidoDetalle>();
                char columnaCodigo = 'a';
                char columnaNombre = 'b';
                char columnaCantidad = 'c';
                using (FileStream stream = File.Open(ruta, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    SLDocument document = new SLDocument(stream);
                    int numberOfRows = document.GetWorksheetStatistics().NumberOfRows;
                    // Row 1 is treated as a header, so reading starts at row 2 and runs through
                    // the last row reported by the sheet statistics. Column A holds the code, B
                    // the name and C the quantity.
                    for (int i = 2; numberOfRows >= i; i++)
                    {
                        if (columnaCodigo.ToString() != "0")
                        {
                            codigo = document.GetCellValueAsString(columnaCodigo.ToString().ToUpper() + i.ToString());
                        }
                        if (columnaNombre.ToString() != "0")
                        {
                            nombre = document.GetCellValueAsString(columnaNombre.ToString().ToUpper() + i.ToString());
                        }
                        // The code lookup wins, and the name lookup runs only when the code lookup
                        // returns no product. If both miss, producto stays null.
                        Producto producto = this.orquestadorProductos.ObtenerProductoCompletoByCodigo(codigo).Valores ?? this.orquestadorProductos.ObtenerProductoPorNombre(nombre).Valores;
                        if (columnaCantidad.ToString() != "0")
                        {
                            // If column C is empty in a row, cantidad keeps the previous row's quantity
                            // because it is not reset.
                            cantidad = document.GetCellValueAsInt32(columnaCantidad.ToString().ToUpper() + i.ToString());
                        }
                        // An unmatched product, or one without a price, gets a price of 0.
                        precio = (producto == null) ? 0M : (producto.precio.HasValue ? producto.precio.Value : 0M);
                        // Unmatched rows are still kept, with idProducto 0 and the name from the
                        // sheet. total is quantity times price rounded to 2 decimals, for example
                        // 3 × 12.50 = 37.50.
                        detalles.Add(new PedidoDetalle
                        {
                            cantidad = cantidad,
                            idProducto = (producto == null) ? 0 : producto.id,
                            nombreProducto = (producto == null) ? nombre : producto.descripcion,
                            precio = precio,
                            total = Math.Round(cantidad * precio, 2)
                        });
                        filasLeidas++;
                    }
                    // filasLeidas counts every row read, including blank ones, so this is zero only when
                    // the sheet has no rows after the header.
                    if (filasLeidas == 0)
                    {
                        Util.StopWait();
                        Util.ShowWarning("Importar Pedidos", "No se Encontraron Pedidos Para Importar");
                    }
                    else
                    {
                        // The order number joins the client's nombre with the current time to the
                        // minute. The order total is the sum of the line totals.
                        Pedido pedido = new Pedido {
                            emitido = false,
                            fecha = DateTime.Now,
                            idCliente = new int?(this.clienteSeleccionado.id),
                            numero = string.Format("{0}-{1}", this.clienteSeleccionado.nombre, DateTime.Now.ToString("yyyy/MM/dd HH:mm")),
                            total = detalles.Sum<PedidoDetalle>(detalle => detalle.total)
                        };
                        // Saving happens on the worker thread; only the completion step is sent
                        // back to the UI thread.
                        this.orquestadorPedidos.AgregarPedido(pedido, detalles);
                        base.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(this.FinalizarImportacion));
                    }
                }
            }
            catch (Exception exception)
            {
                base.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() => Util.StopWait()));
                BaseUtil.LogException(exception);
            }
        }

        private string ObtenerRutaArchivo()
        {
            string ruta = string.Empty;
            // Invoke is synchronous, so ruta is assigned before it is returned.
            base.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() => ruta = this.rutaArchivo));
            return ruta;
        }

        private void txtCliente_KeyUp(object sender, KeyEventArgs e)
        {
            this.BuscarCliente();
        }

        private void btnBuscarCliente_Click(object sender, RoutedEventArgs e)
        {
            this.BuscarCliente();
        }

        private void FinalizarImportacion()
        {
            Util.StopWait();
            Util.ShowInfo("Importar Pedidos", "Se imporat ron correctamente los Pedidos");
            // DebeCerrar is raised only if something has subscribed to it.
            if (this.DebeCerrar != null)
            {
                this.DebeCerrar(this, new GenericEventArgs<bool>(true));
            }
        }

        private void BuscarCliente()
        {
            try
            {
                ControlBuscadorClientes modulo = new ControlBuscadorClientes(this.txtCliente.Text);
                Popup popup = Util.CrearPopup("Búsqueda y Selección de Cliente", 680.0, 480.0, modulo, false, false);
                // The handler is attached before Buscar(true) runs and before the modal dialog
                // opens, so a client chosen at any point in the popup reaches
                // buscador_ClienteSeleccionado.
                modulo.clienteHallado += new EventHandler<GenericEventArgs<Cliente>>(this.buscador_ClienteSeleccionado);
                this.UpdateLayout();
                modulo.textoBuscar.Focus();
                modulo.Buscar(true);
                popup.ShowDialog();
            }
            catch (Exception exception)
            {
                Util.HandleException(exception);
            }
        }

        private void buscador_ClienteSeleccionado(object sender, GenericEventArgs<Cliente> e)
        {
            try
            {
                this.clienteSeleccionado = e.Valor;
                // The box shows razonSocial, while the order number is built from nombre.
                this.txtCliente.Text = this.clienteSeleccionado.razonSocial;
            }
            catch (Exception exception)
            {
                Util.HandleException(exception);
            }
        }

        private void txtCliente_LostFocus(object sender, RoutedEventArgs e)
        {
            // Emptying the text drops the selection, so btnImportar asks for a client again.
            if (string.IsNullOrEmpty(this.txtCliente.Text))
            {
                this.clienteSeleccionado = null;
            }
        }
    }
}
