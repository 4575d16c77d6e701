/*
 * Lets the user apply a percentage or fixed-amount discount to either an invoice line or a budget
 * line, depending on which constructor runs. _esFactura records that choice and decides whether
 * the invoice pair or the budget pair of fields is read; the other pair stays null. On accept,
 * Validar gathers every problem into one message. If there are none, a positive value creates a
 * discount on the value object, and a negative value on an invoice becomes a surcharge; DebeCerrar
 * then asks the host to close. The grid shows the value object's Descuentos collection.
 */
namespace PuntoDeVenta
{
    using System;
    using System.Linq;
    using System.Text;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using Wpf.Library;
    using BaseLibrary;
    using ElleVex.Entities;
    using ElleVex.Entities.ValueObjects;
    using ElleVex.Modelo;

    /// <summary>
    /// Interaction logic for ControlDescuentos.xaml
    /// </summary>
    public sealed partial class ControlDescuentos : UserControl, IPopupChild, IPopupChildClose
    {
        private OrquestadorFacturacion orquestador = new OrquestadorFacturacion();
        private OrquestadorPresupuesto orquestadorPresupuesto = new OrquestadorPresupuesto();
        FacturaVO _facturaVo;
        FacturaDetalleVO _facturaDetalleVo;
        PresupuestoVO _presupuestoVo;
        PresupuestoDetalleVO _presupuestoDetalleVo;
        /// <summary>
        /// True when built from an invoice; each branch that reads _facturaVo or _presupuestoVo
        /// checks it first.
        /// </summary>
        bool _esFactura;


        /// <summary>
        /// Evento que indica si el sistema está listo para cerrar la ventana.
        /// </summary>
        public event EventHandler<GenericEventArgs<bool>> DebeCerrar;

        public ControlDescuentos(FacturaVO facturaVo, FacturaDetalleVO facturaDetalleVo)
        {
            InitializeComponent();

            _facturaVo = facturaVo;
            _facturaDetalleVo = facturaDetalleVo;
            // The grid lists the invoice's existing discounts, shown by binding the collection
            // directly.
            dgDescuentos.ItemsSource = _facturaVo.Descuentos;
            _esFactura = true;

            Initializar();
        }

        public ControlDescuentos(PresupuestoVO presupuestoVo, PresupuestoDetalleVO presupuestoDetalleVo)
        {
            InitializeComponent();
            
            _presupuestoVo = presupuestoVo;
            _presupuestoDetalleVo = presupuestoDetalleVo;
            // Budget mode: the grid lists the budget's discounts, and the invoice fields stay
            // null.
            dgDescuentos.ItemsSource = presupuestoVo.Descuentos;
            _esFactura = false;

            Initializar();
        }

        #region Metodos

        #region Aceptar

        private void aceptar_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Validar returns an empty string when the input is valid, so any text means at
                // least one rule failed.
                string str = Validar();
                if (!string.IsNullOrEmpty(str))
                {
                    Util.ShowWarning(Properties.Resources.CONTROLDESCUENTOS_STR1, str);
                    return;
                }

                // rbPorcentaje picks both the discount type and which text box is parsed; Validar
                // has already confirmed that box holds a decimal.
                TipoDescuentoEnum tipoDescuento = rbPorcentaje.IsChecked.Value ? TipoDescuentoEnum.Porcentaje : TipoDescuentoEnum.Monto;
                decimal importe = rbPorcentaje.IsChecked.Value ? Util.Parse(PorcentajeText.Text) : Util.Parse(ImporteText.Text);

                // An amount of 0 passes Validar and creates nothing, but the control still asks to
                // close.
                if (importe > 0)
                {
                    if (_esFactura)
                    {
                        _facturaVo.CrearDescuento(_facturaVo, tipoDescuento, importe, _facturaDetalleVo, Global.Usuario.id);
                    }
                    else
                    {
                        _presupuestoVo.CrearDescuento(_presupuestoVo, tipoDescuento, importe, _presupuestoDetalleVo, Global.Usuario.id);
                    }
                }
                else if (importe < 0)
                {
                    // A negative value is a surcharge and is applied only to invoices; for a
                    // budget nothing is recorded before closing.
                    if (_esFactura)
                    {
                        if (rbPorcentaje.IsChecked.Value)
                        {
                            // The percentage becomes a positive amount of the line's totalConDtos,
                            // and the percentage is passed along: -10 on 250 gives round(-25) * -1
                            // = 25, with -10. In amount mode the sign is flipped and 0 is passed
                            // as the percentage.
                            _facturaVo.EstablecerRecargoFacturaDetalle((BaseUtil.Round((importe * _facturaDetalleVo.totalConDtos / 100)) * -1), importe);
                        }
                        else
                        {
                            _facturaVo.EstablecerRecargoFacturaDetalle(importe * -1, 0);
                        }
                    }
                }

                if (DebeCerrar != null) DebeCerrar(this, new GenericEventArgs<bool>(true));
            }
            catch (Exception exception)
            {
                Util.HandleException(exception);
            }
        }

        /// <summary>
        /// Each failed rule appends one Util.Item entry to the result, so several problems are
        /// reported together; an empty result means the input is valid.
        /// </summary>
        private string Validar()
        {
            string resultado = string.Empty;

            // Validacion del porcentaje
            if (!rbPorcentaje.IsChecked.Value)
            {
                if (!rbImporte.IsChecked.Value)
                {
                    resultado += Util.Item(Properties.Resources.CONTROLDESCUENTOS_STR2);
                }
            }

            // A percentage must be a decimal, non-zero and between -100 and 100; negatives are
            // allowed because they mean a surcharge.
            if (rbPorcentaje.IsChecked.Value)
            {
                if (!Util.EsDecimal(PorcentajeText.Text))
                {
                    resultado += Util.Item(Properties.Resources.CONTROLDESCUENTOS_STR3);
                }

                else
                {
                    decimal porcentaje = Util.Parse(PorcentajeText.Text);

                    if ((porcentaje == 0) || (Math.Abs(porcentaje) > 100))
                    {
                        resultado += Util.Item(Properties.Resources.CONTROLDESCUENTOS_STR4);
                    }
                    else if (_esFactura)
                    {
                        // For an invoice the discount may not leave the total below what has
                        // already been paid: a total of 1000 at 20% gives 200, leaving 800, which
                        // fails if payments add up to 900. A negative percentage raises the total
                        // and so passes here.
                        decimal importeDelDescuento = BaseUtil.Round((_facturaVo.total*(Util.Parse(PorcentajeText.Text))/100));

                        if ((_facturaVo.total - importeDelDescuento) <
                            _facturaVo.Pagos.Sum(pago => pago.Importe))
                        {
                            StringBuilder mensajeError = new StringBuilder(Properties.Resources.CONTROLDESCUENTOS_STR5);
                            mensajeError.Append(Properties.Resources.CONTROLDESCUENTOS_STR6);

                            resultado += Util.Item(mensajeError.ToString());
                        }
                    }
                }
            }

            // Validacion del importe
            if (rbImporte.IsChecked.Value)
            {
                if (!Util.EsDecimal(ImporteText.Text))
                {
                    resultado += Util.Item(Properties.Resources.CONTROLDESCUENTOS_STR7);
                }
                else
                {
                    decimal descuentoImporte = Util.Parse(ImporteText.Text);

                    if (_esFactura)
                    {
                        // An amount larger than the invoice or budget total is refused.
                        if (descuentoImporte > _facturaVo.total)
                        {
                            resultado += Util.Item(Properties.Resources.CONTROLDESCUENTOS_STR8);
                        }
                    }
                    else
                    {
                        if (descuentoImporte > _presupuestoVo.total)
                        {
                            resultado += Util.Item(Properties.Resources.CONTROLDESCUENTOS_STR8);
                        }
                    }

                    // Same rule against paid amounts as for percentages, checked only for positive
                    // amounts on invoices.
                    if (_esFactura && descuentoImporte > 0)
                    {
                        if ((_facturaVo.total - descuentoImporte) < _facturaVo.Pagos.Sum(pago => pago.Importe))
                        {
                            StringBuilder mensajeError = new StringBuilder(Properties.Resources.CONTROLDESCUENTOS_STR5);
                            mensajeError.Append(Properties.Resources.CONTROLDESCUENTOS_STR6);

                            resultado += Util.Item(mensajeError.ToString());
                        }
                    }
                }

            }

            return resultado;
        }

        #endregion

        private void textBox_KeyUp(object sender, KeyEventArgs e)
        {
            try
            {
                // Enter moves focus to the accept button; UpdateLayout runs first so the button
                // can take focus.
                if (Util.Enter(e))
                {
                    this.UpdateLayout();
                    aceptar.Focus();
                }
            }
            catch (Exception exception)
            {
                Util.HandleException(exception);
            }
        }

        private void textBox1_KeyUp(object sender, KeyEventArgs e)
        {
            try
            {
                if (Util.Enter(e))
                {
                    this.UpdateLayout();
                    aceptar.Focus();
                }
            }
            catch (Exception exception)
            {
                Util.HandleException(exception);
            }
        }

        private void Initializar()
        {
            label3.Text = Properties.Resources.CONTROLDESCUENTOS_STR9;
        }

        /// <summary>
        /// The three links show different help texts under one shared title.
        /// </summary>
        private void Link3_Click(object sender, RoutedEventArgs e)
        {
            Util.ShowInfo(Properties.Resources.CONTROLDESCUENTOS_STR10, Properties.Resources.CONTROLDESCUENTOS_STR11);
        }

        private void Link4_Click(object sender, RoutedEventArgs e)
        {
            Util.ShowInfo(Properties.Resources.CONTROLDESCUENTOS_STR10, Properties.Resources.CONTROLDESCUENTOS_STR12);
        }

        private void Link5_Click(object sender, RoutedEventArgs e)
        {
            Util.ShowInfo(Properties.Resources.CONTROLDESCUENTOS_STR10, Properties.Resources.CONTROLDESCUENTOS_STR13);
        }

        private void TheUserControl_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Percentage mode is the default, so the radio buttons have a value when
                // aceptar_Click and Validar read IsChecked.Value; any error while focusing is
                // ignored.
                rbPorcentaje.IsChecked = true;
                rbPorcentaje.Focus();
            }
            catch
            {
            }
        }

        private void PorcentajeText_KeyUp(object sender, KeyEventArgs e)
        {
            if (Util.Enter(e))
            {
                PorcentajeText.Focus();
            }
        }

        private void ImporteText_KeyUp(object sender, KeyEventArgs e)
        {
            if (Util.Enter(e))
            {
                ImporteText.Focus();
            }
        }
        #endregion
    }
}
