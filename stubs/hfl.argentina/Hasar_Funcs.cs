// Stand-in for hfl.argentina.Hasar_Funcs (text attributes of the Hasar RG 3561 library, not
// served by any registry): plain text, no attributes.
namespace hfl.argentina
{
    public class Hasar_Funcs
    {
        public class AtributosDeTexto
        {
        }
    }
}
