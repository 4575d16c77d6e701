using System;

namespace BaseLibrary
{
    /// <summary>
    /// Event arguments that carry one value of any type.
    /// </summary>
    public class GenericEventArgs<T> : EventArgs
    {
        public GenericEventArgs(T valor)
        {
            Valor = valor;
        }

        public T Valor { get; private set; }
    }
}
