/*
 * An editor for the general settings held in Cache.Configuraciones. The constructor first fills
 * the country, tax status and currency combos, and only then sets the stored currency, the
 * checkboxes and the clothing radio buttons, since selecting requires filled lists. On Aceptar,
 * GuardarDatos writes the controls back into the cached object, saves it, reloads the cache and
 * raises ObtenerModificadoEvent. The KeyUp handlers let Enter walk through the form to the Aceptar
 * button.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using Wpf.Library;
using ElleVex.Entities;
using ElleVex.Modelo;
using ElleVex.Entities.ValueObjects;
using BaseLibrary;

namespace PuntoDeVenta
{
    /// <summary>
    /// Interaction logic for ControlConfiguracionesGeneral.xaml
    /// </summary>
    public sealed partial class ControlConfiguracionesGeneral : UserControl, IPopupChild
    {
        /// <summary>
        /// Created in InicializarValores before the null check on the settings, so GuardarDatos can
        /// still use it when that check returns early.
        /// </summary>
        private OrquestadorParametros entity;
        /// <summary>
        /// Each flag belongs to one combo: the first to cmbCondicionFiscal, the second to
        /// cmbMoneda, the third to cmbPais. True means the next Enter opens the list rather than
        /// moving on.
        /// </summary>
        private bool activarComportamientoAutomaticoEnter = true;
        private bool activarComportamientoAutomaticoEnter2 = true;
        private bool activarComportamientoAutomaticoEnter3 = true;

        /// <summary>
        /// Raised only after a successful save, with true.
        /// </summary>
        public event EventHandler<GenericEventArgs<bool>> ObtenerModificadoEvent;

        public ControlConfiguracionesGeneral()
        {
            InitializeComponent();
            InicializarControles();
            InicializarValores();
        }

        private void InicializarValores()
        {
            try
            {
                entity = new OrquestadorParametros();
                ConfiguracionesVO conf = ElleVex.Modelo.Cache.Configuraciones;
                if (conf == null)
                {
                    Util.ShowWarning("Configuraciones", "No existe la configuracion general, por favor recargue la pantalla.");
                    return;
                }
                var countMoneda = (from el in (this.cmbMoneda.ItemsSource as List<ItemConfiguracionVO>)
                                    where el.Key == conf.moneda
                                    select el);
                
                // When no item's Key equals the stored currency, the selection stays on the first
                // item set by InicializarMoneda.
                var menda = !countMoneda.Any() ? null : countMoneda.FirstOrDefault();
                if (menda != null)
                {
                    this.cmbMoneda.SelectedItem = menda;
                }
                // The loader reads the "si" saved below as "true".
                this.chVerRemito.IsChecked = conf.verRemito.ToLower() == "true";
                this.chVerRecibo.IsChecked = conf.verRecibo.ToLower() == "true";
                this.chVerPresupuesto.IsChecked = conf.verPresupuesto.ToLower() == "true";
                // The radio buttons follow Cache.EsIndumentaria, not the indumentaria string on
                // the settings object.
                if (ElleVex.Modelo.Cache.EsIndumentaria)
                {
                    this.radIndumentariaSi.IsChecked = true;
                }
                else
                {
                    this.radIndumentariaNo.IsChecked = true;
                }
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        private void InicializarControles()
        {
            // An empty country name loads the starting lists of tax statuses and currencies. Each
            // list selects its first item.
            InicializarCondicionFiscal(string.Empty);
            InicializarPaisValor();
            InicializarMoneda(string.Empty);
        }

        private void InicializarPaisValor()
        {
            List<ItemConfiguracionVO> lista = new List<ItemConfiguracionVO>()
                {
                    new ItemConfiguracionVO(){ Key = "", Value = ""},
                    new ItemConfiguracionVO(){ Key = "", Value = ""},
                    new ItemConfiguracionVO(){ Key = "", Value = ""}
                };
            this.cmbPais.ItemsSource = lista;
            this.cmbPais.SelectedIndex = 0;
        }

        private void InicializarCondicionFiscal(string nombrePais)
        {
            this.cmbCondicionFiscal.ItemsSource = OrquestadorRegionalizacion.ObtenerCondicionFiscalesByPais(nombrePais);
            this.cmbCondicionFiscal.SelectedIndex = 0;
        }

        private void InicializarMoneda(string nombrePais)
        {
            this.cmbMoneda.ItemsSource = OrquestadorRegionalizacion.ObtenerMonedasByPais(nombrePais);
            this.cmbMoneda.SelectedIndex = 0;
        }

        #region Eventos

        private void btnAceptar_Click(object sender, RoutedEventArgs e)
        {
            GuardarDatos();
        }

        private void GuardarDatos()
        {
            try
            {
                ConfiguracionesVO configuracionVO = ElleVex.Modelo.Cache.Configuraciones;
                configuracionVO.condicionFiscal = (this.cmbCondicionFiscal.SelectedItem as ItemConfiguracionVO).Key;
                configuracionVO.condicionFiscalNombre = (this.cmbCondicionFiscal.SelectedItem as ItemConfiguracionVO).Value;
                configuracionVO.pais = (this.cmbPais.SelectedItem as ItemConfiguracionVO).Key;
                configuracionVO.moneda = (this.cmbMoneda.SelectedItem as ItemConfiguracionVO).Key;
                // Stored as "si"/"no"; Cache.CargarConfiguraciones reads them back as "true"/"false".
                configuracionVO.verRemito = this.chVerRemito.IsChecked.Value ? "si" : "no";
                configuracionVO.verRecibo = this.chVerRecibo.IsChecked.Value ? "si" : "no";
                configuracionVO.verPresupuesto = this.chVerPresupuesto.IsChecked.Value ? "si" : "no";
                configuracionVO.indumentaria = this.radIndumentariaSi.IsChecked.Value ? "si" : "no";
                
                // When saving fails the method returns with no message of its own, no cache reload
                // and no event. The cached object keeps the values written above.
                if (!Util.EvaluarResultadoOperacionSinOk(entity.GuardarConfiguraciones(configuracionVO), "Configuraciones"))
                {
                    return;
                }
                Util.ShowInfo("Configuraciones", "Los datos de configuracion se guardaron correctamente!");
                // The cache is reloaded before the event fires, so listeners see the saved values.
                ElleVex.Modelo.Cache.RecargarConfiguraciones();
                if (ObtenerModificadoEvent != null)
                {
                    ObtenerModificadoEvent(this, new GenericEventArgs<bool>(true));
                }
            }
            catch (Exception)
            {

                // Rethrows unchanged; btnAceptar_Click has no catch, so errors reach the caller of
                // the click.
                throw;
            }
        }
        #endregion

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Focus errors on load are ignored.
                this.cmbPais.Focus();
            }
            catch
            { }
        }

        private void cmbMoneda_KeyUp(object sender, KeyEventArgs e)
        {
            if (Util.Enter(e))
            {
                // Pressing Enter on a combo first opens its list. A second Enter moves focus to
                // the next control and resets the flag, so each visit takes two Enters.
                if (this.activarComportamientoAutomaticoEnter2)
                {
                    this.cmbMoneda.IsDropDownOpen = true;
                    this.activarComportamientoAutomaticoEnter2 = false;
                    return;
                }
                this.cmbCondicionFiscal.Focus();
                this.activarComportamientoAutomaticoEnter2 = true;
            }
        }

        private void cmbPais_KeyUp(object sender, KeyEventArgs e)
        {
            if (Util.Enter(e))
            {
                if (this.activarComportamientoAutomaticoEnter3)
                {
                    this.cmbPais.IsDropDownOpen = true;
                    this.activarComportamientoAutomaticoEnter3 = false;
                    return;
                }
                // The Enter order is country, currency, tax status, then the three checkboxes, Sí,
                // No and Aceptar.
                this.cmbMoneda.Focus();
                this.activarComportamientoAutomaticoEnter3 = true;
            }
        }

        private void cmbCondicionFiscal_KeyUp(object sender, KeyEventArgs e)
        {
            if (Util.Enter(e))
            {
                if (this.activarComportamientoAutomaticoEnter)
                {
                    this.cmbCondicionFiscal.IsDropDownOpen = true;
                    this.activarComportamientoAutomaticoEnter = false;
                    return;
                }
                this.chVerRemito.Focus();
                this.activarComportamientoAutomaticoEnter = true;
            }
        }

        private void chVerRemito_KeyUp(object sender, KeyEventArgs e)
        {
            if (Util.Enter(e))
            {
                this.chVerRecibo.Focus();
            }
        }

        private void chVerRecibo_KeyUp(object sender, KeyEventArgs e)
        {
            if (Util.Enter(e))
            {
                this.chVerPresupuesto.Focus();
            }
        }

        private void chVerPresupuesto_KeyUp(object sender, KeyEventArgs e)
        {
            if (Util.Enter(e))
            {
                this.radIndumentariaSi.Focus();
            }
        }

        private void radIndumentariaSi_KeyUp(object sender, KeyEventArgs e)
        {
            if (Util.Enter(e))
            {
                this.radIndumentariaNo.Focus();
            }
        }

        private void radIndumentariaNo_KeyUp(object sender, KeyEventArgs e)
        {
            if (Util.Enter(e))
            {
                this.btnAceptar.Focus();
            }
        }

        /// <summary>
        /// Leaving or changing the country reloads both lists for its Key and selects the first
        /// item in each. This replaces any earlier choice, including the stored currency set in
        /// InicializarValores.
        /// </summary>
        private void cmbPais_LostFocus(object sender, RoutedEventArgs e)
        {
            var selectedPais = (this.cmbPais.SelectedValue as ItemConfiguracionVO).Key;
            InicializarCondicionFiscal(selectedPais);
            InicializarMoneda(selectedPais);
        }

        private void cmbPais_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            var selectedPais = (this.cmbPais.SelectedValue as ItemConfiguracionVO).Key;
            InicializarCondicionFiscal(selectedPais);
            InicializarMoneda(selectedPais);
        }

    }
}
