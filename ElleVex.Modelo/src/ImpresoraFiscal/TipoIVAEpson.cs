namespace ElleVex.ImpresoraFiscal
{
    /// <summary>
    /// Numbers are the printer's own codes, so they must not be renumbered.
    /// </summary>
    public enum TipoIVAEpson
    {
        I = 0, // Inscripto (para la letra "A")
        R = 1, // Responsable
        N = 2, // No inscripto
        E = 3, // Exento
        M = 4, // Monotributista
        F = 5, // Final (consumidors final)
        S = 6
    }

    /// <summary>
    /// Second-generation Epson codes; 2 is skipped and Ninguno is 0.
    /// </summary>
    public enum TipoIVAEpson2G
    {
        Ninguno = 0,
        ResponsableInscripto = 1,
        NoResponsable = 3,
        Monotributista = 4,
        ConsumidorFinal = 5,
        Exento = 6,
        NoCategorizado = 7,
        MonotributistaSocial = 8,
        MonotributistaEventual = 9,
        MonotributistaEventualSocial = 10,
        MonotributoIndependientePromovido = 11
    }
}
