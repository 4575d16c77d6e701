/*
 * Looks up back-office message texts by a value of MensajesCommerce. Every member except
 * urlActualizacion has its Spanish text in a fixed dictionary; urlActualizacion is read from the
 * application settings on each call.
 */
using System.Collections.Generic;
using System.Configuration;

namespace PuntoDeVenta
{
    public enum MensajesCommerce
    {
        ok,
        todas,
        main_total,
        popup_configurar_correo,
        popup_config_generales,
        popup_comprobar_recaudo_tarjeta,
        popup_ver_comprobantes,
        funcionalidadNoDisponibleEnDemo,
        /// <summary>
        /// Has no entry in the dictionary; ObtenerMensaje answers it from the setting of the same
        /// name.
        /// </summary>
        urlActualizacion,
        informeActualizacionSinServidor,
        informeActualizacionDisponible,
        informeSinActualizacionDisponible,
        warningListaLotesVacia,
        cerrarMostrarRecaudosCerrados,
        reglasRecaudoTarjeta,
        reglasCierreRecaudoTarjeta
    }

    /// <summary>
    /// The back office's messages. The update feed's address is the setting "urlActualizacion".
    /// </summary>
    public static class MensajeCommerce
    {
        /// <summary>
        /// Built once when the class is first used. A MensajesCommerce value without an entry here
        /// (any cast integer, or a new member added without one) makes the indexer throw
        /// KeyNotFoundException.
        /// </summary>
        private static readonly Dictionary<MensajesCommerce, string> Mensajes = new Dictionary<MensajesCommerce, string>
        {
            { MensajesCommerce.ok, "Aceptar" },
            { MensajesCommerce.todas, "Todas" },
            { MensajesCommerce.main_total, "Total" },
            { MensajesCommerce.popup_configurar_correo, "Configurar correo" },
            { MensajesCommerce.popup_config_generales, "Configuraciones generales" },
            { MensajesCommerce.popup_comprobar_recaudo_tarjeta, "Comprobar recaudo de tarjeta" },
            { MensajesCommerce.popup_ver_comprobantes, "Comprobantes" },
            { MensajesCommerce.funcionalidadNoDisponibleEnDemo, "Esta funcionalidad no está disponible en la versión de demostración." },
            { MensajesCommerce.informeActualizacionSinServidor, "No se pudo consultar el servidor de actualizaciones." },
            { MensajesCommerce.informeActualizacionDisponible, "Hay una nueva versión disponible. Comuníquese con soporte para instalarla." },
            { MensajesCommerce.informeSinActualizacionDisponible, "El sistema está actualizado." },
            { MensajesCommerce.warningListaLotesVacia, "Seleccione al menos un lote." },
            { MensajesCommerce.cerrarMostrarRecaudosCerrados, "Solo puede seleccionar un lote a la vez." },
            { MensajesCommerce.reglasRecaudoTarjeta, "Marque los comprobantes que figuran en la liquidación de la tarjeta y confirme el recaudo." },
            { MensajesCommerce.reglasCierreRecaudoTarjeta, "Un recaudo cerrado ya no puede modificarse." }
        };

        public static string ObtenerMensaje(MensajesCommerce mensaje)
        {
            // Tested before the dictionary lookup because this member has no entry; AppSettings
            // gives null when the setting is missing, and a changed setting is seen on the next
            // call.
            if (mensaje == MensajesCommerce.urlActualizacion)
                return ConfigurationManager.AppSettings["urlActualizacion"];
            return Mensajes[mensaje];
        }

        /// <summary>
        /// Returns the same plain text as ObtenerMensaje; no markup is added, so callers that
        /// expect HTML get the bare message.
        /// </summary>
        public static string ObtenerHTML(MensajesCommerce mensaje)
        {
            return ObtenerMensaje(mensaje);
        }
    }
}
