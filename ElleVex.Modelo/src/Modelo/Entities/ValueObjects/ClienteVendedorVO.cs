namespace ElleVex.Modelo.Entities.ValueObjects
{
    /// <summary>
    /// A client with the salesperson assigned to it (CLIENTES_VENDEDORES), also a row of the
    /// client list report.
    /// </summary>
    public class ClienteVendedorVO
    {
        public int IdCliente { get; set; }
        public int IdVendedor { get; set; }
        public string RazonSocial { get; set; }
        public string CUIT { get; set; }
        public string Direccion { get; set; }
        public string Telefono { get; set; }
        public string Email { get; set; }
        public string Localidad { get; set; }
        public string ListaPrecios { get; set; }
        public string Vendedor { get; set; }
        public string CondicionFiscal { get; set; }
        public string Observaciones { get; set; }
    }
}
