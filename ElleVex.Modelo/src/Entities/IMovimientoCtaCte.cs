/*
 * Contract for a movement record with its idUsuario and a non-nullable saldo.
 */
namespace ElleVex.Entities
{
    public interface IMovimientoCtaCte
    {
        int id { get; set; }
        int idUsuario { get; set; }
        decimal saldo { get; set; }
    }
}
