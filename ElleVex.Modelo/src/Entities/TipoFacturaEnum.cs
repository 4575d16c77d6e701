/*
 * Lists invoice kinds with explicit numbers, so each member keeps its value even if members are
 * reordered.
 */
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
        RC = 12,
        NDA = 13,
        NDB = 14,
        ND = 15,
        /// <summary>
        /// From here the values run without gaps up to RI = 25.
        /// </summary>
        CuotaSistema = 16,
        FacturaAElectronica = 17,
        FacturaBElectronica = 18,
        NotaCreditoAElectronica = 19,
        NCE = 20,
        NCM = 21,
        NCA_MiPyMEs = 22,
        NCB_MiPyMEs = 23,
        NCC_MiPyMEs = 24,
        RI = 25
    }
}
