/*
 * Holds one account movement as plain data: account, description, type, date, amount and user
 * name.
 */
using System;

namespace ElleVex.Entities.ValueObjects
{
	public class MovimientoCuentaVO
	{
		public string Cuenta { get; set; }
		public string Descripcion { get; set; }
		public string Tipo { get; set; }
		public DateTime Fecha { get; set; }
		public decimal Importe { get; set; }
		public string NombreUsuario { get; set; }
	}
}
