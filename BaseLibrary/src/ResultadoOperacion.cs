/*
 * Carries the outcome of an operation: an error flag, a message, an optional exception and one of
 * several payloads (int id, string sid, decimal value or an XML string). Each constructor sets
 * only its own subset and leaves the rest at their defaults. HuboError therefore stays false
 * unless an error constructor is used.
 */
using System;

namespace BaseLibrary
{
    /// <summary>
    /// Resultado de una operacion generica.
    /// </summary>
    public class ResultadoOperacion
    {
        private bool _huboError;
        private string _mensaje;
        private Exception _excepcion;
        private int _id;
        private string _sid;
        private decimal _valor;
        private string _xmlsucursales;

        /// <summary>
        /// The message-only constructors report success; Id and Valor default to 0, so a zero can
        /// mean either unset or a real zero.
        /// </summary>
        public ResultadoOperacion(string mensaje) { Mensaje = mensaje; }
        public ResultadoOperacion(string mensaje, int id) { Mensaje = mensaje; Id = id; }
        public ResultadoOperacion(string mensaje, int id, string sid) { Mensaje = mensaje; Id = id; Sid = sid; }
        public ResultadoOperacion(string mensaje, decimal valor) { Mensaje = mensaje; Valor = valor; }
        public ResultadoOperacion(bool huboError, string mensaje, Exception excepcion) { HuboError = huboError; Mensaje = mensaje; Excepcion = excepcion; }
        /// <summary>
        /// Chains to the three-argument error constructor and then adds the id, so all four values
        /// end up set.
        /// </summary>
        public ResultadoOperacion(bool huboError, string mensaje, Exception excepcion, int id) : this(huboError, mensaje, excepcion) { Id = id; }

        public bool HuboError
        { 
            set { _huboError = value; }
            get { return _huboError; }
        }
        public string Mensaje
        {
            set { _mensaje = value; }
            get { return _mensaje; }
        }
        public Exception Excepcion
        {
            set { _excepcion = value; }
            get { return _excepcion; }
        }
        public int Id
        {
            set { _id = value; }
            get { return _id; }
        }
        public string Sid
        {
            set { _sid = value; }
            get { return _sid; }
        }
        public decimal Valor
        {
            set { _valor = value; }
            get { return _valor; }
        }
        /// <summary>
        /// No constructor sets XmlSucursales; it stays null until assigned through this setter.
        /// </summary>
        public string XmlSucursales
        {
            set { _xmlsucursales = value; }
            get { return _xmlsucursales; }
        }
    }
}
