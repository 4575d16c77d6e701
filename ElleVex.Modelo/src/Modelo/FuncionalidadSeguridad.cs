namespace ElleVex.Modelo
{
    /// <summary>
    /// A functionality of the programs and the lowest role allowed to use it.
    /// </summary>
    public class FuncionalidadSeguridad
    {
        public string Nombre { get; set; }
        public string Descripcion { get; set; }
        public int IdRolMinimo { get; set; }
    }
}
