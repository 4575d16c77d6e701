/*
 * Holds two settable strings, Header and Footer, and no logic.
 */
namespace ElleVex.Modelo.Entities
{
    public class MELIHTML
    {
		#region Properties (2) 

        public string Header { get; set; }
        public string Footer { get; set; }

		#endregion Properties 


	}
}
