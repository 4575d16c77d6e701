/*
 * A size: its id, item number, description and talleSucId.
 */
namespace ElleVex.Entities.ValueObjects
{
    public class TalleVO
    {
        public int Id { get; set; }
        public int NroItem { get; set; }
        public string Descripcion { get; set; }
        public string talleSucId { get; set; }
    }
}
