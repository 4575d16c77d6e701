namespace ElleVex.Entities
{
    /// <summary>
    /// The shop's fiscal conditions as the condicionFiscal setting stores them (the keys offered
    /// by OrquestadorRegionalizacion.ObtenerCondicionFiscalesByPais).
    /// </summary>
    public static class CondicionesFiscalesEnum
    {
        public const string ResponsableInscripto = "Responsable";
    }
}
