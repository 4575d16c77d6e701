namespace ElleVex.Facturacion
{
    /// <summary>
    /// Pairs a VAT rate with an invoice type id and its display names; a plain data holder with no
    /// validation, so any field may be left unset.
    /// </summary>
    public sealed class AlicuotaTipoFactura
    {
        private FacturaAlicuota alicuota;
        private int idTipoFactura;
        private string nombre;
        private string nombreAbreviado;

        public AlicuotaTipoFactura()
        {
        }

        public FacturaAlicuota Alicuota
        {
            get { return alicuota; }
            set { alicuota = value; }
        }

        public int IdTipoFactura
        {
            get { return idTipoFactura; }
            set { idTipoFactura = value; }
        }

        public string Nombre
        {
            get { return nombre; }
            set { nombre = value; }
        }

        public string NombreAbreviado
        {
            get { return nombreAbreviado; }
            set { nombreAbreviado = value; }
        }
    }

}
