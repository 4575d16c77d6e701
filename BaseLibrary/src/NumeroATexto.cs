/*
 * Converts a number to Spanish words, appending any cents as a fraction such as "con 50/100".
 * EnLetras splits the value into whole and hundredths parts and hands the whole part to Convertir.
 * Convertir resolves it through an ordered chain of range tests, recursing on the quotient and
 * remainder at each scale: units, tens, hundreds, thousands, millions and billions. Billón is the
 * long-scale 10^12.
 */
using System;

namespace BaseLibrary
{
    /// <summary>
    /// Convierte un número en letras.
    /// </summary>
    public class NumeroATexto
    {
        public NumeroATexto() { }

        #region Metodos Publicos Estaticos ( EnLetras )

        /// <summary>
        /// Example: 12.5 gives entero 12 and Decimal 50, returning "Doce con 50/100"; 7.0 yields
        /// just "Siete", because the fraction is appended only when positive.
        /// </summary>
        public static string EnLetras(double nro)
        {
            string decimales = string.Empty;

            // Math.Truncate moves toward zero, so for -3.25 entero is -3 and the sign stays with
            // the whole part.
            Int64 entero = Convert.ToInt64(Math.Truncate(nro));
            // The absolute difference keeps cents positive for negative input (-3.25 gives 25).
            // Rounding absorbs binary error: (1.1 - 1) * 100 is 10.000000000000009, which becomes
            // 10.
            Int32 Decimal = Convert.ToInt32(Math.Round(Math.Abs(nro - entero) * 100, 2));

            if (Decimal > 0)
                decimales = " con " + Decimal.ToString() + "/100";
            
            return Convertir(Convert.ToDouble(entero)) +  decimales;
        }
        #endregion

        #region Metodos Private Estaticos ( Convertir )

        /// <summary>
        /// Each branch tests a range that leaves out the exact values handled above it, so the
        /// order of the chain matters: nro &lt; 20 only reaches 16 to 19 because 10 to 15 return
        /// first. Example: 345 falls to the under-1000 branch and gives Convertir(300) + " " +
        /// Convertir(45), which is "Trescientos Cuarenta y Cinco".
        /// </summary>
        private static string Convertir(double nro)
        {
            string retorno = string.Empty;
            // Truncating first keeps the equality tests exact and drops any fraction passed in
            // directly.
            nro = Math.Truncate(nro);

            if (nro < 0)
                retorno = "Menos " + Convertir(-nro);
            else if (nro == 0)
                retorno = "Cero";
            else if (nro == 1)
                retorno = "Uno";
            else if (nro == 2)
                retorno = "Dos";
            else if (nro == 3)
                retorno = "Tres";
            else if (nro == 4)
                retorno = "Cuatro";
            else if (nro == 5)
                retorno = "Cinco";
            else if (nro == 6)
                retorno = "Seis";
            else if (nro == 7)
                retorno = "Siete";
            else if (nro == 8)
                retorno = "Ocho";
            else if (nro == 9)
                retorno = "Nueve";
            else if (nro == 10)
                retorno = "Diez";
            else if (nro == 11)
                retorno = "Once";
            else if (nro == 12)
                retorno = "Doce";
            else if (nro == 13)
                retorno = "Trece";
            else if (nro == 14)
                retorno = "Catorce";
            else if (nro == 15)
                retorno = "Quince";
            else if (nro < 20)
                retorno = "Dieci" + Convertir(nro - 10);
            else if (nro == 20)
                retorno = "Veinte";
            else if (nro < 30)
                retorno = "Veinti" + Convertir(nro - 20);
            else if (nro == 30)
                retorno = "Treinta";
            else if (nro == 40)
                retorno = "Cuarenta";
            else if (nro == 50)
                retorno = "Cincuenta";
            else if (nro == 60)
                retorno = "Sesenta";
            else if (nro == 70)
                retorno = "Setenta";
            else if (nro == 80)
                retorno = "Ochenta";
            else if (nro == 90)
                retorno = "Noventa";
            else if (nro < 100)
                retorno = Convertir(Math.Truncate(nro / 10) * 10) + " y " + Convertir(nro % 10);
            else if (nro == 100)
                retorno = "Cien";
            else if (nro < 200)
                retorno = "Ciento " + Convertir(nro - 100);
            else if ((nro == 200) || (nro == 300) || (nro == 400) || (nro == 600) || (nro == 800))
                retorno = Convertir(Math.Truncate(nro / 100)) + "cientos";
            else if (nro == 500)
                retorno = "Quinientos";
            else if (nro == 700)
                retorno = "Setecientos";
            else if (nro == 900)
                retorno = "Novecientos";
            else if (nro < 1000)
                retorno = Convertir(Math.Truncate(nro / 100) * 100) + " " + Convertir(nro % 100);
            else if (nro == 1000)
                retorno = "Mil";
            else if (nro < 2000)
                retorno = "Mil " + Convertir(nro % 1000);
            else if (nro < 1000000)
            {
                // From 2000 up, the count of thousands is spelled recursively, so 2500 gives "Dos
                // Mil" followed by " Quinientos". The 1000 to 1999 branch above produces plain
                // "Mil" instead.
                retorno = Convertir(Math.Truncate(nro / 1000)) + " Mil";
                // The remainder check keeps round values like 3000 from ending in "Cero".
                if ((nro % 1000) > 0) retorno += " " + Convertir(nro % 1000);
            }
            else if (nro == 1000000)
                retorno = "Un Millón";
            else if (nro < 2000000)
                retorno = "Un Millón " + Convertir(nro % 1000000);
            else if (nro < 1000000000000)
            {
                // From 2,000,000 the count of millions is spelled recursively with the plural;
                // 3,000,250 gives "Tres Millones Doscientos Cincuenta".
                retorno = Convertir(Math.Truncate(nro / 1000000)) + " Millones";
                // The remainder is found by subtracting the truncated millions, and it is appended
                // only when positive, so round millions end without "Cero".
                if ((nro - Math.Truncate(nro / 1000000) * 1000000) > 0) retorno = retorno + " " + Convertir(nro - Math.Truncate(nro / 1000000) * 1000000);
                
            }
            else if (nro == 1000000000000)
                retorno = "Un Billón";
            else if (nro < 2000000000000)
                retorno = "Un Billón " + Convertir(nro - Math.Truncate(nro / 1000000000000) * 1000000000000);
            else
            {
                // At 2×10^12 and above, the count of billions is itself spelled recursively, so
                // that quotient can reach millions or billions again.
                retorno = Convertir(Math.Truncate(nro / 1000000000000)) + " Billones";
                if ((nro - Math.Truncate(nro / 1000000000000) * 1000000000000) > 0) retorno = retorno + " " + Convertir(nro - Math.Truncate(nro / 1000000000000) * 1000000000000);
            }
            // Every branch assigns retorno a non-empty phrase, so each recursive call returns
            // words.
            return retorno;
        }

        #endregion
    }
}
