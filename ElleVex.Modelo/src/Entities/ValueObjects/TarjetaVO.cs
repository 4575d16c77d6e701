namespace ElleVex.Entities.ValueObjects
{
    /// <summary>
    /// A card with the interest of each instalment shown as text ("5.0000 %"), index 0 being one
    /// instalment.
    /// </summary>
    public class TarjetaVO
    {
        public int IdTarjeta { get; set; }
        public string NombreTarjeta { get; set; }
        public bool Escredito { get; set; }
        public bool EsHabilitada { get; set; }
        public string[] InteresesCuotas { get; set; }
    }
}
