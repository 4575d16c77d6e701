/*
 * Creates, on each call, a new run-time subclass of the given type. Each overridable setter with
 * the attribute calls the base setter and then ViewModelBase.OnPropertyChanged with the property
 * name. Every generated type lives in one dynamic module, created once for the process and locked
 * only while a type is defined. Each type name ends in a fresh GUID, so two calls for the same
 * type give two distinct types. The subclass gets a public parameterless constructor, so the base
 * type needs one it can call.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;

namespace ElleVex.Modelo.Validation
{
    /// <summary>
    /// Builds at run time a subclass of a ViewModelBase type whose virtual properties marked with
    /// NotifyPropertyChanged raise PropertyChanged after their value is set.
    /// </summary>
    public static class INotifyPropertyChangedProxyTypeGenerator
    {
        private static readonly ModuleBuilder modulo = AppDomain.CurrentDomain
            .DefineDynamicAssembly(new AssemblyName("ElleVex.Modelo.Proxies"), AssemblyBuilderAccess.Run)
            .DefineDynamicModule("ElleVex.Modelo.Proxies");

        public static Type GenerateProxy(Type tipo)
        {
            // Looked up on every call. When it is null, or the type does not derive from
            // ViewModelBase, the emitted setters only forward to the base setter.
            MethodInfo notificar = typeof(ViewModelBase).GetMethod("OnPropertyChanged", BindingFlags.Instance | BindingFlags.NonPublic);
            TypeBuilder proxy;
            lock (modulo)
            {
                proxy = modulo.DefineType(tipo.FullName + "Proxy" + Guid.NewGuid().ToString("N"), TypeAttributes.Public | TypeAttributes.Class, tipo);
            }
            proxy.DefineDefaultConstructor(MethodAttributes.Public);

            // Only public instance properties qualify: they need the attribute (inherited ones
            // count) and a public setter that is virtual and not sealed. Other properties keep
            // their base behaviour.
            var propiedades = tipo.GetProperties(BindingFlags.Instance | BindingFlags.Public)
                .Where(p => p.GetCustomAttributes(typeof(NotifyPropertyChanged), true).Any() && p.GetSetMethod() != null && p.GetSetMethod().IsVirtual && !p.GetSetMethod().IsFinal);
            foreach (PropertyInfo propiedad in propiedades)
            {
                MethodInfo setBase = propiedad.GetSetMethod();
                MethodBuilder set = proxy.DefineMethod(setBase.Name,
                    MethodAttributes.Public | MethodAttributes.Virtual | MethodAttributes.HideBySig | MethodAttributes.SpecialName,
                    null, new[] { propiedad.PropertyType });
                ILGenerator il = set.GetILGenerator();
                il.Emit(OpCodes.Ldarg_0);
                il.Emit(OpCodes.Ldarg_1);
                // A non-virtual call to the base setter, so the override does not call itself
                // again.
                il.Emit(OpCodes.Call, setBase);
                if (notificar != null && typeof(ViewModelBase).IsAssignableFrom(tipo))
                {
                    il.Emit(OpCodes.Ldarg_0);
                    il.Emit(OpCodes.Ldstr, propiedad.Name);
                    il.Emit(OpCodes.Callvirt, notificar);
                }
                il.Emit(OpCodes.Ret);
                proxy.DefineMethodOverride(set, setBase);
            }
            return proxy.CreateType();
        }
    }
}
