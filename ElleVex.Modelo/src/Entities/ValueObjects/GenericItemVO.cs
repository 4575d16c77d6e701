/*
 * A key/value pair whose Selected setter raises PropertyChanged, letting bound views track the
 * selection.
 */
using System.ComponentModel;

namespace ElleVex.Entities.ValueObjects
{
	public class GenericItemVO : INotifyPropertyChanged
	{
		private bool _selected;

		public event PropertyChangedEventHandler PropertyChanged;

		public string Clave { get; set; }

		public string Valor { get; set; }
		public bool Selected
		{
			get { return this._selected; }
			// Fires on every assignment, even when the value is unchanged.
			set
			{
				this._selected = value;
				if (this.PropertyChanged != null)
					this.PropertyChanged(this, new PropertyChangedEventArgs("Selected"));
			}
		}
	}
}
