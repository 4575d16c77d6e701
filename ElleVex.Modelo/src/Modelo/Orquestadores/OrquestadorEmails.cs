/*
 * Derives from OrquestadorBase and copies Global.Usuario into the inherited Usuario each time an
 * instance is constructed.
 */
using BaseLibrary;

namespace ElleVex.Modelo.Orquestadores
{
    public class OrquestadorEmails : OrquestadorBase
    {
        public OrquestadorEmails()
        {
            Usuario = Global.Usuario;
        }

        public void AgregarEmail(string nombre, string email)
        {
          
        }

        public ResultadoOperacionGenerica<string> ObtenerListaEmails()
        {
           return null;
        }
    }
}
