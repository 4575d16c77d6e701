namespace ElleVex.Entities.ValueObjects
{
    /// <summary>
    /// A salesperson together with the user it logs in as.
    /// </summary>
    public class VendedorVO
    {
        public Vendedor Vendedor { get; set; }
        public Usuario Usuario { get; set; }
    }
}
