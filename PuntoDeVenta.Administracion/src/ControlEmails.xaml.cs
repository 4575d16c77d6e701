/*
 * Lets the user view and edit the scheduled email configuration and send a test email. The
 * constructor loads a ConfiguracionEmailVO, makes it the form's DataContext and fills the day
 * combo and the hour and minute boxes from it. btnGuardar_Click reads that same object back from
 * the DataContext, validates and completes it, saves it and reloads the cached configuration.
 * ArmarHora turns the hour and minute text into the stored time string.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using BaseLibrary;
using ElleVex.Entities;
using ElleVex.Entities.ValueObjects;
using ElleVex.Modelo;
using PuntoDeVenta.Ioc;
using Wpf.Library;

namespace PuntoDeVenta
{
	public sealed partial class ControlEmails : UserControl
	{
		public ControlEmails()
		{
			InitializeComponent();

			try
			{
				ResultadoOperacionGenerica<ConfiguracionEmailVO> resultadoOp = new OrquestadorParametros().ObtenerConfiguracionEmails();
				if (!Util.EvaluarResultadoOperacionSinOk(resultadoOp, "Email"))
					return;

				// Keys follow DayOfWeek numbering, where Sunday is 0, so the int cast of
				// emailUltimoDiaSemana below selects the matching entry and the save handler can
				// cast the key back to DayOfWeek.
				var diasSemana = new Dictionary<int, string>();
				diasSemana.Add(1, "Lunes");
				diasSemana.Add(2, "Martes");
				diasSemana.Add(3, "Miercoles");
				diasSemana.Add(4, "Jueves");
				diasSemana.Add(5, "Viernes");
				diasSemana.Add(6, "Sabado");
				diasSemana.Add(0, "Domingo");

				DayComboBox.ItemsSource = diasSemana;
				DayComboBox.SelectedValuePath = "Key";
				DayComboBox.DisplayMemberPath = "Value";

				FormPanel.DataContext = resultadoOp.Valores;

				if (!string.IsNullOrEmpty(resultadoOp.Valores.emailUltimoHorario))
				{
					// ArmarHora stores the time as hours:minutes, so the first two parts are the
					// hour and the minute.
					string[] hora = resultadoOp.Valores.emailUltimoHorario.Split(':');
					HourTextBox.Text = hora[0];
					MinuteTextBox.Text = hora[1];
				}

				DayComboBox.SelectedValue = (int)resultadoOp.Valores.emailUltimoDiaSemana;

			}
			catch (Exception ex)
			{
				Util.HandleException(ex);
			}
		}

		private void btnGuardar_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				var configuracion = FormPanel.DataContext as ConfiguracionEmailVO;
				// When sending is disabled, validation is skipped and the object is saved without
				// taking the time or day from the fields.
				if (EnableCheckBox.IsChecked.Value)
				{
					if (string.IsNullOrEmpty(configuracion.emailCuentas))
					{
						Util.ShowWarning("Email", "Debe ingresar al menos un email.");
						return;
					}
					
					// The limit applies to the whole trimmed list, separators included, not to
					// each address.
					if(configuracion.emailCuentas.Trim().Length > 250)
					{
						Util.ShowWarning("Email", "Los emails ingresados superan el máximo de simbolos soportados (MAX. 250).");
						return;
					}

					configuracion.emailUltimoHorario = ArmarHora(HourTextBox.Text, MinuteTextBox.Text);
					if (string.IsNullOrEmpty(configuracion.emailUltimoHorario))
					{
						Util.ShowWarning("Email", "El horario es invalido.");
						return;
					}

					var emails = configuracion.emailCuentas.Split(',');

					foreach (var email in emails)
					{
						if (!EmailHelper.IsValidEmail(email.Trim()))
						{
							Util.ShowWarning("Formato incorrecto", string.Format("El formato del mail '{0}' es invalido.", email));
							return;
						}
					}

					configuracion.emailUltimoDiaSemana = (DayOfWeek)DayComboBox.SelectedValue;
				}

				Util.EvaluarResultadoOperacion(new OrquestadorParametros().GuardarConfiguracionEmails(configuracion), "Email");
				// Reloads the cached email settings after the save call.
				Cache.CargarConfiguracionEmails();
			}
			catch (Exception exp)
			{
				Util.HandleException(exp);
			}
		}

		/// <summary>
		/// Returns null when either part is not an integer or is out of range (hour 0 to 23, minute
		/// 0 to 59); otherwise returns both parts zero-padded, e.g. "7" and "5" give "07:05", while
		/// "24" gives null.
		/// </summary>
		private string ArmarHora(string hora, string minutos)
		{
			int h;
			int m;

			if (!int.TryParse(hora, out h) || !int.TryParse(minutos, out m))
				return null;

			if (h < 0 || h > 23 || m < 0 || m > 59)
				return null;
			
			return string.Format("{0}:{1}", h.ToString().PadLeft(2, '0'), m.ToString().PadLeft(2, '0'));
		}

		/// <summary>
		/// Sends a fixed HTML message to the address typed in the test box, using the cached
		/// friendly-from name; any failure goes to Util.HandleException instead of the success
		/// message.
		/// </summary>
		private void btnEnviarEmail_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				EmailHelper.DoSend(new Email()
				{
					FriendlyFrom = Cache.Configuraciones.emailFriendlyFrom,
					AddressesTo = TestAddressTextBox.Text,
					HtmlMessage = "Archivos semanales enviados",
					Subject = EmailHelper.Subject("Email de Prueba"),
					isHTML = true
				});

				Util.ShowInfo("Email de Prueba", "Email enviado correctamente a " + TestAddressTextBox.Text);
			}
			catch (Exception ex)
			{
				Util.HandleException(ex);
			}
		}
	}
}
