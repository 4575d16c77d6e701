/*
 * Collects country, currency, tax condition, label printer and report settings in a popup child
 * control, and on Next writes every choice into Cache.Configuraciones and saves it through the
 * OrquestadorParametros. A country change reloads the currency and tax lists. A printer type
 * change rebuilds the brand list, which in turn picks the layout list, and a brand change rebuilds
 * or hides the layout list. Handlers for four pairs of check boxes uncheck the partner when one is
 * checked. After a successful save the control asks its host to close through DebeCerrar, then
 * opens either the sizes, colors and materials popup or the sellers popup modally.
 */
using BaseLibrary;
using ElleVex.Entities.ValueObjects;
using ElleVex.Modelo;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Wpf.Library;

namespace PuntoDeVenta
{
    public sealed partial class ControlAsistentePaso4 : UserControl, IPopupChild, IPopupChildClose
    {
        #region Eventos

        /// <summary>
        /// Raised with true to ask the host popup to close; RaiseCloseRequested and the link
        /// handler raise it, and with no subscriber nothing happens.
        /// </summary>
        public event EventHandler<GenericEventArgs<bool>> DebeCerrar;

        #endregion

        #region Variables

        /// <summary>
        /// Created once in Inicializar and used by Siguiente to persist the configuration, so it
        /// must exist before the first save.
        /// </summary>
        private OrquestadorParametros _o;

        #endregion

        #region Constructores

        public ControlAsistentePaso4()
        {
            InitializeComponent();
            // InitializeComponent must run first so the named combo boxes and check boxes exist
            // before Inicializar fills them.
            Inicializar();
        }

        #endregion

        #region Metodos

        /// <summary>
        /// Builds the orchestrator and loads each list in turn. The currency and tax lists start
        /// from an empty country key, so they hold whatever the regionalization orchestrator
        /// returns for that key until a country selection reloads them.
        /// </summary>
        private void Inicializar()
        {
            _o = new OrquestadorParametros();
            ConfigurarRegionalizacion();
            ConfigurarMonedas(string.Empty);
            ConfigurarListaTiposFactura(string.Empty);
            ConfigurarImpresoraEtiquetas();
            ConfigurarInformes();
        }

        private void ConfigurarRegionalizacion()
        {
            // Four fixed countries with short keys, and index 0 preselects Argentina. The Key (for
            // example "ARG") is what Siguiente stores as pais and what the currency and tax
            // lookups receive.
            var regiones = new List<ItemConfiguracionVO>
            {
                new ItemConfiguracionVO{Key = "ARG", Value = "Argentina"},
                new ItemConfiguracionVO{Key = "URU", Value = "Uruguay"},
                new ItemConfiguracionVO{Key = "BRASIL", Value = "Brasil"},
                new ItemConfiguracionVO{Key = "PARAGUAY", Value = "Paraguay"}
            };

            CountryComboBox.ItemsSource = regiones;
            CountryComboBox.SelectedIndex = 0;
        }

        private void ConfigurarMonedas(string pais)
        {
            // The list comes from OrquestadorRegionalizacion for the given country key, and the
            // first entry is preselected so Siguiente has a currency to read.
            CurrencyComboBox.ItemsSource = OrquestadorRegionalizacion.ObtenerMonedasByPais(pais);
            CurrencyComboBox.SelectedIndex = 0;
        }

        private void ConfigurarListaTiposFactura(string pais)
        {
            // For key "BRASIL" the label and combo are collapsed, and the method returns before
            // touching ItemsSource. The combo therefore keeps the list and selection from the
            // previous country, and Siguiente still reads that selection. Any other key, including
            // empty, shows both controls and reloads the list with the first entry selected.
            if (pais == "BRASIL")
            {
                TaxConditionLabel.Visibility = System.Windows.Visibility.Collapsed;
                TaxConditionComboBox.Visibility = System.Windows.Visibility.Collapsed;
                return;
            }
            else
            {
                TaxConditionLabel.Visibility = System.Windows.Visibility.Visible;
                TaxConditionComboBox.Visibility = System.Windows.Visibility.Visible;
            }

            TaxConditionComboBox.ItemsSource = OrquestadorRegionalizacion.ObtenerCondicionFiscalesByPais(pais);
            TaxConditionComboBox.SelectedIndex = 0;
        }

        private void ConfigurarImpresoraEtiquetas()
        {
            // Two types in fixed order: index 0 is the A4 sheet and index 1 the label printer.
            // ConfigurarModelosEtiquetasByTipo depends on this order because it receives the
            // selected index as the type. No item is selected here.
            var impresoraEtiquetasTipo = new List<ItemConfiguracionVO>();

            impresoraEtiquetasTipo.Add(new ItemConfiguracionVO { Key = "A4", Value = "Hoja A4" });
            impresoraEtiquetasTipo.Add(new ItemConfiguracionVO { Key = "ETIQUETADORA", Value = "Etiquetadora" });

            LabelPrinterTypeComboBox.ItemsSource = impresoraEtiquetasTipo;
        }

        /// <summary>
        /// Rebuilds the brand list from the type index. Type 1 keeps the four brands with non-empty
        /// keys. Any other value (0 for A4, or -1 when nothing is selected) keeps only the blank
        /// entry, and null keeps all five. Each filter leaves at least one entry, so First never
        /// fails. The layout list is then loaded for the first remaining key: type 1 gives
        /// "Brother" and the PT/TZ layouts, and type 0 gives "" and the two sheet layouts.
        /// </summary>
        private void ConfigurarModelosEtiquetasByTipo(int? tipo)
        {
            var listaInformesMarcasEtiquetas = new List<ItemConfiguracionVO> {
                new ItemConfiguracionVO{Key = string.Empty, Value = string.Empty},
                new ItemConfiguracionVO { Key = "Brother", Value = "Brother" },
                new ItemConfiguracionVO { Key = "GodexTSC", Value = "Godex/TSC" },
                new ItemConfiguracionVO { Key = "Sipix", Value = "Sipix/Avery" },
                new ItemConfiguracionVO { Key = "TZE121", Value = "Otra" }
            };

            if (tipo.HasValue)
            {
                if (tipo.Value == 1)
                    listaInformesMarcasEtiquetas = listaInformesMarcasEtiquetas.Where(x => x.Key != "").ToList();
                else
                    listaInformesMarcasEtiquetas = listaInformesMarcasEtiquetas.Where(x => x.Key == "").ToList();
            }

            PrinterBrandComboBox.ItemsSource = listaInformesMarcasEtiquetas;
            ConfigurarInformesEtiquetasByMarca(listaInformesMarcasEtiquetas.First().Key);
        }

        /// <summary>
        /// Chooses label layouts by brand key. An empty key gives the two A4 sheet layouts. A key
        /// containing "godex" in any case, such as "GodexTSC", gives thirteen ST layouts. Every
        /// other key, including "Brother", "Sipix" and "TZE121", gives the fourteen PT/TZ layouts.
        /// </summary>
        private void ConfigurarInformesEtiquetasByMarca(string marca)
        {
            var listaInformesMarcasEtiquetas = new List<ItemConfiguracionVO>();

            if (marca == "")
            {
                listaInformesMarcasEtiquetas.Add(new ItemConfiguracionVO { Key = "1_X_1", Value = "Unitaria" });
                listaInformesMarcasEtiquetas.Add(new ItemConfiguracionVO { Key = "12_X_1", Value = "Listado Corrido 12 x 1" });
            }
            else
            {
                if (marca.ToLower().Contains("godex"))
                {
                    listaInformesMarcasEtiquetas.Add(new ItemConfiguracionVO { Key = "ST16-1", Value = "16mm x 1ml - 1 x 1 cm - AX420/G300" });
                    listaInformesMarcasEtiquetas.Add(new ItemConfiguracionVO { Key = "ST20-3", Value = "20mm x 3ml - 3 x 1 cm - AX420/G300" });
                    listaInformesMarcasEtiquetas.Add(new ItemConfiguracionVO { Key = "ST20-4", Value = "20mm x 4ml - 4 x 1 cm - AX420/G300" });
                    listaInformesMarcasEtiquetas.Add(new ItemConfiguracionVO { Key = "ST20-5", Value = "20mm x 5ml - 5 x 1 cm - AX420" });
                    listaInformesMarcasEtiquetas.Add(new ItemConfiguracionVO { Key = "ST22-3", Value = "22mm x 3ml - 3 x 1 cm - AX420/G300" });
                    listaInformesMarcasEtiquetas.Add(new ItemConfiguracionVO { Key = "ST22-4", Value = "22mm x 4ml - 4 x 1 cm - AX420/G300" });
                    listaInformesMarcasEtiquetas.Add(new ItemConfiguracionVO { Key = "ST25-5", Value = "25mm x 5ml - 5 x 1 cm - AX420/G300" });
                    listaInformesMarcasEtiquetas.Add(new ItemConfiguracionVO { Key = "ST25-6", Value = "25mm x 6ml - 6 x 1 cm - AX420/G300" });
                    listaInformesMarcasEtiquetas.Add(new ItemConfiguracionVO { Key = "ST30-4", Value = "30mm x 4ml - 4 x 1 cm - AX420/G300" });
                    listaInformesMarcasEtiquetas.Add(new ItemConfiguracionVO { Key = "ST30-5", Value = "30mm x 5ml - 5 x 1 cm - AX420/G300" });
                    listaInformesMarcasEtiquetas.Add(new ItemConfiguracionVO { Key = "ST36-6", Value = "36mm x 6ml - 6 x 1 cm - AX420/G300" });
                    listaInformesMarcasEtiquetas.Add(new ItemConfiguracionVO { Key = "ST40-7", Value = "40mm x 7ml - 7 x 1 cm - AX420/G300" });
                    listaInformesMarcasEtiquetas.Add(new ItemConfiguracionVO { Key = "ST44-8", Value = "44mm x 8ml - 8 x 1 cm - AX420/G300" });
                }
                else
                {
                    listaInformesMarcasEtiquetas.Add(new ItemConfiguracionVO { Key = "PT101RE", Value = "PT101RE" });
                    listaInformesMarcasEtiquetas.Add(new ItemConfiguracionVO { Key = "PT101E", Value = "PT101E" });
                    listaInformesMarcasEtiquetas.Add(new ItemConfiguracionVO { Key = "TZE121", Value = "TZE121" });
                    listaInformesMarcasEtiquetas.Add(new ItemConfiguracionVO { Key = "TZE221", Value = "TZE221" });
                    listaInformesMarcasEtiquetas.Add(new ItemConfiguracionVO { Key = "TZE222", Value = "TZE222" });
                    listaInformesMarcasEtiquetas.Add(new ItemConfiguracionVO { Key = "TZE251", Value = "TZE251" });
                    listaInformesMarcasEtiquetas.Add(new ItemConfiguracionVO { Key = "TZE252", Value = "TZE252" });
                    listaInformesMarcasEtiquetas.Add(new ItemConfiguracionVO { Key = "TZE261", Value = "TZE261" });
                    listaInformesMarcasEtiquetas.Add(new ItemConfiguracionVO { Key = "TZE462", Value = "TZE462" });
                    listaInformesMarcasEtiquetas.Add(new ItemConfiguracionVO { Key = "TZ3131", Value = "TZ3131" });
                    listaInformesMarcasEtiquetas.Add(new ItemConfiguracionVO { Key = "TZ3231", Value = "TZ3231" });
                    listaInformesMarcasEtiquetas.Add(new ItemConfiguracionVO { Key = "TZ4531", Value = "TZ4531" });
                    listaInformesMarcasEtiquetas.Add(new ItemConfiguracionVO { Key = "TZ4631", Value = "TZ4631" });
                    listaInformesMarcasEtiquetas.Add(new ItemConfiguracionVO { Key = "TZ5231", Value = "TZ5231" });
                }
            }

            // No layout is preselected, so Siguiente stores a layout only once the user picks one.
            PrinterModelComboBox.ItemsSource = listaInformesMarcasEtiquetas;
        }

        /// <summary>
        /// Default report options. Fifth, Sixth and Second are checked here. If their Checked
        /// handlers are attached, this also unchecks their partners Fourth, ManageExchangeTicket
        /// and First.
        /// </summary>
        private void ConfigurarInformes()
        {
            ShowDeliveryNoteCheckBox.IsChecked = true;
            ShowReceiptCheckBox.IsChecked = true;
            ShowQuoteCheckBox.IsChecked = true;
            FifthExclusiveCheckBox.IsChecked = true;
            SixthExclusiveCheckBox.IsChecked = true;
            SecondExclusiveCheckBox.IsChecked = true;
        }

        #endregion

        #region IPopupChildClose

        /// <summary>
        /// Raises DebeCerrar with true; the null check means that with no host listening, nothing
        /// happens.
        /// </summary>
        public void RaiseCloseRequested()
        {
            if (DebeCerrar != null)
            {
                DebeCerrar(this, new GenericEventArgs<bool>(true));
            }
        }

        #endregion

        #region Eventos

        #region Hover

        private void SecondExclusiveCheckBox_KeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
        }

        private void CurrencyComboBox_KeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
        }

        private void LabelPrinterTypeComboBox_KeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
        }

        private void PrinterBrandComboBox_KeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
        }

        private void PrinterModelComboBox_KeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
        }

        private void TaxConditionComboBox_KeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
        }

        private void ShowDeliveryNoteCheckBox_KeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
        }

        private void FourthExclusiveCheckBox_KeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
        }

        private void FifthExclusiveCheckBox_KeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
        }

        private void AskDeliveryNoteCheckBox_KeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
        }

        private void ShowReceiptCheckBox_KeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
        }

        private void AskReceiptCheckBox_KeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
        }

        private void DailyEmailCheckBox_KeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
        }

        private void ShowQuoteCheckBox_KeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
        }

        private void MonthlyEmailCheckBox_KeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
        }

        private void SixthExclusiveCheckBox_KeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
        }

        private void CashClosingEmailCheckBox_KeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
        }

        private void ClothingCheckBox_KeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
        }

        private void ThirdExclusiveCheckBox_KeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
        }

        private void CountryComboBox_KeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
        }

        private void FirstExclusiveCheckBox_KeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
        }

        /// <summary>
        /// These eight handlers pair up check boxes (ManageExchangeTicket/Sixth, First/Second,
        /// Third/Clothing, Fourth/Fifth), and checking one unchecks its partner. Unchecking raises
        /// Unchecked rather than Checked, so the pair does not bounce back. The null checks cover
        /// Checked events raised while InitializeComponent is still connecting elements, when the
        /// partner field may not be set yet.
        /// </summary>
        private void ManageExchangeTicketCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            if (SixthExclusiveCheckBox != null) SixthExclusiveCheckBox.IsChecked = false;
        }

        private void SixthExclusiveCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            if (ManageExchangeTicketCheckBox != null) ManageExchangeTicketCheckBox.IsChecked = false;
        }

        private void FirstExclusiveCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            if (SecondExclusiveCheckBox != null) SecondExclusiveCheckBox.IsChecked = false;
        }

        private void SecondExclusiveCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            if (FirstExclusiveCheckBox != null) FirstExclusiveCheckBox.IsChecked = false;
        }

        private void ThirdExclusiveCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            if (ClothingCheckBox != null) ClothingCheckBox.IsChecked = false;
        }

        private void ClothingCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            if (ThirdExclusiveCheckBox != null) ThirdExclusiveCheckBox.IsChecked = false;
        }

        private void FourthExclusiveCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            if (FifthExclusiveCheckBox != null) FifthExclusiveCheckBox.IsChecked = false;
        }

        private void FifthExclusiveCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            if (FourthExclusiveCheckBox != null) FourthExclusiveCheckBox.IsChecked = false;
        }

        private void ManageExchangeTicketCheckBox_KeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
        }

        #endregion

        #region Botones

        /// <summary>
        /// Runs the driver download and install on a BackgroundWorker so the UI thread is not
        /// blocked while worker_DoWork works on a pool thread.
        /// </summary>
        private void InstalarEtiquetaEpsonQL700()
        {
            var worker = new BackgroundWorker();
            worker.DoWork += worker_DoWork;
            worker.RunWorkerCompleted += worker_RunWorkerCompleted;
            worker.RunWorkerAsync(5000);
        }

        private void worker_DoWork(object sender, DoWorkEventArgs e)
        {
            // Without a connection it only shows a warning. With a connection it subscribes to
            // PreparadoInstalar before starting the install, so the handler is in place when the
            // helper raises that event.
            if (DescargasHelper.HayConexionInternet())
            {
                DescargasHelper.PreparadoInstalar += DescargasHelper_PreparadoInstalar;
                DescargasHelper.ProcesoInstalacionEjecutableEtiquetaBrotherQL700();
            }
            else
            {
                Util.ShowWarning("No se cuenta con comexión a internet en este momento. Intente más tarde.", "Alerta");
            }
        }

        void DescargasHelper_PreparadoInstalar(object sender, GenericEventArgs<bool> e)
        {
            // Shows the closing message on a new single-threaded apartment thread, as WPF windows
            // require. Join makes the thread that raised PreparadoInstalar wait until the message
            // thread ends.
            System.Threading.Thread thread = new System.Threading.Thread(MethodName);
            thread.SetApartmentState(System.Threading.ApartmentState.STA);

            thread.Start();
            thread.Join();
        }

        private void MethodName()
        {
            Util.ShowInfo("Para finalizar la instalación de la etiqueta Brother QL-700, por favor siga los pasos del asistente y en caso de consultas comuníquese con nuestro soporte.", "Instalación de driver DYMO");
        }

        private void worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
        }

        private void btnSiguiente_Link_Click(object sender, RoutedEventArgs e)
        {
            Siguiente();
        }

        /// <summary>
        /// Copies every choice into the cached configuration and saves it. Only on success does it
        /// close this step and open the next popup. Keys are stored rather than display texts,
        /// except condicionFiscalNombre, which keeps the tax condition's Value.
        /// </summary>
        private void Siguiente()
        {
            try
            {
                var configuraciones = Cache.Configuraciones;
                configuraciones.pais = (CountryComboBox.SelectedItem as ItemConfiguracionVO).Key;
                configuraciones.moneda = (CurrencyComboBox.SelectedItem as ItemConfiguracionVO).Key;
                configuraciones.condicionFiscal = (TaxConditionComboBox.SelectedItem as ItemConfiguracionVO).Key;
                // IsChecked is a nullable bool, so only true gives "True"; false and null both
                // give "False".
                configuraciones.indumentaria = (ClothingCheckBox.IsChecked == true ? "True" : "False");
                
                configuraciones.condicionFiscalNombre = (TaxConditionComboBox.SelectedItem as ItemConfiguracionVO).Value;

                // The printer fields are overwritten only when a selection exists; otherwise the
                // configuration keeps its earlier values.
                if (LabelPrinterTypeComboBox.SelectedItem != null) configuraciones.impresoraEtiquetasTipo = (LabelPrinterTypeComboBox.SelectedItem as ItemConfiguracionVO).Key;
                if (PrinterBrandComboBox.SelectedItem != null) configuraciones.impresoraEtiquetasMarca = (PrinterBrandComboBox.SelectedItem as ItemConfiguracionVO).Key;
                if (PrinterModelComboBox.SelectedItem != null) configuraciones.impresoraEtiquetasModoImpresion = (PrinterModelComboBox.SelectedItem as ItemConfiguracionVO).Key;

                configuraciones.verRemito = (ShowDeliveryNoteCheckBox.IsChecked == true ? "True" : "False");
                configuraciones.verRecibo = (ShowReceiptCheckBox.IsChecked == true ? "True" : "False");
                configuraciones.verPresupuesto = (ShowQuoteCheckBox.IsChecked == true ? "True" : "False");
                configuraciones.preguntarReciboEnFactura = (AskReceiptCheckBox.IsChecked == true ? "True" : "False");
                configuraciones.preguntarRemitoEnFactura = (AskDeliveryNoteCheckBox.IsChecked == true ? "True" : "False");                
                configuraciones.manejarTicketCambio = (ManageExchangeTicketCheckBox.IsChecked == true ? "True" : "False");

                // A new email settings object replaces the previous one on each save.
                configuraciones.emails = new ConfiguracionEmailVO
                {
                    emailDiario = (DailyEmailCheckBox.IsChecked == true ? true : false),
                    emailMensual = (MonthlyEmailCheckBox.IsChecked == true ? true : false),
                    emailCierreCaja = (CashClosingEmailCheckBox.IsChecked == true ? true : false)
                };

                // If EvaluarResultadoOperacionSinOk reports failure, a second warning is shown and
                // the method returns, so the step stays open and no follow-up popup appears.
                if (!Util.EvaluarResultadoOperacionSinOk(_o.GuardarConfiguraciones(configuraciones), "Hubo un error al guardar las configuraciones. Intente más tarde"))
                {
                    Util.ShowWarning("Hubo un error al guardar las configuraciones", "Asistente");
                    return;
                }

                // The wait indicator starts before closing, and the next popup's ContentRendered
                // handler stops it.
                Util.Wait();

                // The close request is raised before the next popup opens, so the host may close
                // this step while GuardarDatosIndumentaria shows its modal popup.
                RaiseCloseRequested();

                GuardarDatosIndumentaria();
            }
            catch { throw; }
        }

        /// <summary>
        /// Cache.EsIndumentaria chooses the follow-up list: sizes, colors and materials when true,
        /// sellers otherwise.
        /// </summary>
        private void GuardarDatosIndumentaria()
        {
            if (Cache.EsIndumentaria)
            {
                AgregarTallesColoresMateriales();
            }
            else
            {
                AgregarLstVendedores();
            }
        }

        private void AgregarTallesColoresMateriales()
        {
            var control = new ControlTallesColoresMateriales(this);
            // ShowDialog blocks until the popup closes, and the handlers attached before it toggle
            // the wait indicator.
            var window = Util.CrearPopup("Lista de Talles, Colores y Materiales", Util.PopupMaxWidth, 640, control, true, false);
            window.Loaded += window_Loaded;
            window.ContentRendered += window_ContentRendered;
            window.ShowDialog();
        }

        private void AgregarLstVendedores()
        {
            var control = new ControlVendedores(true, 4);
            var window = Util.CrearPopup("Lista de Vendedores", Util.PopupMaxWidth, Util.PopupMaxHeight, control, true, false);
            window.Loaded += window_Loaded1;
            window.ContentRendered += window_ContentRendered1;
            window.ShowDialog();
        }

        /// <summary>
        /// Each popup pairs a Loaded handler that shows the wait indicator with a ContentRendered
        /// handler that hides it. The indicator therefore covers the time until the popup's content
        /// is first drawn.
        /// </summary>
        private void window_Loaded(object sender, EventArgs e)
        {
            Util.Wait();
        }

        private void window_ContentRendered(object sender, EventArgs e)
        {
            Util.StopWait();
        }

        private void window_Loaded1(object sender, EventArgs e)
        {
            Util.Wait();
        }

        private void window_ContentRendered1(object sender, EventArgs e)
        {
            Util.StopWait();
        }

        #endregion

        private void cmbImpresoraEtiquetasTipo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Exceptions from rebuilding the brand and layout lists go to Util.HandleException
            // instead of escaping the event.
            try
            {
                // The type is the item's place: 0 the A4 sheet, 1 the label printer.
                ConfigurarModelosEtiquetasByTipo(LabelPrinterTypeComboBox.SelectedIndex);

            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        private void cmbModeloEtiquetasMarca_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // SelectedValue is read as an ItemConfiguracionVO. If it isn't one, or if the
                // blank entry with an empty Value is chosen, nothing changes and the layout list
                // stays as the type selection left it.
                var item = (PrinterBrandComboBox.SelectedValue as ItemConfiguracionVO);
                var value = item != null ? item.Value : string.Empty;

                if (item != null && !string.IsNullOrEmpty(value))
                {
                    // The "TZE121" brand ("Otra") hides the layout label and combo without
                    // reloading the list.
                    if (item.Key == "TZE121")
                    {
                        ModelLabel.Visibility = System.Windows.Visibility.Collapsed;
                        PrinterModelComboBox.Visibility = System.Windows.Visibility.Collapsed;
                    }
                    else
                    {
                        ModelLabel.Visibility = System.Windows.Visibility.Visible;
                        PrinterModelComboBox.Visibility = System.Windows.Visibility.Visible;

                        // The install is offered only when the Value equals "Godex", the drop-down
                        // is open and the user confirms the question.
                        if (value == "Godex" && PrinterBrandComboBox.IsDropDownOpen
                            && Util.ShowQuestion("Para finalizar la instalación de la etiqueta Brother QL-700, por favor siga los pasos del asistente y en caso de consultas comuníquese con nuestro soporte.", "Alerta"))
                        {
                            InstalarEtiquetaEpsonQL700();
                        }

                        // Reloads the layouts for the chosen key; for example, "GodexTSC" gives
                        // the ST list and "Sipix" gives the PT/TZ list.
                        ConfigurarInformesEtiquetasByMarca((PrinterBrandComboBox.SelectedValue as ItemConfiguracionVO).Key);
                    }
                }

            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        private void CountryComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The country key drives both reloads, and for "BRASIL" the tax list is hidden rather
            // than reloaded.
            var pais = (CountryComboBox.SelectedValue as ItemConfiguracionVO).Key;

            ConfigurarMonedas(pais);
            ConfigurarListaTiposFactura(pais);
        }

        private void btnInformesNuevos_RequestNavigate(object sender, RoutedEventArgs e)
        {
            // The same close request as RaiseCloseRequested, raised before the
            // ControlAsistentePaso3 popup opens modally.
            if (DebeCerrar != null)
            {
                DebeCerrar(this, new GenericEventArgs<bool>(true));
            }

            var control = new ControlAsistentePaso3();
            var window = Util.CrearPopup("Informes soportados", Util.PopupMaxWidth, 640, control, false, false);
            window.ShowDialog();
        }

        #endregion
    }
}
