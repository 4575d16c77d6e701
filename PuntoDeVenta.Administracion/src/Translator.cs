using System.Linq;

namespace PuntoDeVenta
{
    /// <summary>
    /// Copies an object into a new object of another type, property by property: each readable
    /// property of the source goes to the writable property of the same name and type.
    /// </summary>
    internal static class Translator
    {
        public static TDestino Translate<TOrigen, TDestino>(TOrigen origen) where TDestino : new()
        {
            TDestino destino = new TDestino();
            if (origen == null)
                return destino;

            var propiedadesDestino = typeof(TDestino).GetProperties().Where(p => p.CanWrite && p.GetIndexParameters().Length == 0);
            foreach (var propiedad in propiedadesDestino)
            {
                var propiedadOrigen = typeof(TOrigen).GetProperty(propiedad.Name);
                if (propiedadOrigen != null && propiedadOrigen.CanRead && propiedadOrigen.GetIndexParameters().Length == 0
                    && propiedad.PropertyType.IsAssignableFrom(propiedadOrigen.PropertyType))
                {
                    propiedad.SetValue(destino, propiedadOrigen.GetValue(origen, null), null);
                }
            }
            return destino;
        }
    }
}
