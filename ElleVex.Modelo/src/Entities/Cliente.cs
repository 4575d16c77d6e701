namespace ElleVex.Entities
{
    /// <summary>
    /// What the client carries besides its columns: the gross income data kept in CLIENTE_EXT,
    /// the salesperson kept in CLIENTES_VENDEDORES and the current account limit kept in the
    /// encrypted file, each filled by whoever loads it.
    /// </summary>
    public partial class Cliente : ICtaCte
    {
        public int IdIIBB { get; set; }
        public int ConvenioMultilateral { get; set; }
        public string Vendedor { get; set; }
        public int? IdUsuarioVenta { get; set; }
        public decimal LimiteCtaCte { get; set; }
    }
}
