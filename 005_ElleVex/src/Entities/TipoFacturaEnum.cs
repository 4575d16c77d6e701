namespace ElleVex.Entities
{
    /// <summary>
    /// Value 4 is skipped, so never assume the numbers are contiguous.
    /// </summary>
    public enum TipoFacturaEnum
    {
        A = 1,
        B = 2,
        C = 3,
        R = 5,
        P = 6,
        NCA = 7,
        NCB = 8,
        NCC = 9,
        RA = 10,
        RB = 11,
        RC = 12
    }
}
