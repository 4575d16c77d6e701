/*
 * Plain data holder for a category: id, description, product count and a talle id.
 */
namespace ElleVex.Entities
{
    public class CategoriaVO
    {
        public int id { get; set; }
        public string descripcion { get; set; }
        public int prodsCount { get; set; }
        public int idTalle { get; set; }
    }
}
