/*
 * Describes one payment-side line of a fiscal ticket: an amount, an operation and a payment type
 * id, with a description capped at 25 characters on read.
 */
namespace PuntoDeVenta.ImpresoraFiscal
{
    public class Pago
    {
        private string _descripcion;

        public string Descripcion
        {
            get
            {
                // Null or blank descriptions read as an empty string.
                if (string.IsNullOrWhiteSpace(_descripcion))
                {
                    return string.Empty;
                }

                if (_descripcion.Length <= 25)
                {
                    return _descripcion;
                }

                return _descripcion.Substring(0, 24);
            }
            set
            {
                _descripcion = value;
            }
        }

        public decimal Monto { get; set; }

        public OperacionPago Operacion { get; set; }

        public int IdTipoPago { get; set; }
    }
}
