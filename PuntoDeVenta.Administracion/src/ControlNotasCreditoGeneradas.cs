using ElleVex.Entities.ValueObjects;
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using Wpf.Library;

namespace PuntoDeVenta {
    /// <summary>
    /// Interaction logic for ControlNotasCreditoGeneradas.xaml
    /// </summary>
    public sealed partial class ControlNotasCreditoGeneradas : UserControl, IPopupChild {

		#region constructor
		/// <summary>
		/// Constructor de la clase
		/// </summary>
		/// <param name="notasCreditoGeneradas">Las notas de crédito generadas en el sistema el dia de la fecha</param>
		public ControlNotasCreditoGeneradas(List<FacturaVO> notasCreditoGeneradas) {
            // Binds the caller's list to the read-only grid. Any failure while loading the XAML or
            // binding reaches the caller, which creates this control inside its own try block.
            try {
				InitializeComponent();
				this.CreditNotesGrid.ItemsSource = notasCreditoGeneradas;
            }
            catch(Exception ex) {
                throw ex;
            }
        }
		#endregion
	}
}
