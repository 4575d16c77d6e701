/*
 * Holds one line of a fiscal ticket: quantity, unit amount, IVA rate, operation type and text
 * lines whose getters cut them to fixed printer widths. The main description has its accented
 * letters replaced with plain ones when it is set, through ReemplazarAcentos and the paired
 * accents and replace tables. The three complementary lines are stored as given. The constructor
 * sets every text field to an empty string because the getters read Length without a null check.
 */
using System;
using ElleVex.ImpresoraFiscal;

namespace PuntoDeVenta.ImpresoraFiscal
{
    public class ItemTicket
    {

        public string codigo { get; set; }

        public double Cantidad { get; set; }

        private string _descripcion;

        public string Descripcion20
        {
            get
            {
                // Descriptions of up to 20 characters come back whole; longer ones are shortened
                // with Substring.
                if (_descripcion.Length <= 20)
                {
                    return _descripcion;
                }
                return _descripcion.Substring(0, 19);
            }
            set
            {
                _descripcion = ReemplazarAcentos(value);
            }
        }

        /// <summary>
        /// Returns the description sized to largo. Widths under 20 fall back to Descripcion20;
        /// larger widths return the whole text when it fits and a shortened prefix otherwise. The
        /// stored text already has its accents replaced.
        /// </summary>
        public string DescripcionOverride (int largo){
            if(largo < 20){ return this.Descripcion20; }
            if (_descripcion.Length <= largo)
                return _descripcion;
            return _descripcion.Substring(0, largo-1);

        }

        /// <summary>
        /// Each character in accents is paired by index with the character at the same position in
        /// replace, so both strings must keep the same length and order.
        /// </summary>
        const string accents = "ÀÁÂÃÄÅàáâãäåÒÓÔÕÕÖØòóôõöøÈÉÊËèéêëÇçÐÌÍÎÏìíîïÙÚÛÜùúûüÑñŠšŸÿýŽž";
        const string replace = "AAAAAAaaaaaaOOOOOOOooooooEEEEeeeeCcDIIIIiiiiUUUUuuuuNnSsYyyZz";

        /// <summary>
        /// Runs one Replace per table entry, so "Ñandú" becomes "Nandu"; characters not in the
        /// table pass through unchanged.
        /// </summary>
        internal static string ReemplazarAcentos(string descripcion)
        {
            string des = descripcion;
            for (int i = 0; i < accents.Length; i++)
            {
                des = des.Replace(accents[i], replace[i]);
            }
            return des;
        }


        /// <summary>
        /// Monto unitario (ie: precio unitario)
        /// </summary>
        public double Monto { get; set; }

        public double Iva { get; set; }

        public OperacionItem Operacion { get; set; }

        public short NroBultos { get; set; }

        #region Descripcion Complementaria (var)
        private string _descripcionComplementariaL1;

        public string DescripcionComplementariaL1
        {
            get
            {
                if (_descripcionComplementariaL1.Length <= 30)
                {
                    return _descripcionComplementariaL1;
                }
                return _descripcionComplementariaL1.Substring(0, 29);
            }
            set
            {
                // Unlike Descripcion20, the complementary lines keep accented letters as given;
                // only the 30-character limit applies on read.
                _descripcionComplementariaL1 = value;
            }
        }

        private string _descripcionComplementariaL2;

        public string DescripcionComplementariaL2
        {
            get
            {
                if (_descripcionComplementariaL2.Length <= 30)
                {
                    return _descripcionComplementariaL2;
                }
                return _descripcionComplementariaL2.Substring(0, 29);
            }
            set
            {
                _descripcionComplementariaL2 = value;
            }
        }

        private string _descripcionComplementariaL3;

        public string DescripcionComplementariaL3
        {
            get
            {
                if (_descripcionComplementariaL3.Length <= 30)
                {
                    return _descripcionComplementariaL3;
                }
                return _descripcionComplementariaL3.Substring(0, 29);
            }
            set
            {
                _descripcionComplementariaL3 = value;
            }
        }

        public double TasaAjusteVariable { get; set; }
        public double Acrecentamiento { get; set; }

        public double ImpuestosInternos { get; set; }
        #endregion

        public TipoPrecio TipoPrecio { get; set; }

        public ItemTicket()
        {
            DescripcionComplementariaL3 = string.Empty;
            DescripcionComplementariaL2 = string.Empty;
            DescripcionComplementariaL1 = string.Empty;
            Descripcion20 = string.Empty;
        }

        //Le aplico el mismo descuento que a otros items
        public Guid UniqueDescuento { get; set; }


        //Indica si este item es un recargo
        public bool Recargo { get; set; }
        
    }


}
