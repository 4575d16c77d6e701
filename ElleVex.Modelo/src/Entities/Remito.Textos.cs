/*
 * GetLanguage hands the delivery note's screens a new TextosRemito on each call, whose properties
 * return fixed Spanish strings.
 */
namespace ElleVex.Entities
{
    public partial class Remito
    {
        /// <summary>
        /// The texts that the delivery note's screens show.
        /// </summary>
        public TextosRemito GetLanguage()
        {
            return new TextosRemito();
        }
    }

    public class TextosRemito
    {
        public string Estas_Seguro_Que_Queres_Imprimir_Las_Etiquetas { get { return "¿Estás seguro que querés imprimir las etiquetas?"; } }
        /// <summary>
        /// A string.Format pattern: {0} takes the approximate number of labels.
        /// </summary>
        public string Esto_Imprimira_Alrededor_De_Etiquetas { get { return "Esto imprimirá alrededor de {0} etiquetas."; } }
        public string COPIA { get { return "COPIA"; } }
    }
}
