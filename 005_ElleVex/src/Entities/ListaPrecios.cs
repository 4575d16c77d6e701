namespace ElleVex.Entities
{
    public partial class ListaPrecios
    {
        /// <summary>
        /// The list's name, as the lists sent by other branches call it.
        /// </summary>
        public string descripcion
        {
            get { return this.nombre; }
        }
    }
}
