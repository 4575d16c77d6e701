/*
 * Builds an unemitted order (Pedido) for a chosen client from an .xlsx spreadsheet. The user first
 * picks a client through a search popup, which sets the cliente field. Only after that can a file
 * be chosen; its path is stored in archivoImportacion and the sheet's shape is checked. The sheet
 * is then read on a BackgroundWorker thread, where each row's code or name is looked up as a
 * product and turned into an order line. The worker reaches back to the UI thread through the
 * Dispatcher to read the path, stop the wait indicator and show messages. On success it raises
 * DebeCerrar with true.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using ElleVex.Entities;
using ElleVex.Modelo;
using ElleVex.Modelo.Entities;
using Microsoft.Win32;
using SpreadsheetLight;

using Wpf.Library;

using BaseLibrary;
using System.Windows.Threading;
using Pedido = ElleVex.Modelo.Entities.Pedido;
using PedidoDetalle = ElleVex.Modelo.Entities.PedidoDetalle;

namespace PuntoDeVenta
{
    /// <summary>
    /// Interaction logic for ControlImportacionPedidos.xaml
    /// </summary>
    public sealed partial class ControlImportacionPedidos : UserControl, IPopupChild, IPopupChildClose
    {
        #region Variables

        /// <summary>
        /// Selected client. It is set by cliente_BuscarCliente and cleared when the text box is
        /// left empty. It must be non-null before a file can be chosen, and the worker thread reads
        /// it when building the order.
        /// </summary>
        Cliente cliente;
        OrquestadorProductos om;
        OrquestadorPedidos op;
        OrquestadorClientes oc;
        /// <summary>
        /// Path of the chosen file. It is written on the UI thread and read by the worker only
        /// through ObtenerArchivoImportacion.
        /// </summary>
        string archivoImportacion = string.Empty;
        /// <summary>
        /// Raised with true after a successful import, from CargaCorrecta on the UI thread.
        /// </summary>
        public event EventHandler<GenericEventArgs<bool>> DebeCerrar;

        #endregion //Variables
        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        public ControlImportacionPedidos()
        {
            InitializeComponent();
            IniciarControles();
        }

        #endregion //Constructor

        #region Private Methods

        /// <summary>
        /// Inicialización de las variables
        /// </summary>
        private void IniciarControles()
        {
            // The three orchestrators are created once and reused for every import and lookup made
            // by this control.
            om = new OrquestadorProductos();
            op = new OrquestadorPedidos();
            oc = new OrquestadorClientes();
        }

        /// <summary>
        /// Evento que se dispara al presionar el boton de importar. Exige que haya un cliente seleccionado antes de buscar el archivo.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void cmdBuscarArchivo_Click(object sender, RoutedEventArgs e)
        {
            // Without a client the order could not be assigned, so the file dialog is never
            // opened.
            if (cliente == null)
            {
                Util.ShowWarning("Seleccione un cliente", "Seleccione un cliente del listado antes de seguir");
                return;
            }
            BuscarArchivo();
        }
        /// <summary>
        /// Permite buscar un archivo y guarda su direccion en la variable "archivoImportacion".
        /// Chequea que la extension del archivo sea la permitida (.xlsx) y que la planilla tenga las columnas necesarias,
        /// luego inicia la importacion.
        /// </summary>
        private void BuscarArchivo()
        {
            try
            {
                OpenFileDialog dialog = new OpenFileDialog();
                dialog.Filter = "Microsoft Excel | *.xlsx ";
                bool? result = dialog.ShowDialog();
                if (result.HasValue && result.Value)
                {
                    try
                    {
                        string extension = System.IO.Path.GetExtension(dialog.FileName).ToLower();
                        // The extension is lower-cased first, so ".XLS" or ".CSV" is rejected as
                        // well.
                        if (extension == ".xls" || extension == ".csv")
                        {
                            Util.ShowWarning("Formato de archivo no válido", "Solo se puede importar archivos con extensión xlsx, Abra el archivo excel y Guardelo como 'xlsx' y vuelva a ejecutar el programa.");
                            return;
                        }
                        // The path is kept even when the check below fails. The next accepted
                        // selection overwrites it.
                        archivoImportacion = dialog.FileName;
                        if (!ChequearCantidadColumnasArchivo(archivoImportacion))
                        {
                            Util.ShowWarning("Formato de archivo no válido", "El archivo deberá tener por lo menos 2 columnas, codigo de producto y cantidad de producto.");
                            return;
                        }
                        ImportarArchivo();

                    }
                    catch (Exception ex)
                    {
                        // Failures while opening or reading the spreadsheet are wrapped with a
                        // message asking for an xlsx file.
                        Util.HandleException(new ApplicationException("Importe un archivo con formato xlsx", ex));
                    }
                }
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        /// <summary>
        /// Scans rows 1 to 9 and columns A to I (the char loop stops before 'j'), counting the
        /// non-empty cells of each row into fil, keyed by row number. Returns true only when more
        /// than one row has at least 3 filled cells. For example, rows 1 and 2 with A, B and C
        /// filled give two entries of 3, so the result is true; a lone header row gives false.
        /// </summary>
        private bool ChequearCantidadColumnasArchivo(string rutaArchivoImportacion)
        {
            using (FileStream fs = System.IO.File.Open(rutaArchivoImportacion, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                SLDocument document = new SLDocument(fs);

                Dictionary<int, int> fil = new Dictionary<int, int>();

                string fila = string.Empty;
                int cantidadColumnasConDatos = 0;
                int numeroFila = 0;

                for (int i = 1; i < 10; i++)
                {
                    for (char c = 'a'; c < 'j'; c++)
                    {
                        numeroFila = i;
                        if (!string.IsNullOrEmpty(document.GetCellValueAsString(c.ToString().ToUpper() + i.ToString())))
                        {
                            cantidadColumnasConDatos++;
                        }
                    }
                    fil.Add(numeroFila, cantidadColumnasConDatos);
                    // The counter is reset so each row's entry holds only its own cells.
                    cantidadColumnasConDatos = 0;
                }

                return (fil.Where(x => x.Value >= 3).Any() && fil.Where(x => x.Value >= 3).Count() > 1);
                        
            }
        }
        private void ImportarArchivo()
        {
            // The wait indicator blocks the UI until Util.StopWait runs. That happens in
            // CargaCorrecta, in the no-product branch and in both catch blocks.
            Util.Wait();
            // Iniciar un thread en segundo plano para importar, el cual ejecuta el codigo que está en el evento
            // "worker_DoWork". Al terminar se quita el control que restringe la interfaz y se muestra un mensaje de información.
            // Al ejecutar NO se puede hacer uso de unos de los controles debido a que la ejecución de todos los procesos se
            // realiza en un Thread separado de la UI.
            BackgroundWorker worker = new BackgroundWorker();
            // No RunWorkerCompleted handler is attached. All completion work is sent to the UI
            // thread from inside DoWork.
            worker.DoWork += worker_DoWork;
            worker.RunWorkerAsync();
        }

        /// <summary>
        /// Acción a realizar en segundo plano
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void worker_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                //Para cargar el Pedido con sus productos
                ImportacionDePedidos(ObtenerArchivoImportacion());
            }
            catch (Exception ex)
            {
                // This runs on the worker thread, so the wait indicator is stopped through the
                // Dispatcher. The exception is only logged, and no message is shown to the user.
                this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() => { Util.StopWait(); }));
                BaseUtil.LogException(ex);
            }

        }
        /// <summary>
        /// Crea un pedido para el cliente seleccionado con los productos y cantidades del excel
        /// </summary>
        private void ImportacionDePedidos(string rArchivoImportacion)
        {
            // Reads column A as product code, B as name and C as quantity, for every row from 1 to
            // the sheet's row count. A header row is included in the loop and is dropped only
            // because its texts match no product.
            try
            {
                string pcodigo = string.Empty;
                string pNombreDeProducto = string.Empty;

                int cantidad = 0;
                int row = 0;

                decimal precio = default(decimal);

                Producto productCompleto = null; ;

                List<ElleVex.Modelo.Entities.PedidoDetalle> pedidosDetalles = new List<ElleVex.Modelo.Entities.PedidoDetalle>();

                char columnaCodigo = 'a';
                char columnaNombreProducto = 'b';
                char columnaCantidad = 'c';

                using (FileStream fs = System.IO.File.Open(rArchivoImportacion, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    SLDocument document = new SLDocument(fs);

                    int maxrow = document.GetWorksheetStatistics().NumberOfRows;

                    for (int i = 1; i <= maxrow; i++)
                    {
                        if (columnaCodigo.ToString() != "")
                            pcodigo = document.GetCellValueAsString($"{columnaCodigo.ToString().ToUpper()}{i.ToString()}");

                        if (columnaNombreProducto.ToString() != "")
                            pNombreDeProducto = document.GetCellValueAsString($"{columnaNombreProducto.ToString().ToUpper()}{i.ToString()}");

                        // The lookup by code is tried first; when it yields null, the name in
                        // column B is tried.
                        productCompleto = om.ObtenerProductoCompletoByCodigo(pcodigo).Valores;

                        if (productCompleto == null)
                        {
                            productCompleto = om.ObtenerProductoPorNombre(pNombreDeProducto).Valores;
                        }

                        if (productCompleto != null)
                        {

                            if (columnaCantidad.ToString() != "")
                                cantidad = document.GetCellValueAsInt32($"{columnaCantidad.ToString().ToUpper()}{i.ToString()}");

                            // A product with no price gets 0, so its line total is also 0.
                            precio = productCompleto.precio.HasValue ? productCompleto.precio.Value : decimal.Zero;

                            // Each matched row becomes its own line, so a product listed twice
                            // yields two lines.
                            pedidosDetalles.Add(new PedidoDetalle()
                            {
                                cantidad = cantidad,
                                idProducto = productCompleto.id,
                                precio = precio,
                                total = Math.Round((cantidad * precio), 2)
                            });

                            // Counts matched rows only. Rows whose product is not found are
                            // skipped without notice.
                            row++;
                        }
                    }

                    // When no row matched, the warning is shown and no order is saved.
                    if (row == 0)
                    {
                        this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                        {
                            Util.StopWait();
                            Util.ShowWarning("Producto No encontrado", "El algunos productos seleccionados no se encuentran en la base de datos del sistema, por favor revisar que exista por lo menos columnas a las cuales apuntan las letras");
                        }));
                        return;
                    }

                    // The order total is the sum of the already rounded line totals. The number
                    // joins the client name with today's short date in the current culture.
                    ElleVex.Modelo.Entities.Pedido pedido = new ElleVex.Modelo.Entities.Pedido()
                    {
                        emitido = false,
                        fecha = DateTime.Now,
                        idCliente = cliente.id,
                        numero = $"{ cliente.nombre} - {DateTime.Now.ToString("d")}",
                        total = pedidosDetalles.Sum(x => x.total)
                    };

                    // Graba el pedido con sus detalles
                    op.AgregarPedido(pedido, pedidosDetalles);

                    // CargaCorrecta touches UI and raises DebeCerrar, so it is marshalled to the
                    // UI thread.
                    this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(CargaCorrecta));
                }
            }
            catch (Exception ex)
            {
                this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() => { Util.StopWait(); }));
                BaseUtil.LogException(ex);
            }

        }
        private string ObtenerArchivoImportacion()
        {
            string idArchivoImportacion = string.Empty;
            // Dispatcher.Invoke is synchronous, so the local is assigned before it is returned to
            // the worker.
            this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() => { idArchivoImportacion = archivoImportacion; }));
            return idArchivoImportacion;
        }
        private void buscarCliente(object sender, KeyEventArgs e)
        {
            BuscarClientePorTexto();
        }

        private void cmdBuscarCliente_Click(object sender, RoutedEventArgs e)
        {
            BuscarClientePorTexto();
        }

        private void BuscarClientePorTexto()
        {
            try
            {
                // The popup starts with the text already typed, and the search runs at once so
                // matches show immediately.
                var control = new ControlBuscadorClientes(TxtCliente.Text);

                var popup = Util.CrearPopup("Buscar Cliente", 680, 480, control, false, false);
                // The selection handler is attached before ShowDialog, which blocks until the
                // popup closes.
                control.AddClienteSelected(cliente_BuscarCliente);

                this.UpdateLayout();
                control.searchTextBox.Focus();

                control.Search(true);
                popup.ShowDialog();
            }
            catch (Exception exc)
            {
                Util.HandleException(exc);
            }
        }



        private void cliente_BuscarCliente(object sender, GenericEventArgs<Cliente> e)
        {
            try
            {
                cliente = e.Valor;
                // The text box shows razonSocial, while the order number built later uses nombre.
                TxtCliente.Text = cliente.razonSocial;
            }
            catch (Exception exc)
            {
                Util.HandleException(exc);
            }
        }

        /// <summary>
        /// Limpia el cliente seleccionado cuando el control de texto del cliente queda vacío
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void txtCliente_LostFocus(object sender, RoutedEventArgs e)
        {
            // Only an empty box clears the client. Typing other text keeps the previously selected
            // client.
            if (String.IsNullOrEmpty(this.TxtCliente.Text))
            {
                this.cliente = null;
            }
        }

        /// <summary>
        /// Una vez finalizada la importación correcta del pedido, quita el control que restringe la interfaz, muestra un mensaje de
        /// información y dispara el evento "DebeCerrar".
        /// </summary>
        private void CargaCorrecta()
        {
            Util.StopWait();
            Util.ShowInfo("Importacion correcta", "Se ha realizado la importación correctamente");

            // With no subscriber, the success message is still shown and nothing else happens.
            if (DebeCerrar != null)
                DebeCerrar.Invoke(this, new GenericEventArgs<bool>(true));
        }



        #endregion //Private Methods
    }
}
