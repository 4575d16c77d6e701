using System;
using System.Collections.Generic;

namespace ElleVex.Entities.EntidadesAuxiliares
{
    /// <summary>
    /// What one step of the product migration hands to the next: one value of each type, set
    /// with Set and read back with Get.
    /// </summary>
    public class MigrationContext
    {
        private readonly Dictionary<Type, object> valores = new Dictionary<Type, object>();

        public void Set<T>(T valor)
        {
            valores[typeof(T)] = valor;
        }

        public T Get<T>()
        {
            object valor;
            return valores.TryGetValue(typeof(T), out valor) ? (T)valor : default(T);
        }
    }
}
