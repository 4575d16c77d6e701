/*
 * Holds a material line as plain data: item number, id, description, an editable flag and a string
 * matSucId.
 */
namespace ElleVex.Entities.ValueObjects
{
	public class MaterialVO
	{
        public int NroItem
        {
            get;
            set;
        }
		public int Id { get; set; }
		public string Descripcion { get; set; }
		public bool EsModificable { get; set; }
		public string matSucId { get; set; }
	}
}
