namespace ElleVex.ImpresoraFiscal
{
    // Según Manual de implementación Hasar
    public enum TipoIVAHasar
    {
        /// <summary>
        /// Numbers follow the Hasar manual's order and differ from the Epson codes for the same
        /// condition.
        /// </summary>
        I = 0, // Inscripto, perteneciente a responsables inscriptos que no aplicarán la letra "A" a sus facturas
        N = 1, // No inscripto, pertenecientes a instituciones del Estado Nacional Provincial o Municipal,Consejos Profesionales,Direcciones de Minoridad
        E = 2, // Exento
        A = 3, // Excento Absorbido, es de la exención de alícuotas IVA
        C = 4, // Monotributista
        B = 5, // Ventas a consumidor final (IVA incluido)
        M = 6, // Venta a Monotributista
        S = 7, // Opcional (según manual)
        V = 8, // Venta a Consumidor Final (discrimina IVA)
        W = 9, // Opcional (según manual)
        T = 10
    }
}
