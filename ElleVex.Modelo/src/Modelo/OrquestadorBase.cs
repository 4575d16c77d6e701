/*
 * Gives orchestrator classes a shared base: a protected current-user slot, a helper that runs a
 * value-producing delegate and wraps either its value or the caught exception in a generic
 * operation result with the matching message, and a private helper that turns an entity into XML
 * text.
 */
using BaseLibrary;
using ElleVex.Entities;
using System;
using System.IO;
using System.Linq;
using System.Text;

namespace ElleVex.Modelo
{
    public class OrquestadorBase
    {
        #region Constructor
        public OrquestadorBase() { }
        #endregion

        #region Propiedades
        /// <summary>
        /// Protected, so only derived orchestrators read or set it; nothing in this class assigns
        /// it.
        /// </summary>
        protected Usuario Usuario { get; set; }
        #endregion

        /// <summary>The value that obtener gives with the ok message, or its failure with the error message.</summary>
        protected static ResultadoOperacionGenerica<T> Resultado<T>(Func<T> obtener, string ok, string error)
        {
            try
            {
                return new ResultadoOperacionGenerica<T>(ok, obtener());
            }
            catch (Exception ex)
            {
                return new ResultadoOperacionGenerica<T>(true, error, ex);
            }
        }

        #region Serializar
        /// <summary>
        /// Serializes with an XML serializer for T into memory and decodes the bytes as UTF-8; any
        /// exception yields an empty string instead.
        /// </summary>
        private string Serializar<T>(T entidad)
        {
            try
            {
                var mensaje = new MemoryStream();

                var serializador = new System.Xml.Serialization.XmlSerializer(typeof(T));

                var instancia = new System.Xml.XmlTextWriter(mensaje, System.Text.Encoding.UTF8);

                serializador.Serialize(instancia, entidad);

                return new UTF8Encoding().GetString(mensaje.ToArray());
            }
            catch { return string.Empty; }
        } 
        #endregion
    }
}
