/*
 * Stores application settings as name and text-value rows in GlobalEntities.Modelo.Parametro, and
 * keeps the matching Cache copies in step after each write. Single writes go through AsignarValor,
 * which updates the row or adds a new one, and then GlobalConfiguracion commits through
 * GlobalEntities.SaveChanges. The bulk savers reflect over a value object and write each selected
 * property under its own name, committing once at the end. Each screen passes a name filter, so it
 * saves only its own group of properties.
 */
namespace ElleVex.Modelo
{
    using BaseLibrary;
    using ElleVex.Entities;
    using ElleVex.Entities.ValueObjects;
    using Newtonsoft.Json;
    using System;
    using System.Linq;
    using System.Reflection;

    /// <summary>
    /// The settings kept in the Parametro table, one row per name. Saving a ConfiguracionesVO
    /// writes each of its text properties (the document counters aside) under the property's own
    /// name, which is how Cache.CargarConfiguraciones reads them back.
    /// </summary>
    public class OrquestadorParametros : OrquestadorBase
    {
        public OrquestadorParametros()
        {
            // Usuario is taken from Global once, when the instance is built.
            this.Usuario = Global.Usuario;
        }

        /// <summary>
        /// Returns the first row whose nombre equals the argument, or null when there is none.
        /// </summary>
        private static Parametro ObtenerParametro(string nombre)
        {
            return GlobalEntities.Modelo.Parametro.Where(p => p.nombre == nombre).FirstOrDefault();
        }

        /// <summary>
        /// Update-or-insert that does not save. Callers commit afterwards, so several assignments
        /// can share a single SaveChanges.
        /// </summary>
        private static void AsignarValor(string nombre, string valor)
        {
            Parametro parametro = ObtenerParametro(nombre);
            if (parametro == null)
            {
                parametro = new Parametro { nombre = nombre };
                GlobalEntities.Modelo.AddToParametro(parametro);
            }
            parametro.valor = valor;
        }

        /// <summary>
        /// A missing row and a row with a null value both give null.
        /// </summary>
        public static string GetConfig(string nombre)
        {
            Parametro parametro = ObtenerParametro(nombre);
            return parametro != null ? parametro.valor : null;
        }

        public static void GuardarConfiguracion(string nombre, string valor)
        {
            AsignarValor(nombre, valor);
            GlobalEntities.SaveChanges();
        }

        /// <summary>Stores now as the time the cache named nombre was last built.</summary>
        public static void GuardarFechaCache(string nombre)
        {
            // The date is formatted and then parsed back, so the cached value equals what was
            // stored, with whatever precision BaseUtil.FormatoFecha drops.
            string fecha = DateTime.Now.ToString(BaseUtil.FormatoFecha);
            GuardarConfiguracion(nombre, fecha);
            // The cache is patched only when it is loaded and has its dictionary. Otherwise the
            // stored row is what the next load reads.
            if (Cache.Configuraciones != null && Cache.Configuraciones.fechasCache != null)
                Cache.Configuraciones.fechasCache[nombre] = BaseUtil.ParseFecha(fecha);
        }

        public ResultadoOperacionGenerica<Parametro> GetValor(string nombre)
        {
            try
            {
                // A missing parameter is an error, as the callers read it (ObtenerNroRecibo then creates the plain counter).
                return new ResultadoOperacionGenerica<Parametro>("El parámetro se ha obtenido correctamente.", GlobalEntities.Modelo.Parametro.First(p => p.nombre == nombre));
            }
            catch (Exception ex)
            {
                // First throws when no row matches, and that exception ends up here as the error
                // result.
                return new ResultadoOperacionGenerica<Parametro>(true, "No se ha podido obtener el parámetro.", ex);
            }
        }

        public T GetJSONDeserializedValue<T>(string nombre)
        {
            string valor = GetConfig(nombre);
            // A missing or empty value gives default(T), for example null for a class or 0 for
            // int. Malformed JSON throws out of this method, because there is no catch.
            return string.IsNullOrEmpty(valor) ? default(T) : JsonConvert.DeserializeObject<T>(valor);
        }

        private static ResultadoOperacion GuardarPropiedades(object origen, Func<string, bool> incluir)
        {
            try
            {
                foreach (PropertyInfo propiedad in origen.GetType().GetProperties())
                {
                    // Only readable, writable, non-indexed properties of type string, bool or
                    // DayOfWeek that pass the filter are written. Other types, such as nested
                    // objects, are skipped.
                    if (propiedad.CanRead && propiedad.CanWrite && propiedad.GetIndexParameters().Length == 0 && incluir(propiedad.Name) &&
                        (propiedad.PropertyType == typeof(string) || propiedad.PropertyType == typeof(bool) || propiedad.PropertyType == typeof(DayOfWeek)))
                    {
                        object valor = propiedad.GetValue(origen, null);
                        // A null property leaves the stored row unchanged rather than clearing it.
                        // A bool is written as "true" or "false" instead of "True"/"False", and a
                        // DayOfWeek by its name, for example "Monday".
                        if (valor != null)
                            AsignarValor(propiedad.Name, propiedad.PropertyType == typeof(bool) ? valor.ToString().ToLower() : valor.ToString());
                    }
                }
                // The commit happens once, after every selected property has been assigned.
                GlobalEntities.SaveChanges();
                return new ResultadoOperacion("Las configuraciones se han guardado correctamente.");
            }
            catch (Exception ex)
            {
                return new ResultadoOperacion(true, "No se han podido guardar las configuraciones.", ex);
            }
        }

        public ResultadoOperacion GuardarConfiguraciones(ConfiguracionesVO configuraciones)
        {
            // The document counters advance in the table as documents are issued; only the numbers screen sets them.
            ResultadoOperacion resultado = GuardarPropiedades(configuraciones, n => n != "SucursalEnUso" && !n.StartsWith("nroFactura") && !n.StartsWith("nroRecibo")
                && n != "nroRemito" && n != "nroPresupuesto" && n != "nroPedido");
            // The e-mail flags set with the settings (the first-start wizard) go under their own names.
            if (!resultado.HuboError && configuraciones.emails != null)
                resultado = GuardarConfiguracionEmails(configuraciones.emails);
            // Cache.Configuraciones is replaced only when every save succeeded, and it then holds
            // the same object the caller passed in.
            if (!resultado.HuboError)
                Cache.Configuraciones = configuraciones;
            return resultado;
        }

        public ResultadoOperacion GuardarConfiguracionesMargenesEtiquetas(ConfiguracionesVO configuraciones)
        {
            // Label margins are all properties whose names start with "margenEtiqueta".
            return GuardarPropiedades(configuraciones, n => n.StartsWith("margenEtiqueta"));
        }

        public ResultadoOperacion GuardarConfiguracionesMargenesFacturas(ConfiguracionesVO configuraciones)
        {
            // Every other "margen" property belongs to invoices. Excluding the label prefix keeps
            // this screen from overwriting label margins.
            return GuardarPropiedades(configuraciones, n => n.StartsWith("margen") && !n.StartsWith("margenEtiqueta"));
        }

        public ResultadoOperacion GuardarConfiguracionesNroFacturas(ConfiguracionesVO configuraciones)
        {
            // Besides the counters, this screen also saves the talonarioFacturacion properties.
            return GuardarPropiedades(configuraciones, n => n.StartsWith("nroFactura") || n.StartsWith("nroRecibo") || n == "nroRemito" || n == "nroPresupuesto" || n.StartsWith("talonarioFacturacion"));
        }

        public ResultadoOperacion GuardarConfiguracionEmails(ConfiguracionEmailVO configuracion)
        {
            // The filter accepts every name, so each qualifying property of the e-mail settings is
            // written.
            return GuardarPropiedades(configuracion, n => true);
        }

        public ResultadoOperacionGenerica<ConfiguracionEmailVO> ObtenerConfiguracionEmails()
        {
            try
            {
                // The settings are reloaded first, so the result reflects the table rather than an
                // older cached copy.
                Cache.CargarConfiguracionEmails();
                return new ResultadoOperacionGenerica<ConfiguracionEmailVO>("La configuración de emails se ha obtenido correctamente.", Cache.ConfiguracionEmails);
            }
            catch (Exception ex)
            {
                return new ResultadoOperacionGenerica<ConfiguracionEmailVO>(true, "No se ha podido obtener la configuración de emails.", ex);
            }
        }

        /// <summary>
        /// E-mail sending stays on only while at least one of the configured addresses
        /// (separated by ';' or ',') is well formed; otherwise it is turned off and saved so.
        /// </summary>
        public void VerificarEmails()
        {
            Cache.CargarConfiguracionEmails();
            ConfiguracionEmailVO configuracion = Cache.ConfiguracionEmails;
            // When sending is already off, nothing is checked or saved.
            if (!configuracion.emailHabilitado)
                return;

            bool hayValida = (configuracion.emailCuentas ?? string.Empty)
                .Split(new[] { ';', ',' }, StringSplitOptions.RemoveEmptyEntries)
                .Any(d => EmailHelper.IsValidEmail(d.Trim()));
            if (!hayValida)
            {
                // Both the cached object and the table row are set to off.
                configuracion.emailHabilitado = false;
                GuardarConfiguracion("emailHabilitado", "false");
            }
        }

        public void GuardarFechaUltimoReporte(DateTime fecha)
        {
            // The cache receives the same formatted string that goes to the table.
            string valor = fecha.ToString(BaseUtil.FormatoFecha);
            GuardarConfiguracion("fechaUltimoReporteGenerado", valor);
            if (Cache.Configuraciones != null)
                Cache.Configuraciones.fechaUltimoReporteGenerado = valor;
        }

        public void ActualizarModuloAdministracionEjecutado()
        {
            // Marks the first start of the administration module as done, so the flag is "false"
            // from now on.
            GuardarConfiguracion("esPrimeraEjecucionAdministracion", "false");
            if (Cache.Configuraciones != null)
                Cache.Configuraciones.esPrimeraEjecucionAdministracion = "false";
        }

        public void ActualizarModuloFacturacionEjecutado()
        {
            // Same as for administration, applied to the invoicing module's first-start flag.
            GuardarConfiguracion("esPrimeraEjecucionFacturacion", "false");
            if (Cache.Configuraciones != null)
                Cache.Configuraciones.esPrimeraEjecucionFacturacion = "false";
        }
    }
}
