/*
 * Bank record pairing an integer id with a name string.
 */
namespace ElleVex.Modelo.Entities
{
    public class Banco
    {
		#region Properties (2) 

        public int id { get; set; }
        public string nombre { get; set; }

		#endregion Properties 


	}
}
