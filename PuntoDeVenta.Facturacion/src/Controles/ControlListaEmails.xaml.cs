/*
 * Popup control that loads stored emails into a grid on creation and lets the user add a named
 * address. After a successful add it raises DebeCerrar with true so the host can close it. Each
 * load or add uses a new OrquestadorEmails, and any exception is passed to Util.HandleException
 * rather than thrown.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using BaseLibrary;
using BaseLibrary.Resources;
using ElleVex.Modelo;
using ElleVex.Modelo.Orquestadores;
using Wpf.Library;

namespace PuntoDeVenta.Controles {
	public sealed partial class ControlListaEmails : UserControl, IPopupChild, IPopupChildClose {
		public event EventHandler<GenericEventArgs<bool>> DebeCerrar;

		public ControlListaEmails() {
			InitializeComponent();
			try {
				CargarListaEmails();
			} catch (Exception exception) {
				Util.HandleException(exception);
			}
		}

		#region Private Methods
		private void CargarListaEmails() {
			var respuesta = new OrquestadorEmails().ObtenerListaEmails();
			APDataGridEmail.ItemsSource = respuesta.Valores;
		}
		#endregion

		#region Events
		private void BtnAgregarEmail_OnClick(object sender, RoutedEventArgs e) {
			try {
				var email = TxtEmail.Text.Trim();
				
				// Input that is only whitespace trims to empty and gets the warning, with nothing
				// saved.
				if (email.Length == 0 || !EmailHelper.IsValidEmail(email)) {
					Util.ShowWarning(LibResources.Evento_Titulo_Atencion, LibResources.Evento_Correo_Error_Validacion_No_Valido);
					return;
				}

				// The email is saved trimmed, but the name is passed exactly as typed.
				new OrquestadorEmails().AgregarEmail(TxtNombre.Text, email);

				Util.ShowInfo(LibResources.Evento_Titulo_Atencion, LibResources.Evento_Correo_Error_Se_Agrego_Correo_Exitosamente);

				// With no subscriber the event is null, so this check skips raising it.
				if (DebeCerrar != null) {
					DebeCerrar(this, new GenericEventArgs<bool>(true));
				}
			} catch (Exception exception) {
				Util.HandleException(exception);
			}
		}
		#endregion
	}
}
