/*
 * Finds a company's IdEmpresa by its razonSocial: it sends the API credentials (password
 * MD5-hashed), the Empresa listar_empresa service and the caller's session through PostArray. It
 * then scans the returned companies for that name, returning null on any failed or empty response
 * or when nothing matches.
 */
using System.Dynamic;

namespace ElleVex.Modelo.Colppy
{
    public static partial class ColppyAPI
    {
        private static string BuscarEmpresa(string usuario, string sesion, string razonSocial)
        {
            dynamic auth = new ExpandoObject();
            auth.auth = new
            {
                apiUser = apiUser,
                apiPassword = GetMD5(apiPassword)
            };
            auth.service = new
            {
                provision = "Empresa",
                operacion = "listar_empresa"
            };
            // Requests one page from offset 0 with limit 100, so only those companies are
            // searched; a match beyond them yields null.
            auth.parameters = new
            {
                sesion = new
                {
                    usuario = usuario,
                    claveSesion = sesion
                },
                start = 0,
                limit = 100
            };
            // Enviando la request
            dynamic response = PostArray(auth);

            if (response != null && response.response != null && response.response.success &&
                response.response.dataObj != null && response.response.dataObj.Count > 0)
            {
                foreach (var item in response.response.data)
                {
                    // The first matching item wins, so duplicate names return the earliest listed.
                    if (item.razonSocial == razonSocial)
                    {
                        return (string)item.IdEmpresa;
                    }
                }
            }

            return null;
        }
    }
}
