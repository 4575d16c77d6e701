/*
 * Registers a customer with the Colppy API and returns the identifier the service assigns. The
 * request holds three parts: credentials with an MD5-hashed password, the service and operation
 * names, and the company, session and customer data. It is sent through Post, and the reply is
 * read back through dynamic member access.
 */
namespace ElleVex.Modelo.Colppy
{
    using ElleVex.Entities;
    using Newtonsoft.Json;
    using RestSharp;
    using System;
    using System.Dynamic;

    public static partial class ColppyAPI
    {
        /// <summary>
        /// Needs an open session (user and session key) and the company id; returns idCliente, or
        /// null if no usable reply comes back.
        /// </summary>
        private static string AltaCliente(string usuario, string sesion, string idEmpresa, Cliente cliente)
        {
            dynamic parameters = new ExpandoObject();

            // Defaults to 3 when CondicionFiscal is null or its id is not 1–3; ids 1 and 2 map to
            // themselves, and 3 maps to 4.
            int idCondicionFiscal = 3;
            if (cliente.CondicionFiscal != null)
            {
                switch (cliente.CondicionFiscal.id)
                {
                    case 1:
                        idCondicionFiscal = 1;
                        break;
                    case 2:
                        idCondicionFiscal = 2;
                        break;
                    case 3:
                        idCondicionFiscal = 4;
                        break;
                }
            }

            parameters.auth = new
            {
                apiUser = apiUser,
                apiPass = GetMD5(apiPassword)
            };

            parameters.service = new
            {
                provision = "Cliente",
                operacion = "alta_cliente",
            };

            // RazonSocial uses nombre and falls back to razonSocial. The CUIT is formatted only
            // when it is non-empty, so null or empty values pass through unchanged.
            parameters.parameters = new
            {
                idEmpresa = idEmpresa,

                sesion = new
                {
                    usuario = usuario,
                    claveSesion = sesion
                },

                cliente = new
                {
                    idEmpresa = idEmpresa,
                    RazonSocial = cliente.nombre ?? cliente.razonSocial,
                    NombreFantasia = cliente.razonSocial,
                    CUIT = !string.IsNullOrEmpty(cliente.cuit) ? FormatCUIT(cliente.cuit) : cliente.cuit
                },

                ClienteFacturacion = new
                {
                    Id = 1,
                    FechaVigenciaPrecio = DateTime.Now.ToString("dd-MM-yyyy"),
                    ListaPrecio = "Contado",
                    IdPosicionIVA = idCondicionFiscal,
                    EMail = ""
                }
            };

            var response = Post(parameters);

            // Each level is checked in turn, so a missing reply, a failed call or an empty
            // idCliente returns null instead of throwing.
            if (response != null && response.response != null && response.response.success && response.response.dataObj != null && !string.IsNullOrEmpty(response.response.dataObj.idCliente))
            {
                return (string)response.response.dataObj.idCliente;
            }

            return null;
        }
    }
}
