/*
 * Lazily created single instance that generates a proxy type once per requested type, caches it
 * under that type, and builds a fresh instance of the cached proxy on every NewProxy call.
 */
using System;
using System.Collections.Generic;

namespace ElleVex.Modelo.Validation
{
    public class ProxyProvider
    {
        static volatile ProxyProvider _instance;

        //primer viewmodel es el proveedor y  el segundo en proxytype

        Dictionary<Type, Type> _proxyTypes = new Dictionary<Type, Type>();

        public static ProxyProvider Instance
        {
            get
            {
                if (_instance == null)
                    _instance = new ProxyProvider();

                return _instance;

            }
        }

        ProxyProvider()
        {
        }

        public T NewProxy<T>()
        {
            // The cast throws InvalidCastException when the generated instance is not assignable
            // to T.
            return (T)ProxyHelper(typeof(T));
        }

        object ProxyHelper(Type type)
        {

            Type result;
            // Later requests for the same type skip generation and reuse the stored proxy type.
            if (_proxyTypes.TryGetValue(type, out result))
            {
                return Activator.CreateInstance(result);
            }
            else
            {
                result = INotifyPropertyChangedProxyTypeGenerator.GenerateProxy(type);
                _proxyTypes.Add(type, result);
                return Activator.CreateInstance(result);
            }
        }

        public object NewProxy(Type type)
        {
            return ProxyHelper(type);
        }
    }
}
