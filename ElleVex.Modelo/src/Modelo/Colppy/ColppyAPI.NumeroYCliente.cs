using System;
using ElleVex.Entities.ValueObjects;
using ElleVex.Entities;
using System.Dynamic;
using System.Security.Cryptography;

namespace ElleVex.Modelo.Colppy
{
    public static partial class ColppyAPI
    {
        /// <summary>
        /// Dado el tipo de comprobante, letra y numero obtener el proximo nro de comprobante
        /// </summary>
        /// <param name="usuario">nombre de usuario</param>
        /// <param name="sesion">hash md5 de la sesión para este usuario</param>
        /// <param name="idEmpresa">empresa cliente a la que pertenece el usuario</param>
        /// <param name="fac">modelo de FAC</param>
        /// <returns>numero obtenido</returns>
        private static string ObtenerUltimoNroX(string usuario, string sesion, string idEmpresa, FacturaVO fac)
        {
            //Los parámetros de los métodos se envían como un objeto JSON
            dynamic data = new ExpandoObject();

            //Autenticación:
            data.auth = new
            {
                usuario = apiUser,                  //Nombre de usuario recibido al registrarse
                password = GetMD5(apiPassword)      //Contraseña utilizada como hash MD5
            };

            //Elegimos el servicio que vamos a usar:
            data.service = new
            {
                provision = "Empresa",                  //Sección del sistema que se desea acceder
                operacion = "proximo_numero_factura"    //Método que se desea llamar
            };

            //Si el método requiere parámetros, se deberá enviar la información mediante el atributo 'parameters':
            string tipoFactura = (fac.EsNotaCredito()) ? "NCV" : "8";
            // The series is everything before the first '-' of the local number; a number with no
            // '-' yields the whole string as the series.
            string serie = fac.numero.Split('-')[0];
            data.parameters = new
            {
                idEmpresa = idEmpresa,
                sesion = new { usuario = usuario, claveSesion = sesion },
                serie = serie,
                tipoFactura = tipoFactura,
                puntoVenta = "X",
                fechaFactura = ""
            };

            // Se invoca al método y se obtiene la respuesta JSON.
            var response = Post(data);

            // Every level is checked because the reply is dynamic; a missing or empty proximoNum
            // falls through to the local number instead of failing.
            if (response != null && (response.response != null) && response.response.success && !string.IsNullOrEmpty(response.response.proximoNum))
            {
                // Keeps the local "serie-numero" shape, e.g. serie "0001" and proximoNum "123"
                // give "0001-123".
                var numero = String.Format("{0}-{1}", serie, response.response.proximoNum);
                return numero;
            }

            // Fallback: the local number is returned unchanged whenever the service gives no
            // usable answer.
            return fac.numero;
        }

        /// <summary>
        /// Obtener el nro de cliente en la API de colppy, si no existe el cliente entonces crearlo
        /// </summary>
        /// <param name="usuario">nombre de usuario</param>
        /// <param name="sesion">hash md5 de la sesión para este usuario</param>
        /// <param name="idEmpresa">empresa cliente a la que pertenece el usuario</param>
        /// <param name="cliente">datos del cliente</param>
        /// <returns>Id del cliente en colppy</returns>
        private static string ObtenerIdCliente(string usuario, string sesion, string idEmpresa, ElleVex.Entities.Cliente cliente)
        {
            // A null cliente means a walk-in sale, served by the shared "Consumidor Final"
            // customer.
            if (cliente != null)
            {
                //Buscar cliente por CUIT
                string idCliente = BuscarCliente(usuario, sesion, idEmpresa, "CUIT", FormatCUIT(cliente.cuit ?? String.Empty));

                //Si no existe, dar de alta el cliente
                if (String.IsNullOrEmpty(idCliente))
                    idCliente = AltaCliente(usuario, sesion, idEmpresa, cliente);

                // May still be empty or null if both the search and the creation fail; the caller
                // has to handle that.
                return idCliente;
            }
            else
            {
                //Usar el id de consumidor final
                if (String.IsNullOrEmpty(Cache.Configuraciones.idClienteColppy))
                {
                    //Determinar el id del cliente generico ("Consumidor Final", "Consumidor Final" )
                    string idCliente = BuscarCliente(usuario, sesion, idEmpresa, "RazonSocial", "Consumidor Final");
                    // Created only when the search finds nothing, so repeated calls reuse one
                    // shared customer.
                    if (string.IsNullOrEmpty(idCliente))
                    {
                        //Crear el cliente "consumidor final"
                        idCliente = AltaCliente(usuario, sesion, idEmpresa, new ElleVex.Entities.Cliente() { nombre = "Consumidor Final", razonSocial = "Consumidor Final", cuit = ""});
                        // Only null is rejected here; an empty id would still be saved and cached
                        // below.
                        if (idCliente == null)
                            return String.Empty;
                    }

                    // Persisted first and then cached, so later calls, including those after a
                    // restart, skip the search.
                    OrquestadorParametros.GuardarConfiguracion("idClienteColppy", idCliente);
                    Cache.Configuraciones.idClienteColppy = idCliente;
                }

                // When the cache already holds an id, no call is made to the service.
                return Cache.Configuraciones.idClienteColppy;
            }
        }
    }
}
