/*
 * Shows in a grid the payment records linked to one recaudo id. The constructor stores the id,
 * builds the component, creates the payments orchestrator and loads the grid once. With no id, the
 * grid stays empty.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Microsoft.Windows.Controls;
using Wpf.Library;
using ElleVex.Modelo;
using ElleVex.Entities;
using ElleVex.Entities.ValueObjects;

namespace PuntoDeVenta
{
    /// <summary>
    /// Interaction logic for ControlDetalleComprobantes.xaml
    /// </summary>
    public partial class ControlDetalleComprobantes : UserControl,IPopupChild
    {
        private OrquestadorPagos orqPagos;
        private int? idRecaudo;
        
        public ControlDetalleComprobantes(int? idRecaudo)
        {
            this.idRecaudo = idRecaudo;
            this.InicializarControl();
        }

        private void InicializarControl()
        {
            InitializeComponent();
            
            try
            {
                orqPagos = new OrquestadorPagos();
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }

            this.Cargar();

        }

        private void Cargar()
        {
            if (!this.idRecaudo.HasValue)
                return;

            // Rows come from GetComprobantesByIdRecaudo as PagoVO objects. Cargar runs only from
            // the constructor, so the grid is not refreshed afterwards.
            IEnumerable<ElleVex.Entities.ValueObjects.PagoVO> vo = this.orqPagos.GetComprobantesByIdRecaudo(this.idRecaudo.Value);

            this.ComprobantesGrid.ItemsSource = vo;

        }

    }
}
