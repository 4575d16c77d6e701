/*
 * Loads deposits through OrquestadorSenia once, at construction, and shows only those with
 * esVigente set. Accept or double-click gathers every selected row and raises
 * SenialeseleccionadaClickeada with them, then DebeCerrar so the popup closes. An empty selection
 * only warns and keeps the popup open. Handlers must be attached, for example with Desde, before
 * the user accepts, since the event carries the selection only at that moment.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using BaseLibrary;
using ElleVex.Entities.ValueObjects;
using ElleVex.Modelo;
using Wpf.Library;

namespace PuntoDeVenta
{
    /// <summary>
    /// Lists the valid deposits of the invoice's customer (of every customer when the invoice has
    /// none) and hands the chosen ones to the invoice.
    /// </summary>
    public sealed partial class ControlBuscadorSenias : UserControl, IPopupChild, IPopupChildClose
    {
        public event EventHandler<GenericEventArgs<List<SeniaVO>>> SenialeseleccionadaClickeada;

        public event EventHandler<GenericEventArgs<bool>> DebeCerrar;

        public ControlBuscadorSenias(FacturaVO factura)
        {
            InitializeComponent();
            try
            {
                // A null idCliente means no customer was given. DateTime.MinValue and MaxValue
                // span every possible date, so the range bounds exclude nothing.
                SeniaVO parametros = new SeniaVO()
                {
                    idCliente = factura != null && factura.Cliente != null ? (int?)factura.Cliente.id : null,
                    fechaDesde = DateTime.MinValue,
                    fechaHasta = DateTime.MaxValue
                };
                // Without a customer the label keeps the text it already has.
                if (factura != null && factura.Cliente != null)
                    lblCliente.Text = factura.Cliente.razonSocial;

                // Any error while loading goes to Util.HandleException and leaves the grid
                // unfilled, but the control is still built.
                var resultado = new OrquestadorSenia().ObtenerSenias(parametros);
                // A null Valores leaves the grid empty; the esVigente filter runs here in memory,
                // after the load.
                if (resultado.Valores != null)
                    dgSenias.ItemsSource = resultado.Valores.Where(s => s.esVigente).ToList();
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        /// <summary>
        /// Adds rather than replaces a handler, so passing the same handler twice makes it run
        /// twice per accept.
        /// </summary>
        public void Desde(EventHandler<GenericEventArgs<List<SeniaVO>>> handler)
        {
            SenialeseleccionadaClickeada += handler;
        }

        private void Aceptar()
        {
            // SelectedItems takes every highlighted row, so several deposits can be handed over in
            // one accept.
            List<SeniaVO> seleccionadas = dgSenias.SelectedItems.Cast<SeniaVO>().ToList();
            if (seleccionadas.Count == 0)
            {
                Util.ShowWarning("Señas", "Debe seleccionar una seña.");
                return;
            }
            // The selection event fires before DebeCerrar, so handlers run while the popup is
            // still open.
            if (SenialeseleccionadaClickeada != null)
                SenialeseleccionadaClickeada(this, new GenericEventArgs<List<SeniaVO>>(seleccionadas));
            if (DebeCerrar != null)
                DebeCerrar(this, new GenericEventArgs<bool>(true));
        }

        private void btnAceptar_Click(object sender, RoutedEventArgs e)
        {
            Aceptar();
        }

        /// <summary>
        /// Double-click takes the same path as the accept button.
        /// </summary>
        private void dgSenias_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            Aceptar();
        }
    }
}
