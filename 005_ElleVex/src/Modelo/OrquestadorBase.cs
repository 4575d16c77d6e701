using ElleVex.Entities;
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
        protected Usuario Usuario { get; set; }
        #endregion

        #region Serializar
        /// <summary>
        /// Any failure, including a type XmlSerializer cannot handle, returns an empty string
        /// instead of throwing.
        /// </summary>
        private string Serializar<T>(T entidad)
        {
            try
            {
                var mensaje = new MemoryStream();

                var serializador = new System.Xml.Serialization.XmlSerializer(typeof(T));

                var instancia = new System.Xml.XmlTextWriter(mensaje, System.Text.Encoding.UTF8);

                serializador.Serialize(instancia, entidad);

                // Encoding.UTF8 writes a byte order mark and GetString keeps it, so the returned
                // text starts with U+FEFF.
                return new UTF8Encoding().GetString(mensaje.ToArray());
            }
            catch { return string.Empty; }
        } 
        #endregion
    }
}
