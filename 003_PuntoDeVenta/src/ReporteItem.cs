using System;

namespace PuntoDeVenta
{
    /// <summary>
    /// This is one report row. GetValue/SetValue hold the quantity text, and IsSelected/SetSelected
    /// hold the flag that marks the row as a total.
    /// </summary>
    class ReporteItem
    {
        private string _cantidad;
        private string _descripcion;
        private bool _esTotal;

        public ReporteItem()
        {
        }

        public String GetValue()
        {
            return _cantidad;
        }

        public void SetValue(String value)
        {
            _cantidad = value;
        }

        public String Descripcion
        {
            get
            {
                return _descripcion;
            }
            set
            {
                _descripcion = value;
            }
        }

        public Boolean IsSelected()
        {
            return _esTotal;
        }

        public void SetSelected(Boolean value)
        {
            _esTotal = value;
        }
    }
}
