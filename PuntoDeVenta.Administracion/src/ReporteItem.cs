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

        /// <summary>
        /// The report's key (the text BuildReport and SetReportView match), held with GetValue/SetValue.
        /// </summary>
        public String ReporteReferencia
        {
            get
            {
                return _cantidad;
            }
            set
            {
                _cantidad = value;
            }
        }

        public String Tooltip { get; set; }

        /// <summary>
        /// Marks the advanced reports, listed only when ShowAdvancedReports allows them.
        /// </summary>
        public Boolean VisibilityHidden { get; set; }

        /// <summary>
        /// The advanced reports ask for the extended-security password before they run.
        /// </summary>
        public Boolean RequierePasssword()
        {
            return VisibilityHidden;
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
