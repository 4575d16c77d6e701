/*
 * Carries a client's id, name and current-account limit as one record.
 */
namespace ElleVex.Modelo.Entities.ValueObjects
{
    public class ClienteCtaCteVO
    {
        public int IdCliente { get; set; }

        public string Nombre { get; set; }

        public decimal LimiteCtaCte { get; set; }
    }
}
