/*
 * Contract for a record with an id, two names and a nullable saldoCtaCte.
 */
namespace ElleVex.Entities
{
    public interface ICtaCte
    {
        int id { get; set; }
        decimal? saldoCtaCte { get; set; }
        string razonSocial { get; set; }
        string nombre { get; set; }
    }
}
