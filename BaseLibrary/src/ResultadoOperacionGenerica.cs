/*
 * Extends the operation result with a typed payload. The success constructor stores valores next
 * to the message, while the error constructor leaves Valores at default(T).
 */
using System;

namespace BaseLibrary
{
    public class ResultadoOperacionGenerica<T> : ResultadoOperacion
    {
        private T _valores;

        public ResultadoOperacionGenerica(string mensaje, T valores) : base(mensaje) { Valores = valores; }
        public ResultadoOperacionGenerica(bool huboError, string mensaje, Exception excepcion) : base(huboError, mensaje, excepcion) { }

        public T Valores
        {
            set { _valores = value; }
            get { return _valores; }
        }
    }
}
