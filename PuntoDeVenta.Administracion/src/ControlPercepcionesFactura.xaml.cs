/*
 * Edits the perceptions attached to an invoice: a combo offers the perceptions defined in the
 * system, an amount box starts at the invoice amount, and the grid shows the entries added so far.
 * The caller's list is changed in place, so the caller sees every addition and removal. If the
 * system has no perceptions yet, loading opens the perception management control in a dialog and
 * then reloads, repeating for as long as none are found.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using ElleVex.Modelo.Entities.ValueObjects;
using Wpf.Library;
using BaseLibrary;
using ElleVex.Modelo;

namespace PuntoDeVenta
{
    public sealed partial class ControlPercepcionesFactura : UserControl, IPopupChild
    {
        /// <summary>
        /// The same instance the caller passed in; it is assigned, not copied, so it is shared with
        /// the caller.
        /// </summary>
        private List<FacturaPercepcionVO> percepciones;

        public ControlPercepcionesFactura(List<FacturaPercepcionVO> percepciones, decimal montoComprobante = 0)
        {
            this.percepciones = percepciones;
            this.InitializeComponent();
            this.CargarAlicuoatas();
            this.CargarPercepciones();
            // Pre-fills the amount with the invoice total, or 0 when none is given.
            this.montoTextBox.Text = montoComprobante.ToString();
        }

        private void CargarPercepciones()
        {
            // Resetting to null is needed because the same List instance is reassigned and List<T>
            // raises no change notifications; without it the grid would not show added or removed
            // rows.
            this.facturaGrid.ItemsSource = null;
            this.facturaGrid.ItemsSource = this.percepciones;
        }

        private void CargarAlicuoatas()
        {
            try
            {
                IEnumerable<PercepcionVO> percepciones = new OrquestadorPercepciones().ObtenerPercepciones();
                // An empty or null result shows a warning, opens ControlPercepciones modally so
                // the user can create some, then calls this method again to reload.
                if (percepciones != null && percepciones.Count() > 0)
                    this.CargarCombo(percepciones);
                else
                {
                    Util.ShowWarning("Aviso", "No hay percepciones en el sistema, por favor crear percepciones primero.");
                    Window popup = (Window)Util.CrearPopup("Aviso", 400, 400, new ControlPercepciones(), false, false);
                    popup.ShowDialog();
                    this.CargarAlicuoatas();
                }
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        private void CargarCombo(IEnumerable<PercepcionVO> percepciones)
        {
            this.percepcionComboBox.ItemsSource = percepciones;
            // Selects the first perception so the add button has a default choice.
            this.percepcionComboBox.SelectedIndex = 0;
        }

        private void btNuevaPercepcion_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                PercepcionVO percep = this.percepcionComboBox.SelectedItem as PercepcionVO;
                // Each perception id may appear only once per invoice; e.g. choosing id 3 when an
                // entry with idPercepcion 3 exists only shows a warning.
                if (this.percepciones.Any(f => f.idPercepcion == percep.id))
                {
                    Util.ShowWarning("Aviso", string.Format("Ya se añadió la percepción '{0}'", percep.nombre));
                    return;
                }
                // The amount must pass Util.EsDecimalPositivo before it is parsed with Util.Parse.
                if (!Util.EsDecimalPositivo(this.montoTextBox.Text))
                {
                    Util.ShowWarning("Aviso", "Debe ingresar un monto positivo para poder añadir la percepción");
                    return;
                }
                // The new entry copies name and id from the chosen perception and takes the typed
                // amount.
                FacturaPercepcionVO fp = new FacturaPercepcionVO();
                fp.nombre = percep.nombre;
                fp.monto = Util.Parse(montoTextBox.Text);
                fp.idPercepcion = percep.id;
                this.percepciones.Add(fp);
                this.CargarPercepciones();
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        private void btQuitarPercepcion_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                FacturaPercepcionVO percepcion = this.facturaGrid.SelectedItem as FacturaPercepcionVO;
                if (percepcion == null)
                {
                    Util.ShowWarning("Aviso", "Debe seleccionar una percepciones de la lista para quitarla.");
                    return;
                }
                // Removes the grid's selected row, which is an element of the shared list, by
                // reference.
                this.percepciones.Remove(percepcion);
                this.CargarPercepciones();
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }
    }
}
