namespace ElleVex.Entities
{
    /// <summary>
    /// A supplier row read with plain SQL, outside the model.
    /// </summary>
    public class ProveedorVO
    {
        public int id { get; set; }
        public string nombre { get; set; }
        public string razonSocial { get; set; }
        public string cuit { get; set; }
    }
}
