/*
 * Ends a user's session by sending a close-session request, authenticated with the API
 * credentials, and reports whether the reply marked it successful.
 */
using System;
using System.Dynamic;

namespace ElleVex.Modelo.Colppy
{
    public static partial class ColppyAPI
    {
        static private Boolean LogOut(string usuario, string sesion)
        {
            dynamic request = new ExpandoObject();
            request.auth = new
            {
                usuario = apiUser,
                password = GetMD5(apiPassword)
            };
            request.service = new
            {
                provision = "Usuario",
                operacion = "cerrar_sesion"
            };
            // The session to close comes from the caller's user and session key, separate from the
            // API login above.
            request.parameters = new
            {
                sesion = new
                {
                    usuario = usuario,
                    claveSesion = sesion
                }
            };

            var response = Post(request);
            // Returns false when Post yields null or the reply has no inner response object.
            return response != null && response.response != null && response.response.success;
        }
    }
}
