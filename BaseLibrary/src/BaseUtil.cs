/*
 * Static helpers shared across the program. They build database connection strings and file paths
 * from a few settings the startup code assigns, and most paths are resolved one folder above the
 * running assembly. They write logs to the Windows event log, to size-capped daily text files and
 * to a branch folder, and can email an exception report. Other helpers save and load JSON objects
 * to files as encrypted or Base64 text, map XML attributes onto object properties by reflection,
 * and parse numbers or dates leniently. The setters such as SQLServer, DataDirectory and
 * UsarSQLServerLocal must be assigned before ConnectionString or ArchivoDatos are read, because
 * those are recomputed on each access.
 */
using System;
using System.Linq;
using System.Text;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.IO;
using System.Diagnostics;
using System.Configuration;
using System.Net.Mail;

using RestSharp;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

using System.Windows.Forms;
using System.Xml;

using System.Reflection;

using System.Data.OleDb;
using System.Runtime.Serialization.Json;
using System.Management;

namespace BaseLibrary
{
    /// <summary>
    /// Holds process-wide state in static fields, so every caller in the process sees the same
    /// server, data folder and flags.
    /// </summary>
    public static class BaseUtil
    {
        private static bool isBypassed = false;
        /// <summary>
        /// Backing fields for the public properties below; they start null or false until startup
        /// code assigns them.
        /// </summary>
        private static string sqlServer;
        private static string dataDirectory;
        private static string localDataFile;
        private static string sqlServerLocal;
        private static bool usarSqlServerLocal;

        // Opciones de l runtime
        public static bool EsDemo => false;
        public static bool IsBypassed { get => isBypassed; set => isBypassed = value; }
        public static bool SeguridadRolessV2 => true;

        /// <summary>
        /// An empty or null value here, together with UsarSQLServerLocal being false, makes
        /// ConnectionString fall back to the local SQL CE file.
        /// </summary>
        public static string SQLServer { get => sqlServer; set => sqlServer = value; }
        public static string DataDirectory { get => dataDirectory; set => dataDirectory = value; }
        public static string LocalDataFile { get => localDataFile; set => localDataFile = value; }
        public static string SQLServerLocal { get => sqlServerLocal; set => sqlServerLocal = value; }
        public static bool UsarSQLServerLocal { get => usarSqlServerLocal; set => usarSqlServerLocal = value; }
        /// <summary>
        /// The database name inserted as database= in the SQL Server connection strings.
        /// </summary>
        public static string BaseTemp = "MM";
        /// <summary>
        /// Day comes before month in these patterns, so strings built with them must be parsed with
        /// the same pattern or a day-first culture.
        /// </summary>
        public static string FormatoFecha = "dd/MM/yyyy HH:mm:ss";
        /// <summary>
        /// Produces a 14-digit string with no separators, suited to file names or codes.
        /// </summary>
        public static string FormatoFechaSegundos = "ddMMyyyyHHmmss";
        public static string FormatoFechaSinHora = "dd/MM/yyyy";
        /// <summary>
        /// Standard numeric format with two decimals and the current culture's group and decimal
        /// separators.
        /// </summary>
        public static string FormatoImporte = "N2";
        /// <summary>The appSettings key of the till's REST service address.</summary>
        public static string RestUri = "RestUri";
        /// <summary>The training database's suffix: Datos{suffix}_v2.sdf.</summary>
        public static string FacturacionFileEntrenamiento = "Cache_Entrenamiento";
        /// <summary>
        /// The local database file: DataDirectory itself when it names the file (the programs'
        /// start and the training mode set it so), else Datos_v2.sdf (DatosLV_v2.sdf with a
        /// LocalDataFile) in that folder, as a branch's folder holds it.
        /// </summary>
        public static string ArchivoDatos => !Directory.Exists(DataDirectory) ? DataDirectory
            : Path.Combine(DataDirectory, !string.IsNullOrEmpty(LocalDataFile) ? "DatosLV_v2.sdf" : "Datos_v2.sdf");

        /// <summary>
        /// When no server is set and the local server is off, this points to the SQL CE file
        /// ArchivoDatos. Otherwise it connects to database BaseTemp on the local or the remote
        /// server, the local one taking precedence.
        /// </summary>
        public static string ConnectionString => string.IsNullOrEmpty(SQLServer) && !UsarSQLServerLocal ?
                                                        string.Format(@"Data Source={0};Persist Security Info=False", ArchivoDatos)
                                                    : string.Format(@"Data Source={0};database={1};User Id=DB_USER;Password=DB_PASSWORD;MultipleActiveResultSets=true",
                                                                        UsarSQLServerLocal ? SQLServerLocal : SQLServer, BaseTemp);

        /// <summary>
        /// Uses Windows integrated authentication and always targets SQLServerLocal, whatever
        /// UsarSQLServerLocal says.
        /// </summary>
        public static string ConnectionStringSQLServerLocalSSPI => string.Format(@"Data Source={0};database={1};Integrated Security = SSPI;", SQLServerLocal, BaseTemp);

        /// <summary>
        /// Same choice as ConnectionString, but the CE file is Datos.sdf or DatosLV.sdf directly
        /// under DataDirectory without the _v2 suffix, and the server string has no
        /// MultipleActiveResultSets.
        /// </summary>
        public static string ConnectionStringOriginal => string.IsNullOrEmpty(SQLServer) && !UsarSQLServerLocal ?
                                                        (!string.IsNullOrEmpty(LocalDataFile) ? string.Format(@"Data Source={0}\DatosLV.sdf;Persist Security Info=False", DataDirectory)
                                                        : string.Format(@"Data Source={0}\Datos.sdf;Persist Security Info=False", DataDirectory))
                                                    : string.Format(@"Data Source={0};database={1};User Id=DB_USER;Password=DB_PASSWORD;",
                                                                        UsarSQLServerLocal ? SQLServerLocal : SQLServer, BaseTemp);


        /// <summary>
        /// For a user named caja1 this gives caja1_User.sdf in the folder above the assembly's
        /// folder.
        /// </summary>
        public static string GetIniEntrenamiento(string nombreUsuario) =>
            System.IO.Path.Combine(GetBasePath().Parent.FullName, nombreUsuario + "_User.sdf");

        /// <summary>
        /// Only builds the path inside the user's temp folder; it does not create the file.
        /// </summary>
        public static string GetTempFile(string fileName) => System.IO.Path.Combine(System.IO.Path.GetTempPath(), fileName);

        /// <summary>
        /// The folder containing the executing assembly; callers mostly use its Parent, so data and
        /// log files sit one level above the binaries.
        /// </summary>
        public static DirectoryInfo GetBasePath()
        {
            return new DirectoryInfo(System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location));
        }

        /// <summary>
        /// With the default empty argument the result is Datos_v2.sdf; passing
        /// FacturacionFileEntrenamiento gives DatosCache_Entrenamiento_v2.sdf.
        /// </summary>
        public static string GetSDFPath(string entrenamiento = "")
        {
            return System.IO.Path.Combine(GetBasePath().Parent.FullName, string.Format(@"Datos{0}_v2.sdf", entrenamiento));
        }

        public static string ArchivoCarpetaCC(string nombre)
        {
            return Path.Combine(GetBasePath().Parent.FullName, nombre);
        }

        public static bool VerificarPassword(string password) =>
            password == "PASSWORD_PLACEHOLDER";


        public static string SerialFiscal => "TFHKA02011475";

        public static string Item(string texto) => "Item: " + texto;


        /// <summary>
        /// Keeps five decimals and rounds midpoints away from zero, so 1.234565 becomes 1.23457 and
        /// -1.234565 becomes -1.23457.
        /// </summary>
        public static decimal Round(decimal number)
        {
            return decimal.Round(number, 5, MidpointRounding.AwayFromZero);
        }

        /// <summary>
        /// Uses the current culture and returns 0 for null, empty or unparseable text, so a real
        /// zero and a failed parse look the same.
        /// </summary>
        public static decimal Parse(string number)
        {
            decimal r = 0;
            decimal.TryParse(number, out r);
            return r;
        }

        /// <summary>
        /// Parses with the current culture; null means the text could not be read as a date.
        /// </summary>
        public static DateTime? ParseFecha(string fecha)
        {
            DateTime r = new DateTime();
            if (DateTime.TryParse(fecha, out r)) return r;
            return null;
        }

        /// <summary>
        /// Gives 23:59:59 of the same day, so a value such as 23:59:59.5 still falls after it in
        /// range comparisons.
        /// </summary>
        public static DateTime DiaCompleto(this DateTime dia)
        {
            return dia.Date.AddHours(23).AddMinutes(59).AddSeconds(59);
        }

        public static string NL => Environment.NewLine;
        public static string DNL => Environment.NewLine + Environment.NewLine;

        /// <summary>
        /// Picks today's log file, moving to the next numbered file once the current one reaches 1
        /// MB, and creates the Logs folder if needed.
        /// </summary>
        static string GetNextLogFileFile()
        {
            string logFile = string.Empty;
            string logDir = GetLogsDir();
            if (!Directory.Exists(logDir))
                Directory.CreateDirectory(logDir);
            // Tries suffixes 0 to 999; if _0 is 2 MB and _1 is absent, the result is the _1 file.
            int count = 0;
            do
            {
                logFile = Path.Combine(logDir, $"{DateTime.Today.ToString("yyyy-MM-dd")}_{count}_log.txt");
                var exists = File.Exists(logFile);
                // A file under 1,048,576 bytes is still used even if one more entry pushes it past
                // the limit.
                if (!exists || (exists && new FileInfo(logFile).Length < 1048576)) // 1MB
                    break;
                count++;
            }
            while (count < 1000);

            // If all 1000 files are full, the loop ends with count 1000 and logFile still naming
            // the _999 file, which is then appended to.
            return logFile;
        }

        /// <summary>
        /// Logs lives beside the assembly's folder, not inside it; the folder is not created here.
        /// </summary>
        public static string GetLogsDir()
        {
            DirectoryInfo di = new DirectoryInfo(System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location));
            return Path.Combine(di.Parent.FullName, "Logs");
        }

        /// <summary>
        /// Only builds the path under Logs\FiscalPrinter; nothing here creates the folders or the
        /// file.
        /// </summary>
        public static string GetFiscalDebugLog()
        {
            DirectoryInfo di = new DirectoryInfo(System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location));
            return Path.Combine(di.Parent.FullName, "Logs", "FiscalPrinter", "debugConexion.log");
        }

        /// <summary>
        /// Writes the text with no timestamp and no config check; a failure to open the file
        /// propagates to the caller.
        /// </summary>
        public static void LogDebugText(string text)
        {
            using (StreamWriter sw = File.AppendText(GetNextLogFileFile()))
            {
                sw.WriteLine(text);
            }
        }

        /// <summary>
        /// Writes to the event log and to the rolling text file; it returns silently unless force
        /// is set or the appSetting LogToFileToDebug is exactly "true".
        /// </summary>
        public static void LogText(string text, bool force = false)
        {
            // Any other setting value, including "True" or a missing key, turns this logging off.
            if (!force && ConfigurationManager.AppSettings["LogToFileToDebug"] != "true")
                return;
            bool foundEventLog = false;
            try
            {
                EventLog.WriteEntry("POS Manager de Comercio Demo", text, EventLogEntryType.Information);
                foundEventLog = true;
            }
            catch { }

            try
            {
                using (StreamWriter sw = File.AppendText(GetNextLogFileFile()))
                {
                    sw.WriteLine($"{DateTime.Now}");
                    sw.WriteLine($"Mensaje: {text}");
                    sw.WriteLine("");
                }
                foundEventLog = true;
            }
            catch { }

            // Either sink succeeding is enough; the exception is thrown only when both writes
            // failed.
            if (!foundEventLog)
            {
                throw new ApplicationException("No se pudo generar un log\n" + text);
            }
        }

        /// <summary>
        /// The outer exception is written before recursing into inner ones, so each level gets its
        /// own entry. If both sinks fail, the throw happens before any inner exception is logged.
        /// An exception is always logged: force only matters to LogText.
        /// </summary>
        public static void LogException(this Exception ex, bool force = false)
        {
            bool foundEventLog = false;
            try
            {
                EventLog.WriteEntry("POS Manager de Comercio Demo", ex.Message + Environment.NewLine + ex.StackTrace, EventLogEntryType.Error);
                foundEventLog = true;
            }
            catch { }

            try
            {
                using (StreamWriter sw = File.AppendText(GetNextLogFileFile()))
                {
                    sw.WriteLine($"{DateTime.Now}");
                    sw.WriteLine($"Mensaje: {ex.Message}");
                    sw.WriteLine($"StackTrace: {ex.StackTrace}");
                    sw.WriteLine("");
                }
                foundEventLog = true;
            }
            catch { }

            if (!foundEventLog)
            {
                throw new ApplicationException("No se pudo generar un log\n" + ex.Message);
            }
            if (ex.InnerException != null)
            {
                LogException(ex.InnerException);
            }
        }

        /// <summary>
        /// Appends a timestamped line to _importacion.log in the given branch folder; a missing
        /// folder or any write error is ignored, so logging here never interrupts the caller.
        /// </summary>
        public static void LogEnDropboxSucursal(string texto, string carpetaSucursal)
        {
            try
            {
                if (!Directory.Exists(carpetaSucursal)) return;
                using (StreamWriter sw = File.AppendText(Path.Combine(carpetaSucursal, "_importacion.log")))
                {
                    sw.WriteLine($"{DateTime.Now} | {texto}");
                }
            }
            catch { }
        }

        /// <summary>
        /// Builds a report of the message and stack trace plus one level of inner exception and
        /// sends it by SMTP; deeper inner exceptions are not included, and any failure is
        /// swallowed.
        /// </summary>
        public static void SendException(Exception ex)
        {
            try
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendLine($"{DateTime.Now}");
                sb.AppendLine($"Mensaje: {ex.Message}");
                sb.AppendLine($"StackTrace: {ex.StackTrace}");

                if (ex.InnerException != null)
                {
                    sb.AppendLine("");
                    sb.AppendLine($"Mensaje: {ex.InnerException.Message}");
                    sb.AppendLine($"StackTrace: {ex.InnerException.StackTrace}");
                }

                var msg = new MailMessage("ventas@comercio-demo.example", "soporte@comercio-demo.example");
                msg.Subject = "POS Manager de Comercio Demo - ERROR";
                msg.Body = sb.ToString();

                var client = new SmtpClient("smtp.gmail.com");

                client.Send(msg);
            }
            catch { }
        }

        /// <summary>
        /// A missing file gives default(T), which is null for classes and 0 for numbers; otherwise
        /// the text is decrypted with RijndaelSimple before deserializing, matching what
        /// SaveJSONEncryptedValueToFile writes.
        /// </summary>
        public static T GetJSONDecryptedValueFromFile<T>(string fileName)
        {
            if (!File.Exists(fileName)) return default(T);
            return JsonConvert.DeserializeObject<T>(RijndaelSimple.Decrypt(File.ReadAllText(fileName)));
        }

        /// <summary>
        /// Reverses SaveJSONBase64ToFile: Base64 text to UTF-8 JSON, then deserialized with en-US
        /// culture settings; malformed Base64 throws.
        /// </summary>
        public static T GetJSONBase64ValueFromFile<T>(string fileName)
        {
            if (!File.Exists(fileName)) return default(T);
            return JsonConvert.DeserializeObject<T>(Encoding.UTF8.GetString(Convert.FromBase64String(File.ReadAllText(fileName))),
                new JsonSerializerSettings() { Culture = new CultureInfo("en-US") });
        }

        /// <summary>
        /// Overwrites the file with the encrypted JSON of value; read it back with
        /// GetJSONDecryptedValueFromFile.
        /// </summary>
        public static void SaveJSONEncryptedValueToFile(string fileName, object value)
        {
            File.WriteAllText(fileName, RijndaelSimple.Encrypt(JsonConvert.SerializeObject(value)));
        }

        /// <summary>
        /// Returns the same Base64 string it writes, so callers can also use it as a code.
        /// </summary>
        public static string SaveJSONBase64ToFile(string fileName, object value)
        {
            string code = Convert.ToBase64String(Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(value)));
            File.WriteAllText(fileName, code);
            return code;
        }

        public static string GetJSONValue(object obj) => JsonConvert.SerializeObject(obj);

        /// <summary>
        /// Math.Round uses banker's rounding by default, so 2.345 becomes 2.34 and 2.355 becomes
        /// 2.36, unlike Round above.
        /// </summary>
        public static decimal Round2(this decimal value) => Math.Round(value, 2);
        /// <summary>
        /// Convert.ToInt32 also rounds halves to even, so 2.5 gives 2 and 3.5 gives 4, and it
        /// throws OverflowException outside the int range.
        /// </summary>
        public static int ToInt(this decimal value) => Convert.ToInt32(value);

        /// <summary>
        /// Parses one XML element and copies each attribute onto the property of T with the same
        /// name, leaving every other property at its default.
        /// </summary>
        public static T MapProperties<T>(string entity, string line) where T : class, new()
        {
            var XMLDoc = new XmlDocument();

            // VentasPorciones lines come as an opening tag only, so the closing tag is appended to
            // make well-formed XML before loading.
            if (entity == "VentasPorciones") line += "</VentasPorciones>";

            XMLDoc.LoadXml(line);
            // Only the attributes of the first node are read; child elements and their attributes
            // are ignored.
            var attr = XMLDoc.FirstChild.Attributes;

            T newT = new T();

            foreach (var at in attr)
            {
                var attribute = at as XmlAttribute;
                MapProperty(newT, attribute.Name, attribute.Value);
            }

            return newT;
        }

        /// <summary>
        /// Returns four uppercase letters, each chosen independently, so repeats such as AABA are
        /// possible.
        /// </summary>
        public static string ObtenerRandomLetras()
        {
            const string chars = "ABCDEFGHIJKLMNOPQRSTUVWXYZ";
            var random = new Random();
            return new string(Enumerable.Repeat(chars, 4)
              .Select(s => s[random.Next(s.Length)]).ToArray());
        }

        /// <summary>
        /// Returns cantidad digits as a string, so leading zeros are kept, for example 0420.
        /// </summary>
        public static string ObtenerRandomNumeros(int cantidad = 4)
        {
            const string chars = "0123456789";
            var random = new Random();
            return new string(Enumerable.Repeat(chars, cantidad)
              .Select(s => s[random.Next(s.Length)]).ToArray());
        }

        /// <summary>
        /// Sets one property from attribute text by its declared type; a name with no matching
        /// property is skipped, and parse errors propagate to MapProperties' caller.
        /// </summary>
        static void MapProperty<T>(T newT, string propertyName, string value)
        {
            var property = newT.GetType().GetProperty(propertyName);

            if (property == null) return;

            var proptype = property.PropertyType;

            // int uses the current culture, while double and decimal below use en-US, so 12.50
            // always reads as twelve and a half.
            if (proptype == typeof(int))
            {
                property.SetValue(newT, int.Parse(value), null);
                return;
            }

            // For nullable types an empty value leaves the property null instead of failing to
            // parse.
            if (proptype == typeof(int?))
            {
                if (!string.IsNullOrEmpty(value))
                    property.SetValue(newT, int.Parse(value), null);
                return;
            }

            if (proptype == typeof(double))
            {
                property.SetValue(newT, double.Parse(value, new CultureInfo("en-US")), null);
                return;
            }

            if (proptype == typeof(decimal))
            {
                property.SetValue(newT, decimal.Parse(value, new CultureInfo("en-US")), null);
                return;
            }

            if (proptype == typeof(decimal?))
            {
                if (!string.IsNullOrEmpty(value))
                    property.SetValue(newT, decimal.Parse(value, new CultureInfo("en-US")), null);
                return;
            }

            if (proptype == typeof(string))
            {
                // An empty Codigo attribute keeps the property's initial value, while other string
                // properties receive the empty string.
                if (propertyName == "Codigo" && string.IsNullOrEmpty(value)) return; // avoid setting it to string.empty
                property.SetValue(newT, value, null);
                return;
            }

            if (proptype == typeof(DateTime))
            {
                property.SetValue(newT, DateTime.Parse(value.Replace("-03", string.Empty).Replace("-04", string.Empty).Replace("T", string.Empty).Replace("Z", string.Empty), new CultureInfo("es-VE")), null);
                return;
            }

            if (proptype == typeof(DateTime?))
            {
                if (!string.IsNullOrEmpty(value))
                {
                    property.SetValue(newT,
                        DateTime.Parse(value.Replace("-03", string.Empty).Replace("-04", string.Empty).Replace("T", string.Empty).Replace("Z", string.Empty), new CultureInfo("es-VE")),
                                                null);
                }
                return;
            }

            // bool.Parse accepts True or False in any case and throws on 1, 0 or an empty value.
            if (proptype == typeof(bool))
            {
                property.SetValue(newT, bool.Parse(value), null);
                return;
            }
        }

        /// <summary>
        /// Strips Bs., $ and spaces, then decides which of , and . is the decimal separator before
        /// parsing with en-US rules; null or empty gives 0.
        /// </summary>
        public static decimal ParseIntelligent(string number)
        {
            if (string.IsNullOrEmpty(number)) return decimal.Zero;

            // Formatear los decimal numbers: si parsea un numero de la forma 1,234.56 o en formato 1.234,56, lo entiende.
            var numberProcess = number.Replace("Bs.", string.Empty).Replace("$", string.Empty).Replace(" ", string.Empty);
            // With both separators present, the one that appears last is taken as the decimal
            // separator.
            if (numberProcess.Contains(".") && numberProcess.Contains(","))
            {
                // For 1,234.56 the comma comes first, so commas are dropped, giving 1234.56.
                if (numberProcess.IndexOf(",") < numberProcess.IndexOf("."))
                {
                    numberProcess = numberProcess.Replace(",", string.Empty).Replace(',', '.');
                }
                else
                {
                    // For 1.234,56 the dots are dropped and the comma becomes a point, giving
                    // 1234.56.
                    numberProcess = numberProcess.Replace(".", string.Empty).Replace(',', '.');
                }
            }
            else
            {
                // With one kind of separator, a comma is always treated as decimal, so 12,5 gives
                // 12.5 and 1,234 gives 1.234, not 1234.
                numberProcess = numberProcess.Replace(',', '.');
            }

            decimal result;

            // A failed TryParse leaves result at 0, so unreadable text returns zero instead of
            // throwing.
            decimal.TryParse(numberProcess, NumberStyles.Number, new CultureInfo("en-US"), out result);
            return result;
        }
    }
}
