/*
 * Holds settings as plain read-write properties with no validation, so unset strings stay null,
 * flags false and margins zero.
 */
namespace QualaTix.ConfiguracionEtiquetasWeb
{
    public class Config
    {
        public string CarpetaDescargas { get; set; }
        public string ImpresoraMarca { get; set; }
        public string Orientacion { get; set; }
        public string Tamanio { get; set; }
        public bool PrecioEnEtiqueta { get; set; }
        public bool SegundoPrecioEnEtiqueta { get; set; }
        public string NombreImpresora { get; set; }
        /// <summary>
        /// No unit or range is enforced on the four margins; negative values are kept as set.
        /// </summary>
        public decimal MargenIzq { get; set; }
        public decimal MargenDer { get; set; }
        public decimal MargenSup { get; set; }
        public decimal MargenInf { get; set; }
        public bool BrotherAltaCalidad { get; set; }
    }
}
