/*
 * Shows issued cheques in a grid, lets the user filter them by date range, number, bank and cashed
 * state, and marks ticked rows as cashed. The constructor creates the three orchestrators, sets up
 * the received-cheques control, fills the bank combo and loads every issued cheque. Both grid
 * loads turn database cheques into ChequeVO rows, look up each bank name and invoice number, and
 * then refresh the count and the total. The checkbox handlers collect ticked rows in cobradosList,
 * and the cash button marks each of them, empties the list and reloads the unfiltered grid.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using BaseLibrary;
using ElleVex.Entities;
using ElleVex.Modelo;
using ElleVex.Modelo.Entities;
using Microsoft.Windows.Controls;
using Wpf.Library;

namespace PuntoDeVenta
{
    /// <summary>
    /// Lógica de interacción para ControlCheques.xaml
    /// </summary>
    public sealed partial class ControlCheques : IPopupChild, IPopupChildClose
    {
        private OrquestadorCheques orquestador;
        private OrquestadorBancos orquestadorBancos;
        private OrquestadorFacturacion orquestadorFacturacion;
        /// <summary>
        /// Holds the rows ticked in the grid. It grows on Checked, shrinks on Unchecked and is
        /// replaced with an empty list after a successful marking.
        /// </summary>
        private List<ChequeVO> cobradosList = new List<ChequeVO>();
        public event EventHandler<GenericEventArgs<bool>> DebeCerrar;

        public ControlCheques()
        {
            InitializeComponent();
            try
            {
                // The orchestrators must exist before cargarBancos and CargarGridEmitidos run,
                // because both methods call them.
                this.orquestadorBancos = new OrquestadorBancos();
                this.orquestador = new OrquestadorCheques();
                this.orquestadorFacturacion = new OrquestadorFacturacion();
                this.receivedChequesControl.SetCollectVisibility(true);
                this.receivedChequesControl.LoadChequesWithExclusions(null);
                this.receivedChequesControl.SetEditEnabled(false);
                cargarBancos();
                this.CargarGridEmitidos();

            }
            catch (Exception ex)
            {
                // Any failure during setup goes to Util.HandleException, so the control is still
                // built, possibly with an empty grid or combo.
                Util.HandleException(ex);
            }
        }

        private void CargarGridEmitidos()
        {
            List<ChequeVO> data = ConvertirEnVO(this.orquestador.ObtenerChequesEmitidos());
            chequesGrid.ItemsSource = data;
            countTextBlock.Text = data.Count.ToString();
            // An empty list shows the literal "$ 0.00". Otherwise the amounts are summed and
            // formatted with the current culture's currency format, so 1500 and 250.5 show as
            // 1750.5 in that format.
            totalTextBlock.Text = data.Count == 0 ? "$ 0.00" : data.Sum(cheque => cheque.importe).ToString("C");
        }

        private void cargarBancos()
        {
            var bancos = this.orquestadorBancos.ObtenerBancos().ToList();
            // Inserts a placeholder bank with id -1 and an empty name at the top.
            // FiltrarChequesEmitidos reads a selection of -1 as "no bank filter".
            bancos.Insert(0, new Banco { id = -1, nombre = String.Empty});
            this.bankComboBox.ItemsSource = bancos;
        }

        /// <summary>
        /// Convierto los ChequeS en ChequeVO
        /// </summary>
        /// <param name="cheques">Chequess que vienen de la BD</param>
        /// <returns>Lista de ChequeVO convertidos a partir de los cheques</returns>
        private List<ChequeVO> ConvertirEnVO(IEnumerable<Cheque> cheques)
        {
            var listaChequeVO = new List<ChequeVO>();
            // The bank list is fetched once per conversion and searched for each cheque by
            // idBanco. An unknown id gives a null bank name through the ?. operator.
            var bancos = new OrquestadorBancos().ObtenerBancos();
            foreach (var cheque in cheques)
            {
                listaChequeVO.Add(new ChequeVO()
                {
                    id = cheque.id,
                    numero = cheque.numero ,
                    emisorEndosante = cheque.emisorEndosante ,
                    importe = cheque.importe ,
                    fechaEmision = cheque.fechaEmision ,
                    fechaVencimiento = cheque.fechaVencimiento ,
                    emitido = cheque.emitido ,
                    recibido = cheque.recibido ,
                    cobrado = cheque.cobrado ,
                    facturaNumero = GetFacturaNumero(cheque.idFactura),
                    banco = bancos.Where(nombre=> nombre.id==cheque.idBanco).FirstOrDefault()?.nombre,
                    puedeCobrar = !cheque.cobrado,
                    razonSocialCliente = cheque.razonSocialCliente,
                    razonSocialProveedor = cheque.razonSocialProveedor
                });
            }
            return listaChequeVO;
        }

        private String GetFacturaNumero(int? idFactura)
        {
            // A null id or an invoice that is not found both give an empty string instead of null.
            if (idFactura == null) return String.Empty;
            Factura factura = orquestadorFacturacion.ObtenerFactura((int)idFactura);
            if (factura == null) return String.Empty;
            return factura.numero;
        }

        private void cheques_Checked(object sender, RoutedEventArgs e)
        {
        }

        private void cheques_Unchecked(object sender, RoutedEventArgs e)
        {
        }

        private void tipoCheque_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
        }

        private void btnFiltrarEmitidos_Click(object sender, RoutedEventArgs e)
        {
            FiltrarChequesEmitidos();
        }

        private void FiltrarChequesEmitidos()
        {
            var filtroCheque = new ChequeVO()
            {
                fechaFiltroDesde = String.IsNullOrEmpty(fromDatePicker.Text) ? DateTime.MinValue : DateTime.Parse(fromDatePicker.Text),
                fechaFiltroHasta = String.IsNullOrEmpty(dpFechaEmisionHasta.Text) ? DateTime.MaxValue : DateTime.Parse(dpFechaEmisionHasta.Text),
                numero = numberTextBox.Text,
                idBanco = (bankComboBox.SelectedValue == null || (int)bankComboBox.SelectedValue == -1) ? null : (int?)bankComboBox.SelectedValue,
                verCobrados = this.ObtenerValorDeComboCobrados(),
            };
            var data = ConvertirEnVO(orquestador.ObtenerChequesEmitidosByFiltros(filtroCheque));
            chequesGrid.ItemsSource = data;
            countTextBlock.Text =  data.Count.ToString();
            totalTextBlock.Text = data.Count == 0 ? "$ 0.00" : data.Sum(cheque => cheque.importe).ToString("C");
        }

        /// <summary>
        /// Index 1 gives true and index 2 gives false. Index 0, any other index and -1 (nothing
        /// selected) all give null, which is passed on as verCobrados.
        /// </summary>
        private bool? ObtenerValorDeComboCobrados()
        {
            switch (cashedStateComboBox.SelectedIndex)
            {
                case 1 :
                    return true;
                case 2 :
                    return false;
                default :
                    return null;
            }
        }

        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            // The ticked row is taken from the checkbox's own binding; if there is none, nothing is
            // recorded.
            var currentItem = (sender as FrameworkElement).DataContext as ChequeVO;
            if (currentItem == null) return;
            cobradosList.Add(currentItem);
        }

        private void CheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            var currentItem = (sender as FrameworkElement).DataContext as ChequeVO;
            if (currentItem == null) return;
            // Removes the first item that equals this row, so unticking undoes the matching Add.
            cobradosList.Remove(currentItem);
        }

        private void btnCobrados_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // With nothing ticked, the method shows a warning and stops before any
                // confirmation.
                if (!cobradosList.Any())
                {
                    Util.ShowWarning("Emitidos", "Debe seleccionar un cheque para que se marca como cobrado.");
                    return;
                }
                // The total of the ticked rows appears in the question, so rows of 100 and 200
                // show 300 as currency.
                var sum = cobradosList.Sum(cheque => cheque.importe);
                if (Util.ShowQuestion("Emitidos", String.Format("¿ Desea marcar como cobrados los cheques seleccionados por un total de {0:C} ?", sum)))
                {
                    foreach (var cobrado in cobradosList)
                    {
                        // Cheques are marked one call at a time by id. If a call throws, the
                        // cheques already marked stay marked, the list is not reset and the
                        // exception goes to Util.HandleException.
                        this.orquestador.MarcarChequeCobrado(cobrado.id);
                    }
                    Util.ShowInfo("Emitidos","Los cheques seleccionados han sido marcados como cobrados.");
                    // Starting a fresh list before the reload keeps stale selections from being
                    // marked again on the next click.
                    cobradosList = new List<ChequeVO>();
                    this.CargarGridEmitidos();
                }
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }
    }
}
