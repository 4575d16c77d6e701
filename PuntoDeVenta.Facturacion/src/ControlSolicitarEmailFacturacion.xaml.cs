/*
 * Popup content that, when its continue button is clicked, registers any typed email with a
 * campaign through OrquestadorCampania and then raises DebeCerrar with true for whoever hosts the
 * popup.
 */
using BaseLibrary;
using ElleVex.Entities;
using ElleVex.Modelo;
using System;
using System.Windows;
using System.Windows.Controls;
using Wpf.Library;

namespace PuntoDeVenta
{
    /// <summary>
    /// Interaction logic for ControlSolicitarEmailFacturacion.xaml
    /// </summary>
    public sealed partial class ControlSolicitarEmailFacturacion : UserControl, IPopupChild, IPopupChildClose
    {
        public event EventHandler<GenericEventArgs<bool>> DebeCerrar;

        public ControlSolicitarEmailFacturacion()
        {
            InitializeComponent();
        }

        void btnContinuarImpresion_Click(object sender, RoutedEventArgs e)
        {
            // Only an empty box skips registration; whitespace-only text still counts as non-empty
            // and is sent.
            if (!string.IsNullOrEmpty(txtEmail.Text))
            {
                new OrquestadorCampania().AgregarEmailParaCampania(new EmailCampania
                {
                    Email = txtEmail.Text
                });
            }
            // The event is raised even when no email was entered, unless nobody subscribed.
            if (DebeCerrar != null)
            {
                DebeCerrar(this, new GenericEventArgs<bool>(true));
            }
        }
    }
}
